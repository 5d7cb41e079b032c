/*
 * Removes what the 2018 release leaves on a machine: the install directory, helper services and
 * processes, the Desktop App folder, shortcuts, Windows Installer and uninstall registry records,
 * and per-user and machine-wide data folders. It works as one fixed sequence inside a partial
 * cleaner class. Folder locations are read from the registry through GetRegistryValue and then
 * passed, with many fixed paths, to the shared DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * StopService and KillProcess helpers. After each group it reports a numbered, time-stamped
 * message through logMessage, if one is given, and a progress value through updateProgress, rising
 * by ten from 10 to 100. The install path is read before its registry key is deleted, and
 * processes are stopped before their folders are removed.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null; every call on them is guarded, so the method also runs
        /// silently. cleanSharedComponents only decides whether CleanSharedComponents runs near the
        /// end, and every other step runs regardless. Nothing here catches exceptions, so whether a
        /// missing path or a locked file stops the rest of the sequence depends on the helpers.
        /// </summary>
        private void CleanMaya2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // =============================================
            // 1. 获取安装目录
            // =============================================
            string mayaInstallPath = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Maya\2018\Setup\InstallPath",
                "MAYA_INSTALL_LOCATION",
                logMessage
            );

            // The ?? in the message prints the fallback text when the lookup returned null, so
            // this log line is written whether or not the value exists.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(mayaInstallPath ?? "未找到")}");

            // Only a non-empty path that IsRootDirectory rejects reaches DeleteDirectory. A null
            // or empty registry value skips the deletion and falls through to the else branch.
            if (!string.IsNullOrEmpty(mayaInstallPath) && !IsRootDirectory(mayaInstallPath))
            {
                // This must happen before the registry section below deletes the key the path was
                // read from. After that the location can no longer be looked up.
                DeleteDirectory(mayaInstallPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{mayaInstallPath}");
            }
            else if (logMessage != null)
            {
                // Because this is an else-if, a null logMessage skips this branch entirely instead
                // of throwing.
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }

            // Progress values are fixed milestones, not measured work. The value is 10 after the
            // install directory, 20 after the services and Desktop App folder, and so on in tens
            // up to 100.
            if (updateProgress != null)
                updateProgress(10);

            // =============================================
            // 7. 停止服务和进程
            // =============================================
            StopService("AdAppMgrSvc");

            // Processes are ended after the service stop and before any folder deletion. Windows
            // will not delete the executable of a running process, so a live process would leave
            // its files locked.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已停止服务并终止相关进程");

            // This runs only after the kills above, because processes started from this folder
            // would otherwise hold its files open.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已删除Autodesk Desktop App目录");

            if (updateProgress != null)
                updateProgress(20);

            // =============================================
            // 8. 清理Genuine Service目录
            // =============================================
            string localAppData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage
            );

            // localAppData is null when the Shell Folders value is missing, and the ?? "" keeps
            // Path.Combine from throwing on a null argument. The same variable is reused later for
            // the Desktop App folder in the profile section.
            DeleteDirectory(Path.Combine(localAppData ?? "", "Programs", "Autodesk", "Genuine Service"));
            DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk", "Genuine Autodesk Service"));

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已删除Genuine Service相关目录");

            if (updateProgress != null)
                updateProgress(30);

            // =============================================
            // 9. 清理开始菜单项目
            // =============================================
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2018");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");

            // These start-menu folders sit under the current user's roaming AppData. The value is
            // read again from Shell Folders for each path, because the appData variable is only
            // assigned later in the profile section.
            DeleteDirectory(Path.Combine(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage) ?? "", "Microsoft", "Windows", "Start Menu", "Programs", "Arnold for Maya 2018"));
            DeleteDirectory(Path.Combine(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage) ?? "", "Microsoft", "Windows", "Start Menu", "Programs", "MtoA 2.0.1 Maya 2018"));

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(40);

            // =============================================
            // 10. 清理桌面快捷方式
            // =============================================
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2018.lnk");
            // Shortcuts are removed from the Public desktop, which every user sees. Both the
            // Chinese and English shortcut names are tried, because the label depends on the
            // install language.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2018.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            // The Quick Launch shortcut lives under roaming AppData, so the AppData lookup is
            // repeated here with the same null-to-empty fallback.
            DeleteFile(Path.Combine(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage) ?? "", "Microsoft", "Internet Explorer", "Quick Launch", "Maya 2018.lnk"));

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理桌面软件关联图标和快速启动栏");

            if (updateProgress != null)
                updateProgress(50);

            // =============================================
            // 11. 清理注册表项
            // =============================================
            // HKLM Classes Installer Products
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
            // Thirteen of the fourteen names in this Classes\Installer\Products list appear again
            // under the S-1-5-18 UserData keys below, so both registrations of those products are
            // removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0C0B9F88303FDA54F88C8473B34497DB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F9F70CBD44C567E488509A0708D7DBB6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1045CB9FCE1360E46AACE095F15D8761");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\81D977321DA6E944CA631FD6052103EF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEA5240D3586DBC42BF280AE35553B6D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\A05809BA53D97BC4B9CBFF525DE5179D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BBF938430F1181E4CA2DE6994F950112");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\27CD9AC231BAECF4DA1E2BD0DE957DAF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAAE205826CCD894C9D8BC652367A216");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0C7CA375A7DB9F144AC165551CB37057");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EF3D1CD3EE2B5024A93761F6E2398023");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\A3699A35ADA302D4583F4B5ACDE5C813");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C7F106396C8B3324FBE3188C5CE35AC3");

            // Step 8 is logged here, but no progress is reported until both registry sections that
            // follow are finished, when the value reaches 60.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理主程序注册表关联信息");

            // =============================================
            // 12. 清理软件安装位置注册表项
            // =============================================
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2018");
            // The key deleted just above holds the Setup\InstallPath value read at the start,
            // which is why the directory lookup had to come first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Adlm\Autodesk\Maya\2018");
            // Each braced identifier in this UPI2 group is also deleted as an Uninstall subkey
            // further down.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{DBC07F9F-5C44-4E76-8805-A970807DBD6B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D0425AEF-6853-4CBD-B22F-08EA5355B3D6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{AB90850A-9D35-4CB7-9BBC-FF25D55E71D9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8502EAAD-CC62-498D-9C8D-CB5632762A61}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{573AC7C0-BD7A-41F9-A41C-5655C13B0775}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{53A9963A-3ADA-4D20-85F3-B4A5DC5E8C31}");

            // HKCU Software
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Bifrost1.5.0.0");
            // CurrentUser keys are removed only for the account running this process. Other
            // profiles on the machine keep theirs.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Bifrost1.5.3.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Bifrost1.5.4.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Bifrost1.5.5.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Bifrost1.5.6.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2018");
            // Three spellings of the per-user product key are tried in turn. How a key that does
            // not exist is handled is up to DeleteRegistryKey.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2018");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya\2018");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2018");
            // This is a per-user uninstall entry, kept apart from the machine-wide Uninstall
            // entries below.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2018");

            // =============================================
            // 13. 清理卸载注册表项
            // =============================================
            // x64 Uninstall
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88F9B0C0-F303-45AD-8FC8-48373B4479BD}");
            // These Uninstall entries are keyed by a braced identifier. The last four in the group
            // are keyed by a readable display name instead.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DBC07F9F-5C44-4E76-8805-A970807DBD6B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{23779D18-6AD1-449E-AC36-F16D501230FE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0425AEF-6853-4CBD-B22F-08EA5355B3D6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F9BC5401-31EC-4E06-A6CA-0E591FD57816}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{34839FBB-11F0-4E18-ACD2-6E99F4591021}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AB90850A-9D35-4CB7-9BBC-FF25D55E71D9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2CA9DC72-AB13-4FCE-ADE1-B20DED59D7FA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8502EAAD-CC62-498D-9C8D-CB5632762A61}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3DC1D3FE-B2EE-4205-9A73-166F2E930832}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{573AC7C0-BD7A-41F9-A41C-5655C13B0775}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53A9963A-3ADA-4D20-85F3-B4A5DC5E8C31}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{93601F7C-B8C6-4233-BF3E-81C8C53EA53C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost for Maya 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost Extension 2.0.5.1 for Maya 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\BifrostToArnold for Maya 2018 1.5.0 Arnold-5.0.0.0");

            // x86 Uninstall
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{BF7A2FE6-C943-4C1E-A2CA-729AD1474E9B}");
            // WOW6432Node is the 32-bit registry view on 64-bit Windows. These entries match the
            // Program Files (x86) folders deleted elsewhere in this method.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");

            // UserData
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C0B9F88303FDA54F88C8473B34497DB");
            // S-1-5-18 is the LocalSystem SID, under which Windows Installer records per-machine
            // installs. These names match the Classes\Installer\Products list above.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F9F70CBD44C567E488509A0708D7DBB6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1045CB9FCE1360E46AACE095F15D8761");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\81D977321DA6E944CA631FD6052103EF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEA5240D3586DBC42BF280AE35553B6D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A05809BA53D97BC4B9CBFF525DE5179D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BBF938430F1181E4CA2DE6994F950112");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27CD9AC231BAECF4DA1E2BD0DE957DAF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAAE205826CCD894C9D8BC652367A216");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C7CA375A7DB9F144AC165551CB37057");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EF3D1CD3EE2B5024A93761F6E2398023");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A3699A35ADA302D4583F4B5ACDE5C813");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C7F106396C8B3324FBE3188C5CE35AC3");

            // Step 9 covers both the install-location keys and the uninstall keys removed since
            // step 8.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理软件安装位置注册表信息");

            // 60 marks the end of all registry work. The rest of the method deletes folders only.
            if (updateProgress != null)
                updateProgress(60);

            // =============================================
            // 14. 清理用户配置文件
            // =============================================
            string appData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage
            );

            // appData gets the same null-to-empty fallback as localAppData. The Desktop App folder
            // is removed from both the roaming and the local profile, using the localAppData value
            // read in the Genuine Service step.
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk", "MAYA", "2018"));
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk", "Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk", "Autodesk Desktop App"));
            // The Public Documents folders are fixed on drive C and shared by every user, unlike
            // the profile paths derived from the registry.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Maya\2018");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Maya\MAYAUL\2018");
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk", "MAYA", "2018", "plug-ins"));
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk", "Maya", "2018", "PluginData"));

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(70);

            // =============================================
            // 15. 清理程序数据残留
            // =============================================
            DeleteDirectory(@"C:\ProgramData\Autodesk\MAYA\2018");
            // These machine-wide folders are hard-coded on drive C, regardless of where the
            // install directory found at the start was located.
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\657J1_2018.0.0.F");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Modules\Maya\2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\1.5.0\Arnold-5.0.0.0");
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 11. 已清理程序数据残留文件");

            // 80 is reported before the optional shared-component step, so it comes at the same
            // point whatever the flag says.
            if (updateProgress != null)
                updateProgress(80);

            // =============================================
            // 16. 增强版共享组件清理
            // =============================================
            if (cleanSharedComponents)
            {
                // This runs only when the caller passes true. Its step-12 log line is written only
                // in that case, so without it the log jumps from step 11 to step 13.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 12. 已清理共享组件");
            }

            // 90 is reported whether or not shared components were cleaned.
            if (updateProgress != null)
                updateProgress(90);

            // The completion message comes before the final progress value, so a caller that
            // treats 100 as the end has already received the last log line.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 13. Maya 2018 清理完成");

            if (updateProgress != null)
                updateProgress(100);
        }
    }
}

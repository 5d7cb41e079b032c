/*
 * Removes one installed application release and what it leaves behind on a Windows machine, in
 * eleven fixed steps. Each step deletes folders, files or registry keys through helper methods of
 * this partial class, then may log a timestamped line and report a progress value. Four paths come
 * from the registry: the install folder, the roaming and local AppData folders, and a plug-in
 * folder; every other target is a literal path or key. The roaming AppData path is read once in
 * step 5 and reused by steps 6 and 9. Both delegates may be null, and the shared-component step
 * runs only when cleanSharedComponents is true.
 */
namespace Norreren
{
    using System;
    using System.IO;
    using Microsoft.Win32;

    public partial class MayaCleaner : ICleaner
    {
        // 清理Maya 2024主程序
        private void CleanMaya2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 读取 Maya 安装目录
            string installDir = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Maya\2024\Setup\InstallPath",
                "MAYA_INSTALL_LOCATION",
                logMessage);

            // The null check on each delegate is separate, so a caller may pass a log delegate, a
            // progress delegate, both or neither, and every step still runs its deletions.
            if (logMessage != null)
            {
                // The {0:HH:mm:ss} format puts a 24-hour clock time in brackets before each
                // message. A null installDir is shown as the fallback text, but an empty string
                // passes through the ?? operator unchanged and is shown as nothing.
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            }
            if (updateProgress != null)
            {
                // Progress rises in fixed steps of ten, from 20 here to 90 at the end. Steps 2, 4
                // and 7 report nothing of their own, and this method never sends 100.
                updateProgress.Invoke(20);
            }

            // 2. 删除 Maya 安装目录（防止空引用与根目录）
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Reached only when the registry gave a non-empty path that IsRootDirectory does
                // not report as a root. This keeps a missing value, or a value naming a root, from
                // becoming a recursive delete of a whole drive.
                DeleteDirectory(installDir);
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
                }
            }
            else if (logMessage != null)
            {
                // One message covers both reasons for skipping, an empty or missing path and a
                // root path, so the log cannot tell them apart.
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }

            // 3. 终止 GenuineService.exe 进程
            KillProcess("GenuineService.exe");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已终止GenuineService.exe进程", DateTime.Now));
            }
            // The process is killed before its folder is deleted in step 4. Windows keeps the
            // executable of a running program open, so deleting first could leave files behind.
            if (updateProgress != null)
            {
                updateProgress.Invoke(30);
            }

            // 4. 删除 Genuine Service 目录
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            // The log text here and after most other steps is written unconditionally after the
            // call. It says nothing about what the helper actually managed to delete.
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已删除Genuine Service目录", DateTime.Now));
            }

            // 5. 清理开始菜单位置相关信息
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2024");
            // These start-menu paths are literal paths on drive C, so they match only where the
            // all-users start menu lives there. The per-user start menu below is resolved through
            // the registry instead.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");

            // 用户 AppData 开始菜单
            string appDataStr = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage);

            // appDataStr holds the roaming AppData path from the current user's Shell Folders key.
            // When it is missing or empty, every deletion built on it (here, in step 6 and in step
            // 9) is skipped. Path.Combine with an empty first part would otherwise return a
            // relative path, resolved against the working directory.
            if (!string.IsNullOrEmpty(appDataStr))
            {
                DeleteDirectory(System.IO.Path.Combine(appDataStr, @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2024"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理开始菜单相关信息", DateTime.Now));
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(40);
            }

            // 6. 清理桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2024.lnk");
            // Both shortcut names on the public desktop are tried, one after the other. The
            // quick-launch shortcut below uses the roaming AppData path read in step 5.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2024.lnk");
            if (!string.IsNullOrEmpty(appDataStr))
            {
                DeleteFile(System.IO.Path.Combine(appDataStr, @"Microsoft\Internet Explorer\Quick Launch\Maya 2024.lnk"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理桌面软件关联图标", DateTime.Now));
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(50);
            }

            // 7. 清理主程序注册表关联信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1377F3828FE496742B7987CEFE90BE92");
            // Each key under Classes\Installer\Products is a Windows Installer product
            // registration. The same 17 key names are deleted again under the LocalSystem UserData
            // branch in step 8, so a name added to or removed from one list belongs in the other
            // too.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5D8768C429651BC41AAAFF167B56B762");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\ABA84BC3E14FAB04986EEE61BFC2BBC0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\CE9198D4B8F6DEF46B48A9BB52A7AE4B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0569CF649C8C74C41A3D571DB2F2D755");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\21B6CC2807FB7EC4ABE9BADCF5859F44");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9263EC1A22AAD564D975E4B63C14A908");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F7507FC04EE1241458D1A8401ACA1A7D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\186D781174B80C743A259BAF798A2BDE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2346F7494E6D27D4592455294F332DAD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D3F54928FC9FA5C4B9AFCAF8BD760DA8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F6494FD9158893245ADED8232E40C63E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\29E2FC5399883274BB8E27EBF51077F8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8D4D5380E4D08B44B95490F0CE140030");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F991BA5E7381E354A884CD366613F051");
            // Step 7 logs but leaves progress at 50; the next report comes only after step 8.
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理主程序注册表关联信息", DateTime.Now));
            }

            // 8. 清理软件安装注册表信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2024");
            // Like every registry deletion in this method, these keys are passed to
            // DeleteRegistryKey without first checking that they exist.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4D29998A-58CA-47E4-BB64-2982FBFBB51D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5984BEFA-C18C-40DF-9A93-2F91E2C218B8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{48E99E80-93FE-493F-B8D4-32BB4E13DACB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{928A7A5B-2EF5-4011-9135-4B357F2E9323}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D599AEF0-4FE3-4BF6-B5E2-06385AE2BD3D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{16AE4743-70BF-4862-B503-D65D7028F526}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8DF7933C-6932-4981-9B63-F04F816AC8FD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{904ADFAE-F40C-4BF2-AE07-DF3115D0A873}");
            // Two current-user keys that differ only by a hyphen are both removed.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2024");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2024");
            // An empty value name reads the key's default value in the Windows registry. Here that
            // value is used as the folder to delete.
            string mtoaInstallDir = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\MtoA2024",
                "",
                logMessage);

            // The value must be read before the key is deleted two lines below, or the folder path
            // would be lost. An empty or missing value skips the folder delete, but the keys are
            // still removed.
            if (!string.IsNullOrEmpty(mtoaInstallDir))
            {
                DeleteDirectory(mtoaInstallDir);
            }
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2024");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2024");
            // 卸载注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0835D4D8-0D4E-44B8-9B45-090FEC410003}");
            // Keys under Uninstall are what make entries appear in the Windows list of installed
            // programs. Removing them drops those entries whether or not the programs' files were
            // deleted.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E5AB199F-1837-453E-8A48-DC6366310F15}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{35CF2E92-8899-4723-BBE8-72BE5F01778F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D80F3106-C1B4-3C27-92A0-F7B2C013F5E1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{283F7731-4EF8-4769-B297-78ECEF09EB29}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2FA13C35-AE58-3F58-AD53-C16C22486F9B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3CB48ABA-F41E-40BA-89E6-EE16FB2CBB0C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4C8678D5-5692-4CB1-A1AA-FF61B7657B26}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4D8919EC-6F8B-4FED-B684-9ABB257AEAB4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{e2dfd9b3-4f98-4696-a524-97b7ab092406}_is1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0CF7057F-1EE4-4142-851D-8A04A1ACA1D7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{42762096-E3FE-3521-9687-693E0B913A4F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{46FC9650-C8C9-4C47-A1D3-75D12B2F7D55}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82CC6B12-BF70-4CE7-BA9E-ABCD5F58F944}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A1CE3629-AA22-465D-9D57-4E6BC3419A80}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1187D681-8B47-47C0-A352-B9FA97A8B2ED}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{47066FD1-229D-3363-96D3-A639EC236B04}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82945F3D-F9CF-4C5A-9BFA-AC8FDB67D08A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{947F6432-D6E4-4D72-9542-5592F433D2DA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DF4946F-8851-4239-A5ED-8D32E2046CE3}");
            // This path names the WOW6432Node branch directly; on 64-bit Windows, that branch
            // holds the keys written by 32-bit programs.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            // Installer UserData
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\29E2FC5399883274BB8E27EBF51077F8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1377F3828FE496742B7987CEFE90BE92");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5D8768C429651BC41AAAFF167B56B762");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ABA84BC3E14FAB04986EEE61BFC2BBC0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE9198D4B8F6DEF46B48A9BB52A7AE4B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0569CF649C8C74C41A3D571DB2F2D755");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\21B6CC2807FB7EC4ABE9BADCF5859F44");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9263EC1A22AAD564D975E4B63C14A908");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F7507FC04EE1241458D1A8401ACA1A7D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\186D781174B80C743A259BAF798A2BDE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2346F7494E6D27D4592455294F332DAD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D3F54928FC9FA5C4B9AFCAF8BD760DA8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F6494FD9158893245ADED8232E40C63E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D4D5380E4D08B44B95490F0CE140030");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F991BA5E7381E354A884CD366613F051");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理软件安装位置注册表信息", DateTime.Now));
            }
            if (updateProgress != null)
            {
                // Progress reaches 60 only after both registry steps, 7 and 8, have run.
                updateProgress.Invoke(60);
            }

            // 9. 清理用户配置信息文件
            string localAppDataStr = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage);

            // The local AppData path comes from a second Shell Folders value and is read only
            // here. The per-user settings folder below reuses the roaming path read in step 5.
            if (!string.IsNullOrEmpty(localAppDataStr))
            {
                DeleteDirectory(System.IO.Path.Combine(localAppDataStr, @"Genuine Autodesk Service"));
            }
            if (!string.IsNullOrEmpty(appDataStr))
            {
                DeleteDirectory(System.IO.Path.Combine(appDataStr, @"Autodesk\MAYA\2024"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 9. 已清理软件用户配置信息文件", DateTime.Now));
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(70);
            }

            // 10. 清理程序数据残留文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Most of these are release-specific subfolders inside folders shared by several
            // products, so sibling folders for other releases stay in place. The two folders for
            // the same component are removed from both the 64-bit and the x86 Program Files trees.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2024");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2024");
            DeleteDirectory(@"C:\Program Files\Autodesk\LookdevX\Maya2024");
            DeleteDirectory(@"C:\Program Files\Autodesk\LookdevX\Maya\2024");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2024");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2024");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            // Only this one file and the metadata folder above are removed here. With
            // cleanSharedComponents set, step 11 later deletes the whole ODIS folder that holds
            // both.
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (logMessage != null)
            {
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 10. 已清理程序数据残留文件", DateTime.Now));
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(80);
            }

            // 11. 清理共享组件（如果启用）
            if (cleanSharedComponents)
            {
                // 清理 Access 服务及目录
                StopService("Autodesk Access Service Host");
                // The service is stopped and its processes killed before any of its folders are
                // deleted, so running programs do not hold files open during the deletions.
                // Reordering these calls can leave locked files behind.
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                // Access 安装目录
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                // These Program Files paths are literal, like those in step 10, so they match only
                // installs on drive C.
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                // This start-menu folder is also passed to DeleteDirectory in step 5, where that
                // call runs whatever the flag is.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // 授权服务
                StopService("AdskLicensingService");
                // The licensing part repeats the same order: stop the service, kill its agent
                // process, then delete its folders in the x86 Common Files tree and in
                // ProgramData.
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                // CleanSharedComponents runs last, after every inline deletion of this step. It is
                // passed only the log delegate, not updateProgress.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                {
                    // The step-11 line is logged only when the flag is set. With the flag off, the
                    // last logged line is the one from step 10.
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 11. 已清理共享组件", DateTime.Now));
                }
            }

            // 90 is reported whether or not step 11 ran, so both paths end at the same progress
            // value.
            if (updateProgress != null)
            {
                updateProgress.Invoke(90);
            }
        }
    }
}

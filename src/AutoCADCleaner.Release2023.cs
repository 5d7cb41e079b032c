/*
 * Removes an installed 2023 release of a CAD program from a Windows machine. It stops services and
 * processes, then deletes registry keys, shortcuts, data folders and the install directory,
 * reporting progress and timestamped log lines through two optional delegates. An optional first
 * stage runs only when cleanSharedComponents is true and removes shared sign-in, licensing,
 * materials and installer components inside one try/catch that logs any exception and swallows it.
 * The main stage then runs in a fixed order with no catch of its own, so an exception from any
 * helper leaves the method with the later steps undone. Order matters: the install path is read
 * from the release key before that key is deleted, and processes are ended before their folders
 * are removed.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Runs as one block on the caller's thread. Progress values are absolute percentages that
        /// end at 95, and either delegate may be null, which is why every call is guarded.
        /// </summary>
        private void CleanAutoCAD2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // ========== 2023版本共享组件清理（用户勾选后执行） ==========
            if (cleanSharedComponents)
            {
                // Every log line starts with the local time in 24-hour HH:mm:ss form in square
                // brackets, e.g. "[14:05:09] " followed by the message text.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 开始清理2023版本共享组件");

                // An exception from any shared-component step is caught below, logged with its
                // message and not rethrown. A failure part way skips the remaining shared steps,
                // but the main cleanup that follows still runs.
                try
                {
                    // 1. 停止Autodesk Access Service和相关进程
                    StopService("Autodesk Access Service Host");
                    // Processes are ended after the service stop and before their directories are
                    // deleted at step 7, because Windows keeps a running program's executable open
                    // and that blocks removing it.
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");

                    // 2. 清理Access/SSO/Interoperability注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                    // Only these three UPI2 subkeys are deleted by name rather than the UPI2
                    // parent, so other subkeys under UPI2 stay; the main stage removes nine more
                    // by name later.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{88003D19-C1C3-402D-A162-42D9B924266C}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}");
                    // Each log line records only that its step was reached; whether each
                    // DeleteRegistryKey call found and removed its key is not checked here.
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理Autodesk Access/SSO/Interoperability注册表");

                    // 3. 清理2023版本的材质库/SSO安装注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
                    // The same four product codes are removed again under the per-machine UserData
                    // tree at step 4. The two lists must stay one for one, or half of each
                    // installer record is left behind.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\91D300883C1CD2041A26249D9B4262C6");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0");
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理2023版本材质库/SSO注册表");

                    // 4. 清理2023版本Installer UserData
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
                    // S-1-5-18 is the well-known LocalSystem SID, the UserData branch used for
                    // per-machine installs. This list matches the four codes of step 3 exactly.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91D300883C1CD2041A26249D9B4262C6");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0");
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理2023版本Installer用户数据");

                    // 5. 清理2023版本卸载注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88003D19-C1C3-402D-A162-42D9B924266C}");
                    // Uninstall entries are named either by a braced GUID or by a plain name, and
                    // each path must match the subkey name exactly.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                    // WOW6432Node is the 32-bit registry view. These entries are reached only
                    // through this explicit path, not through the 64-bit Uninstall paths above.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}");
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理2023版本卸载注册表");

                    // 6. 停止AdskLicensingService并删除许可目录
                    StopService("AdskLicensingService");
                    // The licensing agent is ended after its service is stopped, so neither one
                    // holds files in the two licensing directories deleted next.
                    KillProcess("AdskLicensingAgent.exe");
                    // These paths are fixed on drive C. On a machine where Program Files or
                    // ProgramData lives elsewhere, they point at folders that do not exist.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理2023版本许可服务");

                    // 7. 删除2023版本共享组件安装目录
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");
                    // 清理ODIS父目录下残留的2023注册表项
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                    if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已删除2023版本共享组件目录");
                }
                catch (Exception ex) { if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2023共享组件清理异常：" + ex.Message); }

                // With the option ticked, the bar shows 15 here and is then set to 0 and 10 right
                // below, so it moves backwards before the main stage starts.
                if (updateProgress != null) updateProgress(15);
            }
            // These two updates run whether or not the shared stage ran, so the main stage always
            // starts the bar at 0 and then 10.
            if (updateProgress != null) updateProgress(0);
            if (updateProgress != null) updateProgress(10);
            // Blocks the calling thread for 500 ms; if that thread owns a window, the window stops
            // responding for that half second.
            System.Threading.Thread.Sleep(500);
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 本次清理版本号：AutoCAD 2023");
            // The install location must be read here, because step 7 deletes this R24.2 key and
            // its AcadLocation value. The subkey path is fixed to a single product and language
            // code.
            var installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.2\ACAD-6101:804", "AcadLocation", logMessage);
            // A null result is logged with the already-cleaned text, so an absent value is
            // reported as if an earlier run had removed it.
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 1. 读取安装目录: " + (installDir ?? "已清理"));
            // Deletion needs a non-empty path that IsRootDirectory does not flag. Any other value
            // takes the else branch and nothing is deleted.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2. 已删除软件安装目录：" + installDir);
            }
            else
            {
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2. 安装目录未找到或为根目录，跳过删除");
            }
            if (updateProgress != null) updateProgress(25);
            // This process is ended before the folders of the same name under Program Files and
            // ProgramData are deleted in step 9.
            KillProcess("GenuineService.exe");
            // The Start menu folder and first shortcut carry the Simplified Chinese edition
            // suffix, so editions installed under other names are not matched.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2023 - 简体中文 (Simplified Chinese)");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 3. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(35);
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2023 - 简体中文 (Simplified Chinese).lnk");
            // Both the suffixed and the plain shortcut name are tried, but only on the Public
            // desktop; shortcuts on a user's own desktop are left.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2023.lnk");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(45);
            // ClassesRoot holds the ProgID keys that map drawing files to the program, so removing
            // them clears the file-open association.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.6101.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress(55);
            // All nine product codes here are removed again under the per-machine UserData tree in
            // step 7. Changing one list means changing the other.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(65);
            // The release key is deleted in both hives, the user one a few lines below. This
            // LocalMachine key is the one read for AcadLocation, so this line must stay after that
            // read.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{19D3B984-2235-3502-B419-4D91718C93E1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1BB0FCC3-FC77-4155-BD66-73696974E1E5}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{2F24713E-9B9A-45E7-BEAB-8AD0DF0E12B1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{320D5FC7-C5A7-43B6-812A-3D40823B95CE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9366CC0E-5E6D-4964-8601-2B2E29D98F98}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B6684472-E058-495A-8654-007B6BB0DA41}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B8E195A-0082-4B8F-9284-0FCCB6017C23}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AB49421-ADA1-4512-9E47-0AE9906F6A28}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B3E75E9-3FAA-446A-B11F-9B78D6106B3A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{60EAE2C3-F03A-30B3-A281-C2ECD751E67D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C7D3D83-B9A1-3A6A-94EE-7DD067BC008A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FB3A471-BAFE-379D-AE7F-9ECF1E74401D}");
            // This GUID also appears as a UPI2 subkey just above, and both entries are removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{293C8AB2-59FA-4C6E-A707-EE7457D8F567}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4EF1F1D4-E74F-45A8-AF89-95907847D484}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DE8DA5A8-C311-4F2B-B1C3-27A8BC154154}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
            // GetCurrentUserSid supplies the UserData branch for per-user installs. If it returns
            // null, C# string concatenation treats it as empty and the paths become
            // UserData\\Products\\... with no SID segment.
            string sid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\12494BA51ADA2154E974A09E09F6A682");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\4D1F1FE4F47E8A54FA98590987744D48");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\8A5AD8ED113CB2F41B3C728ACB511445");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\A591E8B22800F8B42948F0CC6B10C732");
            // The same four codes are then deleted from the current user's Installer Products and
            // Features keys, so each per-user record is removed in all three places it is listed.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\12494BA51ADA2154E974A09E09F6A682");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\4D1F1FE4F47E8A54FA98590987744D48");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8A5AD8ED113CB2F41B3C728ACB511445");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A591E8B22800F8B42948F0CC6B10C732");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\12494BA51ADA2154E974A09E09F6A682");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\4D1F1FE4F47E8A54FA98590987744D48");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8A5AD8ED113CB2F41B3C728ACB511445");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A591E8B22800F8B42948F0CC6B10C732");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(75);
            // The base folders come from the current user's Shell Folders registry values rather
            // than fixed paths, so they follow a relocated profile.
            string appDataLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Each group is skipped when its value is missing or empty, since Path.Combine throws
            // on a null first argument.
            if (!string.IsNullOrEmpty(appDataLocal))
            {
                DeleteDirectory(Path.Combine(appDataLocal, "Autodesk\\AutoCAD 2023"));
                DeleteDirectory(Path.Combine(appDataLocal, "Autodesk\\AutoCAD-OpenInDesktop"));
                // The ODIS folder names are matched literally, including underscores and the
                // edition suffix.
                DeleteDirectory(Path.Combine(appDataLocal, "Autodesk\\ODIS\\AutoCAD_2023"));
                DeleteDirectory(Path.Combine(appDataLocal, "Autodesk\\ODIS\\AutoCAD_2023_-_简体中文_Simplified_Chinese"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                // Roaming AppData holds a folder for this release plus 2023 subfolders of two
                // other component trees; all three are deleted only when the AppData value was
                // found.
                DeleteDirectory(Path.Combine(appData, "Autodesk\\AutoCAD 2023"));
                DeleteDirectory(Path.Combine(appData, "Autodesk\\ADPSDK\\ACD\\2023"));
                DeleteDirectory(Path.Combine(appData, "Autodesk\\Inventor Interoperability 2023"));
            }
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(85);
            // The ProgramData paths are fixed on drive C, regardless of where ProgramData actually
            // is.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\AutoCAD 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2023 - 简体中文 (Simplified Chinese)");
            // The service folders are removed from both the Uninstallers area and ProgramData
            // here, and from Program Files just below, matching the process ended in step 3.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Only this release's XML file is deleted from the folder, so files for other releases
            // in the same folder stay.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2023.xml");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            // The two plug-in bundles under the 32-bit Program Files folder are deleted whole,
            // whichever release put them there.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 9. 已清理程序数据残留文件");
            // This is the last update; the method never reports 100 itself.
            if (updateProgress != null) updateProgress(95);
        }
    }
}

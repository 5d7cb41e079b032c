/*
 * Removes what a 3ds Max 2021 installation leaves on a Windows machine in one sequential pass: the
 * install folder, shortcuts, Windows Installer and uninstall registry records, per-user settings
 * and program data, and, on request, shared Autodesk components. The install folder is read from
 * the product's own HKLM key, and the current user's folders come from the Explorer Shell Folders
 * key, so that key has to be read before it is deleted further down. Progress is reported as fixed
 * percentages and numbered, timestamped status lines go to the log. Either callback may be null,
 * and each use is guarded.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;
using System.Web.Script.Serialization;

namespace Norreren
{
    /// <summary>
    /// 3ds Max清理器
    /// </summary>
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// updateProgress receives whole percentages in rising order: 10, 15, 18, 20, 25, 30, 40,
        /// 50, 60, 70 and finally 90. cleanSharedComponents only decides whether step 10 runs. When
        /// it is false, progress jumps straight from 70 to 90. The last value reported here is 90,
        /// not 100.
        /// </summary>
        private void Clean3Dmax2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
            {
                // Every log line starts with the local time in 24-hour HH:mm:ss form, so a message
                // written at 2:05:09 PM begins with "[14:05:09]".
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2021 =====");
            }
            
            // The 23.0 key is the one this method treats as 3ds Max 2021's HKLM record. The same
            // key is deleted later, in the registry step, so this read must stay ahead of that
            // deletion. Otherwise installDir comes back empty and the folder removal below is
            // skipped.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\23.0", "Installdir", logMessage);
            if (logMessage != null)
            {
                // A null result is logged with the "未找到" text instead of a path, and the run
                // carries on.
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
            }
            updateProgress?.Invoke(10);
            
            // 删除安装目录（排除根目录）
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // The guard skips a null or empty value and any path IsRootDirectory reports as a
                // root, such as a bare drive. A bad registry value therefore cannot widen the
                // deletion to a whole volume.
                DeleteDirectory(installDir);
                if (logMessage != null)
                {
                    // The message is only written when the deletion branch actually ran.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
                }
            }
            updateProgress?.Invoke(15);
            
            // 停止Genuine Service进程
            KillProcess("GenuineService");
            if (logMessage != null)
            {
                // The process is ended before its folder under Local AppData is removed, because
                // Windows keeps the files of a running executable in use and they could not be
                // deleted.
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已终止GenuineService进程");
            }
            updateProgress?.Invoke(18);

            // Shell Folders holds the resolved paths of the current user's special folders. This
            // value is read once here and reused by the later settings and program-data steps.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // If the value is missing, `?? ""` keeps Path.Combine from throwing on a null
            // argument. The combined result is then just the relative part, for example
            // "Programs\Autodesk\Genuine Service".
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));
            updateProgress?.Invoke(20);

            // Fixed paths like this one are used exactly as written on drive C. They are not
            // derived from environment variables or the registry.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2021");
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            }
            updateProgress?.Invoke(25);
            
            // 删除桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2021.lnk");
            
            string desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            // The user's own desktop is checked for both language variants of the shortcut. The
            // public desktop above only gets the plain "3ds Max 2021" name.
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2021 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2021 - English.lnk"));
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            }
            updateProgress?.Invoke(30);

            // 清理Installer Products（8个GUID）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0E617BB000120160000090D72C3F45FD");
            // These eight keys, from the one just above through the last in this group, are
            // Windows Installer product registrations stored under their 32-character product code
            // names. The same eight codes are removed again under the LocalSystem user-data branch
            // in the next registry step, so the two lists must change together.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC12020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3548376F124469F43932B9B8086E6CDF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5D697B348A9A44D4FAA83DBF1DFB869A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\791444342487CF146A43D3997EC32642");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\73EB29290B69E374582076F5CC131DF3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B8853A199BD1B8241A675A13516C91F9");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F9C22D3778AB8A648BDF1F71957C321E");
            
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }
            updateProgress?.Invoke(40);

            // 清理软件安装位置注册表信息
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2021.0");
            // The first five removals in this step go through DeleteRegistryKey32 and the rest
            // through DeleteRegistryKey. Moving an entry from one group to the other changes which
            // helper handles it.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2021");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{BAF67399-85CD-4555-9B49-1F80EB921C35}");
            // This code also appears under UPI2 and under Uninstall below, so the same product is
            // cleared from all three places.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{CDCC6F31-2021-4900-8E9B-D562B70697B6}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
            // This is the key the install folder was read from at the start. Deleting it here,
            // after the folder is gone, keeps that first read valid.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\23.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion25.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R23.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2021");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_3dsMax\2021");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0BB716E0-2100-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{43B796D5-A9A8-4D44-AF8A-D3FBD1BF68A9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{73D22C9F-BA87-46A8-B8FD-F11759C723E1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{91A3588B-1DB9-428B-A176-A53115C6199F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{CDCC6F31-2021-4900-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F6738453-4421-4F96-9323-9B8B80E6C6FD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2021");
            // HKCU entries apply only to the user running the cleaner. Other profiles on the
            // machine keep their own copies.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2021");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\23.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion25.0");

            // The SID picks the per-user Installer user-data branch. The HKCU Products key just
            // after it is the matching record in the current user's hive, and the two are removed
            // together.
            string userSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
            // A null SID would be interpolated as an empty string, leaving the path with an empty
            // segment between UserData and Products.
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\42600A459FE32A94299A2744AEDD2021");

            // Each Uninstall subkey is an entry that Windows lists under installed programs.
            // Removing them drops these products from that list, even when their files were
            // already deleted above. Entries can be named by a GUID in braces or by a plain
            // product name, as the last one is.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-2100-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{43444197-7842-41FC-A634-3D99E73C6224}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{35156605-CE91-4AF6-8207-56211CB30369}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{43B796D5-A9A8-4D44-AF8A-D3FBD1BF68A9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{73D22C9F-BA87-46A8-B8FD-F11759C723E1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{84D3A5E6-54DF-38B5-B26F-8E542404F383}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{91A3588B-1DB9-428B-A176-A53115C6199F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9292BE37-96B0-473E-8502-675FCC31D13F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2021-4900-8E9B-D562B70697B6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6738453-4421-4F96-9323-9B8B80E6C6FD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Unit Schemas 2021");

            // S-1-5-18 is the well-known SID of the LocalSystem account, under which Windows
            // Installer records per-machine installs. These are the same eight codes as the
            // Classes\Installer\Products group earlier.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3548376F124469F43932B9B8086E6CDF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\791444342487CF146A43D3997EC32642");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000120160000090D72C3F45FD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC12020094E8B95D267B60796B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5D697B348A9A44D4FAA83DBF1DFB869A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\73EB29290B69E374582076F5CC131DF3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B8853A199BD1B8241A675A13516C91F9");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F9C22D3778AB8A648BDF1F71957C321E");

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }
            updateProgress?.Invoke(50);

            // 清理用户配置信息
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // localAppData comes from the earlier Shell Folders read, and appData is read just
            // above. A missing value again reduces each path to its relative part.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2021 - 64bit"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\3dsMax 2021"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\ADPSDK\3DSMAX\2021"));
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }
            updateProgress?.Invoke(60);

            // 清理程序数据残留
            string currentUser = GetCurrentUserName();
            // The profile path is built as C:\Users plus the current user name, not read from the
            // registry. A profile stored elsewhere, or under a folder name that differs from the
            // user name, is not reached.
            DeleteDirectory(@"C:\Users\" + currentUser + @"\Autodesk\3ds Max 2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2021");
            // Several folders here belong to components that were installed alongside 3ds Max,
            // such as coordinate systems, Civil View, Substance and Revit data. They are removed
            // unconditionally, not only when shared cleaning is chosen.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Civil View\2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2021");
            // Only this single configuration file is deleted, not the Synergy folder, so any other
            // files in that folder stay.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2021.23.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2021");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2021");
            // This removes the same Genuine Service folder as the earlier step. If that first
            // attempt left anything behind, it gets another try once the rest of the program data
            // is gone.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }
            // This is the last progress point that always comes from the 2021-specific cleanup.
            // Everything after it depends on cleanSharedComponents, apart from the final 90.
            updateProgress?.Invoke(70);

            // 清理共享组件
            if (cleanSharedComponents)
            {
                // The service is stopped and the related processes are ended before their folders
                // further down are deleted, so running executables do not hold those files. Each
                // process is targeted by name, which ends it no matter which product started it.
                StopService("Autodesk Access Service Host");
                KillProcess("AdSSO");
                KillProcess("AdskAccessCore");
                KillProcess("AdskAccessUIHost");
                KillProcess("ADPClientService");
                KillProcess("AdskAccessServiceHost");
                KillProcess("AdskAccessService");
                KillProcess("AdskIdentityManager");
                // These records follow the same pattern as the main product: UPI2 entries,
                // Classes\Installer\Products registrations, their LocalSystem user-data copies and
                // Uninstall entries. Keys that belong together must be kept in step with one
                // another.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\072ADF9C9B0AEE5478843FD71F737076");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\275955C801A42C343964E6C7E7104278");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6895454B20090904E985449F582FFFF4");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\95463CFE98DC3F44AB407B5C081499FA");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DEFF8D96E41B8994BB2C3505601E596D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F01CD7BA27D109F489F8DC2C6D23A384");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\072ADF9C9B0AEE5478843FD71F737076");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\275955C801A42C343964E6C7E7104278");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6895454B20090904E985449F582FFFF4");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\95463CFE98DC3F44AB407B5C081499FA");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DEFF8D96E41B8994BB2C3505601E596D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F01CD7BA27D109F489F8DC2C6D23A384");
                // As with the main product, these Uninstall entries and the SharedComponents key
                // go through DeleteRegistryKey32 rather than DeleteRegistryKey.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{69D8FFED-B14E-4998-BBC2-535006E195D6}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C559572-4A10-43C2-9346-6E7C7E012487}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AB7DC10F-1D72-4F90-988F-CDC2D6323A48}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B4545986-9002-4090-9E58-44F985F2FF4F}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C9FDA270-A0B9-45EE-8748-F37DF1370767}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EFC36459-CD89-44F3-BA04-B7C5804199AF}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{8C559572-4A10-43C2-9346-6E7C7E012487}");
                // Only the 2021-labelled material library and texture sets are removed. Materials
                // folders for other years stay in place.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2021");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Medium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021PrismBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021PrismLow");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021PrismMedium");
                // The sign-in, ODIS, identity manager and Access folders are not tied to a year.
                // Removing them affects every Autodesk product on the machine, which is why they
                // sit behind the cleanSharedComponents switch.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // The ODIS registry key is removed after its program and data folders, which
                // completes the ODIS cleanup.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // The licensing service is stopped and its agent ended right before the licensing
                // folders are deleted, following the same order as the Access components above.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                // CleanSharedComponents runs last and receives only the log callback. Progress
                // stays at 70 while it works and only moves on at 90.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                {
                    // This summary line is written only when the shared branch ran. Without it,
                    // the log jumps from step 9 to the closing banner.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2021 Access/SSO/材质库/Licensing Service/ODIS等）");
                }
            }

            // 90 is reported whether or not the shared branch ran.
            updateProgress?.Invoke(90);

            if (logMessage != null)
            {
                // The closing banner is logged as soon as the last call returns. It is not a sign
                // that every path or key was actually found and removed.
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2021 清理完成 =====");
            }
        }
    }
}

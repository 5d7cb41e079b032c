/*
 * Removes an AutoCAD Electrical 2023 installation and what it leaves behind on the machine, then
 * optionally removes the 2023 shared sign-in, ODIS and licensing components. One private method
 * does the work in a fixed order: it reads the install folder from the registry and deletes it,
 * then removes shortcuts, file associations, installer and uninstall registry entries, per-user
 * settings and program-data folders. The helper calls it uses (GetRegistryValue, DeleteDirectory,
 * DeleteFile, DeleteRegistryKey, KillProcess, StopService, IsRootDirectory) are members of the
 * same partial class. Each stage writes a timestamped line through the log delegate and moves the
 * progress delegate forward. An exception aborts whatever steps remain.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Principal;


namespace Norreren
{
    /// <summary>
    /// AutoCAD Electrical 清理模块
    /// </summary>
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates are nullable and are only called through ?.Invoke, so a caller can pass
        /// null for either one to run without progress or logging. cleanSharedComponents controls
        /// only the final block, which is reached after the progress report of 90. The steps run
        /// strictly in sequence with no checks between them. Any exception from a helper outside
        /// the shared-component block skips every later step and goes to the outer catch.
        /// </summary>
        private void CleanAutoCADElectrical2023(UpdateProgressDelegate? updateProgress, LogMessageDelegate? logMessage, bool cleanSharedComponents)
        {
            try
            {
                // Every log line starts with the local time in 24-hour HH:mm:ss form, for example
                // "[14:05:09] ", so the lines from one run can be read in order.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2023");
                // Progress is reported as fixed values that only increase: 10, 30, 40, 50, 60, 70,
                // 75, 85, 90. The shared-component block adds no further report.
                updateProgress?.Invoke(10);

                // ============ 阶段 1: 获取安装路径并删除主程序文件 ============
                string? autoCADElecPath = GetRegistryValue(
                    RegistryHive.LocalMachine, 
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2\ACAD-6107:804", 
                    "AcadLocation", 
                    logMessage);
                // A missing value is logged with the "not found" text in place of a path. The
                // install folder has to be read here, before stage 4 deletes the HKLM AutoCAD
                // R24.2 key that holds AcadLocation, or the path could no longer be found.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {autoCADElecPath ?? "未找到"}");
                
                // Both guards must pass before the recursive delete runs. A null or empty
                // AcadLocation skips it. A value that IsRootDirectory flags, such as a bare drive
                // root, is also skipped, so a bad registry value cannot make the whole drive the
                // delete target.
                if (!string.IsNullOrEmpty(autoCADElecPath) && !IsRootDirectory(autoCADElecPath))
                {
                    // The folder is deleted straight from the registry value, with no check that
                    // it belongs to this product. The root-directory guard above is the only limit
                    // on what this call can remove.
                    DeleteDirectory(autoCADElecPath);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{autoCADElecPath}");
                }
                else
                {
                    // A single message covers both skip cases: a value that is missing or empty,
                    // and a value that is a root directory.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
                }
                updateProgress?.Invoke(30);

                // ============ 阶段 2: 清理开始菜单和桌面图标 ============
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2023 - 简体中文 (Simplified Chinese)");
                // These are Start Menu entries for all users under ProgramData, so removing them
                // affects every account on the machine, not just the current one.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Content Migration Utility for AutoCAD Electrical.lnk");
                // The process is ended in the middle of the shortcut stage and ended again in
                // stage 5. It has to stop before its program and data folders are deleted later in
                // the method.
                KillProcess("GenuineService.exe");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                updateProgress?.Invoke(40);

                // Public Desktop shortcuts show on every user's desktop. Each one is removed by
                // its exact file name, so a shortcut the user has renamed stays in place.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2023 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Content Migration Utility for AutoCAD Electrical.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                updateProgress?.Invoke(50);

                // ============ 阶段 3: 清理注册表 ============
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.6107.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                updateProgress?.Invoke(60);

                // 清理 HKLM 相关 Products
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\62A06A0270164080184C2DE568DFC96A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E6923AAD701612641862A3BDCF5E941B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701600001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701600001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701600001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701640801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701640801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701640801620FCF3A3907BD7");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                updateProgress?.Invoke(70);

                // ============ 阶段 4: 清理安装位置路径相关注册表 ============
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.2");
                // Removes the Desktop App and Inventor Interoperability version keys that sit
                // alongside the product key. The product's own R24.2 key is deleted just before
                // this, and only after AcadLocation was already read from it.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0");

                // 清理 UPI2 相关 GUID
                string[] upi2_2023 = { 
                    "{19D3B984-2235-3502-B419-4D91718C93E1}", "{1BB0FCC3-FC77-4155-BD66-73696974E1E5}", 
                    "{282937BA-0FB6-4BEF-9141-7AF951975CA5}", "{320D5FC7-C5A7-43B6-812A-3D40823B95CE}", 
                    "{5752D348-EB45-4BF3-9682-1D13270DB864}", "{718F203B-C3BA-41FD-AB3E-2FAC7A812790}", 
                    "{71A6380A-33D1-42A4-A95E-7989320E6D43}", "{71E793FD-B1F6-4196-9D86-01142C6C8343}", 
                    "{8514CEFA-1876-44D1-83EC-8D5A462009C5}", "{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}", 
                    "{9366CC0E-5E6D-4964-8601-2B2E29D98F98}", "{98369B5D-4561-4A46-9078-9087CBB45B67}", 
                    "{9A958F35-ABC4-4FF2-8459-66C65DD11DA2}", "{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}", 
                    "{EA11E008-B335-4878-A2DA-541EA8CC864B}", "{FD1F4FD8-2DAB-4EC7-8D3F-C271D883E9AB}" 
                };
                // Sixteen GUID-named subkeys under HKLM\SOFTWARE\Autodesk\UPI2 are deleted in
                // order, one DeleteRegistryKey call each.
                foreach (string guid in upi2_2023) 
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{guid}");

                // The CurrentUser hive is the one for the account running this process. Settings
                // of other user accounts on the machine are not touched by these three calls.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.2");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Content Migration Utility for AutoCAD Electrical Language Pack - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0");

                // Uninstall 项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{20A60A26-6107-0804-81C4-D25E86FD9CA6}");
                // The Windows Programs and Features list is built from the subkeys of the
                // Uninstall key. Deleting these GUID entries takes the matching packages off that
                // list even though their uninstallers were never run.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6107-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B8E195A-0082-4B8F-9284-0FCCB6017C23}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AB49421-ADA1-4512-9E47-0AE9906F6A28}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{682D036D-F258-3F4C-A875-BF30F318638B}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B3E75E9-3FAA-446A-B11F-9B78D6106B3A}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DAA3296E-6107-4621-8126-3ADBFCE549B1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}");
                
                // WOW6432 分支
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{293C8AB2-59FA-4C6E-A707-EE7457D8F567}");
                // WOW6432Node is the branch where 32-bit installers write on 64-bit Windows. The
                // path is spelled out in full here, so these entries are addressed directly rather
                // than through registry redirection.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4EF1F1D4-E74F-45A8-AF89-95907847D484}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DE8DA5A8-C311-4F2B-B1C3-27A8BC154154}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

                // S-1-5-18 下的 Products
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76");
                // S-1-5-18 is the well-known SID of the LocalSystem account, under which Windows
                // Installer stores per-machine product data. The IDs match the
                // Classes\Installer\Products list from stage 3.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\62A06A0270164080184C2DE568DFC96A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6923AAD701612641862A3BDCF5E941B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701600001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701600001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701600001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701640801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701640801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701640801620FCF3A3907BD7");

                // The SID comes from the token of the current process. If the User property is
                // null, the value falls back to an empty string and the four per-user UserData
                // deletions below are skipped rather than building a path with an empty segment.
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These four IDs are separate from the per-machine set above. They are the
                    // same four that are removed from the current user's Installer Products and
                    // Features keys next.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\12494BA51ADA2154E974A09E09F6A682");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\4D1F1FE4F47E8A54FA98590987744D48");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\8A5AD8ED113CB2F41B3C728ACB511445");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A591E8B22800F8B42948F0CC6B10C732");
                }

                // CU Products
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\12494BA51ADA2154E974A09E09F6A682");
                // Per-user installs keep records under both Installer\Products and
                // Installer\Features in HKCU. Both branches are cleared for each of the four IDs.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\4D1F1FE4F47E8A54FA98590987744D48");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8A5AD8ED113CB2F41B3C728ACB511445");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A591E8B22800F8B42948F0CC6B10C732");

                // CU Features
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\12494BA51ADA2154E974A09E09F6A682");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\4D1F1FE4F47E8A54FA98590987744D48");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8A5AD8ED113CB2F41B3C728ACB511445");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A591E8B22800F8B42948F0CC6B10C732");

                // Progress moves from 70 to 75 even though this stage made the most registry
                // calls. The values are set by stage, not by how much work each stage does.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(75);

                // ============ 阶段 5: 清理用户配置、注册表及程序数据 ============
                KillProcess("AutodeskDesktopApp.exe");
                // The Desktop App and its manager service process are ended before the Desktop App
                // folders under AppData, Local AppData and Program Files (x86) are deleted below.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");

                // The per-user folder roots are read from the current user's Explorer Shell
                // Folders key. They therefore follow that account's profile location and not a
                // fixed drive.
                string? localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string? appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? string.Empty fallback keeps null out of Path.Combine, which throws
                // ArgumentNullException for a null argument. Without it, a missing value would go
                // to the outer catch and stop every step after this one.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2023"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2023"));

                // These folders sit under the roaming AppData root, unlike the Local AppData
                // folders above. ApplicationPlugins is removed as a whole folder, including any
                // plug-in bundles it holds.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2023"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ApplicationPlugins"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Interoperability 2023"));

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                updateProgress?.Invoke(85);

                // From here to the Public Documents block the paths are fixed absolute locations.
                // They are not taken from the registry and do not depend on the install folder
                // read in stage 1.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2023");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // Only this one XML file is removed from CADManagerCtrlUtility. The folder and any
                // files in it for other products stay.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2023.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2023 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                DeleteDirectory(@"C:\Program Files\Autodesk\Content Migration Utility for AutoCAD Electrical");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Inventor Interoperability 2023");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                
                // Public Documents
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2023");
                // The Public Documents folders are shared by all users, so removing them deletes
                // content that any account saved there.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2023");

                // This report of 90 is the last progress update when the run succeeds, whether or
                // not the shared-component block runs after it.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                updateProgress?.Invoke(90);

                // ============ 清理 2023 版本共享组件及授权重度残留 ============
                if (cleanSharedComponents)
                {
                    // The block is opt-in because it removes sign-in, ODIS, materials and
                    // licensing components that are not tied only to AutoCAD Electrical.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 2023 版本共享组件");
                    // The inner try keeps a failure here inside this block. It is logged as a
                    // shared-component error, the remaining shared steps are skipped, and the
                    // outer catch and its progress report of 100 are never reached.
                    try 
                    {
                        // The access service is stopped first, then its host, core, UI and
                        // identity-manager processes are ended. After that their registry entries
                        // and Program Files folders can be removed.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // 注册表
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // Some keys here repeat ones already targeted earlier in the method, such
                        // as the UPI2 EA11E008 entry and the 37BAFE4C Products key. This block can
                        // therefore also run against an installation that stages 1–5 already
                        // partly cleared.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{88003D19-C1C3-402D-A162-42D9B924266C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\91D300883C1CD2041A26249D9B4262C6");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91D300883C1CD2041A26249D9B4262C6");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88003D19-C1C3-402D-A162-42D9B924266C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}");

                        // 文件夹
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        // The identity manager folder is deleted only after
                        // AdskIdentityManager.exe was ended at the start of this block.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");
                        // The licensing service is stopped and its agent process ended just before
                        // the two AdskLicensing folders are deleted, so the same pattern of
                        // stopping first and deleting second applies here.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This line is logged only when every step in the block returned without
                        // throwing.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2023 版本共享组件");
                    }
                    catch(Exception ex) 
                    { 
                        // Only the exception message is logged. The block stops at the step that
                        // failed, and any key or folder listed after it is left in place.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}"); 
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the product and gives the exception text. All steps after the
                // one that threw, including the shared-component block, are not run.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2023 异常：{ex.Message}");
                // Progress is set to 100 after a failure, while the success path's last report is
                // 90.
                updateProgress?.Invoke(100);
            }
        }
    }
}

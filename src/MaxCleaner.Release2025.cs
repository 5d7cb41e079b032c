/*
 * Removes what an install of 3ds Max 2025 leaves behind on this machine so it can be installed
 * again. It clears the install folder read from the registry, the Start menu and desktop
 * shortcuts, installer and uninstall registry keys, per-user settings and program-data folders,
 * and, when asked, shared components along with their services and processes. The single method
 * runs eight numbered steps in a fixed order, logging a timestamped message after most of them and
 * raising a progress value from 0 to 90. Registry reads and deletes, file and directory deletes,
 * service stops, process kills and the current user's SID and name all come from helpers elsewhere
 * in the partial MaxCleaner class.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates are optional: every progress report and log call is guarded by its own
        /// null check, so passing null for either just silences that channel. The
        /// cleanSharedComponents flag only gates step 8; steps 1 to 7 always run.
        /// </summary>
        private void Clean3Dmax2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk 3Dmax 2025");
            if (updateProgress != null) updateProgress(0);

            // 1. 安装目录
            string rawInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\27.0", "Installdir", logMessage);
            // The install folder is deleted only when the registry value exists and
            // IsRootDirectory does not report it as a root. A missing or empty value skips both
            // the delete and its log line, but progress still moves to 20.
            if (!string.IsNullOrEmpty(rawInstallDir) && !IsRootDirectory(rawInstallDir))
            {
                DeleteDirectory(rawInstallDir);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 已删除软件安装目录：{rawInstallDir}");
            }
            if (updateProgress != null) updateProgress(20);

            // 2. 清理开始菜单
            string startMenuPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2025";
            DeleteDirectory(startMenuPath);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(30);

            // 3. 桌面
            string publicDesktopLink = @"C:\Users\Public\Desktop\3ds Max 2025.lnk";
            DeleteFile(publicDesktopLink);

            // The desktop location is read from the current user's Shell Folders key rather than
            // assumed, because the public desktop above is a fixed path. Both the plain and the
            // "Simplified Chinese" shortcut names are removed when the value is present.
            string regDesktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            if (!string.IsNullOrEmpty(regDesktop))
            {
                DeleteFile(Path.Combine(regDesktop, "3ds Max 2025 - Simplified Chinese.lnk"));
                DeleteFile(Path.Combine(regDesktop, "3ds Max 2025.lnk"));
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(40);

            // 4. 主程序注册表
            string[] products1 = { 
                "11A23538435AA534E9E3B9015D52BB0E", "7202D7DED7CD26C4E80DDE2B6B499240", "B9C7D2F3DD84BDB4FA998A356613AAE7", 
                "F35E14B3C57C96E49B8B01D9820A293B", "FE6A7E619F6B4444B96B61E3181BB889", "0879DF56681B7A24AA32D541D6E9B729", 
                "538519ECDF977D749AB9589327403C1A", "A9E245422EE87024A8B216CDE772032E", "B01D4970D3DA7BF449E3009455255E2E", 
                "2AFF9028456E7FD4185073965026B9DF", "34FA4FB172AB12D46B3CD7AB52534CC3", "4D0441ED4713DC943AA68B9B907DC514", 
                "5046ED12ED1996A48ABF8483747F206C", "A2736AA099123F34B84986ABFC69F47A", "AD8F09A29D4811B4E907F095872AF04B", 
                "48240AD9AC9BE443D8E958AD4176FC9D", "71FA41566469B084F96582F966FEA2C0", "BCD0120BB69C2DC4A962E4939EAE364E", 
                "D34B83C76295CEF41825173CE1FEF738", "D427DF1D6A1BC7B46B14A301A3430B26", "FF80C2AB43B225E44AAE054B11D052C3"
            };

            // products1 entries are bare 32-character hex strings appended directly to the
            // Installer\Products path. This step sets no progress value of its own, so the bar
            // jumps from 40 to 60 only after step 5.
            foreach (var p in products1)
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Classes\Installer\Products\{p}");
            
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理主程序注册表关联信息");

            // 5. 软件安装位置注册表
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            // These first two keys go through DeleteRegistryKey32 while the rest of the step uses
            // DeleteRegistryKey. The GUID in this path also appears in products2 below, so it is
            // cleared under both the Autodesk and the Uninstall roots.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3ds Max 2025");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\27.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R27.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5E0C893D-500F-464D-918C-A1B52C6FE255}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{637F3C2F-9F16-4A1A-8A7B-77F11CE6DA25}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D8FDD5F4-F9C8-48F5-A08F-38CF9414CD11}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A3ECABE-6E2D-41BC-A94C-C4282717E9E7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{598C8C8F-BEEA-4582-9DA2-A846DAAE9E46}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{AB188684-AB71-48DF-BC46-FEAAD1F230F2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D8960770-819D-4E16-ABFD-3EFB27D0F60F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2025");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\27.0");
            // The SID is fetched here because the next two lines remove the same product code
            // twice: once under the current user's hive and once under that user's UserData branch
            // in LocalMachine.
            string userSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\0770698DD91861E4BADFE3BF720D6FF0");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\0770698DD91861E4BADFE3BF720D6FF0");

            string[] products2 = {
                "4712E59E-65F3-33D5-826E-9E69C179657E", "3D1C904D-9502-3A68-B6E3-055DC64906EE", "BFCEFC3B-5385-3743-9FC9-BFC77273379D",
                "16E7A6EF-B6F9-4444-9BB6-163E81B18B98", "3B41E53F-C75C-4E69-B9B8-109D28A092B3", "3F2D7C9B-48DD-4BDB-AF99-A8536631AA7E",
                "ED7D2027-DC7D-4C62-8ED0-EDB2B6942904", "0794D10B-AD3D-4FB7-943E-00495552E5E2", "24542E9A-8EE2-4207-8A2B-61DC7E2730E2",
                "65FD9780-B186-42A7-AA23-5D146D9E7B92", "CE915835-79FD-47D7-A99B-85397204C3A1", "0AA6372A-2199-43F3-8B94-68BACF964FA7",
                "1AF7D2C4-AA44-3536-92CF-33EB9895B645", "1BF4AF43-BA27-4D21-B6C3-7DBA2535C43C", "21DE6405-91DE-4A69-A8FB-483847F702C6",
                "2A90F8DA-84D9-4B11-9E70-0F5978A20FB4", "8209FFA2-E654-4DF7-8105-376905629BFD", "DE1440D4-3174-49CD-A36A-B8B909D75C41",
                "14FA05D6-D56B-3FDC-8E00-9025FE259283", "6514AF17-9646-480B-9F56-289F66EF2A0C", "7C38B43D-5926-4FEC-8152-71C31EEF7F83",
                "83532A11-A534-435A-9E3E-9B10D525BBE0", "9DA04284-B9CA-344E-8D9E-85DA1467CFD9", "B0210DCB-C96B-4CD2-9A26-4E39E9EA63E4",
                "BA2C08FF-2B34-4E52-A4EA-50B4110D253C", "D1FD724D-B1A6-4B7C-B641-3A103A34B062", "D8960770-819D-4E16-ABFD-3EFB27D0F60F"
            };

            foreach (var p in products2)
            {
                // The triple braces in the interpolated string emit literal braces around the
                // value. For example, "4712E59E-65F3-33D5-826E-9E69C179657E" becomes the key
                // Uninstall\{4712E59E-65F3-33D5-826E-9E69C179657E}.
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{{{p}}}");
            }

            // products3 holds the same 21 values as products1, here used as subkeys of the
            // UserData branch for SID S-1-5-18, the well-known LocalSystem account, instead of
            // Classes\Installer\Products.
            string[] products3 = {
                "11A23538435AA534E9E3B9015D52BB0E", "7202D7DED7CD26C4E80DDE2B6B499240", "B9C7D2F3DD84BDB4FA998A356613AAE7",
                "F35E14B3C57C96E49B8B01D9820A293B", "FE6A7E619F6B4444B96B61E3181BB889", "0879DF56681B7A24AA32D541D6E9B729",
                "538519ECDF977D749AB9589327403C1A", "A9E245422EE87024A8B216CDE772032E", "B01D4970D3DA7BF449E3009455255E2E",
                "2AFF9028456E7FD4185073965026B9DF", "34FA4FB172AB12D46B3CD7AB52534CC3", "4D0441ED4713DC943AA68B9B907DC514",
                "5046ED12ED1996A48ABF8483747F206C", "A2736AA099123F34B84986ABFC69F47A", "AD8F09A29D4811B4E907F095872AF04B",
                "48240AD9AC9BE443D8E958AD4176FC9D", "71FA41566469B084F96582F966FEA2C0", "BCD0120BB69C2DC4A962E4939EAE364E",
                "D34B83C76295CEF41825173CE1FEF738", "D427DF1D6A1BC7B46B14A301A3430B26", "FF80C2AB43B225E44AAE054B11D052C3"
            };

            foreach (var p in products3)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{p}");
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(60);

            // 6. 用户配置文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // The null-coalescing to an empty string keeps Path.Combine from receiving null when
            // the Local AppData value cannot be read, since Path.Combine throws on a null
            // argument.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2025 - 64bit"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\ADPSDK\3DSMAX\2025"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(70);

            // 7. 程序数据残留文件
            string currentUser = GetCurrentUserName();
            // The user's Autodesk folder is built from the name GetCurrentUserName returns, placed
            // under C:\Users, rather than from a registry lookup.
            DeleteDirectory($@"C:\Users\{currentUser}\Autodesk\3ds Max 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2025-1.2.2.0");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2025.1-1.2.3.0");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AdvancedModeling3dsMax2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\Retopology3dsMax2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2025");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2025.27.0.64.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2025");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.2.0.30");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(80);

            // 8. 共享组件
            if (cleanSharedComponents)
            {
                // The service is stopped and its processes are killed before any registry or
                // directory deletes in this block. Running executables hold their files open on
                // Windows, so deleting the AdODIS and AdskIdentityManager folders would otherwise
                // be more likely to fail.
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore");
                KillProcess("AdskAccessUIHost");
                KillProcess("ADPClientService");
                KillProcess("AdskAccessServiceHost");
                KillProcess("AdskAccessService");
                KillProcess("AdskIdentityManager");

                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3B3E005A-E881-36F6-8061-5A6502795EFE}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4D3C08E7-12E9-37D9-87CD-0B06509709C1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B0E9DCF2-79B6-3E3C-ADAF-4EE7999A06A8}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B8428A13-7E0C-3428-9F0A-4A772AA7AACC}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F8AA36A8-02CD-31BF-AA5B-DE5AD3922635}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FE585ECD-4988-3992-B5C2-CFFC0B93B3C4}");

                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                // The whole ODIS program-data folder goes here, which also covers the metadata
                // folder and Install.db already deleted in step 7 whenever this flag is set.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Access");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // The licensing service and agent follow the same order as above: stop the
                // service, kill the process, then remove its two directories.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理共享组件");
            }
            // Progress is set to 90 whether or not step 8 ran, and this method never reports 100.
            // Only the step 8 log line depends on the flag.
            if (updateProgress != null) updateProgress(90);

            // The closing message is always logged. It tells the user the cleanup has finished and
            // prompts them to try installing again.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] === 本次清理已结束，请尝试安装！ ===");
        }
    }
}

/*
 * Removes what the 2019 release leaves on a Windows machine, in one fixed sequence. It reads the
 * install directory from the machine registry and deletes it, stops a service and kills processes,
 * then deletes shortcuts, Installer product registrations, uninstall entries, per-user settings
 * and program-data folders. All work goes through helpers of the partial MaxCleaner class, so the
 * method keeps no state of its own beyond a few local registry values. The caller's two optional
 * delegates get a timestamped log line after each numbered step and a progress value that rises
 * from 10 to 90. A flag decides whether shared components are removed too, including one entry of
 * the product list.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Runs the cleanup steps in a fixed order, and later steps use only the registry values
        /// read into locals along the way. Either delegate may be null, in which case the ?.Invoke
        /// calls skip logging or progress. Progress ends at 90 whether or not the shared branch
        /// runs. When cleanSharedComponents is false, one Installer product key is spared and the
        /// whole flagged block at the end is skipped.
        /// </summary>
        private void Clean3Dmax2019(
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            bool cleanSharedComponents)
        {
            // Each log line starts with the local time in 24-hour HH:mm:ss form, for example
            // [14:05:09], followed by the step text.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2019 =====");

            // This value must be read before the same 21.0 key is deleted further down, which is
            // why the directory step comes first in the method.
            var installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\21.0", "Installdir", logMessage);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
            updateProgress?.Invoke(10);

            // The folder is deleted only when the value is non-empty and IsRootDirectory does not
            // flag it. A null or empty value skips straight to the 15 mark, and no step-2 line is
            // logged.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
            }
            updateProgress?.Invoke(15);

            // The service is stopped and the processes are killed before the folder below is
            // removed, because Windows will not delete files that a running process still has
            // loaded.
            StopService("AdAppMgrSvc");
            KillProcess("AutodeskDesktopApp");
            KillProcess("AdAppMgrSvc");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已停止AdAppMgrSvc服务并终止相关进程");
            updateProgress?.Invoke(18);

            // This folder has no log line of its own, and the call only moves progress from 18 to
            // 20.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            updateProgress?.Invoke(20);

            // These are all-users Start-menu folders under ProgramData. The third is a
            // Chinese-named variant of the second.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2019");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            updateProgress?.Invoke(25);

            // The shortcuts on the public desktop use fixed paths. The two after them depend on
            // the current user's desktop folder, which is read from the registry.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2019.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            var desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            // The ?? "" keeps Path.Combine from throwing ArgumentNullException when the Desktop
            // value cannot be read.
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2019 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2019 - English.lnk"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            updateProgress?.Invoke(30);

            // Each entry is a full key path under the Windows Installer product registration key.
            // The loop also reuses the last path segment as a product code to build the matching
            // per-machine UserData key.
            string[] productGuids = new[]
            {
                "SOFTWARE\\Classes\\Installer\\Products\\01D6D35F57A793A4C8353A8D557C5CA0",
                "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000910160000090D72C3F45FD",
                "SOFTWARE\\Classes\\Installer\\Products\\3E81AA07ED2D763439FB519FDCA32C4E",
                "SOFTWARE\\Classes\\Installer\\Products\\7CE73B25638D01408046C342CBDE0201",
                "SOFTWARE\\Classes\\Installer\\Products\\C32A20A4FBB8924448AAD6FB4CCA46FD",
                "SOFTWARE\\Classes\\Installer\\Products\\D5187C2A2612907429192159A9DE24AC",
                "SOFTWARE\\Classes\\Installer\\Products\\F86DA72FD4776CA4EA8E9C4A6878FFDB"
            };
            foreach (var guid in productGuids)
            {
                // Without the shared flag, the entry ending in this code is skipped, so neither
                // its Classes key nor its UserData key is touched. The ordinal case-insensitive
                // comparison matches the code whatever its letter case.
                if (!cleanSharedComponents && guid.EndsWith("\\01D6D35F57A793A4C8353A8D557C5CA0", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                DeleteRegistryKey(RegistryHive.LocalMachine, guid);
                // Splitting on the backslash and taking the last part gives the code. For example,
                // ...\Products\0E617BB000910160000090D72C3F45FD yields
                // 0E617BB000910160000090D72C3F45FD, which is then appended to the UserData path.
                var productCode = guid.Split(new[] { '\\' }).LastOrDefault();
                // The guard covers a path that ends in a backslash, where the last segment would
                // be empty and the call would target the Products key itself.
                if (!string.IsNullOrEmpty(productCode))
                {
                    // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer
                    // records per-machine product data.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productCode);
                }
            }
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(40);

            // These keys go through DeleteRegistryKey32 while the groups below use
            // DeleteRegistryKey. Check which key each helper actually opens before moving an entry
            // from one group to the other.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2019.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2019");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            // Deleted only here, after installDir has been read from this key at the top of the
            // method.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\21.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion23.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R21.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_3dsMax\2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0BB716E0-1900-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4A02A23C-8BBF-4429-84AA-6DBFC4AC64DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{52B37EC7-D836-0410-0864-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{70AA18E3-D2DE-4367-93BF-15F9CD3AC2E4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{A2C7815D-2162-4709-9291-12959AED42CA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2019");

            // These are settings keys in HKEY_CURRENT_USER, so only the profile of the account
            // running the cleaner is affected.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2019");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\21.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion23.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2019");

            // Uninstall entries, keyed by product GUID or by display name, fill the list of
            // installed programs in Windows. Deleting them removes the product from that list.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1900-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4A02A23C-8BBF-4429-84AA-6DBFC4AC64DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0410-0864-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{70AA18E3-D2DE-4367-93BF-15F9CD3AC2E4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A2C7815D-2162-4709-9291-12959AED42CA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F27AD68F-774D-4AC6-AEE8-C9A48687FFBD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil View for 3ds Max 2019 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NVIDIA mental ray and IRay feature plugins for 3ds Max 2019");

            // These per-machine UserData entries cover the non-shared product codes. The shared
            // code's entry is deleted only inside the flagged block.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000910160000090D72C3F45FD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3E81AA07ED2D763439FB519FDCA32C4E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7CE73B25638D01408046C342CBDE0201");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C32A20A4FBB8924448AAD6FB4CCA46FD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D5187C2A2612907429192159A9DE24AC");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F86DA72FD4776CA4EA8E9C4A6878FFDB");

            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(50);

            // Both folder paths come from the current user's Shell Folders key. A missing value
            // becomes an empty string so the Path.Combine calls below do not throw.
            var appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            var localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);

            // The first two folders sit under Local AppData and the other three under the roaming
            // AppData folder.
            DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\3dsMax\\2019 - 64bit"));
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\3DSMAX\\2019"));
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\3dsMax 2019"));
            DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\Autodesk Desktop App"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(60);

            // This profile path is built from the returned user name and the fixed C:\Users root,
            // not from a registry value.
            var currentUser = GetCurrentUserName();
            DeleteDirectory(@"C:\Users\" + currentUser + @"\Autodesk\3ds Max 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Civil View\2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2019");
            // Only this one configuration file is removed, and the Synergy folder itself stays.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2019.21.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2019");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            updateProgress?.Invoke(70);

            // Everything in this block runs only when the caller opts in. It stops the licensing
            // service, removes shared Installer, UPI2 and uninstall keys and shared folders, and
            // ends by calling CleanSharedComponents.
            if (cleanSharedComponents)
            {
                // 服务
                StopService("FlexNet Licensing Service");
                // This UPI2 key shares its GUID with the SharedComponents entry that
                // DeleteRegistryKey32 removed above without the flag.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C891560-9ECD-4234-8BBD-752AFE0682D7}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{1C891560-9ECD-4234-8BBD-752AFE0682D7}");
                // This is the UserData entry for the product code that the loop skips when the
                // flag is false.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                // Unlike the S-1-5-18 paths, this entry sits under the SID of the account running
                // the cleaner. The value is joined into the path as text, in a form such as
                // S-1-5-21-..., so the key only matches if GetCurrentUserSid returns that string
                // form.
                var currentUserSid = GetCurrentUserSid();
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\065198C1DCE94324B8DB57A2EF60287D");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Macrovision Shared");
                // AdSSO is killed before its folders under Program Files and ProgramData are
                // deleted a few calls later, so its files are not held open.
                KillProcess("AdSSO");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                // Each of these four Classes product keys is followed below by its UserData key
                // under S-1-5-18, using the same code.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4F6AD4D789476494BA3A08012FBF4850");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F6AD4D789476494BA3A08012FBF4850");
                // These uninstall entries use the same GUIDs as the four UPI2 keys deleted just
                // above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                // A second group of Classes keys paired with UserData keys, with the same code
                // used in both paths.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1A181501C3107EE43A8699F97DDE59A0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\90DD0CCA02E72974785DDBEB04025648");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FA8968701BB81364680D9DF1EE412765");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A181501C3107EE43A8699F97DDE59A0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90DD0CCA02E72974785DDBEB04025648");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FA8968701BB81364680D9DF1EE412765");
                // The uninstall entries for the material libraries in this block go through
                // DeleteRegistryKey32, not DeleteRegistryKey.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{078698AF-8BB1-4631-86D0-D91FEE147256}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{105181A1-013C-4EE7-A368-999FD7ED950A}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ACC0DD09-7E20-4792-87D5-BDBE40206584}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2019");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2019");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2019");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2019");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2019");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2019");
                // These are the shared 2019 material and texture folders under Common Files (x86).
                // They are deleted only here, so without the flag they stay on disk.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Medium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismLow");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismMedium");
                // CleanSharedComponents is called last and is given only logMessage, not
                // updateProgress. The step-10 line is logged after it returns.
                CleanSharedComponents(logMessage);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2019 License Service/Certificate Package/SSO/材质库等）");
            }
            // Both paths reach this point, so a run without the shared branch jumps from 70 to 90,
            // and this method never reports 100 itself.
            updateProgress?.Invoke(90);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2019 清理完成 =====");
        }
    }
}

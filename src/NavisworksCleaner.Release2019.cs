/*
 * Removes what a Navisworks 2019 installation leaves behind on Windows, along with the ReCap,
 * Desktop App, Exporters and Freedom products installed with it. The work runs as one fixed
 * sequence of steps: install folders found through the registry, Start menu and public desktop
 * shortcuts, installer and uninstall registry keys, per-user settings folders, ProgramData and
 * Program Files leftovers, and, when asked, shared components. Each step first reports progress
 * and then writes a timestamped log line through optional callbacks. The file and registry work
 * goes through helper methods defined in other parts of this partial class.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Navisworks 对应的清理器
    /// </summary>
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Runs every cleanup step for the 2019 release in order. Either callback may be null,
        /// because each call is guarded. cleanSharedComponents only decides whether the block
        /// reached at progress 80 runs. Progress goes 10, 20, 30 and so on up to 80, then 100; 90
        /// is never reported. An exception from the body is caught below and logged rather than
        /// passed to the caller.
        /// </summary>
        private void CleanNavisworks2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // If anything before the shared-component block throws, the remaining steps are
            // skipped and control goes straight to the outer catch, which logs the message and
            // reports 100. Deletions already done are not undone.
            try
            {
                // Each log line begins with the local time in 24-hour form, for example
                // "[14:05:09] ...".
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2019", DateTime.Now));

                // 删除软件安装目录（由注册表 Location\Path 等读取）
                if (updateProgress != null) updateProgress(10);
                // The install path must be read here, before the step at progress 50. That step
                // deletes SOFTWARE\Autodesk\Navisworks Manage x64\16.0, which is the parent of
                // this Location key, so a later read would find nothing.
                string locationPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\16.0\Location", "Path", logMessage);
                DeleteDirectory(locationPath);
                // The ReCap, Exporters and Freedom locations are read from keys that sit under
                // entries deleted at progress 50, just like the Manage key. Their values go
                // straight into DeleteDirectory and are not kept, so only the Manage path is
                // logged.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\16.0\Location", "Path", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\16.0\Location", "Path", logMessage));

                // 记录删除的安装目录
                if (!string.IsNullOrEmpty(locationPath))
                {
                    // This line depends only on the registry value being non-empty. It does not
                    // check whether the directory actually existed or was removed.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, locationPath));
                }

                // 删除开始菜单对应的快捷方式
                if (updateProgress != null) updateProgress(20);
                // These are fixed absolute paths to the all-users Start menu and are not read from
                // the registry. Shortcuts in a per-user Start menu are not touched here.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks 2019 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Freedom 2019");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Manage 2019");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));

                // 删除桌面快捷方式
                if (updateProgress != null) updateProgress.Invoke(30);
                // Only the public desktop, which all users share, is cleaned. Shortcuts on
                // individual users' desktops stay in place.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2019.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2019 (BIM 360).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2019.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));

                // 清除关键注册表
                if (updateProgress != null) updateProgress.Invoke(40);
                // Ten product registration keys under Classes\Installer\Products, each named by a
                // 32-character identifier. Nine of the same identifiers appear again in
                // userDataPaths under Installer\UserData.
                string[] regPaths = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                    @"SOFTWARE\Classes\Installer\Products\0E617BB000910170000090D72C3F45FD",
                    @"SOFTWARE\Classes\Installer\Products\12E4D0F494F423857BA1FAE461B00630",
                    @"SOFTWARE\Classes\Installer\Products\12E4D0F494F440807BA1FAE461B00630",
                    @"SOFTWARE\Classes\Installer\Products\7C27934862C3039459E5BA87A9637893",
                    @"SOFTWARE\Classes\Installer\Products\AF13D0C9CECB00005821FD6555EC05AE",
                    @"SOFTWARE\Classes\Installer\Products\AF13D0C9CECB40805821FD6555EC05AE",
                    @"SOFTWARE\Classes\Installer\Products\F087A4EBCD1E00001B98C9FBD822C860",
                    @"SOFTWARE\Classes\Installer\Products\F087A4EBCD1E40801B98C9FBD822C860"
                };
                // All ten keys are removed from the LocalMachine hive, so the current user's hive
                // is not affected by this loop.
                foreach (string path in regPaths) DeleteRegistryKey(RegistryHive.LocalMachine, path);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                // 清理 [软件安装位置] 注册表记录
                if (updateProgress != null) updateProgress.Invoke(50);
                // These are the vendor keys for each product. They include the parents of the
                // Location and ProductSpecific keys read at progress 10, which is why those reads
                // have to happen first.
                string[] installRegPaths = new[]
                {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_16",
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\16",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\16.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\16.0",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\16.0",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2019",
                    @"SOFTWARE\Autodesk\VaultQualified 2019"
                };
                foreach (string path in installRegPaths) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                // These are bare braced product codes. They are added to the end of the UPI2 path
                // in the loop below rather than stored as full paths.
                string[] upi2ProductCodes = new[]
                {
                    @"{0BB716E0-1900-0710-0000-097DC2F354DF}",
                    @"{4F0D4E21-4F49-0804-B71A-AF4E160B6003}",
                    @"{4F0D4E21-4F49-5832-B71A-AF4E160B6003}",
                    @"{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"{843972C7-3C26-4930-955E-AB789A368739}",
                    @"{9C0D31FA-BCEC-0000-8512-DF5655CE50EA}",
                    @"{9C0D31FA-BCEC-0804-8512-DF5655CE50EA}",
                    @"{BE4A780F-E1DC-0000-B189-9CBF8D228C06}",
                    @"{BE4A780F-E1DC-0804-B189-9CBF8D228C06}"
                };
                // For example, the first entry turns into the key
                // SOFTWARE\Autodesk\UPI2\{0BB716E0-1900-0710-0000-097DC2F354DF} under
                // LocalMachine.
                foreach (string productCode in upi2ProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + productCode);

                // The same three subpaths also appear in installRegPaths. Here they are removed
                // from the CurrentUser hive, which means only the profile running this code is
                // cleaned; other users' hives keep their copies.
                string[] userRegPaths = new[]
                {
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_16",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2019"
                };
                foreach (string path in userRegPaths) DeleteRegistryKey(RegistryHive.CurrentUser, path);

                // These are the Uninstall entries that feed the installed-programs list. The nine
                // braced entries are the same codes as in upi2ProductCodes. The named entries
                // include the Simplified Chinese language packs. The last path goes through
                // WOW6432Node, which is the 32-bit registry view on 64-bit Windows.
                string[] addRemoveProgramsPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1900-0710-0000-097DC2F354DF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F0D4E21-4F49-0804-B71A-AF4E160B6003}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F0D4E21-4F49-5832-B71A-AF4E160B6003}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{843972C7-3C26-4930-955E-AB789A368739}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9C0D31FA-BCEC-0000-8512-DF5655CE50EA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9C0D31FA-BCEC-0804-8512-DF5655CE50EA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BE4A780F-E1DC-0000-B189-9CBF8D228C06}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BE4A780F-E1DC-0804-B189-9CBF8D228C06}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2019 Exporters - 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2019 Exporters - 64 位 - 简体中文(Simplified Chinese)语言包 (SP1)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2019 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2019 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Navisworks Manage 2019",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (string path in addRemoveProgramsPaths) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                // S-1-5-18 is the LocalSystem account, under which Windows Installer records
                // per-machine installs. These nine identifiers match the
                // Classes\Installer\Products list except 01D6D35F57A793A4C8353A8D557C5CA0. Its
                // UserData entry is removed only in the shared-component branch.
                string[] userDataPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000910170000090D72C3F45FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\12E4D0F494F423857BA1FAE461B00630",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\12E4D0F494F440807BA1FAE461B00630",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7C27934862C3039459E5BA87A9637893",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AF13D0C9CECB00005821FD6555EC05AE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AF13D0C9CECB40805821FD6555EC05AE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F087A4EBCD1E00001B98C9FBD822C860",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F087A4EBCD1E40801B98C9FBD822C860"
                };
                foreach (string path in userDataPaths) DeleteRegistryKey(RegistryHive.LocalMachine, path);
                // One log line covers all four registry groups handled at progress 50: vendor
                // keys, UPI2, CurrentUser and Uninstall plus UserData.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                // 清理 [软件用户配置信息] 文件
                if (updateProgress != null) updateProgress.Invoke(60);
                // Both folder paths come from the current user's Explorer Shell Folders values.
                // Either one may come back null; the Path.Combine calls below handle that case.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The Desktop App service is stopped and its processes are ended before their
                // folders are deleted. On Windows, files held open by a running process usually
                // cannot be deleted.
                StopService("AdAppMgrSvc");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                // The ?? "" guard is needed because Path.Combine throws on a null argument. With
                // an empty first part it returns the second part unchanged. For example, a null
                // appDataPath produces the relative path "Autodesk Navisworks Manage 2019".
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? "", @"Autodesk Navisworks Manage 2019"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? "", @"Autodesk\InvSvr_x64_NAVMAN_16 2019"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                // 清理 [程序数据残留文件] 目录
                if (updateProgress != null) updateProgress.Invoke(70);
                // These are machine-wide leftovers at fixed locations under ProgramData, Program
                // Files and Program Files (x86). None of them depends on the registry values read
                // earlier.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2019 2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2019");
                DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2019 64 bit Exporter Plug-ins");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2019");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2019");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                // -------------------------- 处理 共享组件 清理 --------------------------
                if (updateProgress != null) updateProgress.Invoke(80);
                // When the flag is false, none of this block runs and the method goes straight on
                // to report 100.
                if (cleanSharedComponents)
                {
                    // The inner try keeps a failure among the shared components from reaching the
                    // outer catch. It is logged separately, and the final progress of 100 after
                    // the block is still reported. Steps in this block that finished before the
                    // failure stay done.
                    try 
                    {
                        // The licensing service is stopped first, before any shared-component
                        // registry keys or folders are removed.
                        StopService("FlexNet Licensing Service");

                        // GetCurrentUserSid is called while this array is being built. If it
                        // throws, nothing in the list is deleted and control goes directly to the
                        // inner catch. The list mixes UPI2, Uninstall, a WOW6432Node
                        // SharedComponents entry, and UserData under both LocalSystem and the
                        // current user's SID.
                        string[] lowLevelSharedCompRegFilesToDelete = new[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C891560-9ECD-4234-8BBD-752AFE0682D7}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}",
                            @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{1C891560-9ECD-4234-8BBD-752AFE0682D7}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + CleanerHelpers.GetCurrentUserSid() + @"\Products\065198C1DCE94324B8DB57A2EF60287D"
                        };
                        // Every one of these paths is deleted from LocalMachine, including the
                        // UserData entry named by the current user's SID.
                        foreach (string path in lowLevelSharedCompRegFilesToDelete) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                        // AdSSO.exe is ended before the AdSSO folders below are deleted, so that
                        // none of its files are held open.
                        KillProcess("AdSSO.exe");

                        // Four braced codes each appear twice here, under UPI2 and under
                        // Uninstall. Four 32-character identifiers also each appear twice, under
                        // Classes\Installer\Products and under UserData\S-1-5-18. That makes
                        // sixteen paths in total.
                        string[] highLevelSharedCompRegFilesToDelete2 = new[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}",
                            @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                            @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450",
                            @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                            @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                            @"SOFTWARE\Classes\Installer\Products\4F6AD4D789476494BA3A08012FBF4850",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F6AD4D789476494BA3A08012FBF4850",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}"
                        };
                        foreach (string path in highLevelSharedCompRegFilesToDelete2) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                        // These folders are deleted only after AdSSO.exe has been ended above and
                        // its registry entries removed.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");

                        // Seven product registration keys. The same seven identifiers are listed
                        // again under UserData\S-1-5-18 in the next array.
                        string[] highLevelSharedCompRegFilesToDelete3 = new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\1A181501C3107EE43A8699F97DDE59A0",
                            @"SOFTWARE\Classes\Installer\Products\577918E2C49ECC24C9D5BA2BDABA7C2C",
                            @"SOFTWARE\Classes\Installer\Products\90DD0CCA02E72974785DDBEB04025648",
                            @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F",
                            @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B",
                            @"SOFTWARE\Classes\Installer\Products\FA8968701BB81364680D9DF1EE412765",
                            @"SOFTWARE\Classes\Installer\Products\8B977F7726234104799E636D39A39140"
                        };
                        foreach (string path in highLevelSharedCompRegFilesToDelete3) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                        // Each of these is the UserData\S-1-5-18 counterpart of one entry in the
                        // previous list, in the same order.
                        string[] highLevelSharedCompRegFilesToDelete4 = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A181501C3107EE43A8699F97DDE59A0",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\577918E2C49ECC24C9D5BA2BDABA7C2C",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90DD0CCA02E72974785DDBEB04025648",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FA8968701BB81364680D9DF1EE412765",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B977F7726234104799E636D39A39140"
                        };
                        foreach (string path in highLevelSharedCompRegFilesToDelete4) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                        // All fourteen paths are in the 32-bit Uninstall view: seven braced codes
                        // and seven named Material Library entries for 2019.
                        string[] highLevelSharedCompRegFilesToDelete5 = new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{078698AF-8BB1-4631-86D0-D91FEE147256}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{105181A1-013C-4EE7-A368-999FD7ED950A}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ACC0DD09-7E20-4792-87D5-BDBE40206584}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{77F779B8-3262-4014-97E9-36D6933A1904}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2019",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2019"
                        };
                        foreach (string path in highLevelSharedCompRegFilesToDelete5) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                        // These are the 2019 material library and texture folders under the x86
                        // Common Files tree. Material folders for other years are not in this
                        // list.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismLow");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismMedium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Low");

                        // This success line is written only if every call above in the branch
                        // returned without throwing.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2019 共享组件", DateTime.Now));
                    }
                    catch (Exception shrEx) 
                    {
                        // Only the exception message is logged; the type and stack trace are lost.
                        // Execution then carries on to the final progress report.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, shrEx.Message));
                    }
                }
                
                // 清理完毕
                if (updateProgress != null) updateProgress.Invoke(100);
            }
            catch (Exception ex)
            {
                // This catches failures from the main steps and from the callbacks themselves. The
                // message names the release so that it can be told apart from log lines for other
                // versions.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Navisworks 2019 异常：{1}", DateTime.Now, ex.Message));
                // Progress is set to 100 on failure as well, so a caller that watches progress
                // still sees the run come to an end.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}

using System;
using System.IO;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Removes Revit 2018 leftovers in a fixed order: install folders, shortcuts, the desktop
        /// app, registry, user settings, program data, then optional shared components. Both
        /// delegates may be null. Progress rises from 20 to 90 in steps of 10. The results of the
        /// delete helpers are not checked, so most steps are logged as done whether or not anything
        /// was there.
        /// </summary>
        private void CleanRevit2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line is prefixed with the local time as HH:mm:ss, for example [14:05:09].
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2018 =====");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2018");
            if (updateProgress != null) updateProgress(20);
            
            // Both install paths are read here because the registry loops further down delete
            // SOFTWARE\Autodesk\Revit\2018 and the UPI2 {941030D0-...} key these values come from.
            // Moving these reads below those loops would leave nothing to read, and both folder
            // deletes would be skipped.
            string installLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2018\REVIT-05:0804", "InstallationLocation", logMessage);
            string installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{941030D0-1800-0410-0000-818BB38A95FC}", "INSTALLDIR", logMessage);
            
            // A null result is shown as the placeholder text rather than an empty path.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installLocation ?? "未找到"}");
            
            // A null or empty value skips the delete. IsRootDirectory keeps a bare drive root
            // stored in the registry from being removed wholesale.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                DeleteDirectory(installLocation);
                // Step 3 is logged for both folders; the number marks the step, not the entry.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installLocation}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }
            // This uses the same guard as the first path, but a missing or root value here is
            // skipped without a log line.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除附加安装目录：{installDir}");
            }
            
            if (updateProgress != null) updateProgress(30);
            
            // These are machine-wide Start menu locations under ProgramData; per-user Start menus
            // are not touched here.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2018");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\IronPython 2.7");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2018.lnk");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            
            if (updateProgress != null) updateProgress(40);
            
            // Public desktop shortcuts show for every account. The desktop app shortcut is listed
            // under both its English and its Chinese name, so either install language is covered.
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2018.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Worksharing Monitor for Autodesk Revit 2018.lnk");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            
            // The service is stopped and its processes are ended before the folder below is
            // removed, so no running process holds its files open during the delete.
            StopService("AdAppMgrSvc");
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            
            if (updateProgress != null) updateProgress(50);
            
            // Most product codes here reappear under UserData\S-1-5-18\Products in the next list,
            // so keep the two lists in step when adding or removing a product.
            // 9D8A9063C0CFB9C4F985B0D1A1F45E65 is removed here on every run, while its UserData
            // entry is removed only in the shared-component branch.
            string[] installerProductKeys = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\2CF713C866D81124CBCE67B497FE0379",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA808101000000797E7D0DB071",
                @"SOFTWARE\Classes\Installer\Products\AEADABE1F0A13E0448C8D08D5C5E1AD0",
                @"SOFTWARE\Classes\Installer\Products\D656D2D393CE06A42AB39D7D78DA4A9A",
                @"SOFTWARE\Classes\Installer\Products\D7DAAEF093D9CF74ABEDB00C4BB593B1",
                @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                @"SOFTWARE\Classes\Installer\Products\0BD713C7993F42042A9829FCB4F62B65",
                @"SOFTWARE\Classes\Installer\Products\07271B82A5734484D94357A454E771FB",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700810150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0D03014900810140000018B83BA859CF",
                @"SOFTWARE\Classes\Installer\Products\27E812A7A37BFA444BAC9DE7EEAAECFF",
                @"SOFTWARE\Classes\Installer\Products\33A103411A4A8B143AFB32A7CE5816BB",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28008101000000CF0E8F07369F",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA008101000000797E7D0DB071",
                @"SOFTWARE\Classes\Installer\Products\82E74FF05A67AB44E8FE852824255F82",
                @"SOFTWARE\Classes\Installer\Products\837E3605008101000000B7B7A90B6B69",
                @"SOFTWARE\Classes\Installer\Products\8E218517008101000000BB8B4919B164",
                @"SOFTWARE\Classes\Installer\Products\B80F7744008101000000A9908D43FD5F"
            };
            // The Classes\Installer\Products keys are deleted from LocalMachine, one key per
            // product code.
            foreach (string subKey in installerProductKeys)
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, subKey);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            
            // This list mixes vendor keys, Uninstall entries from both the native and WOW6432Node
            // views, and installer UserData records. The S-1-5-18 entries hold machine-wide
            // installs. The last two use the SID of the account running the process, so per-user
            // installs of other accounts are not touched.
            string[] installKeys = new string[]
            {
                @"SOFTWARE\Autodesk\Autodesk Desktop App",
                @"SOFTWARE\Autodesk\Extensions\2018",
                @"SOFTWARE\Autodesk\Fabrication 2018",
                @"SOFTWARE\Autodesk\Revit\2018",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2018",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2018",
                @"SOFTWARE\Autodesk\Workflow\2016.0",
                @"SOFTWARE\Autodesk\UPI2\{4477F08B-1800-0010-0000-9A09D834DFF5}",
                @"SOFTWARE\Autodesk\UPI2\{5063E738-1800-0010-0000-7B7B9AB0B696}",
                @"SOFTWARE\Autodesk\UPI2\{715812E8-1800-0010-0000-BBB894911B46}",
                @"SOFTWARE\Autodesk\UPI2\{7346B4A0-1800-0510-0000-705C0D862004}",
                @"SOFTWARE\Autodesk\UPI2\{82AF00E4-1800-0010-0000-FCE0F87063F9}",
                @"SOFTWARE\Autodesk\UPI2\{941030D0-1800-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Autodesk\UPI2\{9FFF4CAD-41A6-44D2-9467-A16AC4B6DC2A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3D2D656D-EC39-4A60-A23B-D9D787ADA4A9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0FEAAD7D-9D39-47FC-BADE-0BC0B45B391B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C317FC2-8D66-4211-BCEC-764B79EF3097}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-1807-0010-0000-97E7D7D00B17}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-1808-0010-0000-97E7D7D00B17}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0FF47E28-76A5-44BA-8EEF-58824252F528}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14301A33-A4A1-41B8-A3BF-237AEC8561BB}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B17270-375A-4844-9D34-754A457E17BF}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-1800-0010-0000-9A09D834DFF5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-1800-0010-0000-7B7B9AB0B696}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{715812E8-1800-0010-0000-BBB894911B46}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1800-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7A218E72-B73A-44AF-B4CA-D97EEEAACEFF}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-1800-0010-0000-FCE0F87063F9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-1800-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9FFF4CAD-41A6-44D2-9467-A16AC4B6DC2A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-1800-0010-0000-97E7D7D00B17}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AEC2A178-12F1-4B42-B277-E7C395FC771C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Collaboration for Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Content Libraries 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit MEP Imperial Content",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit MEP Metric Content",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Model Review 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Batch Print for Autodesk Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Core 1.2",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.2",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\eTransmit for Autodesk Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Worksharing Monitor for Autodesk Revit 2018",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2018 SP12",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2018 SP9",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Core 1.3",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.3",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1EBADAEA-1A0F-40E3-848C-0DD8C5E5A10D}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2c32743b-ee66-42e4-835d-d5e16565e141}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4b845240-829a-4bc4-88e3-d9fcb50456a3}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.2.2",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.3.2",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo Revit 1.3.4",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2CF713C866D81124CBCE67B497FE0379",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA808101000000797E7D0DB071",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AEADABE1F0A13E0448C8D08D5C5E1AD0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D656D2D393CE06A42AB39D7D78DA4A9A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D7DAAEF093D9CF74ABEDB00C4BB593B1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\07271B82A5734484D94357A454E771FB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700810150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0BD713C7993F42042A9829FCB4F62B65",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900810140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27E812A7A37BFA444BAC9DE7EEAAECFF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\33A103411A4A8B143AFB32A7CE5816BB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28008101000000CF0E8F07369F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA008101000000797E7D0DB071",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82E74FF05A67AB44E8FE852824255F82",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605008101000000B7B7A90B6B69",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E218517008101000000BB8B4919B164",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744008101000000A9908D43FD5F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\871A2CEA1F2124B42B777E3C59CF77C1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\DAC4FFF96A142D4449761AA64C6BCDA2"
            };
            foreach (string subKey in installKeys)
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, subKey);
            
            // These keys are removed from the current user's hive, not LocalMachine. The two
            // Products and Features codes match the two entries built from GetCurrentUserSid() in
            // the list above, so the per-user install record is cleared in both hives in the same
            // run.
            string[] installerKeys = new string[]
            {
                @"SOFTWARE\Autodesk\FormIt Converter For Revit 2018",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2018",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2018",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2018",
                @"SOFTWARE\Microsoft\Installer\Products\871A2CEA1F2124B42B777E3C59CF77C1",
                @"SOFTWARE\Microsoft\Installer\Products\DAC4FFF96A142D4449761AA64C6BCDA2",
                @"SOFTWARE\Microsoft\Installer\Features\871A2CEA1F2124B42B777E3C59CF77C1",
                @"SOFTWARE\Microsoft\Installer\Features\DAC4FFF96A142D4449761AA64C6BCDA2"
            };
            // The same loop shape as above, but with CurrentUser as the hive.
            foreach (string subKey in installerKeys)
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, subKey);
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            
            if (updateProgress != null) updateProgress(60);
            
            // User folders come from the current user's Shell Folders key, so they follow the
            // account the process runs under. An empty value skips that whole group of deletes.
            string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            
            // The localAppData and appData groups are checked separately, so one missing value
            // does not skip the other group.
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2018"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Addins\2018"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2018"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\RVT\2018"));
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            
            if (updateProgress != null) updateProgress(70);
            
            // These are machine-wide program data and shared install folders for this release. The
            // IronPython Start menu folder was already removed in step 4.
            DeleteDirectory(@"C:\Program Files (x86)\IronPython 2.7");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2018");
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2018.xml");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\WorkflowHost2018.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\8.0");
            DeleteDirectory(@"C:\Program Files\Autodesk\Batch Print for Revit 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Collaboration for Revit 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\eTransmit for Revit 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\FormIt Converter For Revit 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Revit Model Review 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Worksharing Monitor for Revit 2018");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2018");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2018");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2018");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Fabrication 2018");
            DeleteDirectory(@"C:\Program Files\Dynamo\Dynamo Core\1.2");
            DeleteDirectory(@"C:\Program Files\Dynamo\Dynamo Revit\1.2");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            
            if (updateProgress != null) updateProgress(80);
            
            // Material libraries and the licensing service are shared components, so they are
            // removed only when the caller opts in. The licensing service is stopped before its
            // keys and folders are touched. This method only stops it and removes no service
            // registration.
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2018 材质库和授权服务）");
                
                StopService("FlexNet Licensing Service 64");
                
                // Per-user entries again use GetCurrentUserSid(), so only the running account's
                // install record for these components is cleared.
                string[] sharedUninstallKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{79D5E475-5EAB-4474-84F5-BD612337A175}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\574E5D97BAE54744485FDB1632731A57"
                };
                foreach (string subKey in sharedUninstallKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, subKey);
                
                string[] sharedInstallerKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF",
                    @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2",
                    @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335",
                    @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340",
                    @"SOFTWARE\Classes\Installer\Products\A110F0B14B665684897BF01E23480153",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A110F0B14B665684897BF01E23480153"
                };
                foreach (string subKey in sharedInstallerKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, subKey);
                
                // These Uninstall entries sit under WOW6432Node, matching the Program Files (x86)
                // material folders removed below.
                string[] sharedWow6432Keys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EC5DA32-D02D-47D4-A3C4-988C1BC1A5FE}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1B0F011A-66B4-4865-98B7-0FE132841035}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2018"
                };
                foreach (string subKey in sharedWow6432Keys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, subKey);
                
                // The folders are deleted after their registry entries, so they go last in the
                // shared-component cleanup.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2018 材质库和授权服务相关已移除）");
            }
            else
            {
                // The skip still logs step 10, so the numbered log has no gap.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
            }
            
            // 90 is the last progress value this method reports.
            if (updateProgress != null) updateProgress(90);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2018 清理完成 =====");
        }
    }
}

/*
 * Cleans up what a Revit 2017 install leaves behind, as one method in the partial RevitCleaner
 * that runs a fixed sequence of steps. It first reads the two install paths from the registry and
 * deletes those folders, shortcuts and Start Menu groups. It then stops the Desktop App service
 * and processes, and deletes installer, uninstall and per-user registry keys, followed by per-user
 * and ProgramData folders. The license and material-library parts come last. Helper results are
 * never checked, so each log line reports its step as done whether or not anything was there to
 * remove.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        #region Revit 2017 清理

        /// <summary>
        /// Removes the Revit 2017 install folders, shortcuts, services, processes, registry keys
        /// and per-user data, and the shared license and material-library parts only when
        /// cleanSharedComponents is true. Both callbacks may be null, and each use is guarded, so
        /// the cleanup runs the same without a UI. Progress rises from 20 to 90 and this method
        /// never reports 100.
        /// </summary>
        private void CleanRevit2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line starts with the local time in 24-hour form, e.g. [14:05:09]; the null
            // check is repeated before each call because invoking a null delegate would throw.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2017 =====");

            // The version text is fixed here, not read from the registry.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2017");
           
            // Progress values are absolute, not increments: 20, 30, 40, 50, 60, 70, 80, 85, then
            // 90, so a caller that maps them straight onto a bar sees it climb to nine tenths and
            // stop.
            if (updateProgress != null)
                updateProgress(20);

            // 读取安装位置
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2017\REVIT-05:0804",
                "InstallationLocation", logMessage);

            // Both install locations must be read here, before the loop at the registry step
            // deletes SOFTWARE\Autodesk\Revit\2017 and this UPI2 key. Moving these reads after
            // that loop would leave the program folders behind.
            string installDir2 = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\UPI2\{941030D0-1700-0410-0000-818BB38A95FC}",
                "INSTALLDIR", logMessage);

            // Only the first install path is logged; the second appears in the log only if its
            // folder is deleted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installDir ?? "未找到"}");

            // The root-directory check keeps a registry value such as a bare drive letter from
            // turning into a delete of a whole drive. An absent or empty value skips the step
            // instead of failing.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installDir}");
            }
            else
            {
                // Reached for a null, empty or root path; either way the method carries on with
                // every remaining step.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // The second folder gets the same root guard, but a skip here is not logged.
            if (!string.IsNullOrEmpty(installDir2) && !IsRootDirectory(installDir2))
            {
                DeleteDirectory(installDir2);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除附加安装目录：{installDir2}");
            }
            if (updateProgress != null)
                updateProgress(30);

            // 开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2017");
            // The Dynamo and Desktop App groups carry no year in their paths, so they are removed
            // regardless of which release created them.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Dynamo");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            if (updateProgress != null)
                updateProgress(40);

            // 桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2017.lnk");
            // Only the public desktop is cleaned; shortcuts on the current user's own desktop are
            // not touched.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Dynamo 0.9.1.lnk");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            // 服务和进程
            StopService("AdAppMgrSvc");
            // The service has just been stopped, and these three processes are ended before the
            // Desktop App folder below is deleted, so running executables no longer hold files in
            // it.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");

            // Desktop App 安装目录
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (updateProgress != null)
                updateProgress(50);

            // 主程序注册表 - Installer\Products
            string[] productKeys = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700710150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0BD713C7F13F42042A9829FCB4F62B65",
                @"SOFTWARE\Classes\Installer\Products\0D03014900710140000018B83BA859CF",
                @"SOFTWARE\Classes\Installer\Products\3BF626589FAC1C94AA823E7C1546DBF6",
                @"SOFTWARE\Classes\Installer\Products\4498352F70E379E44BA1CF84BA35EED9",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA007101000000797E7D0DB071",
                @"SOFTWARE\Classes\Installer\Products\5DABE62A1959F704D9C67C4A3FFD5E60",
                @"SOFTWARE\Classes\Installer\Products\7C577FEDFB48037479A6EF73741F57C7",
                @"SOFTWARE\Classes\Installer\Products\87F31A3276B5A144BA9F84EBB84555BD"
            };
            // The suffix test spares exactly one key, the shared license product, when
            // cleanSharedComponents is false. When it is true, that key is deleted here and again
            // in the shared block, so the second call must be harmless on an absent key.
            foreach (string k in productKeys)
                if (cleanSharedComponents || !k.EndsWith("F85EF6BE67582724BBC9B6749DDEAFD4"))
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null)
                updateProgress(60);

            // HKLM SOFTWARE\Autodesk 子项
            string[] autodeskKeys = new string[]
            {
                @"SOFTWARE\Autodesk\Autodesk Desktop App",
                @"SOFTWARE\Autodesk\Extensions\2017",
                @"SOFTWARE\Autodesk\Fabrication 2017",
                @"SOFTWARE\Autodesk\Revit\2017",
                @"SOFTWARE\Autodesk\Revit\A360 Communicator for Revit",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2017",
                @"SOFTWARE\Autodesk\Revit\Personal Accelerator for Revit",
                @"SOFTWARE\Autodesk\Workflow\2015.0",
                @"SOFTWARE\Autodesk\UPI2\{3D141EAC-74D3-56C6-BB53-5F511B9D7630}",
                @"SOFTWARE\Autodesk\UPI2\{7346B4A0-1700-0510-0000-705C0D862004}",
                @"SOFTWARE\Autodesk\UPI2\{7C317DB0-F31F-4024-A289-92CF4B6FB256}",
                @"SOFTWARE\Autodesk\UPI2\{941030D0-1700-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Autodesk\UPI2\{AA384BE4-1700-0010-0000-97E7D7D00B17}"
            };
            // Key names are literal and not derived from the year; for example, Workflow\2015.0
            // sits in this 2017 list. A change of release therefore means editing each entry by
            // hand.
            foreach (string k in autodeskKeys)
                DeleteRegistryKey(RegistryHive.LocalMachine, k);

            // HKCU
            string[] autodeskKeysHKCU = new string[]
            {
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2017",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2017",
                @"SOFTWARE\Microsoft\Installer\Products\6B1127369E2DA474FB60F4161F521440",
                @"SOFTWARE\Microsoft\Installer\Features\6B1127369E2DA474FB60F4161F521440"
            };
            // These keys sit under the hive of the account running the process, so only that
            // user's Revit settings and per-user installer product are removed.
            foreach (string k in autodeskKeysHKCU)
                DeleteRegistryKey(RegistryHive.CurrentUser, k);

            // 卸载项
            string[] uninstallKeys = new string[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{23A13F78-5B67-441A-ABF9-48BE8B5455DB}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{637211B6-D2E9-474A-BF06-4F61F1254104}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1700-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C317DB0-F31F-4024-A289-92CF4B6FB256}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{85626FB3-CAF9-49C1-AA28-E3C75164BD6F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-1700-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A26EBAD5-9591-407F-9D6C-C7A4F3DFE506}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-1700-0010-0000-97E7D7D00B17}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DEF775C7-84BF-4730-976A-FE3747F1757C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F2538944-3E07-4E97-B41A-FC48AB53EE9D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk A360 Collaboration for Revit 2017",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Revit 2017 Add-in 64 bit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2017",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Content Libraries 2017 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit MEP Imperial Content v2.0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit MEP Metric Content v2.0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2017",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo 0.9",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2017",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2017 - 简体中文 (Simplified Chinese)"
            };
            // Uninstall entries appear both by braced product code and by display name. Deleting
            // them only removes the registry records; no uninstaller is run.
            foreach (string k in uninstallKeys)
                DeleteRegistryKey(RegistryHive.LocalMachine, k);

            // WOW6432Node
            string[] wow6432Keys = new string[]
            {
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Dynamo 0.9.1"
            };
            // These two uninstall entries are looked for under WOW6432Node, where 32-bit
            // installers register on 64-bit Windows, rather than in the native list above.
            foreach (string k in wow6432Keys)
                DeleteRegistryKey(RegistryHive.LocalMachine, k);

            // UserData\S-1-5-18
            string[] userDataKeys = new string[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700710150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0BD713C7F13F42042A9829FCB4F62B65",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900710140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3BF626589FAC1C94AA823E7C1546DBF6",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4498352F70E379E44BA1CF84BA35EED9",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA007101000000797E7D0DB071",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5DABE62A1959F704D9C67C4A3FFD5E60",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7C577FEDFB48037479A6EF73741F57C7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\87F31A3276B5A144BA9F84EBB84555BD"
            };
            // S-1-5-18 is the LocalSystem account, under which per-machine installs are recorded.
            // This list holds the same nine packed codes as the Installer\Products list except the
            // shared license one, which the shared block removes.
            foreach (string k in userDataKeys)
                DeleteRegistryKey(RegistryHive.LocalMachine, k);

            // UserData\{SID}
            string sid = GetCurrentUserSid();
            // Without a SID the key would be built from an incomplete path, so the per-user
            // product entry is skipped.
            if (!string.IsNullOrEmpty(sid))
            {
                // E.g. a SID of S-1-5-21-...-1001 gives ...\UserData\S-1-5-21-...-1001\Products\
                // plus the same packed code whose HKCU installer keys were removed above.
                string sidKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid
                    + @"\Products\6B1127369E2DA474FB60F4161F521440";
                DeleteRegistryKey(RegistryHive.LocalMachine, sidKey);
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件安装位置及更新相关注册表信息");
            if (updateProgress != null)
                updateProgress(70);

            // 用户配置文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData", logMessage);
            // Shell Folders holds resolved per-user paths for the account running the process; a
            // value that comes back null or empty skips its group of deletions below.
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData", logMessage);

            // The empty check matters because Path.Combine throws on null. An empty base would
            // also yield a relative path that deletes under the current working directory.
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2017"));
            }

            // The two roots are checked separately, so a missing Local AppData value does not stop
            // the AppData folders from going, and vice versa.
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk Desktop App"));
                // Only the 2017 add-ins folder is removed; add-in folders for other years under
                // Addins stay.
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Addins\2017"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2017"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\RVT\2017"));
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(80);

            // ProgramData
            DeleteDirectory(@"C:\ProgramData\Autodesk\BIM 360");
            // Fixed paths under C:\ProgramData, not read from the registry like the user folders
            // above; BIM 360 has no year in its path, so it goes as a whole.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2017");
            // Only these two files are removed, so their parent folders and any other files in
            // them stay.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2017.xml");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\WorkflowHost2017.syncfg");
            // Workflows\7.0 is named by a version number rather than a year, and is removed with
            // the 2017 data.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\7.0");

            // Program Files\Autodesk 子目录
            DeleteDirectory(@"C:\Program Files\Autodesk\A360 Collaboration for Revit 2017");
            // Each add-on folder with 2017 in its name is removed, while the Program
            // Files\Autodesk parent itself is left in place.
            DeleteDirectory(@"C:\Program Files\Autodesk\FormIt 360 Converter For Revit 2017");
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2017");
            // Only the 2017 subfolders of the Common Files\Autodesk Shared tree are deleted; the
            // Extensions, Structural\COM and Shell parents stay.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2017");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2017");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2017");
            // This Desktop App folder is also deleted right after its processes are ended.
            // Repeating the call here is only a no-op if DeleteDirectory tolerates a missing
            // folder.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

            // Public
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Fabrication 2017");

            // Dynamo
            DeleteDirectory(@"C:\Program Files\Dynamo 0.9");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The shared block below sends no progress of its own, so the bar sits at 85 through
            // it and moves to 90 when it ends or is skipped.
            if (updateProgress != null)
                updateProgress(85);

            // 清理 Autodesk Material Library (共享组件)
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 开始清理共享组件（2017 License Service / 材质库）");

                // 停止 2017 License Service
                StopService("FlexNet Licensing Service 64");

                // 2017 License Service 注册表
                string[] license2017Keys = new string[]
                {
                    @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}",
                    @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}"
                };
                // The license service is stopped just before these keys are removed. Its
                // Installer\Products key is the one the main product loop skipped, and its
                // UserData entry is the one missing from the S-1-5-18 list above.
                foreach (string k in license2017Keys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // 材质库 注册表 - Installer\Products
                string[] matLibProductKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B",
                    @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B",
                    @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                    @"SOFTWARE\Classes\Installer\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7",
                    @"SOFTWARE\Classes\Installer\Products\611CA0634DC6D7E41847824DB7508E89"
                };
                // The same five packed codes appear again under UserData\S-1-5-18 below, so the
                // two lists must change together.
                foreach (string k in matLibProductKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // UserData\S-1-5-18
                string[] matLibUserDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\611CA0634DC6D7E41847824DB7508E89"
                };
                foreach (string k in matLibUserDataKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // WOW6432Node 卸载项
                string[] matLibWow6432Keys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ED2ED41-4455-449D-993C-751C039089B9}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3FBFBC43-9882-43FA-B979-2D53896747B3}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{CB6E007E-701D-42CD-AF0E-4BE9C36C7F7C}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{360AC116-6CD4-4E7D-8174-28D47B05E898}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2017",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2017"
                };
                // Ten material-library uninstall entries, five by braced product code and five by
                // display name, all under WOW6432Node.
                foreach (string k in matLibWow6432Keys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // 材质库 材质目录
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                // Only the 2017 material folder and its four UPI2017 texture sets are deleted; the
                // Materials and Textures parent folders stay.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Medium");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Low");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 共享组件清理完成（2017 License Service / 材质库相关已移除）");
            }
            else
            {
                // With the option off, the material library and license service are left
                // untouched, and the shared license product key also stays because the main loop
                // skipped it.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已跳过共享组件清理（未勾选共享组件选项）");
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] -------------------------------------------------------------------");
            // The separator and the final progress value are sent whether or not shared components
            // were cleaned, so the caller sees the same end state either way.
            if (updateProgress != null)
                updateProgress(90);

            // This log line is the method's last action. It returns nothing, so a caller learns
            // that cleanup has finished only when the call returns.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2017 清理完成 =====");
        }

        #endregion
    }
}

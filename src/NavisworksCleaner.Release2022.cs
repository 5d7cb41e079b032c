/*
 * Removes the folders, shortcuts and registry entries left by an Autodesk Navisworks Manage 2022
 * install, as one private step of the partial NavisworksCleaner class. CleanNavisworks2022 runs a
 * fixed sequence: the install directory found through the registry, Start menu and desktop
 * shortcuts, installer and uninstall registry keys, per-user AppData folders, program-data folders
 * and, only when asked, components shared with other Autodesk products. Each stage calls helpers
 * defined elsewhere in the class (DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * GetRegistryValue, StopService, KillProcess). It then reports through the optional log and
 * progress callbacks, moving progress from 10 to 80 and ending at 100.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.IO;
using System.Web.Script.Serialization;
using Norreren;
using Microsoft.Win32;


namespace Norreren
{
    /// <summary>
    /// Navisworks 软件清理类
    /// 负责清理 Navisworks 各版本的相关组件、注册表信息和配置文件
    /// </summary>
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// 清理 AutoDesk Navisworks 2022 相关组件和配置
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志消息回调</param>
        /// <param name="cleanSharedComponents">是否清理共享组件（可能影响其他 Autodesk 产品）</param>
        private void CleanNavisworks2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Steps 1 to 7 share this try block, so if any helper call throws, the remaining steps
            // and the shared-component step are skipped. The exception is reported once through
            // logMessage, and the finally block still reports 100.
            try
            {
                // Both callbacks may be null, so each is checked before every call. Each log line
                // starts with the local time in 24-hour form, e.g. [14:05:09].
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2022");
                // Progress moves in fixed steps of 10 after each stage. The values do not depend
                // on how many keys or folders were actually present.
                if (updateProgress != null) updateProgress.Invoke(10);
                // 1. 删除软件安装目录
                string registryPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\19.0\Location", "Path", logMessage);
                // The install location is read from the Path value under the Navisworks Manage x64
                // 19.0 Location key in HKLM; the registry uses 19.0 where the paths and shortcuts
                // use 2022. DeleteDirectory receives whatever GetRegistryValue returned, which the
                // check below allows to be null or empty.
                DeleteDirectory(registryPath);
                // The success line is logged only when a path was read. When no path was read,
                // this stage logs nothing, but its progress value of 20 is still reported.
                if (!string.IsNullOrEmpty(registryPath))
                {
                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{registryPath}");
                }
                if (updateProgress != null) updateProgress.Invoke(20);
                // 2. 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2022");
                // The Start menu folder is the fixed all-users path under C:\ProgramData and is
                // not read from the system. This line is written once DeleteDirectory returns,
                // with no check of its outcome.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress.Invoke(30);
                // 3. 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2022.lnk");
                // Both shortcut names are removed from the Public desktop only. Shortcuts on
                // individual users' own desktops are not touched by this method.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2022 (BIM 360).lnk");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress.Invoke(40);
                // 4. 清理软件相关子文件夹及注册表 - 使用数组批量删除
                string[] installerProductKeys = new string[] {
                    @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Classes\Installer\Products\13F6CCDC22020094E8B95D267B60796B",
                    @"SOFTWARE\Classes\Installer\Products\27B3E6AD880322029939549DFFA18D0D",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE0000690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE0140690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE1140690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE2140690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE4040690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE4080690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE6140690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE7040690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE9040690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DE9140690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DEA040690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\4F1D94C7E9DEC040690AC5C9CCC521B2",
                    @"SOFTWARE\Classes\Installer\Products\6738F2ADE58D8224CBD249B74397ADFB",
                    @"SOFTWARE\Classes\Installer\Products\93D83E2CD39C414408462A01E5190F55"
                };
                // Each of the 17 Installer\Products keys is deleted from HKLM. The same 17 key
                // names appear again under Installer\UserData\S-1-5-18\Products below, so an entry
                // added to one list belongs in the other as well.
                foreach (string key in installerProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null) updateProgress.Invoke(50);
                // 5. 清理程序内置配置文件及注册表
                string[] autodeskKeys = new string[] {
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_19",
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\19",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\19.0",
                    @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2022",
                    @"SOFTWARE\Autodesk\VaultQualified 2022"
                };
                // Step 1 reads the Location subkey of the Navisworks Manage x64\19.0 key listed
                // here, so that read has to stay ahead of this loop. Once the key is deleted, the
                // install path can no longer be found.
                foreach (string key in autodeskKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // 删除 UPI2 相关键
                string[] upi2Guids = new string[] {
                    "{01482018-2E3D-4AD1-B48F-3E6F1229196E}",
                    "{1A857DB6-9F15-4DDF-8C5C-B86BDA12819E}",
                    "{1C7EF517-BD7C-4C38-A95F-8A6DFA71104A}",
                    "{3E6814C4-155B-4302-AF92-D3D134B0BF94}",
                    "{40666390-E5E1-4BC6-9C01-0F4BC2A8971F}",
                    "{4E0DD4D2-4BCC-479A-B052-69139E036A5D}",
                    "{56DD49AA-0827-43D9-ACC7-A22BFB51F6C9}",
                    "{7F5CCBCC-24D3-42E0-93FB-275EA0A1E884}",
                    "{9EDDD0A2-8235-4EC2-9989-8D8B89B2BC8E}",
                    "{A99A4DD4-9433-4718-938A-8F973AB067FC}",
                    "{AE23058A-67C1-470E-B30C-322388C15870}",
                    "{BCBD2C14-62D8-4B37-9D1F-53AB4B6BA40E}",
                    "{D406096E-BF01-47EE-AA2F-EBFFA99284E6}",
                    "{FCC14131-99A5-4AC1-ACAD-FACE90C02BD5}",
                    "{FCF4574C-4A1E-4D89-8F19-D9BCD782FFE2}",
                    "{B5B979D7-1097-4452-AC94-CE520E92E443}",
                    "{CD797B5D-33CC-3D5C-B5D0-F9E653055433}",
                    "{EDA2FA0E-938E-4226-ADA4-586E4FB4BFA9}"
                };
                // Each GUID is turned into a path under SOFTWARE\Autodesk\UPI2 in HKLM, e.g.
                // {01482018-2E3D-4AD1-B48F-3E6F1229196E} becomes
                // SOFTWARE\Autodesk\UPI2\{01482018-2E3D-4AD1-B48F-3E6F1229196E}. The braces are
                // part of the stored strings, so the interpolation adds only the backslash.
                foreach (string guid in upi2Guids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{guid}");
                }
                // These two keys are also removed from HKEY_CURRENT_USER. That reaches only the
                // account running the cleaner, not other user profiles on the machine.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_19");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage x64\19.0");
                string[] uninstallKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F82337D0-B062-3D6F-9374-32841A943EAC}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0000-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0404-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0407-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0409-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-040A-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-040C-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0410-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0411-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0412-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0416-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0419-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C49D1F4-ED9E-0804-96A0-5C9CCC5C122B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C132C0F6-7203-34CF-B8A4-F5A68F1DD494}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C2E38D39-C93D-4414-8064-A2105E91F055}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4900-8E9B-D562B70697B6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA2F8376-D85E-4228-BC2D-947B3479DABF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2022-9993-45D9FF1AD8D0}"
                };
                // The 19 uninstall entries are deleted from HKLM under the plain SOFTWARE path.
                // Uninstall entries under WOW6432Node appear only in the shared-component step.
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] userDataKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22020094E8B95D267B60796B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880322029939549DFFA18D0D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE0000690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE0140690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE1140690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE2140690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE4040690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE4080690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE6140690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE7040690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE9040690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DE9140690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DEA040690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D94C7E9DEC040690AC5C9CCC521B2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6738F2ADE58D8224CBD249B74397ADFB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\93D83E2CD39C414408462A01E5190F55"
                };
                // S-1-5-18 is the LocalSystem account SID, under which Windows Installer records
                // per-machine installs. These keys mirror the Installer\Products list in step 4
                // one for one.
                foreach (string key in userDataKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Steps 4 and 5 each log a single line after all their loops finish. Individual
                // keys are not named in the log here.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                if (updateProgress != null) updateProgress.Invoke(60);
                // 6. 清理用户配置文件
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk Navisworks Manage 2022"));
                // The second segment contains its own backslash, so this resolves to
                // AppData\Autodesk\InvSvr_x64_NAVMAN_19 2022. The Autodesk folder above it is
                // kept.
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\InvSvr_x64_NAVMAN_19 2022"));
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // Progress reaches 70 here even if GetRegistryValue found no AppData value.
                if (updateProgress != null) updateProgress.Invoke(70);
                // 7. 清理其他残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2022");
                // Under Common Files\Autodesk Shared, the Navisworks and Revit Interoperability
                // folders are named per year. Deleting the 2022 folders leaves any sibling folders
                // with other names in place.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2022");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2022");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // Progress stays at 80 through the optional shared-component step, which reports
                // no value of its own. The finally block then moves it straight to 100.
                if (updateProgress != null) updateProgress.Invoke(80);
                // 8. 清理 2022 公共组件
                if (cleanSharedComponents)
                {
                    // This inner try keeps a failure in shared-component cleanup from reaching the
                    // outer catch, so it is logged with its own message. Any shared steps after
                    // the failing call are skipped, but the keys and folders already removed in
                    // steps 1 to 7 stay removed.
                    try
                    {
                        // 停止 Autodesk 服务
                        StopService("Autodesk Access Service Host");
                        // The access service is stopped and the listed processes are ended before
                        // the keys and folders below are removed. Windows does not allow an
                        // executable file to be deleted while it is running.
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        string[] sharedKeys = new string[] {
                            @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53E17928-20AC-425D-A3CA-D8DEFCF21869}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                            @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689",
                            @"SOFTWARE\Classes\Installer\Products\82971E35CA02D5243AAC8DEDCF2F8196",
                            @"SOFTWARE\Classes\Installer\Products\DEDB5F9BC12062945881F47A11B40704",
                            @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}",
                            @"SOFTWARE\Autodesk\UPI2\{06014D49-5D64-4A3C-B2F6-F5FF58379430}",
                            @"SOFTWARE\Autodesk\UPI2\{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82971E35CA02D5243AAC8DEDCF2F8196",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DEDB5F9BC12062945881F47A11B40704"
                        };
                        // Each Installer\Products code in this list also appears under
                        // UserData\S-1-5-18\Products. The GUID
                        // {B9F5BDED-021C-4926-8518-4FA7114B7040} appears under both Uninstall and
                        // UPI2, so every place in this list that registers one component is
                        // cleared in the same pass.
                        foreach (string key in sharedKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // 清理 2022 版次相关注册表
                        string[] versionKeys = new string[] {
                            @"SOFTWARE\Classes\Installer\Products\315B87E7453B33848879E35D5C513DF0",
                            @"SOFTWARE\Classes\Installer\Products\3CC8DAEE7B6BB4D4FAD0B4DBD3396DC7",
                            @"SOFTWARE\Classes\Installer\Products\86A1229A0DA551245BF4BCD5ABF42BC7",
                            @"SOFTWARE\Classes\Installer\Products\C3CCA394FBA3BBC4F8E64E3403095A98",
                            @"SOFTWARE\Classes\Installer\Products\EA9520941201DEB47BB4611215CE547C",
                            @"SOFTWARE\Classes\Installer\Products\F3AA0038FDA633241ABF371B9814200F",
                            @"SOFTWARE\Classes\Installer\Products\F4856526B40B4D14A895447E90044C37",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\315B87E7453B33848879E35D5C513DF0",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3CC8DAEE7B6BB4D4FAD0B4DBD3396DC7",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C3CCA394FBA3BBC4F8E64E3403095A98",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EA9520941201DEB47BB4611215CE547C",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F3AA0038FDA633241ABF371B9814200F",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37"
                        };
                        // Seven codes are each listed once under Installer\Products and once under
                        // the S-1-5-18 UserData path, giving 14 deletions. When a code is added,
                        // both paths are needed to stay in step.
                        foreach (string key in versionKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] architectureKeys = new string[] {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{490259AE-1021-4BED-B74B-162151EC45C7}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{493ACC3C-3ABF-4CBB-8F6E-E4433090A589}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7E78B513-B354-4833-8897-3ED5C515D30F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8300AA3F-6ADF-4233-A1FB-73B1894102F0}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EEAD8CC3-B6B7-4D4B-AF0D-4BBD3D93D67C}"
                        };
                        // These Uninstall entries sit under WOW6432Node, where 32-bit
                        // registrations are kept on 64-bit Windows.
                        // {A9221A68-5AD0-4215-B54F-CB5DBA4FB27C} is also removed from
                        // WOW6432Node\Autodesk\Installer\SharedComponents after the material
                        // folders.
                        foreach (string key in architectureKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // The material and texture folders are under Program Files (x86) and carry
                        // 2022 in their names. Only those folders are removed; the parent
                        // Materials and Textures folders remain.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Low");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022PrismBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022PrismLow");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022PrismMedium");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                        // 清理辅助组件残留目录
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        // These folders and the ODIS key carry no year or version in their paths,
                        // unlike the material folders above. The Autodesk Access Start menu folder
                        // is removed from the all-users location only.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // 停止授权服务并清理授权服务目录
                        StopService("AdskLicensingService");
                        // Licensing is handled last, in the same order as above: the service is
                        // stopped and its agent process ended first. This keeps the two licensing
                        // folders from being held by running executables when they are deleted.
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        // This is the only success message for step 8. It is reached only when
                        // every call above it returned without throwing.
                        if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2022 共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, without a stack trace. Execution then leaves
                        // the outer try normally, so the outer catch does not log this failure a
                        // second time.
                        if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from steps 1 to 7 ends here. The method never rethrows, so a
                // caller learns of a failure only through the log text.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2022 异常：{ex.Message}");
            }
            finally
            {
                // This runs on success and failure alike, so progress always ends at 100. That
                // holds even when cleanup stopped partway or cleanSharedComponents was false.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}

/*
 * Removes an AutoCAD Architecture 2016 installation and what it leaves behind: program folders,
 * Start menu and desktop shortcuts, file-association and installer registry keys, per-user
 * settings folders, program-data folders and, optionally, shared components. A single method runs
 * every step in a fixed order. It calls helpers of the partial class (GetRegistryValue,
 * DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess, StopService) and
 * CleanerHelpers.GetCurrentUserSid. Progress goes to the caller's callback at fixed points from 10
 * to 100, and each stage writes a timestamped log line; either callback may be null.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Principal;
using System.Management;
using System.ServiceProcess;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;

namespace Norreren
{
    #region CleanerRegistry - AutoCAD Architecture 清理
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup. updateProgress receives values between 10 and 100, and
        /// logMessage receives finished text lines. cleanSharedComponents adds a final stage for
        /// components kept outside the product's own keys and folders. The method never throws:
        /// failures are logged and progress is still driven to 100.
        /// </summary>
        private void CleanAutoCADArchitecture2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception before the shared-component stage jumps to the outer catch, so the
            // later stages of that run are skipped.
            try
            {
                // The timestamp prefix uses a 24-hour format, so five past two in the afternoon
                // prints as [14:05:09]; every log line in the method uses the same prefix.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2016", DateTime.Now));
                // The progress values are fixed milestones and don't measure work done. A
                // maintainer who adds a stage must pick a value between its neighbours to keep the
                // sequence rising.
                if (updateProgress != null) updateProgress(10);
                
                // 读取软件安装目录并删除软件文件
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F004:804", "AcadLocation", logMessage);
                // The installed path is only deleted when the registry gave a non-empty value and
                // IsRootDirectory rejects it as a root, so an empty or root-level value never
                // reaches DeleteDirectory.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }
                
                // The same guard is applied to the ReCap install folder, read from its
                // ProductSpecific subkey.
                string recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
                {
                    DeleteDirectory(recapInstallPath);
                }
                
                // 记录清理的目录
                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                
                // The log line above appears whenever a path was read, even if the root-directory
                // guard skipped the deletion.
                if (updateProgress != null) updateProgress(20);
                
                // 执行 2016 版本特定清理
                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD Architecture 2016 - 简体中文 (Simplified Chinese)");
                // A single shortcut, so DeleteFile is used here, while the neighbouring Start menu
                // entries are whole folders.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                
                // 结束进程
                KillProcess("AdAppMgr.exe");
                // Both processes are ended before the AppManager folder on the next line is
                // deleted, because Windows generally refuses to delete the files of a running
                // executable.
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                
                // This log line also covers the process and AppManager cleanup done just above.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress(30);
                
                // 清理桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2016 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                // Desktop shortcuts are removed from the Public desktop only; per-user desktops
                // are not touched.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress(40);
                
                // 清理文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F004.804");
                // Both are top-level ClassesRoot keys, so removing them drops the ProgID entries
                // that file types point to for opening drawings.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                // Progress reaches 50 once the file associations are gone.
                if (updateProgress != null) updateProgress(50);

                // 清理 Classes\Installer\Products 键
                string[] installerProductKeys = {
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000132000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000142000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F4080142000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB",
                    @"SOFTWARE\Classes\Installer\Products\E721EEB44C59D434BACA56511529BB42"
                };
                foreach (string key in installerProductKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // Removes one shell namespace entry under the MyComputer view, addressed by its
                // fixed GUID.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(60);
                
                // 清理软件安装位置注册表
                string[] softwareInstallRegistryKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5"
                };
                
                foreach (string key in softwareInstallRegistryKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                
                // The same relative paths are repeated for the current user's hive, minus the
                // product-name key that only exists in the machine list.
                string[] userSoftwareInstallRegistryKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5"
                };
                
                // The CurrentUser hive here is whichever account runs the cleaner, not every
                // profile on the machine.
                foreach (string key in userSoftwareInstallRegistryKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                
                // Each entry is one Add/Remove Programs record, named either by a braced product
                // code or by a display-style key name; both forms are deleted the same way.
                string[] uninstallRegistryKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEE127E-95C4-434D-ABAC-65155192BB24}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-3102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-4102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0804-4102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2016 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016"
                };
                
                // These are the native-view uninstall records.
                foreach (string key in uninstallRegistryKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                
                // The 32-bit uninstall records are named with an explicit WOW6432Node path, so
                // they are addressed by path rather than by relying on a registry view.
                string[] wow6432Keys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D42F37CD-9AF9-4435-A474-B387C5BB6B47}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };
                
                // Each WOW6432Node key is passed to DeleteRegistryKey under LocalMachine, the same
                // way as the native records.
                foreach (string key in wow6432Keys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                
                string[] userDataKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D37802E402CBC594FA9D1B88777B9FBB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E721EEB44C59D434BACA56511529BB42",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000132000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000142000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F4080122000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F4080142000060BECB6AB"
                };
                
                foreach (string key in userDataKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                
                // The SID is spliced into the path. A SID such as S-1-5-21-1-2-3-1001 yields
                // ...\UserData\S-1-5-21-1-2-3-1001\Products, and the three codes below are
                // appended to it.
                string currentSid = CleanerHelpers.GetCurrentUserSid();
                string arch2016UserSidProductsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentSid + @"\Products";
                string[] userSidProductsKeys = {
                    arch2016UserSidProductsKey + @"\00E9FCE48792FA64DB0854E5EFBAA739",
                    arch2016UserSidProductsKey + @"\C7BF967C55F113B4A9A212EC5CF0F429",
                    arch2016UserSidProductsKey + @"\DC73F24D9FA953444A473B785CBBB674"
                };
                // Although the path names the current user's SID, the keys sit under LocalMachine,
                // which is where this path is opened.
                foreach (string key in userSidProductsKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] arch2016InstallerProductsKeys = {
                    @"SOFTWARE\Microsoft\Installer\Products\00E9FCE48792FA64DB0854E5EFBAA739",
                    @"SOFTWARE\Microsoft\Installer\Products\C7BF967C55F113B4A9A212EC5CF0F429",
                    @"SOFTWARE\Microsoft\Installer\Products\DC73F24D9FA953444A473B785CBBB674"
                };
                // The same three codes are then removed from the current user's installer Products
                // registration.
                foreach (string key in arch2016InstallerProductsKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);

                string[] arch2016InstallerFeaturesKeys = {
                    @"SOFTWARE\Microsoft\Installer\Features\00E9FCE48792FA64DB0854E5EFBAA739",
                    @"SOFTWARE\Microsoft\Installer\Features\C7BF967C55F113B4A9A212EC5CF0F429",
                    @"SOFTWARE\Microsoft\Installer\Features\DC73F24D9FA953444A473B785CBBB674"
                };
                // The matching Features keys are removed as well, so per-user installer data for
                // these codes is cleared in both places.
                foreach (string key in arch2016InstallerFeaturesKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                // Progress reaches 70 once all installer and uninstall registrations are gone.
                if (updateProgress != null) updateProgress(70);
                
                // The per-user folder locations come from the Shell Folders values in HKCU instead
                // of being built from a fixed drive and user name.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                
                // If either value is missing, `?? string.Empty` keeps Path.Combine from throwing
                // ArgumentNullException, which would otherwise send the run to the outer catch and
                // skip every later stage.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ACA 2016"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\.AdskAppManager"));
                // Roaming AppData gets the same ACA 2016 folder name as Local AppData, so both
                // copies of the settings go.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ACA 2016"));
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(80);
                
                // 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2016");
                // Unlike the per-user folders, the program-data locations are fixed to drive C:
                // and are not read from the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2016");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                // The folder names here are matched exactly as written; a folder with any other
                // name is left in place.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2016 2016");
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                // Progress reaches 90 after the program-data folders.
                if (updateProgress != null) updateProgress(90);
                
                // 清理公共文档
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2016");
                if (updateProgress != null) updateProgress(95);
                
                // 共享组件清理
                if (cleanSharedComponents)
                {
                    // The log line marks the start of the optional stage, so a later exception
                    // line can be told apart from the main run's.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2016版本共享组件", DateTime.Now));
                    
                    try
                    {
                        StopService("Autodesk Content Service");
                        
                        string[] contentServiceRegistryKeys = {
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3",
                            @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };
                        
                        foreach (string key in contentServiceRegistryKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        
                        string[] uninstallServiceRegistryKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service"
                        };
                        
                        // Removes the Add/Remove Programs records for the content service, both by
                        // product code and by display name.
                        foreach (string key in uninstallServiceRegistryKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] arch2016ContentServiceSharedKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };
                        foreach (string key in arch2016ContentServiceSharedKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] contentServiceWow6432Keys = {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016"
                        };
                        
                        // The 32-bit uninstall records for the 2016 material libraries are removed
                        // before their folders are deleted below.
                        foreach (string key in contentServiceWow6432Keys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        
                        DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                        // Only the 2016 material folder and the UPI2016Base texture folder are
                        // removed; other years' folders under Materials are not named here.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");
                        
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理2016版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged; the main run's progress and
                        // earlier deletions stand.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
                
                // 清理完成
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Logs the failure with its message and still sets progress to 100, so a progress
                // display waiting for completion is not left hanging.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Architecture 2016 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
    #endregion
}

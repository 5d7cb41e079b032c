/*
 * Removes an AutoCAD Mechanical 2017 installation and several bundled Autodesk extras from
 * Windows. It deletes install folders, shortcuts, file associations, installer and uninstall
 * registry keys, and per-user profile folders, and can optionally remove shared 2017 material
 * libraries. The single method runs as one fixed sequence of calls to helper members of the class:
 * GetRegistryValue, IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey and
 * KillProcess. It reports progress through updateProgress in steps from 10 to 100 and writes
 * timestamped lines through logMessage. Both delegates may be null because every call uses the
 * null-conditional operator.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Management;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 清理实现类，负责执行 AutoCAD Mechanical 版本的满血清理功能
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        #region 私有方法 - AutoCAD Mechanical 2017清理实现

        /// <summary>
        /// 清理 AutoCAD Mechanical 2017 相关信息，并可控制是否清理共享组件
        /// </summary>
        private void CleanAutoCADMechanical2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception that escapes a step ends the whole sequence. The later steps are
            // skipped, and the catch at the end logs the message and still reports 100, so the
            // caller's progress display always finishes.
            try
            {
                // 首先输出本次清理的版本号
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2017");
                
                // Progress values are fixed milestones rather than measured work. The order is 10,
                // 20, 30, 40, 50, 60, 70, 80, 90, 95 and then 100.
                updateProgress?.Invoke(10);
                
                // 删除软件安装目录
                string acadMechanical2017Path = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0005:804", "AcadLocation", logMessage);
                // Install locations are read from the registry before the later steps delete the
                // R21.0 and ReCap 360 keys that hold them. Moving these reads below those
                // deletions would leave nothing to read. The root-directory check stops an
                // empty-looking or damaged value such as "C:\" from wiping a whole drive.
                if (!string.IsNullOrEmpty(acadMechanical2017Path) && !IsRootDirectory(acadMechanical2017Path))
                {
                    DeleteDirectory(acadMechanical2017Path);
                }
                
                // Same guard as the AutoCAD path: a missing value or a drive root is skipped
                // rather than passed to DeleteDirectory.
                string recap360Path = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(recap360Path) && !IsRootDirectory(recap360Path))
                {
                    DeleteDirectory(recap360Path);
                }
                
                // This message depends only on the registry lookup having returned a non-empty
                // path. It is not tied to the outcome of the DeleteDirectory call above.
                if (!string.IsNullOrEmpty(acadMechanical2017Path))
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadMechanical2017Path}");
                }
                
                updateProgress?.Invoke(20);
                
                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2017 - 简体中文 (Simplified Chinese)");
                // Only this single shortcut is removed from the shared Autodesk Start Menu folder.
                // The folder itself is kept, so entries belonging to other Autodesk products stay
                // in place.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                
                // Desktop shortcuts are removed only from the all-users Public desktop. Shortcuts
                // on an individual user's own desktop are not touched.
                updateProgress?.Invoke(30);
                
                // 删除桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2017 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                
                updateProgress?.Invoke(40);
                
                // 删除文件打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.0005.804");
                // Both keys are removed from HKEY_CLASSES_ROOT, the hive that maps file types and
                // ProgIDs to handlers. This removes the drawing-file association entries named
                // here.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.21");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                
                // Every key in the next array sits under HKLM Software\Classes\Installer\Products.
                // The same eleven hex key names appear again further down under the UserData
                // S-1-5-18 subtree, so the two lists have to be edited together.
                updateProgress?.Invoke(50);
                
                // 删除主程序注册表信息
                string[] mainAppRegistryPaths = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\0E76A672BE1772845B7FA2FC20CBA1B5",
                    @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                    @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500000001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500040801220FCF3A3907BD7"
                };
                
                foreach (string path in mainAppRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                
                // This removes one Explorer "My Computer" namespace entry, identified only by the
                // CLSID written here.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                
                // The following arrays are each passed, entry by entry, to DeleteRegistryKey with
                // a fixed hive. The machine-wide Autodesk keys, including R21.0, are deleted here.
                // This is why the install path had to be read at the start.
                updateProgress?.Invoke(60);
                
                // 删除软件安装位置注册表信息
                string[] installLocationPaths = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2017",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017",
                    @"SOFTWARE\Autodesk\VaultQualified 2014"
                };
                
                foreach (string path in installLocationPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                
                // These paths go to HKEY_CURRENT_USER, which is the hive of the account running
                // this process. Settings stored in other users' profiles are not reached.
                string[] currentUserPaths = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\21",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017"
                };
                
                foreach (string path in currentUserPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }
                
                // Entries under Uninstall are named either by a braced GUID or by a display-style
                // name. Both kinds are removed as plain subkey paths of HKLM.
                string[] uninstallPaths = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276A67E0-71EB-4827-B5F7-2ACF02BC1A5B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0005-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0005-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0005-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0005-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2017 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360"
                };
                
                foreach (string path in uninstallPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                
                // The 32-bit uninstall entries are addressed by writing the WOW6432Node prefix
                // into the path itself. They are still opened under the LocalMachine hive.
                string[] wow6432Paths = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                
                foreach (string path in wow6432Paths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                
                // If the current identity has no user SID, the empty-string fallback makes the
                // block below skip entirely. That skip also covers the fixed S-1-5-18 keys, even
                // though those paths do not use the SID.
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These are the same eleven product key names as the HKLM Installer\Products
                    // list above, here under the UserData\S-1-5-18 subtree.
                    string[] userDataPaths = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E76A672BE1772845B7FA2FC20CBA1B5",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2088577684938849972CCCA63A6B34A",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801120FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001520FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500000001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500000001320FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500040801120FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500040801220FCF3A3907BD7"
                    };
                    
                    foreach (string path in userDataPaths)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, path);
                    }
                    
                    // The current user's SID string is interpolated into each path, so only the
                    // running account's UserData subtree is touched. The three product key names
                    // here are reused in the HKCU Products and Features lists below.
                    string[] userPaths = new string[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\55051C72B317E0D488F19195A8D2DF95",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\9084590CCD5FC62448E74890ED414E0C",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\BD529360C8D92E84F840B107836B7C38"
                    };
                    
                    foreach (string path in userPaths)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, path);
                    }
                    
                    // Despite the variable name, these keys live under HKCU
                    // Software\Microsoft\Installer\Products, not under a Classes path.
                    string[] classesPaths = new string[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Products\55051C72B317E0D488F19195A8D2DF95",
                        @"SOFTWARE\Microsoft\Installer\Products\9084590CCD5FC62448E74890ED414E0C",
                        @"SOFTWARE\Microsoft\Installer\Products\BD529360C8D92E84F840B107836B7C38"
                    };
                    
                    foreach (string path in classesPaths)
                    {
                        DeleteRegistryKey(RegistryHive.CurrentUser, path);
                    }
                    
                    // The Features keys use the same three names as the Products keys just above.
                    // Both are deleted so that neither half of the per-user registration is left
                    // behind.
                    string[] featurePaths = new string[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Features\55051C72B317E0D488F19195A8D2DF95",
                        @"SOFTWARE\Microsoft\Installer\Features\9084590CCD5FC62448E74890ED414E0C",
                        @"SOFTWARE\Microsoft\Installer\Features\BD529360C8D92E84F840B107836B7C38"
                    };
                    
                    foreach (string path in featurePaths)
                    {
                        DeleteRegistryKey(RegistryHive.CurrentUser, path);
                    }
                }
                // This message is written whether or not the SID-dependent block ran.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                
                updateProgress?.Invoke(70);
                
                // 关闭 Autodesk Account Manager Service 及 Autodesk Desktop App 服务
                KillProcess("AdAppMgrSvc.exe");
                // Both processes are ended before the profile and Program Files folders below are
                // deleted. A running process can keep its files open, which can stop those folders
                // from being removed.
                KillProcess("AutodeskDesktopApp.exe");
                
                // 使用正确的注册表路径获取 LocalAppData 路径
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                    "Local AppData", logMessage);
                
                // 使用正确的注册表路径获取 AppData 路径
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                    "AppData", logMessage);
                
                // The profile folders are located through the Shell Folders registry values rather
                // than hard-coded paths. The null fallback keeps Path.Combine from throwing
                // ArgumentNullException when a lookup returns null.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2017"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                // Roaming AppData gets the same two subfolders as Local AppData. Each of the four
                // combinations is deleted.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2017"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                
                // The remaining paths are literal locations on drive C. They are not resolved from
                // the environment, so an installation on another drive is not matched by these
                // lines.
                updateProgress?.Invoke(80);
                
                // 清理残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\BIM 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2017 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AutoCAD2017Addin.bundle");
                
                // The Program Files (x86) ApplicationPlugins line removes the whole plugins
                // folder. The ProgramData line above removes only the one AutoCAD2017Addin.bundle.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                
                // Public Documents is cleared after the ProgramData step, with progress moving to
                // 90 first and then 95.
                updateProgress?.Invoke(90);
                
                // 删除公共文档目录下的文件
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2017");
                
                // When cleanSharedComponents is false, the next report after 95 is the final 100.
                updateProgress?.Invoke(95);
                
                // 深度清理2017版本共享组件 - 仅当用户选择时执行
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2017版本共享组件");
                    
                    // This inner try keeps a failure in the shared-component pass apart from the
                    // main cleanup. The error is logged with its own message, and control then
                    // falls through to the final 100.
                    try
                    {
                        // The UPI2 key uses the same GUID as the Uninstall entry deleted a few
                        // lines below. The four Installer\Products names are repeated in the
                        // UserData S-1-5-18 list that follows.
                        string[] sharedRegistryPaths2017 = new string[]
                        {
                            // 2017版本共享组件注册表路径
                            @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}",
                            @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4", // Material Library 2017
                            @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE", // AML Image Library 2017
                            @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B", // MatL_BaseRes Image Library 2017
                            @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B"  // SMOKE Image Library 2017
                        };
                        
                        foreach (string path in sharedRegistryPaths2017)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        
                        // These are the same four product key names as in the list above, deleted
                        // again under the UserData S-1-5-18 subtree.
                        string[] userDataSharedPaths2017 = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B"
                        };
                        
                        foreach (string path in userDataSharedPaths2017)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        
                        string[] uninstallSharedRegistryPaths2017 = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}"
                        };
                        
                        foreach (string path in uninstallSharedRegistryPaths2017)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        
                        // The 32-bit uninstall entries for the shared libraries are listed by
                        // braced GUID and by display name. Both forms are deleted.
                        string[] wow6432SharedRegistryPaths2017 = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ED2ED41-4455-449D-993C-751C039089B9}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3FBFBC43-9882-43FA-B979-2D53896747B3}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017"
                        };
                        
                        foreach (string path in wow6432SharedRegistryPaths2017)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        
                        // The material folders under Common Files are removed only after their
                        // registry entries. Together they make up the shared 2017 material library
                        // content targeted by this pass.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILBase");
                        
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2017版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged here. The exception is not
                        // rethrown, so the outer catch never sees shared-component failures.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }
                
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Exceptions from any step before the shared-component pass end up here with their
                // message logged.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Mechanical 2017 异常：{ex.Message}");
                // Progress is still set to 100 after a failure, so a caller waiting for 100 is not
                // left stalled.
                updateProgress?.Invoke(100);
            }
        }
        
        #endregion
    }
}

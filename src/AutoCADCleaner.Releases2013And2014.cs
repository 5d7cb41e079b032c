/*
 * Removes what two releases of a CAD suite leave on a Windows machine: install and data folders,
 * shortcuts, file-type associations, Windows Installer and uninstall registrations, and per-user
 * settings. The two private methods follow the same pattern. First comes an optional
 * shared-component block, then eight fixed steps that each delete keys, files or folders through
 * helpers on the partial class, write a timestamped log line and report progress. Install and
 * profile folders are read from the registry before anything is deleted, while every other target
 * is a fixed path or key. Either delegate may be null, and every call to one is guarded.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD清理器
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// 清理AutoCAD 2013版本
        /// </summary>
        private void CleanAutoCAD2013(UpdateProgressDelegate updateProgress, 
                                     LogMessageDelegate logMessage, 
                                     bool cleanSharedComponents)
        {
            // 清理共享组件
            if (cleanSharedComponents)
            {
                // When the caller asks for shared components, this block runs first inside its own
                // try. A failure here is logged and swallowed, and the product steps below still
                // run. Every log line in both methods starts with a bracketed 24-hour time, e.g.
                // "[14:05:09] " followed by the text. When the flag is false nothing in this block
                // runs and the first progress report is 25.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2013版本共享组件", DateTime.Now));
                }
                
                // An exception from any helper call ends the block at that call, so the keys and
                // folders listed after it stay in place; the catch then logs only the exception
                // message.
                try
                {
                    // 1. 停止Autodesk Content Service服务
                    StopService("Autodesk Content Service");
                    // The service is stopped before its folder is deleted further down, because a
                    // running service can keep its executable files open and make that deletion
                    // fail.
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已停止Autodesk Content Service服务", DateTime.Now));
                    }
                    
                    // 2. 删除Content Service注册表项（5个）
                    // Installer\Products - BA920F262F58000068A6F90CDD99DDCB
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Classes\Installer\Products\BA920F262F58000068A6F90CDD99DDCB");
                    // Installer\Products - BA920F262F58100068A6F90CDD99DDCB
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Classes\Installer\Products\BA920F262F58100068A6F90CDD99DDCB");
                    // Uninstall - {62F029AB-85F2-0000-866A-9FC0DD99DDBC}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0000-866A-9FC0DD99DDBC}");
                    // Uninstall - {62F029AB-85F2-0001-866A-9FC0DD99DDBC}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0001-866A-9FC0DD99DDBC}");
                    // Uninstall - Autodesk Content Service
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service");
                    // The two Installer\Products names and the two braced uninstall keys above are
                    // also deleted by the 2014 method, as is the Content Service folder, so
                    // running either method removes this shared registration for both releases.
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已清理Content Service注册表", DateTime.Now));
                    }
                    
                    // 3. 删除材质库注册表项（4个）
                    // Installer\UserData\S-1-5-18\Products - BEEBE7110BD58C34F96DDD85D31B25DD
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BEEBE7110BD58C34F96DDD85D31B25DD");
                    // Installer\UserData\S-1-5-18\Products - 9B21E606F14644642AA2FF83EA89A0DF
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9B21E606F14644642AA2FF83EA89A0DF");
                    // Uninstall - {117EBEEB-5DB0-43C8-9FD6-DD583DB152DD}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{117EBEEB-5DB0-43C8-9FD6-DD583DB152DD}");
                    // Uninstall - {606E12B9-641F-4644-A22A-FF38AE980AFD}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{606E12B9-641F-4644-A22A-FF38AE980AFD}");
                    // Keys under UserData\S-1-5-18 hold Windows Installer data for per-machine
                    // installs, which are recorded under the well-known LocalSystem SID; the
                    // Uninstall keys are what the Programs list reads.
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已清理材质库注册表", DateTime.Now));
                    }
                    
                    // 4. 删除共享组件目录
                    DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                    // Only the release-numbered subfolder of the shared materials folder is
                    // removed, so folders for other releases beside it are left alone.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2013");
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已删除2013版本共享组件目录", DateTime.Now));
                    }
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 2013共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
                
                // Progress 15 is reported after the shared block whether it ran to the end or was
                // cut short by the catch.
                if (updateProgress != null)
                {
                    updateProgress(15);
                }
            }
            
            // 步骤1：读取安装目录并删除AutoCAD主程序
            string autocad2013InstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                                                           @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R19.0\ACAD-B001:804", 
                                                           "AcadLocation", logMessage);
            // GetRegistryValue is given the log delegate as well, and a null result is shown here
            // with the not-found text. This key lies under WOW6432Node, the 32-bit registry view
            // on 64-bit Windows.
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, autocad2013InstallPath ?? "未找到"));
            }
            
            // Two guards stand before the deletion: an empty or null value is skipped, and so is
            // any path for which IsRootDirectory returns true. A registry value that names a whole
            // drive is therefore never handed to DeleteDirectory.
            if (!string.IsNullOrEmpty(autocad2013InstallPath) && !IsRootDirectory(autocad2013InstallPath))
            {
                DeleteDirectory(autocad2013InstallPath);
                // The log labels run one ahead of the step numbers in the code comments. Reading
                // the path is logged as 1 and deleting it as 2, so step 2 below logs 3 and step 8
                // logs 9.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, autocad2013InstallPath));
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
                }
            }
            
            // After each main step progress rises by ten, from 25 here to 95 after step 8; neither
            // method reports 100 itself.
            if (updateProgress != null)
                updateProgress(25);
            
            // 步骤2：删除开始菜单的AutoCAD 2013文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2013 - Simplified Chinese");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单快捷方式", DateTime.Now));
            }
            
            // Only the localized start menu folder is removed, and the vendor folder that contains
            // it is kept.
            if (updateProgress != null)
                updateProgress.Invoke(35);
            
            // 步骤3：删除桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2013 - Simplified Chinese.lnk");
            // Both shortcut names are tried, the localized one and the plain one. The Public
            // desktop is shared by all profiles, so this removes the icon for every user.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2013.lnk");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(45);
            
            // 步骤4：删除.dwg文件打开方式设置
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.19");
            // The 2014 method deletes this same ProgID, so cleaning either release removes a
            // drawing-file association the other may still rely on.
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(55);
            
            // 步骤5：删除卸载列表中的AutoCAD 2013项
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\7D2F3875100B4080002000060BECB6AB");
            // Only the Installer\Products entry is removed here; the matching uninstall and
            // UserData entries are deleted in step 6, after the product's own settings keys.
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(65);
            
            // 步骤6：删除AutoCAD主程序的版本注册表项
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R19.0");
            // Deleting R19.0 removes the parent of the ACAD-B001:804 key that step 1 read
            // AcadLocation from. That read must therefore stay ahead of this step, or the install
            // folder could no longer be located.
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                            @"SOFTWARE\Autodesk\AutoCAD\R19.0");
            
            // 删除Windows卸载信息
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-B001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100B4080002000060BECB6AB");
            
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(75);
            
            // 步骤7：删除AutoCAD 2013用户配置目录（需要先读取用户配置目录路径）
            string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                                                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                                                 "Local AppData", logMessage);
            // Both profile folders come from the current user's Shell Folders key: Local AppData
            // gives the local profile folder and AppData the roaming one.
            string roamingAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                                                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                                                       "AppData", logMessage);
            // The ?? "" keeps Path.Combine from being passed null, which it rejects with
            // ArgumentNullException.
            DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\AutoCAD 2013 - Simplified Chinese"));
            DeleteDirectory(Path.Combine(roamingAppDataPath ?? "", "Autodesk\\AutoCAD 2013 - Simplified Chinese"));
            
            // 删除Autodesk Sync目录
            DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\Autodesk Sync"));
            
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(85);
            
            // 步骤8：删除程序数据目录
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2013");
            // The program data path is fixed to drive C and not taken from the environment, unlike
            // the profile folders in step 7.
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(95);
        }

        /// <summary>
        /// 清理AutoCAD 2014版本
        /// </summary>
        private void CleanAutoCAD2014(UpdateProgressDelegate updateProgress, 
                                     LogMessageDelegate logMessage, 
                                     bool cleanSharedComponents)
        {
            // 清理共享组件
            if (cleanSharedComponents)
            {
                // The 2014 cleanup has the same shape as the 2013 one, with more targets. The
                // shared block adds a second material library and a texture folder. The main steps
                // also remove a second install folder read from its own ProductSpecific key,
                // together with that product's menu, desktop and registry entries.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2014版本共享组件", DateTime.Now));
                }
                
                // As in the 2013 method, an exception stops only the rest of this block and is
                // logged by message, and progress 15 is still reported afterwards.
                try
                {
                    // 1. 停止Autodesk Content Service服务
                    StopService("Autodesk Content Service");
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已停止Autodesk Content Service服务", DateTime.Now));
                    }
                    
                    // 2. 删除Content Service注册表项
                    // Installer\Products - BA920F262F58100068A6F90CDD99DDCB
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Classes\Installer\Products\BA920F262F58100068A6F90CDD99DDCB");
                    // Installer\Products - BA920F262F58000068A6F90CDD99DDCB
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\Classes\Installer\Products\BA920F262F58000068A6F90CDD99DDCB");
                    // Uninstall - {62F029AB-85F2-0000-866A-9FC0DD99DDBC}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0000-866A-9FC0DD99DDBC}");
                    // Uninstall - {62F029AB-85F2-0001-866A-9FC0DD99DDBC}
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0001-866A-9FC0DD99DDBC}");
                    // UserData清理
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58000068A6F90CDD99DDCB");
                        // The two Content Service codes removed above from
                        // Classes\Installer\Products are also removed here from the LocalSystem
                        // UserData hive, which the 2013 method does not touch.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58100068A6F90CDD99DDCB");
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已清理Content Service注册表", DateTime.Now));
                    }
                    
                    // 2.5. 清理Autodesk Material Library 2014共享组件注册表
                    // UserData\S-1-5-18\Products - 91B9F446264AC994FBD403A0CBA2821B
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B");
                    // UserData\S-1-5-18\Products - 0123FB15528B2904E8D0666D9819E620
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620");
                    // Class\Installer\Products - 91B9F446264AC994FBD403A0CBA2821B
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B");
                    // Class\Installer\Products - 0123FB15528B2904E8D0666D9819E620
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620");
                    // Uninstall - {644F9B19-A462-499C-BF4D-300ABC2A28B1}
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                    // Uninstall - {51BF3210-B825-4092-8E0D-66D689916E02}
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}");
                    // Uninstall - Autodesk Material Library 2014
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014");
                    // Uninstall - Autodesk Material Library Base Resolution Image Library 2014
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014");
                    // Each material library code is removed from every place listed: UserData
                    // products, Classes\Installer\Products and its braced uninstall key. The two
                    // uninstall keys named by display text are removed as well.
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已清理材质库注册表", DateTime.Now));
                    }
                    
                    // 3. 删除共享组件目录
                    DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                    // Besides the release's materials folder, the release-specific textures
                    // subfolder is removed; folders for other releases stay.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已删除2014版本共享组件目录", DateTime.Now));
                    }
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 2014共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
                
                if (updateProgress != null)
                {
                    updateProgress(15);
                }
            }
            // 从注册表获取AutoCAD 2014安装路径
            // 步骤1：读取安装目录并删除AutoCAD主程序和Autodesk ReCap
            string autocad2014InstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                                                           @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D001:804", 
                                                           "AcadLocation", logMessage);
            // The second lookup reads another product's InstallLocation. Both reads happen before
            // step 6 deletes R19.1 and the ReCap key under SOFTWARE\Autodesk. Unlike the 2013
            // lookup, these keys are read without WOW6432Node in the path.
            string autodeskRecapPath = GetRegistryValue(RegistryHive.LocalMachine,
                                                      @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", 
                                                      "InstallLocation", logMessage);
            if (logMessage != null)
            {
                // A null install path is logged with the cleaned text rather than the not-found
                // text, but the guard below still treats null as missing and skips deletion.
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, autocad2014InstallPath ?? "已清理"));
            }
            
            // The same empty-value and IsRootDirectory guards as in the 2013 method stop a blank
            // value or a whole drive from reaching DeleteDirectory.
            if (!string.IsNullOrEmpty(autocad2014InstallPath) && !IsRootDirectory(autocad2014InstallPath))
            {
                DeleteDirectory(autocad2014InstallPath);
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, autocad2014InstallPath));
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
                }
            }
            
            // The second path has the same two guards but no else branch, so a missing value
            // writes no log line. On success its line reuses label 2.
            if (!string.IsNullOrEmpty(autodeskRecapPath) && !IsRootDirectory(autodeskRecapPath))
            {
                DeleteDirectory(autodeskRecapPath);
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除ReCap安装目录：{1}", DateTime.Now, autodeskRecapPath));
                }
            }
            
            if (updateProgress != null)
                updateProgress(25);
            
            // 步骤2：删除开始菜单相关内容
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2014 - 简体中文 (Simplified Chinese)");
            // A whole folder is removed for each product, plus a single shortcut inside the
            // vendor's own start menu folder; the rest of that folder is kept.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(35);
            
            // 步骤3：删除桌面快捷方式（包括Autodesk ReCap）
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2014 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2014.lnk");
            // Four shortcut names on the shared Public desktop are tried, two for the main program
            // and one each for the two companion entries.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(45);
            
            // 步骤4：删除文件打开方式设置
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.D001.804");
            // Three file-type ProgIDs are removed. The .19 one is the same ProgID the 2013 method
            // deletes, so this step also clears that release's association.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.19");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(55);
            
            // 步骤5：删除卸载列表中的AutoCAD 2014项
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\7D2F3875100D0000102000060BECB6AB");
            // Three 32-character product names are removed from Classes\Installer\Products. The
            // same three names are removed again from the LocalSystem UserData hive later in step
            // 6.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\7D2F3875100D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\7D2F3875100D4080122000060BECB6AB");
            // 删除轻量级公用组件
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            // The two lightweight-component names removed here are also cleared from UserData
            // further down. The third name is removed again from UserData along with the main
            // product codes.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            // 删除AutoCAD 2014在我的电脑中的位置
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(65);
            
            // 步骤6：删除安装位置设置
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            // Each settings key is removed from both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER.
            // Only the current user's branch is affected, so other profiles keep theirs.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Autodesk\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2014");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Autodesk\Autodesk ReCap");
            // 删除Windows卸载信息
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            // Uninstall keys are deleted under both the native path and the WOW6432Node path,
            // because the Programs list reads entries from both registry views on 64-bit Windows.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D001-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D001-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D001-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2014 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.LocalMachine,
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(RegistryHive.LocalMachine,
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(RegistryHive.LocalMachine,
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");
            // 删除卸载程序使用的安装信息
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100D0000102000060BECB6AB");
            // These UserData entries pair with the Installer\Products deletions in step 5, so a
            // product's registration disappears from both places that Windows Installer uses for
            // it.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ADEF237F3177824439B4FE388BDD560D");
            // 删除轻量级公用组件安装信息
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            // The two lightweight-component names removed from Classes\Installer\Products in step
            // 5 are removed here from the LocalSystem UserData hive.
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            // 删除公共共享组件
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components\02B154D58F717475198562450EC509EA");
            // The current user's SID is fetched once and inserted between UserData and Products,
            // because per-user Windows Installer installs are recorded under the installing user's
            // SID instead of LocalSystem.
            string currentUserSid = CleanerHelpers.GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\ADEF237F3177824439B4FE388BDD560D");
            DeleteRegistryKey(RegistryHive.LocalMachine, 
                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-1087718980-834302025-3670231593-1006\Products\A121070C5C8C25D4A9D72D0436B14D33");
            // 删除卸载程序在当前用户下的位置
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Products\9859E446A37F4A94CA169A359BED6596");
            // Each per-user code is also registered under the current user's own
            // Installer\Products and Installer\Features keys, so both keys are deleted for each of
            // the three codes.
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Products\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Products\ADEF237F3177824439B4FE388BDD560D");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Features\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Features\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, 
                                        @"SOFTWARE\Microsoft\Installer\Features\ADEF237F3177824439B4FE388BDD560D");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            }
            
            // Progress 75 is reported only after all registry work above has run; any exception
            // from these steps propagates out of the method without reaching this line.
            if (updateProgress != null)
                updateProgress.Invoke(75);
            
            // 步骤7：删除AutoCAD 2014用户配置目录和Autodesk相关目录（需要先读取用户配置目录路径）
            // 先获取LocalAppData和AppData路径
            string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                                                      @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                                                      "Local AppData", logMessage);
            string roamingAppDataPath = GetRegistryValue(RegistryHive.CurrentUser,
                                                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                                                        "AppData", logMessage);
            
            // 删除用户配置目录
            if (!string.IsNullOrEmpty(localAppDataPath))
            {
                // Unlike the 2013 method, each profile folder is deleted only when its Shell
                // Folders value came back non-empty, so a missing value skips that folder instead
                // of combining with an empty base.
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk\\AutoCAD 2014"));
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk\\Autodesk Sync"));
            }
            if (!string.IsNullOrEmpty(roamingAppDataPath))
            {
                // Only the release folder is removed from the roaming profile; the Sync folder is
                // deleted from the local profile alone.
                DeleteDirectory(Path.Combine(roamingAppDataPath, "Autodesk\\AutoCAD 2014"));
            }
            
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(85);
            
            // 步骤8：清理Autodesk相关的数据目录
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2014");
            // The ReCap and Sync folders under program data are removed along with the release
            // folder, all on fixed drive C paths.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            // ApplicationPlugins has no release in its name, so everything in it is removed,
            // whichever release put it there.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            // The Public Documents folder is shared by all profiles, so this removes the release's
            // shared document files for every user.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2014");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(95);
        }
    }
}

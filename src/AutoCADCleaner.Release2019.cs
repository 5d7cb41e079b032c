/*
 * Removes the leftovers of one 2019 product install from a Windows machine by deleting registry
 * keys, directories and shortcut files and by stopping two processes. It does this in a fixed
 * sequence of numbered steps inside a single method of the partial AutoCADCleaner class. Install
 * paths are read from the registry first, and the keys those paths come from are deleted later, so
 * the reads must stay ahead of the deletions. Every deletion, registry read, process kill and
 * root-directory check is handed to helper members of the class. The method reports a rising
 * percentage through the optional updateProgress callback and timestamped text lines through the
 * optional logMessage callback.
 */
using System;
using System.ServiceProcess;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD 2019 清理实现
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        #region ICleaner Member

        /// <summary>
        /// Runs steps 1 to 9 in order and returns only when the last one is done. Either callback
        /// may be null, because every call site checks before invoking it, so passing null simply
        /// silences logging or progress. Progress goes 15 (only with shared components), then 25,
        /// 35 and so on up to 95 in steps of ten; this method never reports 100. Only the
        /// shared-component block has a try/catch, so an exception thrown by a helper in any later
        /// step leaves this method and skips every step after it.
        /// </summary>
        public void CleanAutoCAD2019(
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            bool cleanSharedComponents)
        {
            // When false, the whole shared-component block is skipped and no progress value of 15
            // is sent, so the first value the caller sees is 25.
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2019版本共享组件", DateTime.Now));
                }

                // 2019版本共享组件注册表清理
                try
                {
                    // Autodesk License Service 注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                    // With the line above and the next two, this removes the component's UPI2
                    // entry, its Windows Installer product registration, its per-product data
                    // under the LocalSystem SID and its Uninstall entry.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理Autodesk License Service注册表", DateTime.Now));

                    // 材质库 2019 注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B");
                    // WOW6432Node is the 32-bit registry view on 64-bit Windows, so these
                    // Uninstall entries are the ones a 32-bit installer writes.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2019");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2019");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理2019版本材质库注册表", DateTime.Now));

                    // 2019版本共享组件目录
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除2019版本共享组件目录", DateTime.Now));
                }
                catch (Exception ex)
                {
                    // Any exception from the deletions above lands here. It is logged with its
                    // message, and the rest of this try block is skipped, but the method still
                    // goes on to step 1.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2019共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }
                // Sent after the try/catch, so 15 is reported whether or not the shared cleanup
                // threw.
                if (updateProgress != null) updateProgress(15);
            }

            // 1. 读取注册表获取安装目录信息
            string installLocation = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2001:804",
                "AcadLocation",
                logMessage);

            // All three install paths are read before step 7 deletes the keys they live under: the
            // R23.0 key and the two companion product keys. If these reads moved after step 7, the
            // values would be gone and the directory deletions below would be skipped. logMessage
            // is passed on to each lookup.
            string recap360InstallLocation = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific",
                "InstallLocation",
                logMessage);

            string recapPhotoInstallLocation = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific",
                "InstallLocation",
                logMessage);

            if (logMessage != null)
            {
                // Only null is replaced by the fixed placeholder text. An empty string is not
                // caught by ?? and is logged as an empty path.
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installLocation ?? "已清理"));
            }

            // A null, empty or root value takes the else branch and logs the skip line. The
            // IsRootDirectory check keeps a root value read from the registry from ever being
            // passed to DeleteDirectory.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                DeleteDirectory(installLocation);
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installLocation));
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
                }
            }

            // The companion install paths get the same null, empty and root checks as the main
            // path. When they are skipped they log nothing, so a log line appears only when a
            // deletion was attempted.
            if (!string.IsNullOrEmpty(recap360InstallLocation))
            {
                if (!IsRootDirectory(recap360InstallLocation))
                {
                    DeleteDirectory(recap360InstallLocation);
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除ReCap 360安装目录：{1}", DateTime.Now, recap360InstallLocation));
                    }
                }
            }

            if (!string.IsNullOrEmpty(recapPhotoInstallLocation))
            {
                if (!IsRootDirectory(recapPhotoInstallLocation))
                {
                    DeleteDirectory(recapPhotoInstallLocation);
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除ReCap Photo安装目录：{1}", DateTime.Now, recapPhotoInstallLocation));
                    }
                }
            }

            if (updateProgress != null)
            {
                updateProgress(25);
            }

            // 3.1 关闭相关进程
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("AutodeskDesktopApp.exe");

            // 3.2 删除开始菜单快捷方式
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2019 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
            // Unlike the lines above, this is not a Start menu folder but a program directory. It
            // is removed here, after its processes were stopped.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(35);
            }

            // 4. 删除桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2019 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            // This line and the one above cover both the localized and the English name of the
            // same shortcut, whichever one exists.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(45);
            }

            // 5. 删除文件打开方式关联
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.2001.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(55);
            }

            // 6. 删除主程序注册表关联
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100200001020FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100200001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100240801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100240801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400200001520FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C83CB8444562DC84BB345FA97358A4E3");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(65);
            }

            // 7. 删除软件安装位置注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-2001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-2001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-2001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-2001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-2004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{50EDF910-0000-1033-0102-E3D118CE2EEA}");
            // This key, and the Installer Products key deleted at the start of step 6, are also
            // removed in the shared-component block. Repeating them here removes them even when
            // cleanSharedComponents is false.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
            // Removing the whole R23.0 key also removes the subkey that step 1 read the install
            // location from, which is why that read must come first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2019 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            // CurrentUser deletions reach only the profile of the account running this process;
            // other users' hives are left as they are.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap Photo");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2019 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap Photo");
            // These three Uninstall entries in the 32-bit view are listed only by GUID, together
            // with the desktop app's named entry on the next line.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{448BC38C-2654-48CD-BB43-F59A37854A3E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{79F5747D-A961-4CCD-88B0-41F004D79AEB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C1BF29A7-2D9E-4E8D-A3C1-02F6B20B8AB7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine installs. These product codes match the Installer Products keys removed
            // in step 6.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C83CB8444562DC84BB345FA97358A4E3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001020FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001520FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70");

            // 获取当前用户SID，删除嵌套的用户配置信息
            string userSid = GetCurrentUserSid();
            // The per-user Installer data sits under the current user's SID. The path is built by
            // plain concatenation, so the SID string is inserted exactly as returned; a null would
            // turn into an empty segment and name a different key.
            DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + userSid + @"\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B");
            DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + userSid + @"\Products\D7475F97169ADCC4880B140F407DA9BE");
            // The same two product codes are also removed from the current user's own Installer
            // Products and Features keys, which hold per-user registrations separate from the
            // machine-wide ones.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\D7475F97169ADCC4880B140F407DA9BE");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7A92FB1CE9D2D8E43A1C206F2BB0A87B");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\D7475F97169ADCC4880B140F407DA9BE");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(75);
            }

            // 8. 删除软件用户配置信息文件
            string localAppData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage);

            // The Shell Folders values come from the current user's hive. The folders cleaned
            // below therefore belong only to the account running this code.
            string appData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage);

            string personal = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Personal",
                logMessage);

            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2019"));
            }

            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2019"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\ACD\2019"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Inventor Server for AutoCAD 2019 2019"));
            }

            if (!string.IsNullOrEmpty(personal))
            {
                // Personal is the user's Documents folder, so this removes a folder created inside
                // the user's documents, not in an application data area.
                DeleteDirectory(Path.Combine(personal, "Inventor Server SDK ACAD 2019"));
            }

            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            }

            if (updateProgress != null)
            {
                updateProgress(85);
            }

            // 9. 根目录数据残留
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ACD\2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
            // These two plug-in bundle folders sit under the 32-bit Program Files tree, next to
            // the program directory removed in step 3.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2019");
            if (logMessage != null)
            {
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            }

            if (updateProgress != null)
            {
                // This is the last progress value reported here. If an earlier step throws, the
                // method exits before reaching it.
                updateProgress(95);
            }
        }

        #endregion
    }
}

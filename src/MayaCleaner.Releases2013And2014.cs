/*
 * Removes the files, shortcuts and registry entries left by Maya 2013 or Maya 2014, with one
 * method per release. Each method runs the same fixed sequence: it reads install paths from the
 * registry, deletes those folders, then clears Start Menu folders, public desktop shortcuts,
 * Windows Installer and uninstall registry keys, per-user configuration under AppData, and other
 * default install folders. If the caller asks, it also clears shared components. After each step
 * it reports a fixed progress percentage and writes a timestamped log line. Both callbacks may be
 * null. Paths needed later are read before the registry keys that hold them are deleted.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Runs the 2013 sequence and reports progress 20, 30, 40, 50, 60, 70 and 80, then 90 at
        /// the end. The cleanSharedComponents flag decides only whether CleanSharedComponents runs
        /// and whether its log line is written. Progress reaches 90 either way.
        /// </summary>
        private void CleanMaya2013(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 清理软件安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2013\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // The install path lives under SOFTWARE\Autodesk\Maya\2013, which step 5 deletes, so
            // it has to be read here first. A null result is logged as "未找到".
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            // Deletion happens only when a path was found and IsRootDirectory returns false. A
            // null or empty value falls to the skip branch, so DeleteDirectory never receives an
            // empty path from this read.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
            }
            else
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            // The percentages are written out by hand, not computed. Adding a step means
            // renumbering every later updateProgress call.
            if (updateProgress != null) updateProgress(20);

            // 2. 删除开始菜单中的相关文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk FBX Plug-ins");
            // These Start Menu folders are under the all-users ProgramData location, hard-coded to
            // drive C:. No step in this method touches a per-user Start Menu.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk MatchMover 2013 64-bit");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Maya 2013 64-bit");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Composite 2013 64-bit");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            // 3. 删除桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2013 64-bit.lnk");
            // Both shortcut names are deleted from the public desktop, which is shared by all
            // accounts. Shortcuts on individual users' desktops are outside this step.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2013.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            // 4. 清理注册表 - Installer Products
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\139808F2532D7CF409DC8F8A099CB7F2");
            // The same five key names are deleted again in step 5 under
            // Installer\UserData\S-1-5-18\Products. Windows Installer registers a product in both
            // places, so both must go.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\640A77B56DAD91F48A9BE4B5E3DAC242");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8F7924238982B454A94C7050A0BE533B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D6E743D330A524345BABA67781583F97");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EC4807CF09050774B8B5AC135225F6D0");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // 5. 清理注册表 - Autodesk 和 Uninstall
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2013");
            // Composite\2013 is removed from both LocalMachine and CurrentUser. The CurrentUser
            // deletions reach only the account running the cleaner.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2013");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Composite\2013");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2013-x64");
            // Uninstall entries appear under both GUID-style names and display names. Removing
            // them takes the products off the installed-programs list.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2F808931-D235-4FC7-90CD-F8A890C97B2F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{324297F8-2898-454B-9AC4-07050AEB35B3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5B77A046-DAD6-4F19-A8B9-4E5B3EAD2C24}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC7084CE-5090-4770-8B5B-CA3125526F0D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2013 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk FBX Plug-in 2013.1 - Maya 2013 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2013 64-bit");
            // WOW6432Node is the 32-bit registry view on 64-bit Windows. The 32-bit Backburner and
            // uninstall entries are recorded there, not in the native view.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3D347E6D-5A03-4342-B5BA-6A771885F379}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\backburner\2013.0");
            
            // S-1-5-18 is the LocalSystem SID, where Windows Installer keeps per-machine installs.
            // These five keys match the step 4 keys in a different order.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D6E743D330A524345BABA67781583F97");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\640A77B56DAD91F48A9BE4B5E3DAC242");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\139808F2532D7CF409DC8F8A099CB7F2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EC4807CF09050774B8B5AC135225F6D0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8F7924238982B454A94C7050A0BE533B");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            // 6. 删除残留的配置文件
            string appDataDir = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // The ?? "" stops Path.Combine from receiving null, which would throw
            // ArgumentNullException. With "", Path.Combine returns the second argument unchanged.
            DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\MAYAUL\2013"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            // 7. 删除其他安装路径
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            // These folders are hard-coded to default locations on drive C:. A product installed
            // elsewhere is reached only through a registry path read in step 1.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2013 (64-bit)");
            DeleteDirectory(@"C:\Program Files\Autodesk\FBX\FBXPlugins\2013.1\Maya 2013 64-bit");
            DeleteDirectory(@"C:\Program Files\Autodesk\MatchMover2013");
            DeleteDirectory(@"C:\Program Files\Autodesk\Composite 2013");
            // This reuses appDataDir from step 6 to find the Quick Launch shortcut under the
            // roaming profile, with the same null guard.
            DeleteFile(Path.Combine(appDataDir ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2013.lnk"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(80);

            // 9. 清理共享组件
            if (cleanSharedComponents)
            {
                // Shared components are cleaned only on request, and the step 9 log line is
                // written only when they are.
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理共享组件", DateTime.Now));
            }
            // This is the last progress report in the 2013 method, so listeners see 90 as its
            // final value.
            if (updateProgress != null) updateProgress(90);
        }

        /// <summary>
        /// Follows the 2013 sequence and percentages. Step 1 also deletes the Composite folder and
        /// two Windows Installer InstallLocation folders, and the method ends by reporting 100
        /// after 90.
        /// </summary>
        private void CleanMaya2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 清理软件安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2014\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
            }
            else
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            // Composite's own install directory is read from SOFTWARE\Autodesk\Composite\2014
            // before that key is deleted in step 5. The same found-and-not-root guard applies.
            string compositeDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2014", "Install Directory", logMessage);
            if (!string.IsNullOrEmpty(compositeDir) && !IsRootDirectory(compositeDir))
            {
                DeleteDirectory(compositeDir);
                // Unlike the main install folder, a skipped Composite folder writes no log line.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除Composite目录：{1}", DateTime.Now, compositeDir));
            }
            // These InstallLocation values must be read before step 5 deletes the same UserData
            // product keys. After that, the paths cannot be found. A missing value or a root is
            // skipped.
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FF3DA5F46C83BF34BBF6E88F03EDFD61\InstallProperties", "InstallLocation", logMessage);
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation)) DeleteDirectory(installLocation);
            installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3DCE151BEBD29E5418E68FAA26836F8A\InstallProperties", "InstallLocation", logMessage);
            // installLocation is reused for the second product key. That key name is also deleted
            // under Classes\Installer\Products in step 4 and under UserData in step 5.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation)) DeleteDirectory(installLocation);
            // Progress 20 is reported only after all three registry-derived folders have been
            // handled.
            if (updateProgress != null) updateProgress(20);

            // 2. 删除开始菜单中的相关文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Backburner 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Composite 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk MatchMover 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2014");
            // Maya 2014 Start Menu folders are deleted both at the top level and under an Autodesk
            // subfolder, so either layout is cleared.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Maya 2014");
            // The Autodesk\Backburner Start Menu folder is also on the 2013 list, so cleaning
            // either release removes it.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            // 3. 删除桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2014.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2014.lnk");
            // The Backburner desktop shortcut is removed with the Maya shortcuts. Its Start Menu,
            // uninstall and program folders are cleared in other steps of this method.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Backburner.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            // 4. 清理注册表 - Installer Products
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2B2C7CF846F053B4AAD3B250D1002934");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3DCE151BEBD29E5418E68FAA26836F8A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C279BAA513FF10B44854054C8206CE20");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D5CB8AF74EC73F24E8EA23FDB5BA357A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D6E743D330A524345BABA67781583F97");
            // This key name is also the one whose InstallProperties gave the first InstallLocation
            // in step 1. That is why that value had to be read before these deletions.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FF3DA5F46C83BF34BBF6E88F03EDFD61");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // 5. 清理注册表 - Autodesk 和 Uninstall
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2014");
            // The Adlm subtree under SOFTWARE\Autodesk is removed alongside the Maya\2014 key in
            // the same hive.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Adlm\Autodesk\Maya\2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2014");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2014-x64");
            // Two CurrentUser key names are cleared, Maya-2014-x64 and Maya\2014. Both affect only
            // the account running the cleaner.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya\2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F5AD3FF-38C6-43FB-BB6F-8EF830DEDF16}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AAB972C-FF31-4B01-8445-50C42860EC02}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7FA8BC5D-7CE4-42F3-8EAE-32DF5BAB53A7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FC7C2B2-0F64-4B35-AA3D-2B051D009243}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B151ECD3-2DBE-45E9-816E-F8AA6238F6A8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Composite 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2014 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk MatchMover 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\mental ray renderer for Autodesk Maya 2014");
            // CleanMaya2013 deletes this same 32-bit uninstall key, so either method removes it.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3D347E6D-5A03-4342-B5BA-6A771885F379}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\backburner\2014.0");
          
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D6E743D330A524345BABA67781583F97");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FF3DA5F46C83BF34BBF6E88F03EDFD61");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D5CB8AF74EC73F24E8EA23FDB5BA357A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C279BAA513FF10B44854054C8206CE20");
            // This key name appears only under UserData. Step 4 lists no
            // Classes\Installer\Products key with it, so seven UserData keys are deleted here
            // against six in step 4.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\393C56BBE67C60F4B9C01242AAA89FB7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2B2C7CF846F053B4AAD3B250D1002934");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3DCE151BEBD29E5418E68FAA26836F8A");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            // 6. 删除残留的配置文件
            string appDataDir = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\MAYAUL\2014"));
            // Besides the per-user AppData folder, the shared Public Documents Maya 2014 folder is
            // removed. That path is hard-coded to drive C:.
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Maya\2014");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            // 7. 删除其他安装路径
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2014 (64-bit)");
            // appDataDir from step 6 is reused for the Quick Launch shortcut, with the same ?? ""
            // guard against a missing AppData value.
            DeleteFile(Path.Combine(appDataDir ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2014.lnk"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(80);

            // This is step 9, with the same behaviour as in CleanMaya2013. Nothing is cleaned and
            // no log line is written unless the flag is true.
            if (cleanSharedComponents)
            {
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理共享组件", DateTime.Now));
            }
            if (updateProgress != null) updateProgress(90);
            // Progress 90 and 100 are sent back to back, so a listener sees 90 immediately
            // followed by completion.
            if (updateProgress != null) updateProgress(100);
        }
    }
}

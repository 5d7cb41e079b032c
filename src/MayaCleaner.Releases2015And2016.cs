/*
 * Removes what Maya 2015 and Maya 2016 leave on a Windows machine: installation folders, Start
 * menu entries, desktop and Quick Launch shortcuts, Windows Installer and Uninstall registry keys,
 * per-user settings folders and ProgramData remnants. Each release method runs a fixed sequence of
 * numbered steps. Install paths are read from the registry before the keys that hold them are
 * deleted. After each step the method reports through the optional logMessage and updateProgress
 * callbacks. All file, registry, process and shared-component work goes through the class's
 * DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess and CleanSharedComponents helpers,
 * and StopService wraps a Windows service stop that swallows any failure.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        // Maya 2015 清理方法
        private void CleanMaya2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1、读取安装目录并输出
            string mayaPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2015\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // The path comes from the Maya 2015 Setup key, which step 7 deletes, so this read must
            // stay ahead of that step. The log shows a not-found placeholder when the lookup
            // yields null. Every callback is null-checked, so the method runs silently when either
            // delegate is omitted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {mayaPath ?? "未找到"}");
            
            // 2、删除主位置文件目录/Maya2015
            if (!string.IsNullOrEmpty(mayaPath) && !IsRootDirectory(mayaPath))
            {
                // Reached only when the value is non-empty and IsRootDirectory does not flag it,
                // so a value reported as a root is skipped rather than handed to DeleteDirectory.
                DeleteDirectory(mayaPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{mayaPath}");
            }
            else
            {
                // Null, empty and root values all land here, which is why one message covers both
                // cases.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            
            // A second install location is read from the Windows Installer per-machine data
            // (S-1-5-18 is the LocalSystem SID). Its parent product key is deleted in step 7, so
            // the read has to happen now. It gets the same empty/root guard as mayaPath, but
            // nothing is logged when it is skipped.
            string mayaPath2 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0F128FDBC46DD12400259A9B592B8037\InstallProperties", "InstallLocation", logMessage);
            
            // 2.1 删除Installer Products注册表中记录的安装目录
            if (!string.IsNullOrEmpty(mayaPath2) && !IsRootDirectory(mayaPath2))
            {
                DeleteDirectory(mayaPath2);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2.1 已删除Installer Products中的安装目录：{mayaPath2}");
            }
            // The 2015 sequence starts its progress at 20, with no 10 report. Later steps rise in
            // tens up to 100.
            if (updateProgress != null)
                updateProgress(20);
            
            // 3、杀死 AdAppMgr.exe 进程并删除 AppManager 目录
            KillProcess("AdAppMgr.exe");
            // AdAppMgr.exe is killed on the line above so that a running instance is not holding
            // files in this folder while it is removed.
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理AppManager相关文件");
            
            // 4、删除start菜单中的几个找到的Autodesk Maya 2015和Autodesk Application Manager目录
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            // The Application Manager Start menu folder sits under the shared Programs\Autodesk
            // group, while the Maya 2015 folder sits directly under Programs.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2015");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            if (updateProgress != null)
                updateProgress(30);
            
            // 5、删除3个位置的软件桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2015.lnk");
            // Two shortcut names are removed from the all-users Public Desktop. The third shortcut
            // is the per-user Quick Launch entry below.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2015.lnk");
            
            // appData is the current user's Roaming AppData path from Explorer's Shell Folders
            // key. It is read once and reused for the Quick Launch shortcut here and for the
            // settings folders in step 8.
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // The ?? "" fallback keeps Path.Combine from receiving null, which would throw
            // ArgumentNullException and abort the remaining steps.
            DeleteFile(Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2015.lnk"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标和快速启动栏图标");
            if (updateProgress != null)
                updateProgress(40);
            
            // 6、删除注册表键 HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products中的几个键
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0F128FDBC46DD12400259A9B592B8037");
            // With the line above, these are three product keys under Classes\Installer\Products.
            // The same three codes are removed from the S-1-5-18 UserData Products path later in
            // step 7, and the first code is the key mayaPath2 was read from.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3AE60B7D13B00DB41BFC49D4DC2756A6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C7DE9C3246BCEF547AAEB16A665F85D9");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理Installer Products注册表信息");
            if (updateProgress != null)
                updateProgress(50);
            
            // 7、删除所有的安装项目的键
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2015");
            // Step 7 mixes hives: machine-wide Maya, Adlm and PLC0000001 keys, per-user Maya2015
            // keys, Uninstall entries named by GUID and by display name, and 32-bit WOW6432Node
            // Application Manager keys.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Adlm\Autodesk\Maya\2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLC0000001\2015");
            // RegistryHive.CurrentUser keys belong only to the account the cleaner runs under, so
            // other users' Maya settings are not reached here.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2015");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2015-x64");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{23C9ED7C-CB64-45FE-A7EA-1BA666F5589D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BDF821F0-D64C-421D-0052-A9B995B20873}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D7B06EA3-0B31-4BD0-B1CF-944DCD72656A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2015 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\mental ray renderer for Autodesk Maya 2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            // This is the parent of the InstallProperties key that mayaPath2 came from, which is
            // why that value is read in step 2, before this deletion.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0F128FDBC46DD12400259A9B592B8037");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3AE60B7D13B00DB41BFC49D4DC2756A6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C7DE9C3246BCEF547AAEB16A665F85D9");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null)
                updateProgress(60);
            
            // 8、删除文件夹：\AppData\Roaming\Autodesk\一大堆或.AdskAppManager
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\.AdskAppManager"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\MAYAUL\2015"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null)
                updateProgress(70);
            
            // 9、删除残余程序数据文件：ProgramData\Autodesk Direct Connect xx
            DeleteDirectory(@"C:\ProgramData\Autodesk\Direct Connect 2015");
            // These remnants are literal C: paths, unlike the registry-derived install locations
            // in step 2.
            DeleteDirectory(@"C:\ProgramData\Autodesk\MAYAUL\2015");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2015 (64-bit)");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null)
                updateProgress(80);
            
            // 10、清理共享组件
            if (cleanSharedComponents)
            {
                // Runs only when the caller passes cleanSharedComponents. Otherwise step 10 is
                // neither performed nor logged, but progress still advances.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已清理共享组件");
            }
            
            // The 90 and 100 reports run back to back whatever the value of cleanSharedComponents.
            if (updateProgress != null)
                updateProgress(90);
            
            if (updateProgress != null)
                updateProgress(100);
        }
        
        // Maya 2016 清理方法
        private void CleanMaya2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1、读取安装目录并输出
            string mayaPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2016\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // The 2016 routine follows the 2015 pattern but also covers MotionBuilder 2016 and
            // Mudbox 2016 entries, and it reports progress from 10 through 90.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {mayaPath ?? "未找到"}");
            if (updateProgress != null)
                updateProgress(10);
            
            // 2、删除主位置文件目录/Maya2016
            if (!string.IsNullOrEmpty(mayaPath) && !IsRootDirectory(mayaPath))
            {
                // Same guard as in 2015: non-empty and not reported as a root by IsRootDirectory.
                DeleteDirectory(mayaPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{mayaPath}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            
            // 被动删除相关软件安装目录
            string directCon = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5B16ED68-27A6-44FA-A087-81A3D6960182}", "INSTALLDIR", logMessage);
            // The DirectConnect and Backburner install folders come from INSTALLDIR under their
            // UPI2 keys. Step 7 deletes both of those keys, so these reads must come first.
            string backburner = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F24311EE-131D-4E7E-B208-9157DA3DEBFD}", "INSTALLDIR", logMessage);
            DeleteDirectory(directCon);
            DeleteDirectory(backburner);
            if (updateProgress != null)
                updateProgress(20);
            
            // 3、杀死 AdAppMgr.exe 进程并删除 AppManager 目录
            KillProcess("AdAppMgr.exe");
            // This routine reads "Local AppData", not the Roaming "AppData" value the 2015 routine
            // used for .AdskAppManager. The variable keeps this Local path and is used again in
            // step 8.
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\.AdskAppManager"));
            if (updateProgress != null)
                updateProgress(30);
            
            // 4、删除开始菜单相关文件
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2016");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk MotionBuilder 2016");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Mudbox 2016");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            // The Quick Launch shortcut path is built from the Roaming AppData value, read inline
            // here. Step 8 reads the same value again into appDataRoaming.
            DeleteFile(Path.Combine(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage) ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2016.lnk"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            if (updateProgress != null)
                updateProgress(40);
            
            // 5、删除桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2016.lnk");
            // MotionBuilder and Mudbox shortcuts are removed from the Public Desktop alongside the
            // two Maya shortcut names.
            DeleteFile(@"C:\Users\Public\Desktop\MotionBuilder 2016.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Mudbox 2016.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2016.lnk");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null)
                updateProgress(50);
            
            // 6、删除注册表ID键
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\18E7F33B89335CF49B745C89A901D319");
            // With the line above, five product keys are removed from Classes\Installer\Products.
            // The same five codes are removed from the S-1-5-18 UserData Products path in step 7.
            // No progress is reported between this step and the next.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\312F8BEE23FFF0744B9074CD826E85FF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\46C28F0D66E321B41BC2F3970C7F131C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\876B5093D8CDE5D4AA59AE52D4C62193");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C20821A74684D3247923A32275C70E60");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理主程序注册表关联信息");
            
            // 7、删除安装信息注册项
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\MotionBuilder\2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Mudbox\2016");
            // ObjectDBX is keyed by R20.1 rather than by 2016, unlike the other product keys here.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R20.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5B16ED68-27A6-44FA-A087-81A3D6960182}");
            // This middle UPI2 GUID is not one of the two read for directCon and backburner in
            // step 2, so no folder was looked up for it.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8A00259C-DE2E-4046-96D1-E9D3739A52A3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F24311EE-131D-4E7E-B208-9157DA3DEBFD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\MotionBuilder2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3905B678-DC8D-4D5E-AA95-EA254D6C1239}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7A12802C-4864-423D-9732-3A22577CE006}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B33F7E81-3398-4FC5-B947-C5989A103D91}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0F82C64-3E66-4B12-B12C-3F79C0F731C1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EEB8F213-FF32-470F-B409-47DC28E658FF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2016 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk MotionBuilder 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Mudbox 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Suite Exclusives 2016");
            // Service pack and patch Uninstall entries are listed by exact display name; only the
            // names written here are removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP3P02");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP4");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP2P04");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP2P05");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP5P06");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP5P07");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP5P08");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2016 SP6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\18E7F33B89335CF49B745C89A901D319");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\312F8BEE23FFF0744B9074CD826E85FF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\46C28F0D66E321B41BC2F3970C7F131C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\876B5093D8CDE5D4AA59AE52D4C62193");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C20821A74684D3247923A32275C70E60");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件安装位置注册表信息");
            if (updateProgress != null)
                updateProgress(60);
            
            // 8、删除配置文件
            string appDataRoaming = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // appDataRoaming holds the Roaming path for the Maya 2016 settings folder, while
            // appData still holds the Local AppData path read in step 3.
            DeleteDirectory(Path.Combine(appDataRoaming ?? "", @"Autodesk\MAYA\2016"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\.AdskAppManager"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件用户配置信息文件");
            if (updateProgress != null)
                updateProgress(70);
            
            // 9、删除残余程序数据文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\Direct Connect 2016");
            // Only these three literal CLM\LGS folder names are removed; any other folders under
            // LGS stay in place.
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\498H1_2016.0.0.F");
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\657H1_2016.0.0.F");
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\727H1_2016.0.0.F");
            
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2016 (64-bit)");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            // Backburner is removed at both the 64-bit and the 32-bit Program Files location, in
            // addition to the registry-derived backburner folder deleted in step 2.
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理程序数据残留文件");
            if (updateProgress != null)
                updateProgress(80);
            
            // 10、清理共享组件
            if (cleanSharedComponents)
            {
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理共享组件");
            }
            
            // The last progress value this method reports is 90.
            if (updateProgress != null)
                updateProgress(90);
        }
        
        /// <summary>
        /// Stops a Windows service by name only if its status is Running, then waits up to 10
        /// seconds for Stopped. Services in any other state, such as StartPending or Paused, are
        /// left as they are. Any exception is swallowed, so the caller gets no signal of whether
        /// the service actually stopped.
        /// </summary>
        private void StopService(string serviceName)
        {
            try
            {
                // The ServiceController is disposed by the using block. Construction and the
                // Status read are both inside the try, so an unknown service name or a denied
                // access ends in the catch instead of propagating.
                using (var service = new System.ServiceProcess.ServiceController(serviceName))
                {
                    if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        // WaitForStatus throws System.ServiceProcess.TimeoutException if Stopped
                        // is not reached within 10 seconds. The catch below absorbs it, and the
                        // service may still be stopping when the method returns.
                        service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (Exception)
            {
                // 忽略服务停止失败
            }
        }
    }
}

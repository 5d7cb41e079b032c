/*
 * Removes an AutoCAD Plant 3D 2016 installation by stopping a service, ending processes, deleting
 * registry keys in the LocalMachine, CurrentUser and ClassesRoot hives, and deleting folders,
 * files and shortcuts through helper methods of the partial Plant3DCleaner class. CleanPlant3D2016
 * runs these steps in a fixed order. It reports progress in tens from 10 to 100 through the
 * optional updateProgress callback and writes time-stamped lines through the optional logMessage
 * callback. Shared components are removed only when cleanSharedComponents is true, inside their
 * own try block, so a failure there is logged and the product cleanup still runs. Install paths
 * are read from the registry before the keys that hold them are deleted.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Drawing;
using System.ServiceProcess;
using System.Management;
using System.Security.Principal;
using System.Web.Script.Serialization;
using System.IO.Compression;
using System.Diagnostics.Eventing.Reader;

namespace Norreren
{
    // AutoCAD Plant3D 清理器
    public partial class Plant3DCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null: each use goes through a null check or ?.Invoke, so the
        /// method can run with no output at all. Nothing is returned, so a caller learns what
        /// happened only from the log lines and the progress values.
        /// </summary>
        private void CleanPlant3D2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try covers every step. An exception from any helper outside the shared
            // block ends the run at that point, and none of the later steps are attempted.
            try
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2016");
                // Progress 10 is reported before the optional shared block, so a caller sees
                // movement even while that block runs or when it is skipped.
                updateProgress?.Invoke(10);

                // When false, the service, the identity processes, the shared registry keys and
                // the shared folders below are left in place, and the run goes straight to the
                // install-folder step.
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2016版本共享组件");
                    // This inner try confines failures to the shared block. An exception from any
                    // call here skips the remaining shared calls, the catch below logs it, and
                    // execution continues with the product cleanup instead of aborting the whole
                    // run.
                    try
                    {
                        // 停止 Autodesk Access 服务并杀掉相关进程
                        StopService("Autodesk Access Service Host");
                        // Processes are ended after the service is stopped and before any shared
                        // folder is deleted further down, so files these processes hold open are
                        // less likely to block those directory deletes.
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // 清理共享组件注册表项
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        // These Uninstall paths sit in the native registry view. The WOW6432Node
                        // entries further down cover the separate 32-bit view.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                        // Installer product keys are removed both here and under the LocalSystem
                        // (S-1-5-18) UserData\Products tree. Each of these four names appears in
                        // both roots, so both registrations of a product are removed together.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4F6AD4D789476494BA3A08012FBF4850");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F6AD4D789476494BA3A08012FBF4850");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                        // Names are passed exactly as written, braces included. These seven use an
                        // undashed hex form, unlike the dashed names above, so they match only
                        // keys stored under that exact spelling.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A181501C3107EE43A8699F97DDE59A0}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{577918E2C49ECC24C9D5BA2BDABA7C2C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{90DD0CCA02E72974785DDBEB04025648}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B1C4AAA3AD15D784183A2443BD9B8A9F}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C2EE96F843CD6474B974571141B74D0B}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FA8968701BB81364680D9DF1EE412765}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8B977F7726234104799E636D39A39140}");
                        // The same seven names as the UPI2 block above, removed under
                        // Classes\Installer\Products and then under the S-1-5-18 UserData tree, in
                        // matching order.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1A181501C3107EE43A8699F97DDE59A0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\90DD0CCA02E72974785DDBEB04025648");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FA8968701BB81364680D9DF1EE412765");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8B977F7726234104799E636D39A39140");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A181501C3107EE43A8699F97DDE59A0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90DD0CCA02E72974785DDBEB04025648");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FA8968701BB81364680D9DF1EE412765");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B977F7726234104799E636D39A39140");
                        // Spelling out WOW6432Node makes these deletes address the 32-bit registry
                        // view directly.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{078698AF-8BB1-4631-86D0-D91FEE147256}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{105181A1-013C-4EE7-A368-999FD7ED950A}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ACC0DD09-7E20-4792-87D5-BDBE40206584}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{77F779B8-3262-4014-97E9-36D6933A1904}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2016");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2016");

                        // 删除共享组件残留文件夹
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        // Shared folders are removed only after the processes above were ended,
                        // for the reason given at the start of this block.
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Low");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016PrismBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016PrismLow");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016PrismMedium");

                        // Logged only when every call in the shared block returned without
                        // throwing.
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2016版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is recorded. The stack trace and the key or folder that
                        // failed are not logged.
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // 软件安装文件清理
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F017:804", "AcadLocation", logMessage);
                // The install path is read before the R20.1 key that holds it is deleted in the
                // install-location step. Moving that deletion earlier would leave acadLocation
                // empty, and this folder would stay. A null or empty result skips the delete.
                if (!string.IsNullOrEmpty(acadLocation))
                {
                    // 防止误删除根目录
                    if (!IsRootDirectory(acadLocation))
                    {
                    DeleteDirectory(acadLocation);
                        // No else branch: when IsRootDirectory returns true, nothing is deleted
                        // and no log line is written. This line is logged after DeleteDirectory
                        // returns, whatever that helper did inside.
                        if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");
                }
                }

                // Read for the same reason as the AutoCAD path: the Autodesk ReCap\R1.5 key that
                // holds InstallLocation is deleted later in both hives.
                string reCapLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                // The same null, empty and root guards as the AutoCAD path, combined into one
                // condition, but no log line is written for this folder.
                if (!string.IsNullOrEmpty(reCapLocation) && !IsRootDirectory(reCapLocation))
                    DeleteDirectory(reCapLocation);

                // The step at 20 covers the shared block and the install folders together.
                updateProgress?.Invoke(20);

                // 开始菜单清理
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2016 - 简体中文 (Simplified Chinese)");
                // In the shared Autodesk start-menu folder, only the named shortcut and subfolder
                // are removed, so the folder itself and any other entries stay.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                // The Application Manager processes are ended before their AppManager folder is
                // deleted two lines down, so running executables there do not block the delete.
                KillProcess("AdAppMgr.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                // Progress 30 is reported even if some shortcuts were missing, because this code
                // does not check DeleteFile's outcome.
                updateProgress?.Invoke(30);

                // 桌面快捷方式清理
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2016 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant 3D Spec Editor 2016 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant Report Creator 2016 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                // Progress 40 marks the end of the desktop step.
                updateProgress?.Invoke(40);

                // 文件打开方式关联清理
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F017.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                // Progress 50 marks the end of the file-association step.
                updateProgress?.Invoke(50);

                // 主程序注册表清理
                string[] mainProgramRegistryKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875710F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875710F0000132000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875710F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875710F4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB",
                    @"SOFTWARE\Classes\Installer\Products\E721EEB44C59D434BACA56511529BB42"
                };
                // Each entry is a full path under LocalMachine, deleted in array order. A throw on
                // one entry ends the run through the outer catch, and the remaining entries are
                // not attempted.
                foreach (var key in mainProgramRegistryKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // This key under Explorer\MyComputer\NameSpace registers a shell namespace entry
                // shown in the Computer view. Deleting it removes that entry.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                // Progress 60 marks the end of the main-program registry step.
                updateProgress?.Invoke(60);

                // 软件安装位置注册表清理
                string[] softwareRegistryKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5"
                };
                // Deleting the whole R20.1 tree also removes the ACAD-F017:804 subkey that held
                // AcadLocation, which is why that value had to be read first.
                foreach (var key in softwareRegistryKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                string[] upiKeysLM = new string[]
                {
                    @"{0A8E4B5C-4B86-4EAB-977D-C5675ADCAF2E}",
                    @"{3912CE1F-BFC1-4A24-96C5-A2840DE30D01}",
                    @"{42294EA6-142A-4CC2-95CE-936830AC831B}",
                    @"{550B3898-CAAD-4AC6-97F0-4FA0C87AC877}",
                    @"{6592D152-2411-4A82-AEE2-A11F0DF77756}",
                    @"{A27E25FD-DBC3-41A1-A70E-98D03E410C09}",
                    @"{C366866C-5657-4C89-88EE-6AE99FBE7610}"
                };
                // Each name is appended to the UPI2 root. For example,
                // {0A8E4B5C-4B86-4EAB-977D-C5675ADCAF2E} becomes
                // SOFTWARE\Autodesk\UPI2\{0A8E4B5C-4B86-4EAB-977D-C5675ADCAF2E} in LocalMachine.
                foreach (var upi in upiKeysLM)
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upi);
                string[] softwareRegistryKeysCU = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5"
                };
                // These are the per-user counterparts in the CurrentUser hive of the account
                // running the process. The Plant 3D 2016 product key appears only in the
                // LocalMachine list above.
                foreach (var key in softwareRegistryKeysCU)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                // Uninstall entries in the native view, keyed by GUID or by display name. Both
                // forms are deleted as literal key names.
                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEE127E-95C4-434D-ABAC-65155192BB24}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F017-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F017-0000-3102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F017-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2016 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016"
                };
                foreach (var key in uninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // These three entries live only in the 32-bit Uninstall view.
                string[] wow6432Keys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}"
                };
                foreach (var key in wow6432Keys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                // Progress 70 marks the end of all install-location registry deletes.
                updateProgress?.Invoke(70);

                // 软件用户配置信息清理
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty fallback keeps Path.Combine from receiving null, which it
                // rejects with ArgumentNullException. A missing value therefore does not throw at
                // this point.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2016"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Sync"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2016"));
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // Progress 80 marks the end of the per-user folder deletes.
                updateProgress?.Invoke(80);

                // 程序数据残留文件清理
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                // Machine-wide data folders are given as fixed paths on the C: drive.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Plant 3D 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                // These two folders are not named for the 2016 release. Each is deleted as a
                // whole, with whatever it contains at the time.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Plant 3D 2016");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // Progress 90 is followed at once by 100, with no work between them.
                updateProgress?.Invoke(90);

                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. From the return alone, a caller cannot
                // tell a failed run from a completed one; only the log shows the difference.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2016 异常：{ex.Message}");
                // Progress is still set to 100 on failure, so a caller waiting for completion sees
                // the run as finished.
                updateProgress?.Invoke(100);
            }
        }
    }
}

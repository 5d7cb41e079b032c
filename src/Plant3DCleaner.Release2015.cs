/*
 * Removes the leftovers of one 2015 product release from a Windows machine: a service, running
 * processes, registry keys, shortcuts and folders. A single method runs a fixed sequence of
 * stages, and after each one it logs a timestamped message and raises progress by ten, from 10 up
 * to 100. The optional shared-component stage has its own try/catch, so its failure is logged and
 * the later stages still run. Any other exception ends the run in the outer catch, which still
 * reports 100. The install location is read from a registry key that a later stage deletes, so the
 * stages must keep their order.
 */
namespace Norreren
{
    public partial class Plant3DCleaner : ICleaner
    {
        /// <summary>
        /// Returns nothing; the caller sees results only through the two callbacks, and either may
        /// be null because every call to them is guarded. cleanSharedComponents decides whether the
        /// first stage runs; when false, progress goes from 10 straight to the install-folder
        /// stage.
        /// </summary>
        private void CleanPlant3D2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Outer guard: the first exception from any stage outside the shared block skips all
            // later stages and lands in the catch at the end of the method.
            try
            {
                if (logMessage != null)
                {
                    // Every log line starts with a 24-hour time in brackets, for example
                    // "[14:05:09]", taken from the local clock at the moment of the call.
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2015", System.DateTime.Now));
                }

                if (updateProgress != null) updateProgress(10);

                // Only this stage depends on the flag; everything after it runs on every call,
                // whatever the flag is.
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2015版本共享组件", System.DateTime.Now));
                    }
                    // Inner guard: if one call in this block throws, the rest of the block is
                    // skipped. The message is logged, and execution continues with the
                    // install-folder stage instead of ending the run.
                    try
                    {
                        // 清理共享组件
                        // Stop Autodesk Access Service
                        StopService("Autodesk Access Service Host");

                        // Kill processes
                        KillProcess("AdSSO.exe");
                        // The service is stopped and these processes are ended before the folders
                        // at the end of this block are deleted. That way running images are less
                        // likely to hold files open in those folders.
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // Delete registry keys for UPI2 components
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        // Entries here come in three forms: braced GUIDs under the UPI2 tree and
                        // the Uninstall tree, and 32-hex-digit names under the installer product
                        // trees.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                        // The four names under Classes\Installer\Products are the same four that
                        // follow under the UserData tree of S-1-5-18, the LocalSystem account's
                        // SID, only in a different order. Each product is removed from both
                        // places.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4F6AD4D789476494BA3A08012FBF4850");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F6AD4D789476494BA3A08012FBF4850");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");

                        // Delete registry keys for other components
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A181501C3107EE43A8699F97DDE59A0}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{577918E2C49ECC24C9D5BA2BDABA7C2C}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{90DD0CCA02E72974785DDBEB04025648}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B1C4AAA3AD15D784183A2443BD9B8A9F}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C2EE96F843CD6474B974571141B74D0B}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FA8968701BB81364680D9DF1EE412765}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8B977F7726234104799E636D39A39140}");
                        // The seven names written in braces under UPI2 above appear here without
                        // braces, and then again under the S-1-5-18 UserData tree. All three
                        // entries for each name are removed together.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1A181501C3107EE43A8699F97DDE59A0");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\90DD0CCA02E72974785DDBEB04025648");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FA8968701BB81364680D9DF1EE412765");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8B977F7726234104799E636D39A39140");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A181501C3107EE43A8699F97DDE59A0");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\577918E2C49ECC24C9D5BA2BDABA7C2C");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90DD0CCA02E72974785DDBEB04025648");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FA8968701BB81364680D9DF1EE412765");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B977F7726234104799E636D39A39140");

                        // Delete registry keys for material libraries
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{078698AF-8BB1-4631-86D0-D91FEE147256}");
                        // WOW6432Node is the 32-bit registry view on 64-bit Windows, where 32-bit
                        // installers write their uninstall entries. This group mixes GUID-named
                        // entries with entries named by their display text.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{105181A1-013C-4EE7-A368-999FD7ED950A}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ACC0DD09-7E20-4792-87D5-BDBE40206584}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{77F779B8-3262-4014-97E9-36D6933A1904}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2015");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2015");

                        // Delete shared directories
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        // The material folders are removed one by one, the versioned library and
                        // each texture set, and not their common parent. Other folders under that
                        // parent stay in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Low");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015PrismBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015PrismLow");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015PrismMedium");

                        // This is reached only if no call above threw; otherwise the catch below
                        // writes the message instead.
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2015版本共享组件", System.DateTime.Now));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (logMessage != null)
                        {
                            // Only the exception message is logged. The shared stage does not
                            // raise progress, so the bar stays at 10 until the next stage
                            // finishes.
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", System.DateTime.Now, ex.Message));
                        }
                    }
                }

                // 清理软件安装目录
                string installPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E017:804", "AcadLocation", logMessage);
                // A null or empty value skips the deletion. IsRootDirectory keeps a value such as
                // "C:\" from wiping a whole drive.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", System.DateTime.Now, installPath));
                    }
                }
                // The second install location comes from its own key. It is deleted under the same
                // guard, but no log line is written for it.
                string recapPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
                {
                    DeleteDirectory(recapPath);
                }
                if (updateProgress != null) updateProgress(20);

                // 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2015 - 简体中文 (Simplified Chinese)");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                // These two processes are ended just before their shared folder is removed, for
                // the same file-lock reason as in the shared stage.
                KillProcess("AdAppMgr.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(30);

                // 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant 3D Spec Editor 2015 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk AutoCAD Plant Report Creator 2015 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2015 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(40);
                // 清理文件打开方式关联残留

                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.E017.804");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件打开方式关联残留", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(50);

                // 清理主程序注册表关联信息

                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710E0000102000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710E4080112000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875710E4080122000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD");
                // A key under MyComputer\NameSpace adds an item to the Computer view in Explorer;
                // removing it takes that item away.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(60);

                // 清理软件安装位置注册表信息

                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2015 - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap");

                // CurrentUser is the hive of the account running the cleaner, so these keys are
                // cleared only for that one user.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");

                // These uninstall entries live in the 64-bit view and the next group in the 32-bit
                // view. An entry can exist in either view, and both are cleared.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E017-0000-0102-0060B0CE6BBA}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E017-0804-1102-0060B0CE6BBA}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E017-0804-2102-0060B0CE6BBA}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2015 - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");

                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");

                // These match the six names under Classes\Installer\Products above, finishing the
                // removal of those registrations.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710E0000102000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710E4080112000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875710E4080122000060BECB6AB");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD");
                // User can be null, and the ?. and ?? operators turn that into an empty string,
                // which skips the per-user block below instead of building paths with an empty
                // SID.
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // Each path has the SID inserted between UserData and Products. For a SID of
                    // S-1-5-21-1-2-3-1001 the first entry becomes
                    // UserData\S-1-5-21-1-2-3-1001\Products\180985D92CFA23940917CA85A51CAE38.
                    string[] userProductKeys = new string[] {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\180985D92CFA23940917CA85A51CAE38",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\8455218C5D2F950428F3F1C3B5DBF991",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\B49EEDDED41270B479723A4EF6E373A9"
                    };
                    foreach (var keyPath in userProductKeys)
                    {
                        // The UserData tree, with its per-SID subkeys, lives under LocalMachine
                        // even though each subkey belongs to one user, so this hive is used here.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, keyPath);
                    }
                }

                // These are the same four names as in the per-user list above, this time deleted
                // from the running user's own hive.
                string[] globalKeys = new string[] {
                    @"SOFTWARE\Microsoft\Installer\Products\180985D92CFA23940917CA85A51CAE38",
                    @"SOFTWARE\Microsoft\Installer\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Installer\Products\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Installer\Products\B49EEDDED41270B479723A4EF6E373A9"
                };
                foreach (var keyPath in globalKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, keyPath);
                }
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(70);

                // 清理软件用户配置信息文件
                string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // A null folder is replaced by an empty string first, because Path.Combine throws
                // ArgumentNullException on a null argument.
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2015"));
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Sync"));
                DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2015"));
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", System.DateTime.Now));
                }
                if (updateProgress != null) updateProgress(80);

                // 清理程序数据残留文件

                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Plant 3D 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Plant 3D 2015");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", System.DateTime.Now));
                }
                // 90 is followed at once by 100, with no work between, so a caller sees both
                // values in quick succession.
                if (updateProgress != null) updateProgress(90);

                if (updateProgress != null) updateProgress(100);
            }
            catch (System.Exception ex)
            {
                // Whichever stage threw, the stages after it are skipped, and only the exception
                // message is logged.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Plant3D 2015 异常：{1}", System.DateTime.Now, ex.Message));
                }
                // Progress is still set to 100, so a caller waiting for completion gets the same
                // final value after a failure as after success.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}

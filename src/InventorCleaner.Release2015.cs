/*
 * Removes what an Inventor 2015 installation leaves behind: installer and uninstall registry keys,
 * program and shared folders, Start menu and desktop shortcuts, and per-user settings folders. One
 * method works through these groups in a fixed order. It reports progress through the optional
 * updateProgress callback, from 10 up to 90, and timestamped text through the optional logMessage
 * callback. Install folders are read from registry values first, because the keys that hold those
 * values are deleted in later steps. All deleting, process ending and registry reading is done by
 * class helpers, which this method only calls with fixed paths.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {

        /// <summary>
        /// Both callbacks are optional: every call is guarded by a null check, so passing null just
        /// silences that channel. cleanSharedComponents decides only whether the first block runs;
        /// the rest runs either way. Nothing is returned and nothing is rethrown, so a caller
        /// learns of a failure only through logMessage.
        /// </summary>
        private void CleanInventor2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Outer guard: an exception that reaches it stops every later step, skips the
            // remaining progress updates and is reported once through its Message.
            try
            {
                // {0:HH:mm:ss} prints a 24-hour clock time, for example 14:05:09, and every
                // message in this method uses the same prefix.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2015", DateTime.Now));
                // Progress goes 10, 20, 30, 40, 60, 70, 90; this method never sends 50, 80 or 100.
                if (updateProgress != null) updateProgress(10);

                // When false, the Installer, Uninstall and UserData entries listed here and the
                // two 2015 Materials folders are left in place.
                if (cleanSharedComponents)
                {
                    // This block has its own try so that a failure among the shared components is
                    // logged and the main cleanup still goes on; a failure part-way leaves the
                    // later keys and folders of this block untouched.
                    try
                    {
                        // Each of these four hex names appears again under
                        // UserData\S-1-5-18\Products a few lines below, so add or remove both
                        // forms together.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5369CBF465CA8734F8ED4C3DDE706218");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6646F9CFE601A49B137CD2A1F37136");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12");
                        // Uninstall entries in this block go through DeleteRegistryKey32, while
                        // those in registryPaths3 use DeleteRegistryKey; keep each entry with the
                        // helper it uses now.
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4FBC9635-AC56-4378-8FDE-C4D3ED072681}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9F6466D9-6EFC-4A10-B931-C72D1A3F1763}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2015");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2015");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5369CBF465CA8734F8ED4C3DDE706218");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6646F9CFE601A49B137CD2A1F37136");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12");
                        // These folders are fixed to drive C and the default Program Files (x86)
                        // layout, not derived from any registry value.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                        // Logged only when every call above returned without throwing.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2015 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only the exception's Message is logged; the stack trace and any inner
                        // exception are dropped.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // Must run before registryPaths2 is processed, because RegistryVersion19.0 is one
                // of the keys deleted there and the value would be gone afterwards.
                string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion19.0", "InstallLocation", logMessage);
                KillProcess("mitsijm.exe"); // 关闭模流插件进程，保证安装目录完全删除
                // The path is used exactly as GetRegistryValue returned it, with no check for null
                // or empty before DeleteDirectory.
                DeleteDirectory(installLocation);
                // These three locations are read now for the same reason: DWG TrueView\R13,
                // Autodesk ReCap\R1.0 and Vault Basic\19.0 are all deleted in registryPaths2.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R13\dwgviewr-E001:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vault Basic\19.0\VEXP-1910:804", "InstallLocation", logMessage));
                // Only the Inventor folder is reported, and only when its value was non-empty; the
                // three companion folders are deleted without a log line.
                if (!string.IsNullOrEmpty(installLocation) && logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installLocation));
                if (updateProgress != null) updateProgress(20);

                // Shortcuts for all users, in the ProgramData Start Menu and on the Public
                // desktop; per-user Start Menu entries are not handled in this method.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Design Review 2013.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Data Management");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2015");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2015 - English");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2015.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Vault Basic 2015.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2015 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Design Review 2013.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));
                if (updateProgress != null) updateProgress(30);

                // AdAppMgr.exe is ended before the Application Manager uninstall entry in
                // registryPaths3 and the AppManager folder under Common Files are removed further
                // down.
                KillProcess("AdAppMgr.exe");
                // Thirteen hex-named product keys under Classes\Installer\Products; registryPaths4
                // repeats the same thirteen names under UserData\S-1-5-18\Products, so the two
                // arrays must stay in step.
                string[] registryPaths1 = new string[]
                {
            @"SOFTWARE\Classes\Installer\Products\0B423EF8439B86D4AB5BED1263302673",
            @"SOFTWARE\Classes\Installer\Products\0E617BB000510120000090D72C3F45FD",
            @"SOFTWARE\Classes\Installer\Products\195DD4F746911000000017707DF0D34B",
            @"SOFTWARE\Classes\Installer\Products\195DD4F746911000022517707DF0D34B",
            @"SOFTWARE\Classes\Installer\Products\1DCED64B46911FE40000227DE11878C7",
            @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577",
            @"SOFTWARE\Classes\Installer\Products\62A625FC469100000000209E05916B82",
            @"SOFTWARE\Classes\Installer\Products\765BD3513FF6DA94CAF4688F3ACCDFBF",
            @"SOFTWARE\Classes\Installer\Products\7D2F3875820E9040100000060BECB6AB",
            @"SOFTWARE\Classes\Installer\Products\9A795662469100000225CDFBB29661B6",
            @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD",
            @"SOFTWARE\Classes\Installer\Products\BC1447F2646A1F141BBC15A83B1131B8",
            @"SOFTWARE\Classes\Installer\Products\C2424D4E41CFF4B41B9D76068D2C145D"
                };
                // Keys are deleted one at a time in array order; a failure that DeleteRegistryKey
                // lets through ends the whole method through the outer catch.
                foreach (var path in registryPaths1)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(40);

                // Product settings keys under SOFTWARE\Autodesk in the LocalMachine hive,
                // including the four keys the install locations were read from at the top.
                string[] registryPaths2 = new string[]
                {
            @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0",
            @"SOFTWARE\Autodesk\Autodesk Sync",
            @"SOFTWARE\Autodesk\DesktopContent2015",
            @"SOFTWARE\Autodesk\DWG TrueView\R13",
            @"SOFTWARE\Autodesk\Extensions\2014",
            @"SOFTWARE\Autodesk\Inventor\RegistryVersion19.0",
            @"SOFTWARE\Autodesk\Moldflow MITSI\2015",
            @"SOFTWARE\Autodesk\ObjectDBX\R20.0",
            @"SOFTWARE\Autodesk\PLM\Autodesk Vault Basic 19.0",
            @"SOFTWARE\Autodesk\RevitEngine\2015",
            @"SOFTWARE\Autodesk\Rx_Inventor\2015",
            @"SOFTWARE\Autodesk\Structural\RSA Engine\27.5",
            @"SOFTWARE\Autodesk\Vault Basic\19.0"
                };
                foreach (var path in registryPaths2)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // CurrentUser mirrors five of the thirteen LocalMachine keys above and reaches
                // only the hive of the account running the process.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R13");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion19.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_Inventor\2015");

                // Twenty-three Uninstall entries, named either by GUID or by product name, all
                // deleted from LocalMachine with DeleteRegistryKey.
                string[] registryPaths3 = new string[]
                {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1500-0210-0000-097DC2F354DF}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{266597A9-1964-0000-2052-DCBF2B69166B}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2F7441CB-A646-41F1-B1CB-518AB311138B}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{37B8F9C7-03FB-3253-8781-2517C99D7C00}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E028-0409-0100-0060B0CE6BBA}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-1964-0001-0000-7107D70F3DB4}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-1964-0001-2052-7107D70F3DB4}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-1964-4EF1-0000-22D71E81877C}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CF526A26-1964-0000-0000-02E95019B628}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Content Center Libraries 2015 (Desktop Content)",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2015",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Inventor 2015",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Vault Basic 2015 (Client)",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DWG TrueView 2015 - English",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{153DB567-6FF3-49AD-AC4F-86F8A3CCFDFB}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FE324B0-B934-4D68-BAB5-DE2136036237}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E4D4242C-FC14-4B4F-B1D9-6760D8C241D5}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Design Review 2013"
                };
                // Same pattern as the loop over registryPaths1: array order, one call per key, no
                // per-key error handling here.
                foreach (var path in registryPaths3)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // UserData copies of the registryPaths1 keys; S-1-5-18 is the SID of the
                // LocalSystem account.
                string[] registryPaths4 = new string[]
                {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0B423EF8439B86D4AB5BED1263302673",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000510120000090D72C3F45FD",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746911000000017707DF0D34B",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746911000022517707DF0D34B",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46911FE40000227DE11878C7",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\62A625FC469100000000209E05916B82",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\765BD3513FF6DA94CAF4688F3ACCDFBF",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875820E9040100000060BECB6AB",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9A795662469100000225CDFBB29661B6",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BC1447F2646A1F141BBC15A83B1131B8",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2424D4E41CFF4B41B9D76068D2C145D"
                };
                foreach (var path in registryPaths4)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                // Progress jumps from 40 straight to 60 here.
                if (updateProgress != null) updateProgress(60);

                // Both values come from the current user's Shell Folders key: Local AppData and
                // roaming AppData.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // If GetRegistryValue returned null, ?? "" keeps Path.Combine from throwing
                // ArgumentNullException. The DefaultDomain_Path folder name is matched literally,
                // so a folder with any other suffix is left alone.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk,_Inc\DefaultDomain_Path_5x153fohng1k50mdljwfjyfs5bzjupg4"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2015 - English"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Inventor 2015"));
                // Roaming AppData counterparts of the Local AppData folders above, plus the
                // Inventor 2015 Vault Addin folder.
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\DWG TrueView 2015 - English"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor 2015"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor 2015 Vault Addin"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(70);

                KillProcess("AdSync.exe"); // 关闭同步客户端进程，释放文件占用
                // Fixed machine-wide data folders on drive C, removed only after AdSync.exe has
                // been ended.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vault 2015");
                // Folders under Program Files and Common Files use fixed default paths,
                // independent of the installLocation read earlier.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files\Autodesk\DWG TrueView 2015 - English");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2014Q4");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2014");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Design Review 2013");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                // Public Documents folders for Inventor 2015, its electrical library, DWG TrueView
                // and Vault Basic.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2015");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2015");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2015 - English");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Vault Basic 2015");
                // Reached only if every deletion since the last progress update returned without
                // throwing.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                // This is the last progress value the method sends; it is never sent if an
                // exception ends the method earlier.
                if (updateProgress != null) updateProgress(90);
            }
            catch (Exception ex)
            {
                // Catches failures from any step outside the shared-component block. Every call
                // after the failing one is skipped, so the machine can be left partly cleaned, and
                // only the Message text is logged.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2015 异常：{1}", DateTime.Now, ex.Message));
            }
        }
    }
}

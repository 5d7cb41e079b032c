/*
 * Removes what an Inventor 2025 install leaves behind on a machine, by stopping services, ending
 * processes, and deleting fixed folders, shortcuts and registry keys. When cleanSharedComponents
 * is true, it first clears components shared with other Autodesk products; after that it always
 * does the 2025-specific work. Install folders are found by reading locations from the registry
 * before those registry keys are deleted, so that order must be kept. The two delegates are
 * optional and report progress as 10, 20, 30, 40, 60, 70, 80, 100. Each step uses the instance
 * helpers StopService, KillProcess, DeleteDirectory, DeleteRegistryKey and GetRegistryValue.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        // 2025专用清理方法
        private void CleanInventor2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try means that any exception escaping a helper ends the remaining steps.
            // The method then logs the message and returns normally, without throwing to the
            // caller, and the progress value stays at the last one reported.
            try
            {
                // Every log line starts with the current local time in 24-hour form, so a call at
                // 2:05:09 PM produces "[14:05:09] " followed by the text; both delegates are
                // null-checked before each call so either can be omitted.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2025", DateTime.Now));
                if (updateProgress != null) updateProgress(10);

                // The shared branch reports no progress of its own, so the bar stays at 10 until
                // the version-specific deletion at the end of this step reports 20.
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2025版本共享组件", DateTime.Now));
                    // This inner try keeps a failure while clearing shared components from
                    // stopping the 2025-specific cleanup below; the error is logged and execution
                    // continues at the install-folder step.
                    try
                    {
                        // The services are stopped and the processes ended before any directory is
                        // deleted, because Windows refuses to delete files that a running process
                        // holds open.
                        StopService("Autodesk CER Service");
                        StopService("Autodesk Access Service Host");

                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        KillProcess("cer_service.exe");

                        // This folder path is fixed and does not depend on the install drive; it
                        // is removed here as part of the shared set.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Personal Accelerator for Revit");
                        // These entries are full subkey paths under HKLM, unlike upiKeys2025
                        // further down, which holds bare identifiers that get the UPI2 prefix
                        // added in its loop.
                        string[] upiKeys = new string[] {
                            @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                            @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                            @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                            @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                            @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                            @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}",
                            @"SOFTWARE\Autodesk\UPI2\{07262C1D-7AB9-3A92-BE75-F3AA6E2F72E1}",
                            @"SOFTWARE\Autodesk\UPI2\{2330C7BC-38D8-3413-ACAE-A47F1E6D49CD}",
                            @"SOFTWARE\Autodesk\UPI2\{B925F0F4-56D9-3470-993C-368BBD304479}",
                            @"SOFTWARE\Autodesk\UPI2\{BAADF96F-550A-38ED-B3DD-2DC0464DC93C}",
                            @"SOFTWARE\Autodesk\UPI2\{C563CBF8-3C09-38DB-8839-991E9FCC8DCE}",
                            @"SOFTWARE\Autodesk\UPI2\{F818FAE8-94D3-39B8-A569-7E0866670723}",
                            @"SOFTWARE\Autodesk\UPI2\{F8AF3F77-2F7C-3C14-9261-0E21D0ACF587}"
                        };
                        foreach (string key in upiKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        string[] uninstKeys = new string[] {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-0809-4AEE-ADE8-FED703882418}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}"
                        };
                        // These are the Programs and Features entries for the shared components;
                        // deleting them removes the items from the installed-programs list without
                        // running any uninstaller.
                        foreach (string key in uninstKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // S-1-5-18 is the LocalSystem account SID, so these are the Windows
                        // Installer records kept under the machine account for the shared
                        // products.
                        string[] instKeys = new string[] {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D87D38F5465070E3FA3DDD9005693B0C"
                        };
                        foreach (string key in instKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // Only version folder 4 under Materials is deleted; any other numbered
                        // material folders beside it are left in place.
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS"); // 共享ODIS根注册表
                        // The ?? string.Empty keeps a null registry value from reaching
                        // Path.Combine, which throws ArgumentNullException on a null argument.
                        DeleteDirectory(Path.Combine(GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage) ?? string.Empty, @"Autodesk\ODIS"));

                        // --- 共享许可服务 ---
                        StopService("AdskLicensingService");
                        // The licensing pieces follow the same order as above: first stop the
                        // service, then end the agent process, then delete its program and data
                        // folders.
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This message is only reached when every call in the shared block
                        // returned without throwing.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2025 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // The three install locations are read here, while their keys still exist;
                // componentKeys2025 deletes the RegistryVersion29.0, R23 and DesktopContent2025
                // keys later, after which these values could no longer be read.
                string installDir2025 = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion29.0", "InstallLocation", logMessage);
                DeleteDirectory(installDir2025);
                // The DWG TrueView and content-library folders are located through their own
                // registry values instead of fixed paths, so a custom install drive is still
                // found.
                DeleteDirectory(GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\DWG TrueView\R23\dwgviewr-8128:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\DesktopContent2025", "InstallLocation", logMessage));
                // Only the Inventor folder is named in the log; if GetRegistryValue gave null,
                // string.Format writes an empty string, so the line ends right after the colon.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installDir2025));
                if (updateProgress != null) updateProgress(20);

                // Shortcuts are cleared from the all-users Start Menu and Public Desktop only;
                // shortcuts in a single user's profile are not touched here.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2025");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2025 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2025.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));
                if (updateProgress != null) updateProgress(30);

                // --- 清 Installer Products ---
                string[] productsKeys2025 = new string[] {
            @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
            @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
            @"SOFTWARE\Classes\Installer\Products\195DD4F746921000000017707DF0D34B",
            @"SOFTWARE\Classes\Installer\Products\195DD4F746921000022517707DF0D34B",
            @"SOFTWARE\Classes\Installer\Products\1A23FDA9108BFA142AD954102AB0384D",
            @"SOFTWARE\Classes\Installer\Products\1DCED64B46921FE40000227DE11878C7",
            @"SOFTWARE\Classes\Installer\Products\48240AD9AC9BE443D8E958AD4176FC9D",
            @"SOFTWARE\Classes\Installer\Products\72406BC6A7932B546AE2EA159FE3E847",
            @"SOFTWARE\Classes\Installer\Products\CF6B86D7FAFF1C1478022574C92CAFD6",
            @"SOFTWARE\Classes\Installer\Products\F29F3CF0EABA0E643805B59035F79874",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82701800001830FCF3A3907BD7"
                };
                // The eleven identifiers here appear again in userDataKeys2025 under the Installer
                // UserData path; both copies are deleted, and the two lists must be edited
                // together.
                foreach (string product2025 in productsKeys2025)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, product2025);
                }
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                // Progress jumps from 40 to 60; no step between them reports 50.
                if (updateProgress != null) updateProgress(40);

                // --- 清 REGISTRYVERSION & UPI2 & VERSION注册表大树 ---
                string[] componentKeys2025 = new string[] {
            @"SOFTWARE\Autodesk\CatalogBrowserAddin2025",
            @"SOFTWARE\Autodesk\DesktopContent2025",
            @"SOFTWARE\Autodesk\DWG TrueView\R23",
            @"SOFTWARE\Autodesk\Extensions\2025",
            @"SOFTWARE\Autodesk\Inventor\RegistryVersion29.0",
            @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion29.0",
            @"SOFTWARE\Autodesk\ObjectDBX\R25.0",
            @"SOFTWARE\Autodesk\Structural\RSA Engine\38.0"
                };
                // This loop removes the product and component trees, including the
                // RegistryVersion29.0 key that gave installDir2025 above.
                foreach (string comp in componentKeys2025)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, comp);

                // These are bare key names; the loop below adds the SOFTWARE\Autodesk\UPI2\ prefix
                // to each one.
                string[] upiKeys2025 = new string[] {
            "{05EDF849-9F05-4B70-A704-29ADAA8DE1EA}",
            "{0F01DF8D-16A4-437F-BE61-184CF06702A2}",
            "{3067B551-1149-4B9A-8531-C034F24285FE}",
            "{3F21855B-96E1-44D9-B3D3-ACD3806BA671}",
            "{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
            "{5D3CA56C-C9FE-4AAF-A77E-33343B0C0B3D}",
            "{8C244180-6359-3CF6-953B-0B13144C4FE7}",
            "{97CE0F1B-9939-3D05-B942-C2213C8B8BAD}",
            "{A07C15B4-551D-4047-BA84-7CB29C29C642}",
            "{AB188684-AB71-48DF-BC46-FEAAD1F230F2}",
            "{C8988836-0C04-48D2-A312-5782C31A70A2}",
            "{D249B769-B63A-48F8-9C2E-26CF6C07DCAA}",
            "{D7F58F02-56C4-3803-946E-6EDDC019CAC9}",
            "{F0F83866-7B29-3845-B384-BC107B3A951B}",
            "{5752D348-EB45-4BF3-9682-1D13270DB864}",
            "{93BB647F-D9EB-3576-B509-5851AAC98A9E}",
            "{2C8B1F02-E5F8-3660-B3AE-0D3B4DC70F5B}"
                };
                foreach (string upi in upiKeys2025)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upi);

                // 特色：HKCU分支
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion29.0");
                // CurrentUser means the hive of the account that runs this process, so only that
                // account's Inventor settings are removed; other user profiles keep theirs.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2025");

                // --- 清 Uninstall 卸载注册表信息 ---
                string[] uninstallKeys2025 = new string[] {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A71C2AC4-FD5D-34AF-886E-926B3BEB55D1}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{97C1163E-F062-3A99-8315-A3AC089A2239}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0FC3F92F-ABAE-46E0-8350-5B09537F8947}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0000-8103-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6CB60427-397A-45B2-A62E-AE51F93E8E74}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7D68B6FC-FFAF-41C1-8720-52479CC2FA6D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2964-0001-0000-7107D70F3DB4}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2964-0001-2052-7107D70F3DB4}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8F302D2A-FEB3-373B-99A8-D0592508FD09}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9ADF32A1-B801-41AF-A29D-4501A20B83D4}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2964-4EF1-0000-22D71E81877C}"
                };
                // These fourteen Uninstall entries are deleted directly, so the products disappear
                // from the installed-programs list without any uninstaller being run.
                foreach (string uninstKey in uninstallKeys2025)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, uninstKey);

                // --- 清 Installer UserData 注册表残留 ---
                string[] userDataKeys2025 = new string[] {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746921000000017707DF0D34B",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746921000022517707DF0D34B",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1A23FDA9108BFA142AD954102AB0384D",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46921FE40000227DE11878C7",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48240AD9AC9BE443D8E958AD4176FC9D",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\72406BC6A7932B546AE2EA159FE3E847",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CF6B86D7FAFF1C1478022574C92CAFD6",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F29F3CF0EABA0E643805B59035F79874",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701800001830FCF3A3907BD7"
                };
                // These are the same eleven identifiers as productsKeys2025, here under the
                // LocalSystem UserData path; both locations are cleared so no Installer record for
                // them is left.
                foreach (string udKey in userDataKeys2025)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, udKey);

                // The registry steps from the shortcuts onward all report together, and progress
                // moves to 60 only after every registry deletion has been attempted.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress(60);

                // Both profile folders are read from the current user's Shell Folders values
                // instead of environment variables; either one may be null, which the ?? "" calls
                // below handle.
                string localAppData2025 = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData2025 = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // cer_service.exe is ended here even when the shared branch did not run, so it
                // does not hold files open in the profile folders or in the Autodesk CER folder
                // deleted further down.
                KillProcess("cer_service.exe");

                // Each ?? "" keeps a null folder value from reaching Path.Combine, which would
                // otherwise throw and send control to the outer catch.
                DeleteDirectory(Path.Combine(localAppData2025 ?? "", @"Autodesk\DWG TrueView 2025 - English"));
                DeleteDirectory(Path.Combine(localAppData2025 ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData2025 ?? "", @"Autodesk\Inventor 2025"));
                DeleteDirectory(Path.Combine(appData2025 ?? "", @"Autodesk\DWG TrueView 2025 - English"));
                DeleteDirectory(Path.Combine(appData2025 ?? "", @"Autodesk\Inventor 2025"));

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(70);

                // These machine-wide data and shared-program folders are fixed paths on drive C
                // and are deleted whether or not the shared branch ran.
                DeleteDirectory(@"C:\ProgramData\Autodesk\DWG TrueView 2025 - English");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2025");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Inventor Professional 2025 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2025");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2025");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.2.0.30");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2025");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress(80);

                // Public Documents holds the 2025 sample and library content; clearing it is the
                // last deletion before progress reaches 100.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2025");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2025");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理公共文档残留", DateTime.Now));
                // Reporting 100 here marks the only path that finishes every step; when the outer
                // catch is hit, the progress callback is never given 100.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, not the stack trace, so the log shows what failed but
                // not which helper call threw.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2025 异常：{1}", DateTime.Now, ex.Message));
            }
        }

    }
}

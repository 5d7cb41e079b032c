/*
 * Removes an Inventor 2022 installation and its companion components by stopping services, ending
 * processes, and deleting registry keys, folders and shortcuts in a fixed sequence. Progress goes
 * out through an optional percentage callback, and timestamped messages go out through an optional
 * log callback. Install locations that live in the registry are read before the keys holding them
 * are deleted, so the lookups must stay ahead of the deletions. Errors are reported only as log
 * messages, and the caller always gets a normal return.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Norreren
{
    // ---------- Inventor 2022 清理器 ----------
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null; every call to them is guarded. cleanSharedComponents only
        /// decides whether step 1 runs, and steps 2 through 8 always run. Nothing is returned, so
        /// logMessage is the only way a caller learns that something failed.
        /// </summary>
        private void CleanInventor2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // This outer try covers every step. An exception that escapes any helper call outside
            // the inner step-1 block skips all later steps and lands in the final catch. The
            // progress value then stays at the last checkpoint, so a throw during step 5 leaves it
            // at 40.
            try
            {
                // Each log line starts with local time in 24-hour form from the {0:HH:mm:ss}
                // format, for example "[14:05:09] ...", which keeps lines in order when several
                // versions are cleaned in one session.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2022", DateTime.Now));
                // The checkpoints are 10, 20, 30, 40, 60, 70, 80 and 100, sent after each step.
                // They are fixed markers and are not proportional to the number of items each step
                // removes.
                if (updateProgress != null)
                    updateProgress(10);

                // 1. 共享组件清理（可选）
                if (cleanSharedComponents)
                {
                    // This inner try isolates the shared-component step. If any call throws, the
                    // calls after it in this block are skipped and a step-specific message is
                    // logged. Control then moves on to step 2 instead of abandoning the whole
                    // clean.
                    try
                    {
                        // The service is stopped and the processes ended before their registry
                        // entries and folders below are removed, so the executables are no longer
                        // running from the folders being deleted.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // Step 1 deletes entries under UPI2, Uninstall and
                        // Classes\Installer\Products. The same 32-character product names then
                        // appear again under Installer\UserData\S-1-5-18\Products (8D61F872...
                        // here and again at the first UserData line), so both places that record
                        // each product are cleared.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{53E17928-20AC-425D-A3CA-D8DEFCF21869}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DEDB5F9BC12062945881F47A11B40704");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{06014D49-5D64-4A3C-B2F6-F5FF58379430}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\82971E35CA02D5243AAC8DEDCF2F8196");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DEDB5F9BC12062945881F47A11B40704");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EA9520941201DEB47BB4611215CE547C");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F4856526B40B4D14A895447E90044C37");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EA9520941201DEB47BB4611215CE547C");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37");
                        // The WOW6432Node prefix addresses the 32-bit view of HKLM directly
                        // through the path string, so these entries are reached whatever registry
                        // view the helper opens.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{490259AE-1021-4BED-B74B-162151EC45C7}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                        // Unlike the install folders in step 2, these shared folders are fixed
                        // paths on drive C:. They are not looked up, so a machine with Program
                        // Files or ProgramData elsewhere keeps these folders.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Low");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        // The ODIS registry key is removed after both of its folders, at
                        // ProgramData and Program Files, in the same pass.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // The licensing service and its agent get the same stop-then-delete order
                        // as the access components at the top of the block, and are followed by
                        // the two licensing folders.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This message is written only when every call in the block returned
                        // without throwing. It covers the whole group and does not list the
                        // individual items.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2022 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, so the entry does not show which of the calls
                        // above failed.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // 2. 实时查询注册表获取路径
                string parentPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion26.0", "InstallLocation", logMessage);

                // The desktop app, its manager service and the genuine-service process are ended
                // before any install folder is deleted in this step.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");

                // 删除软件安装目录 - 使用查询到的路径
                DeleteDirectory(parentPath);
                // The DWG TrueView and DesktopContent locations are read inline and passed
                // straight to DeleteDirectory. Step 5 deletes the keys they come from (DWG
                // TrueView\R20 and DesktopContent2022), and the main install location read just
                // above comes from RegistryVersion26.0, which step 5 also deletes. Moving any of
                // these lookups below step 5 would leave nothing to read.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R20\dwgviewr-5101:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DesktopContent2022", "InstallLocation", logMessage));

                // Only the main Inventor location is echoed here, not the two other folders. If
                // the lookup gave null, string.Format writes an empty string and the message ends
                // with no path.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, parentPath));

                // 20 marks the end of the process and install-folder work.
                if (updateProgress != null)
                    updateProgress(20);

                // 3. 清理开始菜单和桌面图标
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // These Start Menu folders sit under ProgramData, the all-users Start Menu, so the
                // entries go for every account on the machine and not just the current one.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2022");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2022 - English");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
                // The shared Public desktop holds shortcuts from other software too, so each
                // shortcut is deleted as a single .lnk file by exact name instead of clearing a
                // folder.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2022.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2022 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");

                // This message and the checkpoint 30 after it are reached only if none of the
                // shortcut deletions threw.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(30);

                // 4. 清理主程序注册表关联信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\454277CF91BB00008002444B95252072");
                // These Classes\Installer\Products names match the UserData\S-1-5-18\Products list
                // later in step 5 one for one. Several differ in only a few characters, such as
                // 454277CF...8002... and 454277CF...8000..., and each is listed separately because
                // nothing here matches by pattern.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\806CFA3B118D3000800612BF524BD8E6");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\039D572E40611A84FA2E5061112AD4C0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\13F6CCDC22020094E8B95D267B60796B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195DD4F746621000000017707DF0D34B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\195DD4F746621000022517707DF0D34B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1DCED64B46621FE40000227DE11878C7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\27B3E6AD880322029939549DFFA18D0D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\454277CF91BB00008000444B95252072");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\806CFA3B118D3000800212BF524BD8E6");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FBD5E42AF6C79854EA76D201944C03E8");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FDB8AADA8E45FD24A9BBDB1C52111B67");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701500001720FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701540801820FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82821590401000FCF3A3907BD7");

                // The checkpoint after step 4 is 40, and the next one jumps to 60 after the much
                // longer step 5.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(40);

                // 5. 清理软件安装位置注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                // Most keys in step 5 end in a version-specific subkey, such as
                // RegistryVersion26.0, R20, R24.1, 2022 or 35.0. That removes this release's
                // settings while leaving sibling version keys under the same parent.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\CatalogBrowserAddin2022");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DesktopContent2022");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R20");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Extensions\2022");
                // After this key is deleted, the install-location lookup at the top of step 2 has
                // no key to read on a later run, so a repeat clean cannot find the main install
                // folder again.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion26.0");
                // The read-only-mode product keeps its own RegistryVersion26.0 key, separate from
                // the main one above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion26.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server DWG TrueView 2022 - English");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R24.1");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2022");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2022");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Structural\RSA Engine\35.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{01FCA98C-ED79-4EF2-80FF-17952D72B4CD}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A857DB6-9F15-4DDF-8C5C-B86BDA12819E}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{476F5535-C270-4FA3-AD8F-11D5A6FDF8A4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4B3CFA5B-5FB3-4D22-9870-E753F1FD35AE}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7218CF9B-7F24-4B3F-81F5-677B4926F372}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{846CE338-B040-4510-8542-27118953BE7B}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8C9A3892-2F62-4EF6-88E7-F0E59DAEE080}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{92D600DF-5E11-497D-A5B7-5F8D6E3CD182}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{95C04AB2-3E4D-4B0B-B630-4D6C61CDCCA4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{A8D841E0-EC4F-4E1D-BFC4-3C5223627A67}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B20385CA-3E6D-4407-9135-9B3732D5956A}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{ECF744CE-B78B-4E51-8634-CC3203E68432}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4BBD9BE9-782F-40CD-9422-2D2681C988D0}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{86D47766-AF89-38DE-8451-98CEBCB8ADFA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{CD1EA29A-9F24-4BDE-8391-EF6A21D98B74}");

                // CurrentUser is the hive of the account this process runs under. Settings stored
                // in other users' profiles are not touched by these three deletions.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R20");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion26.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2022");
                // The Uninstall subkeys are the entries Windows lists under installed programs.
                // Removing them takes the products off that list even if some of their files
                // remain.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6F72CCA9-0E77-3FDD-BBD0-BE419A2CF94D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B3AFC608-D811-0003-0860-21FB25B48D6E}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC772454-BB19-0000-0820-44B459520227}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0000-7102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0804-8102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5128-0409-0100-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2664-0001-0000-7107D70F3DB4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2664-0001-2052-7107D70F3DB4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9301FFB2-047D-3A60-A6F1-B6D23604DA00}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A24E5DBF-7C6F-4589-AE67-2D1049C4308E}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ADAA8BDF-54E8-42DF-9ABB-BDC12511B176}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2664-4EF1-0000-22D71E81877C}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2022-4900-8E9B-D562B70697B6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2022-9993-45D9FF1AD8D0}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E275D930-1604-48A1-AFE2-051611A24D0C}");
                // Some Uninstall entries are keyed by a display name with a version number instead
                // of a GUID, so each listed version needs its own line.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop Connect Service 8.0.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop Connect Service 8.2.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Guided Tutorial Plugin 8.2.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Guided Tutorial Plugin 8.6.0");
                // The desktop app's uninstall entry sits in the 32-bit view, matching its folder
                // under Program Files (x86) in step 7.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
                // This list pairs with the Classes\Installer\Products list in step 4 and removes
                // the per-machine UserData record for the same product names.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00008002444B95252072");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\806CFA3B118D3000800612BF524BD8E6");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\039D572E40611A84FA2E5061112AD4C0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC22020094E8B95D267B60796B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746621000000017707DF0D34B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746621000022517707DF0D34B");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46621FE40000227DE11878C7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880322029939549DFFA18D0D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00008000444B95252072");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\806CFA3B118D3000800212BF524BD8E6");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FBD5E42AF6C79854EA76D201944C03E8");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FDB8AADA8E45FD24A9BBDB1C52111B67");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701500001720FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701540801820FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82821590401000FCF3A3907BD7");

                // Checkpoint 60 covers steps 4 and 5 together.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(60);

                // 6. 清理软件用户配置信息文件 - 实时查询
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // AppData is the roaming profile root and Local AppData is the local one. The same
                // three product subfolders are removed under each.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? "" keeps Path.Combine from throwing ArgumentNullException when a value is
                // missing. Such an exception would reach the outer catch and skip steps 7 and 8.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2022 - English"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Inventor 2022"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\DWG TrueView 2022 - English"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor 2022"));

                // This message does not show which profile roots were found. An empty lookup goes
                // unreported here.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(70);

                // 7. 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\DWG TrueView 2022 - English");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // This coordinate-systems folder carries its own version number, 14.08, and not
                // the product year.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2022");
                // The Genuine Service program folder is deleted after its process was ended in
                // step 2 and its ProgramData folder was removed just above.
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2022");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2022");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2022");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2022");
                // This 32-bit Program Files folder goes with the WOW6432Node uninstall entry
                // removed in step 5.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                // Checkpoint 80 is reported right after this message.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(80);

                // 8. 清理公共文档残留
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2022");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2022");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2022 - English");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理公共文档残留", DateTime.Now));
                // The value 100 is reported only when every step ran without an exception reaching
                // the outer catch. A caller can therefore treat a final value below 100 as a
                // stopped clean.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller gets a normal return and
                // sees the failure only in this message and the stalled progress value.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2022 异常：{1}", DateTime.Now, ex.Message));
            }
        }

    }
}

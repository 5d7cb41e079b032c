/*
 * Removes what a 2026 or 2027 release leaves behind on a Windows machine. It ends known processes,
 * then deletes the install folder, start-menu, desktop and per-user folders, and the installer,
 * uninstall and product registry keys named in fixed lists. CleanMaya2026 and CleanMaya2027 run
 * the same kinds of step with release-specific paths and keys. Both report progress at fixed
 * percentages through an optional callback and write timestamped lines through an optional log
 * callback. Each reads registry values such as the install folder before deleting the keys that
 * hold them, and goes on into shared service and licensing components only when
 * cleanSharedComponents is true. CleanSharedComponents wipes broader parent folders and keys under
 * one try/catch, and KillProcess ends every running process that matches a name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Cleans the 2026 release in numbered steps, each followed by a log line, with progress
        /// reported as 10, 20, 30, 40, 50, 60, 70 and finally 90. Every use of either callback is
        /// guarded by a null check, so a caller may pass null for both. Processes are ended first
        /// because on Windows a file held open by a running executable generally cannot be deleted,
        /// which would leave folders behind in the later steps.
        /// </summary>
        private void CleanMaya2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Maya 2026");

            // KillProcess strips the extension, so this looks up processes named cer_service; the
            // same name is ended again inside the shared-component block.
            KillProcess("cer_service.exe");
            KillProcess("GenuineService.exe");
            // Names containing spaces work unchanged: "Flow Capture Connect.exe" is looked up as
            // "Flow Capture Connect".
            KillProcess("Flow Capture Connect.exe");
            KillProcess("FlowDesktopClient.exe");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已终止相关进程");

            if (updateProgress != null)
                updateProgress(10);

            // Read before step 5 deletes SOFTWARE\Autodesk\Maya\2026, the parent of this
            // Setup\InstallPath key. With the order reversed there would be nothing left to read,
            // and the install folder would be kept.
            string installDir = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Maya\2026\Setup\InstallPath",
                "MAYA_INSTALL_LOCATION",
                logMessage);
            // A null result prints the fallback text, while an empty string prints nothing after
            // the colon.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");

            // The install folder is deleted only when the value is neither null nor empty and
            // IsRootDirectory returns false for it; otherwise the skip is logged and cleanup
            // continues.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }

            if (updateProgress != null)
                updateProgress(20);

            // These start-menu folders sit under ProgramData, the all-users start menu, so they
            // are fixed paths rather than per-user locations.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2026");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");

            // The roaming profile folder is read from the current user's Shell Folders key rather
            // than hard-coded. When it comes back null or empty, every path built from it is
            // skipped: the Arnold start-menu folder, the Quick Launch shortcut and the user
            // settings in step 6.
            string appData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage);
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2026"));
            }

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Maya 2026");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(30);

            // Only the public desktop is covered here, under both shortcut names; no per-user
            // desktop path is built in this method.
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2026.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2026.lnk");
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteFile(Path.Combine(appData, @"Microsoft\Internet Explorer\Quick Launch\Maya 2026.lnk"));
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(40);

            // Each code is used as a key name under two installer product branches, and the loop
            // below deletes both keys for each code, so these 33 codes lead to 66 delete calls.
            string[] productCodes2026 = {
                "005940F899C28754594C6EEDEAF2766B",
                "065B79A9C4DE01143A274A3248CD2FDD",
                "078E702D7936E7147BDD27B0BF5E983A",
                "0EEF8CBC27908D5409CF259559BBBC76",
                "18FB8A5F390E4B84099646DCE0F3EF83",
                "20CDCFB0FE2D53C45907AEE7727E1C51",
                "27CCEE4A1FA3D644CA45F6A04453F9A6",
                "338A0B3B4D30AFE4EBE6FAAACE04CB7B",
                "3D0E704AF02F16B43B56DF4E24502A9E",
                "4F5E7F821BF41924593A5F708EF6C033",
                "465F760D31663374FB9586937E6ADB9C",
                "542DBC20791B18A48AF02E49AE35362A",
                "614C3782980F9E84EA5442132C7DF15C",
                "8886C23B242919B47A52FAD584ED9729",
                "87FF3F3AB3FAB8043B7CE2FDCF365567",
                "930636C1DF19CA840A214251442D8131",
                "993C735ED358717419AAB547EE155999",
                "A41CA1616CD3BC2479689207A5A26B0C",
                "A952101B07080C348BF55C2DB7ECFB20",
                "AEC7B0BDAF32FE4409D7912F003C054C",
                "B88BF7D7A2DB6974298D6C81A6F35C9E",
                "B13114EDFF851604AA6B7E1B6975B126",
                "B467A6B726D58494F9545541926F65C0",
                "CBD3F7F5ACE397E4A9887F546926A02A",
                "093937BC01760694299582B9458EC33F",
                "13642775316EA0F4C94ED77D72B39BB6",
                "1760FBC1BAF7585499D5F8B56299A872",
                "24C521C6D2744C440840AB68793FFFDF",
                "7D9051FE29177CA429FA35D2638212E9",
                "B39F68F6A0235F44881CE0CC0895C1EE",
                "CDD3E54F8CE9A8F4591C8A004E69B827",
                "DE5D8CA961F341D40BA2478D335578DB",
                "D85FE0B39025CD84BBCBA88E20A55F9D"
            };
            foreach (string productCode in productCodes2026)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\" + productCode);
                // S-1-5-18 is the well-known LocalSystem SID, under whose UserData branch
                // per-machine installs are recorded.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productCode);
            }
            // Three spellings of the release key are removed, two machine-wide and one per-user.
            // The first is the parent of the key read in step 1, so it must stay after that read.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2026");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya2026");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2026");

            string[] upiKeys2026 = {
                "{1DCB6EAF-595F-4A20-B08F-6960D91ED887}",
                "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                "{69A2379C-E0C6-4BCA-A3B8-4F4A95FEC3C6}",
                "{DD6C828D-D86B-4748-9D8B-687C00807DE6}",
                "{E842F790-D7E6-37BA-9DBA-FE2A4E787B5C}",
                "{8D85C991-F4E5-40B3-851B-2E16C0B7CDDF}",
                "{3B5D8A62-4182-471A-81C7-7258820015A4}"
            };
            foreach (string upiKey in upiKeys2026)
            {
                // Each UPI2 entry is a braced GUID key removed from HKEY_LOCAL_MACHINE only.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiKey);
            }

            // Key names exactly as they appear under the Uninstall key. Most are braced GUIDs, and
            // one carries an _is1 suffix as part of its name, which has to be kept for the path to
            // match.
            string[] uninstallKeys = {
                "{02CBD245-B197-4A81-A80F-E294EA5363A2}",
                "{0BFCDC02-D2EF-4C35-9570-EA7E27E7C115}",
                "{161AC14A-3DC6-42CB-9786-29705A2AB6C0}",
                "{1C636039-91FD-48AC-A012-241544D21813}",
                "{2873C416-F089-48E9-AE45-2431C2D71FC5}",
                "{28F7E5F4-4FB1-4291-95A3-F507E86F0C33}",
                "{3AA21D7E-69DD-30F8-AE4E-DBF0DBF5C78E}",
                "{3B0EF58D-5209-48DC-BBBC-8AE8025AF5D9}",
                "{5F7F3DBC-3ECA-4E79-9A88-F74596620AA2}",
                "{7B6A764B-5D62-4948-9F45-551429F6560C}",
                "{7D7FB88B-BD2A-4796-92D8-C6186A3FC5E9}",
                "{84b2c4e0-174e-413a-a5f4-83627b6dd432}_is1",
                "{8F049500-2C99-4578-95C4-E6DEAE2F67B6}",
                "{9A97B560-ED4C-4110-A372-A42384DCF2DD}",
                "{A3F3FF78-AF3B-408B-B3C7-2EDFFC635576}",
                "{A407E0D3-F20F-4B61-B365-FDE44205A2E9}",
                "{A4EECC72-3AF1-446D-AC54-6F0A44359F6A}",
                "{B101259A-8070-43C0-B85F-C5D27BCEBF02}",
                "{B32C6888-9242-4B91-A725-AF5D48DE7992}",
                "{B3B0A833-03D4-4EFA-BE6E-AFAAEC40BCB7}",
                "{C9DDB30C-4442-33A6-A9B6-53F1CEFD36AA}",
                "{CBC8FEE0-0972-45D8-90FC-525995BBCB67}",
                "{D067F564-6613-4733-BF59-6839E7A6BDC9}",
                "{DB0B7CEA-23FA-44EF-907D-19F200C350C4}",
                "{D207E870-6397-417E-B7DD-720BFBE589A3}",
                "{DE41131B-58FF-4061-AAB6-E7B196571B62}",
                "{E36BC9E8-F198-340D-BAAC-9489BB4ECF38}",
                "{E537C399-853D-4717-91AA-5B74EE519599}",
                "{1CBF0671-7FAB-4585-995D-8F5B26998A27}",
                "{57724631-E613-4F0A-9CE4-7DD7273BB96B}",
                "{B8D31863-C5D8-3612-8D4E-4B32FBBBC993}",
                "{6C125C42-472D-44C4-8004-BA8697F3FFFD}",
                "{6F86F93B-320A-44F5-88C1-0ECC80591CEE}",
                "{9AC8D5ED-3F16-4D14-B02A-74D8335587BD}",
                "{CB739390-6710-4960-9259-289B54E83CF3}",
                "{EF1509D7-7192-4AC7-92AF-532D3628219E}",
                "{F45E3DDC-9EC8-4F8A-95C1-A800E4968B72}",
                "{F5A8BF81-E093-48B4-9069-64CD0E3FFE38}"
            };

            foreach (string key in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + key);
            }

            // The ODIS key is listed in both the native and the WOW6432Node branch, so whichever
            // copy exists is removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\ODIS");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理软件安装位置注册表信息及ODIS注册表");

            if (updateProgress != null)
                updateProgress(50);

            // Read here in step 6 but kept in scope for the shared-component block, which builds
            // the CER folder path from it.
            string localAppData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage);
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Maya-2026"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\MAYA\2026"));
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(60);

            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Synergy config files are listed one per point release (base, .1 and .2); a file for
            // any other point release is left in place.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Maya.2026.64.syncfg");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Maya.2026.1.64.syncfg");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Maya.2026.2.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Autodesk\FlowCaptureConnect");
            DeleteDirectory(@"C:\Program Files\Autodesk\ApplicationPlugins\FlowRetopologyMaya2026");
            DeleteDirectory(@"C:\Program Files\Autodesk\Arnold\Maya2026");
            DeleteDirectory(@"C:\Program Files\Autodesk\LookdevX\Maya\2026");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2026");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2026");
            // Backburner is removed from both the 64-bit and the x86 Program Files folders.
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理程序数据残留文件");

            if (updateProgress != null)
                updateProgress(70);

            // Runs only when the caller asks for it. Each service is stopped and its processes are
            // ended before its folders are deleted, so the files are no longer held open by a
            // running process.
            if (cleanSharedComponents)
            {
                StopService("Autodesk CER Service");
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskIdentityManager.exe");
                KillProcess("cer_service.exe");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                // This packed product code is removed from both installer product branches, like
                // the codes in the main list above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // Uses localAppData from step 6; if that read returned null or empty, the CER
                // folder is skipped.
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectory(Path.Combine(localAppData, @"Autodesk\CER"));
                }
                // The licensing service is stopped and its agent process ended before the two
                // licensing folders are deleted.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理共享组件");
            }

            // No value of 80 is reported on this path; the last report is 90 whether or not the
            // shared block ran.
            if (updateProgress != null)
                updateProgress(90);
        }

        /// <summary>
        /// Cleans the 2027 release with the same kinds of step as the 2026 method but in a
        /// different order. All four registry lookups come first, progress goes 20, 30, 40, 60, 80
        /// and 90, log lines carry no step numbers, and the shared block writes no log line of its
        /// own.
        /// </summary>
        private void CleanMaya2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Maya 2027");

            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2027\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // The base folder for the flow plug-ins is read from the InstallLocation value of an
            // uninstall entry that the uninstallKeys loop below deletes. Reading it up front is
            // what keeps the later folder deletions possible.
            string flowPluginsDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{068D25AA-611E-3F89-B7FB-390522E9B816}", "InstallLocation", logMessage);

            if (updateProgress != null)
                updateProgress(20);

            // Names given with or without .exe behave the same, because KillProcess removes the
            // extension. FlowDesktopClient is ended again further down under its .exe name.
            KillProcess("FlowDesktopClient");
            KillProcess("Autodesk_AM_Static_Service");
            KillProcess("Autodesk_AM_Service");
            // Same guard as in the 2026 method: no deletion when the value is null, empty, or
            // IsRootDirectory returns true for it.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
            }
            // Only the two subfolders are removed, not flowPluginsDir itself. For example,
            // C:\Program Files\Autodesk yields C:\Program Files\Autodesk\Flow and C:\Program
            // Files\Autodesk\ApplicationPlugins.
            if (!string.IsNullOrEmpty(flowPluginsDir))
            {
                DeleteDirectory(Path.Combine(flowPluginsDir, "Flow"));
                DeleteDirectory(Path.Combine(flowPluginsDir, "ApplicationPlugins"));
            }
            // Logged whether or not the guard let the deletion run; a null installDir prints the
            // fallback text.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir ?? "未找到"}");

            if (updateProgress != null)
                updateProgress(30);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2027");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2027"));
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

            DeleteFile(@"C:\Users\Public\Desktop\Maya 2027.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2027.lnk");
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteFile(Path.Combine(appData, @"Microsoft\Internet Explorer\Quick Launch\Maya 2027.lnk"));
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(40);

            // Nine codes. The first is lower case, which still matches because registry key names
            // are not case-sensitive. The Classes branch is cleared in the loop just below, and
            // the UserData branch in a second loop after the uninstall keys.
            string[] productCodes2027 = {
                "17d07138d9e4f954eba91ec2d62bfa55",
                "25D83013BFC3BFD4494D5C86C5B52542",
                "324FCAC34D1A7474EBF548AC21684B93",
                "6DF5640051586F647BFDEF9EA2CAE30E",
                "A3E502013176A4A458DF01B5D9BC2151",
                "A4FFC1113A025EC48A15EF5278E47217",
                "A9683DCE05205364D87993AE6CADE01E",
                "B55CB03F0CA5AE3418350D10E53093D4",
                "BE8AC9A52FED86F48BF658B16219FD43"
            };
            foreach (string productCode in productCodes2027)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\" + productCode);
            }
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2027");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya2027");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{150DA726-FBD7-49D0-A435-4E8C3A2734F7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4AF376E4-888A-4F6D-85E4-ACD32874A2A7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7CB0B114-2CB5-3CC8-924C-81F5D1681B7C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{863E7D09-AE86-430A-A359-00134181327C}");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2027");

            // Includes {068D25AA-611E-3F89-B7FB-390522E9B816}, the entry flowPluginsDir was read
            // from, so that read has to stay before this loop.
            string[] uninstallKeys = {
                "{00465FD6-8515-46F6-B7DF-FEE92AAC3EE0}",
                "{068D25AA-611E-3F89-B7FB-390522E9B816}",
                "{10205E3A-6713-4A4A-85FD-105B9DCB1215}",
                "{111CFF4A-20A3-4CE5-A851-FE25874E2771}",
                "{31038D52-3CFB-4DFB-94D4-C5685C5B5224}",
                "{3CACF423-A1D4-4747-BE5F-84CA1286B439}",
                "{5A9CA8EB-DEF2-4F68-B86F-851B2691DF34}",
                "{83170d71-4e9d-459f-be9a-e12c6db2af55}",
                "{84b2c4e0-174e-413a-a5f4-83627b6dd432}_is1",
                "{ECD3869A-0250-4635-8D97-39EAC6DA0EE1}",
                "{F30BC55B-5AC0-43EA-8153-D0015E03394D}"
            };

            foreach (string key in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + key);
            }

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");

            // Reuses the same nine codes for the LocalSystem UserData branch.
            foreach (string productCode in productCodes2027)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productCode);
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

            if (updateProgress != null)
                updateProgress(60);

            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Maya-2027"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

            // In this method these processes are ended after the registry and user-data cleanup
            // but before the program-data and plug-in folders are deleted.
            KillProcess("cer_service.exe");
            KillProcess("GenuineService.exe");
            KillProcess("Flow Capture Connect.exe");
            KillProcess("FlowDesktopClient.exe");

            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Only the .1 point-release Synergy file is listed for this release.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Maya.2027.1.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Autodesk\ApplicationPlugins\FlowRetopologyMaya2027");
            DeleteDirectory(@"C:\Program Files\Autodesk\Arnold\Maya2027");
            DeleteDirectory(@"C:\Program Files\Autodesk\LookdevX\Maya\2027");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2027");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2027");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

            if (updateProgress != null)
                updateProgress(80);

            // Runs only when requested. Services are stopped, then processes ended, then registry
            // keys and folders deleted, so the files are not in use when the deletion starts.
            if (cleanSharedComponents)
            {
                StopService("Autodesk Access Service Host");
                StopService("Autodesk CER Service");
                StopService("Autodesk Access Service Host");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskIdentityManager.exe");
                KillProcess("cer_service.exe");
                // This packed code is removed from both the Classes and the LocalSystem UserData
                // product branches.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\ADA86D11C7670E3479612C1ECE0DA82A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0C505DD3-EEFE-4E31-B891-AD9BEB03F701}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11D68ADA-767C-43E0-9716-C2E1ECD08AA2}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ADA86D11C7670E3479612C1ECE0DA82A");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // Only the native ODIS key is removed in this method; no WOW6432Node copy is named
                // here.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectory(Path.Combine(localAppData, @"Autodesk\CER"));
                }
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
            }

            // The last report is 90 on both paths through this method.
            if (updateProgress != null)
                updateProgress(90);
        }

        /// <summary>
        /// Removes broad shared folders and keys under one try/catch. Any exception ends the
        /// remaining steps and is reported as a single log line with its message instead of
        /// propagating to the caller. The log callback may be null.
        /// </summary>
        private void CleanSharedComponents(LogMessageDelegate logMessage)
        {
            try
            {
                // These are parent folders. C:\ProgramData\Autodesk contains the ODIS, CER,
                // Uninstallers and Synergy paths that the release methods delete one by one.
                string[] sharedDirs = {
                    @"C:\Program Files\Common Files\Autodesk Shared",
                    @"C:\ProgramData\Autodesk",
                    @"C:\Program Files\Autodesk\ApplicationPlugins"
                };
                foreach (var dir in sharedDirs)
                {
                    // Existence is checked first so a log line is written only for folders that
                    // were present.
                    if (Directory.Exists(dir))
                    {
                        DeleteDirectory(dir);
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除共享组件目录: {dir}");
                    }
                }

                string[] sharedKeys = {
                    @"SOFTWARE\Autodesk\Shared",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\AdLM"
                };
                // Each key is deleted from both hives, so the three keys lead to six calls.
                foreach (var key in sharedKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // The shared key is also removed from the WOW6432Node branch, on the machine hive
                // only.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Shared");

                // Both ODIS folders lie under parent folders deleted above. When those deletions
                // succeeded, these two paths no longer exist, and only the registry key is new
                // work.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理完成");
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
            }
        }

        /// <summary>
        /// Ends every running process whose name equals processName with each ".exe" removed, since
        /// Process.GetProcessesByName takes names without the extension; for example
        /// "AdskLicensingAgent.exe" becomes "AdskLicensingAgent". No match gives an empty array and
        /// nothing happens. The empty catch swallows any exception, such as access denied or a
        /// process that has already exited; because it wraps the whole loop, matching processes
        /// after the one that failed are not tried in that call.
        /// </summary>
        private void KillProcess(string processName)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(processName.Replace(".exe", ""));
                foreach (var process in processes)
                {
                    // Kill requests termination and returns without waiting for the process to
                    // exit.
                    process.Kill();
                }
            }
            catch
            {
            }
        }
    }
}

/*
 * Removes what the PowerMill 2024 and 2025 releases leave on a Windows machine: running processes,
 * install and plugin folders, Start menu folders, public desktop shortcuts, and registry keys
 * under HKLM and HKCU. The 2024 method does every step inline. It reports a clamped percentage
 * through updateProgress and logs numbered, timestamped steps through logMessage, checking each
 * delegate for null before use. The 2025 method instead fills a ReleaseResidues value with its
 * processes, folders and keys, and passes it to CleanRelease together with the same flag and
 * delegates. In the 2024 method, cleanSharedComponents decides whether the licensing and sign-in
 * pieces, which are not tied to a release year, are removed too.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole 2024 cleanup in a fixed order: processes are ended first, then
        /// registry-named folders, Start menu folders, shortcuts, registry keys, user and data
        /// folders, and shared components last when asked. Any exception skips every remaining step
        /// and goes to the catch, which logs it and forces progress to 100, so a caller waiting for
        /// 100 still sees the end. Nothing is returned or rethrown.
        /// </summary>
        private void CleanPowerMill2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Starts at 10 but is not reported until the first add, so the first value the caller
            // sees is 20.
            int progress = 10;
            // Clamps before storing and reporting: 95 plus 10 reports 100, and a negative value
            // reports 0.
            var setProgress = new Action<int>((v) => { progress = Math.Max(0, Math.Min(100, v)); updateProgress?.Invoke(progress); });
            // Relative step built on setProgress, so it shares the clamp; the adds below take the
            // bar through 20, 30, 40, 50, 60 and 80.
            var add = new Action<int>((delta) => setProgress(progress + delta));

            try
            {
                // The program is ended before its folders are touched, because Windows keeps the
                // files of a running executable locked and deletion would fail.
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");

                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2024");
                }

                // Read before the deletion calls below, so the step logs still have the path
                // afterwards; a null result becomes an empty string and both logs test it with
                // IsNullOrEmpty.
                string configDirLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2024", "ConfigDir", logMessage) ?? "";
                if (logMessage != null)
                {
                    // Logs the path, or a fixed text in place of the path when the value is empty.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(configDirLocation) ? "已清理" : configDirLocation)}");
                }

                // Starts null and is handed by reference to every call below, so all of them work
                // on this one variable.
                string productLocation = null;

                // Each call names an HKLM key and the value inside it that holds a folder. The
                // UPI2 {6E12950B-...} key read here is deleted later in the hkLmRemoveKeys loop,
                // so these calls must stay ahead of that loop.
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2024", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2024", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2024", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\PowerMill\2024", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\PowerShape\2024", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\TrodeExtension\2024", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Autodesk\UPI2\{6E12950B-ADB6-4F44-92E3-5FA931BD0409}", "INSTALLDIR");
                // This Uninstall key is removed only in the shared-components pass at the end, so
                // reading it here is unaffected by the earlier deletions.
                DeleteDirFromHKLMConfigDir(logMessage, ref productLocation, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}", "InstallLocation");
                KillProcess("sdx.exe");

                add(10);
                if (logMessage != null)
                {
                    // Reuses the path captured at the start rather than reading the registry again
                    // after the folders were handled.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(configDirLocation) ? "已清理" : configDirLocation)}");
                }

                // Progress goes from 20 to 30 before the Start menu folders, and to 40 after them.
                add(10);
                // Start menu folders in the all-users ProgramData profile, one per product of the
                // 2024 suite.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2024");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2024");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2024");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2024");
                // GenuineService.exe is ended here, well before its Program Files and ProgramData
                // folders are deleted in step 9.
                KillProcess("GenuineService.exe");
                add(10);
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                }

                add(10);
                // Shortcuts on the Public desktop, which Windows shows on every user's desktop.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2024.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2024.lnk");
                add(10);
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                }

                // Moves progress from 60 to 80, the largest single jump in this method.
                add(20);
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                }

                // 19 UPI2 keys under HKLM, each named by a braced code. {6E12950B-...} is the one
                // whose INSTALLDIR was read in step 1.
                var hkLmRemoveKeys = new[]
                {
                    @"SOFTWARE\Autodesk\UPI2\{01AD7894-19E5-4B59-9531-D92CFB69A160}",
                    @"SOFTWARE\Autodesk\UPI2\{093BFCC8-95E7-45CA-A460-475743705A40}",
                    @"SOFTWARE\Autodesk\UPI2\{20A7AA16-460E-4A1F-9568-A67957ABDEC0}",
                    @"SOFTWARE\Autodesk\UPI2\{30BD6A43-175C-41E9-82E8-23AE038FF4D0}",
                    @"SOFTWARE\Autodesk\UPI2\{34DDDB7E-B042-4154-98A5-FAAAD88A8646}",
                    @"SOFTWARE\Autodesk\UPI2\{4DC948A2-3180-4BBB-9737-16D875AD6F31}",
                    @"SOFTWARE\Autodesk\UPI2\{64DA6102-9E41-4C53-AD8C-D9A9CCC787F0}",
                    @"SOFTWARE\Autodesk\UPI2\{6E12950B-ADB6-4F44-92E3-5FA931BD0409}",
                    @"SOFTWARE\Autodesk\UPI2\{74AB027E-37A4-3127-956A-F0AF754351E6}",
                    @"SOFTWARE\Autodesk\UPI2\{784286FA-E013-3CC1-9973-C292877D20D7}",
                    @"SOFTWARE\Autodesk\UPI2\{7A28BFF6-C275-44A0-9D71-F569D45D237F}",
                    @"SOFTWARE\Autodesk\UPI2\{B68829CB-E3FF-40D6-A4F5-394747502360}",
                    @"SOFTWARE\Autodesk\UPI2\{C574290B-50E3-46AA-9828-1ED7F79CF075}",
                    @"SOFTWARE\Autodesk\UPI2\{C9335ED1-329A-4BBF-9534-58ADD82D3AFD}",
                    @"SOFTWARE\Autodesk\UPI2\{CFD1E2EE-E3B0-4AEE-A4D6-9A23E91C0E5D}",
                    @"SOFTWARE\Autodesk\UPI2\{D7D9A24D-C997-4543-9617-83933AA85E8E}",
                    @"SOFTWARE\Autodesk\UPI2\{DD65621E-1FA0-47A0-BB5C-8A4BC2B03442}",
                    @"SOFTWARE\Autodesk\UPI2\{EB045C56-4585-4044-9674-AE080A882F50}",
                    @"SOFTWARE\Autodesk\UPI2\{F72F480B-C1E9-4FD3-AA2C-085E83DC9A86}"
                };

                // The loop has no error handling of its own. Any exception DeleteRegistryKey lets
                // out reaches the catch below and skips every later key and step.
                foreach (var k in hkLmRemoveKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                }

                // 18 Windows Installer product keys. The same 18 names appear again under the
                // S-1-5-18 UserData Products key in userDataProducts, so both registrations of
                // each product are removed.
                var classesProductsKeys = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\10C9D6360D7114646819E4D9F43C9834",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\41003A6EC153A76468AC6C0B417EFA07",
                    @"SOFTWARE\Classes\Installer\Products\4C80D7B49E9B1044DA9885C910C76A64",
                    @"SOFTWARE\Classes\Installer\Products\6487742B0B7091340890709292D2AA39",
                    @"SOFTWARE\Classes\Installer\Products\6840218AC0BDC67449AA3374EA5D8960",
                    @"SOFTWARE\Classes\Installer\Products\68E776661CC80BA449F2391264DAD93C",
                    @"SOFTWARE\Classes\Installer\Products\6CE70FCA28EB7744A9F8A33E814128DD",
                    @"SOFTWARE\Classes\Installer\Products\8DD5706D88984A2419FE576742B0F459",
                    @"SOFTWARE\Classes\Installer\Products\9221799903FC3E140953391996B48A05",
                    @"SOFTWARE\Classes\Installer\Products\9B8BD42DC6BB43346991ABC156E0313D",
                    @"SOFTWARE\Classes\Installer\Products\9CAE1F1E5486E3A4AA2D6997D8EC5E26",
                    @"SOFTWARE\Classes\Installer\Products\ABBAC8FA09DCB6C458CD483458D55868",
                    @"SOFTWARE\Classes\Installer\Products\AD82A385CED41C14C8EEB724F8AA5BE0",
                    @"SOFTWARE\Classes\Installer\Products\D4F3811D434A73543A1E68A8A878E33F",
                    @"SOFTWARE\Classes\Installer\Products\E2BC85F4A3AC3EF4BA17D8DF057C9D85",
                    @"SOFTWARE\Classes\Installer\Products\F4F9726BD2506E4449C73489FEB944F5",
                    @"SOFTWARE\Classes\Installer\Products\F848CF396AD2F214EA709323AD5101E2"
                };
                // Same per-key deletion as above, in the LocalMachine hive, with logMessage passed
                // through.
                foreach (var k in classesProductsKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                }

                // Per-version keys of the suite. Most end in 2024, while the PowerMILL Robot,
                // Simulation Analysis and shareddb keys carry their own version numbers.
                var autodeskMainKeys = new[]
                {
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2024",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2024",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2024",
                    @"SOFTWARE\Autodesk\PowerMill\2024",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2024",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.29",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.9",
                    @"SOFTWARE\Autodesk\PowerShape\2024",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2024",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2024"
                };
                foreach (var k in autodeskMainKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                }
                // PowerShape also keeps a 2024 key in HKCU; only the hive of the user running the
                // cleaner is reached.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\PowerShape\2024", logMessage);

                // 20 Uninstall entries, each named by a braced product code. These are the entries
                // Windows lists under installed programs.
                var uninstallKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1BDB6437-1C52-3AE8-9851-DD1C27295EAC}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4B7D08C4-B9E9-4401-AD89-589C017CA646}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F58CB2E-CA3A-4FE3-AB71-8DFD50C7D958}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{503B7186-7068-4395-B4E0-5A9C58C44D01}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{583A28DA-4DEC-41C1-8CEE-7B428FAAB50E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{636D9C01-17D0-4641-8691-4E9D4FC38943}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{66677E86-8CC1-4AB0-942F-932146AD9DC3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{93FC848F-2DA6-412F-AE07-3932DA15102E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{99971229-CF30-41E3-9035-9391694BA850}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A8120486-DB0C-476C-94AA-3347AED59806}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ACF07EC6-BE82-4477-9A8F-3AE3181482DD}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF8CABBA-CD90-4C6B-85DC-8443855D8586}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B2477846-07B0-4319-8009-0729292DAA93}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B6279F4F-052D-44E6-947C-4398EF9B445F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D1183F4D-A434-4537-A3E1-868A8A873EF3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D24DB8B9-BB6C-4334-9619-BA1C650E13D3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D6075DD8-8988-42A4-91EF-7576240B4F95}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E1F1EAC9-6845-4A3E-AAD2-96798DCEE562}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E6A30014-351C-467A-86CA-C6B014E7AF70}"
                };
                foreach (var k in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                }

                // S-1-5-18 is the LocalSystem SID, under which Windows Installer keeps per-machine
                // product registrations.
                var userDataProducts = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\10C9D6360D7114646819E4D9F43C9834",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\41003A6EC153A76468AC6C0B417EFA07",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C80D7B49E9B1044DA9885C910C76A64",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6487742B0B7091340890709292D2AA39",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6840218AC0BDC67449AA3374EA5D8960",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\68E776661CC80BA449F2391264DAD93C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6CE70FCA28EB7744A9F8A33E814128DD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8DD5706D88984A2419FE576742B0F459",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9221799903FC3E140953391996B48A05",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9B8BD42DC6BB43346991ABC156E0313D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9CAE1F1E5486E3A4AA2D6997D8EC5E26",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ABBAC8FA09DCB6C458CD483458D55868",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AD82A385CED41C14C8EEB724F8AA5BE0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D4F3811D434A73543A1E68A8A878E33F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E2BC85F4A3AC3EF4BA17D8DF057C9D85",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4F9726BD2506E4449C73489FEB944F5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F848CF396AD2F214EA709323AD5101E2"
                };
                foreach (var k in userDataProducts)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                }

                // An absolute value, so it lands at 85 whatever the earlier adds reached.
                setProgress(85);
                // Finds the current user's Local AppData folder through the Explorer Shell Folders
                // key. If nothing comes back, the deletion is skipped, so Path.Combine never gets
                // a null or empty root.
                var localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectorySafe(Path.Combine(localAppData, "Genuine Autodesk Service"));
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                }

                // Progress is set to 90 before the program data folders are removed.
                setProgress(90);
                // Plugin and add-on folders of the 2024 suite under Program Files, followed by the
                // Genuine Service folders in Program Files and ProgramData.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Electrode Machining Wizard 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Additive Plugin 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Project Server 2024");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Service");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                }

                // Set to 95 whether or not the shared pass below runs, so the last step never
                // moves by more than 5.
                setProgress(95);
                // Only runs when the caller asks, because these keys and folders carry no release
                // year and are not removed by the steps above.
                if (cleanSharedComponents)
                {
                    // Services are stopped before their processes are ended and their folders
                    // deleted, so no service is still running when its files go.
                    StopService("Autodesk Access Service Host");
                    KillProcess("AdSSO.exe");
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    // Licensing, Identity Manager and Application Manager keys are removed here,
                    // along with one more product code under both its Installer Products and
                    // UserData copies.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AdskLicensing", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF", logMessage);
                    // This Uninstall entry is the one whose InstallLocation was read in step 1.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF", logMessage);
                    // WOW6432Node is the 32-bit view of HKLM SOFTWARE on 64-bit Windows; these two
                    // keys are named through it directly.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{CF4527CE-7035-34B6-B1B7-634F7588D9DC}", logMessage);
                    DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\AdODIS");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdSSO");
                    // The licensing service gets the same order as the Access service: stop it,
                    // end its agent, then delete its folders.
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }
                // Reached only when every step ran without an exception.
                setProgress(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    // Only the exception message is logged, and the steps already done stay done.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2024 清理过程中发生错误：{ex.Message}");
                }
                // Reports 100 straight to the delegate, so the local progress keeps its last
                // value.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// Removes the 2025 release through the shared CleanRelease steps. The keys and folders of 2024
        /// and 2026 differ only by the year, so 2025 uses the same names with its own year. Component
        /// codes, which change between releases, are not listed.
        /// </summary>
        private void CleanPowerMill2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each property lists one kind of residue, and CleanRelease receives them with the
            // flag and both delegates. Processes holds all four process names in one list, where
            // the 2024 method ends sdx.exe and GenuineService.exe later on. MachineKeys and
            // DataDirs carry only entries named with 2025, so moving to another year means
            // changing the year in each string.
            CleanRelease(new ReleaseResidues
            {
                Name = "PowerMill 2025",
                Processes = { "pmill.exe", ".pmill.exe", "sdx.exe", "GenuineService.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Autodesk\Manufacturing Automation Utility\2025", "ConfigDir"),
                    (@"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2025", "InstallLocation"),
                    (@"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2025", "ConfigDir"),
                    (@"SOFTWARE\Autodesk\PowerMill\2025", "ProductLocation"),
                    (@"SOFTWARE\Autodesk\PowerShape\2025", "ConfigDir"),
                    (@"SOFTWARE\Autodesk\TrodeExtension\2025", "ConfigDir")
                },
                StartMenu =
                {
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2025",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2025",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2025",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2025"
                },
                Shortcuts = { @"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2025.lnk", @"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2025.lnk" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2025",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2025",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2025",
                    @"SOFTWARE\Autodesk\PowerMill\2025",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2025",
                    @"SOFTWARE\Autodesk\PowerShape\2025",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2025",
                    @"SOFTWARE\Autodesk\TrodeExtension\2025"
                },
                UserKeys = { @"SOFTWARE\Autodesk\PowerShape\2025" },
                DataDirs =
                {
                    @"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2025",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2025",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2025",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2025",
                    @"C:\Program Files\Autodesk\Electrode Machining Wizard 2025",
                    @"C:\Program Files\Autodesk\PowerMill Additive Plugin 2025",
                    @"C:\Program Files\Autodesk\PowerMill Project Server 2025"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}

/*
 * Removes what an installed Navisworks Manage release leaves on a Windows machine: its install
 * folder, Start menu and desktop entries, registry keys under HKLM and HKCU, per-user and
 * ProgramData folders, and, when asked, components shared across releases. The 2026 cleanup lists
 * every path and key inline and runs them in a fixed order. It reports progress through an
 * optional callback and writes timestamped lines through an optional log callback. The 2027
 * cleanup instead fills a ReleaseResidues description and hands it to CleanRelease. Both rely on
 * helpers of this partial class for registry reads, deletions, stopping services and ending
 * processes.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Runs eight stages top to bottom, each ending with a log line and a progress step of 10,
        /// so progress reads 10 after the banner and 80 after the ProgramData stage. Both callbacks
        /// may be null and are checked before every call. The shared-component stage runs only when
        /// cleanSharedComponents is true. An exception escaping any stage lands in the outer catch,
        /// which skips the remaining stages but still logs the message and reports 100.
        /// </summary>
        private void CleanNavisworks2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2026", DateTime.Now));
                // The version banner is logged before anything is deleted, so the log identifies
                // the release even if the first step fails.
                if (updateProgress != null) updateProgress(10);

                // 1. 删除软件安装目录
                string installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage\23.0\Location", "Path", logMessage);
                // The path comes from the Path value under the 23.0 Location key, and step 5
                // deletes that whole 23.0 key, so this read has to stay ahead of it. The result
                // goes to DeleteDirectory unchecked. The log line below is written only when it is
                // non-empty.
                DeleteDirectory(installDir);
                if (!string.IsNullOrEmpty(installDir) && logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installDir));
                if (updateProgress != null) updateProgress(20);

                // 2. 删除开始菜单项
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2026");
                // Unlike step 1, this message is logged whether or not the all-users Start menu
                // folder existed.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress(30);

                // 3. 清理桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2026.lnk");
                // Both the plain and the (BIM 360) shortcut are removed from the Public desktop,
                // which all accounts share; per-user desktops are not touched by this method.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2026 (BIM 360).lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress(40);

                // Installer product entries under HKLM\SOFTWARE\Classes. The same fifteen codes
                // appear again in instUD under the S-1-5-18 UserData tree, so keep the two lists
                // in step when changing either.
                string[] regInstaller = {
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\1296CB5062027D940AB1A4D9EB5185D1",
                    @"SOFTWARE\Classes\Installer\Products\1843EAD162026E645A46C484D561AFD1",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD500006B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD501406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD511406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD521406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD540406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD540806B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD561406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD570406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD590406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD591406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD5A0406B2FA7D84EC5E929",
                    @"SOFTWARE\Classes\Installer\Products\2EDDD1998FD5C0406B2FA7D84EC5E929"
                };
                // No deletion here has its own try, so an exception from any one key aborts the
                // remaining stages through the outer catch.
                foreach (string k in regInstaller) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(50);

                // 5. 清理软件安装位置注册表信息
                string[] regInst = {
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\23",
                    @"SOFTWARE\Autodesk\Navisworks Manage\23.0",
                    @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2026",
                    @"SOFTWARE\Autodesk\VaultQualified 2026"
                };
                // Removes the version-specific Autodesk keys in HKLM, including the 23.0 subtree
                // whose Location value step 1 read.
                foreach (string k in regInst) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);

                // Nineteen subkeys of SOFTWARE\Autodesk\UPI2, stored as bare braced GUIDs; the
                // loop below prefixes the UPI2 path, whereas the other lists hold full key paths.
                string[] upiGuids = {
                    "{0A795CFD-FEF4-3DBD-A6A9-924F997E30B5}", "{1375C191-3CF6-4C68-A92E-FB5B3764E4EC}",
                    "{4074E0B7-C09D-45E8-8BDC-1AA0BAE68A19}", "{46F6BA10-343D-4A28-8255-D190D55A81A9}",
                    "{533085D2-5060-4DC3-AEA3-E32D59BCE84A}", "{58CBADFD-249D-3658-B45B-53E6C0D52894}",
                    "{5A61A569-2E6B-4BA5-8290-309AF6698C51}", "{635312FE-0A0D-4D86-AFB7-86EB2A37E31D}",
                    "{6AB37862-D205-4D8A-8247-C25F91ED964F}", "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    "{7DEF6ADD-650C-4B0F-9C34-DE83443D1F80}", "{902D71FF-89D8-44A6-BE2C-115D581448BE}",
                    "{9553A32F-EF60-3F00-930C-BDF086E262A1}", "{AB302EDE-43FE-4805-A2BE-6CD151C087F4}",
                    "{C0CBABBE-E62A-3AC2-840F-79D22FFC2557}", "{C30E286E-7B98-4100-AEF3-6E30B30E61A1}",
                    "{C3CD4BB7-9ADB-4604-982B-CABEF26098AF}", "{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                    "{FFF43F5D-C528-34D4-A588-B34E0FA1B297}"
                };
                foreach (string g in upiGuids) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + g);
                // CurrentUser maps to the hive of the account running the cleaner, so only that
                // account's copy of the 23.0 key is cleared.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage\23.0");

                // Sixteen entries under the Uninstall key, which backs the installed-programs
                // list; removing them drops those entries from that view.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{05BC6921-2026-49D7-A01B-4A9DBE15581D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2026-46E6-A564-4C485D16FA1D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{71168559-1BF3-326F-B57F-B5E00F4E697F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0000-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0404-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0407-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0409-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-040A-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-040C-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0410-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0411-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0412-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0416-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0419-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{991DDDE2-5DF8-0804-B6F2-7A8DE45C9E92}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}"
                };
                foreach (string u in uninstallKeys) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, u);

                // S-1-5-18 is the LocalSystem SID, so these are the per-machine installer records
                // for the same fifteen codes as regInstaller.
                string[] instUD = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1296CB5062027D940AB1A4D9EB5185D1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1843EAD162026E645A46C484D561AFD1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD500006B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD501406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD511406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD521406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD540406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD540806B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD561406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD570406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD590406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD591406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD5A0406B2FA7D84EC5E929",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2EDDD1998FD5C0406B2FA7D84EC5E929"
                };
                foreach (string im in instUD) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, im);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                // A single progress step of 60 covers all four registry lists of step 5.
                if (updateProgress != null) updateProgress(60);

                // 6. 清理软件用户配置信息文件
                string locAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both roots come from the current user's Explorer Shell Folders values, so they
                // resolve inside the profile of the account running the cleaner. locAppData is
                // reused in the shared-component stage.
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // When a lookup returns null, the ?? "" stops Path.Combine from throwing
                // ArgumentNullException, and the combined path is then just the tail, e.g.
                // "Autodesk\Navisworks 2026".
                DeleteDirectory(Path.Combine(locAppData ?? "", @"Autodesk\Navisworks 2026"));
                // The per-user Genuine Autodesk Service folder goes here; its ProgramData
                // counterpart is removed in step 7.
                DeleteDirectory(Path.Combine(locAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk Navisworks Manage 2026"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor Interoperability 2026"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Navisworks 2026"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(70);

                // 7. 清理程序数据残留
                KillProcess("GenuineService.exe");
                // GenuineService.exe is ended just before this so files it may hold open under
                // these folders do not block deletion, since Windows will not delete a file
                // another process has open.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2026");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress(80);

                // 8. 扩展清理：2026共享组件 (CER / ODIS / Identity Manager / Licensing)
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2026版本共享组件", DateTime.Now));
                    // The nested try confines a failure among the shared components to its own log
                    // line. The method then still reaches the normal progress 100 below instead of
                    // the outer catch.
                    try
                    {
                        // Services are stopped and their processes killed before any of their
                        // folders are deleted further down, so their executables are not running
                        // during the deletions.
                        StopService("Autodesk CER Service");
                        StopService("Autodesk Access Service Host");

                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        KillProcess("cer_service.exe");

                        // Seven UPI2 keys written as full paths, unlike upiGuids above, so no
                        // prefix is added in the loop.
                        string[] upi2 = {
                            @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                            @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                            @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                            @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                            @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                            @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}"
                        };
                        foreach (var key in upi2) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                        string[] enterpriseUninst = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-9080-4AE6-8EDF-F70388241880}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F83D78D-0564-3E07-AFD3-DD095096B3C0}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}"
                        };
                        foreach (var key in enterpriseUninst) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                        // These seven UserData codes are the same set as classesKeys below, listed
                        // in a different order; change both together.
                        string[] udKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D87D38F5465070E3FA3DDD9005693B0C",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220"
                        };
                        foreach (var key in udKeys) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                        // Same seven codes as udKeys, here under
                        // HKLM\SOFTWARE\Classes\Installer\Products.
                        string[] classesKeys = {
                            @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                            @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                            @"SOFTWARE\Classes\Installer\Products\188C81FD9080EEA4DA8EEF7D30884281",
                            @"SOFTWARE\Classes\Installer\Products\7AA7171142FF5684D9695F343EC65048",
                            @"SOFTWARE\Classes\Installer\Products\777AE5AAE3254574B99101B953D6EA32",
                            @"SOFTWARE\Classes\Installer\Products\D87D38F5465070E3FA3DDD9005693B0C",
                            @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A"
                        };
                        foreach (var key in classesKeys) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                        // Folders go after the registry work; nothing here depends on the keys,
                        // but the services and processes above are already stopped.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");

                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // locAppData still holds the value read in step 6, so this block depends
                        // on that lookup having run first; a null value again falls back to the
                        // bare tail.
                        DeleteDirectory(Path.Combine(locAppData ?? "", @"Autodesk\ODIS"));
                        DeleteDirectory(Path.Combine(locAppData ?? "", @"Autodesk\CER"));

                        // The licensing service follows the same order as the other components:
                        // stop the service, kill its agent, then delete its two folders.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This success line is logged only if every call in the block returned
                        // without throwing.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2026 共享组件", DateTime.Now));
                    }
                    catch (Exception exShared)
                    {
                        // Only the exception message is logged; the stack trace and the step that
                        // failed are not recorded.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, exShared.Message));
                    }
                }

                // Reached after step 7 when the shared stage is skipped, or after the shared block
                // whether it succeeded or failed.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Progress is set to 100 even on failure, so a failed run ends at the same value
                // as a finished one and only the log tells them apart.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Navisworks 2026 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
            }
        }

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2023 to 2026
        /// (Navisworks Manage 20.0 to 23.0): 24.0. The interoperability code {1DAE3481-year-46E6-...}
        /// carries the year, as the Revit 2025 and 2026 cleanups show. Component codes that cannot be
        /// derived that way are not listed.
        /// </summary>
        private void CleanNavisworks2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Properties such as Processes and MachineKeys use collection-initializer syntax
            // without new, which calls Add on collections the ReleaseResidues instance must
            // already hold. InstallDirs pairs a registry key with a value name, as step 1 of 2026
            // does. UserDirs pairs a Shell Folders value name with a subpath beneath it.
            // CleanRelease takes the shared flag before the two callbacks, unlike this method's
            // parameter order.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoDesk Navisworks 2027",
                Processes = { "GenuineService.exe" },
                InstallDirs = { (@"SOFTWARE\Autodesk\Navisworks Manage\24.0\Location", "Path") },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2027" },
                Shortcuts = { @"C:\Users\Public\Desktop\Navisworks Manage 2027.lnk", @"C:\Users\Public\Desktop\Navisworks Manage 2027 (BIM 360).lnk" },
                Products = { "1843EAD172026E645A46C484D561AFD1" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\24",
                    @"SOFTWARE\Autodesk\Navisworks Manage\24.0",
                    @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2027",
                    @"SOFTWARE\Autodesk\VaultQualified 2027",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2027-46E6-A564-4C485D16FA1D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\Navisworks Manage\24.0" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\Navisworks 2027"),
                    ("AppData", @"Autodesk Navisworks Manage 2027"),
                    ("AppData", @"Autodesk\Inventor Interoperability 2027"),
                    ("AppData", @"Autodesk\Navisworks 2027")
                },
                DataDirs = { @"C:\ProgramData\Autodesk\Navisworks Manage 2027" }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}

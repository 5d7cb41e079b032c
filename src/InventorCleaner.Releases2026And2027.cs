/*
 * Removes leftover files, folders, shortcuts and registry keys of Inventor 2026 and 2027 from the
 * local machine and the current user's profile. The 2026 routine writes out every path inline and
 * runs in fixed stages. It can first clear the shared licensing and identity components. It then
 * deletes install folders found through registry values, shortcuts, product registry keys,
 * per-user profile folders, ProgramData and Common Files leftovers, and public documents. After
 * each stage it reports a progress milestone and a timestamped log line. The 2027 routine instead
 * hands a ReleaseResidues description of the same kinds of residue to CleanRelease, passing the
 * flag and both delegates along.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        // Method: CleanInventor2026
        private void CleanInventor2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception that escapes a step ends the whole 2026 run here. The outer catch logs
            // ex.Message, and every later stage and progress update is skipped, so the bar can
            // stop at, say, 40 instead of reaching 100.
            try
            {

                // 重点
                // --- 开始正式清理逻辑 ---
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2026");

                // Progress moves through fixed milestones: 10 here, then 20, 30, 40, 60, 70, 80
                // and 100 as stages finish. The shared-component stage between 10 and 20 reports
                // no value of its own.
                if (updateProgress != null)
                    updateProgress(10);



                //一、共享组件清理
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2026版本共享组件");

                    // Shared components get their own try block, so a failure in this stage is
                    // logged and the product stage below still runs. Without it, the outer catch
                    // would end the whole run.
                    try
                    {

                        // 0. 停止服务与结束进程
                        StopService("Autodesk CER Service");
                        // Services are stopped and their processes killed before any folder below
                        // is deleted. This way running executables such as cer_service.exe or
                        // AdskIdentityManager.exe are not holding their own files while their
                        // install folders are removed.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        KillProcess("cer_service.exe");

                        // 1. 清理文件夹
                        DeleteDirectory(@"C:\Program Files\Autodesk\Personal Accelerator for Revit");

                        // 2. 清理注册表 (HKLM)
                        string[] regAssemblies = {
                    @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}", @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                    @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}", @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                    @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}", @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}", @"SOFTWARE\Autodesk\UPI2\{3B3E005A-E881-36F6-8061-5A6502795EFE}",
                    @"SOFTWARE\Autodesk\UPI2\{4D3C08E7-12E9-37D9-87CD-0B06509709C1}", @"SOFTWARE\Autodesk\UPI2\{96913585-1E0D-38D5-9155-92BBCDDCB68D}",
                    @"SOFTWARE\Autodesk\UPI2\{B0E9DCF2-79B6-3E3C-ADAF-4EE7999A06A8}", @"SOFTWARE\Autodesk\UPI2\{B8428A13-7E0C-3428-9F0A-4A772AA7AACC}",
                    @"SOFTWARE\Autodesk\UPI2\{F8AA36A8-02CD-31BF-AA5B-DE5AD3922635}", @"SOFTWARE\Autodesk\UPI2\{FE585ECD-4988-3992-B5C2-CFFC0B93B3C4}",
                    @"SOFTWARE\Autodesk\UPI2\{2D2E425F-7CEB-3E8B-88DF-371A8D3266A6}", @"SOFTWARE\Autodesk\UPI2\{4C864E06-DD2E-37B8-B143-F8CAC7A75460}",
                    @"SOFTWARE\Autodesk\UPI2\{55A5F604-D98E-315D-BB5B-5C6AA9B54C67}", @"SOFTWARE\Autodesk\UPI2\{86448125-B439-3693-9C4B-2BA3A7D7FA2E}",
                    @"SOFTWARE\Autodesk\UPI2\{938FA27C-8FBD-3EE9-8770-CC9718960F56}", @"SOFTWARE\Autodesk\UPI2\{A7591B91-B82C-38A2-8BBA-6D3871E14E59}",
                    @"SOFTWARE\Autodesk\UPI2\{C5473E48-7547-3C84-8117-F932AEF2F2DD}"
                };
                        // Each entry is a complete HKLM subkey path and is deleted one by one with
                        // the same helper. The Uninstall and Installer UserData lists that follow
                        // are handled in the same way.
                        foreach (var key in regAssemblies) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Autodesk Identity Manager appears here and again in the product
                        // Uninstall list further down, so its entry is still targeted when
                        // cleanSharedComponents is false.
                        string[] regUninstall = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-0809-4AEE-ADE8-FED703882418}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11717AA7-FF24-4865-9D96-F543E36C0584}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA5EA777-523E-4754-9B19-109B356DAE23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}"
                };
                        foreach (var key in regUninstall) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // S-1-5-18 is the LocalSystem SID. Windows Installer records per-machine
                        // product registrations under it, which is why these keys sit in HKLM
                        // rather than under a user SID.
                        string[] regInstaller = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220"
                };
                        foreach (var key in regInstaller) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // 6. 清理文件夹
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");

                        // 7. 清理特定注册表残留及目录
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                        // Local AppData is read from the current user's Shell Folders key, so the
                        // ODIS and CER folders removed belong to the account running the cleaner.
                        // If the value is absent, ?? "" keeps Path.Combine from receiving null,
                        // which would throw ArgumentNullException and land in the catch below.
                        // Path.Combine("", @"Autodesk\ODIS") then returns "Autodesk\ODIS"
                        // unchanged.
                        string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                        DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\ODIS"));
                        DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\CER"));

                        // 【补充项】
                        StopService("AdskLicensingService");
                        // The licensing service is stopped and its agent killed before the two
                        // AdskLicensing folders are deleted, following the same stop-then-delete
                        // order as the start of this stage. The first folder sits under Program
                        // Files (x86), unlike the other Common Files paths here.
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");


                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理 2026 共享组件");
                    }

                    catch (Exception ex)
                    {

                        // Only the message text is logged, without the stack trace. Control then
                        // falls through to the Inventor-specific stage rather than leaving the
                        // method.
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");

                    }
                }


                // 2. 查询 -> 获取 -> 删除
                // 目标：Key=InstallLocation，Subkey=SOFTWARE\Autodesk\Inventor\RegistryVersion30.0

                // 获取并删除 Inventor 安装目录
                string queriedPath = GetRegistryValue(
                    hive: RegistryHive.LocalMachine,
                    path: @"SOFTWARE\Autodesk\Inventor\RegistryVersion30.0",
                    valueName: "InstallLocation",
                    logMessage: logMessage
                );
                // All three install locations are read before the registry stage deletes
                // RegistryVersion30.0, DesktopContent2026 and DWG TrueView\R24. Moving those
                // deletions above these reads would leave no InstallLocation or Location value to
                // look up.
                DeleteDirectory(queriedPath);

                // 获取并删除 DWG TrueView 安装目录
                string dwgTrueViewPath = GetRegistryValue(
                    hive: RegistryHive.LocalMachine,
                    path: @"SOFTWARE\Autodesk\DWG TrueView\R24\dwgviewr-9128:409",
                    valueName: "Location",
                    logMessage: logMessage
                );
                DeleteDirectory(dwgTrueViewPath);

                string contentPath = GetRegistryValue(
                    hive: RegistryHive.LocalMachine,
                    path: @"SOFTWARE\Autodesk\DesktopContent2026",
                    valueName: "InstallLocation",
                    logMessage: logMessage
                );
                DeleteDirectory(contentPath);



                // Only the Inventor path is echoed here, not the TrueView or content folders
                // deleted just before it. A null queriedPath shows up as an empty string in the
                // interpolated message.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{queriedPath}");

                if (updateProgress != null)
                    updateProgress(20);



                // 4. 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2026");
                // Shortcuts are removed from the machine-wide locations: the ProgramData Start
                // Menu and the Public desktop. Per-user Start Menu or desktop copies are not
                // touched by this stage.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2026 - English.lnk");

                // 5. 清理桌面图标

                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2026.lnk");


                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单和桌面图标");

                if (updateProgress != null)
                    updateProgress(30);

                // 6. 清理程序注册表
                // 第一批子项 (精简前6个)
                string[] batch1 = {
    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
    @"SOFTWARE\Classes\Installer\Products\1DCED64B46031FE40000227DE11878C7",
    @"SOFTWARE\Classes\Installer\Products\195DD4F746031000000017707DF0D34B",
    @"SOFTWARE\Classes\Installer\Products\195DD4F746031000022517707DF0D34B",
    @"SOFTWARE\Classes\Installer\Products\69894727C58096F4C90395FF4435191D",
    @"SOFTWARE\Classes\Installer\Products\FEE98B82701900001830FCF3A3907BD7"
};
                // These six product key names are the same ones cleared later under
                // Installer\UserData\S-1-5-18\Products. This loop removes the
                // Classes\Installer\Products side of the same registrations.
                foreach (var key in batch1)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);




                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                if (updateProgress != null)
                    updateProgress(40);


                // 8. 清理软件安装位置注册表
                // 第一块
                // --- 第一部分：HKLM 主键清理 ---
                string[] hklmKeys = {
    @"SOFTWARE\Autodesk\CatalogBrowserAddin2026",
    @"SOFTWARE\Autodesk\DesktopContent2026",
    @"SOFTWARE\Autodesk\DWG TrueView\R24",
    @"SOFTWARE\Autodesk\Extensions\2026",
    @"SOFTWARE\Autodesk\Inventor\RegistryVersion30.0",
    @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion30.0",
    @"SOFTWARE\Autodesk\ObjectDBX\R25.1",
    @"SOFTWARE\Autodesk\Structural\RSA Engine\39.0"
};
                // ObjectDBX R25.1, Extensions\2026 and RSA Engine 39.0 are version-tagged subkeys.
                // Only these exact versions are removed; sibling versions under the same parents
                // stay in place.
                foreach (string key in hklmKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // --- 第二部分：批量清理 UPI2 下的 GUID (使用循环) ---
                string[] upiGuids = {
    "{D026D1BA-D329-3ED8-B4B4-11BDDB8CA40D}", "{3FCBA473-C406-323B-90D9-C5444B41F43B}",
    "{24632762-DEC8-3E0E-8021-E07D584E33E5}", "{31201455-3534-37A8-B3D4-02E8BDFBCADB}",
    "{56FAB1ED-AB59-4CA3-8178-10C1A3C0ABD5}", "{5983989E-0EB2-4997-98D8-1986047CA853}",
    "{668B073F-E412-49C1-8D6B-68CB92874C8C}", "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
    "{9473790D-8E44-3130-A3B2-6C6B6ED6AFC3}", "{9553A32F-EF60-3F00-930C-BDF086E262A1}",
    "{9EF49EAB-42AE-4444-882F-AA41B6279945}", "{A092508A-F6EC-3F9A-9A08-B1FC07AF6E1D}",
    "{CAA1900A-03CD-439A-BBF4-16C238ECB5D7}", "{DD36A407-CDA2-3818-BEBE-C8F41BC23ED2}",
    "{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}", "{FFF43F5D-C528-34D4-A588-B34E0FA1B297}"
};

                // Each bare GUID is appended to the UPI2 prefix. For example,
                // {D026D1BA-D329-3ED8-B4B4-11BDDB8CA40D} becomes
                // SOFTWARE\Autodesk\UPI2\{D026D1BA-D329-3ED8-B4B4-11BDDB8CA40D}. An entry added to
                // this array as a full path would therefore end up with the prefix doubled.
                foreach (string guid in upiGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + guid);
                }

                // --- 第三部分：HKCU 主键清理 ---
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion30.0");
                // Both HKCU deletions act on the hive of the user running the process, so Inventor
                // settings stored in other profiles on the machine are left untouched.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2026");

                // --- 第二块：Uninstall 批量清理 ---
                string[] uninstallGuids = {   
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1414F4B7-D5C0-3FA7-BBF0-8107E2107198}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{18779D62-A621-34EE-80E3-588E8351BCC2}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0000-8103-CF3F3A09B77D}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{72749896-085C-4F69-9C30-59FF445391D1}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-3064-0001-0000-7107D70F3DB4}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-3064-0001-2052-7107D70F3DB4}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-3064-4EF1-0000-22D71E81877C}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
};
                // Unlike upiGuids, these entries are already full Uninstall paths, so each one is
                // passed to DeleteRegistryKey as it stands.
                foreach (string guid in uninstallGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, guid);
                }

                // --- 第三块：Installer UserData 批量清理 ---
                string[] installerGuids = {
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\078E702D7936E7147BDD27B0BF5E983A",
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1DCED64B46031FE40000227DE11878C7",
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746031000000017707DF0D34B",
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746031000022517707DF0D34B",
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\69894727C58096F4C90395FF4435191D",
    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82701900001830FCF3A3907BD7"
};
                // The six names match batch1 exactly, so each product is cleared from both
                // Classes\Installer\Products and the per-machine UserData tree.
                foreach (string guid in installerGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, guid);
                }


                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                if (updateProgress != null)
                    updateProgress(60);



                // 10. 清理软件用户配置信息文件
                string pLocalAppData = GetRegistryValue(
                    hive: RegistryHive.CurrentUser,
                    path: @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    valueName: "Local AppData",
                    logMessage: logMessage
                );

                // AppData and Local AppData are read separately because Inventor and DWG TrueView
                // keep folders under both. Each result goes through the same ?? "" guard before
                // Path.Combine as the shared stage.
                string pAppData = GetRegistryValue(
                    hive: RegistryHive.CurrentUser,
                    path: @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    valueName: "AppData",
                    logMessage: logMessage
                );
                // GenuineService.exe is killed before the Genuine Autodesk Service folders in
                // Local AppData and ProgramData are deleted, so the running process is not holding
                // files inside them.
                KillProcess("GenuineService.exe");

                // 随后执行删除逻辑
                DeleteDirectory(Path.Combine(pLocalAppData ?? "", @"Autodesk\DWG TrueView 2026 - English"));
                DeleteDirectory(Path.Combine(pLocalAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(pLocalAppData ?? "", @"Autodesk\Inventor 2026"));
                DeleteDirectory(Path.Combine(pAppData ?? "", @"Autodesk\DWG TrueView 2026 - English"));
                DeleteDirectory(Path.Combine(pAppData ?? "", @"Autodesk\Inventor 2026"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                if (updateProgress != null)
                    updateProgress(70);

                // 11. 清理程序数据残留文件 (删除 ProgramData 及特定的 Common Files)
                DeleteDirectory(@"C:\ProgramData\Autodesk\DWG TrueView 2026 - English");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2026");
                // The uninstaller folder name carries the Simplified Chinese language suffix, so
                // only that language package is matched. An install in another language would keep
                // its uninstaller folder.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Inventor Professional 2026 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2026");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2026");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2026");


                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                if (updateProgress != null)
                    updateProgress(80);

                // 12. 清理公共文档残留 (Public Documents)
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2026");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2026");


                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理公共文档残留");

                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // The message names only the whole 2026 run. Which stage failed has to be inferred
                // from the last stage line that was logged before it.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Inventor 2026 异常：{ex.Message}");
            }

        }


        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2025 and
        /// 2026: RegistryVersion29.0 and 30.0 give 31.0, and ObjectDBX goes with AutoCAD 2027 to R25.2.
        /// Component codes that cannot be derived that way are not listed.
        /// </summary>
        private void CleanInventor2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The release is described as data rather than inline calls. Processes, InstallDirs,
            // StartMenu, Shortcuts, MachineKeys, UserKeys, UserDirs and DataDirs group the same
            // kinds of residue the 2026 method handles step by step. InstallDirs pairs a registry
            // path with the value that names a folder. UserDirs pairs a Shell Folders value name
            // such as Local AppData with a subpath, matching the GetRegistryValue and Path.Combine
            // pairs used for 2026. Both InstallDirs keys also appear in MachineKeys; in the 2026
            // method that pairing requires reading the values before the keys are deleted. No
            // services, UPI2 or Uninstall entries are given, and cleanSharedComponents is passed
            // straight through.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoDesk Inventor 2027",
                Processes = { "GenuineService.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Autodesk\Inventor\RegistryVersion31.0", "InstallLocation"),
                    (@"SOFTWARE\Autodesk\DesktopContent2027", "InstallLocation")
                },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2027" },
                Shortcuts = { @"C:\Users\Public\Desktop\Autodesk Inventor Professional 2027.lnk" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\CatalogBrowserAddin2027",
                    @"SOFTWARE\Autodesk\DesktopContent2027",
                    @"SOFTWARE\Autodesk\Extensions\2027",
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion31.0",
                    @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion31.0",
                    @"SOFTWARE\Autodesk\ObjectDBX\R25.2"
                },
                UserKeys = { @"SOFTWARE\Autodesk\Inventor\RegistryVersion31.0", @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2027" },
                UserDirs = { ("Local AppData", @"Autodesk\Inventor 2027"), ("AppData", @"Autodesk\Inventor 2027") },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\Inventor 2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk Inventor Professional 2027 - 简体中文 (Simplified Chinese)",
                    @"C:\Program Files\Common Files\Autodesk Shared\Extensions 2027",
                    @"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2027",
                    @"C:\Users\Public\Documents\Autodesk\Inventor 2027",
                    @"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2027"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }

}

/*
 * Removes an Inventor 2021 installation from Windows. It stops the related services and processes,
 * then deletes registry keys, folders and shortcut files in a fixed order. Progress and
 * timestamped log lines go out through two optional delegates. The work is done through helper
 * members of the partial InventorCleaner class (StopService, KillProcess, DeleteRegistryKey,
 * DeleteDirectory, DeleteFile, GetRegistryValue) and through CleanerHelpers.GetCurrentUserSid. The
 * shared-component pass has its own try, so an exception there is logged and the main steps still
 * run. Folder roots read from the registry in step 5 are reused in step 6, so those steps must
 * keep their order.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        #region Inventor 2021 清理
        /// <summary>
        /// Removes one Inventor 2021 installation in seven logged steps. With cleanSharedComponents
        /// set, it first removes the shared sign-in, ODIS and licensing parts. Progress is reported
        /// as 10, 20, 30, 40, 60, 70, 80 and then 100. The outer try means any exception stops all
        /// remaining steps. Only its message is logged, and progress stays at the last value
        /// reported.
        /// </summary>
        private void CleanInventor2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        { try { 
                  // Every log line starts with the local time as [HH:mm:ss], for example
                  // "[14:05:09] ...".
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2021", DateTime.Now)); }
                  // Progress 10 is reported before the optional shared pass. A caller therefore
                  // sees 10 whether or not shared components are cleaned, and the next report, 20,
                  // comes only after step 1.
                  if (updateProgress != null) { updateProgress.Invoke(10); }
                  // 深度清理共享组件
                  if (cleanSharedComponents) { try { 
                  // The service and its processes are stopped before their folders are removed,
                  // because running executables and open files would block deletion.
                  StopService("Autodesk Access Service Host");
                  // Processes are ended by image name with the .exe suffix included. All of the
                  // sign-in executables are ended before the AdSSO, AdODIS and AdskIdentityManager
                  // folders are deleted further down in this pass.
                  KillProcess("AdSSO.exe"); KillProcess("AdskAccessCore.exe"); KillProcess("AdskAccessUIHost.exe");
                  KillProcess("ADPClientService.exe"); KillProcess("AdskAccessServiceHost.exe"); KillProcess("AdskAccessService.exe");
                  // AdskIdentityManager.exe is ended here, ahead of the deletion of the Program
                  // Files\Autodesk\AdskIdentityManager folder and the name-keyed Identity Manager
                  // Uninstall entry below.
                  KillProcess("AdskIdentityManager.exe");
                  // Each product appears in up to three places. The UPI2 and Uninstall keys use
                  // the braced product code. The Installer\Products and UserData keys use the
                  // packed form of the same code.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                  // Several braced codes in this pass show up both as a UPI2 key and as an
                  // Uninstall key. For example, {7F0FE09D-...} and {951BB060-...} are removed
                  // again under Uninstall a few lines down. Each location is a separate
                  // DeleteRegistryKey call.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                  // The packed form of this code is removed under Installer\Products and UserData
                  // below. If the braced code changes, the packed strings must be rebuilt to
                  // match, or those keys are no longer hit.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{951BB060-1350-4C93-BD83-D966C51D4005}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{5153510A-9F66-4E50-AFF3-2DA86A105F7E}");
                  // The packed form of {951BB060-1350-4C93-BD83-D966C51D4005} from the UPI2 and
                  // Uninstall keys. The first three groups are reversed character by character:
                  // 951BB060 becomes 060BB159, 1350 becomes 0531 and 4C93 becomes 39C4. The last
                  // two groups have each character pair swapped: BD83 becomes DB38 and
                  // D966C51D4005 becomes 9D665CD10450.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\060BB159053139C4DB389D665CD10450");
                  // Packed form of {7F0FE09D-E25D-4C59-A1AA-DB17153FC353}. D90EF0F7, D52E and 95C4
                  // come from reversing the first three groups. 1AAA and BD7151F33C35 come from
                  // swapping each character pair in the last two groups.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\D90EF0F7D52E95C41AAABD7151F33C35");
                  // Unpacks to {EBB635B6-DE80-4DEA-8594-5F6E7F3E6BED}. Its Uninstall key is
                  // removed a few lines below, so this product is cleared from the Installer
                  // Products, UserData and Uninstall branches.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\6B536BBE08EDAED45849F5E6F7E3B6DE");
                  // S-1-5-18 is the LocalSystem SID, under which Windows Installer records
                  // per-machine installs. The packed codes match the Classes\Installer\Products
                  // keys above.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D90EF0F7D52E95C41AAABD7151F33C35");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\060BB159053139C4DB389D665CD10450");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6B536BBE08EDAED45849F5E6F7E3B6DE");
                  // Braced Uninstall entries for products whose packed codes were removed above.
                  // {EBB635B6-...} has no UPI2 key in this pass.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EBB635B6-DE80-4DEA-8594-5F6E7F3E6BED}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{951BB060-1350-4C93-BD83-D966C51D4005}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                  // Uninstall entries can be keyed by a plain display name instead of a braced
                  // code. This one matches only by that exact name.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Identity Manager");
                  // The Program Files and ProgramData paths in this method are literal and start
                  // with C:. An install on another drive, or a relocated ProgramData, is not
                  // reached by these lines.
                  DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk AdSSO");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\AdSSO");
                  DeleteDirectory("C:\\Program Files\\Autodesk\\AdODIS");
                  DeleteDirectory("C:\\Program Files\\Autodesk\\AdskIdentityManager");
                  // This is the 64-bit Common Files folder. The x86 Common Files folders further
                  // down are separate paths and are deleted separately.
                  DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk\\AdpDesktopSDK");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\ODIS");
                  DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Access");
                  // The ODIS registry key is removed after its two ProgramData and Program Files
                  // folders, but nothing in this method reads the key, so that order does not
                  // matter here.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ODIS");
                  // Unpacks to {8C559572-4A10-43C2-9346-6E7C7E012487}. 275955C8 reversed gives
                  // 8C559572, 01A4 gives 4A10, 2C34 gives 43C2, and swapping pairs turns 3964 into
                  // 9346 and E6C7E7104278 into 6E7C7E012487.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\275955C801A42C343964E6C7E7104278");
                  // Unpacks to {AD6312B6-3056-460A-833F-02654FAC5FCE}. The next line unpacks to
                  // {EFC36459-CD89-44F3-BA04-B7C5804199AF}. Both braced forms are removed under
                  // WOW6432Node Uninstall below.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\6B2136DA6503A06438F32056F4CAF5EC");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\95463CFE98DC3F44AB407B5C081499FA");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\275955C801A42C343964E6C7E7104278");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6B2136DA6503A06438F32056F4CAF5EC");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\95463CFE98DC3F44AB407B5C081499FA");
                  // These paths name the WOW6432Node branch directly, where entries for 32-bit
                  // installers are kept.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8C559572-4A10-43C2-9346-6E7C7E012487}");
                  // The three WOW6432Node Uninstall keys here are the braced forms of the three
                  // packed codes 275955C8..., 6B2136DA... and 95463CFE... removed above. Together
                  // they clear each product from all three branches.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AD6312B6-3056-460A-833F-02654FAC5FCE}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EFC36459-CD89-44F3-BA04-B7C5804199AF}");
                  // {8C559572-...} is also registered under Autodesk\Installer\SharedComponents.
                  // This is the only key in that branch that this method removes.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\{8C559572-4A10-43C2-9346-6E7C7E012487}");
                  // Only the 2021 subfolders under Materials and Textures are removed. Material
                  // libraries for other years stay in place.
                  DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\2021");
                  DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021Base");
                  DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021Low");
                  // The licensing service and agent are stopped just before their two folders are
                  // deleted, for the same reason as the sign-in service above.
                  StopService("AdskLicensingService");
                  KillProcess("AdskLicensingAgent.exe");
                  // Licensing data sits in two places, Program Files (x86) Common Files and
                  // ProgramData. Both folders are deleted after the agent process is ended.
                  DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AdskLicensing");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\AdskLicensingService");
                  // This message is logged only if every call in the pass returned normally. On an
                  // exception the catch below logs its message instead, so the log shows one or
                  // the other.
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理 2021 共享组件", DateTime.Now)); }
                  } catch (Exception exShared) { if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, exShared.Message)); } } }
                  // ========== 任务1: 删除软件安装目录 (读取注册表运行时路径) ==========
                  string inventorInstallDir = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion25.0", "InstallLocation", logMessage);
                  // These processes are ended before the Desktop App folder and the install
                  // directory are deleted, so that no running executable holds files inside them.
                  KillProcess("mitsijm.exe");
                  // AdAppMgrSvc is stopped as a service, and two lines down its executable name is
                  // also passed to KillProcess. Both happen before the Desktop App folder is
                  // deleted.
                  StopService("AdAppMgrSvc");
                  KillProcess("AutodeskDesktopApp.exe");
                  KillProcess("AdAppMgrSvc.exe");
                  KillProcess("GenuineService.exe");
                  DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                  // inventorInstallDir is whatever GetRegistryValue returned for InstallLocation.
                  // It is passed on without a check, and the same value is echoed in the log line
                  // after the TrueView deletion.
                  DeleteDirectory(inventorInstallDir);
                  // The TrueView location is read and used before step 4 deletes the DWG
                  // TrueView\R19 key that holds it.
                  DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\DWG TrueView\\R19\\dwgviewr-4101:409", "Location", logMessage));
                  // Only the Inventor directory appears in this message. The TrueView location
                  // deleted just above is not logged.
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, inventorInstallDir)); }
                  if (updateProgress != null) { updateProgress.Invoke(20); }
                  // ========== 任务2: 清理桌面和开始菜单图标 (公共路径) ==========
                  DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 桌面应用程序");
                  // The Start menu folders and desktop shortcuts are the all-users copies under
                  // ProgramData and Public. Per-user shortcuts are not touched here.
                  DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Inventor 2021");
                  // Start menu folder names carry the release year and a language suffix and are
                  // matched literally. Another folder name is not touched.
                  DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\DWG TrueView 2021 - English");
                  DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Licensing");
                  // Desktop shortcuts are single .lnk files, so DeleteFile is used here rather
                  // than DeleteDirectory.
                  DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Inventor Professional 2021.lnk");
                  DeleteFile("C:\\Users\\Public\\Desktop\\DWG TrueView 2021 - English.lnk");
                  DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk 桌面应用程序.lnk");
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now)); }
                  if (updateProgress != null) { updateProgress.Invoke(30); }
                  // ========== 任务3: 清理软件主程序相关的注册表项 (ProductCode GUID块) ==========
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\0E617BB012020120000090D72C3F45FD");
                  // Unpacks to {CDCC6F31-2021-4900-8E9B-D562B70697B6}, which is also removed under
                  // UPI2 and Uninstall in step 4.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\13F6CCDC12020094E8B95D267B60796B");
                  // This code and the next share every group except the fourth (0000 and 0225 in
                  // packed form). They unpack to {7F4DD591-2564-0001-0000-...} and
                  // {7F4DD591-2564-0001-2052-...}.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746521000000017707DF0D34B");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746521000022517707DF0D34B");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\1DCED64B46521FE40000227DE11878C7");
                  // Unpacks to {FC772454-BB19-0000-0601-44B459520227}. Only its Uninstall key is
                  // removed in step 4, with no UPI2 key.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\454277CF91BB00006010444B95252072");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\806CFA3B118D3000702012BF524BD8E6");
                  // These three share the first group and the last group, FEE98B82 and
                  // FCF3A3907BD7, which unpack to 28B89EEF and CF3F3A09B77D. They differ only in
                  // the middle groups, matching the three {28B89EEF-...} keys in step 4.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82701400001720FCF3A3907BD7");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82701440801820FCF3A3907BD7");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82821490401000FCF3A3907BD7");
                  // The same ten packed codes are removed again under UserData S-1-5-18 near the
                  // end of step 4. Keeping both lists in step means neither branch keeps a stale
                  // product entry.
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now)); }
                  if (updateProgress != null) { updateProgress.Invoke(40); }
                  // ========== 任务4: 清理软件安装位置相关的注册表项 ==========
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk Desktop App");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\CatalogBrowserAddin2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\DesktopContent2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\DWG TrueView\\R19");
                  // This key and several below carry version labels other than 2021, such as
                  // Extensions\2020, ObjectDBX\R24.0 and RSA Engine\33.5. They are matched by
                  // these exact labels.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Extensions\\2020");
                  // This deletes the key that step 1 read InstallLocation from, so step 1 must
                  // stay ahead of step 4.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion25.0");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor Read-only Mode\\RegistryVersion25.0");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor Server DWG TrueView 2021 - English");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Moldflow MITSI\\2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ObjectDBX\\R24.0");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\RevitEngine\\2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Rx_Inventor\\2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Structural\\RSA Engine\\33.5");
                  // These UPI2 keys use the braced forms of the packed codes from step 3. Only
                  // {B3AFC608-...}, {B46DECD1-...} and {FC772454-...} among those codes have no
                  // UPI2 key here.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{0BB716E0-2021-0210-0000-097DC2F354DF}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-4107-0000-7102-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-4107-0804-8102-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-4128-0409-0100-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7F4DD591-2564-0001-0000-7107D70F3DB4}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7F4DD591-2564-0001-2052-7107D70F3DB4}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{CDCC6F31-2021-4900-8E9B-D562B70697B6}");
                  // CurrentUser keys are removed only for the account running the cleaner. Other
                  // profiles keep theirs.
                  DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\DWG TrueView\\R19");
                  // Same subkey name as the LocalMachine key deleted earlier in this step. The two
                  // hives are separate, so each needs its own call.
                  DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion25.0");
                  DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Electrical Catalog Browser 2021");
                  DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Rx_Inventor\\2021");
                  // The Uninstall list covers all seven UPI2 codes above plus the three step-3
                  // products without a UPI2 key, ten braced codes in all.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0BB716E0-2021-0210-0000-097DC2F354DF}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-4107-0000-7102-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-4107-0804-8102-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-4128-0409-0100-CF3F3A09B77D}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2564-0001-0000-7107D70F3DB4}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2564-0001-2052-7107D70F3DB4}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B3AFC608-D811-0003-0702-21FB25B48D6E}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B46DECD1-2564-4EF1-0000-22D71E81877C}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CDCC6F31-2021-4900-8E9B-D562B70697B6}");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{FC772454-BB19-0000-0601-44B459520227}");
                  // Entries keyed by display name include a version or language in the name, for
                  // example "6.01.0" or "简体中文 (Simplified Chinese)". Only those exact names match.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop Connect Service 6.01.0");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Guided Tutorial Plugin 7.02.0");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Content Center Libraries 2021 (Desktop Content)");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Electrical Catalog Browser 2021 - 简体中文 (Simplified Chinese)");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Professional 2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Interoperability for Inventor 2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Unit Schemas 2021");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DWG TrueView 2021 - English");
                  // This Uninstall entry is paired with the per-user UserData key removed at the
                  // end of this step.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
                  // The Desktop App Uninstall entry lives under WOW6432Node, while the Desktop App
                  // key removed at the start of this step is under plain SOFTWARE\Autodesk.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App");
                  // These ten UserData keys are the same packed codes, in the same order, as the
                  // Installer\Products keys in step 3.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0E617BB012020120000090D72C3F45FD");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\13F6CCDC12020094E8B95D267B60796B");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746521000000017707DF0D34B");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746521000022517707DF0D34B");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1DCED64B46521FE40000227DE11878C7");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\454277CF91BB00006010444B95252072");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\806CFA3B118D3000702012BF524BD8E6");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82701400001720FCF3A3907BD7");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82701440801820FCF3A3907BD7");
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82821490401000FCF3A3907BD7");
                  // This product is registered under a user SID rather than S-1-5-18, so the key
                  // path is built from CleanerHelpers.GetCurrentUserSid. The packed code
                  // 42600A459FE32A94299A2744AEDD2021 unpacks to
                  // {54A00624-3EF9-49A2-92A9-7244EADD0212}.
                  DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + CleanerHelpers.GetCurrentUserSid() + "\\Products\\42600A459FE32A94299A2744AEDD2021");
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now)); }
                  // Progress goes from 40 to 60 here. This is one of two 20-point jumps; the other
                  // is the final 80 to 100.
                  if (updateProgress != null) { updateProgress.Invoke(60); }
                  // ========== 任务5: 清理软件用户配置信息文件 (读取注册表运行时路径 + 当前用户目录) ==========
                  string localAppData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                  // Both roots come from the current user's Shell Folders values. They therefore
                  // point into the profile of the account running the cleaner, not into other
                  // users' profiles.
                  string appData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);
                  // The last segment of this folder name is used exactly as written.
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Autodesk,_Inc\\DefaultDomain_Path_3zfiew2243sqk2wjui22uaz5ufyoz0zp"));
                  // If a Shell Folders value is null, the ?? turns it into an empty string, and
                  // Path.Combine then returns only the relative part, for example
                  // "Autodesk\Autodesk Desktop App".
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Autodesk\\Autodesk Desktop App"));
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Autodesk\\DWG TrueView 2021 - English"));
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Autodesk\\Genuine Autodesk Service"));
                  // Inventor 2021 data is removed from both Local AppData here and Roaming AppData
                  // three lines down. These are two different roots with the same relative path.
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Autodesk\\Inventor 2021"));
                  DeleteDirectory(Path.Combine((appData ?? ""), "Autodesk\\Autodesk Desktop App"));
                  DeleteDirectory(Path.Combine((appData ?? ""), "Autodesk\\DWG TrueView 2021 - English"));
                  DeleteDirectory(Path.Combine((appData ?? ""), "Autodesk\\Inventor 2021"));
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now)); }
                  if (updateProgress != null) { updateProgress.Invoke(70); }
                  // ========== 任务6: 清理软件主程序相关文件残留 ==========
                  DeleteDirectory(Path.Combine((localAppData ?? ""), "Programs\\Autodesk\\Genuine Service"));
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\DWG TrueView 2021 - English");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.07");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor 2021");
                  DeleteDirectory("C:\\ProgramData\\Autodesk\\Revit Steel Connections 2021");
                  // This folder name carries a 2020Q4 label rather than 2021. It is matched
                  // exactly as written, like the Extensions 2020 folder on the next line.
                  DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Autodesk Robot Structural Analysis Engine 2020Q4");
                  DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Extensions 2020");
                  DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Interoperability for Inventor 2021");
                  DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Schemas 2021");
                  // The Desktop App folder was already targeted in step 1. This repeats the same
                  // path after the later steps have run.
                  DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now)); }
                  // Progress 80 is reported before the public documents step. If step 7 throws,
                  // the bar stays at 80.
                  if (updateProgress != null) { updateProgress.Invoke(80); }
                  // ========== 任务7: 清理软件工作数据残留 (公共路径) ==========
                  DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor 2021");
                  // Only the all-users copies under Public Documents are removed. Per-user
                  // Documents folders are not touched by this method.
                  DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor Electrical Library 2021");
                  DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\DWG TrueView 2021 - English");
                  // The final log line is written before progress reaches 100, so a listener sees
                  // the step 7 message before the completion report.
                  if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理公共文档残留", DateTime.Now)); }
                  // Progress reaches 100 only when every step has run without an exception.
                  if (updateProgress != null) { updateProgress.Invoke(100); }
                  } catch (Exception ex) { if (logMessage != null) { logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2021 异常：{1}", DateTime.Now, ex.Message)); } } }
        #endregion
    }
}

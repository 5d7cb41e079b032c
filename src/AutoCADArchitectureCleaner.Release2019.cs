/*
 * Removes what a 2019 architecture CAD install leaves behind, along with its companion scan, photo
 * and desktop apps: install folders found through registry values, Start-menu and public desktop
 * shortcuts, file-class keys, Windows Installer product records, uninstall entries, per-user
 * settings and data folders. CleanAutoCADArchitecture2019 runs twelve numbered steps in a fixed
 * order. It reports progress rising from 10 to 100 through updateProgress and writes a timestamped
 * message through logMessage after most steps; either delegate may be null. The optional
 * shared-component step runs only when cleanSharedComponents is true, inside its own try block.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
/// <summary>
/// AutoCAD Architecture 全版本静音卸载清理器
/// </summary>
public partial class AutoCADArchitectureCleaner : ICleaner
{
/// <summary>
/// The method reads three install locations and two shell-folder paths from the registry; every
/// other path and key it passes to the delete helpers is written out in full, so the method itself
/// only decides order, the shared-component switch and progress.
/// </summary>
private void CleanAutoCADArchitecture2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
{
// Any exception that escapes a step jumps to the outer catch, which skips every later step for
// this run but still reports 100 so the caller's progress completes.
try
{
// ✅ 先输出版本头
if (logMessage != null)
logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2019");

// 1. 清理安装路径文件夹
if (updateProgress != null) updateProgress.Invoke(10);
// Install folders are read before steps 6 and 7 delete the branches holding these values; read
// later, they would come back empty and the folders would stay.
string mainPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2004:804", "AcadLocation", logMessage);
// A missing value skips the folder, and a path that IsRootDirectory reports as a root never
// reaches DeleteDirectory.
if (!string.IsNullOrEmpty(mainPath) && !IsRootDirectory(mainPath)) DeleteDirectory(mainPath);

string reCapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage);
if (!string.IsNullOrEmpty(reCapPath) && !IsRootDirectory(reCapPath)) DeleteDirectory(reCapPath);

string rePhotoPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific", "InstallLocation", logMessage);
if (!string.IsNullOrEmpty(rePhotoPath) && !IsRootDirectory(rePhotoPath)) DeleteDirectory(rePhotoPath);

// Written only when mainPath was read; the two companion folders above get no message of their
// own.
if (!string.IsNullOrEmpty(mainPath) && logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{mainPath}");
if (updateProgress != null) updateProgress.Invoke(20);

// 2. 清理开始菜单快捷方式
DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2019 - 简体中文 (Simplified Chinese)");
// These Start-menu folders and the desktop links below sit under the all-users ProgramData and
// Public profile, so per-user copies of shortcuts are not touched.
DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
if (updateProgress != null) updateProgress.Invoke(30);

// 3. 清理桌面快捷图标
DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2019 (美国公制) - 简体中文 (Simplified Chinese).lnk");
DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
if (updateProgress != null) updateProgress.Invoke(40);

// 4. 清理关联协议标识符 (DWG 关联 acad.2004.804)
DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.2004.804");
DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23");
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
if (updateProgress != null) updateProgress.Invoke(50);

// 5. 清理 MSI 底层组件库
string[] installerClassesKeys = {
@"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0",
@"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE",
@"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70",
@"SOFTWARE\Classes\Installer\Products\C83CB8444562DC84BB345FA97358A4E3",
@"SOFTWARE\Classes\Installer\Products\FEE98B82100200001020FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82100240801120FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400200001020FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400200001320FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400200001420FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400200001520FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400240801120FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400240801220FCF3A3907BD7",
@"SOFTWARE\Classes\Installer\Products\FEE98B82400240801420FCF3A3907BD7"
};
// Thirteen product codes are listed; with cleanSharedComponents false the loop deletes twelve,
// because the one matched by EndsWith is skipped.
foreach(string key in installerClassesKeys)
{
// The shared component's record is left to step 12, which runs only when cleanSharedComponents is true.
if (!cleanSharedComponents && key.EndsWith("01D6D35F57A793A4C8353A8D557C5CA0", StringComparison.OrdinalIgnoreCase)) continue;
DeleteRegistryKey(RegistryHive.LocalMachine, key);
}
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
if (updateProgress != null) updateProgress.Invoke(60);

// 6. 清理注册表用户残留 (HKCU / HKLM 软件节点)
string[] softwareHives = {
@"SOFTWARE\Autodesk\AutoCAD\R23.0",
@"SOFTWARE\Autodesk\AutoCAD Architecture 2019 - 简体中文 (Simplified Chinese)",
@"SOFTWARE\Autodesk\Autodesk Content Browser\81",
@"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019",
@"SOFTWARE\Autodesk\Autodesk ReCap 360",
@"SOFTWARE\Autodesk\Autodesk ReCap Photo",
@"SOFTWARE\Autodesk\Autodesk Desktop App"
};
foreach(string key in softwareHives) DeleteRegistryKey(RegistryHive.LocalMachine, key);

// The per-user list is the machine list minus the product's own branch and the desktop-app branch,
// and it reaches only the hive of the account running this process.
string[] hkcuHives = {
@"SOFTWARE\Autodesk\AutoCAD\R23.0",
@"SOFTWARE\Autodesk\Autodesk Content Browser\81",
@"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019",
@"SOFTWARE\Autodesk\Autodesk ReCap 360",
@"SOFTWARE\Autodesk\Autodesk ReCap Photo"
};
foreach(string key in hkcuHives) DeleteRegistryKey(RegistryHive.CurrentUser, key);

// 7. 清理卸载项路径
string[] uninstallHives = {
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-0102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-3102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-4102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0804-1102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0804-2102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0804-4102-CF3F3A09B77D}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2019 - 简体中文 (Simplified Chinese)",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap Photo"
};
foreach(string uninstallKey in uninstallHives) DeleteRegistryKey(RegistryHive.LocalMachine, uninstallKey);

// These paths name WOW6432Node directly, the branch where uninstall entries from 32-bit installers
// are kept on 64-bit Windows.
string[] wow64UninstallHives = {
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{448BC38C-2654-48CD-BB43-F59A37854A3E}",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{79F5747D-A961-4CCD-88B0-41F004D79AEB}",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C1BF29A7-2D9E-4E8D-A3C1-02F6B20B8AB7}",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
};
foreach(string uninstallKey in wow64UninstallHives) DeleteRegistryKey(RegistryHive.LocalMachine, uninstallKey);

// 8. 清理数据及产品的详细信息库
string[] userDataProducts = {
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C83CB8444562DC84BB345FA97358A4E3",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001020FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801120FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001020FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001320FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001420FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001520FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400240801120FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400240801220FCF3A3907BD7",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400240801420FCF3A3907BD7"
};
// These twelve codes match step 5's list without the shared one; S-1-5-18 is the LocalSystem
// account, and the shared code's record under it is removed only in step 12.
foreach(string udKey in userDataProducts) DeleteRegistryKey(RegistryHive.LocalMachine, udKey);

// 当前用户 SID 下的安装信息
string currentSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
// When the identity has no User SID the fallback gives an empty string, and both per-user
// installer keys are skipped rather than built with an empty segment.
if (!string.IsNullOrEmpty(currentSid))
{
// The same two codes are cleared again in the current user's Installer Products and Features lists
// below, so a per-user install loses its records in all three places.
DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B");
DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\D7475F97169ADCC4880B140F407DA9BE");
}

string[] hkcuInstallerProducts = {
@"SOFTWARE\Microsoft\Installer\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
@"SOFTWARE\Microsoft\Installer\Products\D7475F97169ADCC4880B140F407DA9BE"
};
foreach(string key in hkcuInstallerProducts) DeleteRegistryKey(RegistryHive.CurrentUser, key);

string[] hkcuFeatures = {
@"SOFTWARE\Microsoft\Installer\Features\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
@"SOFTWARE\Microsoft\Installer\Features\D7475F97169ADCC4880B140F407DA9BE"
};
foreach(string key in hkcuFeatures) DeleteRegistryKey(RegistryHive.CurrentUser, key);

if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
if (updateProgress != null) updateProgress.Invoke(70);

// 9. 清理服务、缓存文件夹及进程
KillProcess("AdAppMgrSvc.exe");
// The processes are ended before the data and program folders below are deleted, so files they
// hold open do not stop the deletion.
KillProcess("AutodeskDesktopApp.exe");

// Shell Folders holds the current user's resolved Local AppData and AppData paths; other profiles
// on the machine are not visited.
string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

// The ?? string.Empty fallback keeps Path.Combine from throwing ArgumentNullException when a
// shell-folder value could not be read.
DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ACA 2019"));
DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ACA 2019"));
DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2019 2019"));
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
if (updateProgress != null) updateProgress.Invoke(80);

// 10. 清理全局公共数据残留目录
DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2019");
DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2019");
DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App"); // 彻底铲除 AppManager
DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
if (updateProgress != null) updateProgress.Invoke(90);

// 11. 清理公用文档及其它项
DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2019");
// Progress moves only to 95 here, leaving the final mark to be sent once the optional shared step
// has run or been skipped.
if (updateProgress != null) updateProgress.Invoke(95);

// 12. 清理 2019 专属共享组件
if (cleanSharedComponents)
{
// Reached only when the caller asks for shared components; otherwise progress goes straight from
// 95 to 100.
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2019版本共享组件");
// This inner try stops a shared-component failure from reaching the outer catch, so it gets its
// own log line and the final 100 is still reported afterwards.
try
{
// 清理共享组件主注册表
string[] shared2019Keys = {
@"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B",
@"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F",
@"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0"
};
// The third code is the one step 5 skipped; this is where it is removed together with its S-1-5-18
// record below.
foreach(string key in shared2019Keys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

// 清理共享组件的安装信息及卸载项节点
string[] shared2019UserData = {
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F"
};
foreach(string key in shared2019UserData) DeleteRegistryKey(RegistryHive.LocalMachine, key);

string[] uninstallSharedKeys = {
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}"
};
// One entry is in the native uninstall branch and two are under WOW6432Node, so both registry
// branches are visited.
foreach(string key in uninstallSharedKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

// 清理共享组件材质库残留文件夹
DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
// Only the 2019 material library and its UPI2019Base texture folder are removed; other year
// folders under the same Materials directory are left.
DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2019版本共享组件");
}
catch (Exception ex)
{
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
}
}
// Reached after the shared step has run or been skipped, so a normal run and the outer catch both
// end with 100.
if (updateProgress != null) updateProgress.Invoke(100);
}
catch (Exception ex)
{
// Only ex.Message is logged, so the failing step and stack trace are not recorded, and work
// already done by earlier steps is kept.
if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2019 异常：{ex.Message}");
if (updateProgress != null) updateProgress.Invoke(100);
}
}
}
}

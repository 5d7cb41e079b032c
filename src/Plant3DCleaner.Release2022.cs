/*
 * Removes what the 2022 release leaves behind on one machine, as one partial method of
 * Plant3DCleaner that works through a fixed sequence: install directory, Start Menu folder and
 * desktop shortcut, file-type keys, Windows Installer product and uninstall records, per-user
 * installer data, profile folders and ProgramData folders. Each stage calls the class's process,
 * file and registry helpers, then writes a timestamped line through logMessage and raises
 * updateProgress by ten. Both callbacks are invoked with null-conditional calls, so a caller may
 * pass null for either. The cleanSharedComponents flag gates only the SharedComponents registry
 * pass, and every other step runs whether it is set or not.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Plant3D 专用清理器
    /// </summary>
    public partial class Plant3DCleaner : ICleaner
    {
        /// <summary>
        /// Plant3D 2022 专用清理逻辑
        /// </summary>
        private void CleanPlant3D2022(UpdateProgressDelegate? updateProgress, LogMessageDelegate? logMessage, bool cleanSharedComponents)
        {
            // One try wraps every stage, so if a helper throws, all later stages are skipped and
            // only the catch below runs.
            try
            {
                // Every log line uses the same 24-hour prefix, so a message sent at 2:05:09 PM
                // reads "[14:05:09] ..." followed by the text.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2022");
                updateProgress?.Invoke(10);

                // 读取主程序安装路径并删除
                string? mainInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5117:804", "AcadLocation", logMessage);
                // A null or empty lookup result skips the deletion, and IsRootDirectory keeps any
                // value it classifies as a root away from DeleteDirectory. Progress still moves to
                // 20 on the skip path.
                if (!string.IsNullOrEmpty(mainInstallPath) && !IsRootDirectory(mainInstallPath))
                {
                    // The path is read from the R24.1 key before that key is deleted further down,
                    // so this read has to come first or the install directory could no longer be
                    // found.
                    DeleteDirectory(mainInstallPath);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{mainInstallPath}");
                }
                updateProgress?.Invoke(20);

                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2022 - 简体中文 (Simplified Chinese)");
                // Both processes are ended here, before the profile and ProgramData folders are
                // removed near the end of the method.
                KillProcess("GenuineService.exe");
                KillProcess("AdSSO.exe");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 删除桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2022 - 简体中文 (Simplified Chinese).lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // 清理文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.5117.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // 清理注册表关联信息
                string[] regKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\B00ED61F7115E7D45A33A38A3D50934A",
                    @"SOFTWARE\Classes\Installer\Products\B1199ADA7115DC34F8C0F52CDD2C8F72",
                    @"SOFTWARE\Classes\Installer\Products\B58F45D97115F3E4D9647145B2C0D387",
                    @"SOFTWARE\Classes\Installer\Products\BB3168BC71156E24D8D484C605855D12",
                    @"SOFTWARE\Classes\Installer\Products\BD00677C71157814EAEF49AAEA6F61E6",
                    @"SOFTWARE\Classes\Installer\Products\969CFD8CE14270749AB3808C88122DB2",
                    @"SOFTWARE\Classes\Installer\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711500001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711540801220FCF3A3907BD7"
                };
                // The same 14 packed codes are used again for the UserData S-1-5-18 pass, so the
                // Products entries and their per-machine UserData entries are removed together.
                foreach (var key in regKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // 清理 AutoCAD 组件相关
                string[] upiKeys = new string[] { "{27401A23-9582-4E03-B9AE-5838C742CD2C}", "{28ED4ADA-569F-41AC-BBB0-99D1AC170D30}", "{30474DB6-622B-406E-BB68-16908685489D}", "{381C5989-BB2A-4E4B-A0FD-3EF0517BD335}", "{AA94B568-5901-4325-A780-5398A6303FF3}", "{C2E2DABC-98C8-3AFB-96FB-5B21106134BD}", "{C8DFC969-241E-4707-A93B-08C88821D22B}", "{CC6F5745-B06A-4B3C-8AFE-D0D1AE20CC83}" };
                // Each GUID is wrapped in braces and placed under the UPI2 key in LocalMachine,
                // giving eight deletions.
                foreach (var upiKey in upiKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{upiKey}");
                }
                // The first entry is the key that supplied the install path earlier, which is why
                // that read precedes this loop.
                string[] acadKeys = new string[] { @"SOFTWARE\Autodesk\AutoCAD\R24.1", @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0" };
                foreach (var acadKey in acadKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, acadKey);
                }
                // The same two subkey paths are removed a second time from CurrentUser, so
                // machine-wide and per-user settings go together.
                foreach (var acadKey in acadKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, acadKey);
                }

                // 删除卸载及组件记录
                string[] uninstallGuids = new string[] { "{28B89EEF-5101-0000-0102-CF3F3A09B77D}", "{28B89EEF-5101-0804-1102-CF3F3A09B77D}", "{28B89EEF-5117-0000-0102-CF3F3A09B77D}", "{28B89EEF-5117-0000-3102-CF3F3A09B77D}", "{28B89EEF-5117-0804-1102-CF3F3A09B77D}", "{28B89EEF-5117-0804-2102-CF3F3A09B77D}", "{304648F7-6C0B-340F-BDC2-4A73EC4AF36F}", "{9D54F85B-5117-4E3F-9D46-17542B0C3D78}", "{ADA9911B-5117-43CD-8F0C-5FC2DDC2F827}", "{C77600DB-5117-4187-AEFE-94AAAEF6166E}", "{CB8613BB-5117-42E6-8D4D-486C5058D521}", "{DDC115C0-5736-3D0F-BA45-5C493F8347AE}", "{F16DE00B-5117-4D7E-A533-3AA8D30539A4}", "{C8DFC969-241E-4707-A93B-08C88821D22B}", "{192B349F-C3F7-4BBE-B49E-00DD4BD28373}", "{1C66A0B0-784E-4777-97B3-93F843D1C8CF}", "{879EB006-4A55-4873-8BC5-2183B2B5E0F5}" };
                // Seventeen GUIDs are removed from the native Uninstall view. Several of them also
                // appear in sharedGuids, which targets a different key.
                foreach (var guid in uninstallGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{guid}");
                }
                string[] wow64Guids = new string[] { "{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}", "{46EA8955-D629-4B3E-AAF0-D136031D7C95}", "{9C2E49CB-F671-47EC-8093-CC1A8749A92A}" };
                // These three GUIDs are looked up only under WOW6432Node, the 32-bit registry
                // view, and not in the native Uninstall key.
                foreach (var guid in wow64Guids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{guid}");
                }
                string[] sharedGuids = new string[] { "{28B89EEF-5101-0000-0102-CF3F3A09B77D}", "{28B89EEF-5101-0804-1102-CF3F3A09B77D}", "{28B89EEF-5117-0000-0102-CF3F3A09B77D}", "{28B89EEF-5117-0000-3102-CF3F3A09B77D}", "{28B89EEF-5117-0804-1102-CF3F3A09B77D}", "{6256584F-B04B-41D4-8A59-44E70940C473}", "{9D54F85B-5117-4E3F-9D46-17542B0C3D78}", "{ADA9911B-5117-43CD-8F0C-5FC2DDC2F827}", "{B9F5BDED-021C-4926-8518-4FA7114B7040}", "{C77600DB-5117-4187-AEFE-94AAAEF6166E}", "{CB8613BB-5117-42E6-8D4D-486C5058D521}", "{F16DE00B-5117-4D7E-A533-3AA8D30539A4}" };
                // The array is built either way, but its twelve SharedComponents entries are
                // deleted only when the caller passes true.
                if (cleanSharedComponents)
                {
                    foreach (var guid in sharedGuids)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{guid}");
                    }
                }

                // 删除 Windows Installer UserData
                string[] s18Guids = new string[] { "600BE97855A43784B85C12382B5B0E5F", "969CFD8CE14270749AB3808C88122DB2", "B00ED61F7115E7D45A33A38A3D50934A", "B1199ADA7115DC34F8C0F52CDD2C8F72", "B58F45D97115F3E4D9647145B2C0D387", "BB3168BC71156E24D8D484C605855D12", "BD00677C71157814EAEF49AAEA6F61E6", "F7D9DDE3503EB5840A5EF7D6428A0739", "FEE98B82101500001020FCF3A3907BD7", "FEE98B82101540801120FCF3A3907BD7", "FEE98B82711500001020FCF3A3907BD7", "FEE98B82711500001320FCF3A3907BD7", "FEE98B82711540801120FCF3A3907BD7", "FEE98B82711540801220FCF3A3907BD7" };
                // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer keeps
                // data for per-machine installs.
                foreach (var guid in s18Guids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{guid}");
                }

                // The SID comes from the identity this process runs under. User can be null, and
                // the null-conditional access then leaves the string null.
                string? currentUserSid = WindowsIdentity.GetCurrent().User?.Value;
                // When no SID is available, the per-user UserData pass is skipped, but the
                // CurrentUser installer keys below are still deleted because they sit outside this
                // block.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These four packed codes also appear in currentUserInstallerKeys, so keep both lists
                    // in step.
                    string[] userGuids = new string[] { "0B0A66C1E4877774793B398F341D8CFC", "5598AE64926DE3B4AA0F1D6330D1C759", "BC94E2C9176FCE740839CCA178949AA2", "F943B2917F3CEBB44BE900DDB42D3837" };
                    foreach (var guid in userGuids)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\{guid}");
                    }
                }

                // Each of the four packed codes appears twice, once under Products and once under
                // Features, giving eight CurrentUser deletions.
                string[] currentUserInstallerKeys = new string[] { @"SOFTWARE\Microsoft\Installer\Products\0B0A66C1E4877774793B398F341D8CFC", @"SOFTWARE\Microsoft\Installer\Products\5598AE64926DE3B4AA0F1D6330D1C759", @"SOFTWARE\Microsoft\Installer\Products\BC94E2C9176FCE740839CCA178949AA2", @"SOFTWARE\Microsoft\Installer\Products\F943B2917F3CEBB44BE900DDB42D3837", @"SOFTWARE\Microsoft\Installer\Features\0B0A66C1E4877774793B398F341D8CFC", @"SOFTWARE\Microsoft\Installer\Features\5598AE64926DE3B4AA0F1D6330D1C759", @"SOFTWARE\Microsoft\Installer\Features\BC94E2C9176FCE740839CCA178949AA2", @"SOFTWARE\Microsoft\Installer\Features\F943B2917F3CEBB44BE900DDB42D3837" };
                foreach (var key in currentUserInstallerKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);

                // 清理配置文件目录
                string? localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folders come from the Shell Folders values of the current user. A missing
                // value is replaced with an empty string before Path.Combine, which throws
                // ArgumentNullException on a null argument.
                string? appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Three subfolders are removed under Local AppData and three under the roaming
                // AppData folder. The Desktop App folder is cleared in both.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2022"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2022"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2022"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                // 最后清理 ProgramData 数据残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2022");
                // Both ProgramData paths are fixed to the C: drive rather than read from the
                // environment.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(90);

                // No work happens between 90 and 100; the last report only marks completion.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a caller learns of a failure only
                // through logMessage. Progress is still set to 100, the same final value as a
                // successful run.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2022 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}

/*
 * Removes the folders, shortcuts, registry keys, services and processes that a 3ds Max 2026
 * install leaves on a Windows machine, as part of the partial MaxCleaner class. Its one method
 * runs a fixed series of numbered steps, each ending with a timestamped log line and a progress
 * value. It reads the few paths it needs (install folder, desktop, AppData folders) from the
 * registry before it deletes the keys that hold them. All real work goes through class helpers
 * such as GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey, StopService and
 * KillProcess. An optional last stage, chosen by a flag, also removes Autodesk components that the
 * step 9 log line calls shared.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Steps 1 to 8 always run, and step 9 runs only when cleanSharedComponents is true. Both
        /// callbacks may be null, because every call to them is guarded, so passing null just turns
        /// off logging or progress. Progress goes through 10, 20, 25, 30, 40, 50, 60, 70 and then
        /// 90, so with the flag false the value jumps from 70 straight to 90. The method never
        /// reports 100 and catches no exceptions, so any exception a helper lets through ends the
        /// run at that step.
        /// </summary>
        private void Clean3Dmax2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line uses the same pattern: {0:HH:mm:ss} formats DateTime.Now as a 24-hour
            // time such as 14:05:09, placed in front of the message text.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 3ds Max 2026 =====", DateTime.Now));

            // The install folder has to be read here, before the LocalMachine 3dsMax\28.0 key is
            // deleted later in this method. If that deletion moved earlier, installDir would be
            // null and the folder would stay on disk. A missing value shows in the log as the
            // fallback text rather than a blank.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\28.0", "Installdir", logMessage);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));
            if (updateProgress != null) updateProgress(10);

            // Deletion needs a non-empty path and a false answer from IsRootDirectory, so a value
            // that IsRootDirectory reports as a root never reaches DeleteDirectory. When the
            // folder is skipped, no step 2 log line is written, but progress still moves to 20.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installDir));
            }
            if (updateProgress != null) updateProgress(20);

            // Step 3 and the public desktop shortcut use fixed C: paths, so they only match
            // anything when Windows is on drive C.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2026");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress(25);

            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2026.lnk");
            // The current user's desktop path comes from the Explorer Shell Folders values. A
            // missing value becomes an empty string, because Path.Combine throws
            // ArgumentNullException on a null argument. The two shortcut names are then combined
            // with the empty string instead.
            string desktopPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            DeleteFile(Path.Combine(desktopPath ?? "", "3ds Max 2026 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(desktopPath ?? "", "3ds Max 2026.lnk"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            // Each entry is a full LocalMachine path whose last segment is an Installer product
            // key name. The loop below reuses that name under a second parent key, so every entry
            // must keep this exact layout.
            string[] productGuidsMain = {
                @"SOFTWARE\Classes\Installer\Products\05C2BE4F502E57445938EB6444747B91",
                @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                @"SOFTWARE\Classes\Installer\Products\0C3D64B001474B3469E520DE87FA7EBE",
                @"SOFTWARE\Classes\Installer\Products\63187CC147C8BA0438092251DDC7A312",
                @"SOFTWARE\Classes\Installer\Products\91486BDB778B25B4E9C1DA4A7E395CB2",
                @"SOFTWARE\Classes\Installer\Products\9A3AE5C27F7E9DF4DB7EC9DEB31C0173",
                @"SOFTWARE\Classes\Installer\Products\9C4EEA42E0430C9498CB78244C70D205",
                @"SOFTWARE\Classes\Installer\Products\9DD0E7BC0C21A53459C2CB36043E48E1",
                @"SOFTWARE\Classes\Installer\Products\C28EC89F7E98BA7449F3BF0BAA55C322",
                @"SOFTWARE\Classes\Installer\Products\C8D8C69D64ACA674F958883A16E978E2",
                @"SOFTWARE\Classes\Installer\Products\D4C7B028D8146FD46ABDA8E6783A3043",
                @"SOFTWARE\Classes\Installer\Products\D8288D6DBA98C3F40B04BE143B492597",
                @"SOFTWARE\Classes\Installer\Products\E58A7726B69CCAC4EA9BA4E9A7B21473",
                @"SOFTWARE\Classes\Installer\Products\E5FFB22BE5625A4449FACECA481E328F",
                @"SOFTWARE\Classes\Installer\Products\242BD86F46437404AAC70079DEB9DDBD",
                @"SOFTWARE\Classes\Installer\Products\671F94AA8098C5A48B8A2F7F4C2D0C94",
                @"SOFTWARE\Classes\Installer\Products\BC0B804DB8FFA2D459F3675B3C228A6A",
                @"SOFTWARE\Classes\Installer\Products\F2FCB6FA6941F394BA2ED860E008964F",
                @"SOFTWARE\Classes\Installer\Products\FC089857893B958458C2AC605DE3FA7A"
            };
            // Each entry removes two keys: the path itself, and the key of the same name under
            // UserData\S-1-5-18\Products. S-1-5-18 is the well-known LocalSystem SID, under which
            // Windows Installer records per-machine products.
            foreach (string regPath in productGuidsMain)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                // Splitting on backslashes leaves the key name as the last part. For the first
                // entry the five parts are SOFTWARE, Classes, Installer, Products and
                // 05C2BE4F502E57445938EB6444747B91, so guid becomes that last string.
                string[] parts = regPath.Split('\\');
                string guid = parts[parts.Length - 1];
                // A path ending in a backslash would split into a trailing empty part. This check
                // then skips the second deletion instead of aiming it at the Products parent key
                // itself.
                if (!string.IsNullOrEmpty(guid))
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + guid);
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            // These nine keys go through DeleteRegistryKey32, while the rest of the method uses
            // DeleteRegistryKey. When editing, keep each key with the helper it already uses,
            // because the code routes the two groups through different calls.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{217D7134-F441-3B94-8AAB-63175C9228A9}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{59CFEB3D-CBE1-4644-9BC5-5AD509ABCA45}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{778968B2-A082-4448-B30B-C03147365076}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{820B7C4D-418D-4DF6-A6DB-8A6E87A30334}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{D207E870-6397-417E-B7DD-720BFBE589A3}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{D96C8D8C-CA46-476A-9F85-88A3619E872E}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{F98CE82C-89E7-47AB-943F-FBB0AA553C22}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3ds Max 2026");
            // This removes the key that step 1 read Installdir from, which is why that read has to
            // come first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\28.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R28.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2026");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\SharedComponents\2026");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{19DF424D-7A0E-4D28-86B0-E03452A30C9A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{59CFEB3D-CBE1-4644-9BC5-5AD509ABCA45}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{778968B2-A082-4448-B30B-C03147365076}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E8565306-B429-3DDA-BCD8-C71DF354097D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{51C1FAC4-CAFF-4110-898A-6F35DA9A285B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C0DD15D6-95DE-4647-AD3F-EA1BC06B6DF8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D4454FEE-0C21-4F64-9916-F2F6FBADBB22}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D897DFA5-4DDE-3F0E-8103-8D17E978F1FD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{97A40944-D21B-48C8-B8B5-B6D7270F8C9D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{CE7ED55D-AC21-48AB-9F65-2C3506B8A631}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D026D1BA-D329-3ED8-B4B4-11BDDB8CA40D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F35500F6-7496-45ED-A534-6C4034F33DA4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2025");
            // The same 3dsMax\28.0 path is also removed from HKEY_CURRENT_USER, which only affects
            // the account the process runs under.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\28.0");

            // Windows builds its installed-programs list from keys under the Uninstall key.
            // Removing them drops those entries from the list even though no uninstaller runs.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0B46D3C0-7410-43B4-965E-02ED78AFE7EB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1CC78136-8C74-40AB-8390-2215DD7C3A21}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{24AEE4C9-340E-49C0-89BC-8742C4072D50}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2C5EA3A9-E7F7-4FD9-BDE7-9CED3BC11037}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{59CFEB3D-CBE1-4644-9BC5-5AD509ABCA45}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5E62DEC3-1652-32EF-8CE0-4DEC731BF5D5}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6277A85E-C96B-4CAC-AEB9-4A9E7A2B4137}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{758980CF-B398-4859-852C-CA06D53EAFA7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{778968B2-A082-4448-B30B-C03147365076}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{820B7C4D-418D-4DF6-A6DB-8A6E87A30334}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FB6F810-D9F5-3A65-8827-2D63690057DA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{97A40944-D21B-48C8-B8B5-B6D7270F8C9D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B22BFF5E-265E-44A5-94AF-ECAC84E123F8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BDB68419-B877-4B52-9E1C-ADA4E793C52B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C0DD15D6-95DE-4647-AD3F-EA1BC06B6DF8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CB7E0DD9-12C0-435A-952C-BC6340E3841E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D4454FEE-0C21-4F64-9916-F2F6FBADBB22}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D6D8828D-89AB-4F3C-B040-EB41B3945279}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D96C8D8C-CA46-476A-9F85-88A3619E872E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E216A42C-D88A-3253-AE1D-239E9F3A1A21}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F35500F6-7496-45ED-A534-6C4034F33DA4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F4EB2C50-E205-4475-9583-BE464447B719}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F98CE82C-89E7-47AB-943F-FBB0AA553C22}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{527557AE-D7C4-340E-AF42-9ED5695F9760}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA49F176-8908-4A5C-B8A8-F2F7C4D2C049}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF6BCF2F-1496-493F-ABE2-8D060E8069F4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D408B0CB-FF8B-4D2A-953F-76B5C322A8A6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F3E58944-165D-45AD-9B9E-EBD0409230D3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F68DB242-3464-4047-AA7C-0097ED9BDDDB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
            // The current user's SID picks the per-user UserData branch. String concatenation
            // turns a null result into an empty segment, giving a path with a doubled backslash
            // rather than throwing an exception.
            string sid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\2B869877280A84443BB00C1374630567");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\D3BEFC951EBC4464B95CA55D90BAAC54");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\6D51DD0CED597464DAF3AEB10CB6D68F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\EEF4544D12C046F499612F6FBFDABB22");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\44904A79B12D8C848B5B6B7D72F0C8D9");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\6F00553F6947DE545A43C604433FD34A");
            // Each of the six product names is removed in three places: under the user's UserData
            // branch above, under HKCU Installer\Products here, and under HKCU Installer\Features
            // below. A name added to one list must be added to all three.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2B869877280A84443BB00C1374630567");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\D3BEFC951EBC4464B95CA55D90BAAC54");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\6D51DD0CED597464DAF3AEB10CB6D68F");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\EEF4544D12C046F499612F6FBFDABB22");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\44904A79B12D8C848B5B6B7D72F0C8D9");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\6F00553F6947DE545A43C604433FD34A");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2B869877280A84443BB00C1374630567");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\D3BEFC951EBC4464B95CA55D90BAAC54");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\6D51DD0CED597464DAF3AEB10CB6D68F");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\EEF4544D12C046F499612F6FBFDABB22");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\44904A79B12D8C848B5B6B7D72F0C8D9");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\6F00553F6947DE545A43C604433FD34A");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // Both folder paths come from the current user's Shell Folders values and fall back to
            // empty strings, as the desktop path did. localAppData is used again in step 9.
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2026 - 64bit"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\ADPSDK\3DSMAX\2026"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            // The CER service and the two processes are stopped before step 8 deletes folders such
            // as ProgramData\Autodesk\Genuine Autodesk Service, because Windows can refuse to
            // delete files that a running process keeps open.
            StopService("Autodesk CER Service");
            KillProcess("cer_service");
            KillProcess("GenuineService");

            // The profile folder is built from the user name under a fixed C:\Users root, not read
            // from the registry like the AppData folders.
            string userName = GetCurrentUserName();
            DeleteDirectory(@"C:\Users\" + userName + @"\Autodesk\3ds Max 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2026-1.2.6.0");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AdvancedModeling3dsMax2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\FlowRetopologyFor3dsMax2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\Retopology3dsMax2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\USD for 3ds Max 2026");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2026.28.0.64.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            // Step 8 removes only the metadata subfolder and Install.db from
            // ProgramData\Autodesk\ODIS, so the ODIS folder itself remains unless step 9 runs.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            // This block runs only when the caller opts in. It first stops services and kills
            // processes, then deletes registry keys, and then deletes folders.
            if (cleanSharedComponents)
            {
                // The CER service and cer_service were already stopped before step 8. They are
                // stopped again here, together with the Access and Identity Manager processes, so
                // the folders deleted below are not held open.
                StopService("Autodesk CER Service");
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore");
                KillProcess("AdskAccessUIHost");
                KillProcess("ADPClientService");
                KillProcess("AdskAccessServiceHost");
                KillProcess("AdskAccessService");
                KillProcess("AdskIdentityManager");
                KillProcess("cer_service");

                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11717AA7-FF24-4865-9D96-F543E36C0584}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA5EA777-523E-4754-9B19-109B356DAE23}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}");
                // Unlike the loop in step 5, the UserData\S-1-5-18\Products and
                // Classes\Installer\Products keys for these five names are written out separately,
                // so both halves of each pair must be edited together.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7AA7171142FF5684D9695F343EC65048");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\777AE5AAE3254574B99101B953D6EA32");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A");

                // Here the whole ProgramData\Autodesk\ODIS folder goes, together with its Program
                // Files folder and the ODIS registry key, finishing what step 8 only partly
                // removed.
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // localAppData may be an empty string here, just as in step 7.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\CER"));

                // The licensing service and agent are stopped right before their two folders are
                // deleted, in the same stop-then-delete order as the start of this block.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // CleanSharedComponents runs last, after all the explicit deletions in this block,
                // and it is given only the log callback, not updateProgress.
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 共享组件清理完成（2026 CER/Access/Licensing等）", DateTime.Now));
            }
            // This value is reported whether or not step 9 ran, so callers see the same final
            // value from this method in both modes.
            if (updateProgress != null) updateProgress(90);

            // The closing banner is written even if some steps found nothing to delete, since no
            // helper result is checked along the way.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== 3ds Max 2026 清理完成 =====", DateTime.Now));
        }
    }
}

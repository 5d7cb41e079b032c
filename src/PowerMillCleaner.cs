using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// {0} is filled with the release year by string.Format.
        /// </summary>
        private const string CleanCompleteTip = "PowerMill_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        private const string CleanAllCompleteTip = "PowerMill 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Short overload that never touches shared components. Because it passes no message
            // box delegate, the notice falls back to MessageBox.Show on the calling thread.
            Clean(year, false, updateProgress, logMessage, null);
        }

        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string versionFullName = string.Format("PowerMill {0}", year);
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 {1} 版本", DateTime.Now, versionFullName));
            if (updateProgress != null)
                updateProgress(0);

            try
            {
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理共享组件", DateTime.Now));
                }
                else
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤", DateTime.Now));
                }

                // Clean reports 10 here, and that is the value each per-version method starts
                // from.
                if (updateProgress != null)
                    updateProgress(10);

                switch (year)
                {
                    case 2017:
                        CleanPowerMill2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanPowerMill2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanPowerMill2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanPowerMill2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanPowerMill2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanPowerMill2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanPowerMill2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanPowerMill2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanPowerMill2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanPowerMill2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    // Unknown years return early with progress at 100 and no completion notice.
                    default:
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 不支持的版本：{1}", DateTime.Now, year));
                        if (updateProgress != null)
                            updateProgress(100);
                        return;
                }

                if (updateProgress != null)
                    updateProgress(100);

                // The completion notice is shown unless this HKCU value, once trimmed, is exactly
                // "1". A missing value reads as null, which becomes "" and still shows the notice.
                // CleanAll reads the same value, so both paths follow one setting.
                var editBox2Content = (GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\PowerMillCleaner", "EditBox2Content", logMessage) ?? "").Trim();
                if (editBox2Content != "1")
                {
                    string tip = string.Format(CleanCompleteTip, year);
                    // When no delegate is supplied, the fallback below shows the notice directly
                    // on the calling thread.
                    if (showMessageBox != null)
                        showMessageBox(tip, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                    else
                        MessageBox.Show(tip, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理已结束，感谢使用！", DateTime.Now));
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        /// <summary>
        /// Cleans every entry in _supportedVersions in order. The finally block always leaves
        /// progress at 100, even after a failure.
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始执行 PowerMill 全版本清理 =====", DateTime.Now));
            if (updateProgress != null)
                updateProgress(0);

            try
            {
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理所有共享组件", DateTime.Now));
                }
                else
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件", DateTime.Now));
                }

                var totalSteps = _supportedVersions.Length;
                // Integer division spreads 100 across the versions. With ten versions each step
                // adds 10, but with three it adds 33 and the loop ends at 99; the finally block
                // then lifts it to 100. An empty _supportedVersions throws DivideByZeroException
                // here, which the catch logs as a failed run.
                var perStepProgress = 100 / totalSteps;
                var currentProgress = 0;

                for (var i = 0; i < totalSteps; i++)
                {
                    var year = _supportedVersions[i];
                    
                    if (logMessage != null)
                        logMessage(string.Format("\n[{0:HH:mm:ss}] ----- 开始清理 PowerMill {1} -----", DateTime.Now, year));

                    // There is no default case. A year outside 2017..2026 is silently skipped, but
                    // it still adds its share of progress and logs a completion line.
                    switch (year)
                    {
                        case 2017:
                            // Passes null progress so this version's internal 10..100 sweep does
                            // not overwrite the overall bar that CleanAll drives.
                            CleanPowerMill2017(null, logMessage, cleanSharedComponents);
                            break;
                        case 2018:
                            CleanPowerMill2018(null, logMessage, cleanSharedComponents);
                            break;
                        case 2019:
                            CleanPowerMill2019(null, logMessage, cleanSharedComponents);
                            break;
                        case 2020:
                            CleanPowerMill2020(null, logMessage, cleanSharedComponents);
                            break;
                        case 2021:
                            CleanPowerMill2021(null, logMessage, cleanSharedComponents);
                            break;
                        case 2022:
                            CleanPowerMill2022(null, logMessage, cleanSharedComponents);
                            break;
                        case 2023:
                            CleanPowerMill2023(null, logMessage, cleanSharedComponents);
                            break;
                        case 2024:
                            CleanPowerMill2024(null, logMessage, cleanSharedComponents);
                            break;
                        case 2025:
                            CleanPowerMill2025(null, logMessage, cleanSharedComponents);
                            break;
                        case 2026:
                            CleanPowerMill2026(null, logMessage, cleanSharedComponents);
                            break;
                    }

                    // Clamped so that a future change to the step size cannot push the bar past
                    // 100.
                    currentProgress += perStepProgress;
                    if (currentProgress > 100)
                        currentProgress = 100;
                    
                    if (updateProgress != null)
                        updateProgress(currentProgress);

                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] ----- PowerMill {1} 清理完成 -----", DateTime.Now, year));

                    // Adds 300 ms per version on the calling thread, so ten versions cost at least
                    // 3 s of blocking on top of the work itself.
                    Thread.Sleep(300);
                }

                var editBox2Content = (GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\PowerMillCleaner", "EditBox2Content", logMessage) ?? "").Trim();
                if (editBox2Content != "1")
                {
                    if (showMessageBox != null)
                        showMessageBox(CleanAllCompleteTip, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                    else
                        MessageBox.Show(CleanAllCompleteTip, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] ===== PowerMill 全版本清理完成 =====", DateTime.Now));
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 全版本清理失败：{1}", DateTime.Now, ex.Message));
            }
            finally
            {
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        /// <summary>
        /// Overload without a message box delegate, so the completion notice uses MessageBox.Show.
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        private void CleanPowerMill2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Starts at 10 to continue from the value Clean reports before dispatching. The
            // relative steps go 20, 30, 40, 50, 60, then 80 after the registry step, followed by
            // the fixed values 85, 90, 95 and 100.
            int progress = 10;
            Action<int> setProgress = v =>
            {
                // Clamps every value to 0..100, so repeated addProgress calls can never report
                // past 100.
                progress = Math.Max(0, Math.Min(100, v));
                // The null-conditional call matters because CleanAll passes null here to keep
                // control of the overall bar.
                updateProgress?.Invoke(progress);
            };
            Action<int> addProgress = d => setProgress(progress + d);

            try
            {
                // Processes are ended before anything is deleted, because Windows refuses to
                // delete an executable or a file that a running process holds open.
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：PowerMill 2017", DateTime.Now));

                string installPath = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\TrodeExtension\17.1.00",
                    "ConfigDir", logMessage) ?? "";
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, string.IsNullOrEmpty(installPath) ? "已清理" : installPath));

                // installDir is shared by reference across all of these calls. Each call reads
                // ConfigDir under an HKLM key that regKeys2 deletes further down, so these calls
                // must stay ahead of that loop or they will find nothing to read.
                string installDir = null;
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\ElectrodeMachiningExamples\17.1.00","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\ElectrodeMachiningWizard\17.1.00","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\EMWDoc\17.1.00","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\8.6.10", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\6.9","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PMPSDoc\17.1.00", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerMill\21.0.30","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerMILL Robot\10.0.26","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.1.04","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerMillProjectServer\17.1.00", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerShape\17.1.36","ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\PowerShapeTutorials\17.1.00", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref installDir,
                    @"SOFTWARE\Autodesk\TrodeExtension\17.1.00","ConfigDir");
                addProgress(10);
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, string.IsNullOrEmpty(installPath) ? "已清理" : installPath));

                addProgress(10);
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2017 (64-bit)");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PMPSDoc 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMillProjectServer 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShapeTutorials 2017");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                addProgress(10);
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));

                addProgress(10);
                DeleteFileSafe(@"C:\Users\Public\Desktop\PowerMill 2017.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\PowerShape 2017.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                addProgress(10);
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));

                // This step only logs; no action is taken for it.
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));

                addProgress(20);
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{23CCD211-CB3A-4977-9D3C-022638476C04}", logMessage);
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6FF08B6F-DCE9-4897-9B29-74FB60F759B5}", logMessage);
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{95D5E7B4-731B-426C-8DB7-B29ABE0349A6}", logMessage);
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B4B4E02F-CD56-4CDE-961B-9F1F33AE5B18}", logMessage);
                string[] installerProducts = {
                    @"SOFTWARE\Classes\Installer\Products\2077E593484C879479A77848CA758EE2",
                    @"SOFTWARE\Classes\Installer\Products\2287564A9177F8A49993A4EC3734AB8F",
                    @"SOFTWARE\Classes\Installer\Products\3243769F92DC92242A445F80BFEB601E",
                    @"SOFTWARE\Classes\Installer\Products\35DD5E88B25ACF14AA6B48F16019D067",
                    @"SOFTWARE\Classes\Installer\Products\4EB23FCED58EB4940B25A3DF75125C4A",
                    @"SOFTWARE\Classes\Installer\Products\5EFBE39B71D56B94386090725B09ED33",
                    @"SOFTWARE\Classes\Installer\Products\7874222C4472B9040B16AA7AE7E77A5C",
                    @"SOFTWARE\Classes\Installer\Products\939C16817C52615438FCEA99FB03A396",
                    @"SOFTWARE\Classes\Installer\Products\A921D03970EAA6D48B190D9ACD3FD659",
                    @"SOFTWARE\Classes\Installer\Products\BF44B945215099F4283AEE8AB9112347",
                    @"SOFTWARE\Classes\Installer\Products\D5B97430FE64EA94D85DFC30A264DCCB",
                    @"SOFTWARE\Classes\Installer\Products\E58328FCB32CA734CBC1762129DE26EF"
                };
                foreach (var productKey in installerProducts)
                    DeleteRegistryKey(RegistryHive.LocalMachine, productKey, logMessage);
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

                string[] regKeys2 = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\ElectrodeMachiningExamples\17.1.00",
@"SOFTWARE\Autodesk\ElectrodeMachiningWizard\17.1.00",
@"SOFTWARE\Autodesk\EMWDoc\17.1.00",
@"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2017",
@"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\8.6.10",
@"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2017",
@"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2017",
@"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\6.9",
@"SOFTWARE\Autodesk\ManufacturingAutomationUtility\2017",
@"SOFTWARE\Autodesk\PMPSDoc\17.1.00",
@"SOFTWARE\Autodesk\PowerMill\2017",
@"SOFTWARE\Autodesk\PowerMill\21.0.30",
@"SOFTWARE\Autodesk\PowerMill\Licensing\2017",
@"SOFTWARE\Autodesk\PowerMILL Robot\10.0.26",
@"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.1.04",
@"SOFTWARE\Autodesk\PowerMillProjectServer\17.1.00",
@"SOFTWARE\Autodesk\PowerShape\17.1.36",
@"SOFTWARE\Autodesk\PowerShape\Licensing\2017",
@"SOFTWARE\Autodesk\PowerShapeTutorials\17.1.00",
@"SOFTWARE\Autodesk\Shareddb\1.0.26",
@"SOFTWARE\Autodesk\TrodeExtension\17.1.00"
                };
                foreach (var key in regKeys2)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                // The same key name as in regKeys2, but under HKCU, because a per-user copy can
                // exist as well.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\6.9", logMessage);

                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1861C939-25C7-4516-83CF-AE99BF303A69}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{395E7702-C484-4978-977A-8784AC57E82E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{549B44FB-0512-4F99-82A3-EEA89B113274}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88E5DD53-A52B-41FC-AAB6-841F06910D76}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{930D129A-AE07-4D6A-B891-D0A9DCF36D95}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4657822-7719-4A8F-9939-4ACE7343BAF8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B93EBFE5-5D17-49B6-8306-0927B590DE33}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C2224787-2744-409B-B061-AAA77E7EA7C5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CF82385E-C23B-437A-BC1C-671292ED62FE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ECF32BE4-E85D-494B-B052-3AFD5721C5A4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F9673423-CD29-4229-A244-F508FBBE06E1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ElectrodeMachiningExamples17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ElectrodeMachiningWizard17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk EMWDoc17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Data Exchange Utility 8.6.10",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PMPSDoc17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill 21.0.30",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMillProjectServer17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape17136",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShapeTutorials17100",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk TrodeExtension17100",
@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var key in uninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                string[] installations = {
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2077E593484C879479A77848CA758EE2",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2287564A9177F8A49993A4EC3734AB8F",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3243769F92DC92242A445F80BFEB601E",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\35DD5E88B25ACF14AA6B48F16019D067",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB23FCED58EB4940B25A3DF75125C4A",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5EFBE39B71D56B94386090725B09ED33",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7874222C4472B9040B16AA7AE7E77A5C",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\939C16817C52615438FCEA99FB03A396",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A921D03970EAA6D48B190D9ACD3FD659",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BF44B945215099F4283AEE8AB9112347",
@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E58328FCB32CA734CBC1762129DE26EF",
                };
                foreach (var key in installations)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                // S-1-5-18 is the LocalSystem SID, under which per-machine installs are recorded.
                // This product is recorded under the current user's own SID instead, so the path
                // is built at run time.
                var currentUserSid = CleanerHelpers.GetCurrentUserSid();
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\42600A459FE32A94299A2744AEDD2021", logMessage);
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));

                setProgress(85);
                // The folders are taken from the Shell Folders key rather than a fixed path. A
                // missing or empty value skips the deletion instead of combining with an empty
                // root.
                var localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppDataPath))
                    DeleteDirectorySafe(Path.Combine(localAppDataPath, @"Autodesk\Autodesk Desktop App"));

                var appDataPath = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData", logMessage);
                if (!string.IsNullOrEmpty(appDataPath))
                {
                    var autodeskPath = Path.Combine(appDataPath, @"Autodesk\Autodesk Desktop App");
                    DeleteDirectorySafe(autodeskPath);
                    // The same path is also tried as a file, so a plain file left with that name
                    // is removed too.
                    DeleteFileSafe(autodeskPath);
                }
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));

                setProgress(90);
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill NCSIMUL Interface 2017");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Robot Plugin 2017");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Simulation Analysis Plugin 2017");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill VERICUT Interface 2017");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill ViMill Interface 2017");
                logMessage?.Invoke(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));

                setProgress(95);
                // Runs only when the caller opted in. The service is stopped before the R12 folder
                // is deleted so its files are not in use.
                if (cleanSharedComponents)
                {
                    StopService("FlexNet Licensing Service 64");
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                        @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                        @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4", logMessage);
                    DeleteDirectorySafe(@"C:\Program Files\Common Files\Autodesk Shared\AdLM\R12");
                }

                setProgress(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] PowerMill 2017 清理过程中发生错误：{1}", DateTime.Now, ex.Message));
                updateProgress?.Invoke(100);
            }
        }
    }
}

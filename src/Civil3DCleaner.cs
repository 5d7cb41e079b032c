using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Civil 3D 清理工具
    /// 用于清理AutoCAD Civil 3D各版本的残留文件及注册表信息
    /// </summary>
    // 核心业务模块
    public partial class Civil3DCleaner : ICleaner
    {
        // 标准清理提示
        private const string CleanCompleteTip = "Civil3D_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        // 全版本清理提示
        private const string CleanAllCompleteTip = "Civil3D 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2026 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026
        };

        /// <summary>
        /// 清理指定版本的Civil3D（默认不清理共享组件）
        /// </summary>
        /// <param name="year">要清理的Civil3D版本年份</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // This overload and the next one pass null for the message box, so no completion
            // notice is ever shown through them.
            Clean(year, false, updateProgress, logMessage, null); // 默认不清理共享组件
        }

        /// <summary>
        /// 清理指定版本的Civil3D（可选择是否清理共享组件）
        /// </summary>
        /// <param name="year">要清理的Civil3D版本年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定版本的Civil3D（可选择是否清理共享组件）
        /// </summary>
        /// <param name="year">要清理的Civil3D版本年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        /// <param name="showMessageBox">消息框显示回调（Win7模式使用）</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            // versionName is only used for the opening log line.
            string versionName = $"Civil3D {year}";

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理 {versionName} 版本");

            if (updateProgress != null)
                updateProgress(0);

            try
            {
                // Both branches report 10. The flag only changes the log text here and is passed
                // on to the year method.
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    
                    if (updateProgress != null)
                        updateProgress(10);
                }
                else
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    
                    if (updateProgress != null)
                        updateProgress(10);
                }

                // 根据选择的年份执行对应的清理函数
                switch (year)
                {
                    case 2014:
                        CleanCivil3D2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanCivil3D2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanCivil3D2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanCivil3D2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanCivil3D2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanCivil3D2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanCivil3D2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanCivil3D2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanCivil3D2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanCivil3D2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanCivil3D2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanCivil3D2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanCivil3D2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    // An unknown year logs, fills the bar and returns early. It shows no notice
                    // and does not read the suppress flag.
                    default:
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        if (updateProgress != null)
                            updateProgress(100);
                        return;
                }

                // Reaching 100 before the notice means the bar shows full while the completion
                // window is still open.
                if (updateProgress != null)
                    updateProgress(100);

                // 检查是否抑制完成提示
                var suppressCheckbox = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Civil3DCleaner", "EditBox2Content", logMessage);
                // Only the exact string "1" suppresses the notice. A missing value, which comes
                // back as null, or any other text still shows it.
                bool shouldShowMessage = (suppressCheckbox ?? "") != "1";

                // 显示完成提示
                if (shouldShowMessage && showMessageBox != null)
                {
                    showMessageBox(
                        string.Format(CleanCompleteTip, year),
                        $"Civil3D {year} 清理完成",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        true
                    );
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                // Any exception from a year method stops that version's remaining steps. The bar
                // is still pushed to 100 so it does not hang mid-way. No notice is shown and the
                // closing "thanks" line is not logged.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        /// <summary>
        /// 清理所有支持的Civil3D版本
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Forwards with a null message box, so the all-versions notice is never shown through
            // this overload.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理所有支持的Civil3D版本
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        /// <param name="showMessageBox">消息框显示回调（Win7模式使用）</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 Civil3D 全版本清理 =====");
            
            if (updateProgress != null)
                updateProgress(0);

            try
            {
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                // 计算每个版本的进度权重 (总进度100分)
                int totalVersions = _supportedVersions.Length;
                // Integer division drops the remainder. If the list held 13 versions, each step
                // adds 7, giving 7, 14, … 91, which the cap below turns into 90. An empty list
                // throws DivideByZeroException, which lands in the catch and logs a failure before
                // any version is cleaned.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                // 依次清理每个版本
                foreach (var year in _supportedVersions)
                {
                    // The leading newline separates each version's block in the log, since every
                    // nested Clean also writes its own start and end lines.
                    if (logMessage != null)
                        logMessage($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 Civil3D {year} -----");

                    // 调用单个版本清理方法，传入null的updateProgress（我们自己控制总进度）
                    // 关键：不显示单版本清理完成窗口，由CleanAll统一显示
                    Clean(year, cleanSharedComponents, null, logMessage, null);

                    // 更新总进度
                    currentProgress += progressPerVersion;
                    if (updateProgress != null)
                        updateProgress(Math.Min(currentProgress, 90));
                }

                // 检查是否抑制完成提示
                var suppressCheckbox = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Civil3DCleaner", "EditBox2Content", logMessage);
                bool shouldShowMessage = (suppressCheckbox ?? "") != "1";

                // 显示完成提示（全版本清理需要显示一次）
                if (shouldShowMessage && showMessageBox != null)
                {
                    showMessageBox(
                        CleanAllCompleteTip,
                        "Civil3D 全版本清理完成",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        true
                    );
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Civil3D 全版本清理完成 =====");

                // Here 100 comes after the notice. In the single-version Clean it comes before the
                // notice, so a caller that reacts to 100 sees a different order in the two paths.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        #region 年份清理方法
        /// <summary>
        /// 清理Civil3D 2014 版本
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        private void CleanCivil3D2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 读取安装目录
            string acadInstallLocation = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D000:804", "AcadLocation", logMessage);

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {acadInstallLocation ?? "未找到"}");

            // Progress only rises through this method: 20, 30, 40, 50, 55, 60, 70, 80, then 90.
            // The caller has already reported 10 and reports 100 afterwards.
            if (updateProgress != null)
                updateProgress(20);

            // 2. 删除安装目录
            if (!string.IsNullOrEmpty(acadInstallLocation) && !IsRootDirectory(acadInstallLocation))
            {
                DeleteDirectory(acadInstallLocation);
                
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{acadInstallLocation}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }

            // 3. 删除ReCap目录
            string acadReCapLocation = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);

            if (cleanSharedComponents && !string.IsNullOrEmpty(acadReCapLocation) && !IsRootDirectory(acadReCapLocation))
            {
                DeleteDirectory(acadReCapLocation);
            }

            if (updateProgress != null)
                updateProgress(30);

            // 5. 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk AutoCAD Civil 3D 2014 - 简体中文 (Simplified Chinese)");
            if (cleanSharedComponents)
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(40);

            // 6. 清理桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2014 - 简体中文英制 (Simplified Chinese Imperial).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2014 - 简体中文公制 (Simplified Chinese Metric).lnk");
            if (cleanSharedComponents)
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(50);

            // 7. 清理文件打开方式
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.D000.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.17");
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.19");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

            if (updateProgress != null)
                updateProgress(55);

            // 8. 清理主程序
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875000D4080102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875000D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875000D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DA7CCF6E4773BEA44A625CBC33E2E68B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            if (updateProgress != null)
                updateProgress(60);

            // 9. 清理注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            }
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2014");

            // CurrentUser deletes only reach the account running the tool. Other users' profiles
            // keep their R19.1, ReCap and Sync keys.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
            }

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BA920F262F58100068A6F90CDD99DDCB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BA920F262F58000068A6F90CDD99DDCB");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0000-866A-9FC0DD99DDBC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{62F029AB-85F2-0001-866A-9FC0DD99DDBC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58000068A6F90CDD99DDCB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BA920F262F58100068A6F90CDD99DDCB");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D000-0804-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D000-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D000-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E6FCC7AD-3774-4AEB-A426-C5CB332E6EB8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Civil 3D 2014 - 简体中文 (Simplified Chinese)");
            if (cleanSharedComponents)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");
            // These match the Installer Products names deleted in step 8, here under the S-1-5-18
            // (LocalSystem) per-machine installer data. Both places are cleared for each name.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000D4080102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DA7CCF6E4773BEA44A625CBC33E2E68B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");

            // 处理特定用户SID的注册表项
            string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? "";
            if (!string.IsNullOrEmpty(currentUserSid))
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\9859E446A37F4A94CA169A359BED6596");
                DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\A121070C5C8C25D4A9D72D0436B14D33");
                DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{currentUserSid}\\Products\\ADEF237F3177824439B4FE388BDD560D");
            }

            // These are the same three product names as the SID-scoped keys above, under the
            // current user's own hive. They run even when no SID was found.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\ADEF237F3177824439B4FE388BDD560D");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\ADEF237F3177824439B4FE388BDD560D");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            if (updateProgress != null)
                updateProgress(70);

            // 10. 清理用户文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // A null Shell Folders value is turned into an empty string so that Path.Combine does
            // not throw on null.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\C3D 2014"));
            if (cleanSharedComponents)
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Sync"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\C3D 2014"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\CIV3D"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Content Catalog Editor 2014"));

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(80);

            // AdSync.exe is ended before the Autodesk Sync folders under ProgramData and Program
            // Files are deleted, because a running process can keep its files locked. The
            // LocalAppData Sync folder above is removed before this kill.
            if (cleanSharedComponents)
                KillProcess("AdSync.exe");

            // 11. 清理程序数据
            if (cleanSharedComponents)
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2014");
            if (cleanSharedComponents)
            {
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            }
            DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\CIV3D\2014");
            if (cleanSharedComponents)
            {
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.00");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            }
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk AutoCAD Civil 3D 2014");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\LandXML Reporting 8");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Civil 3D 2014");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // The year method stops at 90 and leaves the final 100 to Clean. When run from
            // CleanAll, progress is null, so none of these values reach the shared bar.
            if (updateProgress != null)
                updateProgress(90);
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Architecture软件的清理器实现类
    /// </summary>
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        // 清理完成提示信息
        private const string CleanCompleteTip = "AutoCAD Architecture_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        /// <summary>
        /// CleanCompleteTip gets the year through string.Format in Clean. This all-versions text
        /// has no placeholder and is passed through as it is.
        /// </summary>
        private const string CleanAllCompleteTip = "AutoCAD Architecture 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        /// <summary>
        /// 执行AutoCAD Architecture清理操作（默认不清理共享组件）
        /// </summary>
        /// <param name="year">软件年份</param>
        /// <param name="updateProgress">进度更新委托</param>
        /// <param name="logMessage">日志打印委托</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // 默认不清理共享组件，保持与原有行为兼容
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行AutoCAD Architecture清理操作
        /// </summary>
        /// <param name="year">软件年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托</param>
        /// <param name="logMessage">日志打印委托</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // 调用完整方法，不提供消息框委托
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行AutoCAD Architecture清理操作（完整版，支持消息框）
        /// </summary>
        /// <param name="year">软件年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托</param>
        /// <param name="logMessage">日志打印委托</param>
        /// <param name="showMessageBox">消息框显示委托</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, 
            LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            // The name is only used in the start log line.
            string softwareName = $"AutoCAD Architecture {year}";
            
            // 打印开始信息
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理 {softwareName} 版本");
            
            if (updateProgress != null)
                updateProgress(0);

            // Any exception from a year's steps ends up in this catch. It is logged, progress is
            // forced to 100, and it is not rethrown, so callers can't tell a failed run from a
            // finished one.
            try
            {
                // Both branches report 10, so the flag only changes the log text here. It is also
                // passed down to the per-year method.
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

                // 根据版本调用对应的清理方法
                switch (year)
                {
                    case 2014:
                        CleanAutoCADArchitecture2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanAutoCADArchitecture2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanAutoCADArchitecture2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanAutoCADArchitecture2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanAutoCADArchitecture2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanAutoCADArchitecture2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanAutoCADArchitecture2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanAutoCADArchitecture2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanAutoCADArchitecture2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanAutoCADArchitecture2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanAutoCADArchitecture2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanAutoCADArchitecture2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanAutoCADArchitecture2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanAutoCADArchitecture2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    // An unsupported year returns early, after setting 100. It skips the
                    // completion notice and the closing log line, and it doesn't throw.
                    default:
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        if (updateProgress != null)
                            updateProgress(100);
                        return;
                }

                // 清理完成
                if (updateProgress != null)
                    updateProgress(100);
                
                // 检查是否不显示清理完成提示
                string dontShowAgain = GetRegistryValue(
                    Microsoft.Win32.RegistryHive.CurrentUser, 
                    "SOFTWARE\\AutoCADArchitectureCleaner", 
                    "EditBox2Content", 
                    logMessage
                ) ?? "";
                
                // Only the exact string "1" hides the notice. A missing value comes back as null,
                // turns into "" and the notice is shown. The key and value name must stay the same
                // as in CleanAll.
                if (dontShowAgain != "1")
                {
                    // 显示提示框，传递showMessageBox参数
                    if (showMessageBox != null && showMessageBox != null)
                        showMessageBox(string.Format(CleanCompleteTip, year), $"AutoCAD Architecture {year} 清理完成", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                
                // 打印结束信息
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                // Progress is still forced to 100 on failure, so a caller waiting for the bar to
                // fill is not left hanging.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        /// <summary>
        /// 执行AutoCAD Architecture全版本清理操作
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托</param>
        /// <param name="logMessage">日志打印委托</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // 调用完整方法，不提供消息框委托
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行AutoCAD Architecture全版本清理操作（完整版，支持消息框）
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托</param>
        /// <param name="logMessage">日志打印委托</param>
        /// <param name="showMessageBox">消息框显示委托</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, 
            LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 AutoCAD Architecture 全版本清理 =====");
            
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

                // 计算总进度（每个版本占总进度的比例）
                int totalVersions = _supportedVersions.Length;
                // Integer division drops the remainder: with 14 supported years each step is 100 /
                // 14 = 7, and 14 × 7 = 98. An empty version list divides by zero here, and the
                // catch below logs that as a failed run.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                // Each year runs through the full Clean with no progress delegate, so its own 0 to
                // 100 steps don't move the overall bar. It also gets no message box delegate, so
                // only one completion notice appears, after the loop. Clean catches its own
                // exceptions, so a year that fails is only logged and the loop goes on to the next
                // one.
                foreach (int year in _supportedVersions)
                {
                    if (logMessage != null)
                        logMessage($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 AutoCAD Architecture {year} -----");
                    
                    // 调用完整清理方法，传递共享组件清理选项
                    Clean(year, cleanSharedComponents, null, logMessage, null);
                    
                    // 更新进度
                    currentProgress += progressPerVersion;
                    if (updateProgress != null)
                        updateProgress(Math.Min(currentProgress, 90));
                }

                // 读取是否不显示清理完成提示
                string dontShowAgain = GetRegistryValue(
                    Microsoft.Win32.RegistryHive.CurrentUser, 
                    "SOFTWARE\\AutoCADArchitectureCleaner", 
                    "EditBox2Content", 
                    logMessage
                ) ?? "";
                
                // The same registry value as in single-year Clean controls this. Each year inside
                // the loop still reads it, but those calls have no message box delegate, so
                // nothing is shown there.
                if (dontShowAgain != "1")
                {
                    // 显示提示框，传递showMessageBox参数
                    if (showMessageBox != null && showMessageBox != null)
                        showMessageBox(CleanAllCompleteTip, "AutoCAD Architecture 全版本清理完成", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                
                // The closing log line is written before 100 is reported, so a listener that
                // reacts to 100 has already received every log line.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] ===== AutoCAD Architecture 全版本清理完成 =====");
                
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // This catch only sees errors outside the per-year calls, such as the registry
                // read or the division above. Per-year failures are handled inside Clean.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        /// <summary>
        /// AutoCAD Architecture 2014清理实现
        /// </summary>
        private void CleanAutoCADArchitecture2014(UpdateProgressDelegate updateProgress, 
            LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 读取注册表中的安装目录
            string installLocation = GetRegistryValue(
                Microsoft.Win32.RegistryHive.LocalMachine, 
                "SOFTWARE\\Autodesk\\AutoCAD\\R19.1\\ACAD-D004:804", 
                "AcadLocation", 
                logMessage
            );
            // The install directory is logged before any deletion. A null value is shown with the
            // "not found" placeholder text.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installLocation ?? "未找到"}");
            if (updateProgress != null)
                updateProgress(20);
            
            // 根据读取安装信息删除硬盘内的软件残留文件（跳过根目录）
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // Deletion only happens when the registry gave a non-empty path that
                // IsRootDirectory does not treat as a root. A path that is null or empty only
                // produces the skip log line.
                DeleteDirectory(installLocation);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installLocation}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }
            
            // LocalMachine 安装的清理
            // ReCap 安装目录
            string reCapLocation = GetRegistryValue(
                Microsoft.Win32.RegistryHive.LocalMachine,
                "SOFTWARE\\Autodesk\\Autodesk ReCap\\R1.0\\ProductSpecific",
                "InstallLocation",
                logMessage
            );
            // This uses the same guard as the install directory. The folder comes from another
            // product's registry entry, so it is deleted only when shared components are cleaned,
            // and nothing is logged for this step.
            if (cleanSharedComponents && !string.IsNullOrEmpty(reCapLocation) && !IsRootDirectory(reCapLocation))
            {
                DeleteDirectory(reCapLocation);
            }
            // This step reports progress but writes no log line, so the numbered log messages skip
            // it.
            if (updateProgress != null) updateProgress(30);
            
            // 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2014 - 简体中文 (Simplified Chinese)");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            if (updateProgress != null)
                updateProgress(40);
            
            // 清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2014 - 简体中文 (Simplified Chinese).lnk");
            // These are shortcuts on the Public desktop, shared by all accounts, not a single
            // user's desktop.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null)
                updateProgress(50);
            
            // 清理文件关联
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.D004.804");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.19");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null)
                updateProgress(55);
            
            // 清理安装信息
            // 2014版本特有的Installer\Products注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\7D2F3875400D0000102000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\7D2F3875400D4080112000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\7D2F3875400D4080122000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            
            // 2014版本特有的COM注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace\\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null)
                updateProgress(60);
            
            // 专有安装清理
            // 2014版本特有的AutoCAD安装注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R19.1\\ACAD-D004:804");
            // The AcadLocation value read at the start lives under this key tree. The directory
            // has to be read and deleted before these keys go, or a later run can no longer find
            // the install folder. The child key is deleted before its parent R19.1.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R19.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor Server SDK ACA 2014");
            if (cleanSharedComponents) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap");
            
            // 用户层面注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\AutoCAD\\R19.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Server SDK ACAD 2014");
            if (cleanSharedComponents) DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk ReCap");
            
            // 2014版本特有的Installer\Products和UserData注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\BA920F262F58100068A6F90CDD99DDCB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\BA920F262F58000068A6F90CDD99DDCB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BA920F262F58000068A6F90CDD99DDCB");
            
            // 2014版本特有的卸载注册表项 
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{62F029AB-85F2-0000-866A-9FC0DD99DDBC}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{62F029AB-85F2-0001-866A-9FC0DD99DDBC}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BA920F262F58100068A6F90CDD99DDCB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5783F2D7-D004-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5783F2D7-D004-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5783F2D7-D004-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\AutoCAD Architecture 2014 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk 360");
            if (cleanSharedComponents) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap");
            
            // 2014版本特有的WOW6432Node相关
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");
            
            // 2014版本特有的UserData\Products UUID注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\7D2F3875400D0000102000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\7D2F3875400D4080112000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\7D2F3875400D4080122000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            
            // 2014版本特有的UserData\S-1-5-18\Products注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\2F3ABA1301003301102011D134183577");
            
            // 2014版本特有的UserData\用户SID\Products注册表项
            string sid = CleanerHelpers.GetCurrentUserSid();
            // These keys sit under the SID of the user running the tool, so only that account's
            // installer data is removed. Other users' UserData entries stay.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\ADEF237F3177824439B4FE388BDD560D");
            
            // 2014版本特有的UserData\固定SID\Products注册表项
            const string fixedSid = "S-1-5-21-1087718980-834302025-3670231593-1006";
            // This SID is a constant and does not depend on the user running the tool.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{fixedSid}\\Products\\A121070C5C8C25D4A9D72D0436B14D33");
            
            // 2014版本特有的CurrentUser下的Installer注册表项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\ADEF237F3177824439B4FE388BDD560D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\9859E446A37F4A94CA169A359BED6596");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\A121070C5C8C25D4A9D72D0436B14D33");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\ADEF237F3177824439B4FE388BDD560D");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null)
                updateProgress(70);
            
            // 清理用户配置
            string localAppData = GetRegistryValue(
                Microsoft.Win32.RegistryHive.CurrentUser, 
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", 
                "Local AppData", 
                logMessage
            );
            // The Shell Folders values come from the current user's hive, so only the running
            // account's profile folders are cleaned.
            string appData = GetRegistryValue(
                Microsoft.Win32.RegistryHive.CurrentUser, 
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", 
                "AppData", 
                logMessage
            );
            
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\ACA 2014"));
            if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Sync"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\ACA 2014"));
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null)
                updateProgress(80);
            
            // 结束同步进程并清理程序数据残留
            KillProcess("AdSync.exe");
            
            // These deletions run after the sync process has been ended, so its folder under
            // ProgramData is not in use by a running process.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2014");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            // This folder name has no year in it, so during CleanAll it is deleted again on every
            // year's pass.
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2014 - 简体中文 (Simplified Chinese)");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The method stops at 90, and the Clean that called it then reports 100.
            if (updateProgress != null)
                updateProgress(90);
        }
    }

}

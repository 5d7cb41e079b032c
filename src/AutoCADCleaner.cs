using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Only this list drives CleanAll, 2006 through 2027. The list's length also sets the
        /// per-version progress step in CleanAll.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2006, 2007, 2008, 2009, 2010, 2011, 2012, 2013,
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        /// <summary>
        /// {0} takes the year passed to Clean, so 2010 gives "AutoCAD_2010 - ...".
        /// </summary>
        private const string CleanCompleteTip = "AutoCAD_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        private const string CleanAllCompleteTip = "AutoCAD 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        #region ICleaner 接口实现

        /// <summary>
        /// These shorter overloads default shared components to false and showMessageBox to null. A
        /// null showMessageBox makes the completion notice fall back to MessageBox.Show.
        /// </summary>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, false, updateProgress, logMessage);
        }

        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// Cleans one release. Progress runs 0, 10, then the per-version method's own steps up to
        /// 90, then 100. An unknown year or any exception ends at 100 with a log line and no
        /// completion notice. Only a run that gets through the switch shows the notice.
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string versionName = string.Format("AutoCAD {0}", year);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 {1} 版本", DateTime.Now, versionName));
            if (updateProgress != null) updateProgress(0);

            try
            {
                // Both branches report 10, so the bar advances the same way whether or not shared
                // components are included.
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理共享组件", DateTime.Now));
                    if (updateProgress != null) updateProgress(10);
                }
                else
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤", DateTime.Now));
                    if (updateProgress != null) updateProgress(10);
                }

                // Runs before the switch, so the program is stopped before any folder or key of
                // the chosen release is touched. It also runs before an unsupported year is
                // rejected.
                KillAcadBeforeClean(logMessage);

                switch (year)
                {
                    case 2006: CleanAutoCAD2006(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2007: CleanAutoCAD2007(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2008: CleanAutoCAD2008(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2009: CleanAutoCAD2009(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2010: CleanAutoCAD2010(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2011: CleanAutoCAD2011(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2012: CleanAutoCAD2012(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2013: CleanAutoCAD2013(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2014: CleanAutoCAD2014(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2015: CleanAutoCAD2015(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2016: CleanAutoCAD2016(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2017: CleanAutoCAD2017(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2018: CleanAutoCAD2018(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2019: CleanAutoCAD2019(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2020: CleanAutoCAD2020(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2021: CleanAutoCAD2021(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2022: CleanAutoCAD2022(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2023: CleanAutoCAD2023(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2024: CleanAutoCAD2024(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2025: CleanAutoCAD2025(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2026: CleanAutoCAD2026(updateProgress, logMessage, cleanSharedComponents); break;
                    case 2027: CleanAutoCAD2027(updateProgress, logMessage, cleanSharedComponents); break;
                    // Returns early, so an unsupported year gets neither the "finished" log line
                    // nor the completion notice.
                    default:
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 暂不支持清理 {1} 版本", DateTime.Now, versionName));
                        if (updateProgress != null) updateProgress(100);
                        return;
                }

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理已结束，感谢使用！", DateTime.Now));
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining steps of that release. Only ex.Message reaches
                // the log.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
                return;
            }

            // This is set before the notice, so the bar already shows 100 while a modal
            // MessageBox.Show waits.
            if (updateProgress != null) updateProgress(100);

            // 若 EditBox2Content 为 "1"，跳过清理完成提示
            string flagStr = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\AutoCADCleaner", "EditBox2Content", logMessage) ?? "";
            // Trim means " 1 " also suppresses the notice. A missing value becomes "" through ??
            // and the notice is shown.
            if (flagStr.Trim() != "1")
            {
                string completeTip = string.Format(CleanCompleteTip, year);
                // With showMessageBox the caller decides how the notice appears. Without it,
                // MessageBox.Show blocks the calling thread until it is dismissed.
                if (showMessageBox != null)
                {
                    showMessageBox(completeTip, "清理完成",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    MessageBox.Show(completeTip, "清理完成",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// Cleans every year in _supportedVersions in order. An exception in any release aborts the
        /// rest of the loop, logs the failure, sets 100 and skips the notice.
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始执行 AutoCAD 全版本清理 =====", DateTime.Now));
            if (updateProgress != null) updateProgress(0);

            try
            {
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理所有共享组件", DateTime.Now));
                }
                else
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件", DateTime.Now));
                }

                int totalVersions = _supportedVersions.Length;
                // This is integer division. The 22 versions give 4 each, so the loop ends at 88. An
                // empty list throws DivideByZeroException, which the catch below logs as a
                // failure, and more than 100 entries give a step of 0.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                foreach (int year in _supportedVersions)
                {
                    // The leading \n separates each release's block in the log.
                    if (logMessage != null) logMessage(string.Format("\n[{0:HH:mm:ss}] ----- 开始清理 AutoCAD {1} -----", DateTime.Now, year));
                    // Called once per release rather than once per run, so each release starts
                    // with the same stop step that Clean uses.
                    KillAcadBeforeClean(logMessage);

                    switch (year)
                    {
                        // A null progress delegate keeps the per-version 20..90 steps from
                        // overwriting the overall bar.
                        case 2006: CleanAutoCAD2006(null, logMessage, cleanSharedComponents); break;
                        case 2007: CleanAutoCAD2007(null, logMessage, cleanSharedComponents); break;
                        case 2008: CleanAutoCAD2008(null, logMessage, cleanSharedComponents); break;
                        case 2009: CleanAutoCAD2009(null, logMessage, cleanSharedComponents); break;
                        case 2010: CleanAutoCAD2010(null, logMessage, cleanSharedComponents); break;
                        case 2011: CleanAutoCAD2011(null, logMessage, cleanSharedComponents); break;
                        case 2012: CleanAutoCAD2012(null, logMessage, cleanSharedComponents); break;
                        case 2013: CleanAutoCAD2013(null, logMessage, cleanSharedComponents); break;
                        case 2014: CleanAutoCAD2014(null, logMessage, cleanSharedComponents); break;
                        case 2015: CleanAutoCAD2015(null, logMessage, cleanSharedComponents); break;
                        case 2016: CleanAutoCAD2016(null, logMessage, cleanSharedComponents); break;
                        case 2017: CleanAutoCAD2017(null, logMessage, cleanSharedComponents); break;
                        case 2018: CleanAutoCAD2018(null, logMessage, cleanSharedComponents); break;
                        case 2019: CleanAutoCAD2019(null, logMessage, cleanSharedComponents); break;
                        case 2020: CleanAutoCAD2020(null, logMessage, cleanSharedComponents); break;
                        case 2021: CleanAutoCAD2021(null, logMessage, cleanSharedComponents); break;
                        case 2022: CleanAutoCAD2022(null, logMessage, cleanSharedComponents); break;
                        case 2023: CleanAutoCAD2023(null, logMessage, cleanSharedComponents); break;
                        case 2024: CleanAutoCAD2024(null, logMessage, cleanSharedComponents); break;
                        case 2025: CleanAutoCAD2025(null, logMessage, cleanSharedComponents); break;
                        case 2026: CleanAutoCAD2026(null, logMessage, cleanSharedComponents); break;
                        case 2027: CleanAutoCAD2027(null, logMessage, cleanSharedComponents); break;
                    }

                    currentProgress += progressPerVersion;
                    if (currentProgress > 100) currentProgress = 100;
                    if (updateProgress != null) updateProgress(currentProgress);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ----- AutoCAD {1} 清理完成 -----", DateTime.Now, year));

                    // Adds 300 ms per release, 6.6 s across the 22 releases, on the calling thread.
                    Thread.Sleep(300);
                }

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== AutoCAD 全版本清理完成 =====", DateTime.Now));
            }
            catch (Exception ex)
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 全版本清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
                return;
            }

            // 若 EditBox2Content 为 "1"，跳过清理完成提示
            string flagStr = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\AutoCADCleaner", "EditBox2Content", logMessage) ?? "";
            // Same rule as in Clean: trimmed "1" suppresses the notice, and a missing value shows
            // it.
            if (flagStr.Trim() != "1")
            {
                string completeTip = CleanAllCompleteTip;
                if (showMessageBox != null)
                {
                    showMessageBox(completeTip, "清理完成",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    MessageBox.Show(completeTip, "清理完成",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // Here the call comes after the notice. When the step does not divide 100 evenly, the
            // bar reaches 100 only after a modal MessageBox.Show is closed.
            if (updateProgress != null) updateProgress(100);
        }

        /// <summary>
        /// 结束正在运行的 AutoCAD（acad.exe），以免它占用即将删除的文件与注册表项。
        /// </summary>
        private void KillAcadBeforeClean(LogMessageDelegate logMessage)
        {
            KillProcess("acad.exe");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已结束正在运行的 AutoCAD 进程", DateTime.Now));
        }

        #endregion

        #region 各版本具体清理逻辑

        /// <summary>
        /// Reports 20 to 90 in steps of 10 and leaves 100 to the caller. The install path must be
        /// read before step 7 deletes the R16.2 key that holds it; if reversed, the lookup finds
        /// nothing and the folder stays.
        /// </summary>
        private void CleanAutoCAD2006(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\AutoCAD\\R16.2\\ACAD-4001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "未找到"));
            
            // Empty and root paths are skipped, so an AcadLocation value such as a bare drive root
            // never leads to deleting a whole drive.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installPath));
            }
            else if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
            
            if (updateProgress != null) updateProgress(20);

            // Start menu, desktop and ProgramData paths are fixed to drive C, so copies on any
            // other system drive are not touched.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2006 - Simplified Chinese");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单快捷方式", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2006 Simplified Chinese.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.16");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // The Installer\Products entry and its S-1-5-18 UserData twin are removed together, so
            // neither is left pointing at the other.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510044080002000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510044080002000060BECB6AB");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            // Deleted only after AcadLocation was read from under this key.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R16.2");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R16.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-4001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-4001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2006 - Simplified Chinese");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            // A missing Shell Folders value makes Path.Combine yield the relative path
            // "Autodesk\AutoCAD 2006".
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // The Local and Roaming profile folders are both removed, since either may hold this
            // release's settings.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2006"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2006"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(80);

            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2006");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(90);
        }

        /// <summary>
        /// Follows the same step order as the 2006 method. Step 7 here also clears the 64-bit
        /// Uninstall name key and the UserData product key.
        /// </summary>
        private void CleanAutoCAD2007(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Must stay ahead of step 7, which deletes the R17.0 key this value comes from.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\AutoCAD\\R17.0\\ACAD-5001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "未找到"));
            
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installPath));
            }
            else if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            
            if (updateProgress != null) updateProgress(20);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2007 - Simplified Chinese");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单快捷方式", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            // Both shortcut names are removed because either may be present.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2007 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2007.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510054080002000060BECB6AB");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R17.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-5001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-5001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2007 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2007 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510054080002000060BECB6AB");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2007"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2007"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(80);

            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2007");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(90);
        }

        private void CleanAutoCAD2008(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // ?? falls through only on null. The 409 key wins when it exists, and an empty 409
            // value is not replaced by the 804 one; the empty value then skips the deletion below.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\AutoCAD\\R17.1\\ACAD-6001:409", "AcadLocation", logMessage)
                               ?? GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\AutoCAD\\R17.1\\ACAD-6001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "未找到"));
            
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installPath));
            }
            else if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            
            if (updateProgress != null) updateProgress(20);

            // Both menu folder names are removed because the English and Chinese installs use
            // different ones.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2008");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2008 - Simplified Chinese");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单快捷方式", DateTime.Now));
            if (updateProgress != null) updateProgress(30);

            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2008 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2008 - English.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2008.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            // This is the same ProgID the 2007 method deletes, so cleaning either release removes
            // the file association of the other.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // Two product keys, one per language variant matching the two AcadLocation lookups
            // above.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510069040002000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510064080002000060BECB6AB");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(60);

            // Must stay after the install path lookup, which reads from under this key.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R17.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5545EEE1-FA36-4F76-B6BE-5696E7F4E2D6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-6001-0409-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-6001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2008 - English");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2008 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510069040002000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510064080002000060BECB6AB");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(70);

            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2008"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2008"));
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(80);

            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2008");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null) updateProgress(90);
        }

        #endregion
    }
}

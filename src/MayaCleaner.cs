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
    /// <summary>
    /// Maya 清理操作核心类
    /// </summary>
    public partial class MayaCleaner : ICleaner
    {
        #region 常量

        /// <summary>清理完成提示文本格式（{0} 为版本号）</summary>
        private const string CleanCompleteTip =
            "Maya_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>全版本清理完成提示文本</summary>
        private const string CleanAllCompleteTip =
            "Maya 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        #endregion

        #region 原始接口实现 — 传入委托方式

        /// <summary>
        /// 执行清理操作（不清理共享组件）
        /// </summary>
        /// <param name="year">Maya 版本号</param>
        /// <param name="updateProgress">进度更新委托（0-100）</param>
        /// <param name="logMessage">日志消息委托</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Passing null for showMessageBox makes the completion dialog fall back to
            // MessageBox.Show on the calling thread.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行清理操作（含共享组件选项）
        /// </summary>
        /// <param name="year">Maya 版本号</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托（0-100）</param>
        /// <param name="logMessage">日志消息委托</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行清理操作（含共享组件选项和 MessageBox 显示回调）
        /// </summary>
        /// <param name="year">Maya 版本号</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托（0-100）</param>
        /// <param name="logMessage">日志消息委托</param>
        /// <param name="showMessageBox">MessageBox 显示回调委托（用于线程安全调度）</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string versionName = string.Format("Maya {0}", year);

            // 开始日志
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 {1} 版本", DateTime.Now, versionName));

            // 初始进度
            if (updateProgress != null)
                updateProgress(0);

            try
            {
                // 记录用户是否选择清理共享组件
                if (cleanSharedComponents)
                {
                    // Both branches report 10, so the bar moves the same way whatever the choice.
                    // The version method continues from 20.
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户确认清理共享组件", DateTime.Now));
                    if (updateProgress != null)
                        updateProgress(10);
                }
                else
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤", DateTime.Now));
                    if (updateProgress != null)
                        updateProgress(10);
                }

                // 根据版本号分发清理逻辑
                switch (year)
                {
                    case 2011:
                        // Each version method raises progress itself from 20 to 90. The final 100
                        // is set only after the switch completes without an exception.
                        CleanMaya2011(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2012:
                        CleanMaya2012(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2013:
                        CleanMaya2013(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2014:
                        CleanMaya2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanMaya2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanMaya2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanMaya2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanMaya2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanMaya2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanMaya2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanMaya2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanMaya2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanMaya2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanMaya2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanMaya2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanMaya2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 暂不支持清理 {1} 版本", DateTime.Now, versionName));
                        if (updateProgress != null)
                            updateProgress(100);
                        // Unsupported years, including 2021 which has no case, return before the
                        // completion log and the dialog. Progress is still driven to 100 so the
                        // caller's bar finishes.
                        return;
                }

                // 最终完成日志
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理已结束，感谢使用！", DateTime.Now));
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining steps of that version. Only the message is
                // logged, progress jumps to 100, and no completion dialog is shown.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理失败：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null)
                    updateProgress(100);
                return;
            }

            // 最终完成进度
            if (updateProgress != null)
                updateProgress(100);

            // 检查用户偏好：是否显示完成对话框
            string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\MayaCleaner", "EditBox2Content", logMessage);
            // The dialog is suppressed only when the stored value, trimmed, is exactly "1". A
            // missing value counts as empty, so the dialog is shown.
            if ((editBox2Content ?? "").Trim() != "1")
            {
                string tipMessage = string.Format(CleanCompleteTip, year);
                // With a callback, the caller decides which thread shows the box. Without one,
                // MessageBox.Show runs on the thread that called Clean and blocks it until the box
                // is closed.
                if (showMessageBox != null)
                {
                    showMessageBox(tipMessage, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    MessageBox.Show(tipMessage, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// 清理所有支持的 Maya 版本（含共享组件选项）
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托（0-100）</param>
        /// <param name="logMessage">日志消息委托</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Null callback: the completion dialog is shown with MessageBox.Show on the calling
            // thread.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理所有支持的 Maya 版本（含共享组件选项和 MessageBox 显示回调）
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新委托（0-100）</param>
        /// <param name="logMessage">日志消息委托</param>
        /// <param name="showMessageBox">MessageBox 显示回调委托（用于线程安全调度）</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始执行 Maya 全版本清理 =====", DateTime.Now));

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

                int totalVersions = this._supportedVersions.Length;
                // Integer division drops the remainder. With 16 versions each step is 100 / 16 =
                // 6, so the loop ends at 96 rather than 100. An empty version list throws
                // DivideByZeroException here, and the catch below reports it as a failed run.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                // 遍历所有支持的版本
                foreach (int version in this._supportedVersions)
                {
                    if (logMessage != null)
                        logMessage(string.Format("\n[{0:HH:mm:ss}] ----- 开始清理 Maya {1} -----", DateTime.Now, version));

                    // 调用各版本的清理逻辑（不单独更新进度，由总进度统一管理）
                    switch (version)
                    {
                        // A version with no case here runs nothing, but it is still logged as
                        // finished and still advances the progress bar.
                        case 2011:
                            // Null is passed for progress so that each version's own 20–90 steps
                            // do not overwrite the overall bar and make it jump backwards between
                            // versions.
                            CleanMaya2011(null, logMessage, cleanSharedComponents);
                            break;
                        case 2012:
                            CleanMaya2012(null, logMessage, cleanSharedComponents);
                            break;
                        case 2013:
                            CleanMaya2013(null, logMessage, cleanSharedComponents);
                            break;
                        case 2014:
                            CleanMaya2014(null, logMessage, cleanSharedComponents);
                            break;
                        case 2015:
                            CleanMaya2015(null, logMessage, cleanSharedComponents);
                            break;
                        case 2016:
                            CleanMaya2016(null, logMessage, cleanSharedComponents);
                            break;
                        case 2017:
                            CleanMaya2017(null, logMessage, cleanSharedComponents);
                            break;
                        case 2018:
                            CleanMaya2018(null, logMessage, cleanSharedComponents);
                            break;
                        case 2019:
                            CleanMaya2019(null, logMessage, cleanSharedComponents);
                            break;
                        case 2020:
                            CleanMaya2020(null, logMessage, cleanSharedComponents);
                            break;
                        case 2022:
                            CleanMaya2022(null, logMessage, cleanSharedComponents);
                            break;
                        case 2023:
                            CleanMaya2023(null, logMessage, cleanSharedComponents);
                            break;
                        case 2024:
                            CleanMaya2024(null, logMessage, cleanSharedComponents);
                            break;
                        case 2025:
                            CleanMaya2025(null, logMessage, cleanSharedComponents);
                            break;
                        case 2026:
                            CleanMaya2026(null, logMessage, cleanSharedComponents);
                            break;
                        case 2027:
                            CleanMaya2027(null, logMessage, cleanSharedComponents);
                            break;
                    }

                    currentProgress += progressPerVersion;
                    if (currentProgress > 100)
                        currentProgress = 100;

                    if (updateProgress != null)
                        updateProgress(currentProgress);

                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] ----- Maya {1} 清理完成 -----", DateTime.Now, version));

                    // 版本间隔
                    System.Threading.Thread.Sleep(300);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] ===== Maya 全版本清理完成 =====", DateTime.Now));
            }
            catch (Exception ex)
            {
                // An exception in one version stops all later versions. Progress is forced to 100
                // and no dialog follows.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 全版本清理失败：{1}", DateTime.Now, ex.Message));

                if (updateProgress != null)
                    updateProgress(100);
                return;
            }

            // 检查用户偏好：是否显示完成对话框
            string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\MayaCleaner", "EditBox2Content", logMessage);
            // Same rule as the single-version path: only a trimmed "1" suppresses the dialog.
            if ((editBox2Content ?? "").Trim() != "1")
            {
                string tipMessage = CleanAllCompleteTip;
                if (showMessageBox != null)
                {
                    showMessageBox(tipMessage, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                else
                {
                    // MessageBox.Show blocks here, and progress is set to 100 only after it
                    // returns. On this path the bar stays at the loop's last value, for example
                    // 96, while the dialog is open.
                    MessageBox.Show(tipMessage, "清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            if (updateProgress != null)
                updateProgress(100);
        }

        #endregion

        #region Maya 2011 清理逻辑

        /// <summary>
        /// Cleans Maya 2011 in eight fixed steps, plus a ninth for shared components. Progress goes
        /// 20, 30 … 90 and never reaches 100, which is left to the caller. Each step logs as done
        /// without checking whether anything was actually found or deleted.
        /// </summary>
        private void CleanMaya2011(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The install path comes from the MAYA_INSTALL_LOCATION value of the InstallPath
            // subkey. It must be read before SOFTWARE\Autodesk\Maya\2011 is deleted in step 6, or
            // the install folder can no longer be located.
            string installPath = this.GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Maya\\2011\\Setup\\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "\u672a\u627e\u5230"));

            // Deletion is skipped when the value is missing or empty, or when IsRootDirectory
            // reports a root, so a root path read from the registry is never passed to
            // DeleteDirectory.
            if (!string.IsNullOrEmpty(installPath) && !this.IsRootDirectory(installPath))
            {
                this.DeleteDirectory(installPath);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installPath));
            }
            else
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            if (updateProgress != null)
                updateProgress(20);

            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Maya 2011 (64-bit)");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk MatchMover 2011 64-bit");
            // The Backburner Start Menu folder, and the Backburner program folder in step 8, are
            // also deleted by the 2012 cleanup. Cleaning one version removes them for any other
            // version that still uses them.
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Backburner");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Common Utilities");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Composite 2011 (64-bit)");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\DirectConnect 2010 R1 (64-bit)");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(30);

            this.DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Maya 2011 64-bit.lnk");
            this.DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Maya 2011.lnk");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null)
                updateProgress(40);

            // Each 32-character code here is the packed form of a braced product code. For
            // example, {470DA0AE-96BF-4F9C-888C-360DEF2DE71E} under Uninstall becomes
            // EA0AD074FB69C9F488C863D0FED27EE1. The same set of codes is removed again under
            // UserData in step 6, so a product added here also needs its UserData entry and its
            // braced Uninstall entry.
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\1A4BC7884BD542942A6CDCBC2773C67C");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\9E4B6FBD34DCA67498D5D486D814EC36");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\AE311EDD0BD586F4BB85F576DD32804B");
            // This code and the WOW6432Node {3D347E6D-...} entry are also removed by the 2012
            // cleanup. Cleaning either version clears them for both.
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\D6E743D330A524345BABA67781583F97");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\EA0AD074FB69C9F488C863D0FED27EE1");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FCA4737432097e048903CEDED0BC3CCD");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(50);

            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Maya\\2011");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Composite\\2011");
            // Composite settings are removed from both hives. Only the account running the cleaner
            // loses its HKCU copy; other accounts keep theirs.
            this.DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Composite\\2011");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{470DA0AE-96BF-4F9C-888C-360DEF2DE71E}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{47374ACF-9023-40e7-9830-ECED0DCBC3DC}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{887CB4A1-5DB4-4924-A2C6-CDCB72376CC7}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{DBF6B4E9-CD43-476A-895D-4D688D41CE63}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{DDE113EA-5DB0-4F68-BB58-5F67DD2308B4}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3D347E6D-5A03-4342-B5BA-6A771885F379}");
            // S-1-5-18 is the LocalSystem SID, under which per-machine installs are recorded.
            // Installer data kept under any other user SID is left in place.
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D6E743D330A524345BABA67781583F97");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\EA0AD074FB69C9F488C863D0FED27EE1");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\AE311EDD0BD586F4BB85F576DD32804B");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1A4BC7884BD542942A6CDCBC2773C67C");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9E4B6FBD34DCA67498D5D486D814EC36");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FCA4737432097e048903CEDED0BC3CCD");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(60);

            // AppData is read once here and reused for the Quick Launch shortcut in step 8.
            string appData = this.GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);
            this.DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\MAYAUL\\2011"));
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(70);

            this.DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Backburner");
            this.DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\DirectConnect2010 (64-bit)");
            this.DeleteDirectory("C:\\Program Files\\Autodesk\\MatchMover2011");
            this.DeleteDirectory("C:\\Program Files\\Autodesk\\Composite 2011\\");
            this.DeleteFile(Path.Combine(appData ?? "", "Microsoft\\Internet Explorer\\Quick Launch\\Maya 2011.lnk"));
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(80);

            // Shared components are cleared only when the user agreed. Progress still moves to 90
            // either way. In CleanAll this runs once for every version when enabled.
            if (cleanSharedComponents)
            {
                this.CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理共享组件", DateTime.Now));
            }
            if (updateProgress != null)
                updateProgress(90);
        }

        #endregion

        #region Maya 2012 清理逻辑
        /// <summary>
        /// Same step layout and progress values as the 2011 method, using the 2012 paths and
        /// product codes. Some Uninstall keys are named by display name instead of a braced code.
        /// </summary>
        private void CleanMaya2012(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            string installPath = this.GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Maya\\2012\\Setup\\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "\u672a\u627e\u5230"));

            if (!string.IsNullOrEmpty(installPath) && !this.IsRootDirectory(installPath))
            {
                this.DeleteDirectory(installPath);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, installPath));
            }
            else
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            if (updateProgress != null)
                updateProgress(20);

            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk MatchMover 2012 64-bit");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Maya 2012 64-bit");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Backburner");
            this.DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Composite 2012 64-bit");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(30);

            this.DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Maya 2012 64-bit.lnk");
            this.DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Maya 2012.lnk");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null)
                updateProgress(40);

            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\3CB432AEEF9343747BF270066888F9D6");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\4E4BB6E902B02294AA7362F05ACABF5A");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\6473E3CA81F8A8F45912413920C2E6A0");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\947F9254263C9114FA0AA0F3C19A42BA");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\D6E743D330A524345BABA67781583F97");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\F93DA4CFECD90DB47B0DC718EC9B0FB4");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(50);

            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Maya\\2012");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Composite\\2012");
            this.DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Composite\\2012");
            this.DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Maya-2012-x64");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{4529F749-C362-4119-AFA0-0A3F1CA924AB}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{9E6BB4E4-0B20-4922-AA37-260FA5ACFBA5}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AC3E3746-8F18-4F8A-9521-1493022C6E0A}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EA234BC3-39FE-4734-B72F-076086889F6D}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{FC4AD39F-9DCE-4BD0-B7D0-7C81CEB9F04B}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk DirectConnect 2012 64-bit");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Maya 2012 64-bit");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3D347E6D-5A03-4342-B5BA-6A771885F379}");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\backburner\\2012.0");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D6E743D330A524345BABA67781583F97");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\947F9254263C9114FA0AA0F3C19A42BA");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\3CB432AEEF9343747BF270066888F9D6");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F93DA4CFECD90DB47B0DC718EC9B0FB4");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4E4BB6E902B02294AA7362F05ACABF5A");
            this.DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6473E3CA81F8A8F45912413920C2E6A0");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress(60);

            string appData = this.GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);
            this.DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\MAYAUL\\2012"));
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(70);

            this.DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\DirectConnect2012 (64-bit)");
            this.DeleteDirectory("C:\\Program Files\\Autodesk\\MatchMover2012");
            this.DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Backburner");
            this.DeleteDirectory("C:\\Program Files\\Autodesk\\Composite 2012");
            this.DeleteFile(Path.Combine(appData ?? "", "Microsoft\\Internet Explorer\\Quick Launch\\Maya 2012.lnk"));
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress(80);

            if (cleanSharedComponents)
            {
                this.CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理共享组件", DateTime.Now));
            }
            if (updateProgress != null)
                updateProgress(90);
        }
        #endregion
    }
}

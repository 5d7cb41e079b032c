/*
 * Wires the error-repair buttons to repair routines that run on background threads, and runs the
 * CAD font install. RunErrorRepair is the common path for the repairs. It resets the home page log
 * and progress bar on the UI thread, then a worker runs the chosen routine and passes it
 * LogMessage and UpdateProgressBar as callbacks. The worker turns the outcome or an exception into
 * a message box shown through ShowMessageFromWorker. Several buttons share one routine and differ
 * only in the title used in the log and the message. The font button first asks for AutoCAD
 * versions in a modal dialog, then installs on a worker and shows the returned summary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Norreren.Utils;

namespace Norreren
{
    public partial class Form1 : AntdUI.BorderlessForm
    {
        // ========== 错误修复功能 ==========
        private readonly ErrorRepairService _errorRepairService = new ErrorRepairService();

        /// <summary>
        /// 在后台线程中执行一项错误修复，日志写入首页日志框并更新进度条，结束后弹出提示。
        /// LogMessage and UpdateProgressBar marshal themselves, so the repair may call them from
        /// the worker thread.
        /// </summary>
        private void RunErrorRepair(string title, Action<Action<string>, Action<int>> repair)
        {
            // These resets run on the UI thread before the worker starts, so a new run never shows
            // the previous run's log or progress.
            progressBar1.Value = 0;
            SetHomeProgressBarActive(true);
            textBox1.Clear();
            LogMessage($"===== {title}开始 =====");
            LogMessage("");

            new Thread(() =>
            {
                string message;
                MessageBoxIcon icon;
                try
                {
                    // The routine gets two callbacks: one writes a log line and one sets the
                    // progress percentage. Any exception it throws ends the run with an error
                    // message.
                    repair(LogMessage, UpdateProgressBar);
                    LogMessage("");
                    LogMessage($"{title}完成");
                    message = $"{title}完成！\n\n详细结果请查看操作日志。";
                    icon = MessageBoxIcon.Information;
                }
                catch (Exception ex)
                {
                    // Only the error line gets a timestamp. ex.Message appears both in the log and
                    // in the message box.
                    LogMessage($"[{DateTime.Now:HH:mm:ss}] {title}过程中发生错误：{ex.Message}");
                    message = $"{title}失败：{ex.Message}";
                    icon = MessageBoxIcon.Error;
                }
                // Forcing 100 sends the bar back to its idle colour, also after a failure.
                UpdateProgressBar(100);
                // The box is shown through Invoke, so this worker thread waits until the user
                // closes it.
                ShowMessageFromWorker(message, title, icon);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// 从后台线程在主窗口上弹出提示；窗口已关闭时忽略。
        /// </summary>
        private void ShowMessageFromWorker(string message, string title, MessageBoxIcon icon)
        {
            // Invoke needs a window handle, so a form that has no handle or is already disposed
            // gets no message. A close that happens between this check and Invoke is caught below.
            if (this.IsDisposed || !this.IsHandleCreated)
                return;
            try
            {
                // Passing this as the owner keeps the message box in front of the main form.
                this.Invoke(new MethodInvoker(() => MessageBox.Show(this, message, title, MessageBoxButtons.OK, icon)));
            }
            catch (ObjectDisposedException)
            {
                // 窗口已释放，忽略
            }
            catch (InvalidOperationException)
            {
                // 窗口句柄已释放，忽略
            }
        }

        /// <summary>
        /// The titles differ only in the text shown. Buttons for different error codes that pass
        /// the same service method run the same repair.
        /// </summary>
        private void btnFix1603_Click(object sender, EventArgs e) => RunErrorRepair("错误1603修复", _errorRepairService.FixFatalInstallError);
        private void btnFix1625_Click(object sender, EventArgs e) => RunErrorRepair("错误1625修复", _errorRepairService.RemoveInstallerPolicies);
        private void btnFix1644_Click(object sender, EventArgs e) => RunErrorRepair("错误1644修复", _errorRepairService.RemoveInstallerPolicies);
        private void btnFix1606_Click(object sender, EventArgs e) => RunErrorRepair("错误1606修复", _errorRepairService.ResetShellFolders);
        private void btnFix1327_Click(object sender, EventArgs e) => RunErrorRepair("错误1327修复", _errorRepairService.ResetShellFolders);
        private void btnFixRestartLoop_Click(object sender, EventArgs e) => RunErrorRepair("安装重启循环修复", _errorRepairService.ClearPendingReboot);
        private void btnFix1618_Click(object sender, EventArgs e) => RunErrorRepair("错误1618修复", _errorRepairService.ClearInstallInProgress);
        private void btnFix1622_Click(object sender, EventArgs e) => RunErrorRepair("错误1622修复", _errorRepairService.ResetTempFolder);
        private void btnFix1632_Click(object sender, EventArgs e) => RunErrorRepair("错误1632修复", _errorRepairService.ResetTempFolder);
        private void btnFix2503_Click(object sender, EventArgs e) => RunErrorRepair("错误2503修复", _errorRepairService.GrantInstallerFolderAccess);
        private void btnFix2755_Click(object sender, EventArgs e) => RunErrorRepair("错误2755修复", _errorRepairService.GrantInstallerFolderAccess);
        private void btnFix1402_1406_Click(object sender, EventArgs e) => RunErrorRepair("错误1402/1406修复", _errorRepairService.GrantAutodeskRegistryAccess);
        private void btnFix5_Click(object sender, EventArgs e)
        {
            // The same paid repair as the home page's 文件夹权限修复, behind the same check.
            if (!CheckFunctionPermission("文件权限修复")) return;
            // The method group fits RunErrorRepair's delegate shape, which is a log callback and a
            // progress callback. It runs only if CheckFunctionPermission allows it.
            RunErrorRepair("错误5修复", FolderPermissionRepair.RepairAllAutodeskDirectories);
        }
        private void btnFix1714_Click(object sender, EventArgs e) => RunErrorRepair("错误1714修复", _errorRepairService.RemoveOrphanedRegistrations);
        private void btnFix1722_Click(object sender, EventArgs e) => RunErrorRepair("错误1722修复", _errorRepairService.RepairRuntimes);
        private void btnFix1935_Click(object sender, EventArgs e) => RunErrorRepair("错误1935修复", _errorRepairService.RepairRuntimes);
        private void btnFix1308_Click(object sender, EventArgs e) => RunErrorRepair("错误1308修复", _errorRepairService.FixSourceAndShortcuts);
        private void btnFix1909_Click(object sender, EventArgs e) => RunErrorRepair("错误1909修复", _errorRepairService.FixSourceAndShortcuts);
        private void btnFixWebView2_Click(object sender, EventArgs e) => RunErrorRepair("WebView2修复", _errorRepairService.FixWebView2);
        private void btnFixCrash2020_2026_Click(object sender, EventArgs e) => RunErrorRepair("CAD2020-2026启动崩溃修复", _errorRepairService.ResetCadUserSettings);
        private void btnFixVlCrx_Click(object sender, EventArgs e) => RunErrorRepair("vl.crx加载错误修复", _errorRepairService.RemoveLispAutoload);
        private void btnRemoveGenuineService_Click(object sender, EventArgs e) => RunErrorRepair("删除Genuine Service", _errorRepairService.RemoveGenuineService);
        private void btnRemoveA360Drive_Click(object sender, EventArgs e) => RunErrorRepair("删除A360 Desktop", _errorRepairService.RemoveA360Drive);
        private void btnRemoveLicense2009_2021_Click(object sender, EventArgs e) => RunErrorRepair("删除2009-2021版本许可", _errorRepairService.RemoveLicenseData2009To2021);
        private void btnRemoveLicense2004_2008_Click(object sender, EventArgs e) => RunErrorRepair("删除2004-2008版本许可", _errorRepairService.RemoveLicenseData2004To2008);
        private void btnFix1_Click(object sender, EventArgs e) => RunErrorRepair("安装错误1修复", _errorRepairService.ResetInstallerState);
        private void btnFix2_Click(object sender, EventArgs e) => RunErrorRepair("安装错误2修复", _errorRepairService.ResetInstallerState);
        private void btnFix3_Click(object sender, EventArgs e) => RunErrorRepair("安装错误3修复", _errorRepairService.ResetInstallerState);
        private void btnFix15_Click(object sender, EventArgs e) => RunErrorRepair("安装错误15修复", _errorRepairService.ResetInstallerState);
        private void btnFix16_Click(object sender, EventArgs e) => RunErrorRepair("安装错误16修复", _errorRepairService.ResetInstallerState);
        private void btnFix103_Click(object sender, EventArgs e) => RunErrorRepair("安装错误103修复", _errorRepairService.ResetInstallerState);
        private void btnFix270_Click(object sender, EventArgs e) => RunErrorRepair("安装错误270修复", _errorRepairService.ResetInstallerState);
        private void btnFix4000_Click(object sender, EventArgs e) => RunErrorRepair("安装错误4000修复", _errorRepairService.ResetInstallerState);
        private void btnFix4005_Click(object sender, EventArgs e) => RunErrorRepair("安装错误4005修复", _errorRepairService.ResetInstallerState);
        private void btnAdskInstall_Click(object sender, EventArgs e) => RunErrorRepair("Autodesk安装程序修复", _errorRepairService.ResetInstallerState);
        private void btnAdskUninstall_Click(object sender, EventArgs e) => RunErrorRepair("Autodesk卸载程序修复", _errorRepairService.ResetInstallerState);

        // ========== CAD 常用字体安装 ==========
        /// <summary>
        /// 选择 AutoCAD 版本后在后台线程安装字体，完成后显示安装结果。
        /// </summary>
        private void btnCadFonts_Click(object sender, EventArgs e)
        {
            List<ErrorRepairService.CadVersionInfo> versions;
            using (var form = new CadFontInstallForm())
            {
                // Cancelling the dialog returns before anything is logged or started.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                // The selection is read before the using block disposes the form.
                versions = form.SelectedVersions;
            }

            LogMessage($"[{DateTime.Now:HH:mm:ss}] 正在下载并安装 CAD 常用字体，请稍候...");
            new Thread(() =>
            {
                // Runs on the worker thread with the captured version list. The returned text
                // becomes the body of the message box, and the home progress bar is not changed.
                string summary = new CadFontInstallService().InstallCadFonts(versions);
                LogMessage($"[{DateTime.Now:HH:mm:ss}] CAD 常用字体安装结束");
                ShowMessageFromWorker(summary, "安装 CAD 常用字体", MessageBoxIcon.Information);
            })
            { IsBackground = true }.Start();
        }
    }
}

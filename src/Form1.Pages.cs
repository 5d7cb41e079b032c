/*
 * Runs the main form's page-level behaviour: it loads an announcement ticker and the operation-log
 * text in the background, filters and repacks a grid of error-repair buttons from a search box,
 * switches pages and menu highlights, and handles clicks that start cleanup, recharge, uninstall,
 * permission repair and helper dialogs. Network and disk work runs on dedicated background threads
 * or the thread pool, and results come back to the UI thread through Invoke or BeginInvoke after
 * IsDisposed checks. A search goes from PerformErrorRepairSearch to either the numeric or the text
 * filter, and falls back to ResetErrorRepairFilter when the box is empty or nothing matches. All
 * three share tableErrorButtons, a 47-pixel row height and the final panel8 relayout. Progress and
 * log output go through UpdateProgressBar and LogMessage, which re-invoke themselves on the UI
 * thread when a worker calls them; UpdateProgressBar also switches the bar colour through
 * SetHomeProgressBarActive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Norreren.Services;
using Norreren.Utils;
using AntdUI;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Form1 : AntdUI.BorderlessForm
    {
        /// <summary>
        /// 加载滚动公告（从右侧开始滚动显示）。
        /// </summary>
        private void LoadScrollAnnouncement()
        {
            // This outer try only covers creating and starting the thread; failures inside the
            // worker are caught by the inner try, so a failed fetch leaves the label's current
            // text in place.
            try
            {
                // A dedicated thread keeps the download off the UI thread; IsBackground (set
                // below) means it does not keep the process alive when the form exits.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        // 使用时间戳参数避免缓存，HTTPS 失败时回退到 HTTP
                        string t = DateTime.Now.Ticks.ToString();
                        // The tick count differs on every call, so each request URL is unique; the
                        // backup URL carries the same query over plain HTTP.
                        string primaryUrl = "https://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=topannouncement&t=" + t;
                        string backupUrl = "http://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=topannouncement&t=" + t;

                        // The numeric and boolean arguments are interpreted by HttpClientHelper;
                        // this call passes false and 0 in the last two positions, where
                        // LoadOperationLogText passes true and 60.
                        string json = HttpClientHelper.DownloadStringWithFallback(
                            primaryUrl,
                            backupUrl,
                            3,
                            0,
                            System.Text.Encoding.UTF8,
                            false,
                            0
                        );
                        
                        // A null download becomes an empty string, so the label is cleared instead
                        // of throwing; unlike the operation-log loader, an empty or whitespace
                        // result is still applied here.
                        string text = (json ?? "").Trim();

                        // 在UI线程更新标签
                        if (this.InvokeRequired)
                        {
                            // Invoke blocks this worker until the UI thread has applied the text
                            // and position; if the form is already gone the exception lands in the
                            // catch below.
                            this.Invoke(new Action(() =>
                            {
                                // The text is set before measuring so label1.Width reflects the
                                // new announcement when the start position is computed.
                                label1.Text = text;
                                // 重置滚动位置，确保新公告从右侧开始
                                _scrollX = panel2.Width - label1.Width;
                                // When the label is wider than the panel, e.g. 800 in 600, the
                                // value would be -200; it is replaced by 600, so the text starts
                                // fully past the right edge.
                                if (_scrollX < 0) _scrollX = panel2.Width;
                                label1.Location = new System.Drawing.Point(_scrollX, label1.Location.Y);
                            }));
                        }
                        else
                        {
                            // Same update as the Invoke branch, run directly when the caller is
                            // already on the UI thread.
                            label1.Text = text;
                            // 重置滚动位置，确保新公告从右侧开始
                            _scrollX = panel2.Width - label1.Width;
                            if (_scrollX < 0) _scrollX = panel2.Width;
                            label1.Location = new System.Drawing.Point(_scrollX, label1.Location.Y);
                        }
                    }
                    catch (Exception)
                    {
                        // 加载失败时保持默认提示
                        try { }
                        catch { }
                    }
                })
                {
                    IsBackground = true
                }.Start();
            }
            catch { }
        }

        /// <summary>
        /// 【首页】从服务器读取「操作日志」文案并填入主界面日志框。
        /// </summary>
        private void LoadOperationLogText()
        {
            try
            {
                // The thread pool is used here instead of a dedicated thread; the work item ends
                // as soon as the text is handed to the UI.
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        string httpsUrl = "https://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=operationlog";
                        string httpUrl = "http://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=operationlog";

                        // The last two arguments (true, 60) differ from the announcement download;
                        // their meaning is defined by HttpClientHelper.
                        string text = HttpClientHelper.DownloadStringWithFallback(
                            httpsUrl,
                            httpUrl,
                            3,
                            0,
                            System.Text.Encoding.UTF8,
                            true,
                            60
                        );

                        // An empty or whitespace response leaves textBox1 unchanged rather than
                        // clearing the existing log.
                        if (string.IsNullOrWhiteSpace(text))
                            return;

                        // Every line ending becomes the platform newline; "\r\n" is replaced first
                        // so it turns into one break, not two. Example: "a\rb\r\nc" becomes "a",
                        // "b", "c" on three lines.
                        string normalized = text
                            .Replace("\r\n", "\n")
                            .Replace("\r", "\n")
                            .Replace("\n", Environment.NewLine)
                            .Trim();

                        // Skips the UI call when the form is already disposed, since BeginInvoke
                        // on a disposed control throws.
                        if (this.IsDisposed)
                            return;

                        if (this.InvokeRequired)
                        {
                            // BeginInvoke does not block the pool thread; the disposal check is
                            // repeated inside because the form can close before the queued
                            // delegate runs.
                            this.BeginInvoke(new Action(() =>
                            {
                                if (!this.IsDisposed)
                                    textBox1.Text = normalized;
                            }));
                        }
                        else
                        {
                            textBox1.Text = normalized;
                        }
                    }
                    catch (Exception)
                    {
                        try { }
                        catch { }
                    }
                });
            }
            catch { }
        }

        /// <summary>
        /// Search button; runs the same search as pressing Enter in textBox2.
        /// </summary>
        private void imageButton18_Click(object sender, EventArgs e)
        {
            PerformErrorRepairSearch();
        }

        private void textBox2_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter triggers the search; Handled and SuppressKeyPress stop the key from reaching
            // the TextBox, so no character or beep is produced.
            if (e.KeyCode == Keys.Enter)
            {
                PerformErrorRepairSearch();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// ErrorSearchPlaceholder doubles as a hint text; focusing the box removes it and switches
        /// to normal text colour so the user types into an empty field.
        /// </summary>
        private void textBox2_Enter(object sender, EventArgs e)
        {
            if (textBox2.Text == ErrorSearchPlaceholder)
            {
                textBox2.Text = string.Empty;
                textBox2.ForeColor = SystemColors.WindowText;
            }
        }

        /// <summary>
        /// Leaving an empty or whitespace-only box puts the hint back in the dimmer colour and
        /// restores the full, unfiltered grid.
        /// </summary>
        private void textBox2_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox2.Text))
            {
                textBox2.Text = ErrorSearchPlaceholder;
                textBox2.ForeColor = SystemColors.WindowFrame;
                ResetErrorRepairFilter();
            }
        }

        /// <summary>
        /// 执行错误修复搜索功能
        /// </summary>
        private void PerformErrorRepairSearch()
        {
            // Without the table there is nothing to filter or lay out.
            if (tableErrorButtons == null)
                return;

            // A null Text is treated as empty, which leads to the reset path below.
            string keyword = textBox2.Text?.Trim() ?? string.Empty;

            // 如果关键字为空或是提示文本，恢复默认排序
            if (string.IsNullOrEmpty(keyword) || keyword == ErrorSearchPlaceholder)
            {
                // The placeholder text counts as no search, so the hint itself never filters the
                // grid.
                ResetErrorRepairFilter();
                return;
            }

            // 判断是否为数字搜索
            string digitKeyword = new string(keyword.Where(char.IsDigit).ToArray());
            // Any digit anywhere sends the search down the numeric path using only the digits.
            // Example: "error 1603" gives "1603", while a keyword with no digits goes to the text
            // filter unchanged.
            if (!string.IsNullOrEmpty(digitKeyword))
            {
                ApplyNumericErrorFilter(digitKeyword);
            }
            else
            {
                ApplyTextErrorFilter(keyword);
            }
        }

        /// <summary>
        /// 数字过滤（如 1603、103、2020、2024 等）- 支持精准匹配优先
        /// </summary>
        private void ApplyNumericErrorFilter(string digitKeyword)
        {
            // Same guard as the caller, since this method can be called on its own.
            if (tableErrorButtons == null)
                return;

            if (string.IsNullOrWhiteSpace(digitKeyword))
            {
                ResetErrorRepairFilter();
                return;
            }

            digitKeyword = digitKeyword.Trim();

            // 所有错误修复按钮集合
            System.Windows.Forms.Button[] allButtons = new[]
            {
                btnFix1603,
                btnFix1625,
                btnFix1606,
                btnFixRestartLoop,
                btnFix103,
                btnFixCrash2020_2026,
                btnFix1622,
                btnFix4005,
                btnFix4000,
                btnFix270,
                btnFix1632,
                btnFix1,
                btnFix3,
                btnRemoveGenuineService,
                btnFix15,
                btnRemoveLicense2009_2021,
                btnFix1909,
                btnFixVlCrx,
                btnRemoveLicense2004_2008,
                btnFixWebView2,
                btnRemoveA360Drive,
                btnFix1402_1406,
                btnFix1327,
                btnFix1935,
                btnFix2503,
                btnFix2755,
                btnFix1714,
                btnFix1722,
                btnFix1308,
                btnFix1618,
                btnFix2,
                btnFix5,
                btnFix1644,
                btnFix16,
                btnAdskInstall,
                btnAdskUninstall,
            };

            // 先隐藏所有按钮
            foreach (var b in allButtons)
            {
                // Every listed button is hidden first so only matches reappear; a button left out
                // of this list stays visible in its old cell.
                if (b != null) b.Visible = false;
            }

            // 收集匹配的按钮（精准匹配优先）
            List<System.Windows.Forms.Button> matched = new List<System.Windows.Forms.Button>();
            foreach (var b in allButtons)
            {
                // Null entries are skipped here and in the hide loop above.
                if (b == null) continue;

                string text = b.Text ?? string.Empty;
                // Digits are pulled from the button caption the same way as from the keyword, e.g.
                // a caption containing "1402" and "1406" yields "14021406".
                string btnDigits = new string(text.Where(char.IsDigit).ToArray());

                bool isMatch = false;
                // Captions with no digits can never match a numeric search.
                if (!string.IsNullOrEmpty(btnDigits))
                {
                    // 1. 数字完全相同
                    if (btnDigits == digitKeyword)
                    {
                        // Exact match works for any keyword length, so a one-digit keyword such as
                        // "1" only matches a caption whose digits are exactly "1".
                        isMatch = true;
                    }
                    // 2. 关键字不少于 3 位时，允许包含匹配
                    else if (digitKeyword.Length >= 3 && btnDigits.Contains(digitKeyword))
                    {
                        // From three digits on, a substring match is allowed, e.g. "202" matches
                        // "20202026" and "2503" matches any caption whose digits contain it.
                        isMatch = true;
                    }
                    // 3. 开头包含匹配
                    else if (digitKeyword.Length >= 2 && btnDigits.StartsWith(digitKeyword))
                    {
                        // A prefix match only adds anything for two-digit keywords, because longer
                        // keywords are already covered by the substring rule. Example: "16"
                        // matches "1603", "1606", "1618", "1644" and "16".
                        isMatch = true;
                    }
                }

                if (isMatch)
                {
                    // matched keeps the order of allButtons, and that order becomes the order of
                    // the repacked grid.
                    matched.Add(b);
                }
            }

            // The full grid is restored before the dialog opens, so the user never sees an empty
            // grid behind the message.
            if (matched.Count == 0)
            {
                ResetErrorRepairFilter();
                MessageBox.Show(
                    "没有查询到相关功能，请返回或更换关键字。",
                    "提示",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // 重新排列匹配的按钮
            var newMargin = new Padding(4, 4, 4, 4);

            for (int i = 0; i < matched.Count; i++)
            {
                var btn = matched[i];
                // Matches are packed row by row from the top left. With 3 columns, the fifth match
                // (i = 4) goes to row 1, column 1.
                int row = i / tableErrorButtons.ColumnCount;
                int col = i % tableErrorButtons.ColumnCount;

                // Moving a button's cell changes only its position; ResetErrorRepairFilter later
                // puts every button back in its fixed cell.
                tableErrorButtons.SetCellPosition(btn, new TableLayoutPanelCellPosition(col, row));
                btn.Visible = true;

                // 移除单一命中时的居中偏移，保持与默认风格一致
                if (btn is ErrorRepairButton)
                {
                    // Only ErrorRepairButton instances get the uniform 4-pixel margin; other
                    // button types keep their margin.
                    btn.Margin = newMargin;
                }
            }

            // 调整行高，确保只显示有按钮的行
            float rowHeight = 47f;

            // 遍历所有行，只显示包含按钮的行
            for (int i = 0; i < tableErrorButtons.RowCount; i++)
            {
                // 检查这一行是否有按钮
                bool hasButton = false;
                // Occupancy is checked against every control in the table, not only the listed
                // buttons, so any other visible control keeps its row open.
                foreach (Control control in tableErrorButtons.Controls)
                {
                    if (tableErrorButtons.GetRow(control) == i && control.Visible)
                    {
                        hasButton = true;
                        break;
                    }
                }

                // 设置行样式
                var rowStyle = tableErrorButtons.RowStyles[i];
                // Rows with a visible control get 47 pixels and the rest get 0. Example: 5 matches
                // in 3 columns leave rows 0 and 1 at 47 and all later rows collapsed.
                rowStyle.SizeType = SizeType.Absolute;
                if (hasButton)
                {
                    rowStyle.Height = rowHeight;
                }
                else
                {
                    rowStyle.Height = 0; // 隐藏空行
                }
            }

            // 强制刷新布局
            tableErrorButtons.PerformLayout();

            // 重置父容器布局，确保解除挤压
            if (panel8 != null)
            {
                // panel8 is relaid out and repainted after the table so its size change is picked
                // up.
                panel8.PerformLayout();
                panel8.Invalidate();
            }
        }

        /// <summary>
        /// 文本关键字过滤
        /// </summary>
        private void ApplyTextErrorFilter(string textKeyword)
        {
            // Same guard as the numeric filter.
            if (tableErrorButtons == null)
                return;

            // Null becomes empty, and an empty keyword resets the grid instead of matching every
            // caption.
            textKeyword = textKeyword?.Trim() ?? string.Empty;

            if (string.IsNullOrEmpty(textKeyword))
            {
                ResetErrorRepairFilter();
                return;
            }

            // Both keyword and caption are lower-cased with invariant rules, so "Crash" and
            // "CRASH" match the same captions.
            string keyword = textKeyword.ToLowerInvariant();

            // 所有错误修复按钮集合
            System.Windows.Forms.Button[] allButtons = new[]
            {
                btnFix1603,
                btnFix1625,
                btnFix1606,
                btnFixRestartLoop,
                btnFix103,
                btnFixCrash2020_2026,
                btnFix1622,
                btnFix4005,
                btnFix4000,
                btnFix270,
                btnFix1632,
                btnFix1,
                btnFix3,
                btnRemoveGenuineService,
                btnFix15,
                btnRemoveLicense2009_2021,
                btnFix1909,
                btnFixVlCrx,
                btnRemoveLicense2004_2008,
                btnFixWebView2,
                btnRemoveA360Drive,
                btnFix1402_1406,
                btnFix1327,
                btnFix1935,
                btnFix2503,
                btnFix2755,
                btnFix1714,
                btnFix1722,
                btnFix1308,
                btnFix1618,
                btnFix2,
                btnFix5,
                btnFix1644,
                btnFix16,
                btnAdskInstall,
                btnAdskUninstall,
            };

            // 1. 先隐藏所有按钮
            foreach (var b in allButtons)
            {
                // Hides every listed button before collecting matches, as in the numeric filter.
                if (b != null) b.Visible = false;
            }

            // 2. 收集匹配的按钮
            List<System.Windows.Forms.Button> matched = new List<System.Windows.Forms.Button>();
            foreach (var b in allButtons)
            {
                if (b == null) continue;
                // A null caption becomes empty and can only contain an empty keyword, which is
                // already excluded above.
                string text = (b.Text ?? string.Empty).ToLowerInvariant();

                // This is a plain substring test with no ranking; matches keep the order of
                // allButtons.
                if (text.Contains(keyword))
                {
                    matched.Add(b);
                }
            }

            // 3. 如果没有找到任何匹配的按钮，弹出窗口提示
            if (matched.Count == 0)
            {
                // Same no-match handling as the numeric filter: full grid first, then the message.
                ResetErrorRepairFilter();
                MessageBox.Show(
                    "没有查询到相关功能，请返回或更换关键字。",
                    "提示",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // 4. 重新排列匹配的按钮
            var newMargin = new Padding(4, 4, 4, 4);

            for (int i = 0; i < matched.Count; i++)
            {
                var btn = matched[i];
                // Same row-major packing as the numeric filter, based on the table's current
                // ColumnCount.
                int row = i / tableErrorButtons.ColumnCount;
                int col = i % tableErrorButtons.ColumnCount;

                tableErrorButtons.SetCellPosition(btn, new TableLayoutPanelCellPosition(col, row));
                btn.Visible = true;

                // Only ErrorRepairButton instances receive the 4-pixel margin.
                if (btn is ErrorRepairButton)
                {
                    btn.Margin = newMargin;
                }
            }

            // 5. 调整行高，确保只显示有按钮的行
            float rowHeight = 47f;

            // Collapses rows that hold no visible control to height 0 and gives the others 47
            // pixels, the same rule as the numeric filter.
            for (int i = 0; i < tableErrorButtons.RowCount; i++)
            {
                bool hasButton = false;
                foreach (Control control in tableErrorButtons.Controls)
                {
                    if (tableErrorButtons.GetRow(control) == i && control.Visible)
                    {
                        hasButton = true;
                        break;
                    }
                }

                var rowStyle = tableErrorButtons.RowStyles[i];
                // Absolute sizing is forced so a height of 0 really hides the row.
                rowStyle.SizeType = SizeType.Absolute;
                if (hasButton)
                {
                    rowStyle.Height = rowHeight;
                }
                else
                {
                    rowStyle.Height = 0; // 隐藏空行
                }
            }

            // 6. 强制刷新布局
            tableErrorButtons.PerformLayout();

            // 7. 重置底层面板布局，解除布局引擎对原面板的滞留挤压
            if (panel8 != null)
            {
                // Relays out and repaints the outer panel after the table has changed size.
                panel8.PerformLayout();
                panel8.Invalidate();
            }
        }

        /// <summary>
        /// 恢复错误修复按钮的原始排序
        /// </summary>
        private void ResetErrorRepairFilter()
        {
            // Also reached from the search box and both filters; without the table there is
            // nothing to restore.
            if (tableErrorButtons == null)
                return;

            // 显示所有按钮
            foreach (Control control in tableErrorButtons.Controls)
            {
                // Every control in the table becomes visible, including any the filters never
                // touch.
                control.Visible = true;
            }

            // 恢复原始布局排序（3列）
            // 第0行
            tableErrorButtons.SetCellPosition(btnFix1603, new TableLayoutPanelCellPosition(0, 0));
            // The default grid is hard-coded as (column, row) pairs; a new button needs its own
            // entry here, or after a search it stays wherever the filter last placed it.
            tableErrorButtons.SetCellPosition(btnFix1625, new TableLayoutPanelCellPosition(1, 0));
            tableErrorButtons.SetCellPosition(btnFix1606, new TableLayoutPanelCellPosition(2, 0));

            // 第1行
            tableErrorButtons.SetCellPosition(btnFixRestartLoop, new TableLayoutPanelCellPosition(0, 1));
            tableErrorButtons.SetCellPosition(btnFix103, new TableLayoutPanelCellPosition(1, 1));
            tableErrorButtons.SetCellPosition(btnFixCrash2020_2026, new TableLayoutPanelCellPosition(2, 1));

            // 第2行
            tableErrorButtons.SetCellPosition(btnFix1622, new TableLayoutPanelCellPosition(0, 2));
            tableErrorButtons.SetCellPosition(btnFix4005, new TableLayoutPanelCellPosition(1, 2));
            tableErrorButtons.SetCellPosition(btnFix4000, new TableLayoutPanelCellPosition(2, 2));

            // 第3行
            tableErrorButtons.SetCellPosition(btnFix270, new TableLayoutPanelCellPosition(0, 3));
            tableErrorButtons.SetCellPosition(btnFix1632, new TableLayoutPanelCellPosition(1, 3));
            tableErrorButtons.SetCellPosition(btnFix1, new TableLayoutPanelCellPosition(2, 3));

            // 第4行
            tableErrorButtons.SetCellPosition(btnFix3, new TableLayoutPanelCellPosition(0, 4));
            tableErrorButtons.SetCellPosition(btnRemoveGenuineService, new TableLayoutPanelCellPosition(1, 4));
            tableErrorButtons.SetCellPosition(btnFix15, new TableLayoutPanelCellPosition(2, 4));

            // 第5行
            tableErrorButtons.SetCellPosition(btnRemoveLicense2009_2021, new TableLayoutPanelCellPosition(0, 5));
            tableErrorButtons.SetCellPosition(btnFix1909, new TableLayoutPanelCellPosition(1, 5));
            tableErrorButtons.SetCellPosition(btnFixVlCrx, new TableLayoutPanelCellPosition(2, 5));
            tableErrorButtons.SetCellPosition(btnRemoveLicense2004_2008, new TableLayoutPanelCellPosition(2, 5));

            // 第6行及以后
            tableErrorButtons.SetCellPosition(btnFixWebView2, new TableLayoutPanelCellPosition(0, 6));
            tableErrorButtons.SetCellPosition(btnRemoveA360Drive, new TableLayoutPanelCellPosition(1, 6));
            tableErrorButtons.SetCellPosition(btnFix1402_1406, new TableLayoutPanelCellPosition(2, 6));
            tableErrorButtons.SetCellPosition(btnFix1327, new TableLayoutPanelCellPosition(0, 7));
            tableErrorButtons.SetCellPosition(btnFix1935, new TableLayoutPanelCellPosition(1, 7));
            tableErrorButtons.SetCellPosition(btnFix2503, new TableLayoutPanelCellPosition(2, 7));
            tableErrorButtons.SetCellPosition(btnFix2755, new TableLayoutPanelCellPosition(0, 8));
            tableErrorButtons.SetCellPosition(btnFix1714, new TableLayoutPanelCellPosition(1, 8));
            tableErrorButtons.SetCellPosition(btnFix1722, new TableLayoutPanelCellPosition(2, 8));
            tableErrorButtons.SetCellPosition(btnFix1308, new TableLayoutPanelCellPosition(0, 9));
            tableErrorButtons.SetCellPosition(btnFix1618, new TableLayoutPanelCellPosition(1, 9));
            tableErrorButtons.SetCellPosition(btnFix2, new TableLayoutPanelCellPosition(2, 9));
            tableErrorButtons.SetCellPosition(btnFix5, new TableLayoutPanelCellPosition(0, 10));
            tableErrorButtons.SetCellPosition(btnAdskInstall, new TableLayoutPanelCellPosition(1, 10));
            // btnFix1644 is the only button checked for null before it is placed.
            if (btnFix1644 != null)
            {
                tableErrorButtons.SetCellPosition(btnFix1644, new TableLayoutPanelCellPosition(2, 10));
            }

            // 第11行
            tableErrorButtons.SetCellPosition(btnFix16, new TableLayoutPanelCellPosition(1, 11));
            // In row 11, btnAdskUninstall takes column 0 and btnFix16 column 1.
            tableErrorButtons.SetCellPosition(btnAdskUninstall, new TableLayoutPanelCellPosition(0, 11));



            // 重置按钮的边距
            SetErrorRepairButtonMargins();

            // 恢复行样式 - 所有行使用统一行高
            float rowHeight = 47f;

            // 恢复所有行的样式
            for (int i = 0; i < tableErrorButtons.RowCount; i++)
            {
                // Every row goes back to an absolute 47 pixels, undoing the 0 heights set by
                // filtering; RowStyles must hold at least RowCount entries or the indexer throws.
                var rowStyle = tableErrorButtons.RowStyles[i];
                rowStyle.SizeType = SizeType.Absolute;
                rowStyle.Height = rowHeight;
            }

            // 强制刷新布局
            tableErrorButtons.PerformLayout();

            // 重置底层面板布局，解除布局引擎挤压状态
            if (panel8 != null)
            {
                // Relays out and repaints the outer panel after the table's rows are restored.
                panel8.PerformLayout();
                panel8.Invalidate();
            }
        }



        /// <summary>
        /// 更新分组标题的可见性：只要有任一按钮可见就显示标题
        /// </summary>
        private void UpdateGroupTitleVisibility(System.Windows.Forms.Label title, params System.Windows.Forms.Button[] buttons)
        {
            // Missing title or no buttons leaves the title's visibility as it is.
            if (title == null || buttons == null || buttons.Length == 0)
                return;

            // The title shows if at least one non-null button is visible and hides when all are
            // hidden or null.
            bool anyVisible = buttons.Any(b => b != null && b.Visible);
            title.Visible = anyVisible;
        }

        /// <summary>
        /// 切换到指定页面
        /// </summary>
        private void ShowPage(PageType pageType)
        {
            if (tabControlPages == null) return;

            try
            {
                // The enum value is used directly as the tab index, so PageType's numeric order
                // must match the tab order; values outside the tab range are ignored.
                int pageIndex = (int)pageType;
                if (pageIndex >= 0 && pageIndex < tabControlPages.TabPages.Count)
                {
                    tabControlPages.SelectedIndex = pageIndex;
                }
            }
            catch (Exception)
            {
                // 切换页面失败时静默处理
            }
        }



        /// <summary>
        /// 只填充标签区域背景，不绘制标签本身
        /// </summary>
        private void TabControlPages_DrawItem(object sender, DrawItemEventArgs e)
        {
            // 填充背景，完全不绘制标签本身
            if (tabControlPages != null)
            {
                // Each tab header rectangle is filled with the control's back colour and no text
                // is drawn, so the headers blend into the background and pages are changed only
                // through ShowPage. WinForms raises DrawItem only when DrawMode is OwnerDrawFixed.
                e.Graphics.FillRectangle(new SolidBrush(tabControlPages.BackColor), e.Bounds);
            }
        }

        /// <summary>
        /// TabControl选择改变事件
        /// </summary>
        private void tabControlPages_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 设置左侧菜单按钮的选中状态：先全部取消，再选中指定按钮
        /// </summary>
        private void SetMenuButtonSelected(ImageButton selectedButton)
        {
            // All five menu buttons are cleared first, so passing null leaves none selected and
            // passing one of them leaves exactly that one selected.
            if (imageButton10 != null) imageButton10.SetSelected(false);
            if (imageButton11 != null) imageButton11.SetSelected(false);
            if (imageButton12 != null) imageButton12.SetSelected(false);
            if (imageButton13 != null) imageButton13.SetSelected(false);
            if (imageButton14 != null) imageButton14.SetSelected(false);

            if (selectedButton != null)
            {
                selectedButton.SetSelected(true);
            }
        }

        private void imageButton1_Click(object sender, EventArgs e)
        {
            // Each action is checked against a named permission; a false result stops the handler
            // before any UI change.
            if (!CheckFunctionPermission("软件清理")) return;
            // SelectedItem can be null, which yields a null string and fails the check below.
            string selectedSoftware = cboSoftware.SelectedItem?.ToString();
            string selectedVersion = cboVersion.SelectedItem?.ToString();

            // The version combo's prompt entry is rejected the same way as a missing software
            // selection.
            if (string.IsNullOrEmpty(selectedSoftware) || selectedVersion == "请选择要清理的版本")
            {
                MessageBox.Show("请选择有效的软件和版本！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Progress, bar colour and log are reset before the header lines so each run starts
            // with a clean log.
            progressBar1.Value = 0;
            SetHomeProgressBarActive(true);
            textBox1.Clear();
            LogMessage($"===== {DateTime.Now:yyyy-MM-dd HH:mm:ss} 清理任务开始 =====");
            LogMessage($"软件类型：{selectedSoftware}");
            LogMessage($"目标版本：{selectedVersion}");
            LogMessage("");

            // PerformCleanup gets UpdateProgressBar and LogMessage as callbacks; both can be
            // called from any thread because they re-invoke themselves on the UI thread.
            // imageButton1 is handed over as well.
            _cleanupService.PerformCleanup(
                selectedSoftware,
                selectedVersion,
                UpdateProgressBar,
                LogMessage,
                imageButton1);
        }

        private void imageButton2_Click(object sender, EventArgs e)
        {
            // Recharging requires a login; otherwise the user is pointed to the login button and
            // nothing opens.
            if (!LoginService.IsLoggedIn())
            {
                MessageBox.Show("请先登录后再进行充值！\n\n点击左侧的\"登录\"按钮进行登录。",
                    "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // 打开充值窗口
            using (RechargeForm rechargeForm = new RechargeForm())
            {
                // Only an OK result refreshes state: the permission cache is cleared and the login
                // area is redrawn at once.
                if (rechargeForm.ShowDialog(this) == DialogResult.OK)
                {
                    PermissionService.ClearCache();
                    UpdateLoginUI();

                    // After one second the cache is cleared and the UI refreshed again on a
                    // background thread, so the Sleep never blocks the UI.
                    new System.Threading.Thread(() =>
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(1000);
                            PermissionService.ClearCache();
                            if (this.InvokeRequired)
                            {
                                // If the form is disposed by then, Invoke throws and the empty
                                // catch swallows it.
                                this.Invoke(new Action(() =>
                                {
                                    UpdateLoginUI();
                                }));
                            }
                            else
                            {
                                UpdateLoginUI();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    })
                    { IsBackground = true }.Start();
                }
            }
        }

        // 打开 UninstallTool
        private void imageButton4_Click(object sender, EventArgs e)
        {
            if (!CheckFunctionPermission("官方卸载工具")) return;

            // The tool is looked up at one fixed path; if it is missing, the user is told to use
            // this program's own uninstall instead.
            string toolPath = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Uninstall Tool\R1\UninstallTool.exe";

            if (!File.Exists(toolPath))
            {
                MessageBox.Show(
                    $"官方自带的UninstallTool卸载工具，只支持2014-2021版本！{Environment.NewLine}" +
                    " 您的电脑未检查到UninstallTool程序，请使用Norreren工具箱进行卸载！",
                    "提示",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
                return;
            }

            // Process.Start returns without waiting, so the form stays responsive; launch failures
            // are shown with the exception message.
            try
            {
                // 不等待执行完毕，不阻塞 UI
                Process.Start(toolPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "无法启动 UninstallTool：" + ex.Message,
                    "错误",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        private void imageButton5_Click(object sender, EventArgs e)
        {
            if (!CheckFunctionPermission("文件权限修复")) return;
            // Progress, colour and log are reset before the header lines, as for cleanup.
            progressBar1.Value = 0;
            SetHomeProgressBarActive(true);
            textBox1.Clear();
            LogMessage("=====Autodesk 文件夹权限修复开始 =====");
            LogMessage("");

            // The repair runs on a background thread; each progress and log callback marshals to
            // the UI with a blocking Invoke, so the worker waits until each update is shown.
            new Thread(() =>
            {
                try
                {
                    FolderPermissionRepair.RepairAllAutodeskDirectories(
                        msg =>
                        {
                            // Invoke needs a created handle; checking it first avoids an exception
                            // while the form is closing, and the catch blocks handle a close that
                            // happens between the check and the call.
                            if (!this.IsDisposed && this.IsHandleCreated)
                            {
                                try
                                {
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        // Rechecked on the UI thread because the form can be
                                        // disposed while the delegate waits to run.
                                        if (!this.IsDisposed)
                                        {
                                            LogMessage(msg);
                                        }
                                    }));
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
                        },
                        progress =>
                        {
                            if (!this.IsDisposed && this.IsHandleCreated)
                            {
                                try
                                {
                                    this.Invoke(new MethodInvoker(() =>
                                    {
                                        if (!this.IsDisposed)
                                        {
                                            UpdateProgressBar(progress);
                                        }
                                    }));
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
                        }
                    );

                    // The completion message is posted only if the form is still alive after the
                    // repair returns.
                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        try
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (!this.IsDisposed)
                                {
                                    LogMessage("");
                                    LogMessage("Autodesk文件夹权限修复完成 ");

                                    try
                                    {
                                        // The dialog is owned by this form so it stays on top of
                                        // it.
                                        MessageBox.Show(this, "权限修复完成！\n\n详细结果请查看操作日志。",
                                            "权限修复完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    catch (ObjectDisposedException)
                                    {
                                        // 窗口已释放，忽略
                                    }
                                }
                            }));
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
                }
                catch (Exception ex)
                {
                    // On failure the message and stack trace go to the log, and the bar is forced
                    // to 100, which also switches it back to the idle colour.
                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        try
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (!this.IsDisposed)
                                {
                                    LogMessage($"[{DateTime.Now:HH:mm:ss}] 权限修复过程中发生错误：{ex.Message}");
                                    LogMessage($"[{DateTime.Now:HH:mm:ss}] 堆栈跟踪：{ex.StackTrace}");

                                    // 确保进度条被更新
                                    if (progressBar1 != null && !progressBar1.IsDisposed)
                                    {
                                        UpdateProgressBar(100);
                                    }
                                }
                            }));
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
                }
            })
            { IsBackground = true }.Start();
        }

        private void imageButton6_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void imageButton7_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void imageButton17_Click(object sender, EventArgs e)
        {
            if (menuMainButton != null)
            {
                // The menu opens at the clicked control's bottom-left corner in screen
                // coordinates; if sender is not a Control it opens at the cursor.
                Control ctl = sender as Control;
                var pt = ctl != null
                    ? ctl.PointToScreen(new Point(0, ctl.Height))
                    : Cursor.Position;
                menuMainButton.Show(pt);
            }
        }

        private void imageButton16_Click(object sender, EventArgs e)
        {
            // The dialog is modal with this form as owner and is disposed by using when it closes.
            using (var form = new ResidueDetectionForm())
            {
                form.Owner = this;
                form.ShowDialog(this);
            }
        }

        /// <summary>使用系统消息框显示，可临时将窗体置顶。</summary>
        private DialogResult? ShowMessageBoxDirectly(string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, bool topMost)
        {
            // The current TopMost value is saved so the form can be raised only while the dialog
            // is open; with topMost false it is never touched. The method always returns a value
            // even though its type is nullable.
            bool restore = TopMost;
            if (topMost)
                TopMost = true;
            DialogResult result = MessageBox.Show(this, text, caption, buttons, icon);
            if (topMost)
                TopMost = restore;
            return result;
        }

        private void SetHomeProgressBarActive(bool active)
        {
            // Silently does nothing once the bar is gone, so late calls from workers are harmless.
            if (progressBar1 == null || progressBar1.IsDisposed)
                return;

            if (progressBar1.InvokeRequired)
            {
                try
                {
                    // Re-enters itself on the bar's UI thread; disposal during shutdown is
                    // swallowed.
                    progressBar1.Invoke(new Action<bool>(SetHomeProgressBarActive), active);
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }

            // true selects the active blue and false the idle green, both defined on
            // BlueProgressBar.
            progressBar1.BarFillColor = active
                ? BlueProgressBar.HomeActiveBlue
                : BlueProgressBar.HomeIdleGreen;
        }

        private void UpdateProgressBar(int progress)
        {
            // Exits early once the form or bar is disposed, so worker callbacks arriving after
            // close do nothing.
            if (this.IsDisposed || progressBar1 == null || progressBar1.IsDisposed)
                return;

            // 如果不在UI线程，通过Invoke调用
            if (progressBar1.InvokeRequired)
            {
                try
                {
                    // Re-enters itself on the UI thread with the same raw value; clamping happens
                    // there.
                    progressBar1.Invoke(new Action<int>(UpdateProgressBar), progress);
                }
                catch (ObjectDisposedException)
                {
                    // 窗口已释放，静默忽略
                }
                catch (InvalidOperationException)
                {
                    // 窗口句柄已释放，静默忽略
                }
                return;
            }

            // 在UI线程中直接操作
            try
            {
                // Values are clamped to 0..100, e.g. -5 becomes 0 and 150 becomes 100.
                if (progress < 0) progress = 0;
                if (progress > 100) progress = 100;

                // Values 1 to 99 set the active colour and 100 sets the idle colour; 0 leaves the
                // colour as it was.
                if (progress > 0 && progress < 100)
                    SetHomeProgressBarActive(true);
                else if (progress >= 100)
                    SetHomeProgressBarActive(false);

                // The value is set after the colour so the bar repaints with the right colour.
                progressBar1.Value = progress;
            }
            catch (ObjectDisposedException)
            {
                // 窗口已释放，静默忽略
            }
        }

        private void LogMessage(string message)
        {
            // Lines containing both "failed to delete directory" and "access denied" are dropped
            // from the log entirely.
            if (message.Contains("删除目录失败") && message.Contains("访问被拒绝"))
                return;

            // Every "not found" becomes "cleaned" before display.
            string replaced = message.Replace("未找到", "已清理");

            // 检查窗口状态
            if (this.IsDisposed || textBox1 == null || textBox1.IsDisposed)
                return;

            // 如果不在UI线程，通过Invoke调用
            if (textBox1.InvokeRequired)
            {
                try
                {
                    // The already replaced text is passed on, so on the UI thread the filter and
                    // replacement run again on it before it is appended.
                    textBox1.Invoke(new Action<string>(LogMessage), replaced);
                }
                catch (ObjectDisposedException)
                {
                    // 窗口已释放，静默忽略
                }
                catch (InvalidOperationException)
                {
                    // 窗口句柄已释放，静默忽略
                }
                return;
            }

            // 在UI线程中直接操作
            try
            {
                // ScrollToCaret after appending keeps the newest line in view.
                textBox1.AppendText(replaced + Environment.NewLine);
                textBox1.ScrollToCaret();
            }
            catch (ObjectDisposedException)
            {
                // 窗口已释放，静默忽略
            }
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        private void imageButton15_Click(object sender, EventArgs e)
        {
            try
            {
                // The repair dialog is modal and disposed on return; any failure to create or show
                // it is reported with the exception message.
                using (RuntimeRepairForm rt = new RuntimeRepairForm())
                {
                    rt.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "打开运行库修复工具失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}

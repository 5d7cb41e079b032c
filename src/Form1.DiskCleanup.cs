/*
 * Scans for disk-cleanup items on a background thread and shows them as a collapsible list grouped
 * by category, with a tick box for each item and for each category. _cleanupItems holds the scan
 * result, and each item's IsSelected is what the boxes read and write. PopulateCleanupItems
 * rebuilds the controls and the lookup maps that link boxes, rows and path labels to items. The
 * per-item, per-category and select-all handlers keep these in step and refresh the selection
 * totals. UpdateCleanupItemStatus and UpdateDiskCleanupProgress can be called from worker threads
 * because InvokeDiskCleanupUi moves those calls to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Norreren
{
    public partial class Form1 : AntdUI.BorderlessForm
    {
        // ========== 磁盘清理：扫描与列表 ==========
        private void btnStartScan_Click(object sender, EventArgs e)
        {
            // Scans on a background thread; the list controls stay disabled until the new list
            // has replaced _cleanupItems.
            UpdateDiskCleanupProgress(0);
            btnStartScan.Enabled = false;
            btnStartScan.Text = "扫描中...";
            btnStartCleanup.Enabled = false;
            chkSelectAll.Enabled = false;
            panelCleanupItems.Enabled = false;

            var scanThread = new Thread(() =>
            {
                // The service reports progress through UpdateDiskCleanupProgress on this worker
                // thread, and that method marshals itself to the UI thread.
                List<CleanupItem> items = new DiskCleanupService().ScanCleanupItems(
                    new UpdateProgressDelegate(UpdateDiskCleanupProgress));

                // Invoke blocks this worker until the UI update finishes, and a form that is being
                // closed turns the update into a no-op.
                InvokeDiskCleanupUi(() =>
                {
                    if (IsDisposed) return;

                    btnStartScan.Enabled = true;
                    btnStartScan.Text = "开始扫描";
                    btnStartCleanup.Enabled = true;
                    chkSelectAll.Enabled = true;
                    panelCleanupItems.Enabled = true;

                    // Must be assigned before PopulateCleanupItems and UpdateStatistics, because
                    // both read _cleanupItems.
                    _cleanupItems = items;
                    PopulateCleanupItems();
                    // 扫描到的项默认全部选中
                    chkSelectAll.Checked = true;
                    UpdateStatistics();

                    labelDiskCleanupProgress.Text = "工作进度：扫描完成";
                    // At 100 the label is left unchanged, so "扫描完成" stays visible.
                    UpdateDiskCleanupProgress(100);
                });
            });
            // A background thread does not keep the process alive if the form closes during a
            // scan.
            scanThread.IsBackground = true;
            scanThread.Start();
        }

        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Each row's own handler updates its item, its category box and the statistics.
            foreach (var checkBox in _checkBoxItems.Keys.ToList())
                checkBox.Checked = chkSelectAll.Checked;
        }

        /// <summary>
        /// Rebuilds panelCleanupItems from _cleanupItems: per category a header row, then one row
        /// per item, and fills every lookup map together. Rows keep each item's IsSelected. Path
        /// labels start hidden; a row's arrow shows them and clicking a path opens its location.
        /// </summary>
        private void PopulateCleanupItems()
        {
            panelCleanupItems.SuspendLayout();
            // Disposing a control removes it from its parent, so the loop works on a copy.
            // Controls.Clear alone would leave the old controls undisposed.
            foreach (var control in panelCleanupItems.Controls.Cast<Control>().ToList())
                control.Dispose();
            panelCleanupItems.Controls.Clear();
            panelCleanupItems.AutoScroll = true;
            _checkBoxItems.Clear();
            _itemPathLabels.Clear();
            _itemPanels.Clear();
            _itemExpandedStates.Clear();
            _categoryGroupUis.Clear();

            // Rows are made narrower by the scroll bar width, so they fit without a horizontal
            // scroll bar when the vertical one appears.
            int rowWidth = panelCleanupItems.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            // GroupBy keeps categories in the order of their first item and keeps items in scan
            // order, so every group has at least one item.
            foreach (var category in _cleanupItems.GroupBy(i => i.Category))
            {
                var group = new CleanupCategoryGroupUi { Items = category.ToList(), IsExpanded = true };
                group.HeaderPanel = new Panel
                {
                    Size = new Size(rowWidth, CleanupHeaderHeight),
                    BackColor = Color.FromArgb(240, 244, 250),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };
                group.ExpandLabel = CreateCleanupExpandLabel(8, 8);
                group.ExpandLabel.Click += (s, args) =>
                {
                    group.IsExpanded = !group.IsExpanded;
                    LayoutCleanupItems();
                };
                group.CheckBox = new CheckBox
                {
                    Text = $"{category.Key}（{group.Items.Count} 项，{FormatBytes(group.Items.Sum(i => i.Size))}）",
                    Checked = group.Items.All(i => i.IsSelected),
                    Font = new Font("微软雅黑", 9F, FontStyle.Bold),
                    Location = new Point(28, 5),
                    AutoSize = true
                };
                group.CheckBox.CheckedChanged += (s, args) =>
                {
                    // Ignored while an item row is syncing this box, so unticking one item does
                    // not untick the whole category.
                    if (_updatingCategoryGroupCheckBox) return;
                    // Read once: each item's handler sets this box back while the others are off.
                    bool isChecked = group.CheckBox.Checked;
                    // Only rows of this category are changed. Each row's handler updates its item,
                    // this header box and the statistics.
                    foreach (var pair in _checkBoxItems.Where(p => group.Items.Contains(p.Value)).ToList())
                        pair.Key.Checked = isChecked;
                };
                group.HeaderPanel.Controls.Add(group.ExpandLabel);
                group.HeaderPanel.Controls.Add(group.CheckBox);
                panelCleanupItems.Controls.Add(group.HeaderPanel);
                // LayoutCleanupItems and CleanupItemCheckBox_CheckedChanged both find a category's
                // controls through this map.
                _categoryGroupUis[category.Key] = group;

                foreach (var item in group.Items)
                {
                    var row = new Panel
                    {
                        Size = new Size(rowWidth, CleanupRowHeight),
                        BackColor = Color.White,
                        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                    };
                    var checkBox = new CheckBox
                    {
                        Text = item.Name,
                        Checked = item.IsSelected,
                        Font = new Font("微软雅黑", 9F),
                        Location = new Point(44, 2),
                        Size = new Size(rowWidth - 160, 22),
                        AutoEllipsis = true,
                        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                    };
                    var sizeLabel = new Label
                    {
                        Text = FormatBytes(item.Size),
                        Font = new Font("微软雅黑", 9F),
                        TextAlign = ContentAlignment.MiddleRight,
                        Location = new Point(rowWidth - 110, 2),
                        Size = new Size(100, 22),
                        Anchor = AnchorStyles.Top | AnchorStyles.Right
                    };
                    var pathLabel = new Label
                    {
                        Text = item.Path,
                        Visible = false,
                        ForeColor = Color.FromArgb(120, 120, 120),
                        Font = new Font("Consolas", 8F),
                        Location = new Point(62, 24),
                        Size = new Size(rowWidth - 72, 18),
                        AutoEllipsis = true,
                        Cursor = Cursors.Hand,
                        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                    };
                    pathLabel.Click += (s, args) =>
                    {
                        // 在资源管理器中定位该文件或文件夹
                        try
                        {
                            // explorer's /select, switch opens the parent folder with the item
                            // highlighted. The quotes keep paths that contain spaces intact. A
                            // failure to start explorer is ignored.
                            Process.Start("explorer.exe", $"/select,\"{item.Path}\"");
                        }
                        catch (Exception)
                        {
                        }
                    };
                    var expandLabel = CreateCleanupExpandLabel(28, 6);
                    expandLabel.Text = "▶";
                    expandLabel.Click += (s, args) =>
                    {
                        // The state is kept for each item, so rebuilding the list resets every row
                        // to collapsed.
                        _itemExpandedStates[item] = !_itemExpandedStates[item];
                        expandLabel.Text = _itemExpandedStates[item] ? "▼" : "▶";
                        pathLabel.Visible = _itemExpandedStates[item];
                    };
                    checkBox.CheckedChanged += CleanupItemCheckBox_CheckedChanged;
                    row.Controls.Add(expandLabel);
                    row.Controls.Add(checkBox);
                    row.Controls.Add(sizeLabel);
                    row.Controls.Add(pathLabel);
                    panelCleanupItems.Controls.Add(row);

                    _checkBoxItems[checkBox] = item;
                    _itemPathLabels[item] = pathLabel;
                    _itemPanels[item] = row;
                    _itemExpandedStates[item] = false;
                }
            }
            // Positions are set once every control exists, while layout is still suspended, so the
            // panel lays out only once.
            LayoutCleanupItems();
            panelCleanupItems.ResumeLayout();
        }

        private Label CreateCleanupExpandLabel(int x, int y)
        {
            return new Label
            {
                Text = "▼",
                Font = new Font("微软雅黑", 8F),
                ForeColor = Color.FromArgb(100, 100, 100),
                Location = new Point(x, y),
                Size = new Size(16, 18),
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Stacks the header rows and the rows of expanded categories from the top of the list;
        /// rows of collapsed categories are hidden.
        /// </summary>
        private void LayoutCleanupItems()
        {
            // Locations in a scrolled panel are relative to its visible area.
            _cleanupListNextYPos = panelCleanupItems.AutoScrollPosition.Y;
            foreach (var group in _categoryGroupUis.Values)
            {
                group.ExpandLabel.Text = group.IsExpanded ? "▼" : "▶";
                group.HeaderPanel.Location = new Point(0, _cleanupListNextYPos);
                _cleanupListNextYPos += CleanupHeaderHeight;
                foreach (var item in group.Items)
                {
                    Panel row = _itemPanels[item];
                    // Hidden rows do not move the running y, so the next category's header moves
                    // up right after this header.
                    row.Visible = group.IsExpanded;
                    if (!group.IsExpanded) continue;
                    row.Location = new Point(0, _cleanupListNextYPos);
                    _cleanupListNextYPos += CleanupRowHeight;
                }
            }
        }

        private void CleanupItemCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // Every row's box is in this map, because PopulateCleanupItems adds each box as it
            // creates it.
            CleanupItem item = _checkBoxItems[checkBox];
            item.IsSelected = checkBox.Checked;

            CleanupCategoryGroupUi group = _categoryGroupUis[item.Category];
            // Example: in a category of three ticked items, unticking one makes All false, and the
            // header box is unticked. Because the flag is set, the header handler returns early
            // and does not untick the other two items.
            _updatingCategoryGroupCheckBox = true;
            group.CheckBox.Checked = group.Items.All(i => i.IsSelected);
            _updatingCategoryGroupCheckBox = false;

            UpdateStatistics();
        }

        private void UpdateStatistics()
        {
            // Totals are counted over every scanned item, including those in collapsed categories.
            var selectedItems = _cleanupItems.Where(i => i.IsSelected).ToList();
            labelDiskCleanupStats.Text =
                $"已选择 {selectedItems.Count} 项，共 {FormatBytes(selectedItems.Sum(i => i.Size))}";
        }

        /// <summary>
        /// Target of DiskCleanupService.UpdateItemStatusDelegate; called from the cleanup thread.
        /// Marks the item's row green or red and puts the message after its path.
        /// </summary>
        private void UpdateCleanupItemStatus(CleanupItem item, bool success, string message)
        {
            // On a worker thread this queues the same call on the UI thread and returns. On the UI
            // thread it falls through and paints the row.
            if (IsDisposed || InvokeDiskCleanupUi(() => UpdateCleanupItemStatus(item, success, message)))
                return;

            // TryGetValue skips items that have no row, for example after the list has been
            // rebuilt.
            if (_itemPanels.TryGetValue(item, out Panel row))
                row.BackColor = success ? Color.FromArgb(232, 245, 233) : Color.FromArgb(253, 236, 234);
            if (_itemPathLabels.TryGetValue(item, out Label pathLabel))
            {
                // The status is shown on the path label, so it is seen only when the row is
                // expanded.
                pathLabel.Text = $"{item.Path}  {message}";
                pathLabel.ForeColor = success ? Color.FromArgb(46, 125, 50) : Color.FromArgb(198, 40, 40);
            }
        }

        /// <summary>
        /// Clamps to 0–100 and shows it on progressBarDiskCleanup. The label shows the percentage
        /// below 100 only, so a finishing text the caller set (such as "工作进度：清理完成") stays.
        /// </summary>
        private void UpdateDiskCleanupProgress(int progress)
        {
            if (IsDisposed || InvokeDiskCleanupUi(() => UpdateDiskCleanupProgress(progress)))
                return;

            // Example: 150 becomes 100 and -5 becomes 0, so the progress bar never gets a value
            // outside its 0–100 range.
            _diskCleanupDisplayProgress = Math.Max(0, Math.Min(100, progress));
            progressBarDiskCleanup.Value = _diskCleanupDisplayProgress;
            if (_diskCleanupDisplayProgress < 100)
                labelDiskCleanupProgress.Text = $"工作进度：{_diskCleanupDisplayProgress}%";
        }

        /// <summary>
        /// Off the UI thread, runs the action there and returns true; on the UI thread returns
        /// false without running it. A form closing meanwhile makes it a silent no-op.
        /// </summary>
        private bool InvokeDiskCleanupUi(Action action)
        {
            if (!InvokeRequired) return false;

            try
            {
                // Invoke waits until the action has run on the UI thread, so the caller continues
                // only after the controls are updated.
                Invoke(action);
            }
            catch (ObjectDisposedException)
            {
                // 窗口已释放，静默忽略
            }
            catch (InvalidOperationException)
            {
                // 窗口句柄已释放，静默忽略
            }
            // Returns true even when the invoke failed, so callers never run UI code on the worker
            // thread.
            return true;
        }

        private static string FormatBytes(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            // Divides by 1024 until the value is below 1024 or the unit is TB. Example: 1536
            // becomes 1.5 with unit KB. Zero and negative values stay in B.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // "0.##" shows up to two decimals and drops trailing zeros, so 1536 gives "1.5 KB" and
            // 1024 gives "1 KB".
            return $"{size:0.##} {units[unit]}";
        }
    }
}

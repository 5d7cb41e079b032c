// TEMPORARY skeleton (issue 9): replaced by real code, then this file is deleted.
using System; using System.Collections.Generic;
namespace Norreren {
 public class CleanupItem { public bool IsSelected { get; set; } public long Size { get; set; } public string Path { get; set; } }
 public class CleanupCategoryGroupUi { }
 public class DiskCleanupService { public delegate void UpdateItemStatusDelegate(CleanupItem item, bool success, string message); public void CleanSelectedItems(List<CleanupItem> items, UpdateProgressDelegate p, UpdateItemStatusDelegate s) => throw new NotImplementedException(); }
 public partial class Form1 { void btnStartScan_Click(object sender, EventArgs e) { } void chkSelectAll_CheckedChanged(object sender, EventArgs e) { } void PopulateCleanupItems() { } void UpdateStatistics() { } void UpdateCleanupItemStatus(CleanupItem item, bool success, string message) { } void UpdateDiskCleanupProgress(int p) { } string FormatBytes(long b) => b.ToString(); }
}

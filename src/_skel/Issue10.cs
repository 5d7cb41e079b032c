// TEMPORARY skeleton (issue 10): replaced by real code, then this file is deleted.
using System; using System.Collections.Generic;
namespace Norreren.Utils { public static class FolderPermissionRepair { public static void RepairAllAutodeskDirectories(Action<string> log, Action<int> progress) => throw new NotImplementedException(); } }
namespace Norreren {
 public class ErrorRepairService { public class CadVersionInfo { public int Year { get; set; } public string RegistryVersion { get; set; } public string ProductId { get; set; } } public List<CadVersionInfo> GetInstalledCadVersions() => throw new NotImplementedException(); }
 public partial class Form1 {
  void btnCadFonts_Click(object sender, EventArgs e) { }
  void btnFix1603_Click(object sender, EventArgs e) { }
  void btnFix1625_Click(object sender, EventArgs e) { }
  void btnFix1644_Click(object sender, EventArgs e) { }
  void btnFix1606_Click(object sender, EventArgs e) { }
  void btnFix1327_Click(object sender, EventArgs e) { }
  void btnFixRestartLoop_Click(object sender, EventArgs e) { }
  void btnFix1618_Click(object sender, EventArgs e) { }
  void btnFix1622_Click(object sender, EventArgs e) { }
  void btnFix1632_Click(object sender, EventArgs e) { }
  void btnFix2503_Click(object sender, EventArgs e) { }
  void btnFix2755_Click(object sender, EventArgs e) { }
  void btnFix1402_1406_Click(object sender, EventArgs e) { }
  void btnFix5_Click(object sender, EventArgs e) { }
  void btnFix1714_Click(object sender, EventArgs e) { }
  void btnFix1722_Click(object sender, EventArgs e) { }
  void btnFix1935_Click(object sender, EventArgs e) { }
  void btnFix1308_Click(object sender, EventArgs e) { }
  void btnFix1909_Click(object sender, EventArgs e) { }
  void btnFixWebView2_Click(object sender, EventArgs e) { }
  void btnFixCrash2020_2026_Click(object sender, EventArgs e) { }
  void btnFixVlCrx_Click(object sender, EventArgs e) { }
  void btnRemoveGenuineService_Click(object sender, EventArgs e) { }
  void btnRemoveA360Drive_Click(object sender, EventArgs e) { }
  void btnRemoveLicense2009_2021_Click(object sender, EventArgs e) { }
  void btnRemoveLicense2004_2008_Click(object sender, EventArgs e) { }
  void btnFix1_Click(object sender, EventArgs e) { }
  void btnFix2_Click(object sender, EventArgs e) { }
  void btnFix3_Click(object sender, EventArgs e) { }
  void btnFix15_Click(object sender, EventArgs e) { }
  void btnFix16_Click(object sender, EventArgs e) { }
  void btnFix103_Click(object sender, EventArgs e) { }
  void btnFix270_Click(object sender, EventArgs e) { }
  void btnFix4000_Click(object sender, EventArgs e) { }
  void btnFix4005_Click(object sender, EventArgs e) { }
  void btnAdskInstall_Click(object sender, EventArgs e) { }
  void btnAdskUninstall_Click(object sender, EventArgs e) { }
 }
}

// TEMPORARY skeleton (issue 7): replaced by real code, then this file is deleted.
using System; using System.Windows.Forms;
namespace Norreren {
 public class LoginService {
  public static bool IsLoggedIn() => false;
  public DateTime? GetNetworkBeijingTime() => null;
  public static void ClearLoginState() { }
  public static Announcement GetAnnouncement() => null;
  public static bool IsHostsFileTampered() => false;
  public static string GetLoggedInUsername() => null;
  public static void SetTlsProtocol() { }
  public class Announcement { public bool ShouldShow; public string Content; }
 }
 public class LoginStateData { public DateTime? ExpireTime; }
 public static class SecureStorage { public static LoginStateData ReadLoginState() => new LoginStateData(); }
 public static class PermissionService { public static bool CheckPermission(out string requireMsg) { requireMsg = "请先登录"; return false; } public static void ClearCache() { } }
 public class RechargeForm : AntdUI.BorderlessForm { }
 public static class HostsRepairProgressForm { public static HostsFixResult PromptAndRepair(IWin32Window owner) => throw new NotImplementedException(); }
 public partial class Form1 { void UpdateLoginUI() { } void ImageButtonLogout_Click(object sender, EventArgs e) { } }
}

// TEMPORARY skeleton (issue 5): replaced by real code, then this file is deleted.
using System; using System.Collections.Generic;
namespace Norreren.Services { public class RuntimeRepairForm : AntdUI.BorderlessForm { } }
namespace Norreren {
 public static class VCRuntimeManager {
  public static List<VCRuntimeInfo> GetAllRuntimes() => throw new NotImplementedException();
  public static string DownloadRuntime(VCRuntimeInfo runtime, Action<int> progress) => throw new NotImplementedException();
  public static bool InstallRuntime(string path, VCRuntimeInfo runtime, bool silent, Action<string> log) => throw new NotImplementedException();
  public static void RepairInstallerRegistry(Action<string> log) => throw new NotImplementedException();
 }
}

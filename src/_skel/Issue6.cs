// TEMPORARY skeleton (issue 6): replaced by real code, then this file is deleted.
using System; using System.Text;
namespace Norreren {
 public class VersionInfo { public string Version; public string DownloadUrl; public long FileSize; public string FileHash; public bool ForceUpdate; public string UpdateLog; }
 public static class HttpClientHelper { public static string DownloadStringWithFallback(string primaryUrl, string fallbackUrl, int timeoutSeconds, int retries, Encoding encoding, bool useCache, int cacheSeconds) => throw new NotImplementedException(); }
 public static class DownloadConfigService {
  public const string DefaultFontPrimary = ""; public const string DefaultFontFallback = "";
  public static string Get(string key, string defaultValue) => throw new NotImplementedException();
  public static string[] GetUrlCandidates(string primaryKey, string fallbackKey, string defaultPrimary, string defaultFallback) => throw new NotImplementedException();
 }
 public static class UpdaterResourceHelper {
  public static string UpdateDirectory => throw new NotImplementedException();
  public static void EnsureUpdateDirectory() => throw new NotImplementedException();
  public static string GetUpdatePackagePath(string version) => throw new NotImplementedException();
  public static string EnsureUpdaterExtracted(Action<string> log) => throw new NotImplementedException();
  public static void CleanupDownloadedPackages() { }
 }
 public class UpdateCheckForm : AntdUI.BorderlessForm { }
 public class AnnouncementForm : AntdUI.BorderlessForm { public AnnouncementForm(string content) { } }
}

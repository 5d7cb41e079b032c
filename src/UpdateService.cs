/*
 * Checks for a newer build of the program, downloads and verifies the package, and hands
 * installation to a separate helper process. A check first queries a JSON settings endpoint, and
 * only if that yields no usable version and download URL does it read a plain key=value text file;
 * either path ends in a VersionInfo or null. The text-file path also stores font download
 * addresses in static fields, which the font URL getters prefer over DownloadConfigService values.
 * IsNewerVersion compares a found version with GetCurrentVersion. DownloadUpdate writes the
 * package to a versioned path under UpdaterResourceHelper's update directory, and InstallUpdate
 * expects a package at the path ResolveDownloadedUpdatePath finds before it launches the helper
 * and exits the application.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;

namespace Norreren
{
    public static class UpdateService
    {
        // 更新检查 API（支持备用域名）
        public const string UpdateInfoUrl = "https://www.update-server.example/Autodesk/SettingApi.ashx?action=updateinfo";
        /// <summary>
        /// Older fixed package name; ResolveDownloadedUpdatePath looks for it in the update
        /// directory when no versioned package exists.
        /// </summary>
        private const string LegacyUpdateFileName = "Norreren_Update.exe";

        /// <summary>
        /// Font primary address read from info.txt. It stays null until the text channel is parsed,
        /// and a non-blank value here outranks the configured address in GetFontDownloadPrimaryUrl.
        /// </summary>
        private static string _infoTxtFontPrimaryUrl = null;
        /// <summary>
        /// Fallback counterpart of _infoTxtFontPrimaryUrl, read by GetFontDownloadFallbackUrl with
        /// the same precedence.
        /// </summary>
        private static string _infoTxtFontFallbackUrl = null;

        /// <summary>
        /// Pulls one value out of JSON text by scanning rather than parsing. It finds the first
        /// case-insensitive occurrence of the quoted key, moves to the next colon and skips spaces
        /// or tabs. It then reads either a quoted string up to the next double quote or a bare
        /// token. For {"size": 1024,"md5":"ab"} and key size, one space is skipped and the token
        /// ends at the comma, giving "1024". A missing key or colon, an empty string value, or any
        /// exception gives an empty string, never null.
        /// </summary>
        private static string ExtractJsonField(string json, string key)
        {
            // 复用 LoginService 中相同逻辑的简化版本
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(key)) return string.Empty;
            try
            {
                string keyPattern = "\"" + key + "\"";
                int keyIndex = json.IndexOf(keyPattern, StringComparison.OrdinalIgnoreCase);
                if (keyIndex < 0) return string.Empty;
                int colonIndex = json.IndexOf(':', keyIndex);
                if (colonIndex < 0) return string.Empty;
                int startIndex = colonIndex + 1;
                while (startIndex < json.Length && (json[startIndex] == ' ' || json[startIndex] == '\t')) startIndex++;
                if (startIndex >= json.Length) return string.Empty;

                if (json[startIndex] == '"')
                {
                    int valueStart = startIndex + 1;
                    int valueEnd = json.IndexOf('"', valueStart);
                    if (valueEnd <= valueStart) return string.Empty;
                    // Only \" and \\ are unescaped here; other escapes such as \n stay literal,
                    // which is why TryCheckUpdateFromSettingApi decodes the log text itself.
                    return json.Substring(valueStart, valueEnd - valueStart).Replace("\\\"", "\"").Replace("\\\\", "\\");
                }

                // Bare values such as numbers, true or false end at the first comma, closing brace
                // or space; if none follows, the rest of the text is taken.
                int valueLastIndex = json.IndexOfAny(new[] { ',', '}', ' ' }, startIndex);
                if (valueLastIndex < 0) valueLastIndex = json.Length;
                return json.Substring(startIndex, valueLastIndex - startIndex).Trim();
            }
            catch { }
            return string.Empty;
        }

        public static string GetCurrentVersion()
        {
            try
            {
                var version = typeof(UpdateService).Assembly.GetName().Version;
                if (version == null) return "1.0.0";
                return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
            catch
            {
                return "1.0.0";
            }
        }

        /// <summary>
        /// Uncached check, identical to CheckUpdate(log, false).
        /// </summary>
        public static VersionInfo CheckUpdate(Action<string> log = null)
        {
            return CheckUpdate(log, false);
        }

        /// <summary>
        /// Runs the info.txt channel only when the settings endpoint returns null. The result is
        /// null when neither channel yields both a version and a download URL. Both channels catch
        /// their own exceptions and log them, so this method does not throw for network or parse
        /// failures. The useCache flag is passed through unchanged to both downloads.
        /// </summary>
        public static VersionInfo CheckUpdate(Action<string> log, bool useCache)
        {
            if (log != null) log("正在从服务器获取更新信息...");

            // 优先使用后台统一更新接口。
            // 这样远程服务器可以集中控制版本号、强制更新、日志和下载地址。
            VersionInfo settingApiInfo = TryCheckUpdateFromSettingApi(log, useCache);
            if (settingApiInfo != null) return settingApiInfo;

            // 后台接口不可用时，回退到旧规则文件。
            return TryCheckUpdateFromInfoTxt(log, useCache);
        }

        /// <summary>
        /// Reads update metadata from the JSON settings endpoint, handing HttpClientHelper an
        /// alternate plain-HTTP address for the same query. It returns null, so that the caller
        /// moves on to info.txt, when the response is empty, lacks the success marker, has no
        /// version or url, or when anything throws.
        /// </summary>
        private static VersionInfo TryCheckUpdateFromSettingApi(Action<string> log, bool useCache)
        {
            try
            {
                string fallbackUrl = "http://www.update-server.example/Autodesk/SettingApi.ashx?action=updateinfo";

                string response = HttpClientHelper.DownloadStringWithFallback(
                    UpdateInfoUrl,
                    fallbackUrl,
                    5,
                    1,
                    Encoding.UTF8,
                    useCache,
                    useCache ? 300 : 0);

                // The success test is a plain substring search, so the response must contain
                // "success":true written with no whitespace around the colon.
                if (string.IsNullOrWhiteSpace(response) ||
                    response.IndexOf("\"success\":true", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    if (log != null) log("后台更新接口未返回有效信息，尝试 info.txt。");
                    return null;
                }

                if (log != null) log("已获取后台更新配置，长度: " + response.Length.ToString() + " 字符");

                // 解析响应
                string version = ExtractJsonField(response, "version");
                string downloadUrl = ExtractJsonField(response, "url");
                string sizeStr = ExtractJsonField(response, "size");
                string md5 = ExtractJsonField(response, "md5");
                string forceStr = ExtractJsonField(response, "force");
                string logContent = ExtractJsonField(response, "log");

                if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(downloadUrl))
                {
                    if (log != null) log("后台接口返回的版本信息不完整，尝试 info.txt。");
                    return null;
                }

                VersionInfo info = new VersionInfo();
                info.Version = version;
                info.DownloadUrl = downloadUrl;
                
                long size;
                // An absent or non-numeric size leaves FileSize untouched instead of rejecting the
                // update.
                if (!string.IsNullOrEmpty(sizeStr) && long.TryParse(sizeStr, out size))
                {
                    info.FileSize = size;
                }
                
                // The value may be an MD5 or a SHA-256 hex string, because CalculateFileHash picks
                // the algorithm by its length. An empty value turns hash checking off in
                // ValidateDownloadedUpdate.
                info.FileHash = md5;
                
                // Accepts 1 or true and 0 or false, matching the words case-insensitively; any
                // other value leaves ForceUpdate as VersionInfo initialised it.
                if (!string.IsNullOrEmpty(forceStr))
                {
                    if (forceStr == "1" || forceStr.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        info.ForceUpdate = true;
                    }
                    else if (forceStr == "0" || forceStr.Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        info.ForceUpdate = false;
                    }
                }
                
                // 解码日志中的转义字符
                if (!string.IsNullOrEmpty(logContent))
                {
                    // Turns literal \r\n and \n sequences into real line breaks. The \r\n
                    // replacement must run first, because replacing \n first would leave a literal
                    // \r in front of each newline.
                    logContent = logContent.Replace("\\r\\n", "\r\n").Replace("\\n", "\n");
                }
                info.UpdateLog = logContent;

                if (log != null) log("解析后台配置成功 - 版本: " + info.Version + ", 下载地址: " + info.DownloadUrl);
                return info;
            }
            catch (Exception)
            {
                if (log != null) log("后台更新接口异常，尝试 info.txt。");
                return null;
            }
        }

        /// <summary>
        /// Fallback channel. It downloads info.txt over HTTPS with an HTTP alternate, records any
        /// font URLs it contains, then parses the version fields. It returns null on an empty file,
        /// incomplete version data or any exception.
        /// </summary>
        private static VersionInfo TryCheckUpdateFromInfoTxt(Action<string> log, bool useCache)
        {
            string primary = "https://www.update-server.example/download/info.txt";
            string fallback = "http://www.update-server.example/download/info.txt";

            try
            {
                string response = HttpClientHelper.DownloadStringWithFallback(
                    primary,
                    fallback,
                    3,
                    1,
                    Encoding.UTF8,
                    useCache,
                    useCache ? 300 : 0);
                if (string.IsNullOrWhiteSpace(response))
                {
                    if (log != null) log("info.txt 为空。");
                    return null;
                }

                if (log != null) log("已获取 info.txt，长度: " + response.Length.ToString() + " 字符");

                // Runs before version parsing, so the font addresses are kept even when the
                // version fields are incomplete and null is returned.
                ParseFontDownloadUrls(response);

                VersionInfo info = ParseVersionInfo(response, log);
                // ParseVersionInfo already returns null when version or URL is missing; this
                // repeats the check before logging success.
                if (info != null && !string.IsNullOrEmpty(info.Version) && !string.IsNullOrEmpty(info.DownloadUrl))
                {
                    if (log != null) log("解析 info.txt 成功 - 版本: " + info.Version + ", 下载地址: " + info.DownloadUrl);
                    return info;
                }

                if (log != null) log("info.txt 版本信息不完整。");
                return null;
            }
            catch (Exception)
            {
                if (log != null) log("info.txt 更新通道失败。");
                return null;
            }
        }

        /// <summary>
        /// Uses a non-blank address read from info.txt if there is one; otherwise it reads the
        /// font_download_primary_url setting with DownloadConfigService's default.
        /// </summary>
        public static string GetFontDownloadPrimaryUrl()
        {
            if (!string.IsNullOrWhiteSpace(_infoTxtFontPrimaryUrl))
                return _infoTxtFontPrimaryUrl;
            return DownloadConfigService.Get("font_download_primary_url", DownloadConfigService.DefaultFontPrimary);
        }

        public static string GetFontDownloadFallbackUrl()
        {
            if (!string.IsNullOrWhiteSpace(_infoTxtFontFallbackUrl))
                return _infoTxtFontFallbackUrl;
            return DownloadConfigService.Get("font_download_fallback_url", DownloadConfigService.DefaultFontFallback);
        }

        /// <summary>
        /// Read from configuration only; an unset setting gives an empty string.
        /// </summary>
        public static string GetOdaDownloadPrimaryUrl()
        {
            return DownloadConfigService.Get("oda_download_primary_url", "");
        }

        public static string GetOdaDownloadFallbackUrl()
        {
            return DownloadConfigService.Get("oda_download_fallback_url", "");
        }

        /// <summary>
        /// Builds the candidate list from the primary and fallback ODA settings through
        /// DownloadConfigService.GetUrlCandidates, passing an empty default and null as the last
        /// argument.
        /// </summary>
        public static string[] GetOdaDownloadUrls()
        {
            return DownloadConfigService.GetUrlCandidates(
                "oda_download_primary_url",
                "oda_download_fallback_url",
                string.Empty,
                null);
        }

        /// <summary>
        /// Scans each line for the two font keys, which must start the line and are matched
        /// case-insensitively, and stores the trimmed text after them. If a key appears more than
        /// once, its last line wins. A key that is absent leaves the previously stored value in
        /// place, and any exception is swallowed.
        /// </summary>
        private static void ParseFontDownloadUrls(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            try
            {
                using (var reader = new StringReader(text))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("font_download_primary_url=", StringComparison.OrdinalIgnoreCase))
                        {
                            _infoTxtFontPrimaryUrl = line.Substring("font_download_primary_url=".Length).Trim();
                        }
                        else if (line.StartsWith("font_download_fallback_url=", StringComparison.OrdinalIgnoreCase))
                        {
                            _infoTxtFontFallbackUrl = line.Substring("font_download_fallback_url=".Length).Trim();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Parses the key=value lines of info.txt (version, url, size, md5, force and log),
        /// matching each key case-insensitively at the start of the line and ignoring unknown
        /// lines. A log= line switches to multi-line mode. Every following line is then appended to
        /// the log until a line begins with one of the other known keys. For example, "log=Fixed A"
        /// followed by "Fixed B" gives an UpdateLog of "Fixed A" and "Fixed B", each ending in a
        /// newline. The method returns null when version or url is missing.
        /// </summary>
        private static VersionInfo ParseVersionInfo(string text, Action<string> log)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;

            VersionInfo info = new VersionInfo();
            StringBuilder logBuilder = new StringBuilder();
            // True while the lines after log= are being collected; only a line that begins with a
            // known key turns it off.
            bool readingLog = false;

            using (StringReader reader = new StringReader(text))
            {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (!readingLog)
                {
                    if (line.StartsWith("version=", StringComparison.OrdinalIgnoreCase))
                    {
                        info.Version = line.Substring("version=".Length).Trim();
                    }
                    else if (line.StartsWith("url=", StringComparison.OrdinalIgnoreCase))
                    {
                        info.DownloadUrl = line.Substring("url=".Length).Trim();
                    }
                    else if (line.StartsWith("size=", StringComparison.OrdinalIgnoreCase))
                    {
                        long size;
                        // A non-numeric size is ignored and leaves FileSize unset.
                        if (long.TryParse(line.Substring("size=".Length).Trim(), out size))
                        {
                            info.FileSize = size;
                        }
                    }
                    else if (line.StartsWith("md5=", StringComparison.OrdinalIgnoreCase))
                    {
                        info.FileHash = line.Substring("md5=".Length).Trim();
                    }
                    else if (line.StartsWith("force=", StringComparison.OrdinalIgnoreCase))
                    {
                        string forceVal = line.Substring("force=".Length).Trim();
                        if (forceVal == "1" || forceVal.Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            info.ForceUpdate = true;
                        }
                        else if (forceVal == "0" || forceVal.Equals("false", StringComparison.OrdinalIgnoreCase))
                        {
                            info.ForceUpdate = false;
                        }
                    }
                    else if (line.StartsWith("log=", StringComparison.OrdinalIgnoreCase))
                    {
                        // 先处理 log= 后面直接跟的第一行，保证多行日志的开头不丢失。
                        logBuilder.AppendLine(line.Substring("log=".Length));
                        // From here on, a line that holds "=" but does not start with a known key,
                        // such as "a=b", stays part of the log text.
                        readingLog = true;
                    }
                    else if (line.StartsWith("font_download_primary_url=", StringComparison.OrdinalIgnoreCase) ||
                             line.StartsWith("font_download_fallback_url=", StringComparison.OrdinalIgnoreCase))
                    {
                        // 字体下载地址已在 ParseFontDownloadUrls 中处理。
                    }
                }
                else
                {
                    // 一旦遇到新的 key=value 且不是多行日志，就停止继续拼接。
                    if (line.Contains("=") && 
                        (line.StartsWith("version=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("url=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("size=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("md5=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("force=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("font_download_primary_url=", StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("font_download_fallback_url=", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Ends log collection; the key line that triggered it is not appended to
                        // the log.
                        readingLog = false;
                        if (line.StartsWith("font_download_primary_url=", StringComparison.OrdinalIgnoreCase) ||
                            line.StartsWith("font_download_fallback_url=", StringComparison.OrdinalIgnoreCase))
                        {
                            // 字体下载地址已在 ParseFontDownloadUrls 中处理。
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    
                    logBuilder.AppendLine(line);
                }
            }
            }

            // Always a string, empty when no log= line was seen, so this channel never leaves
            // UpdateLog null.
            info.UpdateLog = logBuilder.ToString();

            if (string.IsNullOrEmpty(info.Version) || string.IsNullOrEmpty(info.DownloadUrl))
            {
                if (log != null) log("版本信息不完整。版本: " + (info.Version ?? "null") + ", 下载地址: " + (info.DownloadUrl ?? "null"));
                return null;
            }

            return info;
        }

        /// <summary>
        /// Compares the two strings as System.Version values, so each part is compared as a number:
        /// "1.10.0" is newer than "1.9.0" even though it sorts lower as text. Null, a lone number
        /// such as "2", or a non-numeric part makes the constructor throw, and the method then
        /// returns false.
        /// </summary>
        public static bool IsNewerVersion(string newVersion, string currentVersion)
        {
            try
            {
                Version nv = new Version(newVersion);
                Version cv = new Version(currentVersion);
                return nv > cv;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the package to the versioned path for info.Version and validates it. Only an
        /// exception from the first attempt triggers a retry; a validation failure deletes the file
        /// and returns false at once. A null info or a failed retry returns false, but when no
        /// alternate URL can be formed, the first exception is rethrown to the caller.
        /// </summary>
        public static bool DownloadUpdate(VersionInfo info, Action<int> onProgress, Action<string> log)
        {
            if (info == null) return false;
            string downloadUrl = info.DownloadUrl;

            try
            {
                UpdaterResourceHelper.EnsureUpdateDirectory();
                string tempFile = UpdaterResourceHelper.GetUpdatePackagePath(info.Version);

                if (log != null) log("开始下载更新包...");
                if (log != null) log("下载地址: " + downloadUrl);
                if (log != null) log("保存位置: " + tempFile);

                if (downloadUrl.StartsWith("https://"))
                {
                    // SecurityProtocol is process-wide, so this setting also applies to every
                    // later WebClient or HttpWebRequest connection in the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;
                }

                if (!DownloadUpdateFile(downloadUrl, tempFile, onProgress, log))
                {
                    throw new Exception("主服务器下载失败");
                }

                if (!ValidateDownloadedUpdate(tempFile, info, log))
                {
                    TryDeleteFile(tempFile);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The retry applies only to links on the update server's own host. The alternate
                // URL keeps the same path with the scheme swapped: https becomes http and http
                // becomes https.
                if (downloadUrl.Contains("www.update-server.example"))
                {
                    if (log != null) log("主服务器下载失败，尝试备用服务器...");

                    string fallbackUrl = null;
                    if (downloadUrl.StartsWith("https://www.update-server.example", StringComparison.OrdinalIgnoreCase))
                    {
                        fallbackUrl = "http://www.update-server.example" + downloadUrl.Substring("https://www.update-server.example".Length);
                    }
                    else if (downloadUrl.StartsWith("http://www.update-server.example", StringComparison.OrdinalIgnoreCase))
                    {
                        fallbackUrl = "https://www.update-server.example" + downloadUrl.Substring("http://www.update-server.example".Length);
                    }

                    if (string.IsNullOrEmpty(fallbackUrl) || string.Equals(fallbackUrl, downloadUrl, StringComparison.OrdinalIgnoreCase))
                    {
                        // The caller receives this exception rather than false.
                        throw ex;
                    }

                    try
                    {
                        UpdaterResourceHelper.EnsureUpdateDirectory();
                        // Same target path as the first attempt; DownloadUpdateFile deletes any
                        // leftover partial file before it starts.
                        string tempFile = UpdaterResourceHelper.GetUpdatePackagePath(info.Version);

                        if (fallbackUrl.StartsWith("https://"))
                        {
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;
                        }
                        if (log != null) log("备用服务器下载地址: " + fallbackUrl);

                        if (!DownloadUpdateFile(fallbackUrl, tempFile, onProgress, log))
                        {
                            if (log != null) log("备用服务器下载也失败。");
                            return false;
                        }

                        if (!ValidateDownloadedUpdate(tempFile, info, log))
                        {
                            TryDeleteFile(tempFile);
                            return false;
                        }

                        return true;
                    }
                    catch (Exception fallbackEx)
                    {
                        if (log != null) log("备用服务器下载也失败：" + fallbackEx.Message);
                        return false;
                    }
                }
                else
                {
                    if (log != null) log("下载更新失败：" + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Downloads to targetFile plus ".download" and moves the file onto targetFile only after a
        /// successful transfer, so a partial transfer never occupies the package path. The call
        /// blocks its caller but pumps the Windows Forms message queue every 50 ms, which keeps the
        /// UI responsive and passes progress values from 0 to 100 to onProgress. On error it
        /// deletes the partial file and rethrows the transfer error; on success it returns true.
        /// </summary>
        private static bool DownloadUpdateFile(string downloadUrl, string targetFile, Action<int> onProgress, Action<string> log)
        {
            string tempDownloadFile = targetFile + ".download";
            // Removes a stale partial file left by an earlier interrupted run.
            TryDeleteFile(tempDownloadFile);

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += (s, e) => {
                    if (onProgress != null) onProgress(e.ProgressPercentage);
                };

                bool completed = false;
                Exception error = null;

                client.DownloadFileCompleted += (s, e) => {
                    // Runs for success, failure and cancellation alike; error stays null on
                    // success.
                    completed = true;
                    error = e.Error;
                };

                client.DownloadFileAsync(new Uri(downloadUrl), tempDownloadFile);

                while (!completed)
                {
                    // WebClient raises its events on the caller's synchronization context, so on a
                    // UI thread the completion callback runs only when messages are pumped.
                    // Without DoEvents, completed would never become true.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                if (error != null)
                {
                    TryDeleteFile(tempDownloadFile);
                    throw error;
                }
            }

            // File.Move fails when the destination exists, so an existing package with the same
            // name is deleted first.
            TryDeleteFile(targetFile);
            File.Move(tempDownloadFile, targetFile);
            return true;
        }

        /// <summary>
        /// Accepts the file only if it exists and is at least 10240 bytes (10 KiB). When a hash was
        /// supplied, the file's hash must also match it as hex text, compared case-insensitively.
        /// </summary>
        private static bool ValidateDownloadedUpdate(string targetFile, VersionInfo info, Action<string> log)
        {
            if (!File.Exists(targetFile))
            {
                if (log != null) log("下载失败：文件不存在。");
                return false;
            }

            FileInfo fileInfo = new FileInfo(targetFile);
            if (fileInfo.Length < 10240)
            {
                if (log != null) log("下载失败：文件大小异常。");
                return false;
            }

            if (!string.IsNullOrEmpty(info.FileHash))
            {
                string expectedHash = info.FileHash;
                string actualHash = CalculateFileHash(targetFile, expectedHash);
                if (!string.IsNullOrEmpty(actualHash) && !string.Equals(actualHash, expectedHash, StringComparison.OrdinalIgnoreCase))
                {
                    if (log != null) log("文件校验失败，可能已损坏。");
                    if (log != null) log("服务器提供的 Hash: " + expectedHash);
                    if (log != null) log("实际计算的 Hash: " + actualHash);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Best-effort delete: a missing file is skipped and any deletion error is ignored, so
        /// callers can clean up without their own try blocks.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch { }
        }

        /// <summary>
        /// Finds the package InstallUpdate should use. It tries the versioned path first, then the
        /// older fixed-name file in the update directory. If neither exists, it returns the
        /// versioned path anyway, which lets the caller's existence check report the package as
        /// missing.
        /// </summary>
        public static string ResolveDownloadedUpdatePath(VersionInfo info)
        {
            if (info != null && !string.IsNullOrWhiteSpace(info.Version))
            {
                string versionedPath = UpdaterResourceHelper.GetUpdatePackagePath(info.Version);
                if (File.Exists(versionedPath))
                {
                    return versionedPath;
                }
            }

            string legacyPath = Path.Combine(UpdaterResourceHelper.UpdateDirectory, LegacyUpdateFileName);
            if (File.Exists(legacyPath))
            {
                return legacyPath;
            }

            return UpdaterResourceHelper.GetUpdatePackagePath(info != null ? info.Version : null);
        }

        // 文件校验：优先按服务器给出的哈希长度自动判断
        private static string CalculateFileHash(string filePath, string expectedHash)
        {
            try
            {
                HashAlgorithm algorithm;
                // A 64-character value, the hex form of 32 bytes, selects SHA-256; any other
                // length, including MD5's 32 characters, selects MD5. Surrounding whitespace is
                // trimmed only for this length test.
                if (!string.IsNullOrWhiteSpace(expectedHash) && expectedHash.Trim().Length == 64)
                {
                    algorithm = SHA256.Create();
                }
                else
                {
                    algorithm = MD5.Create();
                }

                using (algorithm)
                {
                    using (FileStream file = File.OpenRead(filePath))
                    {
                        byte[] hash = algorithm.ComputeHash(file);
                        StringBuilder sb = new StringBuilder();
                        // Produces lowercase hex with two characters per byte, for comparison with
                        // the server value; an unreadable file or any other error gives null.
                        foreach (byte b in hash) sb.Append(b.ToString("x2"));
                        return sb.ToString();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Starts the update helper extracted from embedded resources, passing --target (this
        /// executable), --source (the package path) and --pid (this process's id), then asks the
        /// application to exit. It returns true once the helper has started and exit was requested.
        /// It returns false, and the application keeps running, when the package is missing or any
        /// step throws.
        /// </summary>
        public static bool InstallUpdate(VersionInfo info, Action<string> log)
        {
            try
            {
                string zipPath = ResolveDownloadedUpdatePath(info);
                if (!File.Exists(zipPath))
                {
                    if (log != null) log("未找到更新包文件。");
                    return false;
                }

                // 从嵌入式资源提取更新助手
                string helperPath = UpdaterResourceHelper.EnsureUpdaterExtracted(log);

                // 启动更新助手
                string currentExe = Application.ExecutablePath;
                int currentPid = Process.GetCurrentProcess().Id;   // 主程序 PID

                // 构建参数: --target "当前exe路径" --source "zip路径" --pid 12345
                string args = string.Format("--target \"{0}\" --source \"{1}\" --pid {2}", currentExe, zipPath, currentPid);

                if (log != null) log("正在启动更新助手...");
                if (log != null) log("更新助手: " + helperPath);

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = helperPath;
                psi.Arguments = args;
                psi.UseShellExecute = true;
                psi.WindowStyle = ProcessWindowStyle.Normal;

                Process.Start(psi);

                // 退出当前程序
                Application.Exit();
                // Application.Exit only tells the message loops to close and then returns, so this
                // true still reaches the caller.
                return true;
            }
            catch (Exception ex)
            {
                if (log != null) log("安装更新失败：" + ex.Message);
                return false;
            }
        }
    }
}

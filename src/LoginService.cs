/*
 * Handles the local login state and the few server calls the program makes. The login checks read
 * the state that SecureStorage loads, and ClearLoginState deletes the stored file. Both server
 * calls pass the https address before the http one. PostJson sends JSON bodies and parses the
 * reply into a dictionary; the time query uses it. The announcement is fetched through
 * HttpClientHelper instead. The hosts check scans every line of the hosts file for the program's
 * own service host names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Norreren
{
    /// <summary>
    /// 登录状态、网络时间、弹窗公告和 hosts 检测
    /// </summary>
    public class LoginService
    {
        /// <summary>
        /// Both base URLs end in "action=", so callers append the action name, and any extra query
        /// parameters, straight onto them.
        /// </summary>
        private const string ServicePrimaryUrl = "https://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=";
        private const string ServiceFallbackUrl = "http://www.toolbox-service.example/Autodesk/SettingApi.ashx?action=";

        /// <summary>
        /// 程序自身使用的服务域名。hosts 文件把其中任何一个指向别处，即视为被篡改。
        /// </summary>
        private static readonly string[] ServiceHosts =
        {
            "www.toolbox-service.example",
            "www.update-server.example",
            "www.help-portal.example"
        };

        /// <summary>
        /// 弹窗公告
        /// </summary>
        public class Announcement
        {
            public bool ShouldShow { get; set; }
            public string Content { get; set; }
        }

        /// <summary>
        /// 是否已登录。只读本地存储、不访问网络，可在 UI 线程调用。
        /// </summary>
        public static bool IsLoggedIn()
        {
            LoginStateData state = SecureStorage.ReadLoginState();
            // A state with a name but no token, or a token but no name, counts as logged out.
            return !string.IsNullOrEmpty(state.Username) && !string.IsNullOrEmpty(state.Token);
        }

        /// <summary>
        /// 当前登录的用户名，未登录时返回 null
        /// </summary>
        public static string GetLoggedInUsername()
        {
            // The state is read a second time here, so the returned name comes from that second
            // read and not from the one IsLoggedIn checked.
            return IsLoggedIn() ? SecureStorage.ReadLoginState().Username : null;
        }

        /// <summary>
        /// 清除本地登录状态
        /// </summary>
        public static void ClearLoginState()
        {
            // With no file present nothing happens, so calling this when already logged out is
            // harmless.
            if (File.Exists(SecureStorage.LoginStatePath))
            {
                File.Delete(SecureStorage.LoginStatePath);
            }
        }

        /// <summary>
        /// 从服务器获取北京时间（UTC+8），网络不通时返回 null
        /// </summary>
        public DateTime? GetNetworkBeijingTime()
        {
            try
            {
                // An empty JSON object is posted. Each of the two addresses gets its own 5-second
                // limit, so a dead network can take two timeouts before null comes back.
                var data = PostJson("beijingtime", new { }, 5);
                DateTime time;
                // A missing "time" field gives null, which TryParseExact rejects. Any other format
                // also falls through to null. The parsed value has Kind Unspecified, not Utc or
                // Local.
                if (DateTime.TryParseExact(GetJsonString(data, "time"), "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                {
                    return time;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 获取启动弹窗公告，获取失败时返回 null
        /// </summary>
        public static Announcement GetAnnouncement()
        {
            try
            {
                // The same tick value is appended to both addresses, so no two requests share a
                // URL.
                string t = DateTime.Now.Ticks.ToString();
                string json = HttpClientHelper.DownloadStringWithFallback(
                    ServicePrimaryUrl + "announcement&t=" + t,
                    ServiceFallbackUrl + "announcement&t=" + t,
                    5,
                    0,
                    Encoding.UTF8,
                    false,
                    0
                );
                // Any exception, from the download or from parsing, ends in the catch below and
                // gives null rather than an error.
                var data = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json ?? "");
                if (data == null) return null;

                object show;
                string content = GetJsonString(data, "content");
                // show must be the JSON boolean true; a string "true" or the number 1 does not
                // count. Blank content also keeps the popup hidden, but Content is still returned
                // when ShouldShow is false.
                return new Announcement
                {
                    ShouldShow = data.TryGetValue("show", out show) && true.Equals(show) && !string.IsNullOrWhiteSpace(content),
                    Content = content
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// hosts 文件路径（系统目录\drivers\etc\hosts）
        /// </summary>
        public static string HostsFilePath
        {
            // Environment.SystemDirectory is usually C:\Windows\system32, which gives
            // C:\Windows\system32\drivers\etc\hosts.
            get { return Path.Combine(Environment.SystemDirectory, @"drivers\etc\hosts"); }
        }

        /// <summary>
        /// hosts 文件是否把程序的服务域名指向了别处
        /// </summary>
        public static bool IsHostsFileTampered()
        {
            if (!File.Exists(HostsFilePath)) return false;
            // One matching line is enough. A file that exists but cannot be read throws out of
            // this method.
            return File.ReadAllLines(HostsFilePath).Any(IsServiceHostEntry);
        }

        /// <summary>
        /// Whether a hosts line maps one of the program's service hosts. Text after '#' is a
        /// comment; the first field is the address and every further field a host name.
        /// </summary>
        public static bool IsServiceHostEntry(string line)
        {
            int comment = line.IndexOf('#');
            string entry = comment >= 0 ? line.Substring(0, comment) : line;
            // A line "ADDRESS hostA hostB" splits into three fields, and Skip(1) drops the
            // address. A line with only an address, or only a comment, yields no host and so no
            // match. Any address counts, loopback included. Host names must match exactly,
            // ignoring case.
            return entry.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Skip(1)
                .Any(host => ServiceHosts.Contains(host, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 启用 TLS 1.0/1.2，供 https 请求使用
        /// </summary>
        public static void SetTlsProtocol()
        {
            // This assignment replaces the process-wide protocol setting rather than adding to it,
            // and applies to every later request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Posts <paramref name="body"/> as JSON to SettingApi.ashx?action=<paramref name="action"/>,
        /// https first and then the http address, and returns the JSON reply as a dictionary.
        /// Throws the last error when both addresses fail or the reply is not a JSON object.
        /// </summary>
        internal static Dictionary<string, object> PostJson(string action, object body, int timeoutSeconds)
        {
            var serializer = new JavaScriptSerializer();
            // The body is serialized once and the same bytes are sent on both attempts.
            byte[] data = Encoding.UTF8.GetBytes(serializer.Serialize(body));
            Exception lastError = null;

            foreach (string baseUrl in new[] { ServicePrimaryUrl, ServiceFallbackUrl })
            {
                try
                {
                    // TLS is set only before the https attempt. The http attempt sends no TLS at
                    // all.
                    if (baseUrl.StartsWith("https://"))
                    {
                        SetTlsProtocol();
                    }

                    var request = (HttpWebRequest)WebRequest.Create(baseUrl + action);
                    request.Method = "POST";
                    request.ContentType = "application/json; charset=utf-8";
                    // Seconds become milliseconds. Timeout limits getting the request stream and
                    // the response, and ReadWriteTimeout limits each read or write on those
                    // streams.
                    request.Timeout = timeoutSeconds * 1000;
                    request.ReadWriteTimeout = timeoutSeconds * 1000;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }

                    string json;
                    using (WebResponse response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }

                    var result = serializer.Deserialize<Dictionary<string, object>>(json);
                    // A JSON null reply is treated as a failure, so the http address is still
                    // tried.
                    if (result == null)
                    {
                        throw new InvalidDataException("服务器返回了空数据");
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any failure moves on to the next address. This includes HTTP error statuses,
                    // which GetResponse raises as WebException. Only the most recent error is
                    // kept.
                    lastError = ex;
                }
            }

            // This is reached only after both attempts failed, so lastError is never null here.
            throw lastError;
        }

        /// <summary>
        /// A JSON field as text, or null when it is missing.
        /// </summary>
        internal static string GetJsonString(Dictionary<string, object> data, string key)
        {
            object value;
            // The invariant culture keeps numbers in a fixed form, for example 1.5 becomes "1.5"
            // and never "1,5"; a boolean becomes "True".
            return data != null && data.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }
    }
}

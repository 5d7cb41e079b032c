/*
 * Downloads text by trying the primary URL and then the fallback URL, each several times, and
 * returns null if every attempt fails. An optional cache, keyed by the primary URL and shared
 * under a lock, returns earlier text until its expiry time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Norreren
{
    /// <summary>
    /// 文本下载：主地址（HTTPS）失败时回退到备用地址（HTTP），可按地址缓存结果
    /// </summary>
    public static class HttpClientHelper
    {
        /// <summary>
        /// Value pairs an expiry time with the text. Entries are overwritten on a later fetch but
        /// never removed.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<DateTime, string>> _cache = new Dictionary<string, KeyValuePair<DateTime, string>>();

        /// <summary>
        /// 依次尝试主地址和备用地址，每个地址最多请求 1 + retries 次。
        /// useCache 时 cacheSeconds 秒内重复请求同一主地址直接返回上次结果。
        /// </summary>
        /// <returns>响应正文；两个地址都失败时返回 null</returns>
        public static string DownloadStringWithFallback(string primaryUrl, string fallbackUrl, int timeoutSeconds, int retries, Encoding encoding, bool useCache, int cacheSeconds)
        {
            if (useCache)
            {
                lock (_cache)
                {
                    KeyValuePair<DateTime, string> cached;
                    // Example: stored at 10:00:00 with cacheSeconds 60, the entry is served until
                    // 10:01:00.
                    if (_cache.TryGetValue(primaryUrl, out cached) && cached.Key > DateTime.Now)
                        return cached.Value;
                }
            }

            foreach (string url in new[] { primaryUrl, fallbackUrl })
            {
                // A null or empty fallback URL is skipped.
                if (string.IsNullOrEmpty(url)) continue;
                // With retries 2, each URL gets 3 attempts, up to 6 in total; a negative value
                // makes no attempts and returns null.
                for (int attempt = 0; attempt <= retries; attempt++)
                {
                    try
                    {
                        string text = DownloadString(url, timeoutSeconds, encoding);
                        if (useCache)
                        {
                            lock (_cache)
                            {
                                // Text fetched from the fallback URL is also stored under
                                // primaryUrl, so a repeat call skips both URLs.
                                _cache[primaryUrl] = new KeyValuePair<DateTime, string>(DateTime.Now.AddSeconds(cacheSeconds), text);
                            }
                        }
                        return text;
                    }
                    catch (Exception)
                    {
                        // 本次请求失败，重试或换下一个地址
                    }
                }
            }
            return null;
        }

        private static string DownloadString(string url, int timeoutSeconds, Encoding encoding)
        {
            if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                LoginService.SetTlsProtocol();
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Both timeouts take milliseconds: Timeout limits GetResponse and ReadWriteTimeout
            // limits reading the body.
            request.Timeout = timeoutSeconds * 1000;
            request.ReadWriteTimeout = timeoutSeconds * 1000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

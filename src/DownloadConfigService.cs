using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Norreren
{
    /// <summary>
    /// 下载地址配置：读取服务器 info.txt 中的 key=value 行，没有配置时使用内置默认地址
    /// </summary>
    public static class DownloadConfigService
    {
        public const string DefaultFontPrimary = "https://www.update-server.example/download/CADFonts.zip";
        public const string DefaultFontFallback = "http://www.update-server.example/download/CADFonts.zip";

        private const string ConfigPrimaryUrl = "https://www.update-server.example/download/info.txt";
        private const string ConfigFallbackUrl = "http://www.update-server.example/download/info.txt";

        /// <summary>
        /// 返回 info.txt 中 key 的值；服务器不可用或未配置该项时返回 defaultValue
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            string text = HttpClientHelper.DownloadStringWithFallback(
                ConfigPrimaryUrl,
                ConfigFallbackUrl,
                3,
                1,
                Encoding.UTF8,
                true,
                300);
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(key)) return defaultValue;

            using (StringReader reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    {
                        string value = line.Substring(key.Length + 1).Trim();
                        if (value.Length > 0) return value;
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 主地址、备用地址依次排列，去掉空值和重复项
        /// </summary>
        public static string[] GetUrlCandidates(string primaryKey, string fallbackKey, string defaultPrimary, string defaultFallback)
        {
            List<string> urls = new List<string>();
            foreach (string url in new[] { Get(primaryKey, defaultPrimary), Get(fallbackKey, defaultFallback) })
            {
                if (!string.IsNullOrWhiteSpace(url) && !urls.Contains(url, StringComparer.OrdinalIgnoreCase))
                    urls.Add(url);
            }
            return urls.ToArray();
        }
    }
}

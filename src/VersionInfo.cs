namespace Norreren
{
    /// <summary>
    /// 服务器返回的版本信息（后台更新接口或 info.txt）
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// 更新包的 MD5（32 位）或 SHA256（64 位）
        /// </summary>
        public string FileHash { get; set; }
        public bool ForceUpdate { get; set; }
        public string UpdateLog { get; set; }
    }
}

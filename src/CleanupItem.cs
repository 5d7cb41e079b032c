namespace Norreren
{
    /// <summary>
    /// 磁盘清理的一项（一个文件或文件夹）
    /// </summary>
    public class CleanupItem
    {
        public string Name { get; set; }            // 显示名称（相对于扫描位置的路径）
        public string Category { get; set; }        // 所属分类
        public string Path { get; set; }            // 完整路径
        public long Size { get; set; }              // 大小（字节，文件夹为其中全部文件之和）
        public bool IsSelected { get; set; }        // 是否选中清理
    }
}

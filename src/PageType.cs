namespace Norreren
{
    /// <summary>
    /// 主界面的页面。数值即 tabControlPages 中的页索引（ShowPage 直接按数值切换），顺序须与页面一致。
    /// </summary>
    public enum PageType
    {
        HomePage,
        DiskCleanup,
        ErrorRepair,
        SystemFunction,
        CustomerService
    }
}

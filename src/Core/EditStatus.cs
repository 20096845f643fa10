namespace Torvoza.Core
{
    /// <summary>
    /// 窗口编辑状态
    /// </summary>
    public enum EditStatus
    {
        Disable,
        Add,
        Edit
    }
}

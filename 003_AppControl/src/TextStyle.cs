namespace AppControl
{
    /// <summary>
    /// 标签文字样式
    /// </summary>
    public enum TextStyle
    {
        None
    }
}

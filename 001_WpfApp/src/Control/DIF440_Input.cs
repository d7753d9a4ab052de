namespace WpfApp.Control
{
    /// <summary>
    /// DIF440 输入通道: 与 DIF440_Channel 相同(名称, 静音, 信号灯)
    /// </summary>
    public class DIF440_Input : DIF440_Channel
    {
    }
}

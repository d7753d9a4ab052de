namespace WpfApp.User
{
    /// <summary>
    /// 静音状态, 即 Gain.Mute 的值
    /// </summary>
    public enum MuteState : byte
    {
        yNoMute = 0,
        yMute = 1,
    }
}

namespace AppControl
{
    /// <summary>
    /// EQ 点锁定的参数；None 必须为 0（EqualizerList 以 != 0 判断是否锁定）
    /// </summary>
    public enum LockType
    {
        None = 0,
        Gain,
        Fc
    }
}

namespace DevOperate
{
    /// <summary>
    /// 网络连接方式
    /// </summary>
    public enum ConnectionType
    {
        TCP
    }
}

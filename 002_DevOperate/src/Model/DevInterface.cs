namespace DevOperate
{
    /// <summary>
    /// 设备界面类型（DevListDt 的 interface 列，int）。
    /// 实际只有三类设备界面：MainWindow 按 DF45 / DF45120 / DIF440 切换主界面（DF45120 禁用摄像跟踪）。
    /// 各面板、磁贴用的其它名字都是这三类的别名，使面板对拥有其模块的机型打开：
    /// - DeviceItem 的 InterDsp 分支（离线/删除前存开机预设、信号灯定时器）与 MainWindow 的 DIF440 分支相同，InterDsp = DIF440；
    ///   FrmPCPresent 的 ifUdp 精简预设页与 DIF440 专用的开机预设保存对应，ifUdp = DIF440。
    /// - 主界面面板的两名门限（DAP/DAP2、Tcp/Udp、NetSACN/FatSAP、First/Second、Eth/J2、Connect485/Connect488、
    ///   UDPLink/ModbusTCP、Converter/Driver、ifUsb/ifUsbFast）前者 = DF45，后者 = DF45120。
    /// - 只有一个名字的门限：自动混音（AutoMix）与反馈抑制（LB42Interface）属 DF45；GainControl 的 Converter 显示
    ///   反馈抑制按钮、Driver 显示扩展器按钮，与此一致。DF45 还带摄像跟踪（自动混音驱动镜头）。
    /// - 磁贴颜色：InterYMZ / InterCOM = DF45，InterDanta = DF45120。
    /// </summary>
    public enum DevInterface
    {
        None = 0,
        DF45 = 1,
        DF45120 = 2,
        DIF440 = 3,

        InterDsp = DIF440,
        ifUdp = DIF440,

        InterYMZ = DF45,
        InterCOM = DF45,
        DAP = DF45,
        Tcp = DF45,
        NetSACN = DF45,
        First = DF45,
        Eth = DF45,
        Connect485 = DF45,
        UDPLink = DF45,
        Converter = DF45,
        ifUsb = DF45,
        AutoMix = DF45,
        LB42Interface = DF45,

        InterDanta = DF45120,
        DAP2 = DF45120,
        Udp = DF45120,
        FatSAP = DF45120,
        Second = DF45120,
        J2 = DF45120,
        Connect488 = DF45120,
        ModbusTCP = DF45120,
        Driver = DF45120,
        ifUsbFast = DF45120,
    }
}

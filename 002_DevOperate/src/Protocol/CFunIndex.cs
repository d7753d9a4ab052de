/*
 * Gives each request of the device protocol a 16-bit code that FrameBuild.Build writes into the
 * function field of the frame header. Aliases are the same enum value. A switch therefore accepts
 * only one case label per value, and Enum.ToString on a shared value may return any one of its
 * names, so parsing or logging by name cannot tell aliases apart.
 */
namespace DevOperate
{
    /// <summary>
    /// 功能码（帧头 FunIndex，2 字节）
    /// 一个请求只有一个编码：代码里同一请求的几个名字（PL_FUN_* 回复侧、CMD_VD_*/SET_VD_* 搜索侧、
    /// 界面侧的短名字）取同一个值。
    /// 设备应答：读请求用同一个功能码回复（DataReceive 按这个码处理，如版本读取在 PL_FUN_MCU_SET
    /// 下还原 ProHardwareVer），写请求一律回 PL_FUN_ACK（状态字 0）。
    /// 回复数据域：模块读取（PL_FUN_AM_GET）为 [状态 u32][模块号 u16][保留 u16][模块参数]，
    /// 其余设备级回复的参数从数据域第 0 字节开始。
    /// 模块请求数据域首字为要读写的预设号（DevMess.PresetIndex，0 = 当前）。
    /// DEVINFO 在读取列表里带 DevName 发送，需要 ACK 推进读取，因此不是 PL_FUN_DEV_INFO_GET
    /// （串口发送端对在线设备丢弃该码，回复也不触发 RecAckEvents）。
    /// LoadCurrPreset（调用当前预设）与 BootPreset/FunPreseLoad（设开机预设）在 DevDataOpr 里是两件事，分开编码。
    /// 0x0003 为搜索广播：DataSend 对它的超时不记日志。
    /// </summary>
    public enum CFunIndex : ushort
    {
        PL_FUN_ACK = 0x0001,
        /// <summary>
        /// OnlineTest builds this code with no parameters, so the frame carries a single zero data
        /// word.
        /// </summary>
        PL_FUN_LINK_STATUS_GET = 0x0002,
        /// <summary>
        /// Broadcast(string) sends this code to address 0xFFFF with product number and network
        /// address 0. Broadcast(DataRow, ...) sends it to one given address.
        /// </summary>
        PL_FUN_DEV_INFO_GET = 0x0003,
        PL_FUN_DEV_ADDR_SET = 0x0004,

        //休眠（搜索时让已找到的设备不再应答广播）
        SET_VD_DORMANCY = 0x0005,
        /// <summary>
        /// Has the same value, 0x0005, as SET_VD_DORMANCY, so it produces the same request that
        /// FrameBuild.Dormancy broadcasts.
        /// </summary>
        CF45120ALGORITHM = SET_VD_DORMANCY,

        //模块参数读取
        PL_FUN_AM_GET = 0x0010,
        PresetTotalInfo = PL_FUN_AM_GET,
        fSignalPresence_Read = PL_FUN_AM_GET,
        FUNC_INDEX_READ_CAMERA_SATAUS = PL_FUN_AM_GET,
        //模块参数写入
        PropertyTotal = 0x0011,
        F0_SetOutputGain = PropertyTotal,
        CF_NOISEGATE = PropertyTotal,
        HPF = PropertyTotal,
        /// <summary>
        /// SetEQBypass and SetEQNotBypass send the same ProEQBypass body under these two codes, so
        /// only the code tells bypass from not-bypass.
        /// </summary>
        PL_FUN_EQ_BYPASS_SET = 0x0012,
        PL_FUN_EQ_NOT_BYPASS_SET = 0x0013,

        //预设
        PL_FUN_PRESET_INFO_GET = 0x0020,
        Presetnfo = PL_FUN_PRESET_INFO_GET,
        PL_FUN_GET_PRESET_NAME = 0x0021,
        GetPresetName = PL_FUN_GET_PRESET_NAME,
        PresetName = 0x0022,
        PL_FUN_PRESET_LOAD = 0x0023,
        LoadCurrPreset = PL_FUN_PRESET_LOAD,
        PL_FUN_PRESET_WR = 0x0024,
        ExportPreset = PL_FUN_PRESET_WR,
        FunPresetSave = PL_FUN_PRESET_WR,
        DelPreset = 0x0025,
        FunPresetDel = DelPreset,
        BootPreset = 0x0026,
        FunPreseLoad = BootPreset,

        //设备信息
        PL_FUN_DEVNAME_GET = 0x0030,
        DEVNAME = PL_FUN_DEVNAME_GET,
        CMD_VD_GETDEVNAME = PL_FUN_DEVNAME_GET,
        CF45120NAME = PL_FUN_DEVNAME_GET,
        CF45DF515APPNAME = PL_FUN_DEVNAME_GET,
        CSetDevName = 0x0031,
        PL_FUN_FACTORY_NAME_GET = 0x0032,
        FACTORYNAME = PL_FUN_FACTORY_NAME_GET,
        CMD_VD_GETFACTORYNAME = PL_FUN_FACTORY_NAME_GET,
        PL_FUN_FACTORY_NAME_SET = 0x0033,
        CSetFactoryName = PL_FUN_FACTORY_NAME_SET,
        PL_FUN_MCU_SET = 0x0034,
        HARDWARE = PL_FUN_MCU_SET,
        CMD_VD_GETVERSION = PL_FUN_MCU_SET,
        CF45120HARDVER = PL_FUN_MCU_SET,
        PL_FUN_MCU_GET = 0x0035,
        PL_FUN_BUAD_GET = 0x0036,
        BAUDRATE = PL_FUN_BUAD_GET,
        PL_FUN_BUAD_SET = 0x0037,
        DEVINFO = 0x0038,

        PL_FUN_TEMPERATURE_GET = 0x0040,
        PL_FUN_POWER_GET = 0x0041,
        PL_FUN_PASSWORD_GET = 0x0042,
        PL_FUN_PASSWORD_SET = 0x0043,
        PL_FUN_BOARDCAST_ACT_GET = 0x0044,
        PL_FUN_BOARDCAST_ACT_SET = 0x0045,

        //扩展板
        PL_FUN_EXTRA_MUTE_SET = 0x0050,
        PL_FUN_EXTRA_REMOUT_GET = 0x0051,
        RemOut = PL_FUN_EXTRA_REMOUT_GET,
        PL_FUN_EXTRA_CH1_6_GET = 0x0052,
        SWITCH = PL_FUN_EXTRA_CH1_6_GET,
        PL_FUN_EXTRA_CH7_8_GET = 0x0053,
        SWITCH78 = PL_FUN_EXTRA_CH7_8_GET,
        PL_FUN_EXTRA_AUX_GET = 0x0054,
        SWITCH1 = PL_FUN_EXTRA_AUX_GET,
        PL_FUN_EXTRA_OPTIX_COAX_GET = 0x0055,
        SWITCH2 = PL_FUN_EXTRA_OPTIX_COAX_GET,

        //固件升级（FirmwareUpdate.UsbUpdateFrm）：开始[长度][校验和][包数]、数据包[包号][长度][数据]、
        //结束[长度][校验和][包数]；每包设备回 PL_FUN_ACK，状态字非 0 为拒绝
        PL_FUN_FIRMWARE_START = 0x0060,
        PL_FUN_FIRMWARE_DATA = 0x0061,
        PL_FUN_FIRMWARE_END = 0x0062,
    }
}

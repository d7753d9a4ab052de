/*
 * Defines the device-level payload classes: the acknowledgement word, device info and version,
 * fixed-length ANSI name, hardware-version and password buffers, single-value settings, and preset
 * requests. Fixed-length text is held in char arrays that are marshaled by value, and two ToString
 * overrides turn those buffers back into display strings. ProEQBypass has a SetBit helper that
 * builds a new per-channel bitmask and returns it without storing it.
 */
using System;
using System.Runtime.InteropServices;

namespace DevOperate
{
    // 设备级参数：回复的参数从数据域第 0 字节开始，属性顺序即帧内布局

    /// <summary>
    /// 应答状态字
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Ack
    {
        public uint ErrType { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProAck
    {
        /// <summary>
        /// The initializer gives every ProAck an Ack instance, so ErrType can be read without a
        /// null check.
        /// </summary>
        public Ack Ack { get; set; } = new Ack();
    }

    /// <summary>
    /// 固件版本号
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class DevVer
    {
        public byte Rev1 { get; set; }
        public byte Rev2 { get; set; }
        public byte Rev3 { get; set; }
    }

    /// <summary>
    /// 设备信息。DevAddr1 只有网络版设备发送，非网络版由 DataReceive 补 4 个 0 字节
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProDevInf
    {
        public uint ProId { get; set; }
        /// <summary>
        /// Because DevAddr1 sits right after the 4 bytes of ProId, the four zero bytes added for
        /// non-network devices must land here for CpuId and the later fields to line up; on those
        /// devices DevAddr1 reads 0.
        /// </summary>
        public uint DevAddr1 { get; set; }
        public uint CpuId { get; set; }
        public ushort DevAddr { get; set; }
        public DevVer DevVer { get; set; } = new DevVer();
        public uint DevDate { get; set; }
    }

    /// <summary>
    /// 设备名称（24 字节，补 '\0'）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ProDevName
    {
        /// <summary>
        /// With CharSet.Ansi each char of the by-value array marshals as one byte, so 24 chars fill
        /// the 24-byte field; the field: target puts the size on the auto-property's backing field.
        /// </summary>
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] DevName { get; set; } = new char[24];

        public override string ToString()
        {
            // Trim('\0') removes the NUL padding at both ends and Trim() then strips whitespace,
            // so "Amp 1" followed by 19 NULs yields "Amp 1"; a null array yields "".
            return DevName == null ? "" : new string(DevName).Trim('\0').Trim();
        }
    }

    /// <summary>
    /// 厂商名称（24 字节，补 '\0'）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ProFactoryName
    {
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] FactoryName { get; set; } = new char[24];
    }

    /// <summary>
    /// 硬件版本（文本）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ProHardwareVer
    {
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] HardVer { get; set; } = new char[20];

        public override string ToString()
        {
            // Same clean-up as ProDevName.ToString, applied to the 20-char buffer.
            return HardVer == null ? "" : new string(HardVer).Trim('\0').Trim();
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProBaudrate
    {
        public uint BaudRate { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ProPassword
    {
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] Pwd { get; set; } = new char[4];
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProTemperature
    {
        public float Temperature { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProTemperature0
    {
        public float Temperature { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPower
    {
        public uint Power { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProActiveFlag
    {
        public uint Active { get; set; }
    }

    /// <summary>
    /// 休眠：SystemActive 0 = 不再应答广播，1 = 恢复
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProDormancy
    {
        public uint SystemActive { get; set; }
    }

    /// <summary>
    /// EQ 整体旁路，每位对应一个通道
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProEQBypass
    {
        public byte InChannel { get; set; }
        public byte OutChannel { get; set; }

        /// <summary>
        /// 返回 value 的第 index 位置为 bit 后的值
        /// </summary>
        public byte SetBit(byte value, int index, byte bit)
        {
            // Any nonzero bit sets the bit and only 0 clears it: value 5 (0b101) with index 1 and
            // bit 1 gives 7, and with index 0 and bit 0 gives 4. The caller must assign the result
            // to InChannel or OutChannel. An index from 8 to 31 falls outside the byte, and the
            // value comes back unchanged.
            if (bit == 0) return (byte)(value & ~(1 << index));
            return (byte)(value | (1 << index));
        }
    }

    /// <summary>
    /// 预设状态：开机预设、有效预设位图、当前预设
    /// </summary>
    [Serializable]
    public class PresetInfo
    {
        public uint StartUp { get; set; }
        public uint Valid { get; set; }
        public uint Current { get; set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPresetInfoGet
    {
    }

    /// <summary>
    /// 预设号与预设名称（20 字节）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ProPresetSave
    {
        public uint PresetNo { get; set; }
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] PresetName { get; set; } = new char[20];
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPresetLoad
    {
        public uint LoadNo { get; set; }
    }

    /// <summary>
    /// 把当前参数存入预设 PresetNo
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPresetCopy
    {
        public uint PresetNo { get; set; }
        public uint SaveFlag { get; set; }
    }

    /// <summary>
    /// 删除预设，Valid 每位对应一个预设
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProDelPreset
    {
        public uint Valid { get; set; }
    }
}

/*
 * Describes the device part of a frame header, with fields kept in declared order so marshalling
 * preserves that byte layout.
 */
using System;
using System.Runtime.InteropServices;

namespace DevOperate
{
    /// <summary>
    /// 帧头中的设备部分（12 字节）：产品号、网络版地址、485 地址、功能码
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class BaseMode
    {
        public uint ProductID;
        public uint DevAddr1;
        public ushort DevAddr;
        public CFunIndex FunIndex;
    }
}

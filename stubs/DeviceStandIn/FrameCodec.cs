// Device stand-in (see Program.cs): the frames of the device protocol, as the device sees them.
using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceStandIn
{
    /// <summary>
    /// Frame format of the device protocol: magic(4) ProductID(4) [DevAddr1(4), net edition]
    /// DevAddr(2) FunIndex(2) len(4, in 32-bit words) data(4*len) checksum(4); little-endian;
    /// checksum = -(len + sum of the data words).
    /// </summary>
    public class Frame
    {
        public const uint MagicSerial = 0x5A5AA5A5;
        public const uint MagicNet = 0x5A1AA1A5;

        public uint ProductID;
        public uint DevAddr1;
        public ushort DevAddr;
        public ushort Fun;
        public byte[] Data;

        /// <summary>Header bytes added by the net edition (DevAddr1).</summary>
        public static int Shift;

        public static uint CheckSum(byte[] data, int offset, uint len)
        {
            uint sum = len;
            for (int i = 0; i < len; i++)
                sum += BitConverter.ToUInt32(data, offset + 4 * i);
            return ~sum + 1;
        }

        /// <summary>Parses one whole frame; null when the length or checksum is wrong.</summary>
        public static Frame Parse(byte[] buf)
        {
            int n = Shift;
            if (buf.Length < 20 + n)
                return null;
            uint len = BitConverter.ToUInt32(buf, 12 + n);
            if (buf.Length != 16 + n + 4 * len + 4)
                return null;
            if (CheckSum(buf, 16 + n, len) != BitConverter.ToUInt32(buf, 16 + n + 4 * (int)len))
                return null;
            Frame f = new Frame();
            f.ProductID = BitConverter.ToUInt32(buf, 4);
            if (n == 4)
                f.DevAddr1 = BitConverter.ToUInt32(buf, 8);
            f.DevAddr = BitConverter.ToUInt16(buf, 8 + n);
            f.Fun = BitConverter.ToUInt16(buf, 10 + n);
            f.Data = new byte[4 * len];
            Array.Copy(buf, 16 + n, f.Data, 0, f.Data.Length);
            return f;
        }

        /// <summary>Builds a frame; the data are zero padded to whole words.</summary>
        public byte[] ToBytes(uint magic)
        {
            int n = Shift;
            uint len = (uint)((Data.Length + 3) / 4);
            byte[] buf = new byte[16 + n + 4 * len + 4];
            BitConverter.GetBytes(magic).CopyTo(buf, 0);
            BitConverter.GetBytes(ProductID).CopyTo(buf, 4);
            if (n == 4)
                BitConverter.GetBytes(DevAddr1).CopyTo(buf, 8);
            BitConverter.GetBytes(DevAddr).CopyTo(buf, 8 + n);
            BitConverter.GetBytes(Fun).CopyTo(buf, 10 + n);
            BitConverter.GetBytes(len).CopyTo(buf, 12 + n);
            Data.CopyTo(buf, 16 + n);
            BitConverter.GetBytes(CheckSum(buf, 16 + n, len)).CopyTo(buf, 16 + n + 4 * (int)len);
            return buf;
        }
    }

    /// <summary>
    /// Cuts frames out of a byte stream (serial, TCP, USB reports): a frame starts at 0xA5 and
    /// its length comes from its header. Bytes that cannot start a frame are dropped.
    /// </summary>
    public class FrameReader
    {
        readonly List<byte> buf = new List<byte>();

        public List<byte[]> Push(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
                buf.Add(data[i]);
            List<byte[]> frames = new List<byte[]>();
            int n = Frame.Shift;
            while (true)
            {
                int start = buf.IndexOf(0xA5);
                if (start < 0) { buf.Clear(); break; }
                buf.RemoveRange(0, start);
                if (buf.Count < 16 + n)
                    break;
                long total = 16 + n + 4L * BitConverter.ToUInt32(buf.GetRange(12 + n, 4).ToArray(), 0) + 4;
                if (total > 4096) { buf.RemoveAt(0); continue; }
                if (buf.Count < total)
                    break;
                frames.Add(buf.GetRange(0, (int)total).ToArray());
                buf.RemoveRange(0, (int)total);
            }
            return frames;
        }

        public void Clear()
        {
            buf.Clear();
        }
    }
}

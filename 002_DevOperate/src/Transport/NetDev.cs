/*
 * Holds one network module's settings and converts them to and from the FF len cmd packets that
 * ScanNetWorkDev sends and receives. The Set*PackageFrame methods write the MAC, then
 * WriteStandPara or WritePortPara, into a stream and wrap the result with BuildPackage.
 * ReadStandPara and ReadPortPara read the same fields back from a reply in the same order, so the
 * write and read sequences must stay field-for-field in step.
 */
using System;
using System.IO;
using System.Net;

namespace DevOperate
{
    /// <summary>
    /// 网络设备（网口模块）参数。各参数包的格式见 ScanNetWorkDev。
    /// </summary>
    [Serializable]
    public class NetDev
    {
        /// <summary>
        /// IP 获取方式，与界面下拉框顺序一致（0:DHCP, 1:静态）
        /// </summary>
        public enum IPType : byte
        {
            DHCP = 0,
            Static = 1,
            Dynamic = DHCP,
            STATIC = Static
        }

        /// <summary>
        /// 网口工作方式。TCP/UDP 为模块作服务器端（本机去连接）时的简称
        /// </summary>
        public enum NetWorkType : byte
        {
            TCPClient = 0,
            TCPServer = 1,
            UDPClient = 2,
            UDPServer = 3,
            Dante = 4,
            TCP = TCPServer,
            UDP = UDPServer
        }

        public string IP { set; get; }
        public string MAC { set; get; }
        public string DevName { set; get; }
        public string SubnetMask { set; get; }
        public string Gateway { set; get; }
        public string DNS { set; get; }
        /// <summary>
        /// Sent as one byte; a byte other than 0 or 1 from a reply is kept as an unnamed IPType
        /// value.
        /// </summary>
        public IPType ipType { set; get; }
        /// <summary>
        /// FrameBuild sends a device row whose NetDev has UDP (UDPServer) or Dante here through the
        /// UDP queue.
        /// </summary>
        public NetWorkType workType { set; get; }
        /// <summary>
        /// 设备端口（本机连接的端口）
        /// </summary>
        public ushort PortNo { set; get; }
        /// <summary>
        /// 远端端口（模块作客户端时连接的端口）
        /// </summary>
        public ushort RemotePortNo { set; get; }
        /// <summary>
        /// Written and read as a 4-byte little-endian int.
        /// </summary>
        public int BaudRate { set; get; }
        public byte ClearBuffer { set; get; }
        public byte Index { set; get; }
        public byte KickOffOldConn { set; get; }
        public byte TCPSvrCount { set; get; }

        public NetDev(string ip, string mac)
        {
            IP = ip;
            MAC = mac;
            DevName = "";
            SubnetMask = "0.0.0.0";
            Gateway = "0.0.0.0";
            DNS = "0.0.0.0";
        }

        /// <summary>
        /// 读参数包：FF len 03 MAC
        /// </summary>
        public byte[] GetParaPackageFrame()
        {
            // The request data is just the 6 MAC bytes, so len is 6.
            return BuildPackage(ScanNetWorkDev.CMD_GET_PARA, MacBytes(MAC));
        }

        /// <summary>
        /// 设置基本参数包：FF len 05 MAC ipType IP Mask Gateway DNS
        /// </summary>
        public byte[] SetStandParaPackageFrame()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Data is MAC(6) plus base parameters of 1 + 4*4 = 17 bytes, so len is 23.
                ms.Write(MacBytes(MAC), 0, 6);
                WriteStandPara(ms);
                return BuildPackage(ScanNetWorkDev.CMD_SET_STAND_PARA, ms.ToArray());
            }
        }

        /// <summary>
        /// 设置端口参数包：FF len 06 MAC workType PortNo RemotePortNo BaudRate ClearBuffer Index KickOffOldConn TCPSvrCount
        /// </summary>
        public byte[] SetPortParaPackageFrame()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Data is MAC(6) plus port parameters of 1+2+2+4+1+1+1+1 = 13 bytes, so len is 19.
                ms.Write(MacBytes(MAC), 0, 6);
                WritePortPara(ms);
                return BuildPackage(ScanNetWorkDev.CMD_SET_PORT_PARA, ms.ToArray());
            }
        }

        /// <summary>
        /// 重启包：FF len 02 MAC
        /// </summary>
        public byte[] RestartDevPackageFrame()
        {
            return BuildPackage(ScanNetWorkDev.CMD_RESTART, MacBytes(MAC));
        }

        public void WriteStandPara(Stream ms)
        {
            // The BinaryWriter is not disposed, so the caller's stream stays open; Flush pushes
            // the bytes into it.
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)ipType);
            // Each address is the 4 bytes of IPAddress.GetAddressBytes in network order. An
            // unparsable string is written as 0.0.0.0.
            bw.Write(IpBytes(IP));
            bw.Write(IpBytes(SubnetMask));
            bw.Write(IpBytes(Gateway));
            bw.Write(IpBytes(DNS));
            bw.Flush();
        }

        public void WritePortPara(Stream ms)
        {
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)workType);
            // BinaryWriter writes ushort and int little-endian, matching BinaryReader in
            // ReadPortPara.
            bw.Write(PortNo);
            bw.Write(RemotePortNo);
            bw.Write(BaudRate);
            bw.Write(ClearBuffer);
            bw.Write(Index);
            bw.Write(KickOffOldConn);
            bw.Write(TCPSvrCount);
            bw.Flush();
        }

        /// <summary>
        /// 取出基本参数（与 WriteStandPara 相反）
        /// </summary>
        public void ReadStandPara(BinaryReader br)
        {
            ipType = (IPType)br.ReadByte();
            // Each address reads exactly 4 bytes. A short reply leaves fewer, and the IPAddress
            // constructor then throws, which ScanNetWorkDev.Receive logs.
            IP = new IPAddress(br.ReadBytes(4)).ToString();
            SubnetMask = new IPAddress(br.ReadBytes(4)).ToString();
            Gateway = new IPAddress(br.ReadBytes(4)).ToString();
            DNS = new IPAddress(br.ReadBytes(4)).ToString();
        }

        /// <summary>
        /// 取出端口参数（与 WritePortPara 相反）
        /// </summary>
        public void ReadPortPara(BinaryReader br)
        {
            workType = (NetWorkType)br.ReadByte();
            PortNo = br.ReadUInt16();
            RemotePortNo = br.ReadUInt16();
            BaudRate = br.ReadInt32();
            ClearBuffer = br.ReadByte();
            Index = br.ReadByte();
            KickOffOldConn = br.ReadByte();
            TCPSvrCount = br.ReadByte();
        }

        public static byte[] BuildPackage(byte cmd, byte[] data)
        {
            byte[] buf = new byte[3 + data.Length];
            buf[0] = 0xFF;
            // len holds data.Length modulo 256; the packets built here carry at most 23 bytes.
            buf[1] = (byte)data.Length;
            buf[2] = cmd;
            Array.Copy(data, 0, buf, 3, data.Length);
            return buf;
        }

        public static byte[] MacBytes(string mac)
        {
            byte[] b = new byte[6];
            // Accepts '-' or ':' separators. Missing parts leave zero bytes, and a part that is
            // not a hex byte throws.
            string[] parts = (mac ?? "").Split('-', ':');
            for (int i = 0; i < 6 && i < parts.Length; i++)
                b[i] = Convert.ToByte(parts[i], 16);
            return b;
        }

        public static string MacString(byte[] b, int index)
        {
            // Gives upper-case hex pairs joined by '-', such as "00-1A-2B-3C-4D-5E", the form used
            // as netDevList keys.
            return BitConverter.ToString(b, index, 6);
        }

        static byte[] IpBytes(string ip)
        {
            IPAddress addr;
            if (!IPAddress.TryParse(ip ?? "", out addr))
                addr = IPAddress.Any;
            return addr.GetAddressBytes();
        }
    }
}

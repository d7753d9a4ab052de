/*
 * Searches for and configures network modules over UDP broadcast. One shared UdpClient on a random
 * local port sends request packets to BroadcastIP:DevicePort, and one background thread receives
 * replies on that port. Search replies add NetDev entries to netDevList, and parameter replies
 * fill an existing or new entry. Any other command is passed raw to the save callback. Each
 * outcome raises its static event on the receive thread. The socket and thread are created on the
 * first ScanStart and reused by every later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AppHelper;

namespace DevOperate
{
    /// <summary>
    /// 网口模块的 UDP 搜索与参数设置。
    /// 包格式：FF len cmd data(len 字节)，多字节数按小端。
    ///   01 搜索：请求无数据；应答 IP(4) MAC(6)
    ///   03 读参数：请求 MAC；应答 MAC + 基本参数 + 端口参数 + 设备名(16)（见 NetDev）
    ///   05 设置基本参数 / 06 设置端口参数 / 02 重启：请求 MAC + 参数；应答 FF 01 cmd 4B('K')
    /// 请求发往 BroadcastIP:DevicePort，应答回到本机发送端口。
    /// </summary>
    public class ScanNetWorkDev
    {
        public const byte CMD_SEARCH = 0x01;
        public const byte CMD_RESTART = 0x02;
        public const byte CMD_GET_PARA = 0x03;
        public const byte CMD_SET_STAND_PARA = 0x05;
        public const byte CMD_SET_PORT_PARA = 0x06;

        public delegate void NetDeviceEvents(NetDev netDev);
        public delegate void NetDeviceSaveParaCallBack(byte[] buffer);

        /// <summary>
        /// 搜索到设备
        /// </summary>
        public static event NetDeviceEvents FoundNetDeviceEvents;
        /// <summary>
        /// 读到设备参数
        /// </summary>
        public static event NetDeviceEvents GetNetDeviceParaEvents;
        /// <summary>
        /// 设置参数/重启的应答
        /// </summary>
        public static event NetDeviceSaveParaCallBack NetDeviceSaveParaCallBackEvents;

        /// <summary>
        /// 搜索到的设备，key:MAC
        /// </summary>
        public static Dictionary<string, NetDev> netDevList = new Dictionary<string, NetDev>();

        /// <summary>
        /// 广播地址与端口（设置项）
        /// </summary>
        public static string BroadcastIP = "255.255.255.255";
        public static int DevicePort = 1500;

        /// <summary>
        /// Created once under lockObj and shared by sending calls and the receive thread.
        /// </summary>
        static UdpClient udpClient = null;
        static Thread recThd = null;
        static object lockObj = new object();

        /// <summary>
        /// 广播搜索包
        /// </summary>
        public void ScanStart()
        {
            ScanStart(NetDev.BuildPackage(CMD_SEARCH, new byte[0]));
        }

        /// <summary>
        /// 广播指定的包（读参数、设置参数、重启）
        /// </summary>
        public void ScanStart(byte[] frame)
        {
            try
            {
                lock (lockObj)
                {
                    // Checking inside the lock keeps two concurrent first calls from creating two
                    // sockets and two receive threads.
                    if (udpClient == null)
                    {
                        // Port 0 lets the OS pick a free local port, which becomes the reply port.
                        udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                        // Required for sending to a broadcast address such as 255.255.255.255.
                        udpClient.EnableBroadcast = true;
                        recThd = new Thread(Receive);
                        recThd.IsBackground = true;
                        recThd.Start();
                    }
                }
                // The send runs outside the lock. Errors such as an unparsable BroadcastIP are
                // logged, not thrown.
                udpClient.Send(frame, frame.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), DevicePort));
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }

        static void Receive()
        {
            // Loops for the life of the process. Any exception is logged and followed by a 100 ms
            // pause, so a persistent socket error does not spin.
            while (true)
            {
                try
                {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] buf = udpClient.Receive(ref remote);
                    // Drops packets shorter than their own len byte claims; for example, FF 0A 01
                    // needs 3 + 10 = 13 bytes.
                    if (buf.Length < 3 || buf[0] != 0xFF || buf.Length < 3 + buf[1])
                        continue;
                    switch (buf[2])
                    {
                        case CMD_SEARCH:
                            // A search reply carries IP(4) at bytes 3..6 and MAC(6) from byte 7,
                            // so len below 10 is ignored.
                            if (buf[1] < 10) break;
                            string ip = new IPAddress(new byte[] { buf[3], buf[4], buf[5], buf[6] }).ToString();
                            NetDev dev = new NetDev(ip, NetDev.MacString(buf, 7));
                            lock (netDevList)
                                netDevList[dev.MAC] = dev;
                            if (FoundNetDeviceEvents != null)
                                FoundNetDeviceEvents(dev);
                            break;
                        case CMD_GET_PARA:
                            // The MAC in bytes 3..8 has the same form as the keys, so a reply for
                            // a device already found updates that object.
                            string mac = NetDev.MacString(buf, 3);
                            NetDev pdev;
                            lock (netDevList)
                            {
                                if (!netDevList.TryGetValue(mac, out pdev))
                                {
                                    pdev = new NetDev("", mac);
                                    netDevList[mac] = pdev;
                                }
                            }
                            // Parameters start after FF, len, cmd and MAC (3 + 6 = 9 bytes). A
                            // reply too short for the base and port parameters throws inside the
                            // reads and is only logged.
                            using (BinaryReader br = new BinaryReader(new MemoryStream(buf, 9, buf.Length - 9)))
                            {
                                pdev.ReadStandPara(br);
                                pdev.ReadPortPara(br);
                                // The name is up to 16 ASCII bytes; trailing NUL padding is
                                // trimmed.
                                pdev.DevName = Encoding.ASCII.GetString(br.ReadBytes(16)).TrimEnd('\0');
                            }
                            if (GetNetDeviceParaEvents != null)
                                GetNetDeviceParaEvents(pdev);
                            break;
                        default:
                            // Copies only the header and the len declared data bytes. For example,
                            // FF 01 05 4B gives a 4-byte array.
                            byte[] back = new byte[3 + buf[1]];
                            Array.Copy(buf, back, back.Length);
                            if (NetDeviceSaveParaCallBackEvents != null)
                                NetDeviceSaveParaCallBackEvents(back);
                            break;
                    }
                }
                catch (Exception err)
                {
                    LogHelper.WriteLog(CSysMess.DBConnecting, err);
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// IP 是否有主机应答
        /// </summary>
        public static bool PingIP(string ip)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Waits up to 1000 ms. A timeout or unreachable host returns false, and an
                    // invalid address or ping failure is caught and also returns false.
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

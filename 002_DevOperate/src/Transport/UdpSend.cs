/*
 * Sends the frames queued for each device over UDP one at a time, waiting for a checked reply
 * before sending the next. ConnectUDP opens one connected UdpClient per IP in SocketList, and
 * callers enqueue DataFrame objects in DevFrameList under the device guid. The background Send
 * loop maps each connected IP to its guid through CSysMess.ProjectDt and dequeues that device's
 * frames. It picks a timeout and retry rule from the frame's function index and passes each
 * accepted reply to DataReceive.MReceiveData. A failed exchange clears the device's queue and
 * calls SetOnlineState, which raises DevOffLine once when an online device goes offline.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using AppHelper;

namespace DevOperate
{
    /// <summary>
    /// UDP 发送（网口 UDP 模式与 Dante 设备）。与 TcpSend 相同：帧按设备 guid 排队，
    /// 连接按 IP 保存，一帧发出并收到应答后再发下一帧。应答帧头与 TCP 相同（0x5A1AA1A5）。
    /// </summary>
    public class UdpSend
    {
        public delegate void OffLine(string proId);
        /// <summary>
        /// SetOnlineState raises this with the device guid, and only when a device that was online
        /// is switched to offline.
        /// </summary>
        public static event OffLine DevOffLine;

        public delegate void Reconnect(string proId);
        public static event Reconnect DevReconnect;

        /// <summary>
        /// Created here but not started. SendThreadStart replaces it with a new Thread whenever it
        /// is not alive, because a finished Thread cannot be started again.
        /// </summary>
        public static Thread SendThd = new Thread(Send);
        //设备连接队列
        public static Dictionary<string, Queue<DataFrame>> DevFrameList = new Dictionary<string, Queue<DataFrame>>();
        //已连接设备, key:ip
        static Dictionary<string, UdpRec> SocketList = new Dictionary<string, UdpRec>();

        /// <summary>
        /// The Send loop runs while this is true; setting it to false ends the loop at its next
        /// check.
        /// </summary>
        public static bool isAppRunning = true;
        /// <summary>
        /// Checked before each pass and before each frame, so SetWait(true) stops sending after the
        /// frame in progress while the queued frames stay in place.
        /// </summary>
        static bool waitOne = false;

        /// <summary>
        /// Windows IP Helper call: returns 0 on success and fills macAddr, writing the number of
        /// bytes used back into physicalAddrLen.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(int destIp, int srcIp, byte[] macAddr, ref uint physicalAddrLen);

        /// <summary>
        /// Background loop: for every connected IP it finds the device row, drains that device's
        /// queue frame by frame and stops draining a device on the first exchange that fails.
        /// </summary>
        static void Send()
        {
            while (isAppRunning)
            {
                try
                {
                    // While paused or with nothing connected, sleeps 2 ms per turn instead of
                    // spinning.
                    if (waitOne || SocketList.Count == 0)
                    {
                        Thread.Sleep(2);
                        continue;
                    }
                    // Iterates over a snapshot of the keys. An IP that CloseUDP removes during the
                    // pass fails the TryGetValue below and is skipped.
                    foreach (string ip in SocketList.Keys.ToArray())
                    {
                        // Only the first project row with this IP is used; with no ProjectDt or no
                        // matching row the IP is skipped.
                        DataRow[] projRows = CSysMess.ProjectDt == null ? new DataRow[0] : CSysMess.ProjectDt.Select("ip='" + ip + "'");
                        UdpRec rec;
                        if (projRows.Length == 0 || !SocketList.TryGetValue(ip, out rec))
                            continue;
                        string guid = projRows[0]["guid"].ToString();
                        // A device with no queue in DevFrameList yet is skipped.
                        if (!DevFrameList.ContainsKey(guid))
                            continue;
                        Queue<DataFrame> frameQueue = DevFrameList[guid];
                        // waitOne is re-read before each frame, so a pause takes effect between
                        // frames, not only between passes.
                        while (frameQueue.Count > 0 && !waitOne)
                        {
                            DataFrame frame = frameQueue.Dequeue();
                            if (frame == null || frame.Data == null)
                                continue;
                            BaseMode baseMode = new BaseMode();
                            ushort uiLen = 0;
                            // Parses the outgoing frame into baseMode so that its FunIndex and
                            // DevAddr can choose the timeout and filtering below.
                            DataReceive.GetBaseMode(baseMode, ref uiLen, frame.Data);
                            DevMess mess = projRows[0]["mess"] as DevMess;
                            // 超时与 TcpSend 相同；设备信息、预设调用/保存、设备名不重发
                            int timeout = 750;
                            bool isRetry = false;
                            switch (baseMode.FunIndex)
                            {
                                case CFunIndex.PL_FUN_DEV_INFO_GET:
                                    timeout = 150;
                                    // A device-info request with DevAddr 65535 is dropped unsent
                                    // while the device is already marked online.
                                    if (baseMode.DevAddr == 65535 && mess != null && mess.Online)
                                        continue;
                                    break;
                                // Link-status requests wait 300 ms and get one retry.
                                case CFunIndex.PL_FUN_LINK_STATUS_GET:
                                    timeout = 300;
                                    isRetry = true;
                                    break;
                                // Preset loads wait 3000 ms and are not retried.
                                case CFunIndex.PL_FUN_PRESET_LOAD:
                                    timeout = 3000;
                                    break;
                                // Preset writes and device-name reads share a 5000 ms timeout with
                                // no retry.
                                case CFunIndex.PL_FUN_PRESET_WR:
                                case CFunIndex.PL_FUN_DEVNAME_GET:
                                    timeout = 5000;
                                    break;
                                default:
                                    isRetry = true;
                                    break;
                            }
                            //不在线时只发设备信息
                            if (mess != null && !mess.Online && baseMode.FunIndex != CFunIndex.PL_FUN_DEV_INFO_GET)
                                continue;
                            // One send-and-wait; a second attempt is made only when the function
                            // index allows retry.
                            bool ok = SendAndReceive(rec, guid, frame, timeout);
                            if (!ok && isRetry)
                                ok = SendAndReceive(rec, guid, frame, timeout);
                            // On failure the remaining frames for this device are discarded so
                            // that stale commands are not sent later. The device is then marked
                            // offline, and because the queue is now empty the inner loop ends.
                            if (!ok)
                            {
                                frameQueue.Clear();
                                SetOnlineState(guid);
                            }
                        }
                    }
                    // 1 ms pause between passes over all connected IPs.
                    Thread.Sleep(1);
                }
                catch (ThreadAbortException)
                {
                    // Lets the abort from SendThreadClose end the thread without being logged as
                    // an error.
                    throw;
                }
                catch (Exception err)
                {
                    // Any other error is logged, and the loop continues after a 10 ms pause.
                    LogHelper.WriteLog(CSysMess.DBConnecting, err);
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// 发出一帧并等待一个校验正确的应答，交给 DataReceive
        /// </summary>
        static bool SendAndReceive(UdpRec rec, string guid, DataFrame frame, int timeout)
        {
            byte[] write = frame.Data;
            try
            {
                // Receives the sender's endpoint. Because the client is connected, only datagrams
                // from the device's endpoint are delivered.
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                //丢弃之前迟到的应答
                while (rec.udpClient.Available > 0)
                    rec.udpClient.Receive(ref from);
                // Sends to the endpoint fixed by Connect in ConnectUDP.
                rec.udpClient.Send(write, write.Length);
                DateTime start = DateTime.Now;
                // Deadline is wall-clock time from just after the send.
                while (start.AddMilliseconds(timeout) > DateTime.Now)
                {
                    // Waits up to 1000 microseconds (1 ms) for data, so the deadline is re-checked
                    // about every millisecond.
                    if (!rec.udpClient.Client.Poll(1000, SelectMode.SelectRead))
                        continue;
                    byte[] buf = rec.udpClient.Receive(ref from);
                    // Counts every datagram received, whether or not it passes the check.
                    rec.counter++;
                    // The first valid reply ends the wait. Invalid datagrams are logged below, and
                    // waiting continues until the deadline.
                    if (IsReplyFrame(buf))
                    {
                        DataReceive.MReceiveData(guid, buf);
                        return true;
                    }
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, CCommon.ByteToString(write, write.Length), CCommon.ByteToString(buf, buf.Length), "数据验证错误");
                }
                // Reached only when the deadline passes without a valid reply.
                LogHelper.WriteLog(CSysMess.DBConnecting, timeout, CCommon.ByteToString(write, write.Length), "", "接收超时");
            }
            catch (SocketException err)
            {
                // Socket errors from Send or Receive are logged and returned as a failed exchange,
                // which the caller may retry.
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
            return false;
        }

        /// <summary>
        /// 帧头、长度与校验和检查
        /// </summary>
        static bool IsReplyFrame(byte[] buf)
        {
            // With CSysMess.IsNetEdition the layout carries 4 extra bytes, which shifts the length
            // field and raises the minimum size.
            int p = CSysMess.IsNetEdition ? 4 : 0;
            // Rejects frames shorter than 24 + p bytes or without the expected header value at
            // offset 0.
            if (buf.Length < 24 + p || BitConverter.ToUInt32(buf, 0) != 0x5A1AA1A5)
                return false;
            // len counts 4-byte words of payload.
            uint len = BitConverter.ToUInt32(buf, 12 + p);
            // Total size must be 16 + p header bytes, len * 4 payload bytes and 4 trailing bytes;
            // e.g. p = 4, len = 2 gives 32 bytes. len = 0 would give 20 + p, which the minimum
            // above already rejects.
            if (buf.Length != 16 + p + len * 4 + 4)
                return false;
            // The final check of the frame is left to DataSend.IsFrameIntegrity.
            return DataSend.IsFrameIntegrity(buf, len);
        }

        public static bool ConnectUDP(string ipAddress, int portNo)
        {
            try
            {
                // An invalid address string throws here and is returned as false through the
                // catch.
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ipAddress), portNo);
                UdpRec rec;
                // An existing connection to the same port is kept. A different port goes through
                // CloseUDP, which also clears the device's pending frames.
                if (SocketList.TryGetValue(ipAddress, out rec))
                {
                    if (rec.ipEndPoint.Port == portNo)
                        return true;
                    CloseUDP(ipAddress);
                }
                rec = new UdpRec();
                rec.ipEndPoint = ep;
                // The client binds an ephemeral local port; Connect only fixes the default remote
                // endpoint for Send and Receive.
                rec.udpClient = new UdpClient(ep.AddressFamily);
                rec.udpClient.Connect(ep);
                // Once the IP is in SocketList, the Send loop starts serving it on its next pass.
                SocketList[ipAddress] = rec;
                return true;
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
                return false;
            }
        }

        public static void CloseUDP(string ipAddress)
        {
            UdpRec rec;
            if (!SocketList.TryGetValue(ipAddress, out rec))
                return;
            // The entry is removed before the client is closed, so the Send loop skips this IP
            // from its next pass on.
            SocketList.Remove(ipAddress);
            rec.udpClient.Close();
            if (CSysMess.ProjectDt == null)
                return;
            // Clears pending frames of the device at this IP; the queue object itself stays in
            // DevFrameList.
            DataRow[] drs = CSysMess.ProjectDt.Select("ip='" + ipAddress + "'");
            if (drs.Length != 0 && DevFrameList.ContainsKey(drs[0]["guid"].ToString()))
                DevFrameList[drs[0]["guid"].ToString()].Clear();
        }

        /// <summary>
        /// 由 ARP 取得 IP 对应的 MAC（AA-BB-CC-DD-EE-FF），取不到返回空串
        /// </summary>
        public static string GetMacAddress(string ipAddress)
        {
            try
            {
                byte[] mac = new byte[6];
                uint len = (uint)mac.Length;
                // The address bytes are kept in network order and reinterpreted as an int,
                // matching the in-memory IP format that SendARP takes.
                int dest = BitConverter.ToInt32(IPAddress.Parse(ipAddress).GetAddressBytes(), 0);
                // Source 0 lets the system choose the interface; any nonzero result means no MAC
                // was resolved.
                if (SendARP(dest, 0, mac, ref len) != 0)
                    return "";
                // Only the len bytes that SendARP reported are formatted.
                return BitConverter.ToString(mac, 0, (int)len);
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
                return "";
            }
        }

        /// <summary>
        /// 本机已连接网卡的 IPv4 地址，以 ";" 分隔
        /// </summary>
        public static string GetHostIP()
        {
            List<string> ips = new List<string>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are not up, and loopback interfaces, are skipped.
                if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 addresses are collected.
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork)
                        ips.Add(ua.Address.ToString());
                }
            }
            // Returns an empty string when no address qualifies.
            return string.Join(";", ips);
        }

        /// <summary>
        /// true 暂停发送，false 继续
        /// </summary>
        public static void SetWait(bool wait)
        {
            waitOne = wait;
        }

        //设备离线处理
        public static void SetOnlineState(string key)
        {
            // Returns silently when there is no project table, no row for the guid or no DevMess.
            if (CSysMess.ProjectDt == null) return;
            DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
            if (drs.Length == 0) return;
            DevMess mess = drs[0]["mess"] as DevMess;
            if (mess == null) return;
            // Only the online-to-offline change raises DevOffLine, so repeated failures on an
            // offline device raise it once.
            if (mess.Online)
            {
                mess.Online = false;
                if (DevOffLine != null)
                    DevOffLine(key);
            }
        }

        /// <summary>
        /// 启动发送线程（已在运行时只取消暂停）
        /// </summary>
        public static void SendThreadStart()
        {
            // Clears any pause even when the thread is already running.
            waitOne = false;
            if (!SendThd.IsAlive)
            {
                SendThd = new Thread(Send);
                SendThd.Start();
            }
        }

        public static void SendThreadClose()
        {
            try
            {
                // Aborts only a thread that was started; errors from Abort are logged, not thrown.
                if (SendThd.ThreadState != ThreadState.Unstarted)
                    SendThd.Abort();
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }
    }
}

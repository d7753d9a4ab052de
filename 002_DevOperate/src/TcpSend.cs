/*
 * Runs one background loop that drains per-device frame queues over TCP, one request and one reply
 * at a time. Replies are rebuilt and checksum-verified in an asynchronous receive callback.
 * Connections live in SocketList, keyed by IP. On each pass, Send finds the device's guid in
 * CSysMess.ProjectDt, checks or re-establishes the socket, then sends each queued frame, waits on
 * sendDone, starts a single receive and polls _resucc until a function-specific timeout runs out.
 * Send and ReceiveCallback share received_count, write, timeout, _resucc and wait through static
 * fields, so only one exchange can be in flight. A failed exchange clears the device's queue and
 * marks it offline through SetOnlineState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Windows.Forms;
using System.Management;

using DevOperate;
using AppHelper; //数据辅助工具类
using AppControl; //用户控件

namespace DevOperate
{
    public class TcpSend
    {
        public delegate void OffLine(string proId);
        /// <summary>
        /// Raised by SetOnlineState with the device guid, only when that device's Online flag
        /// changes from true to false.
        /// </summary>
        public static event OffLine DevOffLine;

        public delegate void Reconnect(string proId);
        public static event Reconnect DevReconnect;
        public static string ipAddress { set; get; }

        /// <summary>
        /// Thread that runs Send. SendThreadStart replaces it with a new Thread object, and
        /// CloseTCP suspends and resumes it while removing a connection.
        /// </summary>
        public static Thread SendThd = new Thread(Send);
        //设备连接队列
        public static Dictionary<string, Queue<DataFrame>> DevFrameList = new Dictionary<string, Queue<DataFrame>>();
        //接收队列, key:ip,
        public static Dictionary<string, Queue<byte[]>> ReceiveDataList = new System.Collections.Generic.Dictionary<string, Queue<byte[]>>();
        //SocketList<ip等连接信息, class NetSocket>，确定是否已经连接，key:ip
        public static Dictionary<string, NetSocket> SocketList = new Dictionary<string, NetSocket>();

        /// <summary>
        /// Serialises ConnectCallback bodies, so two connect completions cannot update NetSocket
        /// flags at the same time.
        /// </summary>
        private static object lockObj_IsConnectSuccess = new object();

        /// <summary>
        /// Reply bytes collected for the current exchange. Send resets it to zero before each send,
        /// and ReceiveCallback advances it, then clears it once a frame is taken or rejected.
        /// </summary>
        private static long received_count = 0;
        /// <summary>
        /// True only while ReceiveCallback is passing a verified frame to DataReceive.MReceiveData.
        /// Send waits up to 2000 ms after its send for this to fall back to false before it moves
        /// on.
        /// </summary>
        private static bool wait = false;
        /// <summary>
        /// When true, sends, receives and connects are traced to the console with millisecond
        /// timestamps.
        /// </summary>
        static bool isTesting = false;
        /// <summary>
        /// Reply wait in milliseconds for the frame now being sent. Send sets it from the function
        /// index, and ReceiveCallback writes it into its log entries.
        /// </summary>
        static int timeout = 1000;
        /// <summary>
        /// Set by ReceiveCallback once a complete frame passes the checksum. It is the only success
        /// signal Send checks.
        /// </summary>
        static bool _resucc = false;
        /// <summary>
        /// The frame now on the wire, kept so that ReceiveCallback can log which request a bad or
        /// empty reply belonged to.
        /// </summary>
        static byte[] write = null;
        static System.Net.IPEndPoint serverIp;
        static ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Reset before each BeginSend and set in SendCallback's finally block, so Send never gets
        /// past a send whose callback has not run.
        /// </summary>
        static ManualResetEvent sendDone = new ManualResetEvent(false);
        /// <summary>
        /// Set at the top of ReceiveCallback. Send waits on it for at most 1000 ms after each
        /// BeginReceive.
        /// </summary>
        static ManualResetEvent receiveDone = new ManualResetEvent(false);

        /// <summary>
        /// Clearing this ends the Send loop after its current pass and also stops the restart in
        /// Send's finally block.
        /// </summary>
        public static bool isAppRunning = true;

        /// <summary>
        /// Body of SendThd. It loops while isAppRunning. An exception that escapes a pass is
        /// logged, and the finally block then calls Send again when the thread is marked as
        /// background and the app is still running.
        /// </summary>
        static void Send()
        {
            // Remembers the last IP handled, so that the outer SocketException handler knows which
            // connection to reconnect.
            string key = "";
            // The frame last dequeued. If a pass throws, it is put back through
            // FrameBuild.EnqueueDevFrame.
            DataFrame dataFrame = null;
            try
            {
                while (isAppRunning)
                {
                    // With no connections registered, the loop idles in 2 ms steps instead of
                    // spinning.
                    if (SocketList.Keys.Count == 0)
                    {
                        Thread.Sleep(2);
                        continue;
                    }

                    Queue<string> sockets;
                    // The keys are copied under the lock, so CloseTCP can remove an entry without
                    // breaking this pass's iteration.
                    lock (SocketList)
                        sockets = new Queue<string>(SocketList.Keys);
                    while (sockets.Count > 0)
                    {
                        string ip = sockets.Dequeue();
                        key = ip;
                        // The device's project row is found by IP. It supplies the guid that keys
                        // the frame queue and the online state.
                        DataRow[] projRows = CSysMess.ProjectDt.Select("ip='" + ip + "'");
                        string guid = "";

                        if (projRows.Length == 0)
                        {
                            Thread.Sleep(2);
                            continue;
                        }
                        else
                            guid = projRows[0]["guid"].ToString();

                        // A device with no queue under either its guid or its IP has nothing to
                        // send yet and is skipped for this pass.
                        if (!DevFrameList.ContainsKey(guid) && !DevFrameList.ContainsKey(ip))
                        {
                            Thread.Sleep(2);
                            continue;
                        }
                        try
                        {
                            // CloseTCP may have removed this IP after the snapshot was taken.
                            if (!SocketList.ContainsKey(ip)) continue;
                            // If the socket check fails, one reconnect is tried. If that also
                            // fails, the queued frames are dropped and the device is marked
                            // offline; the IP is checked again on the next pass.
                            if (!checkSocketState(SocketList[ip]))
                            {
                                if (!RestConnectTCP(SocketList[ip]))//如果检测不到连接，开始断开重连
                                {
                                    //如果还是连接失败，跳到最后一个if后继续监测连接状态
                                    //清空帧队列，否则tcp服务器会因为接收到超长数据报而报错而停止。
                                    SocketList[ip].Connected = false;
                                    if (DevFrameList.ContainsKey(guid))
                                        DevFrameList[guid].Clear();
                                    SetOnlineState(guid);
                                    continue;
                                }
                            }

                            Socket soc = SocketList[ip].TheSocket;
                            Queue<DataFrame> frameQueue = DevFrameList[guid];

                            // Frames go out strictly one at a time. The next frame is dequeued
                            // only after this one's reply has arrived or all its waits have
                            // expired.
                            while (frameQueue.Count > 0)
                            {
                                DataFrame frame = frameQueue.Dequeue();
                                dataFrame = frame;
                                // Null frames, and frames without data, are discarded without
                                // being sent.
                                if (frame == null || frame.Data == null)
                                {
                                    Thread.Sleep(1);
                                    continue;
                                }
                                BaseMode baseMode = new BaseMode();
                                ushort uiLen = 0;
                                // Decodes the function index and device address from the frame
                                // bytes, so that the reply wait and the special cases below can be
                                // chosen.
                                DataReceive.GetBaseMode(baseMode, ref uiLen, frame.Data);

                                List<CFunIndex> loadList = new List<CFunIndex>();
                                // The function index chooses the reply wait. For example,
                                // PL_FUN_LINK_STATUS_GET allows 300 ms, PL_FUN_PRESET_LOAD 3000
                                // ms, PL_FUN_PRESET_WR and PL_FUN_DEVNAME_GET 5000 ms, and
                                // anything else 750 ms.
                                switch (baseMode.FunIndex)
                                {
                                    case CFunIndex.PL_FUN_DEV_INFO_GET:
                                        timeout = 150;
                                        // A device-info request with DevAddr 65535 is dropped
                                        // while the device is already online, so this request is
                                        // only sent to a device that is offline.
                                        if (CSysMess.ProjectDt != null && baseMode.DevAddr == 65535)
                                        {
                                            DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + guid + "'");
                                            if (drs.Length != 0)
                                            {
                                                DevMess mess = (drs[0]["mess"] as DevMess);
                                                if (mess != null && mess.Online)
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                        loadList.Add(baseMode.FunIndex);
                                        break;
                                    case CFunIndex.PL_FUN_LINK_STATUS_GET:
                                        timeout = 300;
                                        break;
                                    case CFunIndex.PL_FUN_PRESET_LOAD:
                                        timeout = 3000;
                                        loadList.Add(baseMode.FunIndex);
                                        break;
                                    case CFunIndex.PL_FUN_PRESET_WR:
                                        timeout = 5000;
                                        loadList.Add(baseMode.FunIndex);
                                        break;
                                    case CFunIndex.PL_FUN_DEVNAME_GET:
                                        timeout = 5000;
                                        loadList.Add(baseMode.FunIndex);
                                        break;
                                    default:
                                        timeout = 750;
                                        break;
                                }

                                // While the device is offline, every frame except
                                // PL_FUN_DEV_INFO_GET is dropped. That request is the only one
                                // still sent to it.
                                if ((projRows[0]["mess"] as DevMess) != null && !((projRows[0]["mess"] as DevMess).Online) && !(baseMode.FunIndex == CFunIndex.PL_FUN_DEV_INFO_GET)) //不在线时，不处理其他数据
                                {
                                    continue;
                                }

                                // State shared with ReceiveCallback is reset before the send, so
                                // stale bytes or a leftover success flag from the previous frame
                                // cannot count as this frame's reply.
                                write = frame.Data;
                                received_count = 0;
                                Array.Clear(SocketList[ip].Buffer, 0, 4096);
                                _resucc = false;

                                if (isTesting)
                                {
                                    string str = CCommon.ByteToString(write, write.Length);
                                    Console.WriteLine("Time:{2}, IP:  {3} ,  TCP Send:  {0} : {1}", uiLen, str, DateTime.Now.ToString("HH:mm:ss fff"), ip);
                                }
                                // If the socket dropped partway through the queue, the loop waits
                                // 2 s and then checks and reconnects. If reconnecting fails, the
                                // frame is put back on the queue rather than lost.
                                if (!soc.Connected)
                                {
                                    Thread.Sleep(2000);

                                    if (!checkSocketState(SocketList[ip]))
                                    {
                                        if (!RestConnectTCP(SocketList[ip]))//如果检测不到连接，开始断开重连
                                        {
                                            //如果还是连接失败，跳到最后一个if后继续监测连接状态
                                            FrameBuild.EnqueueDevFrame(guid, frame, false);
                                            continue;
                                        }
                                    }
                                    // A reconnect replaces TheSocket, so the local reference has
                                    // to be refreshed before sending.
                                    soc = SocketList[ip].TheSocket;
                                }

                                //开始发送
                                string t = DateTime.Now.ToString("HH:mm:ss fff");
                                // Resetting before BeginSend makes the WaitOne below wait for this
                                // send's callback, not an earlier one.
                                sendDone.Reset();
                                soc.BeginSend(write, 0, write.Length, SocketFlags.None, new AsyncCallback(SendCallback), soc);
                                sendDone.WaitOne();

                                //开始接收
                                DateTime step2 = DateTime.Now;
                                // Only one BeginReceive is issued per attempt, so the whole reply
                                // is handled from what that single ReceiveCallback sees.
                                soc.BeginReceive(SocketList[ip].Buffer, 0, SocketList[ip].Buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), soc);
                                receiveDone.WaitOne(1000);
                                // Polls every 1 ms until _resucc is set or timeout ms have passed
                                // since step2. For example, a default frame with timeout 750 is
                                // given up about 750 ms after its send completed.
                                while (step2.AddMilliseconds(timeout) > DateTime.Now)
                                {
                                    Thread.Sleep(1);
                                    if (_resucc)
                                        break;
                                }
                                // Then waits, up to 2000 ms after step2, while ReceiveCallback is
                                // still inside MReceiveData, so the next frame is not sent while
                                // this reply is being processed.
                                while (step2.AddMilliseconds(2000) > DateTime.Now)
                                {
                                    Thread.Sleep(1);
                                    if (!wait)
                                        break;
                                }
                                if (!_resucc)
                                {
                                    Console.WriteLine("发送或接收失败，开始发送时间：{0}， 第1次失败时间：{1}", t, System.DateTime.Now.ToString("HH:mm:ss fff"));
                                    bool isRetry = false;
                                    // Only function indices that fall to the default branch are
                                    // retried. Device-info, preset load, preset write and
                                    // device-name requests fail at once.
                                    switch (baseMode.FunIndex)
                                    {
                                        case CFunIndex.PL_FUN_DEV_INFO_GET:
                                            isRetry = false;
                                            break;
                                        case CFunIndex.PL_FUN_PRESET_LOAD:
                                            isRetry = false;
                                            break;
                                        case CFunIndex.PL_FUN_PRESET_WR:
                                            isRetry = false;
                                            break;
                                        case CFunIndex.PL_FUN_DEVNAME_GET:
                                            isRetry = false;
                                            break;
                                        default:
                                            isRetry = true;
                                            break;
                                    }
                                    if (isRetry)
                                    {
                                        // Up to two retries, each with timeout raised to 2000 ms
                                        // and the same send, receive and poll steps as the first
                                        // attempt. The loop stops at the first success.
                                        for (int j = 0; j < 2; j++)
                                        {
                                            timeout = 2000;
                                            received_count = 0;
                                            if (!SocketList.ContainsKey(ip))
                                            {
                                                continue;
                                            }
                                            Array.Clear(SocketList[ip].Buffer, 0, 4096);
                                            _resucc = false;
                                            t = DateTime.Now.ToString("HH:mm:ss fff");
                                            sendDone.Reset();
                                            soc.BeginSend(write, 0, write.Length, SocketFlags.None, new AsyncCallback(SendCallback), soc);
                                            sendDone.WaitOne();
                                            DateTime step3 = DateTime.Now;
                                            soc.BeginReceive(SocketList[ip].Buffer, 0, SocketList[ip].Buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), soc);
                                            receiveDone.WaitOne(1000);
                                            bool biReceived = false;
                                            while (step3.AddMilliseconds(timeout) > DateTime.Now)
                                            {
                                                Thread.Sleep(1);
                                                if (_resucc)
                                                {
                                                    biReceived = true;
                                                    break;
                                                }
                                            }
                                            while (step3.AddMilliseconds(2000) > DateTime.Now)
                                            {
                                                Thread.Sleep(1);
                                                if (!wait)
                                                    break;
                                            }
                                            if (!_resucc)
                                                Console.WriteLine("发送或接收失败，开始发送时间：{0}， 第{2}次失败时间：{1}", t, System.DateTime.Now.ToString("HH:mm:ss fff"), j + 2);

                                            // Every failed retry clears the queue and marks the
                                            // device offline. After the second retry gets no
                                            // reply, the timeout is logged and the socket is shut
                                            // down and set to null, so the next pass reconnects
                                            // through RestConnectTCP.
                                            if (!_resucc)
                                            {
                                                if (!biReceived && j == 1)
                                                {
                                                    string errCmd = CCommon.ByteToString(frame.Data, frame.Data.Length);
                                                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, errCmd, "", "接收超时");
                                                    SocketList[ip].TheSocket.Shutdown(SocketShutdown.Both);
                                                    SocketList[ip].TheSocket.Close();
                                                    SocketList[ip].TheSocket = null;
                                                }
                                                frameQueue.Clear();
                                                SocketList[ip].Connected = false;
                                                SetOnlineState(guid);
                                            }
                                            if (_resucc)
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // A request that is not retried fails after one attempt,
                                        // with the same queue clearing and offline marking.
                                        frameQueue.Clear();
                                        SocketList[ip].Connected = false;
                                        SetOnlineState(guid);
                                    }
                                }
                            }

                            Thread.Sleep(1);
                        }
                        catch (SocketException err)
                        {
                            // A socket error during one device's exchange is logged, and the frame
                            // is put back on the queue for a later pass.
                            AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                            FrameBuild.EnqueueDevFrame(guid, dataFrame, false);
                        }
                        catch (Exception err)
                        {
                            AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                            // For other errors, the frame is put back only when a queue still
                            // exists under the guid.
                            if (DevFrameList.ContainsKey(guid))
                                FrameBuild.EnqueueDevFrame(guid, dataFrame, false);
                        }
                    }
                    Thread.Sleep(1);
                }
            }
            catch (SocketException err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                // An error outside the per-IP handling reconnects the socket of the last IP
                // handled.
                RestConnectTCP(SocketList[key]);
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
            finally
            {
                // Restarts the loop by calling Send again, but only when the thread is marked as
                // background and isAppRunning is still true.
                if (SendThd.IsBackground && isAppRunning)
                    Send();
            }
        }

        /// <summary>
        /// Completes the single receive started by Send. The NetSocket is found by the host part of
        /// RemoteEndPoint, the text before the first colon. Every early return leaves _resucc
        /// false, so Send treats the exchange as a timeout.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult iar)
        {
            Socket client = (Socket)iar.AsyncState;
            try
            {
                // Set first, so that Send's 1000 ms wait ends as soon as the read completes,
                // whatever the outcome.
                receiveDone.Set();
                if (!client.Connected || !SocketList.ContainsKey(client.RemoteEndPoint.ToString().Substring(0, client.RemoteEndPoint.ToString().IndexOf(":"))))
                    return;

                NetSocket netSocket = SocketList[client.RemoteEndPoint.ToString().Substring(0, client.RemoteEndPoint.ToString().IndexOf(":"))];
                ushort offset = 0;
                // In the network edition, four extra bytes come before the length field and the
                // data, so every fixed position from byte 12 onward moves by 4.
                if (CSysMess.IsNetEdition)     // 网络版
                {
                    offset = 4;
                }
                int count = client.EndReceive(iar);
                byte[] recvbuf = netSocket.Buffer;
                // buf and recvbuf are both the NetSocket's Buffer, the same array the receive
                // wrote into.
                byte[] buf = recvbuf;
                byte[] b_head;
                string h_head;
                uint u_head;
                byte[] b_datalen;
                string s_datalen;
                uint u_datalen;
                if (isTesting)
                {
                    string str = CCommon.ByteToString(buf, count);
                    Console.WriteLine("Time:{0}, IP : {2}  , ReceiveCallback() data: {1}", DateTime.Now.ToString("HH:mm:ss fff"), str, netSocket.RemoteHost);
                }
                if (buf == null)
                {
                    string str = CCommon.ByteToString(write, write.Length);
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, str, "", "下位机返回数据为空");
                    Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                    received_count = 0;
                    return;
                }
                if (received_count + buf.Length > recvbuf.Length)
                {
                    string str = CCommon.ByteToString(write, write.Length);
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, str, "", "数据超出范围");
                    Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                    received_count = 0;
                    return;
                }
                // When nothing has been collected yet, a read with no 0xA5 byte is ignored.
                // Otherwise received_count grows by count minus the index of the first 0xA5.
                if (received_count == 0)
                {
                    int headIndex = Array.IndexOf(buf, Convert.ToByte("A5", 16));
                    if (headIndex < 0)
                        return;
                    Array.Copy(buf, 0, recvbuf, received_count, buf.Length - headIndex);
                    received_count += count - headIndex;
                }
                else
                {
                    Array.Copy(buf, 0, recvbuf, received_count, buf.Length);
                    received_count += buf.Length;
                }
                // At least 24 bytes (28 in the network edition) must be present before the header
                // and the length can be read.
                if (received_count < 24 + offset)
                    return;
                // GetByteData reverses the four bytes before they are parsed as hex, so the header
                // is read least-significant byte first and must equal 0x5A1AA1A5.
                b_head = GetByteData(recvbuf, 0, 4);
                h_head = CCommon.ByteArrToStr(b_head, 4);
                u_head = Convert.ToUInt32(h_head, 16);
                if (b_head == null || u_head != 0x5A1AA1A5)
                {
                    string errCmd = CCommon.ByteToString(write, write.Length);
                    string recCmd = CCommon.ByteToString(recvbuf, (int)received_count);
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, errCmd, recCmd, "帧头不正确");
                    Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                    received_count = 0;
                    return;
                }
                // The length field, at byte 12 plus the offset, counts 4-byte data words. It is
                // read in the same reversed byte order as the header.
                b_datalen = GetByteData(recvbuf, 12 + offset, 4);
                if (b_datalen == null)
                {
                    string errCmd = CCommon.ByteToString(write, write.Length);
                    string recCmd = CCommon.ByteToString(recvbuf, (int)received_count);
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, errCmd, recCmd, "取出数据长度错误");
                    return;
                }
                s_datalen = CCommon.ByteArrToStr(b_datalen, 4);
                u_datalen = Convert.ToUInt32(s_datalen, 16);
                // Frame size is the 16-byte head, plus the offset, plus 4 bytes per data word,
                // plus a 4-byte checksum. For example, length 3 with offset 0 gives 16 + 12 + 4 =
                // 32 bytes; until that many have arrived, the method returns.
                uint endIndex = (uint)(16 + offset + u_datalen * 4 + 4); //总长度
                if (endIndex > received_count)
                    return;
                byte[] frame = new byte[endIndex];
                Array.Copy(recvbuf, 0, frame, 0, endIndex);
                // Only a frame whose checksum matches is dispatched. The buffer and the count are
                // cleared in either case.
                if (IsFrameIntegrity(frame, u_datalen))
                {
                    Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                    received_count = 0;
                    // wait goes true before dispatch, so Send holds back the next frame until
                    // MReceiveData returns and wait is cleared.
                    _resucc = true;
                    wait = true;
                    // The guid is looked up again by RemoteHost. With no matching row,
                    // MReceiveData receives an empty guid.
                    DataRow[] projRows = CSysMess.ProjectDt.Select("ip='" + netSocket.RemoteHost + "'");
                    string guid = "";
                    if (projRows.Length == 0)
                    {
                        Thread.Sleep(2);
                    }
                    else
                        guid = projRows[0]["guid"].ToString();

                    DataReceive.MReceiveData(guid, frame);

                    wait = false;
                }
                else
                {
                    Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                    received_count = 0;
                    string errCmd = CCommon.ByteToString(frame, (int)endIndex);
                    string Cmd = CCommon.ByteToString(write, write.Length);
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, timeout, Cmd, errCmd, "数据验证错误");
                }
                Array.Clear(netSocket.Buffer, 0, netSocket.Buffer.Length);
                received_count = 0;
            }
            catch (SocketException err)
            {
                // A socket error during the receive is logged, and the same connection is then
                // rebuilt through RestConnectTCP.
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                try
                {
                    NetSocket netSocket = SocketList[client.RemoteEndPoint.ToString().Substring(0, client.RemoteEndPoint.ToString().IndexOf(":"))];
                    RestConnectTCP(netSocket);
                }
                catch (Exception ex)
                {
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, 0, "", "", "ReceiveCallBack Exception:" + ex.Message + Environment.NewLine + ex.StackTrace.ToString());
                }
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, 0, "", "", "ReceiveCallBack Exception:" + err.Message + Environment.NewLine + err.StackTrace.ToString());
            }
        }

        private static void SendCallback(IAsyncResult ar)
        {
            // sendDone is set once EndSend has returned or failed.
            try
            {
                Socket client = (Socket)ar.AsyncState;
                int bytesSent = client.EndSend(ar);
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
            finally
            {
                sendDone.Set();
            }
        }

        //设备离线处理
        public static void SetOnlineState(string key)
        {
            // Returns quietly when the project table, the row for this guid, or its DevMess is
            // missing.
            if (CSysMess.ProjectDt == null) return;
            DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
            if (drs == null || drs.Length == 0) return;
            if (drs.Length == 0) return;
            DevMess mess = drs[0]["mess"] as DevMess;
            if (mess == null) return;
            // Only a change from online to offline raises DevOffLine, so repeated failures for a
            // device that is already offline notify nobody.
            if (mess.Online)
            {
                mess.Online = false;
                if (DevOffLine != null)//设备现在在线，广播设备离线
                {
                    DevOffLine(key);
                }
            }
        }

        //帧完整性验证
        public static bool IsFrameIntegrity(byte[] buffer, uint Datalen)
        {
            // Any exception thrown while checking the checksum is logged and treated as an invalid
            // frame.
            try
            {
                if (VerifyCheckSum(buffer, Datalen))
                {
                    return true;
                }
                return false;
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                return false;
            }
        }

        //根据位置和长度截取byte数组
        public static byte[] GetByteData(byte[] frame, int starIndex, int len)
        {
            // Returns null when the range runs past the end of the array. Otherwise the bytes come
            // back in reverse order; for example, A5 A1 1A 5A at the start become 5A 1A A1 A5,
            // which callers format as hex and parse base 16.
            byte[] T_head = new byte[len];
            if (frame.Length < starIndex + len)
                return null;
            for (int i = 0; i < len; i++)
            {
                T_head[len - 1 - i] = frame[starIndex + i];
            }
            return T_head;
        }

        //验证校验和
        private static bool VerifyCheckSum(byte[] frame, UInt32 size)
        {
            try
            {
                // The sum starts from the length word itself and then adds each data word. Its
                // two's-complement negation must equal the 4-byte value after the data. For
                // example, length 1 with data word 0x10 sums to 0x11, whose negation is
                // 0xFFFFFFEF.
                uint Head_SUM = size;
                int n = 0;
                // The network edition shifts the data by 4 bytes, the same offset ReceiveCallback
                // takes for the header and length.
                if (CSysMess.IsNetEdition)
                    n = 4;
                // Reversing the whole data block reverses the word order and each word's bytes.
                // Each 4-byte chunk therefore still reads as one least-significant-first word, and
                // word order does not affect the sum.
                byte[] d_Head_SUM = GetByteData(frame, 16 + n, (int)(4 * size));
                if (d_Head_SUM == null)
                    return false;
                byte[] tempdata = new byte[4];
                for (int i = 0; i < 4 * size; i++)
                {
                    if (i % 4 == 0)
                    {
                        tempdata = new byte[4];
                    }
                    tempdata[i % 4] = d_Head_SUM[i];
                    if (i % 4 == 3)
                    {
                        string strhexd = CCommon.ByteArrToStr(tempdata, 4);
                        UInt32 hexd = Convert.ToUInt32(strhexd, 16);
                        // The addition is unsigned, so in the default unchecked context overflow
                        // wraps modulo 2^32, which the two's-complement comparison relies on.
                        Head_SUM = Head_SUM + hexd;
                    }
                }
                Head_SUM = ~Head_SUM + 1;
                byte[] Check_SUM = GetByteData(frame, (int)(16 + n + 4 * size), 4);
                if (Check_SUM == null)
                    return false;
                string str_CHECH_SUM = CCommon.ByteArrToStr(Check_SUM, 4);
                uint CHECH_SUM = Convert.ToUInt32(str_CHECH_SUM, 16);
                if (Head_SUM == CHECH_SUM)
                    return true;
                return false;
            }
            catch (Exception)
            {
                // Any failure while reading or parsing the frame counts as a checksum mismatch.
                return false;
            }
        }

        /// <summary>
        /// Starts a fresh Send thread whenever the current thread's state is anything other than
        /// Running. The old Thread object is replaced in SendThd.
        /// </summary>
        public static void SendThreadStart()
        {
            if (SendThd.ThreadState != ThreadState.Running)
            {
                SendThd = new Thread(Send);
                SendThd.Start();
            }
        }

        /// <summary>
        /// Aborts the send thread unless it was never started. Errors from the abort are logged
        /// instead of thrown.
        /// </summary>
        public static void SendThreadClose()
        {
            try
            {
                if (SendThd.ThreadState != ThreadState.Unstarted)
                {
                    SendThd.Abort();
                }
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }

        //连接TCP服务器
        public static bool ConnectTCP(string key)
        {
            // Connects to the address and port configured in CSysMess.SystemSet.
            bool bl = ConnectTCP(CSysMess.SystemSet.IPAddress, CSysMess.SystemSet.IPPortNo);

            return bl;
        }

        /// <summary>
        /// A known IP that already has a socket is reported as connected without any probe. A known
        /// IP without one is reconnected through the NetSocket overload.
        /// </summary>
        public static bool ConnectTCP(string ipAddress, int portNo)
        {
            if (SocketList.ContainsKey(ipAddress))
            {
                if (SocketList[ipAddress].TheSocket != null)
                    return true;
                else
                    return ConnectTCP(SocketList[ipAddress]);
            }
            else
            {
                System.Net.IPEndPoint serverIp = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ipAddress), portNo);
                Socket mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                mSocket.SendTimeout = 1000;

                NetSocket netSocket = new NetSocket();
                netSocket.ConType = ConnectionType.TCP;
                netSocket.RemoteHost = ipAddress;
                netSocket.RemotePort = portNo;
                netSocket.Connecting = true;

                // The entry is added before BeginConnect because ConnectCallback finds the
                // NetSocket by remote address in SocketList. Without the entry, Connected would
                // never be set.
                lock (SocketList)
                    SocketList.Add(ipAddress, netSocket);

                DateTime dateTemp = DateTime.Now;
                try
                {
                    if (isTesting)
                        Console.WriteLine("Time:{1}   Connecting {0}", serverIp, DateTime.Now.ToString("HH:mm:ss fff"));
                    mSocket.BeginConnect(serverIp, new AsyncCallback(ConnectCallback), mSocket);
                }
                catch (Exception err)
                {
                    netSocket.SockErrorStr = err.ToString();
                    AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                    mSocket.Close();
                    return false;
                }
                // Waits at most 100 ms, in 10 ms steps, for ConnectCallback to set Connected. A
                // slower connect is reported as failed and its socket is closed.
                while (dateTemp.AddMilliseconds(100) > DateTime.Now)
                {
                    Thread.Sleep(10);
                    if (netSocket.Connected)
                    {
                        break;
                    }
                }
                // On failure the entry stays in SocketList with TheSocket null. Send's
                // checkSocketState then fails, and RestConnectTCP tries again on each pass.
                if (netSocket.Connected)
                {
                    netSocket.TheSocket = mSocket;
                    return true;
                }
                else
                {
                    if (isTesting)
                        Console.WriteLine("Time:{1}   Connecting {0}  Fail!", ipAddress, DateTime.Now.ToString("HH:mm:ss fff"));
                    mSocket.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the same connect-and-wait sequence for an entry already in SocketList, with a new
        /// Socket each time. TheSocket is replaced only when the connect succeeds within 100 ms.
        /// </summary>
        public static bool ConnectTCP(NetSocket netSocket)
        {
            System.Net.IPEndPoint serverIp = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(netSocket.RemoteHost), netSocket.RemotePort);
            Socket mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            mSocket.SendTimeout = 1000;
            netSocket.Connecting = true;
            DateTime dateTemp = DateTime.Now;
            try
            {
                if (isTesting)
                    Console.WriteLine("Time:{1}   Connecting {0}", netSocket.RemoteHost, DateTime.Now.ToString("HH:mm:ss fff"));
                mSocket.BeginConnect(serverIp, new AsyncCallback(ConnectCallback), mSocket);
            }
            catch (Exception err)
            {
                netSocket.SockErrorStr = err.ToString();
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                mSocket.Close();
                return false;
            }
            while (dateTemp.AddMilliseconds(100) > DateTime.Now)
            {
                Thread.Sleep(10);
                if (netSocket.Connected)
                {
                    break;
                }
            }
            if (netSocket.Connected)
            {
                netSocket.TheSocket = mSocket;
                return true;
            }
            else
            {
                if (isTesting)
                    Console.WriteLine("Time:{1}   Connecting {0}  Fail!", netSocket.RemoteHost, DateTime.Now.ToString("HH:mm:ss fff"));
                mSocket.Close();
                return false;
            }
        }

        /// <summary>
        /// Drops the old socket, shutting it down first if it is still connected, then connects a
        /// new one. A NetSocket with no socket goes straight to connecting.
        /// </summary>
        public static bool RestConnectTCP(NetSocket netSocket)
        {
            try
            {
                if (netSocket == null) return false;
                if (netSocket.TheSocket == null)
                    return ConnectTCP(netSocket);
                if (netSocket.TheSocket.Connected)
                    netSocket.TheSocket.Shutdown(SocketShutdown.Both);
                netSocket.TheSocket.Close();
                netSocket.TheSocket = null;
                return ConnectTCP(netSocket);
            }
            catch (Exception err)
            {
                netSocket.SockErrorStr = err.ToString();
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                return false;
            }
        }

        private static void ConnectCallback(IAsyncResult ar)
        {
            lock (lockObj_IsConnectSuccess)
            {
                Socket handler = (Socket)ar.AsyncState;
                // If the socket did not connect, the callback returns early and leaves Connected
                // and Connecting as they were.
                if (!handler.Connected)
                    return;
                NetSocket netSocket = null;
                try
                {
                    // The lookup uses the host part of RemoteEndPoint, so the SocketList key must
                    // be the same IP string the endpoint reports.
                    netSocket = SocketList[handler.RemoteEndPoint.ToString().Substring(0, handler.RemoteEndPoint.ToString().IndexOf(":"))];
                    handler.EndConnect(ar);
                    netSocket.Connected = true;
                    if (isTesting)
                        Console.WriteLine("Time:{1}   Socket connected to {0}", handler.RemoteEndPoint.ToString(), DateTime.Now.ToString("HH:mm:ss fff"));
                }
                catch (Exception err)
                {
                    if (netSocket == null)
                        AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                    else
                    {
                        netSocket.SockErrorStr = err.ToString();
                        netSocket.Connected = false;
                        AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
                    }
                }
                finally
                {
                    // Connecting is cleared whenever the entry was found, whether EndConnect
                    // succeeded or threw.
                    if (netSocket != null)
                        netSocket.Connecting = false;
                }
            }
        }

        /// <summary>
        /// Probes the connection with a zero-byte send in non-blocking mode, then restores the
        /// socket's original blocking setting.
        /// </summary>
        private static bool IsSocketConnected(NetSocket netSocket)
        {
            bool rtnbool = true;
            bool blockingState = netSocket.TheSocket.Blocking;
            try
            {
                byte[] tmp = new byte[1];
                netSocket.TheSocket.Blocking = false;
                netSocket.TheSocket.Send(tmp, 0, SocketFlags.None);
                rtnbool = true;
            }
            catch (SocketException err)
            {
                // 10035 is WSAEWOULDBLOCK: the send could not finish at once, but the connection
                // is still treated as alive.
                if (err.NativeErrorCode.Equals(10035))
                {
                    rtnbool = true;
                }
                else
                {
                    // For any other socket error, a reconnect is tried only if the socket was
                    // already non-blocking before the probe. Otherwise the probe reports the
                    // connection as lost.
                    if (!blockingState && RestConnectTCP(netSocket))
                        rtnbool = true;
                    else
                        rtnbool = false;
                }
            }
            catch (Exception err)
            {
                netSocket.SockErrorStr = err.ToString();
                rtnbool = false;
            }
            finally
            {
                try
                {
                    // RestConnectTCP may have set TheSocket to null, so the blocking setting is
                    // restored only when a socket remains.
                    if (netSocket.TheSocket != null)
                        netSocket.TheSocket.Blocking = blockingState;
                }
                catch (Exception err)
                {
                    netSocket.SockErrorStr = err.ToString();
                    rtnbool = false;
                }
            }
            return rtnbool;
        }

        //检查连接状态
        public static bool checkSocketState(NetSocket netSocket)
        {
            try
            {
                // A missing socket, or a connect still in progress, counts as not connected.
                if (netSocket.TheSocket == null || netSocket.Connecting)
                {
                    return false;
                }
                // Both the NetSocket flag and the socket's own state must agree before the probe
                // is skipped.
                if (netSocket.Connected && netSocket.TheSocket.Connected)
                {
                    return true;
                }
                // The probe's result is stored in Connected, so later checks can take the fast
                // path above.
                netSocket.Connected = IsSocketConnected(netSocket);
                if (netSocket.Connected) return true;
                DateTime dateTemp = DateTime.Now;
                IPEndPoint serverIp;
                try
                {
                    IPAddress address = IPAddress.Parse(netSocket.RemoteHost);
                    serverIp = new IPEndPoint(address, netSocket.RemotePort);
                    // As a last step, BeginConnect is called on the existing socket, and Connected
                    // is polled for up to 100 ms in 10 ms steps.
                    netSocket.TheSocket.BeginConnect(serverIp, new AsyncCallback(ConnectCallback), netSocket.TheSocket);
                }
                catch (Exception err)
                {
                    netSocket.SockErrorStr = err.ToString();
                    return false;
                }
                while (dateTemp.AddMilliseconds(100) > DateTime.Now)
                {
                    Thread.Sleep(10);
                    if (netSocket.Connected)
                    {
                        break;
                    }
                }
                if (netSocket.Connected)
                {
                    return true;
                }
                return false;
            }
            catch (SocketException err)
            {
                netSocket.SockErrorStr = err.ToString();
                return false;
            }
        }

        //关闭TCP
        public static void CloseTCP(string key)
        {
            // An unknown key is ignored. Otherwise the socket is shut down if connected and then
            // closed.
            if (!SocketList.ContainsKey(key))
                return;
            if (SocketList[key].TheSocket != null)
            {
                if (SocketList[key].TheSocket.Connected)
                    SocketList[key].TheSocket.Shutdown(SocketShutdown.Both);
                SocketList[key].TheSocket.Close();
            }
            lock (SocketList)
            {
                // Under the SocketList lock, the send thread is suspended while the device's queue
                // is cleared and its entry removed, so Send cannot act on the IP during the
                // change.
                SendThd.Suspend();
                string guid = "";
                // The project row for the IP supplies the guid of the queue to clear. With no row,
                // the guid stays empty.
                DataRow[] drs = CSysMess.ProjectDt.Select("ip='" + key + "'");
                if (drs.Length != 0)
                    guid = drs[0]["guid"].ToString();
                if (DevFrameList.ContainsKey(guid))
                    DevFrameList[guid].Clear();
                SocketList.Remove(key);
            }

            // The send thread is resumed only after the lock has been released.
            SendThd.Resume();
        }
    }
}

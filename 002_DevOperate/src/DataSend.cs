/*
 * Runs one background worker that sends queued request frames over the serial port
 * PortHelper.ComPort and reads back the replies. On each pass the worker goes through the per-key
 * queues in DevFrameList, writes a frame and calls ReceiveData. ReceiveData polls the port, joins
 * the bytes into frames starting at an A5 byte, checks each frame's checksum, passes good frames
 * to DataReceive.MReceiveData and counts them. A frame with no reply is resent once, unless its
 * function index is in the no-resend list. A second failure clears that key's queue and calls
 * SetOnlineState, which raises DevOffLine for a device that was online. SendThreadStart must run
 * before anything is sent, and SendThreadClose aborts the worker.
 */
using AppHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace DevOperate
{
    /// <summary>
    /// All state is static, so one worker, one queue dictionary and one receive buffer serve the
    /// whole process.
    /// </summary>
    public class DataSend
    {
        public delegate void IdleEventHandler();
        /// <summary>
        /// Raised by Send after more than 200 visits in a row to keys whose queue was empty, except
        /// while CSysMess.IsEditAddr or IsAddNew is set.
        /// </summary>
        public static event IdleEventHandler IdleEvent;

        public delegate void OffLine(string proId);
        /// <summary>
        /// Raised by SetOnlineState, with the key, only when it switches a device from online to
        /// offline.
        /// </summary>
        public static event OffLine DevOffLine;

        public delegate void Reconnect(string proId);
        public static event Reconnect DevReconnect;

        public delegate void ModAddrEvents(string key);
        /// <summary>
        /// Raised with the key after a PL_FUN_DEV_ADDR_SET frame gets at least one verified reply;
        /// that key's remaining frames are dropped first.
        /// </summary>
        public static event ModAddrEvents ModAddr;

        /// <summary>
        /// The thread is created once here. SendThreadStart only creates a new Thread when this one
        /// has been aborted or has stopped, because a finished Thread cannot be started again.
        /// </summary>
        public static Thread SendThd = new Thread(Send);
        /// <summary>
        /// 发送数据队列
        /// </summary>
        public static Dictionary<string, Queue<DataFrame>> DevFrameList = new Dictionary<string, Queue<DataFrame>>();
        /// <summary>
        /// 接受数据队列
        /// </summary>
        public static Dictionary<string, Queue<byte[]>> ReceiveDataList = new Dictionary<string, Queue<byte[]>>();

        /// <summary>
        /// Count of valid bytes in buffer, counted from the first A5 byte of the frame being built;
        /// ReceiveData resets it to 0 on entry and on every error.
        /// </summary>
        private static long received_count = 0;
        /// <summary>
        /// Reassembly buffer for reply bytes. A read that would take received_count past its 4096
        /// bytes drops the whole content.
        /// </summary>
        private static byte[] buffer = new byte[4096];

        /// <summary>
        /// Loop condition for Send; the finally block also checks it to decide whether Send starts
        /// again.
        /// </summary>
        public static bool isAppRunning = true;
        #region Send
        /// <summary>
        /// Worker loop run on SendThd. Each pass copies the current keys, then for each key drains
        /// that key's whole queue before moving on, so one busy device holds back the others until
        /// its queue is empty. Send and ReceiveData run on the same thread, so only one request is
        /// ever waiting for a reply at a time.
        /// </summary>
        private static void Send()
        {
            try
            {
                int cnt = 0;
                while (isAppRunning)
                {
                    // The keys are copied to an array so that the work below does not enumerate
                    // the dictionary itself while other code adds or removes keys.
                    string[] keys = DevFrameList.Keys.ToArray();
                    Queue<string> keyQue = new Queue<string>(keys);
                    while (keyQue.Count > 0)
                    {
                        string key = keyQue.Dequeue();
                        if (key == null)
                        {
                            Thread.Sleep(1);
                            continue;
                        }

                        if (CSysMess.ProjectDt != null)
                        {
                            // The key is placed inside the filter text, so it must not contain a
                            // quote character. A missing row or a blank PortType leaves proMode at
                            // 0.
                            DataRow[] dr = CSysMess.ProjectDt.Select("guid='" + key + "'");
                            int proMode = 0;
                            if (dr.Length > 0)
                            {
                                if (dr[0]["PortType"].ToString().Trim().Length > 0)
                                    proMode = Convert.ToInt32(dr[0]["PortType"]);
                            }

                            // Keys whose PortType is set to a non-zero value are skipped, so this
                            // serial worker serves only PortType 0 or blank. Example: PortType "1"
                            // gives proMode 1, and the key is skipped without the 2 ms pause.
                            if (proMode != 0)
                            {
                                continue;
                            }
                        }

                        bool isOpen = false;
                        try
                        {
                            // If reading IsOpen throws, isOpen stays false and the key takes the
                            // closed-port branch below.
                            isOpen = PortHelper.ComPort.IsOpen;
                        }
                        catch
                        {
                            Thread.Sleep(1);
                        }

                        if (isOpen)
                        {
                            // The key may have been removed since the snapshot was taken.
                            if (!DevFrameList.ContainsKey(key))
                            {
                                Thread.Sleep(1);
                                continue;
                            }
                            Queue<DataFrame> temQue = DevFrameList[key];
                            if (temQue == null)
                            {
                                Thread.Sleep(1);
                                continue;
                            }

                            // Clearing temQue further down also ends this loop, because Count
                            // becomes 0.
                            while (temQue.Count > 0)
                            {
                                try
                                {
                                    // The idle counter restarts for every frame, so IdleEvent can
                                    // only follow a long run of empty queues.
                                    cnt = 0;
                                    DataFrame writeFrame = temQue.Dequeue();
                                    if (writeFrame == null)
                                    {
                                        Thread.Sleep(1);
                                        continue;
                                    }
                                    BaseMode CurMode = new BaseMode();

                                    ushort NetEditLen = 0;
                                    // Fills CurMode from the bytes of the outgoing frame. Its
                                    // FunIndex picks the reply timeout and the resend rule below.
                                    DataReceive.GetBaseMode(CurMode, ref NetEditLen, writeFrame.Data);
                                    //等待接收时间
                                    int timeout = 1000;
                                    // Function indexes added here get no resend. A timeout for
                                    // them clears the queue and marks the key offline straight
                                    // away. PL_FUN_LINK_STATUS_GET and the default case are resent
                                    // once.
                                    List<CFunIndex> FunIndexList = new List<CFunIndex>();
                                    switch (CurMode.FunIndex)
                                    {
                                        case CFunIndex.PL_FUN_DEV_INFO_GET:
                                            // Device-info queries wait 350 ms. If the key has a
                                            // row whose mess is null or already online, the frame
                                            // is dropped and the next one is taken, so the query
                                            // reaches only keys with no row or devices marked
                                            // offline.
                                            timeout = 350;
                                            #region 过滤掉
                                            if (CSysMess.ProjectDt != null)
                                            {
                                                DataRow[] dr = CSysMess.ProjectDt.Select("guid='" + key + "'");
                                                if (dr.Length > 0)
                                                {
                                                    DevMess mess = dr[0]["mess"] as DevMess;
                                                    if (mess == null || mess.Online)
                                                    {
                                                        continue;
                                                    }
                                                }
                                            }
                                            #endregion
                                            FunIndexList.Add(CurMode.FunIndex);
                                            break;
                                        case CFunIndex.PL_FUN_LINK_STATUS_GET:
                                            timeout = 300;
                                            break;
                                        case CFunIndex.PL_FUN_PRESET_LOAD:
                                            timeout = 3000;
                                            FunIndexList.Add(CurMode.FunIndex);
                                            break;
                                        case CFunIndex.PL_FUN_PRESET_WR:
                                            timeout = 5000;
                                            FunIndexList.Add(CurMode.FunIndex);
                                            break;
                                        case CFunIndex.PL_FUN_DEVNAME_GET:
                                            timeout = 5000;
                                            FunIndexList.Add(CurMode.FunIndex);
                                            break;
                                        default:
                                            timeout = 750;
                                            break;
                                    }
                                    //写入数据
                                    PortHelper.ComPort.Write(writeFrame.Data, writeFrame.Offset, writeFrame.Size);
                                    // Returns the number of verified reply frames handled for this
                                    // write; 0 means a timeout, an overflow, a bad header or
                                    // checksum, or an exception.
                                    int ret = ReceiveData(key, timeout, writeFrame);
                                    //无需重发功能编码
                                    if (ret == 0)
                                    {
                                        // Example with the default 750 ms: no reply, so the frame
                                        // is written again and waits another 750 ms; a second miss
                                        // clears the queue and calls SetOnlineState. With
                                        // PL_FUN_PRESET_WR (5000 ms), one miss is enough to clear
                                        // the queue.
                                        if (FunIndexList.IndexOf(CurMode.FunIndex) < 0)
                                        {
                                            PortHelper.ComPort.Write(writeFrame.Data, writeFrame.Offset, writeFrame.Size);
                                            int ret2 = ReceiveData(key, timeout, writeFrame);
                                            if (ret2 == 0)
                                            {
                                                temQue.Clear();
                                                SetOnlineState(key);
                                            }
                                        }
                                        else
                                        {
                                            temQue.Clear();
                                            SetOnlineState(key);
                                        }
                                    }
                                    else //写入正常
                                    {
                                        #region 修改从机地址
                                        // The remaining frames for the key are dropped only when
                                        // something is subscribed to ModAddr; otherwise the queue
                                        // keeps draining.
                                        if (CurMode.FunIndex == CFunIndex.PL_FUN_DEV_ADDR_SET)
                                        {
                                            if (ModAddr != null)
                                            {
                                                temQue.Clear();
                                                ModAddr(key);
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception affects only the current frame: it is logged
                                    // and the loop moves on to the next frame.
                                    LogHelper.WriteLog(CSysMess.DBConnecting, ex);
                                }
                            }
                            // Counts key visits since the last frame was dequeued; after more than
                            // 200 the idle work below runs and the count restarts.
                            cnt++;
                            if (cnt > 200)
                            {
                                cnt = 0;
                                // While an address edit or a new-device add is in progress,
                                // IdleEvent and the IsConnecting reset are held back, and the 2 ms
                                // pause is skipped.
                                if (CSysMess.IsEditAddr || CSysMess.IsAddNew)
                                {
                                    Thread.Sleep(1);
                                    continue;
                                }
                                if (IdleEvent != null)
                                {
                                    IdleEvent();
                                }
                                CSysMess.IsConnecting = false;
                            }
                        }
                        else //串口没有连接
                        {
                            // When the port is closed, every key is marked offline, except when
                            // CSysMess.Connected is false and CSysMess.ProMode is 1.
                            if (!CSysMess.Connected && CSysMess.ProMode == 1)
                            {
                                Thread.Sleep(1);
                                continue;
                            }
                            SetOnlineState(key);
                        }
                        Thread.Sleep(2);
                    }
                    Thread.Sleep(2);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
            }
            finally
            {
                // If the loop ends through an exception while SendThd is a background thread and
                // the app is still running, Send calls itself and starts the loop again on the
                // same thread.
                if (SendThd.IsBackground && isAppRunning)
                    Send();
            }
        }
        /// <summary>
        /// 处理接收到的数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="timeout"></param>
        /// <param name="write"></param>
        /// <returns></returns>
        private static int ReceiveData(string key, int timeout, DataFrame write)
        {
            // Number of complete, verified frames passed to MReceiveData during this call.
            int rec = 0;
            try
            {
                //特殊处理标识
                ushort p = 0;
                // In the net edition every field after the 4-byte header is 4 bytes further on:
                // the minimum length becomes 28, the length field moves to offset 16 and the data
                // starts at offset 20.
                if (CSysMess.IsNetEdition)
                {
                    p = 4;
                }
                //初始化
                received_count = 0;
                // The buffer is shared through the class, so every call starts with a clean
                // reassembly state.
                Array.Clear(buffer, 0, 4096);
                // Holds the bytes of one port read. It is zeroed after each read is copied, so the
                // A5 search below sees only new bytes.
                byte[] readBuf = new byte[4096];//一包数据
                int cnt = 0;
                int n = 0;
                // The timeout counts from entry into this method, not from the last byte received,
                // and it is checked only when no bytes are waiting.
                DateTime timeIn = DateTime.Now;
                //等待接收时间循环(毫秒)
                while (true)
                {
                    //检查输入缓冲区收到数据
                    int readSize = PortHelper.ComPort.BytesToRead;
                    //没有收到数据睡眠1ms循环
                    if (readSize == 0)
                    {
                        //判断超时接收
                        if (timeIn.AddMilliseconds(timeout) < DateTime.Now)
                        {
                            // Reads two bytes at offset p+10 of the sent frame, reversed by
                            // GetByteData and parsed as hex. A timeout is logged unless they give
                            // 0x0003.
                            byte[] data = GetByteData(write.Data, p + 10, 2);
                            string funids = CCommon.ByteArrToStr(data, 2);
                            if (Convert.ToUInt16(funids, 16) != 0x0003)
                            {
                                string s1 = CCommon.ByteToString(write.Data, write.Size);
                                string s2 = CCommon.ByteToString(buffer, (int)received_count);
                                LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, s2, "接收超时");
                            }
                            Array.Clear(buffer, 0, 4096);
                            received_count = 0;
                            return 0;
                        }
                        Thread.Sleep(1);
                        cnt++;
                        continue;
                    }
                    //将输入缓冲区的数据加载到读缓冲区
                    n = PortHelper.ComPort.Read(readBuf, 0, readSize);
                    //防止获取的字节数派发
                    if (received_count + n > buffer.Length)
                    {
                        //乱字节数据
                        string s1 = CCommon.ByteToString(write.Data, write.Size);
                        // Overflow returns 0 even if frames were already handed on during this
                        // call. Example: 4000 bytes held plus a 200-byte read is more than 4096.
                        LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, "", "数据超出范围");
                        Array.Clear(buffer, 0, 4096);
                        received_count = 0;
                        return 0;
                    }

                    // Only at the start of a frame: bytes before the first A5 are dropped. A read
                    // with no A5 is thrown away and waiting goes on.
                    if (received_count == 0)
                    {
                        //检查本帧头A5的位置,去除(帧头前的)无效字节
                        int idx = Array.IndexOf(readBuf, Convert.ToByte("A5", 16));
                        if (idx < 0)
                        {
                            Thread.Sleep(1);
                            cnt++;
                            continue;
                        }
                        //从读缓冲区n位置拷贝到数据缓冲区
                        Array.Copy(readBuf, idx, buffer, received_count, n - idx);
                        received_count += n - idx;
                    }
                    else
                    {
                        //从读缓冲区n位置拷贝到数据缓冲区
                        Array.Copy(readBuf, 0, buffer, received_count, n);
                        received_count += n;
                    }

                    //回复IP帧+设备地址+包标记+功能索引+数据长度+数据域 = 17 + len(data)+介质数据
                    while (true)
                    {
                        Array.Clear(readBuf, 0, 4096);
                        // At least 24+p bytes are needed before the header and length fields can
                        // be read.
                        if (received_count < 24 + p) //继续读取数据
                        {
                            Thread.Sleep(1);
                            cnt++;
                            break;
                        }

                        //帧包头数据取出
                        byte[] headerData = GetByteData(buffer, 0, 4);
                        string smStr = CCommon.ByteArrToStr(headerData, 4);
                        uint sm = Convert.ToUInt32(smStr, 16);
                        if (headerData == null || sm != 0x5A5AA5A5)
                        {
                            string s1 = CCommon.ByteToString(write.Data, write.Size);
                            string s2 = CCommon.ByteToString(buffer, (int)received_count);
                            LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, s2, "帧头不正确");
                            Array.Clear(buffer, 0, 4096);
                            received_count = 0;
                            return rec;
                        }

                        //取出数据长度
                        byte[] lenData = GetByteData(buffer, 12 + p, 4);
                        if (lenData == null)
                        {
                            string s1 = CCommon.ByteToString(write.Data, write.Size);
                            string s2 = CCommon.ByteToString(buffer, (int)received_count);
                            LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, s2, "取出数据长度错误");
                            return rec;
                        }
                        string lenStr = CCommon.ByteArrToStr(lenData, 4);
                        uint dataLen = Convert.ToUInt32(lenStr, 16);
                        //总帧长度(ip协议帧+标记+FunIndex+数据长+CRC+MPX负载)
                        uint frameLen = (uint)(16 + p + dataLen * 4 + 4);
                        // The frame is not complete yet: leave the parse loop and read more bytes
                        // from the port.
                        if (frameLen > received_count)//继续读取数据
                        {
                            Thread.Sleep(1);
                            cnt++;
                            break;
                        }

                        byte[] rbuf = new byte[frameLen];
                        Array.Copy(buffer, 0, rbuf, 0, frameLen);
                        //检查接收到的完整数据
                        if (IsFrameIntegrity(rbuf, dataLen))
                        {
                            //说明:处理接收完整一包正常数据，本函调用了mReceiveDataEvent(frame)事件,
                            DataReceive.MReceiveData(key, rbuf);
                            // Bytes after the handled frame are moved to the start of buffer. If
                            // none are left the call returns; otherwise it waits 500 ms and parses
                            // the leftover bytes as the next frame, with no A5 search.
                            rec++;
                            //剩余字节个数
                            int remBytes = (int)(received_count - frameLen);
                            //剩余字节
                            byte[] remBuffer = new byte[remBytes];
                            Array.Copy(buffer, frameLen, remBuffer, 0, remBytes);
                            Array.Copy(remBuffer, 0, buffer, 0, remBytes);
                            received_count = remBytes;
                            if (remBytes == 0)
                            {
                                Array.Clear(buffer, 0, 4096);
                                return rec;
                            }
                            Thread.Sleep(500);
                        }
                        else
                        {
                            /*报文话验证失败,则清空接收缓冲区buffer*/
                            Array.Clear(buffer, 0, 4096);
                            // A checksum failure drops every byte held and returns the frames
                            // counted so far.
                            received_count = 0;
                            string s1 = CCommon.ByteToString(rbuf, (int)frameLen);
                            string s2 = CCommon.ByteToString(write.Data, write.Size);
                            LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s2, s1, "数据验证错误");
                            return rec;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged together with the sent frame and ends the wait,
                // returning the frames counted so far.
                string s1 = CCommon.ByteToString(write.Data, write.Size);
                LogHelper.WriteLog(CSysMess.DBConnecting, ex, s1);
                return rec;
            }
        }
        /// <summary>
        /// 验证整帧数据的CRC校验和是否正确
        /// </summary>
        /// <param name="buffer">数据帧</param>
        /// <param name="Datalen">数据帧数据域长度</param>
        /// <returns></returns>
        public static bool IsFrameIntegrity(byte[] buffer, uint Datalen)
        {
            // Wraps VerifyCheckSum: an exception is logged and treated as a failed check.
            try
            {
                //判断校验和（不校验协议头）
                if (VerifyCheckSum(buffer, Datalen))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
                return false;
            }
        }
        /// <summary>
        /// 从指定帧数据按起始位置读取数据组成字节数组
        /// </summary>
        /// <param name="frame">数据帧</param>
        /// <param name="starIndex">起始位置从0开始</param>
        /// <param name="len">数据长度</param>
        /// <returns></returns>
        public static byte[] GetByteData(byte[] frame, int starIndex, int len)
        {
            // Copies len bytes from starIndex in reverse order. Example: bytes 01 02 03 04 with
            // start 0 and len 4 give 04 03 02 01. Returns null when the range runs past the end of
            // frame.
            byte[] newBytes = new byte[len];
            if (frame.Length < starIndex + len) return null;

            for (int i = 0; i < len; i++)
            {
                newBytes[len - 1 - i] = frame[starIndex + i];
            }
            return newBytes;
        }
        /// <summary>
        /// 从AP数据域开始到数据域结束按字节累加
        /// </summary>
        /// <param name="frame">完整帧</param>
        /// <param name="size">数据域长度</param>
        /// <returns>校验和是否正确</returns>
        private static bool VerifyCheckSum(byte[] frame, uint size)
        {
            try
            {
                // The sum starts from the word count itself. Because the whole data field is
                // reversed at once, each 4-byte group is one word read back to front, with the
                // words in reverse order; the order does not change the sum.
                uint wdat = size;
                ushort p = 0;
                if (CSysMess.IsNetEdition)
                    p = 4;
                byte[] data = GetByteData(frame, p + 16, 4 * (int)size);
                if (data == null) return false;
                //累加数据域字节得到总校验和(Checksum)
                byte[] temByte = new byte[4];
                for (int i = 0; i < 4 * size; i++)
                {
                    if (i % 4 == 0)
                    {
                        temByte = new byte[4];
                    }
                    temByte[i % 4] = data[i];
                    if (i % 4 == 3)
                    {
                        string wStr = CCommon.ByteArrToStr(temByte, 4);
                        uint w = Convert.ToUInt32(wStr, 16);
                        //累加总和
                        wdat = wdat + w;
                    }
                }
                // Two's complement of the sum, with uint wrap-around. Example: size 2 and words 2
                // and 1 sum to 5, and ~5+1 gives 0xFFFFFFFB, which the checksum word must match.
                wdat = ~wdat + 1;

                // The checksum word comes straight after the data field and is read reversed, like
                // the data words.
                byte[] bCRC = GetByteData(frame, p + 16 + 4 * (int)size, 4);
                if (bCRC == null) return false;
                string crcStr = CCommon.ByteArrToStr(bCRC, 4);
                uint crc = Convert.ToUInt32(crcStr, 16);
                //检查校验码是否与计算数据的校验和匹配
                if (wdat == crc) return true;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        #endregion
        #region 发送线程启动、关闭
        /// <summary>
        /// 发送线程启动
        /// </summary>
        public static void SendThreadStart()
        {
            try
            {
                // A Thread that has already run cannot be restarted. An aborted or stopped thread is
                // replaced. Calling this while the thread is running
                // throws, and the exception is logged and rethrown.
                if ((SendThd.ThreadState & (System.Threading.ThreadState.Aborted | System.Threading.ThreadState.Stopped)) != 0)
                {
                    SendThd = new Thread(Send);
                }
                SendThd.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 发送线程关闭
        /// </summary>
        public static void SendThreadClose()
        {
            // An unstarted thread is not aborted, so a later Start still runs it.
            if (SendThd.ThreadState != System.Threading.ThreadState.Unstarted)
            {
                SendThd.Abort();
            }
        }
        #endregion
        /// <summary>
        /// 设置状态中心 状态
        /// </summary>
        /// <param name="key"></param>
        public static void SetOnlineState(string key)
        {
            // Nothing happens without a project table or a matching row. DevOffLine fires only
            // when the device was online, so repeated calls for an offline key raise nothing.
            if (CSysMess.ProjectDt == null) return;
            DataRow[] dr = CSysMess.ProjectDt.Select("guid='" + key + "'");
            if (dr == null || dr.Length == 0) return;

            if (dr.Length == 0) return;
            DevMess mess = dr[0]["mess"] as DevMess;
            if (mess != null && mess.Online)
            {
                mess.Online = false;
                if (DevOffLine != null)
                {
                    DevOffLine(key);
                }
            }
        }
    }
}

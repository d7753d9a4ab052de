/*
 * USB HID version of the serial sender, for one device picked by fixed vendor and product IDs. The
 * static constructor sets up UsbHidPort and hooks the hot-plug events; USBConect or a device
 * arrival attaches usb_OnDataRecieved. The Send thread writes each queued frame to the device and
 * then polls flags, but the reply is put together on the library's receive callback. The two
 * threads share _resucc, wait, write, sendKey, received_count and buffer: Send resets the receive
 * state before each write, and the callback sets _resucc when a verified frame arrives. SetWait
 * pauses Send around removal and arrival and hands the opposite flag to UdpSend.
 */
using AppHelper;
using JalriMex;
using System;
using System.IO.Ports;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppControl;
using Net.Alrovan;
using System.Windows.Forms;
using System.Data;

namespace DevOperate
{
    /// <summary>
    /// USB数据交换管理类
    /// 该类负责PC机和设备的USB之间的理交换
    /// </summary>
    public class UsbDataSend
    {

        public delegate void IdleEventHandler();

        public delegate void OffLine(string proId);

        public delegate void Reconnect(string proId);

        public delegate void ModAddrEvents(string key);

        #region 成员变量 

        /// <summary>
        /// Used by the static constructor and by USBConect to pick which HID device UsbPort binds
        /// to.
        /// </summary>
        private const int USB_VENDOR_ID = 0x28E9;
        private const int USB_PRODUCT_ID = 0x028A;
        /// <summary>
        /// USB数据端口
        /// </summary>
        public static UsbHidPort UsbPort;


        /// <summary>
        /// Raised by SetOnlineState on every call that finds the key's row, even if the device was
        /// already offline.
        /// </summary>
        public static event OffLine DevOffLine;

        /// <summary>
        /// Raised by Send on each pass, for every key, while _usbConnected is false, after that key
        /// is marked offline.
        /// </summary>
        public static event Reconnect DevReconnect;

        /// <summary>
        /// Raised with the key after a PL_FUN_DEV_ADDR_SET frame is answered; that key's remaining
        /// frames are dropped first.
        /// </summary>
        public static event ModAddrEvents ModAddr;
        /// <summary>
        /// USB设备是否连接
        /// </summary>
        static bool _usbConnected = false;
        /// <summary>
        /// 发送数据工作线程
        /// </summary>
        public static Thread SendThd = null;
        /// <summary>
        /// 发送数据队列
        /// </summary>
        public static Dictionary<string, Queue<DataFrame>> DevFrameList = new Dictionary<string, Queue<DataFrame>>();
        /// <summary>
        /// Loop condition for Send; after it turns false the thread ends once the current pass
        /// finishes.
        /// </summary>
        public static bool isAppRunning = true;
        /// <summary>
        /// 接收数据队列
        /// </summary>
        public static Dictionary<string, Queue<Byte[]>> ReceiveDataList = new Dictionary<string, Queue<Byte[]>>();
        /// <summary>
        /// Bytes held in buffer for the reply being built. Send resets it before each write, and
        /// the callback resets it after each complete frame or error.
        /// </summary>
        private static long received_count = 0;
        /// <summary>
        /// Reassembly buffer written only by usb_OnDataRecieved; packets that would take it past
        /// 4096 bytes are thrown away.
        /// </summary>
        private static byte[] buffer = new byte[4096];
        /// <summary>
        /// True only while the callback runs DataReceive.MReceiveData on a verified reply. Send
        /// waits for it to clear, up to 5 s after the write, before moving on.
        /// </summary>
        private static bool wait = false;
        /// <summary>
        /// 收到数据延时(ms)
        /// </summary>
        static int timeout = 1000;
        /// <summary>
        /// Cleared by Send before each write; set by the callback once a checksum-verified reply
        /// frame is complete.
        /// </summary>
        static bool _resucc = false;
        /// <summary>
        /// Bytes of the frame last written; the callback uses them only in log text.
        /// </summary>
        static byte[] write = null;
        /// <summary>
        /// Key of the frame last written. The callback passes every verified reply to MReceiveData
        /// under this key.
        /// </summary>
        static string sendKey = "";

        /// <summary>
        /// 线程挂起判断值
        /// </summary>
        private static ManualResetEvent sendSuspend = new ManualResetEvent(true);
        /// <summary>
        /// While true, Send loops in 10 ms sleeps and leaves the queues alone; set through SetWait.
        /// </summary>
        static bool waitOne = false;
        #endregion

        #region 成员方法 
        /// <summary>
        /// 构造函数
        /// </summary>
        static UsbDataSend()
        {
            //USB数据端口
            UsbPort = new UsbHidPort();
            // The same IDs and interface value are set again in USBConect when the port is
            // rebuilt.
            UsbPort.VendorId = USB_VENDOR_ID;
            UsbPort.ProductId = USB_PRODUCT_ID;
            UsbPort.PreferredInterface = 0x100;

            // Hot-plug handlers keep _usbConnected and the pause state in step with the device.
            UsbPort.OnSpecifiedDeviceArrived += new EventHandler(usb_OnSpecifiedDeviceArrived);
            UsbPort.OnSpecifiedDeviceRemoved += new EventHandler(usb_OnSpecifiedDeviceRemoved);

            // Created but not started here; SendThreadStart replaces it with a new thread and
            // starts that one.
            SendThd = new Thread(Send);
        }

        #region Send
        /// <summary>
        /// Worker loop. It holds the DevFrameList lock for a whole pass over all keys, including
        /// every reply wait, so other code that locks DevFrameList blocks until the pass ends.
        /// Exceptions that escape end the thread without a restart.
        /// </summary>
        static void Send()
        {
            try
            {
                while (isAppRunning)
                {
                    if (waitOne)
                    {
                        Thread.Sleep(10);
                       
                        continue;
                    }

                    // Keys are copied while the lock is held, so the queue lookups below match the
                    // copy unless code without the lock changes the dictionary.
                    lock (DevFrameList)
                    {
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
                            if (_usbConnected)
                            {
                                // The flag can be true while no device handle exists; such keys
                                // are skipped until the handle appears.
                                if (UsbPort == null || UsbPort.SpecifiedDevice == null)
                                {
                                    Thread.Sleep(1);
                                    continue;
                                }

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

                                while (temQue.Count > 0)
                                {
                                    try
                                    {
                                        DataFrame writeFrame = temQue.Dequeue();
                                        // Frames with no data are dropped without being sent.
                                        if (writeFrame == null || writeFrame.Data == null)
                                        {
                                            Thread.Sleep(1);
                                            continue;
                                        }
                                        BaseMode CurMode = new BaseMode();
                                        ushort NetEditLen = 0;
                                        DataReceive.GetBaseMode(CurMode, ref NetEditLen, writeFrame.Data);
                                        //等待接收时间
                                        List<CFunIndex> FunIndexList = new List<CFunIndex>();
                                        switch (CurMode.FunIndex)
                                        {
                                            case CFunIndex.PL_FUN_DEV_INFO_GET:
                                                // Device-info queries wait 150 ms. The frame is
                                                // dropped only when DevAddr is ushort.MaxValue and
                                                // the key's row shows the device online.
                                                timeout = 150;
                                                #region 过滤掉
                                                if (CSysMess.ProjectDt != null && CurMode.DevAddr == ushort.MaxValue)
                                                {
                                                    DataRow[] dr = CSysMess.ProjectDt.Select("guid='" + key + "'");
                                                    if (dr.Length > 0)
                                                    {
                                                        DevMess mess = dr[0]["mess"] as DevMess;
                                                        if (mess.Online)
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
                                        // The shared receive state is set before writing, so a
                                        // reply that arrives at once is built from a clean buffer
                                        // and assigned to this key.
                                        write = writeFrame.Data;
                                        sendKey = key;
                                        received_count = 0;
                                        Array.Clear(buffer, 0, 4096);
                                        _resucc = false;
                                        try
                                        {
                                            UsbPort.SpecifiedDevice.WriteData(writeFrame.Data);
                                        }
                                        catch
                                        {
                                            // A failed write clears the queue and marks the key
                                            // offline, but the reply wait below still runs for
                                            // this frame.
                                            temQue.Clear();
                                            SetOnlineState(key);
                                        }
                                        // Polls every millisecond until the callback sets _resucc
                                        // or the timeout passes.
                                        DateTime now = DateTime.Now;
                                        while (now.AddMilliseconds(timeout) > DateTime.Now)
                                        {
                                            Thread.Sleep(1);
                                            if (_resucc)
                                            {
                                                break;
                                            }
                                        }

                                        // Then, until 5000 ms after the same write time, waits for
                                        // any MReceiveData call still running on the callback
                                        // thread. Example: with a reply at 100 ms and processing
                                        // that takes 300 ms, Send moves on at about 400 ms.
                                        while (now.AddMilliseconds(5000) > DateTime.Now)
                                        {
                                            if (!wait)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(1);
                                        }

                                        if (!_resucc)
                                        {
                                            // Function indexes not in FunIndexList are written
                                            // once more, with the receive state reset and the same
                                            // two waits.
                                            if (FunIndexList.IndexOf(CurMode.FunIndex) < 0)
                                            {
                                                received_count = 0;
                                                Array.Clear(buffer, 0, 4096);
                                                _resucc = false;
                                                try
                                                {
                                                    UsbPort.SpecifiedDevice.WriteData(writeFrame.Data);
                                                }
                                                catch
                                                {
                                                    temQue.Clear();
                                                    SetOnlineState(key);
                                                }
                                                DateTime now2 = DateTime.Now;
                                                // Records whether the resend got a reply inside the
                                                // timeout; the timeout is logged only when it did
                                                // not.
                                                Boolean wait2 = false;
                                                while (now2.AddMilliseconds(timeout) > DateTime.Now)
                                                {
                                                    Thread.Sleep(1);
                                                    if (_resucc)
                                                    {
                                                        wait2 = true;
                                                        break;
                                                    }
                                                }

                                                while (now2.AddMilliseconds(5000) > DateTime.Now)
                                                {
                                                    if (!wait)
                                                    {
                                                        break;
                                                    }
                                                    Thread.Sleep(1);
                                                }

                                                if (!_resucc)
                                                {
                                                    if (!wait2)
                                                    {
                                                        string s1 = CCommon.ByteToString(writeFrame.Data, writeFrame.Data.Length);
                                                        LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, "", "接收超时");
                                                    }
                                                    // A second miss drops the remaining frames for the
                                                    // key and marks it offline.
                                                    temQue.Clear();
                                                    SetOnlineState(key);
                                                }
                                            }
                                            else
                                            {
                                                // Function indexes in the no-resend list are dropped
                                                // after one miss.
                                                temQue.Clear();
                                                SetOnlineState(key);
                                            }
                                        }
                                        else //写入正常
                                        {
                                            #region 修改从机地址
                                            // The remaining frames are dropped only when something
                                            // is subscribed to ModAddr.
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
                                        // Errors are logged only while the device counts as
                                        // connected. The key is marked offline in either case and
                                        // the next frame is taken.
                                        if (_usbConnected)
                                        {
                                            LogHelper.WriteLog(CSysMess.DBConnecting, ex);
                                        }
                                        Application.DoEvents();
                                        SetOnlineState(key);
                                    }
                                }
                                Thread.Sleep(2);
                            }
                            else
                            {
                                // With no device, every key is marked offline and DevReconnect is
                                // raised on each pass, only a few milliseconds apart.
                                Thread.Sleep(2);
                                SetOnlineState(key);
                                if (DevReconnect != null)
                                {
                                    DevReconnect(key);
                                }
                            }
                            Thread.Sleep(2);
                        }

                        Thread.Sleep(2);
                    }
                    Thread.Sleep(2);
                 }
            }
            catch (Exception e)
            {
                // Writes to the console instead of the log, and the thread then ends.
                Console.WriteLine("UsbControl Send Exception:" + e.Message + Environment.NewLine + e.StackTrace.ToString());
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
            // Copies len bytes from starIndex in reverse order; returns null when the range runs
            // past the end of frame.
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
                // Same sum as the serial version, but the data always starts at offset 16.
                // Example: size 1 and one word of 3 give a sum of 4, so the checksum word must be
                // 0xFFFFFFFC.
                uint wdat = size;
                byte[] data = GetByteData(frame, 16, 4 * (int)size);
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
                wdat = ~wdat + 1; //去反加+1

                // The checksum word comes straight after the data field.
                byte[] bCRC = GetByteData(frame, 16 + 4 * (int)size, 4);
                if (bCRC == null) return false;
                string crcStr = CCommon.ByteArrToStr(bCRC, 4);
                uint crc = Convert.ToUInt32(crcStr, 16);
                //检查校验码是否与计算数据的校验和匹配
                if (wdat == crc) return true;
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion
        #region 数据
        #region 发送线程启动、关闭
        /// <summary>
        /// 发送线程启动
        /// </summary>
        public static void SendThreadStart()
        {
            //启动数据发送线程
            if (!SendThd.IsAlive)
            {
                // Runs only when the current thread is not alive. The unstarted thread from the
                // static constructor is replaced on the first call; calls made while a thread is
                // running do nothing.
                SendThd.DisableComObjectEagerCleanup();
                SendThd = new Thread(Send);
                SendThd.Start();
            }
        }
        /// <summary>
        /// 发送线程关闭
        /// </summary>
        public static void SendThreadClose()
        {
            try
            {
                // Abort is skipped for an unstarted thread; any exception is caught, and the old
                // thread object is released in both paths.
                if (SendThd.ThreadState != System.Threading.ThreadState.Unstarted)
                {
                    SendThd.Abort();
                }
                SendThd.DisableComObjectEagerCleanup();
            }
            catch
            {
                SendThd.DisableComObjectEagerCleanup();
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// 设置设备离线状态
        /// </summary>
        /// <param name="key"></param>
        public static void SetOnlineState(string key)
        {
            // Nothing happens without a project table or a matching row. Otherwise the device is
            // set offline and DevOffLine is raised on every call.
            if (CSysMess.ProjectDt == null) return;
            DataRow[] dr = CSysMess.ProjectDt.Select("guid='" + key + "'");
            if (dr == null || dr.Length == 0) return;

            if (dr.Length == 0) return;
            DevMess mess = dr[0]["mess"] as DevMess;
            if (mess != null) mess.Online = false;
            if (DevOffLine != null)
            {
                DevOffLine(key);
            }
        }
        /// <summary>
        /// USB连接操作
        /// </summary>
        /// <returns></returns>
        public static bool USBConect()
        {
            // Drops any current device first, rebuilds the port if needed and looks for the device
            // again. Returns false when none is found; otherwise it attaches the receive and
            // removal handlers and marks the link connected.
            CloseUSB();

            if (UsbPort == null) UsbPort = new UsbHidPort();
            UsbPort.VendorId = USB_VENDOR_ID;
            UsbPort.ProductId = USB_PRODUCT_ID;
            UsbPort.PreferredInterface = 0x100;
            UsbPort.CheckDevicePresent();

            if (UsbPort.SpecifiedDevice == null) return false;

            UsbPort.SpecifiedDevice.DataRecieved += new DataRecievedEventHandler(usb_OnDataRecieved);
            UsbPort.SpecifiedDevice.OnDeviceRemoved += new EventHandler(usb_OnDeviceRemoved);
            _usbConnected = true;
            return true;
        }
        /// <summary>
        /// USB卸载
        /// </summary>
        public static void CloseUSB()
        {
            // The flag is cleared before disposing the device, so the Send loop stops writing;
            // UsbPort itself is kept for reuse.
            _usbConnected = false;
            if (UsbPort == null) return;
            if (UsbPort.SpecifiedDevice == null) return;
            UsbPort.SpecifiedDevice.Dispose();
        }

        /// <summary>
        /// USB断开
        /// </summary>
        static void usb_OnDeviceRemoved(object sender, EventArgs e)
        {
            // Pauses the Send loop while the device handle is disposed, then resumes it.
            SetWait(true);
            CloseUSB();
            SetWait(false);
        }
        static void usb_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            try
            {
                // Marks the link down, forwards the event to OnDeviceRemoved subscribers and
                // pauses Send until a later SetWait(false). Exceptions are swallowed.
                _usbConnected = false;
                if (OnDeviceRemoved != null)
                    OnDeviceRemoved(sender, e);
                SetWait(true);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// USB设备接入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void usb_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            try
            {
                // Attaches the receive handler to the new device, marks the link up, forwards the
                // event and resumes Send. Exceptions are swallowed.
                UsbPort.SpecifiedDevice.DataRecieved += new DataRecievedEventHandler(usb_OnDataRecieved);
                _usbConnected = true;
                if (OnDeviceArrived != null)
                    OnDeviceArrived(sender, e);
                SetWait(false);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// USB收到数据事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            // Runs on the USB library's thread for each incoming packet. It adds the packet to
            // buffer, and once a full frame with a valid header and checksum is present it sets
            // _resucc and hands the frame to MReceiveData under sendKey.
            try
            {
                byte[] buffer1 = args.data;
                if (buffer1 == null)
                {
                    string s1 = CCommon.ByteToString(write, write.Length);
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, "", "下位机返回数据为空");
                    // Only the first 65 bytes are zeroed, but with received_count at 0 the rest of
                    // the buffer is no longer read.
                    Array.Clear(buffer, 0, 65);
                    received_count = 0;
                    return;
                }
                //防止包挤在一起，接收下位机上传数据溢出
                if (received_count + buffer1.Length > buffer.Length)
                {
                    //乱字节数据
                    string s1 = CCommon.ByteToString(write, write.Length);
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, "", "数据超出范围");
                    Array.Clear(buffer, 0, 65);
                    received_count = 0;
                    return;
                }
                // At the start of a frame, bytes before the first A5 are dropped; a packet with no
                // A5 adds nothing and received_count stays 0.
                if (received_count == 0)
                {
                    //检查本帧头A5的位置,去除(帧头前的)无效字节
                    int idx = Array.IndexOf(buffer1, Convert.ToByte("A5", 16));
                    if (idx >= 0)
                    {
                        //从读缓冲区n位置拷贝到数据缓冲区
                        Array.Copy(buffer1, idx, buffer, received_count, buffer1.Length - idx);
                        received_count += buffer1.Length - idx;
                    }
                }
                else
                {
                    Array.Copy(buffer1, 0, buffer, received_count, buffer1.Length);
                    received_count += buffer1.Length;
                }
                // The incoming packet array is zeroed after its bytes are copied into buffer.
                Array.Clear(buffer1, 0, buffer1.Length);
                // Fewer than 24 bytes: wait for the next packet.
                if (received_count < 24) return;
                //帧包头数据取出
                byte[] headerData = GetByteData(buffer, 0, 4);
                string smStr = CCommon.ByteArrToStr(headerData, 4);
                uint sm = Convert.ToUInt32(smStr, 16);
                // GetByteData reverses the four bytes before they are parsed as hex; the result
                // must be 0x5A5AA5A5, otherwise everything is dropped.
                if (headerData == null || sm != 0x5A5AA5A5)
                {
                    string s1 = CCommon.ByteToString(write, write.Length);
                    string s2 = CCommon.ByteToString(buffer, (int)received_count);
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, s2, "帧头不正确");
                    Array.Clear(buffer, 0, 4096);
                    received_count = 0;
                    return;
                }

                //取出数据长度
                byte[] lenData = GetByteData(buffer, 12, 4);
                if (lenData == null)
                {
                    string s1 = CCommon.ByteToString(write, write.Length);
                    string s2 = CCommon.ByteToString(buffer, (int)received_count);
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s1, s2, "取出数据长度错误");
                    return;
                }
                string lenStr = CCommon.ByteArrToStr(lenData, 4);
                uint dataLen = Convert.ToUInt32(lenStr, 16);
                //总帧长度(ip协议帧+FunIndex+数据长+CRC)
                uint frameLen = (uint)(16 + dataLen * 4 + 4);
                // Incomplete frame: keep the bytes and wait for the next packet.
                if (frameLen > received_count)//继续读取数据
                {
                    return;
                }

                // One frame is handled per callback. Any bytes held after it are dropped when the
                // buffer is cleared below.
                byte[] rbuf = new byte[frameLen];
                Array.Copy(buffer, 0, rbuf, 0, frameLen);
                //检查接收到的完整数据
                if (IsFrameIntegrity(rbuf, dataLen))
                {
                    //说明:处理接收完整一包正常数据，本函调用了mReceiveDataEvent(frame)事件,
                    Array.Clear(buffer, 0, 4096);
                    received_count = 0;
                    // _resucc lets Send's first wait end, and wait holds Send's next write until
                    // MReceiveData returns, for up to 5 s after the write.
                    _resucc = true;
                    wait = true;
                    DataReceive.MReceiveData(sendKey, rbuf);
                    wait = false;
                }
                else
                {
                    /*报文话验证失败,则清空接收缓冲区buffer*/
                    Array.Clear(buffer, 0, 4096);
                    // A checksum failure drops the frame, and _resucc stays false, so Send treats
                    // the request as unanswered.
                    received_count = 0;
                    string s1 = CCommon.ByteToString(rbuf, (int)frameLen);
                    string s2 = CCommon.ByteToString(write, write.Length);
                    LogHelper.WriteLog(CSysMess.DBConnecting, timeout, s2, s1, "数据验证错误");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
            }
        }
        /// <summary>
        /// true pauses the Send loop through waitOne; false sets sendSuspend and resumes the loop.
        /// UdpSend always receives the opposite value.
        /// </summary>
        public static void SetWait(bool wait)
        {
            if (!wait)
                sendSuspend.Set();
            waitOne = wait;
            UdpSend.SetWait(!wait);
        }
        #endregion

        /// <summary>
        /// 热插拔事件
        /// </summary>
        public static event EventHandler OnDeviceArrived;
        /// <summary>
        /// 热插拔事件
        /// </summary>
        public static event EventHandler OnDeviceRemoved;
    }
}

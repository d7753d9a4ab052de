/*
 * Drives a firmware update from file choice to device reply. SetBinPath picks the file, and OK
 * reads it, splits it into frames on the calling thread and starts a background thread running
 * Update. Update opens the device and sends each frame through Exchange, which waits until
 * TakeReply finds an ACK frame in the shared received buffer. The USB event handler and the TCP
 * read loop fill that buffer under a lock, and replied signals new USB data. Progress is reported
 * through properties whose change events run on the owner's Dispatcher. Close sets closing, which
 * stops the loop and silences all later reports, and then releases the device.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using DevOperate;
using JalriMex;
using Net.Alrovan;

namespace FirmwareUpdate
{
    /// <summary>
    /// 固件升级：把固件文件按设备协议分包发给设备（PortType "2" USB，"5" TCP），
    /// 开始包、数据包、结束包依次发送，每包等设备应答（PL_FUN_ACK，状态字 0）后推进进度。
    /// 调用方先关掉程序自己的连接（TCP 断开该 IP，USB 停发送线程），这里自己打开设备。
    /// owner 只用来取界面线程（事件和提示都在它的 Dispatcher 上发出）和文件对话框的所有者。
    /// </summary>
    public class UsbUpdateFrm
    {
        /// <summary>
        /// 每个数据包的字节数
        /// </summary>
        private const int PartSize = 256;
        /// <summary>
        /// 每包等应答的时间(ms)
        /// </summary>
        private const int ReplyTimeout = 3000;

        private DispatcherObject owner;
        private string startupPath;
        private string portType;
        private Dictionary<string, string> languageMap;

        /// <summary>
        /// Used only for TCP: it selects the device row in GetDevRow and is the address OpenDevice
        /// connects to.
        /// </summary>
        public string ip = "";
        /// <summary>
        /// Taken from the system settings when they are loaded, otherwise 0; the caller can
        /// overwrite it before OK.
        /// </summary>
        public int portNo;
        /// <summary>
        /// When no callback is set, no message boxes appear, but results still reach MessText and
        /// UpdateText.
        /// </summary>
        public Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> ShowMessage;

        public event Action MessTextChanged;
        public event Action BarMaximumChanged;
        public event Action BarValueChanged;
        public event Action BinPathTextChanged;
        public event Action UpdateTextChanged;

        private string messText = "";
        private double barMaximum = 100;
        private double barValue = 0;
        private string binPathText = "";
        private string updateText = "";

        private Thread updateThd = null;
        private bool closing = false;
        private TcpClient client = null;
        private UsbHidPort usbPort = null;
        /// <summary>
        /// 收到的字节（USB 报告或 TCP 数据），从中取出应答帧
        /// </summary>
        private List<byte> received = new List<byte>();
        /// <summary>
        /// Set by the USB data handler. Only the USB path of Exchange waits on it, because the TCP
        /// path reads the stream directly.
        /// </summary>
        private AutoResetEvent replied = new AutoResetEvent(false);

        public UsbUpdateFrm(DispatcherObject owner, string startupPath, string portType, Dictionary<string, string> languageMap)
        {
            this.owner = owner;
            this.startupPath = startupPath;
            this.portType = portType;
            this.languageMap = languageMap;
            if (CSysMess.SystemSet != null) portNo = CSysMess.SystemSet.IPPortNo;
        }

        public string MessText
        {
            get { return messText; }
            // Each setter raises its event through Raise, so a background thread waits until the
            // UI handler has finished.
            private set { messText = value; Raise(MessTextChanged); }
        }

        public double BarMaximum
        {
            get { return barMaximum; }
            private set { barMaximum = value; Raise(BarMaximumChanged); }
        }

        public double BarValue
        {
            get { return barValue; }
            private set { barValue = value; Raise(BarValueChanged); }
        }

        /// <summary>
        /// 固件文件路径（SetBinPath 选择）
        /// </summary>
        public string BinPathText
        {
            get { return binPathText; }
            // The public setter lets a caller supply a path without the dialog.
            set { binPathText = value; Raise(BinPathTextChanged); }
        }

        public string UpdateText
        {
            get { return updateText; }
            private set { updateText = value; Raise(UpdateTextChanged); }
        }

        /// <summary>
        /// 选择固件文件
        /// </summary>
        public void SetBinPath()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Firmware (*.bin)|*.bin|All files (*.*)|*.*";
            dlg.InitialDirectory = startupPath;
            if (dlg.ShowDialog(owner as Window) == true)
            {
                BinPathText = dlg.FileName;
            }
        }

        /// <summary>
        /// 开始升级（后台线程发送，结果由 UpdateText 和提示框报告）
        /// </summary>
        public void OK()
        {
            // A second OK while a transfer is still running is ignored.
            if (updateThd != null && updateThd.IsAlive) return;
            // Clearing closing allows a new run after an earlier Close to report its results.
            closing = false;
            if (string.IsNullOrEmpty(BinPathText) || !File.Exists(BinPathText))
            {
                Show(GetText("NoFile", "Choose a firmware file first."), MessageBoxIcon.Warning);
                return;
            }
            DataRow dr = GetDevRow();
            if (dr == null)
            {
                Fail(GetText("NoDevice", "No device to update."));
                return;
            }
            // The whole file is read and all frames are built before the thread starts, so a read
            // error surfaces to the OK caller rather than to the thread.
            List<DataFrame> frames = BuildFrames(dr, File.ReadAllBytes(BinPathText));

            // The maximum counts every frame, including the start and end frames. For example, a
            // 600-byte file gives 5.
            BarMaximum = frames.Count;
            BarValue = 0;
            UpdateText = "";
            updateThd = new Thread(() => Update(frames));
            // A background thread does not keep the process alive if the window closes
            // mid-transfer.
            updateThd.IsBackground = true;
            updateThd.Start();
        }

        /// <summary>
        /// 结束升级并释放设备
        /// </summary>
        public void Close()
        {
            // closing is set before the device is released, so the I/O error this causes in the
            // running thread is swallowed instead of being reported as a failure.
            closing = true;
            CloseDevice();
        }

        #region 分包
        /// <summary>
        /// 开始包、结束包：文件长度、校验和（各字节之和）、数据包数
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class ProFirmwareHead
        {
            public uint Size;
            public uint CheckSum;
            public uint Parts;
        }

        /// <summary>
        /// 数据包：包号（从 0 起）、有效长度、数据（最后一包补 0）
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class ProFirmwarePart
        {
            public uint PartNo;
            public uint Length;
            /// <summary>
            /// ByValArray with SizeConst fixes the marshalled array at PartSize bytes, so every
            /// data frame has the same size whatever Length says.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PartSize)]
            public byte[] Data = new byte[PartSize];
        }

        private List<DataFrame> BuildFrames(DataRow dr, byte[] bin)
        {
            ProFirmwareHead head = new ProFirmwareHead();
            head.Size = (uint)bin.Length;
            head.CheckSum = 0;
            // The checksum is the plain sum of all file bytes.
            foreach (byte b in bin) head.CheckSum += b;
            // Rounds up. For example, 600 bytes gives (600 + 255) / 256 = 3 parts, and an empty
            // file gives 0, which sends only the start and end frames.
            head.Parts = (uint)((bin.Length + PartSize - 1) / PartSize);

            List<DataFrame> frames = new List<DataFrame>();
            // The same head object, with size, checksum and part count, goes into both the start
            // frame and the end frame.
            frames.Add(FrameBuild.BuildFrame(dr, head, CFunIndex.PL_FUN_FIRMWARE_START));
            for (uint i = 0; i < head.Parts; i++)
            {
                ProFirmwarePart part = new ProFirmwarePart();
                part.PartNo = i;
                // The last part gets the remainder. For 600 bytes the lengths are 256, 256 and 88,
                // and the unused bytes of the last part stay 0.
                part.Length = (uint)Math.Min(PartSize, bin.Length - i * PartSize);
                Array.Copy(bin, i * PartSize, part.Data, 0, part.Length);
                frames.Add(FrameBuild.BuildFrame(dr, part, CFunIndex.PL_FUN_FIRMWARE_DATA));
            }
            frames.Add(FrameBuild.BuildFrame(dr, head, CFunIndex.PL_FUN_FIRMWARE_END));
            return frames;
        }

        /// <summary>
        /// 要升级的设备行：TCP 按 IP 找，否则为当前设备
        /// </summary>
        private DataRow GetDevRow()
        {
            // The IP match is used only for TCP. With no match, or with USB, the current device
            // row is used.
            if (portType == "5" && CSysMess.ProjectDt != null)
            {
                DataRow[] rows = CSysMess.ProjectDt.Select("ip='" + ip + "'");
                if (rows.Length > 0) return rows[0];
            }
            return CSysMess.CurDevRow;
        }
        #endregion

        #region 发送
        private void Update(List<DataFrame> frames)
        {
            try
            {
                MessText = GetText("Connecting", "Connecting to the device...");
                if (!OpenDevice())
                {
                    Fail(GetText("NoConnect", "The device could not be opened."));
                    return;
                }
                for (int i = 0; i < frames.Count; i++)
                {
                    // closing is checked before and after each exchange, so Close stops the loop
                    // within one reply wait.
                    if (closing) return;
                    MessText = string.Format(GetText("Sending", "Sending part {0} of {1}."), i + 1, frames.Count);
                    byte[] reply = Exchange(frames[i].Data);
                    if (closing) return;
                    if (reply == null)
                    {
                        Fail(GetText("NoReply", "The device did not answer."));
                        return;
                    }
                    // In the network edition the header is 4 bytes longer, which moves the status
                    // word from offset 16 to offset 20.
                    int n = CSysMess.IsNetEdition ? 4 : 0;
                    if (BitConverter.ToUInt32(reply, 16 + n) != 0)
                    {
                        Fail(string.Format(GetText("Refused", "The device refused part {0}."), i + 1));
                        return;
                    }
                    // Progress advances only after the device has accepted the frame.
                    BarValue = i + 1;
                }
                MessText = "";
                UpdateText = GetText("Success", "Firmware update completed.");
                Show(UpdateText, MessageBoxIcon.Information);
            }
            catch (Exception err)
            {
                // An exception caused by Close releasing the device is not reported.
                if (!closing) Fail(err.Message);
            }
            finally
            {
                // The device is released on every exit path, including failures to open.
                CloseDevice();
            }
        }

        private void Fail(string reason)
        {
            // After Close, failures are neither shown nor written to the properties.
            if (closing) return;
            MessText = reason;
            UpdateText = GetText("Fail", "Firmware update failed.");
            Show(UpdateText + "\r\n" + reason, MessageBoxIcon.Error);
        }

        private bool OpenDevice()
        {
            // Clears bytes left over from an earlier run.
            lock (received) received.Clear();
            if (portType == "5")
            {
                client = new TcpClient();
                IAsyncResult ar = client.BeginConnect(ip, portNo, null, null);
                // The connect waits at most ReplyTimeout. On failure the client stays in the
                // field, and CloseDevice in Update's finally closes it.
                if (!ar.AsyncWaitHandle.WaitOne(ReplyTimeout) || !client.Connected)
                {
                    return false;
                }
                // EndConnect completes the asynchronous connect and throws if it failed.
                client.EndConnect(ar);
                // NoDelay stops small frames from being held back for coalescing.
                client.NoDelay = true;
                return true;
            }
            usbPort = new UsbHidPort();
            // The vendor, product and interface IDs are copied from the program's normal USB
            // sender, so this opens the same device that sender would.
            usbPort.VendorId = UsbDataSend.UsbPort.VendorId;
            usbPort.ProductId = UsbDataSend.UsbPort.ProductId;
            usbPort.PreferredInterface = UsbDataSend.UsbPort.PreferredInterface;
            usbPort.CheckDevicePresent();
            if (usbPort.SpecifiedDevice == null) return false;
            usbPort.SpecifiedDevice.DataRecieved += Usb_DataRecieved;
            return true;
        }

        private void CloseDevice()
        {
            // Each field is cleared before its object is closed, so a later call, such as the one
            // in finally after Close, finds null and skips it.
            TcpClient tcp = client;
            client = null;
            if (tcp != null) tcp.Close();
            UsbHidPort usb = usbPort;
            usbPort = null;
            if (usb != null && usb.SpecifiedDevice != null)
            {
                usb.SpecifiedDevice.DataRecieved -= Usb_DataRecieved;
                usb.SpecifiedDevice.Dispose();
            }
        }

        /// <summary>
        /// Runs on whatever thread the USB library raises data on, so the buffer is appended under
        /// the lock.
        /// </summary>
        private void Usb_DataRecieved(object sender, DataRecievedEventArgs args)
        {
            if (args.data == null) return;
            lock (received) received.AddRange(args.data);
            replied.Set();
        }

        /// <summary>
        /// 发一帧并等设备的应答帧（PL_FUN_ACK），超时返回 null
        /// </summary>
        private byte[] Exchange(byte[] frame)
        {
            // Clearing the buffer and resetting the event before sending keeps an old reply or
            // signal from being taken as the answer to this frame.
            lock (received) received.Clear();
            replied.Reset();
            // One deadline covers the whole wait, however many partial reads or signals come in.
            DateTime end = DateTime.Now.AddMilliseconds(ReplyTimeout);
            if (portType == "5")
            {
                NetworkStream ns = client.GetStream();
                ns.Write(frame, 0, frame.Length);
                // 4096 bytes matches the largest frame length TakeReply accepts.
                byte[] buf = new byte[4096];
                while (true)
                {
                    // A complete reply may already be in the buffer from the previous read, so the
                    // buffer is checked before blocking.
                    byte[] reply = TakeReply();
                    if (reply != null) return reply;
                    int left = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0) return null;
                    // ReceiveTimeout is the time left until the deadline. A Read that times out
                    // throws IOException, which is reported as no reply.
                    client.ReceiveTimeout = left;
                    int count;
                    try
                    {
                        count = ns.Read(buf, 0, buf.Length);
                    }
                    catch (IOException)
                    {
                        return null;
                    }
                    // A read of 0 bytes means the device closed the connection.
                    if (count <= 0) return null;
                    lock (received) received.AddRange(buf.Take(count));
                }
            }
            usbPort.SpecifiedDevice.WriteData(frame);
            while (true)
            {
                byte[] reply = TakeReply();
                if (reply != null) return reply;
                int left = (int)(end - DateTime.Now).TotalMilliseconds;
                // Waits for the USB handler's signal, up to the time left, and then checks the
                // buffer again.
                if (left <= 0 || !replied.WaitOne(left)) return null;
            }
        }

        /// <summary>
        /// 从收到的字节里取出一个完整、校验正确的应答帧（帧头前的字节和其它帧丢掉）
        /// </summary>
        private byte[] TakeReply()
        {
            int n = CSysMess.IsNetEdition ? 4 : 0;
            // The expected first four bytes differ between TCP and USB frames.
            uint head = portType == "5" ? 0x5A1AA1A5u : 0x5A5AA5A5u;
            lock (received)
            {
                while (true)
                {
                    // Bytes before the first 0xA5 cannot start a frame and are dropped. With no
                    // 0xA5 at all, the whole buffer is cleared.
                    int start = received.IndexOf(0xA5);
                    if (start < 0) { received.Clear(); return null; }
                    received.RemoveRange(0, start);
                    // Waits for more bytes until the header up to the length field is complete.
                    if (received.Count < 16 + n) return null;
                    uint len = BitConverter.ToUInt32(received.GetRange(12 + n, 4).ToArray(), 0);
                    // len counts 4-byte words, followed by a 4-byte trailer. For example, len 2
                    // with n 0 gives 16 + 8 + 4 = 28 bytes.
                    long total = 16 + n + 4L * len + 4;
                    // A wrong start marker or an impossible length means this 0xA5 was not a frame
                    // start. Dropping one byte resyncs on the next 0xA5.
                    if (total > 4096 || BitConverter.ToUInt32(received.GetRange(0, 4).ToArray(), 0) != head)
                    {
                        received.RemoveAt(0);
                        continue;
                    }
                    // The frame is incomplete, so the bytes are kept for the next check.
                    if (received.Count < total) return null;
                    byte[] frame = received.GetRange(0, (int)total).ToArray();
                    received.RemoveRange(0, (int)total);
                    bool valid = portType == "5" ? TcpSend.IsFrameIntegrity(frame, len) : UsbDataSend.IsFrameIntegrity(frame, len);
                    // A frame that fails its integrity check has already been removed, so the scan
                    // moves on to the next frame.
                    if (!valid) continue;
                    BaseMode bas = new BaseMode();
                    ushort mdIndex = 0;
                    DataReceive.GetBaseMode(bas, ref mdIndex, frame);
                    // Only an ACK frame is returned. Other complete frames are discarded and the
                    // loop keeps searching.
                    if (bas.FunIndex == CFunIndex.PL_FUN_ACK) return frame;
                }
            }
        }
        #endregion

        #region 界面
        /// <summary>
        /// 在 owner 的界面线程上执行（没有 owner 时直接执行）
        /// </summary>
        private void Invoke(Action action)
        {
            // Dispatcher.Invoke is synchronous, so the calling thread blocks until the action has
            // run on the UI thread.
            if (owner != null && !owner.CheckAccess())
                owner.Dispatcher.Invoke(DispatcherPriority.Normal, action);
            else
                action();
        }

        private void Raise(Action handler)
        {
            if (handler != null) Invoke(handler);
        }

        private void Show(string text, MessageBoxIcon icon)
        {
            if (ShowMessage != null) Invoke(() => ShowMessage(text, GetText("Title", "Firmware Update"), MessageBoxButtons.OK, icon));
        }

        private string GetText(string key, string text)
        {
            string val;
            // A missing key, a missing map or an empty translation all fall back to the built-in
            // English text.
            if (languageMap != null && languageMap.TryGetValue(key, out val) && !string.IsNullOrEmpty(val)) return val;
            return text;
        }
        #endregion
    }
}

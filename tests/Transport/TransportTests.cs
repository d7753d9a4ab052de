using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DevOperate;
using JalriMex;
using Xunit;

namespace Tests.Transport
{
    /// <summary>
    /// The four send loops, started as MainWindow.StartThread(-1) starts them and stopped as
    /// StopThread stops them.
    /// </summary>
    public sealed class SendLoops : IDisposable
    {
        public SendLoops()
        {
            DataSend.SendThreadStart();
            // Each loop runs as a background thread, so a loop still running cannot keep the test
            // process alive.
            DataSend.SendThd.IsBackground = true;
            // UsbDataSend.SendThreadStart calls Thread.DisableComObjectEagerCleanup, which Mono
            // does not have: the same loop is started here
            MethodInfo send = typeof(UsbDataSend).GetMethod("Send", BindingFlags.NonPublic | BindingFlags.Static);
            // The private static `Send` method is found by reflection and run on a new thread,
            // which is the same loop `SendThreadStart` would start.
            UsbDataSend.SendThd = new Thread((ThreadStart)Delegate.CreateDelegate(typeof(ThreadStart), send));
            UsbDataSend.SendThd.IsBackground = true;
            UsbDataSend.SendThd.Start();
            UdpSend.SendThreadStart();
            UdpSend.SendThd.IsBackground = true;
            TcpSend.SendThreadStart();
            TcpSend.SendThd.IsBackground = true;
        }

        public void Dispose()
        {
            // The COM port is closed before the serial loop is stopped.
            PortHelper.CloseComPort();
            DataSend.SendThd.IsBackground = false;
            DataSend.SendThreadClose();
            UsbDataSend.CloseUSB();
            UsbDataSend.SendThd.Abort();   // SendThreadClose also needs DisableComObjectEagerCleanup
            UdpSend.SendThd.IsBackground = false;
            UdpSend.SendThreadClose();
            TcpSend.SendThd.IsBackground = false;
            TcpSend.SendThreadClose();
        }
    }

    /// <summary>
    /// Each transport carries frames to the device stand-in and back through the program's own
    /// send loop (TcpSend, UdpSend, UsbDataSend, DataSend) and DataReceive.
    /// </summary>
    [Collection("CSysMess")]
    public class TransportTests : IClassFixture<SendLoops>
    {
        [Fact]
        public void TcpDeviceIsDiscoveredReadWrittenMonitoredAndGoesOffline()
        {
            int tcp = StandIn.FreeTcpPort(), scan = StandIn.FreeUdpPort();
            StandIn dev = new StandIn("DA3044 --name \"Hall 1\" --tcp " + tcp + " --scan " + scan);
            try
            {
                Rig.NewProject(CSysMess.Prototype.TCP);
                NetDev para = Discover(scan);
                Assert.Equal("127.0.0.1", para.IP);
                Assert.Equal(tcp, para.PortNo);
                Assert.Equal(NetDev.NetWorkType.TCP, para.workType);

                DataRow dr = Rig.AddNetRow(para.IP, CSysMess.Prototype.TCP);
                string guid = dr["guid"].ToString();
                Rig.FindReadWriteMonitor(dev, guid, CSysMess.Prototype.TCP, () =>
                {
                    // Connection attempts are repeated for up to five seconds until `ConnectTCP`
                    // returns true; only then does the broadcast ask for device info under the
                    // row's guid.
                    Rig.Until(() => TcpSend.ConnectTCP(para.IP, para.PortNo), 5000);
                    FrameBuild.Broadcast(guid, false);
                });
            }
            finally
            {
                dev.Dispose();
                TcpSend.CloseTCP("127.0.0.1");
            }
        }

        [Fact]
        public void UdpDeviceIsFoundReadWrittenMonitoredAndGoesOffline()
        {
            int udp = StandIn.FreeUdpPort();
            StandIn dev = new StandIn("DA3044 --name \"Hall 1\" --udp " + udp);
            try
            {
                Rig.NewProject(CSysMess.Prototype.UDP);
                UdpSend.SendThreadStart();   // as StartThread(3): a USB session may have paused UDP
                DataRow dr = Rig.AddNetRow("127.0.0.1", CSysMess.Prototype.UDP);
                string guid = dr["guid"].ToString();
                Rig.FindReadWriteMonitor(dev, guid, CSysMess.Prototype.UDP, () =>
                {
                    Assert.True(UdpSend.ConnectUDP("127.0.0.1", udp));
                    FrameBuild.Broadcast(guid, false);
                });
            }
            finally
            {
                dev.Dispose();
                UdpSend.CloseUDP("127.0.0.1");
            }
        }

        [Fact]
        public void UsbDeviceIsFoundReadWrittenMonitoredAndGoesOffline()
        {
            int usb = StandIn.FreeTcpPort();
            StandIn dev = new StandIn("DA3044 --name \"Hall 1\" --usb " + usb);
            try
            {
                Rig.NewProject(CSysMess.Prototype.USB);
                UsbHidPort.StandInPort = usb;
                // A new key is used only for the broadcast, which `FindReadWriteMonitor` expects
                // back in the add-device event; the row itself is then keyed by CPU id.
                string key = CCommon.BuiltNewKey();
                Rig.FindReadWriteMonitor(dev, key, CSysMess.Prototype.USB, () =>
                {
                    Assert.True(UsbDataSend.USBConect());
                    FrameBuild.Broadcast(key, false);
                });
            }
            finally
            {
                dev.Dispose();
                UsbDataSend.CloseUSB();
            }
        }

        [Fact]
        public void SerialDeviceIsFoundReadWrittenMonitoredAndGoesOffline()
        {
            using (PtyPair pty = new PtyPair())
            {
                StandIn dev = new StandIn("DA3044 --name \"Hall 1\" --serial " + pty.Dev);
                try
                {
                    Rig.NewProject(CSysMess.Prototype.COM);
                    string key = CCommon.BuiltNewKey();
                    Rig.FindReadWriteMonitor(dev, key, CSysMess.Prototype.COM, () =>
                    {
                        Assert.True(PortHelper.OpenComPort(pty.App, 115200, 8));
                        FrameBuild.Broadcast(key, false);
                    });
                }
                finally
                {
                    dev.Dispose();
                    PortHelper.CloseComPort();
                }
            }
        }

        /// <summary>
        /// Network settings (FrmNetSetting / FrmDeviceManage): new address and port, restart, each
        /// acknowledged; the device then answers on the new address.
        /// </summary>
        [Fact]
        public void NetworkModuleTakesNewAddressAndPortOnRestart()
        {
            // A third free TCP port becomes the module's new port, so the rediscovery can tell it
            // apart from the original one.
            int tcp = StandIn.FreeTcpPort(), scan = StandIn.FreeUdpPort(), newPort = StandIn.FreeTcpPort();
            StandIn dev = new StandIn("DA3044 --name \"Hall 1\" --tcp " + tcp + " --scan " + scan);
            try
            {
                Rig.NewProject(CSysMess.Prototype.TCP);
                NetDev netDev = Discover(scan);
                string acks = "";
                // Each acknowledgement is added as text with a trailing `;`, so the wait below
                // checks all three replies and their order in one comparison.
                ScanNetWorkDev.NetDeviceSaveParaCallBack onSaved = b => acks += CCommon.ByteToString(b, b.Length).Trim() + ";";
                ScanNetWorkDev.NetDeviceSaveParaCallBackEvents += onSaved;
                try
                {
                    netDev.IP = "127.0.0.2";
                    netDev.PortNo = (ushort)newPort;
                    ScanNetWorkDev scanner = new ScanNetWorkDev();
                    // The address frame, port frame and restart frame are sent in that order; the
                    // restart comes last so that it applies the two settings before it.
                    scanner.ScanStart(netDev.SetStandParaPackageFrame());
                    scanner.ScanStart(netDev.SetPortParaPackageFrame());
                    scanner.ScanStart(netDev.RestartDevPackageFrame());
                    Rig.Until(() => acks == "FF 01 05 4B;FF 01 06 4B;FF 01 02 4B;");
                }
                finally
                {
                    ScanNetWorkDev.NetDeviceSaveParaCallBackEvents -= onSaved;
                }

                // A second search must find the module at its new address and port; connecting and
                // broadcasting there then proves the device answers on them.
                NetDev again = Discover(scan);
                Assert.Equal("127.0.0.2", again.IP);
                Assert.Equal(newPort, again.PortNo);
                DataRow dr = Rig.AddNetRow(again.IP, CSysMess.Prototype.TCP);
                ProDevInf found = null;
                DataReceive.NewEvents onAdd = (k, b, inf) => found = inf;
                DataReceive.AddDeviceEvents += onAdd;
                try
                {
                    Rig.Until(() => TcpSend.ConnectTCP(again.IP, again.PortNo), 3000);
                    FrameBuild.Broadcast(dr["guid"].ToString(), false);
                    Rig.Until(() => found != null);
                }
                finally
                {
                    DataReceive.AddDeviceEvents -= onAdd;
                }
            }
            finally
            {
                dev.Dispose();
                TcpSend.CloseTCP("127.0.0.2");
            }
        }

        /// <summary>
        /// DataSend sends a frame that gets no answer once more, then drops the device's queue and
        /// marks it offline.
        /// </summary>
        [Fact]
        public void SerialResendsAMissedFrameOnceThenGoesOffline()
        {
            using (PtyPair pty = new PtyPair())
            using (SerialPort line = new SerialPort(pty.Dev, 115200, Parity.None, 8, StopBits.One))
            {
                // The device end is opened but never answered, so every byte the program sends
                // stays waiting in `line`.
                line.Open();
                Rig.NewProject(CSysMess.Prototype.COM);
                DataRow dr = Rig.AddOnlineDevice("", CSysMess.Prototype.COM);
                DevMess mess = (DevMess)dr["mess"];
                Assert.True(PortHelper.OpenComPort(pty.App, 115200, 8));
                try
                {
                    // The frame is built only to learn its size; the gain write that follows is
                    // expected to put a frame of the same size on the line.
                    int size = FrameBuild.BuildFrame(dr, mess.GainList["In0"], CFunIndex.PropertyTotal).Size;
                    FrameBuild.UpdateAm(dr, mess.GainList["In0"]);
                    Rig.Until(() => !mess.Online, 5000);
                    // Two frames' worth of bytes means the original plus exactly one resend; for a
                    // 20-byte frame, 40 bytes are waiting.
                    Assert.Equal(2 * size, line.BytesToRead);
                }
                finally
                {
                    PortHelper.CloseComPort();
                }
            }
        }

        /// <summary>
        /// The serial and USB loops mark a device offline by its guid; a found row that has no
        /// DevMess yet is passed over, as TcpSend and UdpSend pass it.
        /// </summary>
        [Fact]
        public void MarkingOfflinePassesOverARowWithoutDeviceData()
        {
            Rig.NewProject(CSysMess.Prototype.COM);
            // The row gets a guid but no `mess` value, which is the state of a found row before
            // its device info arrives; the test passes if neither call throws.
            string key = Rig.AddNetRow("", CSysMess.Prototype.COM)["guid"].ToString();
            DataSend.SetOnlineState(key);
            UsbDataSend.SetOnlineState(key);
        }

        /// <summary>
        /// TcpSend takes no reply whose checksum is wrong: the request is tried three times and
        /// the device goes offline without any reply reaching DataReceive.
        /// </summary>
        [Fact]
        public void TcpRefusesAReplyWithABadChecksum()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            int requests = 0;
            // A local TCP peer that echoes every read back with its last byte inverted. Each read
            // is counted as one request.
            Thread answer = new Thread(() =>
            {
                try
                {
                    using (TcpClient c = peer.AcceptTcpClient())
                    {
                        NetworkStream ns = c.GetStream();
                        byte[] buf = new byte[4096];
                        int n;
                        while ((n = ns.Read(buf, 0, buf.Length)) > 0)
                        {
                            requests++;
                            buf[n - 1] ^= 0xFF;   // the request echoed back with a broken checksum
                            ns.Write(buf, 0, n);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
            answer.IsBackground = true;
            answer.Start();
            int acks = 0;
            DataReceive.AckEvents onAck = (k, e) => acks++;
            DataReceive.RecAckEvents += onAck;
            try
            {
                Rig.NewProject(CSysMess.Prototype.TCP);
                DataRow dr = Rig.AddOnlineDevice("127.0.0.1", CSysMess.Prototype.TCP);
                DevMess mess = (DevMess)dr["mess"];
                Rig.Until(() => TcpSend.ConnectTCP("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port), 5000);
                FrameBuild.BuildFrame(dr, mess.GainList["In0"], CFunIndex.PresetTotalInfo, false);
                // Waits until the device is offline after three attempts. The half-second sleep
                // that follows then confirms that no fourth attempt arrives late.
                Rig.Until(() => !mess.Online && requests == 3, 8000);
                Thread.Sleep(500);
                Assert.Equal(3, requests);
                Assert.Equal(0, acks);
            }
            finally
            {
                DataReceive.RecAckEvents -= onAck;
                TcpSend.CloseTCP("127.0.0.1");
                peer.Stop();
            }
        }

        /// <summary>Search and parameter read of the network module (BiultNet.FoundNetDevice).</summary>
        static NetDev Discover(int scanPort)
        {
            ScanNetWorkDev.BroadcastIP = "127.0.0.1";
            ScanNetWorkDev.DevicePort = scanPort;
            ScanNetWorkDev scanner = new ScanNetWorkDev();
            NetDev para = null;
            // Each found module is asked at once for its parameters, and the parameter reply ends
            // the wait.
            ScanNetWorkDev.NetDeviceEvents onFound = d => scanner.ScanStart(d.GetParaPackageFrame());
            ScanNetWorkDev.NetDeviceEvents onPara = d => para = d;
            ScanNetWorkDev.FoundNetDeviceEvents += onFound;
            ScanNetWorkDev.GetNetDeviceParaEvents += onPara;
            try
            {
                // The static list of modules found so far is cleared before each search.
                ScanNetWorkDev.netDevList.Clear();
                scanner.ScanStart();
                Rig.Until(() => para != null);
                return para;
            }
            finally
            {
                ScanNetWorkDev.FoundNetDeviceEvents -= onFound;
                ScanNetWorkDev.GetNetDeviceParaEvents -= onPara;
            }
        }
    }

    /// <summary>A socat pseudo-terminal pair: App for the program, Dev for the device.</summary>
    sealed class PtyPair : IDisposable
    {
        /// <summary>
        /// A unique temporary directory holds the two link names, so parallel or repeated runs do
        /// not collide.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "pty-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        public readonly string App, Dev;

        public PtyPair()
        {
            Directory.CreateDirectory(dir);
            App = Path.Combine(dir, "app");
            Dev = Path.Combine(dir, "dev");
            // socat opens two raw pseudo-terminals with echo off, joined to each other, and
            // creates links to them at `App` and `Dev`.
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + App + " pty,raw,echo=0,link=" + Dev) { UseShellExecute = false });
            // The links appear only once socat is running, so the constructor waits up to five
            // seconds for both.
            Rig.Until(() => File.Exists(App) && File.Exists(Dev), 5000);
        }

        public void Dispose()
        {
            // socat is killed before the directory is deleted, so no link is still in use during
            // cleanup.
            socat.Kill();
            socat.WaitForExit(2000);
            Directory.Delete(dir, true);
        }
    }
}

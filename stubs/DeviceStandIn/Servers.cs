// Device stand-in (see Program.cs): the links (TCP, UDP, search, USB reports, serial line).
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// The links the device is reached over. Every link cuts requests into frames, hands them to
    /// the device and writes its answer back; the answer's magic depends on the link.
    /// </summary>
    public static class Servers
    {
        static void Run(ThreadStart body)
        {
            Thread t = new Thread(() =>
            {
                try { body(); }
                catch (ThreadAbortException) { }
                catch (Exception err) { Console.Error.WriteLine(err.Message); }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>TCP server: one frame per answer, written at once.</summary>
        public static TcpListener StartTcp(Device dev, IPAddress ip, int port)
        {
            TcpListener listener = new TcpListener(ip, port);
            Serve(listener, ns =>
            {
                FrameReader reader = new FrameReader();
                byte[] buf = new byte[4096];
                int n;
                while ((n = ns.Read(buf, 0, buf.Length)) > 0)
                    foreach (byte[] req in reader.Push(buf, n))
                    {
                        byte[] ans = dev.Handle(req, Frame.MagicNet);
                        if (ans != null)
                            ns.Write(ans, 0, ans.Length);
                    }
            });
            return listener;
        }

        /// <summary>Accepts connections on the listener and runs one session per client.</summary>
        static void Serve(TcpListener listener, Action<NetworkStream> session)
        {
            listener.Start();
            Run(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Run(() =>
                    {
                        using (client)
                            session(client.GetStream());
                    });
                }
            });
        }

        /// <summary>UDP server: one frame per datagram, answered to the sender.</summary>
        public static UdpClient StartUdp(Device dev, IPAddress ip, int port)
        {
            UdpClient udp = new UdpClient(new IPEndPoint(ip, port));
            Run(() =>
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = udp.Receive(ref from);
                    byte[] ans = dev.Handle(req, Frame.MagicNet);
                    if (ans != null)
                        udp.Send(ans, ans.Length, from);
                }
            });
            return udp;
        }

        /// <summary>
        /// A datagram service on every address (broadcasts reach it): the network-module search
        /// and settings (see DevOperate.ScanNetWorkDev), the Dante role (Dante.cs). `after` runs
        /// once the answer is sent.
        /// </summary>
        public static void StartDatagram(int port, Func<byte[], byte[]> handle, Action after)
        {
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            Run(() =>
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = udp.Receive(ref from);
                    byte[] ans = handle(req);
                    if (ans != null)
                        udp.Send(ans, ans.Length, from);
                    after();
                }
            });
        }

        /// <summary>USB: 64-byte HID reports carried over a loopback socket (stubs/UsbHidPort).</summary>
        public static void StartUsb(Device dev, int port)
        {
            Serve(new TcpListener(IPAddress.Loopback, port), ns =>
            {
                FrameReader reader = new FrameReader();
                byte[] report = new byte[64];
                while (ReadAll(ns, report))
                    foreach (byte[] req in reader.Push(report, report.Length))
                    {
                        byte[] ans = dev.Handle(req, Frame.MagicSerial);
                        if (ans == null)
                            continue;
                        byte[] padded = new byte[(ans.Length + 63) / 64 * 64];
                        ans.CopyTo(padded, 0);
                        ns.Write(padded, 0, padded.Length);
                    }
            });
        }

        static bool ReadAll(NetworkStream ns, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = ns.Read(buf, got, buf.Length - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
        }

        /// <summary>Serial line (in tests one end of a socat pseudo-terminal pair).</summary>
        public static SerialPort StartSerial(Device dev, string portName, int baud)
        {
            SerialPort sp = new SerialPort(portName, baud, Parity.None, 8, StopBits.One);
            sp.Open();
            Run(() =>
            {
                FrameReader reader = new FrameReader();
                byte[] buf = new byte[4096];
                while (true)
                {
                    int n = sp.Read(buf, 0, buf.Length);
                    foreach (byte[] req in reader.Push(buf, n))
                    {
                        byte[] ans = dev.Handle(req, Frame.MagicSerial);
                        if (ans != null)
                            sp.Write(ans, 0, ans.Length);
                    }
                }
            });
            return sp;
        }
    }
}

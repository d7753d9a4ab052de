// Device stand-in: plays one networked audio DSP device of a chosen model on this machine, for
// the program's transports (TCP, UDP, network-module search, USB through stubs/UsbHidPort,
// serial). It keeps every module's parameters as state and answers from that state.
//
//   mono DeviceStandIn.exe <model> [--ip 127.0.0.1] [--tcp PORT] [--udp PORT] [--scan PORT]
//        [--usb PORT] [--serial DEVICE] [--baud 115200] [--cpuid N] [--addr N] [--name TEXT]
//        [--mac AA-BB-CC-DD-EE-FF] [--net] [--dante PORT]
//
// With --dante it is also a Dante device for stubs/dante (Dante.cs) on that UDP port; its control
// link is then the --udp one (8081 for the program's Dante search).
//
// It prints "READY" once its links are open and runs until its standard input closes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DevOperate;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: DeviceStandIn <model> [--tcp PORT] [--udp PORT] [--scan PORT] [--usb PORT] [--serial DEVICE] ...");
                return 2;
            }
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 1; i < args.Length; i++)
            {
                string key = args[i].TrimStart('-');
                opt[key] = (i + 1 < args.Length && !args[i + 1].StartsWith("--")) ? args[++i] : "";
            }
            Func<string, string, string> get = (k, d) => opt.ContainsKey(k) ? opt[k] : d;

            Frame.Shift = opt.ContainsKey("net") ? 4 : 0;
            CSysMess.IsNetEdition = Frame.Shift == 4;
            uint cpuid = uint.Parse(get("cpuid", "20260001"));
            Device dev = new Device(args[0], cpuid, ushort.Parse(get("addr", "1")), get("name", args[0]));

            NetDev para = new NetDev(get("ip", "127.0.0.1"), get("mac", "02-00-" + BitConverter.ToString(BitConverter.GetBytes(cpuid))));
            para.ipType = NetDev.IPType.Static;
            para.SubnetMask = "255.0.0.0";
            para.DevName = dev.Name;
            para.workType = opt.ContainsKey("tcp") || !opt.ContainsKey("udp") ? NetDev.NetWorkType.TCPServer : NetDev.NetWorkType.UDPServer;
            para.PortNo = ushort.Parse(get(para.workType == NetDev.NetWorkType.TCPServer ? "tcp" : "udp", "0"));
            para.RemotePortNo = para.PortNo;   // the firmware updater connects there too
            para.BaudRate = int.Parse(get("baud", "115200"));
            dev.Module = new NetModule(para);

            TcpListener tcp = null;
            UdpClient udp = null;
            if (opt.ContainsKey("tcp"))
                tcp = Servers.StartTcp(dev, IPAddress.Parse(para.IP), para.PortNo);
            if (opt.ContainsKey("udp"))
                udp = Servers.StartUdp(dev, IPAddress.Parse(para.IP), int.Parse(opt["udp"]));
            // a restart opens the network link again with the module's new address and port
            Action relink = () =>
            {
                if (tcp != null) tcp.Stop();
                if (udp != null) udp.Close();
                tcp = null;
                udp = null;
                if (para.workType == NetDev.NetWorkType.TCPServer)
                    tcp = Servers.StartTcp(dev, IPAddress.Parse(para.IP), para.PortNo);
                else
                    udp = Servers.StartUdp(dev, IPAddress.Parse(para.IP), para.PortNo);
            };
            dev.Module.Restarted += relink;
            if (opt.ContainsKey("scan"))
                Servers.StartDatagram(int.Parse(opt["scan"]), dev.Module.Handle, dev.Module.AfterAnswer);
            if (opt.ContainsKey("dante"))
            {
                DanteModule dante = new DanteModule(dev);
                dante.Reset += relink;
                Servers.StartDatagram(int.Parse(opt["dante"]), dante.Handle, () => { });
            }
            if (opt.ContainsKey("usb"))
                Servers.StartUsb(dev, int.Parse(opt["usb"]));
            System.IO.Ports.SerialPort serial = null;
            if (opt.ContainsKey("serial"))
                serial = Servers.StartSerial(dev, opt["serial"], para.BaudRate);

            Console.WriteLine("READY");
            Console.Out.Flush();
            while (Console.In.ReadLine() != null)
            {
            }
            // closing the line ends the read that would keep the process alive
            if (serial != null)
                serial.Close();
            return 0;
        }
    }
}

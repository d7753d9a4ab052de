// Device stand-in (see Program.cs): the device in its Dante role, the peer of stubs/dante (the
// stand-in for Dante_API.dll), in that library's message format (see stubs/dante/dante.c).
using System;
using System.Text;
using DevOperate;

namespace DeviceStandIn
{
    /// <summary>
    /// Answers the browse with the device's name and the address of its control link, and keeps
    /// its Dante network settings: new ones are kept and answered at once, and applied (the
    /// module's address, the control link opened again on it) when the device is reset.
    /// </summary>
    public class DanteModule
    {
        readonly Device dev;
        /// <summary>The settings the device applies at its next reset.</summary>
        readonly NetDev next;
        public event Action Reset;

        public DanteModule(Device dev)
        {
            this.dev = dev;
            next = new NetDev(dev.Module.Para.IP, dev.Module.Para.MAC);
            Copy(dev.Module.Para, next);
        }

        static void Copy(NetDev from, NetDev to)
        {
            to.ipType = from.ipType;
            if (from.ipType != NetDev.IPType.Static)
                return;   // no DHCP server here: the address stays
            to.IP = from.IP;
            to.SubnetMask = from.SubnetMask;
            to.DNS = from.DNS;
            to.Gateway = from.Gateway;
        }

        public byte[] Handle(byte[] req)
        {
            string[] f = Encoding.UTF8.GetString(req).Split('\n');
            NetDev now = dev.Module.Para;
            if (f[0] == "BROWSE")
                return Answer("NAME", dev.Name, now.IP + ":" + now.PortNo);
            if (f.Length < 2 || f[1] != dev.Name)
                return null;
            switch (f[0])
            {
                case "INFO":
                    break;
                case "DHCP":
                    if (f.Length < 3)
                        return null;
                    next.ipType = f[2] == "1" ? NetDev.IPType.DHCP : NetDev.IPType.Static;
                    break;
                case "SET":
                    if (f.Length < 6)
                        return null;
                    next.ipType = NetDev.IPType.Static;
                    next.IP = f[2];
                    next.SubnetMask = f[3];
                    next.DNS = f[4];
                    next.Gateway = f[5];
                    break;
                case "RESET":
                    Copy(next, now);
                    if (Reset != null)
                        Reset();
                    return null;
                default:
                    return null;
            }
            return Answer("INFO", dev.Name, now.MAC.Replace('-', ':').ToLower(), next.ipType == NetDev.IPType.Static ? "1" : "0",
                next.IP, next.SubnetMask, next.DNS, next.Gateway);
        }

        static byte[] Answer(params string[] fields)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", fields));
        }
    }
}

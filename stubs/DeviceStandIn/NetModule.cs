// Device stand-in (see Program.cs): the device's network module (search and network settings).
using System;
using System.IO;
using System.Net;
using System.Text;
using DevOperate;

namespace DeviceStandIn
{
    /// <summary>
    /// The device's network module: answers the search, parameter and restart packets of
    /// DevOperate.ScanNetWorkDev / NetDev from its own settings, and applies new settings on
    /// restart (the device's links are opened again on the new address and port).
    /// </summary>
    public class NetModule
    {
        public NetDev Para;
        bool restart;
        public event Action Restarted;

        public NetModule(NetDev para)
        {
            Para = para;
        }

        public byte[] Handle(byte[] req)
        {
            if (req.Length < 3 || req[0] != 0xFF || req.Length < 3 + req[1])
                return null;
            byte cmd = req[2];
            if (cmd == ScanNetWorkDev.CMD_SEARCH)
            {
                byte[] data = new byte[10];
                IPAddress.Parse(Para.IP).GetAddressBytes().CopyTo(data, 0);
                NetDev.MacBytes(Para.MAC).CopyTo(data, 4);
                return NetDev.BuildPackage(cmd, data);
            }
            // every other packet names the module by its MAC
            if (req[1] < 6 || NetDev.MacString(req, 3) != Para.MAC)
                return null;
            using (BinaryReader br = new BinaryReader(new MemoryStream(req, 9, req.Length - 9)))
            {
                switch (cmd)
                {
                    case ScanNetWorkDev.CMD_GET_PARA:
                        using (MemoryStream ms = new MemoryStream())
                        {
                            ms.Write(NetDev.MacBytes(Para.MAC), 0, 6);
                            Para.WriteStandPara(ms);
                            Para.WritePortPara(ms);
                            byte[] name = new byte[16];
                            Encoding.ASCII.GetBytes(Para.DevName ?? "", 0, Math.Min(16, (Para.DevName ?? "").Length), name, 0);
                            ms.Write(name, 0, 16);
                            return NetDev.BuildPackage(cmd, ms.ToArray());
                        }
                    case ScanNetWorkDev.CMD_SET_STAND_PARA:
                        Para.ReadStandPara(br);
                        break;
                    case ScanNetWorkDev.CMD_SET_PORT_PARA:
                        Para.ReadPortPara(br);
                        break;
                    case ScanNetWorkDev.CMD_RESTART:
                        restart = true;
                        break;
                    default:
                        return null;
                }
            }
            return NetDev.BuildPackage(cmd, new byte[] { (byte)'K' });
        }

        /// <summary>Restarts the links after the restart packet has been answered.</summary>
        public void AfterAnswer()
        {
            if (!restart)
                return;
            restart = false;
            if (Restarted != null)
                Restarted();
        }
    }
}

using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DevOperate;
using Xunit;

namespace Tests.Transport
{
    /// <summary>
    /// Runs stubs/DeviceStandIn (built beside the tests) for one test on 127.0.0.1, and stops it.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly Process process;

        public StandIn(string args)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(StandIn).Assembly.Location), "DeviceStandIn.exe");
            // Under Mono the executable is run through the `mono` launcher, with its path quoted
            // as the first argument so a path with spaces stays one argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            process = Process.Start(psi);
            Assert.Equal("READY", process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            if (process.HasExited)
                return;
            process.StandardInput.Close();
            // Allows five seconds for an orderly exit after input closes, then kills the process.
            if (!process.WaitForExit(5000))
                process.Kill();
        }

        public static int FreeTcpPort()
        {
            // Port 0 lets the operating system choose an unused loopback port; the listener is
            // stopped straight away, so only the number is returned.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static int FreeUdpPort()
        {
            // The same port-0 trick for UDP; the `using` releases the socket before the number is
            // used.
            using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }
    }

    /// <summary>
    /// The program side: tables loaded, a fresh project, and the rows the discovery code
    /// (BiultNet.AddNetDevice / AddNewDevice in 001) makes.
    /// </summary>
    static class Rig
    {
        public static void NewProject(int portType)
        {
            // Tables are loaded only on the first call, because `DevListDt` stays non-null for the
            // rest of the test run.
            if (CSysMess.DevListDt == null)
                CSysMess.LoadTables();
            CSysMess.SystemSet.PortType = portType;
            CSysMess.ProMode = 0;
            DevHelper.InlitTable();
        }

        /// <summary>A discovered network device, before its device info is known.</summary>
        public static DataRow AddNetRow(string ip, int portType)
        {
            // Only guid, ip and PortType are set here; `AddDevice` fills the remaining columns of
            // this same row once the device-info reply names its model.
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = CCommon.BuiltNewKey();
            dr["ip"] = ip;
            dr["PortType"] = portType;
            CSysMess.ProjectDt.Rows.Add(dr);
            return dr;
        }

        /// <summary>The row made from a device-info reply, with its model's defaults.</summary>
        public static DataRow AddDevice(string key, BaseMode bm, ProDevInf inf, int portType)
        {
            // A network row added by `AddNetRow` is found by its guid and completed in place; any
            // other key gets a new row, which is added only after its columns are filled.
            DataRow[] rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
            DataRow dr = rows.Length > 0 ? rows[0] : CSysMess.ProjectDt.NewRow();
            dr["guid"] = key;
            dr["proid"] = inf.ProId;
            dr["addr1"] = inf.DevAddr1;
            dr["addr"] = inf.DevAddr;
            dr["cpuid"] = inf.CpuId.ToString();
            // Model, default-value and parameter tables are all indexed by the reported ProId,
            // while `ProInterface` is keyed by its string form, for example "7".
            dr["dt"] = CSysMess.ModuleDt[inf.ProId];
            dr["defdt"] = CSysMess.DefValueDt[inf.ProId];
            dr["defobj"] = CSysMess.ParamsDefMap[inf.ProId];
            dr["PortType"] = portType;
            if (rows.Length == 0)
                CSysMess.ProjectDt.Rows.Add(dr);
            DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[inf.ProId], CSysMess.DefValueDt[inf.ProId], dr, CSysMess.ProInterface[inf.ProId.ToString()]);
            // The device has just answered, so its data starts out online.
            mess.Online = true;
            mess.BaseMode = bm;
            mess.DevInf = inf;
            dr["mess"] = mess;
            return dr;
        }

        /// <summary>A device already known and online, without asking it.</summary>
        public static DataRow AddOnlineDevice(string ip, int portType)
        {
            ProDevInf inf = new ProDevInf();
            inf.ProId = 7;
            inf.CpuId = 1;
            inf.DevAddr = 1;
            DataRow dr = AddDevice(CCommon.BuiltNewKey(), new BaseMode(), inf, portType);
            dr["ip"] = ip;
            return dr;
        }

        public static void Until(Func<bool> done, int ms = 8000)
        {
            // Polls every 20 ms until `done` holds or the deadline passes; the final assertion
            // checks again, so a condition met right at the deadline still passes. With the
            // default 8000 ms that is at most about 400 polls.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
                Thread.Sleep(20);
            Assert.True(done());
        }

        /// <summary>
        /// One pass over a connected device, through the program's own send loop and
        /// DataReceive: found by its device info, names read, a gain written and read back, VU
        /// levels measured from that gain, offline once the stand-in stops.
        /// </summary>
        public static void FindReadWriteMonitor(StandIn dev, string key, int portType, Action broadcast)
        {
            ProDevInf found = null;
            BaseMode bm = null;
            string foundKey = null;
            // The handlers capture the reply into locals. `DataReceive`'s events are static, so
            // each handler is removed in the `finally` block and cannot fire in later tests.
            DataReceive.NewEvents onAdd = (k, b, inf) => { foundKey = k; bm = b; found = inf; };
            string name = null;
            DataReceive.ReadNameEvents onName = (k, n) => name = n.ToString();
            string vuKey = null;
            DataReceive.VuEvents onVu = k => vuKey = k;
            string offKey = null;
            DataReceive.AddDeviceEvents += onAdd;
            DataReceive.ReadNameEvent += onName;
            DataReceive.DspVuEvents += onVu;
            try
            {
                broadcast();
                Until(() => found != null);
                Assert.Equal(key, foundKey);
                Assert.Equal(7u, found.ProId);   // DA3044
                Assert.NotEqual(0u, found.CpuId);

                // network rows keep their guid; serial and USB devices get a row of their own
                bool net = portType == CSysMess.Prototype.TCP || portType == CSysMess.Prototype.UDP;
                // For example, a serial device reporting CPU id 1234 gets a row keyed "1234",
                // while a network device keeps the guid its row was given.
                DataRow dr = AddDevice(net ? foundKey : found.CpuId.ToString(), bm, found, portType);
                DevMess mess = (DevMess)dr["mess"];
                string guid = dr["guid"].ToString();
                // Each read request is built from the `DevMess` field it fills and queued under
                // the row's guid; the wait on the name covers all three requests.
                FrameBuild.EnqueueDevFrame(guid, FrameBuild.BuildFrame(dr, mess.HardwareVer, CFunIndex.CMD_VD_GETVERSION), false);
                FrameBuild.EnqueueDevFrame(guid, FrameBuild.BuildFrame(dr, mess.FactoryName, CFunIndex.CMD_VD_GETFACTORYNAME), false);
                FrameBuild.EnqueueDevFrame(guid, FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.CMD_VD_GETDEVNAME), false);
                Until(() => name == "Hall 1");
                Assert.Contains("DA3044", mess.HardwareVer.ToString());

                mess.GainList["In0"].Gain.Value = -6f;
                FrameBuild.UpdateAm(dr, mess.GainList["In0"]);
                // The local value is reset to 0 after the write is sent, so seeing -6 again can
                // only come from the device's reply to the read that follows.
                mess.GainList["In0"].Gain.Value = 0f;
                // This call alone must reach the device as a read request, because the next wait
                // depends on its reply.
                FrameBuild.BuildFrame(dr, mess.GainList["In0"], CFunIndex.PresetTotalInfo, false);
                Until(() => mess.GainList["In0"].Gain.Value == -6f);

                FrameBuild.BuildVuFrame(dr);
                Until(() => vuKey == guid);
                Assert.Equal(-26f, mess.DspVuList["In0"].DspVu.Level);   // -20 dB source through -6 dB
                Assert.Equal(-26f, mess.DspVuList["Out0"].DspVu.Level);  // In0 routed to Out0
                // In1's gain was left untouched, so it shows the plain -20 dB source level.
                Assert.Equal(-20f, mess.DspVuList["In1"].DspVu.Level);

                dev.Dispose();
                FrameBuild.EnqueueDevFrame(guid, FrameBuild.OnlineTest(dr));
                Until(() => !mess.Online, 12000);
            }
            finally
            {
                DataReceive.AddDeviceEvents -= onAdd;
                DataReceive.ReadNameEvent -= onName;
                DataReceive.DspVuEvents -= onVu;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using DevOperate;
using FirmwareUpdate;
using Tests.Transport;
using WpfApp.Operation;
using Xunit;

namespace Tests.Firmware
{
    /// <summary>
    /// Job 40: the firmware update (FirmwareUpdate.UsbUpdateFrm, as FrmFirmwareUpdate drives it)
    /// against the device stand-in over TCP.
    /// </summary>
    [Collection("Transport")]
    public class FirmwareTests
    {
        /// <summary>Runs OK() on a TCP device row and waits for the closing message.</summary>
        static UsbUpdateFrm Update(int port, byte[] bin, Dictionary<string, string> texts, out string shown)
        {
            Rig.NewProject(CSysMess.Prototype.TCP);
            DataRow dr = Rig.AddNetRow("127.0.0.1", CSysMess.Prototype.TCP);
            dr["proid"] = 7u;   // DA3044
            dr["addr"] = (ushort)1;
            dr["addr1"] = 1u;
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, bin);

            UsbUpdateFrm upd = new UsbUpdateFrm(null, Path.GetTempPath(), "5", texts);
            upd.ip = "127.0.0.1";
            upd.portNo = port;
            string text = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // No dialog is shown, so nothing blocks, and the worker thread wakes the waiting test
            // through done.
            upd.ShowMessage = (content, title, buttons, icon) => { text = content; done.Set(); return DialogResult.OK; };
            upd.BinPathText = file;
            upd.OK();
            // A 20-second bound makes a hang fail the test instead of stalling the run.
            Assert.True(done.WaitOne(20000));
            upd.Close();
            File.Delete(file);
            shown = text;
            return upd;
        }

        [Fact]
        public void FileReachesTheDeviceWholeAndTheBarEndsFull()
        {
            int port = StandIn.FreeTcpPort();
            string got = Path.GetTempFileName();
            File.Delete(got);
            // 256 × 5 + 77 = 1357 bytes, which is five full 256-byte parts plus one 77-byte part.
            // With a start and an end step, that gives the 8 the bar is expected to reach.
            byte[] bin = new byte[256 * 5 + 77];
            // A fixed seed gives the same content on every run.
            new Random(40).NextBytes(bin);
            List<double> bar = new List<double>();
            using (new StandIn("DA3044 --tcp " + port + " --fwfile \"" + got + "\""))
            {
                string shown;
                UsbUpdateFrm upd = Update(port, bin, new Dictionary<string, string>(), out shown);
                Assert.Equal("Firmware update completed.", upd.UpdateText);
                Assert.Equal(shown, upd.UpdateText);
                Assert.Equal(8, upd.BarMaximum);    // start, 6 parts, end
                Assert.Equal(1.0, upd.BarValue / upd.BarMaximum);
            }
            Assert.Equal(bin, File.ReadAllBytes(got));
            File.Delete(got);
        }

        [Fact]
        public void RefusedPartEndsInTheFailureMessage()
        {
            int port = StandIn.FreeTcpPort();
            using (new StandIn("DA3044 --tcp " + port + " --flash 1024"))
            {
                string shown;
                // Only the "Fail" text is supplied. Both UpdateText and the shown message must
                // start with it.
                Dictionary<string, string> texts = new Dictionary<string, string> { { "Fail", "升级失败" } };
                UsbUpdateFrm upd = Update(port, new byte[3000], texts, out shown);
                Assert.Equal("升级失败", upd.UpdateText);
                Assert.Equal("The device refused part 1.", upd.MessText);
                Assert.StartsWith("升级失败", shown);
                Assert.Equal(0, upd.BarValue);
            }
        }
    }

    /// <summary>Job 6 (UDP-Dante): the network cards offered and the saved choice.</summary>
    public class DanteConfigTests
    {
        [Fact]
        public void CardListAndSavedChoiceRoundTrip()
        {
            List<KeyValuePair<uint, NetworkInterface>> cards = DanteOpr.GetNetworkInterface().ToList();
            // Entry 0 has key 0 and a null card. Every later entry is a non-loopback card with a
            // nonzero key, and all keys are distinct.
            Assert.Equal(0u, cards[0].Key);
            Assert.Null(cards[0].Value);
            Assert.DoesNotContain(cards.Skip(1), c => c.Key == 0 || c.Value.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            Assert.Equal(cards.Count, cards.Select(c => c.Key).Distinct().Count());

            string cfg = Path.Combine(Application.StartupPath, "DanteConfig.ini");
            try
            {
                DanteOpr.NetworkInterfaceIndex0 = cards.Last().Key;
                DanteOpr.NetworkInterfaceIndex1 = 0;
                DanteOpr.SaveConfig();
                // The values are overwritten before loading, so the asserts can only pass if
                // LoadConfig reads back the saved values, including the zero.
                DanteOpr.NetworkInterfaceIndex0 = 99;
                DanteOpr.NetworkInterfaceIndex1 = 98;
                DanteOpr.LoadConfig();
                Assert.Equal(cards.Last().Key, DanteOpr.NetworkInterfaceIndex0);
                Assert.Equal(0u, DanteOpr.NetworkInterfaceIndex1);
            }
            finally
            {
                File.Delete(cfg);
            }
        }
    }
}

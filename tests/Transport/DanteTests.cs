using System;
using WpfApp.Operation;
using Xunit;

namespace Tests.Transport
{
    /// <summary>
    /// Job 13 for a Dante device (FrmDeviceManage / FrmNetSetting): its settings read through
    /// DanteOpr's callback, a static address set, the device reset, the settings read back.
    /// Dante_API is stubs/dante, pointed at the device stand-in.
    /// </summary>
    public class DanteTests
    {
        [Fact]
        public void DanteDeviceSettingsAreReadSetAndAppliedOnReset()
        {
            int udpPort = StandIn.FreeUdpPort();
            int dantePort = StandIn.FreeUdpPort();
            Environment.SetEnvironmentVariable("DANTE_API_ADDRESS", "127.0.0.1:" + dantePort);
            int answers = 0;
            Action onAnswer = () => answers++;
            DanteOpr.DanteCallbackEvnet += onAnswer;
            using (new StandIn("DA3022B --udp " + udpPort + " --dante " + dantePort + " --name Stage --mac 02-00-00-00-22-B1"))
            {
                try
                {
                    DanteOpr.StartListener("Stage");
                    DanteOpr.GetInformation("Stage");
                    Rig.Until(() => answers == 1);
                    Assert.Equal("02:00:00:00:22:b1", DanteOpr.GetMAC());
                    Assert.True(DanteOpr.GetStatic());
                    Assert.Equal("127.0.0.1", DanteOpr.GetIP());
                    Assert.Equal("255.0.0.0", DanteOpr.GetMask());

                    // answered with what the device will apply, as the set handlers read it
                    DanteOpr.SetInformation("Stage", "127.0.0.3", "255.255.0.0", "8.8.8.8", "127.0.0.254");
                    Rig.Until(() => answers == 2);
                    Assert.Equal("127.0.0.3", DanteOpr.GetIP());

                    DanteOpr.SysReset("Stage");
                    DanteOpr.GetInformation("Stage");
                    Rig.Until(() => answers == 3);
                    Assert.True(DanteOpr.GetStatic());
                    Assert.Equal("127.0.0.3", DanteOpr.GetIP());
                    Assert.Equal("255.255.0.0", DanteOpr.GetMask());
                    Assert.Equal("8.8.8.8", DanteOpr.GetDNS());
                    Assert.Equal("127.0.0.254", DanteOpr.GetGateway());
                }
                finally
                {
                    DanteOpr.DanteCallbackEvnet -= onAnswer;
                    DanteOpr.StopListener();
                }
            }
        }
    }
}

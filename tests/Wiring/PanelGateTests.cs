using System.Collections.Generic;
using System.Data;
using DevOperate;
using Xunit;

namespace Tests.Wiring
{
    /// <summary>
    /// MainWindow shows the standard panels for DF45 / DF45120 and the DIF440 panels for DIF440
    /// (MainWindow.xaml.cs, CurDeviceChanged); AFC and auto-mix only when the device has those
    /// modules. Each panel's OnDeviceChanged initialises only for the DevInterface members it
    /// names. For every model, a panel that is shown must accept the model's interface.
    /// </summary>
    public class PanelGateTests
    {
        static PanelGateTests()
        {
            CSysMess.LoadTables();
        }

        [Theory]
        [MemberData(nameof(ModelData.ModelDataTests.Models), MemberType = typeof(ModelData.ModelDataTests))]
        public void EachPanelShownForAModelInitialisesForIt(string model)
        {
            uint proid = (uint)CSysMess.DevListDt.Select("devname='" + model + "'")[0]["proid"];
            DevInterface itfc = CSysMess.ProInterface[proid.ToString()];
            DevHelper.InlitTable();
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["proid"] = proid;
            DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[proid], CSysMess.DefValueDt[proid], dr, itfc);

            // DeviceItem's selection colours are keyed by these four
            Assert.Contains(itfc, new[] { DevInterface.InterDsp, DevInterface.InterYMZ, DevInterface.InterDanta, DevInterface.InterCOM });
            // DeviceItem's DIF440 branches (InterDsp) mirror MainWindow's
            Assert.Equal(itfc == DevInterface.DIF440, itfc == DevInterface.InterDsp);
            if (itfc == DevInterface.DIF440) return;

            Assert.Contains(itfc, new[] { DevInterface.DF45, DevInterface.DF45120 });
            Assert.Contains(itfc, new[] { DevInterface.DAP, DevInterface.DAP2 });                // FrmInput
            Assert.Contains(itfc, new[] { DevInterface.Tcp, DevInterface.Udp });                 // FrmNoiseGate
            Assert.Contains(itfc, new[] { DevInterface.NetSACN, DevInterface.FatSAP });          // FrmEQ
            Assert.Contains(itfc, new[] { DevInterface.First, DevInterface.Second });            // FrmDelay
            Assert.Contains(itfc, new[] { DevInterface.Eth, DevInterface.J2 });                  // FrmMatrixMix
            Assert.Contains(itfc, new[] { DevInterface.Connect485, DevInterface.Connect488 });   // FrmComp
            Assert.Contains(itfc, new[] { DevInterface.UDPLink, DevInterface.ModbusTCP });       // FrmLimit, FrmOutput
            Assert.Contains(itfc, new[] { DevInterface.Converter, DevInterface.Driver });        // GainControl
            // MainWindow shows AFC / auto-mix by module; FrmAFC / FrmAutoMix name one member each
            Assert.Equal(mess.FeedBackList != null && mess.FeedBackList.Count > 0, itfc == DevInterface.LB42Interface);
            Assert.Equal(mess.AutoMixOut != null, itfc == DevInterface.AutoMix);
            // the strip's quick button: AFC for Converter, expander for Driver
            Assert.True(itfc == DevInterface.Converter ? mess.FeedBackList.Count > 0 : mess.ExtendList.Count > 0);
        }
    }
}

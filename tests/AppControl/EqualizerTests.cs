using System.Collections.Generic;
using AppControl;
using Xunit;

namespace Tests.AppControl
{
    /// <summary>
    /// 001 hosts AppControl.MyEqualizer: device EQ values come in through SetEq / SetOtherEq, and the
    /// home page redraws a channel's thumbnail when MyEqualizer.ModList marks it changed.
    /// </summary>
    [Collection("WinForms")]
    public class EqualizerTests
    {
        [Fact]
        public void DeviceEqValuesAreStoredAndMarkTheChannelChanged()
        {
            using (MyEqualizer eq = new MyEqualizer())
            {
                eq.VisibleList = new Dictionary<string, bool> { { "EqT1", true }, { "EqT2", true } };
                eq.CurChannel = "EqT1";
                eq.PeqCount = 5;
                Assert.Equal(5, eq.EqItems.Count);
                Assert.True(MyEqualizer.ModList["EqT1"] && MyEqualizer.ModList["EqT2"]);

                // current channel: the band's point takes the values
                eq.SetEq(2, 1, 1000.4f, -3.5f, 2f, 1);
                EqItem item = eq.EqItems[2];
                Assert.Equal(new object[] { 1000u, -3.5f, 2f, (byte)1, (byte)1 }, new object[] { item.Fc, item.Gain, item.Q, item.Type, item.Bypass });

                // other channel: only a real change marks it
                eq.SetOtherEq("EqT2", 2, 0, 500f, 1f, 1f, 0);
                MyEqualizer.ModList["EqT2"] = false;
                eq.SetOtherEq("EqT2", 2, 0, 500f, 1f, 1f, 0);
                Assert.False(MyEqualizer.ModList["EqT2"]);
                eq.SetOtherEq("EqT2", 2, 0, 500f, 1.5f, 1f, 0);
                Assert.True(MyEqualizer.ModList["EqT2"]);

                // the next device has one more channel, whose points are not made yet
                eq.VisibleList = new Dictionary<string, bool> { { "EqT1", true }, { "EqT2", true }, { "EqT3", true } };
                eq.AllVisible = false;
                Assert.DoesNotContain(eq.EqItems, i => i.Visible);
            }
        }

        /// <summary>
        /// MyTextBar's EQ thumbnail, MyEqIcon, hands its band list to filter.dll with PeqCount as
        /// its length.
        /// </summary>
        [Fact]
        public void EqIconBandCountNeverExceedsItsBandList()
        {
            using (MyEqIcon icon = new MyEqIcon())
            {
                icon.PeqCount = 10;
                icon.PeqCount = 40;
                Assert.Equal(icon.PeqList.Length, icon.PeqCount);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using AppControl;
using Xunit;

namespace Tests.Filter
{
    /// <summary>
    /// The EQ curve of AppControl.MyEqualizer, set up and drawn the way WpfApp's FrmEQ and
    /// Control.MyEqualizer do it; the curve comes from filter.dll (stubs/filter under Mono).
    /// </summary>
    public class EqualizerCurveTests
    {
        const string Chan = "In0";

        /// <summary>
        /// One channel, one band, as FrmEQ.OnDeviceChanged and InitiEq set it.
        /// HPF type names BW12, BW24 with the type values 0 and 3.
        /// </summary>
        static MyEqualizer NewEq()
        {
            MyEqualizer eq = new MyEqualizer();
            eq.MaxGain = 15;
            eq.MaxTickGain = 18;
            eq.MinGain = -15;
            eq.MinTickGain = -18;
            eq.TableBottom = 20F;
            eq.TableLeft = 35F;
            eq.TableRight = 35F;
            eq.TableTop = 20F;
            eq.EqType = true;
            eq.Size = new Size(809, 234);
            eq.VisibleList = new Dictionary<string, bool> { { Chan, true } };
            eq.CurChannel = Chan;
            eq.LineColorList = new Dictionary<string, Color> { { Chan, Color.Red } };
            eq.CallSizeChanged();
            eq.HpfTypeValueList = new byte[] { 0, 3 };
            eq.PeqCount = 1;
            return eq;
        }

        /// <summary>Draws the control (as Control.MyEqualizer.Redraw) and returns the curve.</summary>
        static float[] Curve(MyEqualizer eq)
        {
            using (Bitmap bmp = new Bitmap(eq.Width, eq.Height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                eq.PaintToGraphics(g);
            }
            return MyEqualizer.OutList[Chan];
        }

        /// <summary>Pixel column of a frequency on the control's axis (10 Hz at column 0).</summary>
        static int Px(MyEqualizer eq, double hz)
        {
            return (int)Math.Round((Math.Log10(hz) - 1) * eq.OffsetX);
        }

        [Fact]
        public void PeakingBand_RaisesItsCentreOnly()
        {
            MyEqualizer eq = NewEq();
            eq.SetHlp(Chan, "L", 22000, 0, 1);
            eq.SetHlp(Chan, "H", 20, 0, 1);
            eq.SetEq(0, 0, 1000, 6, 1.41f, 0);

            float[] y = Curve(eq);

            Assert.InRange(y[Px(eq, 1000)], 5.8f, 6.1f);
            Assert.InRange(y[Px(eq, 10)], -0.1f, 0.1f);
        }

        [Fact]
        public void BypassedBand_GivesFlatCurve()
        {
            MyEqualizer eq = NewEq();
            eq.SetHlp(Chan, "L", 22000, 0, 1);
            eq.SetHlp(Chan, "H", 20, 0, 1);
            eq.SetEq(0, 0, 1000, 6, 1.41f, 1);

            float[] y = Curve(eq);

            Assert.All(y, v => Assert.InRange(v, -0.01f, 0.01f));
        }

        /// <summary>
        /// The HPF's Type is a position in the type list; the control passes that type's value,
        /// and the value sets the slope: 12 or 24 dB per octave.
        /// </summary>
        [Theory]
        [InlineData(0, -24f)]
        [InlineData(1, -48f)]
        public void HighPass_AttenuatesBelowCornerBySlopeOfItsType(byte typePos, float dbTwoOctavesBelow)
        {
            MyEqualizer eq = NewEq();
            eq.SetEq(0, 0, 1000, 0, 1, 0);
            eq.SetHlp(Chan, "L", 22000, 0, 1);
            eq.SetHlp(Chan, "H", 800, typePos, 0);

            float[] y = Curve(eq);

            Assert.InRange(y[Px(eq, 200)], dbTwoOctavesBelow - 1.5f, dbTwoOctavesBelow + 1.5f);
            Assert.InRange(y[Px(eq, 8000)], -0.2f, 0.1f);
        }
    }
}

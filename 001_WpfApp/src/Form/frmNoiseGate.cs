/*
 * Noise-gate editor form for the selected input channel. It finds its template parts, binds
 * DataContext to that channel's RmsDrc, and redraws a transfer-curve chart from the threshold.
 * When a slider changes, the new value is copied to every channel linked to the current one on
 * this device. The same change is then applied to that channel on every network-linked device, and
 * each changed object is passed to FrameBuild.UpdateAm. Bypass toggling follows the same linking
 * path. On a device change over TCP or UDP, the form reads the gate's parameter limits from the
 * device definitions. Dragging a chart point sets the threshold, and commits are throttled to one
 * per 100 ms.
 */
using DevOperate;
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using WpfApp.Control;

namespace WpfApp.Form
{
    /// <summary>
    /// frmNoiseGate.xaml 的交互逻辑
    /// </summary>
    public partial class FrmNoiseGate : FrmBase
    {
        static FrmNoiseGate()
        {
        }

        /// <summary>
        /// Template parts are looked up lazily and cached once found; they resolve only after
        /// ApplyTemplate has run.
        /// </summary>
        private MyGrid myGrid
        {
            get { return _myGrid == null ? (_myGrid = Template.FindName("myGrid", this) as MyGrid) : _myGrid; }
        }
        private SelectableButton btnNGEnabled
        {
            get { return _btnNGEnabled == null ? (_btnNGEnabled = Template.FindName("btnNGEnabled", this) as SelectableButton) : _btnNGEnabled; }
        }
        private TextSlider sliderThrd
        {
            get { return _sliderThrd == null ? (_sliderThrd = Template.FindName("sliderThrd", this) as TextSlider) : _sliderThrd; }
        }
        private TextSlider sliderRelease
        {
            get { return _sliderRelease == null ? (_sliderRelease = Template.FindName("sliderRelease", this) as TextSlider) : _sliderRelease; }
        }
        private TextSlider sliderAttack
        {
            get { return _sliderAttack == null ? (_sliderAttack = Template.FindName("sliderAttack", this) as TextSlider) : _sliderAttack; }
        }
        private Grid gridComp
        {
            get { return _gridComp == null ? (_gridComp = Template.FindName("gridComp", this) as Grid) : _gridComp; }
        }
        private Grid gridLimit
        {
            get { return _gridLimit == null ? (_gridLimit = Template.FindName("gridLimit", this) as Grid) : _gridLimit; }
        }
        private Chart chart
        {
            get { return _chart == null ? (_chart = Template.FindName("chart", this) as Chart) : _chart; }
        }

        private SelectableButton _btnNGEnabled = null;

        private TextSlider _sliderThrd = null;
        private TextSlider _sliderRelease = null;
        private TextSlider _sliderAttack = null;
        private Chart _chart = null;
        private Grid _gridComp = null;
        private Grid _gridLimit = null;
        private MyGrid _myGrid = null;

        /// <summary>
        /// Time of the last committed threshold update during a chart drag, used for the 100 ms
        /// throttle in chart_PointMoved.
        /// </summary>
        private DateTime lastTime = DateTime.Now;

        public FrmNoiseGate()
        {
            // ApplyTemplate runs before the handlers are attached, because the part properties
            // below depend on the template's named elements.
            InitializeComponent();
            this.ApplyTemplate();

            sliderAttack.SliderValueChanged += SliderAttack_SliderValueChanged;
            sliderRelease.SliderValueChanged += SliderRelease_SliderValueChanged;
            sliderThrd.SliderValueChanged += SliderThrd_SliderValueChanged;
            btnNGEnabled.Click += BtnNGEnabled_Click;




        }

        /// <summary>
        /// Acts only when the bypass list has an entry for the current input channel. It passes 1
        /// when the button is selected and 0 otherwise, with channel linking turned on.
        /// </summary>
        private void BtnNGEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.NgBypassList.ContainsKey(InChannel))
            {
                SetNGBypass(InChannel, (uint)(btnNGEnabled.IsSelected ? 1 : 0), true);
            }
        }


        /// <summary>
        /// Applies a threshold change across linked channels and devices. drs holds the
        /// network-linked device rows and cns the channels linked to InChannel on this device.
        /// </summary>
        private void SliderThrd_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                ResetButton();
                ResetLine();
                DataRow[] drs = FrameBuild.IsNetLink(CurRow, "In", "NG", "Thrd");
                string[] cns = FrameBuild.IsLink(CurRow, InChannel, "In", "NG", "Thrd");

                foreach (string chn in cns)
                {
                    // rm must hold the value from before this change. Other channels are cloned
                    // before they are overwritten, and the current channel's clone gets the
                    // slider's old value. CompareAndLinkObj is then given that snapshot for the
                    // remote devices.
                    RmsDrc rm = (RmsDrc)CurMess.NoiseGateList[chn].RmsDrc.Clone();
                    if (chn != InChannel)
                        CurMess.NoiseGateList[chn].RmsDrc.Thrd = CurMess.NoiseGateList[InChannel].RmsDrc.Thrd;
                    else
                    {
                        rm.Thrd = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.NoiseGateList[chn]);
                    // Only the threshold changes the home page's gate line, so only this handler
                    // and SetNGBypass redraw it.
                    MainWindow.Form.homePage.ResetNGLine(chn, CurMess.NoiseGateList[chn].RmsDrc.Thrd, chart.MinValue, chart.MaxValue, CurMess.NgBypassList[chn].Bypass.BpValue == 0);

                    foreach (DataRow dr in drs)
                    {
                        DevMess ldm = dr["mess"] as DevMess;
                        // Skips the current device's own row, which was already updated above.
                        // Remote values are clamped to the slider's range after linking.
                        if (dr["guid"] != CurRow["guid"])
                        {
                            CurMess.NoiseGateList[chn].RmsDrc.CompareAndLinkObj(rm, ldm.NoiseGateList[chn].RmsDrc, "Thrd");
                            ldm.NoiseGateList[chn].RmsDrc.Thrd = (float)FrameBuild.LimitValue(ldm.NoiseGateList[chn].RmsDrc.Thrd, sliderThrd.Minimum, sliderThrd.Maximum);
                            FrameBuild.UpdateAm(dr, ldm.NoiseGateList[chn]);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Same propagation as the threshold handler, for Release, cast to uint, and without a home
        /// page redraw.
        /// </summary>
        private void SliderRelease_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                ResetButton();
                ResetLine();
                DataRow[] drs = FrameBuild.IsNetLink(CurRow, "In", "NG", "Release");
                string[] cns = FrameBuild.IsLink(CurRow, InChannel, "In", "NG", "Release");
                foreach (string chn in cns)
                {

                    RmsDrc rm = (RmsDrc)CurMess.NoiseGateList[chn].RmsDrc.Clone();
                    if (chn != InChannel)
                        CurMess.NoiseGateList[chn].RmsDrc.Release = CurMess.NoiseGateList[InChannel].RmsDrc.Release;
                    else
                    {
                        rm.Release = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.NoiseGateList[chn]);
                    foreach (DataRow dr in drs)
                    {
                        DevMess ldm = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            CurMess.NoiseGateList[chn].RmsDrc.CompareAndLinkObj(rm, ldm.NoiseGateList[chn].RmsDrc, "Release");
                            ldm.NoiseGateList[chn].RmsDrc.Release = (uint)FrameBuild.LimitValue(ldm.NoiseGateList[chn].RmsDrc.Release, sliderRelease.Minimum, sliderRelease.Maximum);
                            FrameBuild.UpdateAm(dr, ldm.NoiseGateList[chn]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same propagation as the threshold handler, for Attack, cast to uint, and without a home
        /// page redraw.
        /// </summary>
        private void SliderAttack_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                ResetButton();
                ResetLine();
                DataRow[] drs = FrameBuild.IsNetLink(CurRow, "In", "NG", "Attack");
                string[] cns = FrameBuild.IsLink(CurRow, InChannel, "In", "NG", "Attack");
                foreach (string chn in cns)
                {
                    RmsDrc rm = (RmsDrc)CurMess.NoiseGateList[chn].RmsDrc.Clone();
                    if (chn != InChannel)
                        CurMess.NoiseGateList[chn].RmsDrc.Attack = CurMess.NoiseGateList[InChannel].RmsDrc.Attack;
                    else
                    {
                        rm.Attack = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.NoiseGateList[chn]);
                    foreach (DataRow dr in drs)
                    {
                        DevMess ldm = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            CurMess.NoiseGateList[chn].RmsDrc.CompareAndLinkObj(rm, ldm.NoiseGateList[chn].RmsDrc, "Attack");
                            ldm.NoiseGateList[chn].RmsDrc.Attack = (uint)FrameBuild.LimitValue(ldm.NoiseGateList[chn].RmsDrc.Attack, sliderAttack.Minimum, sliderAttack.Maximum);
                            FrameBuild.UpdateAm(dr, ldm.NoiseGateList[chn]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Parameter limits are applied only when the current interface is TCP or UDP; other
        /// interfaces keep the existing ranges.
        /// </summary>
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            if (!(CSysMess.CurInterface == DevInterface.Tcp || CSysMess.CurInterface == DevInterface.Udp))
                return;
            if (this.CurRow != null)
            {
                List<ParamsDefine> l = (dr["defobj"] as List<ParamsDefine>);
                // Keeps only the definitions for the noise-gate module on input channels. Thrd
                // sets the chart's value range and redraws every channel's home page line; Release
                // and Attack set their slider's bounds and step.
                List<ParamsDefine> ls = l.FindAll(d => d.module == "NG" && d.chntype == "In");

                foreach (ParamsDefine p in ls)
                {
                    switch (p.parmname)
                    {
                        case "Thrd":
                            chart.MaxValue = p.maxvalue;
                            chart.MinValue = p.minvalue;
                            foreach (KeyValuePair<string, ProRmsDrc> cnt in mess.NoiseGateList)
                            {
                                MainWindow.Form.homePage.ResetNGLine(cnt.Key, cnt.Value.RmsDrc.Thrd, p.minvalue, p.maxvalue, mess.NgBypassList[cnt.Key].Bypass.BpValue == 0);
                            }
                            break;
                        case "Release":
                            sliderRelease.Maximum = p.maxvalue;
                            sliderRelease.Minimum = p.minvalue;
                            sliderRelease.Step = p.step;
                            break;
                        case "Attack":
                            sliderAttack.Maximum = p.maxvalue;
                            sliderAttack.Minimum = p.minvalue;
                            sliderAttack.Step = p.step;
                            break;
                        default:
                            break;
                    }
                }
                // Rebinds to the current channel's gate settings after the limits change, then
                // refreshes the button and the curve.
                this.DataContext = CurMess.NoiseGateList[InChannel].RmsDrc;
                ResetButton();
                ResetLine();

            }
        }

        protected override void OnInChannelChanged()
        {
            base.OnInChannelChanged();
            if (this.CurRow != null)
            {
                // Clearing DataContext first forces every binding to re-read, even if the same
                // object is assigned again.
                this.DataContext = null;
                this.DataContext = CurMess.NoiseGateList[InChannel].RmsDrc;
                ResetButton();
                ResetLine();

            }
        }

        /// <summary>
        /// Selected means the gate is active, that is BpValue 0. The title bar's Channel is also
        /// set to the input's display name.
        /// </summary>
        public void ResetButton()
        {
            if (this.CurRow != null)
            {
                btnNGEnabled.IsSelected = (CurMess.NgBypassList[InChannel].Bypass.BpValue == 0);
                myGrid.Channel = CurMess.InputNames[InChannel];
            }
        }

        /// <summary>
        /// Maps the threshold onto the chart's 500-unit square. For example, with a range of -90 to
        /// 0 and a threshold of -45, tposy is 45 × 500 / 90 = 250. When enabled, the curve is
        /// (0,250) to (250,250) to (500,500); when disabled, it is the straight diagonal from (0,0)
        /// to (500,500).
        /// </summary>
        public void ResetLine()
        {
            double tposy = (sliderThrd.Value - chart.MinValue) * (500.0 / (chart.MaxValue - chart.MinValue));


            Point[] ps = new Point[btnNGEnabled.IsSelected ? 3 : 2];
            if (btnNGEnabled.IsSelected)
            {
                ps[0] = new Point(0, tposy);
                ps[1] = new Point(tposy, tposy);
                ps[2] = new Point(500, 500);
            }
            else
            {
                ps[0] = new Point(0, 0);
                ps[1] = new Point(500, 500);
            }
            chart.Points = new PointCollection(ps);

        }
        /// <summary>
        /// Sets the bypass for inchannel. With chanLink true, the change spreads to its linked
        /// channels; otherwise only inchannel is changed.
        /// </summary>
        public void SetNGBypass(string inchannel, uint val, bool chanLink = true)
        {
            CurMess.NgBypassList[inchannel].Bypass.BpValue = val;
            DataRow[] drs = FrameBuild.IsNetLink(CurRow, "In", "NG", "ByPass");
            string[] cns = null;
            if (chanLink)
                cns = FrameBuild.IsLink(CurRow, inchannel, "In", "NG", "ByPass");
            else
                cns = new string[] { inchannel };
            foreach (string chn in cns)
            {
                Bypass rm = (Bypass)CurMess.NgBypassList[chn].Bypass.Clone();
                // Other channels receive a clone of inchannel's whole Bypass. For inchannel
                // itself, rm is set to 1 - val, which for 0 or 1 is the state before the change
                // and is what the remote devices are compared against.
                if (chn != inchannel)
                    CurMess.NgBypassList[chn].Bypass = (Bypass)CurMess.NgBypassList[inchannel].Bypass.Clone();
                else
                {
                    rm.BpValue = 1 - val;
                }
                FrameBuild.UpdateAm(CurRow, CurMess.NgBypassList[chn]);
                MainWindow.Form.homePage.ResetNGLine(chn, CurMess.NoiseGateList[chn].RmsDrc.Thrd, chart.MinValue, chart.MaxValue, CurMess.NgBypassList[chn].Bypass.BpValue == 0);
                foreach (DataRow dr in drs)
                {
                    DevMess ldm = dr["mess"] as DevMess;
                    if (dr["guid"] != CurRow["guid"])
                    {
                        CurMess.NgBypassList[chn].Bypass.CompareAndLinkObj(rm, ldm.NgBypassList[chn].Bypass);
                        FrameBuild.UpdateAm(dr, ldm.NgBypassList[chn]);
                    }
                }
                // The UI is refreshed only for the channel this form is currently showing, which
                // may differ from inchannel.
                if (chn == InChannel)
                {
                    ResetButton();
                    ResetLine();
                }
            }

            // The main window's gain refresh runs only for linked changes.
            if (chanLink)
                MainWindow.Form.UpdateGain();
        }
        /// <summary>
        /// Inverse of the mapping in ResetLine. For a range of -90 to 0, y = 250 gives -90 + 250 /
        /// (500 / 90) = -45. The value is committed through UpdateValue at once when update is
        /// true, or at most once per 100 ms otherwise; between commits only the curve is redrawn.
        /// </summary>
        private void chart_PointMoved(int idx, System.Windows.Point pos, bool update)
        {
            double height = pos.Y;
            double val = chart.MinValue + (height) / (500.0 / (chart.MaxValue - chart.MinValue));
            sliderThrd.Value = (float)val;
            DateTime t = DateTime.Now;
            if (update || (t - lastTime).TotalMilliseconds >= 100)
            {
                sliderThrd.UpdateValue();
                lastTime = t;
            }
            else
                ResetLine();
        }

        /// <summary>
        /// Same refresh as OnInChannelChanged but without the CurRow check, so a current device
        /// must already be selected.
        /// </summary>
        internal void UpdateRmsDrc()
        {
            this.DataContext = null;
            this.DataContext = CurMess.NoiseGateList[InChannel].RmsDrc;
            ResetButton();
            ResetLine();
        }
    }
}

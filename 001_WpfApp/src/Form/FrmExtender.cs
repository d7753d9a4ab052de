/*
 * Edits the expander dynamics of the selected input channel: threshold, ratio, knee, attack and
 * release sliders, an enable button and a chart of the transfer curve. Every slider handler takes
 * the same path. It fetches the linked device rows and the channels linked to the current one. It
 * copies the new value from the current channel to the linked channels and sends each entry with
 * FrameBuild.UpdateAm. It then mirrors the change onto the linked devices with CompareAndLinkObj,
 * clamped to the slider's range, and redraws with ResetLine. OnDeviceChanged loads ranges and
 * steps from the device's parameter definitions and binds the grid to the channel's RmsDrc.
 * Dragging chart points writes back into the threshold or ratio slider.
 */
using AppHelper;
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmExtender.xaml 的交互逻辑
    /// </summary>
    public partial class FrmExtender : WpfApp.Form.FrmBase
    {
        /// <summary>
        /// Each part is looked up by name in the applied control template on first use and cached
        /// in its backing field; a null result is looked up again on the next access.
        /// </summary>
        private SelectableButton btnCompEnable
        {
            get
            {
                if (_btnCompEnable == null) _btnCompEnable = this.Template.FindName("btnCompEnable", this) as SelectableButton;
                return _btnCompEnable;
            }
        }
        private TextSlider sliderComp
        {
            get
            {
                if (_sliderComp == null) _sliderComp = this.Template.FindName("sliderComp", this) as TextSlider;
                return _sliderComp;
            }
        }
        private TextSlider sliderRatio
        {
            get
            {
                if (_sliderRatio == null) _sliderRatio = this.Template.FindName("sliderRatio", this) as TextSlider;
                return _sliderRatio;
            }
        }
        private TextSlider sliderKnee
        {
            get
            {
                if (_sliderKnee == null) _sliderKnee = this.Template.FindName("sliderKnee", this) as TextSlider;
                return _sliderKnee;
            }
        }
        private TextSlider sliderCompRelease
        {
            get
            {
                if (_sliderCompRelease == null) _sliderCompRelease = this.Template.FindName("sliderCompRelease", this) as TextSlider;
                return _sliderCompRelease;
            }
        }
        private TextSlider sliderAttack
        {
            get
            {
                if (_sliderAttack == null) _sliderAttack = this.Template.FindName("sliderAttack", this) as TextSlider;
                return _sliderAttack;
            }
        }
        private WpfApp.Control.Chart chart
        {
            get
            {
                if (_chart == null) _chart = this.Template.FindName("chart", this) as WpfApp.Control.Chart;
                return _chart;
            }
        }
        private Grid gridComp
        {
            get
            {
                if (_gridComp == null) _gridComp = this.Template.FindName("gridComp", this) as Grid;
                return _gridComp;
            }
        }
        MyGrid myGrid
        {
            get
            {
                if (_myGrid == null) _myGrid = this.Template.FindName("myGrid", this) as MyGrid;
                return _myGrid;
            }
        }

        /// <summary>
        /// Backing caches for the template parts above; null means the part has not been found yet.
        /// </summary>
        private SelectableButton _btnCompEnable = null;
        private TextSlider _sliderComp = null;
        private TextSlider _sliderRatio = null;
        private TextSlider _sliderKnee = null;
        private TextSlider _sliderCompRelease = null;
        private TextSlider _sliderAttack = null;
        private WpfApp.Control.Chart _chart = null;
        private Grid _gridComp = null;
        private MyGrid _myGrid = null;

        public FrmExtender()
        {
            InitializeComponent();
            // ApplyTemplate must run before ResetLine and the subscriptions, which reach the
            // sliders, button and chart through the template lookups.
            this.ApplyTemplate();
            // The first curve is drawn before any handler is attached, so this initial draw sends
            // nothing to a device.
            ResetLine();
            sliderComp.SliderValueChanged += SliderComp_SliderValueChanged;
            sliderRatio.SliderValueChanged += SliderRatio_SliderValueChanged;
            sliderCompRelease.SliderValueChanged += SliderCompRelease_SliderValueChanged;
            sliderAttack.SliderValueChanged += SliderAttack_SliderValueChanged;
            sliderKnee.SliderValueChanged += SliderKnee_SliderValueChanged;
        }

        /// <summary>
        /// Propagates a knee change. IsNetLink gives the device rows linked for Knee, and IsLink
        /// gives the input channels linked to the current one. If the current channel is among
        /// them, the else branch below handles it.
        /// </summary>
        private void SliderKnee_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.CurRow != null)
            {
                DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "Knee");
                string[] InChannels = FrameBuild.IsLink(CurRow, InChannel, "In", "EXTENDER", "Knee");

                foreach (string ch in InChannels)
                {
                    // The snapshot is taken before any write so CompareAndLinkObj can compare
                    // against the state before this change.
                    RmsDrc oldval = this.CurMess.ExtendList[ch].RmsDrc.Clone() as RmsDrc;
                    // Linked channels copy the current channel's Knee, which already holds the new
                    // setting because it is the source of the copy.
                    if (ch != InChannel)
                        this.CurMess.ExtendList[ch].RmsDrc.Knee = CurMess.ExtendList[InChannel].RmsDrc.Knee;
                    else
                    {
                        // The current channel's model already carries the new value, so its
                        // snapshot is put back to the slider's previous value.
                        oldval.Knee = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendList[ch]);
                    // The home page curve takes ratio, threshold and knee; the ratio, threshold,
                    // knee and bypass paths refresh it, while the attack and release handlers do
                    // not.
                    MainWindow.Form.homePage.ResetExtendLine(ch, CurMess.ExtendList[ch].RmsDrc.Ratio, CurMess.ExtendList[ch].RmsDrc.Thrd, CurMess.ExtendList[ch].RmsDrc.Knee, chart.MinValue, chart.MaxValue, this.CurMess.ExtendBypassList[ch].Bypass.BpValue == 0);
                    foreach (DataRow dr in netlinks)
                    {
                        DevMess mess = dr["mess"] as DevMess;
                        // Rows of the current device are skipped, since its entry was already sent
                        // above.
                        if (dr["guid"] != CurRow["guid"])
                        {
                            // The other device's entry is linked from the snapshot and then
                            // clamped to this slider's Minimum and Maximum before it is sent.
                            this.CurMess.ExtendList[ch].RmsDrc.CompareAndLinkObj(oldval, mess.ExtendList[ch].RmsDrc, "Knee");
                            mess.ExtendList[ch].RmsDrc.Knee = (uint)FrameBuild.LimitValue(mess.ExtendList[ch].RmsDrc.Knee, sliderKnee.Minimum, sliderKnee.Maximum);
                            FrameBuild.UpdateAm(dr, mess.ExtendList[ch]);
                        }
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// The same propagation as the knee handler, applied to Attack, with no home page refresh.
        /// </summary>
        private void SliderAttack_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.CurRow != null)
            {
                DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "Attack");
                string[] InChannels = FrameBuild.IsLink(CurRow, InChannel, "In", "EXTENDER", "Attack");

                foreach (string ch in InChannels)
                {
                    RmsDrc oldval = this.CurMess.ExtendList[ch].RmsDrc.Clone() as RmsDrc;
                    if (ch != InChannel)
                        this.CurMess.ExtendList[ch].RmsDrc.Attack = CurMess.ExtendList[InChannel].RmsDrc.Attack;
                    else
                    {
                        oldval.Attack = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendList[ch]);
                    foreach (DataRow dr in netlinks)
                    {
                        DevMess mess = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            this.CurMess.ExtendList[ch].RmsDrc.CompareAndLinkObj(oldval, mess.ExtendList[ch].RmsDrc, "Attack");
                            mess.ExtendList[ch].RmsDrc.Attack = (uint)FrameBuild.LimitValue(mess.ExtendList[ch].RmsDrc.Attack, sliderAttack.Minimum, sliderAttack.Maximum);
                            FrameBuild.UpdateAm(dr, mess.ExtendList[ch]);
                        }
                    }
                }
                // After linking, release is raised to the attack value if it is lower, so this
                // form does not leave release below attack. UpdateValue follows the assignment, as
                // in the chart drag path.
                if (sliderCompRelease.Value < sliderAttack.Value)
                {
                    sliderCompRelease.Value = sliderAttack.Value;
                    sliderCompRelease.UpdateValue();
                }
                ResetLine();
            }
        }

        /// <summary>
        /// The same propagation as the knee handler, applied to Release, with no home page refresh.
        /// </summary>
        private void SliderCompRelease_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.CurRow != null)
            {
                DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "Release");
                string[] InChannels = FrameBuild.IsLink(CurRow, InChannel, "In", "EXTENDER", "Release");

                foreach (string ch in InChannels)
                {
                    RmsDrc oldval = this.CurMess.ExtendList[ch].RmsDrc.Clone() as RmsDrc;
                    if (ch != InChannel)
                        this.CurMess.ExtendList[ch].RmsDrc.Release = CurMess.ExtendList[InChannel].RmsDrc.Release;
                    else
                    {
                        oldval.Release = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendList[ch]);
                    //发送对应的release参数
                    foreach (DataRow dr in netlinks)
                    {
                        DevMess mess = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            this.CurMess.ExtendList[ch].RmsDrc.CompareAndLinkObj(oldval, mess.ExtendList[ch].RmsDrc, "Release");
                            mess.ExtendList[ch].RmsDrc.Release = (uint)FrameBuild.LimitValue(mess.ExtendList[ch].RmsDrc.Release, sliderCompRelease.Minimum, sliderCompRelease.Maximum);
                            FrameBuild.UpdateAm(dr, mess.ExtendList[ch]);
                        }
                    }
                }
                ResetLine();
            }
        }
        /// <summary>
        /// Ratio and threshold are float fields, so the old value and the clamped result are cast
        /// to float; knee, attack and release use uint.
        /// </summary>
        private void SliderRatio_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.CurRow != null)
            {
                DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "Ratio");
                string[] InChannels = FrameBuild.IsLink(CurRow, InChannel, "In", "EXTENDER", "Ratio");

                foreach (string ch in InChannels)
                {
                    RmsDrc oldval = this.CurMess.ExtendList[ch].RmsDrc.Clone() as RmsDrc;
                    if (ch != InChannel)
                        this.CurMess.ExtendList[ch].RmsDrc.Ratio = CurMess.ExtendList[InChannel].RmsDrc.Ratio;
                    else
                    {
                        oldval.Ratio = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendList[ch]);
                    MainWindow.Form.homePage.ResetExtendLine(ch, CurMess.ExtendList[ch].RmsDrc.Ratio, CurMess.ExtendList[ch].RmsDrc.Thrd, CurMess.ExtendList[ch].RmsDrc.Knee, chart.MinValue, chart.MaxValue, this.CurMess.ExtendBypassList[ch].Bypass.BpValue == 0);

                    foreach (DataRow dr in netlinks)
                    {
                        DevMess mess = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            this.CurMess.ExtendList[ch].RmsDrc.CompareAndLinkObj(oldval, mess.ExtendList[ch].RmsDrc, "Ratio");
                            mess.ExtendList[ch].RmsDrc.Ratio = (float)FrameBuild.LimitValue(mess.ExtendList[ch].RmsDrc.Ratio, sliderRatio.Minimum, sliderRatio.Maximum);
                            FrameBuild.UpdateAm(dr, mess.ExtendList[ch]);
                        }
                    }
                }
                ResetLine();
            }
        }
        /// <summary>
        /// Threshold propagation clamps other devices to sliderComp's range. The chart's range
        /// comes from the Thrd definition in OnDeviceChanged.
        /// </summary>
        private void SliderComp_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.CurRow != null)
            {
                DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "Thrd");
                string[] InChannels = FrameBuild.IsLink(CurRow, InChannel, "In", "EXTENDER", "Thrd");

                foreach (string ch in InChannels)
                {
                    RmsDrc oldval = this.CurMess.ExtendList[ch].RmsDrc.Clone() as RmsDrc;
                    if (ch != InChannel)
                        this.CurMess.ExtendList[ch].RmsDrc.Thrd = CurMess.ExtendList[InChannel].RmsDrc.Thrd;
                    else
                    {
                        oldval.Thrd = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendList[ch]);
                    MainWindow.Form.homePage.ResetExtendLine(ch, CurMess.ExtendList[ch].RmsDrc.Ratio, CurMess.ExtendList[ch].RmsDrc.Thrd, CurMess.ExtendList[ch].RmsDrc.Knee, chart.MinValue, chart.MaxValue, this.CurMess.ExtendBypassList[ch].Bypass.BpValue == 0);

                    foreach (DataRow dr in netlinks)
                    {
                        DevMess mess = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            this.CurMess.ExtendList[ch].RmsDrc.CompareAndLinkObj(oldval, mess.ExtendList[ch].RmsDrc, "Thrd");
                            mess.ExtendList[ch].RmsDrc.Thrd = (float)FrameBuild.LimitValue(mess.ExtendList[ch].RmsDrc.Thrd, sliderComp.Minimum, sliderComp.Maximum);
                            FrameBuild.UpdateAm(dr, mess.ExtendList[ch]);
                        }
                    }
                }
                ResetLine();
            }
        }
        /// <summary>
        /// Rebinds the parameter grid to the new channel's RmsDrc and redraws. Nothing happens when
        /// there is no current row or the channel has no extender entry.
        /// </summary>
        protected override void OnInChannelChanged()
        {
            base.OnInChannelChanged();
            if (this.CurRow != null)
            {
                if (this.CurMess != null && this.CurMess.ExtendList.ContainsKey(InChannel))
                {
                    DevMess mess = this.CurMess;
                    this.gridComp.DataContext = mess.ExtendList[InChannel].RmsDrc;
                    ResetButton();
                    ResetLine();
                }
            }
        }
        /// <summary>
        /// Reacts only when the message has extender entries and a row is current.
        /// </summary>
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            if (mess != null && mess.ExtendList != null && mess.ExtendList.Count > 0)
            {
                if (this.CurRow != null)
                {
                    // dr["defobj"] holds the device's parameter definitions; only the EXTENDER
                    // definitions for input channels are used.
                    List<ParamsDefine> list = dr["defobj"] as List<ParamsDefine>;
                    List<ParamsDefine> defs = list.FindAll(d => d.module == "EXTENDER" && d.chntype == "In");

                    foreach (ParamsDefine def in defs)
                    {
                        switch (def.parmname)
                        {
                            // The Thrd definition sets the chart's range, not a slider range.
                            // ResetLine and chart_PointMoved convert between threshold and chart
                            // position with it.
                            case "Thrd":
                                chart.MaxValue = def.maxvalue;
                                chart.MinValue = def.minvalue;
                                break;
                            case "Release":
                                sliderCompRelease.Maximum = def.maxvalue;
                                sliderCompRelease.Minimum = def.minvalue;
                                sliderCompRelease.Step = def.step;
                                break;
                            case "Ratio":
                                sliderRatio.Maximum = def.maxvalue;
                                sliderRatio.Minimum = def.minvalue;
                                sliderRatio.Step = def.step;
                                break;
                            case "Attack":
                                sliderAttack.Maximum = def.maxvalue;
                                sliderAttack.Minimum = def.minvalue;
                                sliderAttack.Step = def.step;
                                break;
                            case "Knee":
                                sliderKnee.Maximum = def.maxvalue;
                                sliderKnee.Minimum = def.minvalue;
                                sliderKnee.Step = def.step;
                                break;
                            default:
                                break;
                        }
                    }
                    // Ranges and steps are set first, then the grid is bound and the curve drawn
                    // for the current channel.
                    this.gridComp.DataContext = mess.ExtendList[InChannel].RmsDrc;
                    ResetButton();
                    ResetLine();

                    // The home page curve is refreshed for every extender channel, not only the
                    // one on show.
                    foreach (KeyValuePair<string, ProRmsDrc> kv in mess.ExtendList)
                    {
                        MainWindow.Form.homePage.ResetExtendLine(kv.Key, kv.Value.RmsDrc.Ratio, kv.Value.RmsDrc.Thrd, kv.Value.RmsDrc.Knee, chart.MinValue, chart.MaxValue, this.CurMess.ExtendBypassList[kv.Key].Bypass.BpValue == 0);
                    }
                }
            }
        }
        /// <summary>
        /// The enable button shows selected when BpValue is 0. The channel label is set even when
        /// the channel has no bypass entry.
        /// </summary>
        void ResetButton()
        {
            if (this.CurMess.ExtendBypassList.ContainsKey(InChannel))
            {
                this.btnCompEnable.IsSelected = this.CurMess.ExtendBypassList[InChannel].Bypass.BpValue == 0;
            }
            this.myGrid.Channel = CurMess.InputNames[InChannel];
        }
        /// <summary>
        /// Draws the curve in a 500-unit chart space from the slider values, not the model; knee is
        /// not drawn. For a chart range of -80..0 and a threshold of -40, thrd = (0 - -40) * (500 /
        /// 80) = 250, clamped to 0..500.
        /// </summary>
        void ResetLine()
        {
            double ratio = sliderRatio.Value;
            double thrd = Math.Min(500, Math.Max(0, (chart.MaxValue - sliderComp.Value) * (500 / (chart.MaxValue - chart.MinValue))));
            double maxoffset = 500;

            List<Point> ps = new List<Point>();
            ps.Add(new Point(500, 500));
            // Active: from (500,500) to the threshold point, here (250,250). The remaining 500 -
            // 250 = 250 units are divided by the ratio; with ratio 2 that gives 125, so the curve
            // ends at x 0 with y 500 - 250 - 125 = 125.
            if (btnCompEnable.IsSelected)
            {
                ps.Add(new Point(500 - thrd, 500 - thrd));
                double offset = maxoffset - thrd;
                double newoffset = (1 / ratio) * offset;
                ps.Add(new Point((500 - maxoffset), 500 - thrd - newoffset));
                ps.Add(new Point(0, (500 - thrd - newoffset)));
            }
            else
            {
                // Not selected: a single straight line from (500,500) to (0,0).
                ps.Add(new Point(0, (500 - maxoffset)));
            }
            chart.Points = new PointCollection(ps);
        }
        /// <summary>
        /// The value written is the reverse of what ResetButton shows: selected stands for BpValue
        /// 0, so a selected button writes 1.
        /// </summary>
        private void btnCompEnable_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.ExtendBypassList.ContainsKey(InChannel))
            {
                this.SetExtendBypass(InChannel, (uint)(btnCompEnable.IsSelected ? 1 : 0));
            }
        }
        /// <summary>
        /// Sets the bypass of inchannel and, if chanLink is true, of its linked channels. Otherwise
        /// only inchannel changes and UpdateGain is not called. inchannel is written before the
        /// loop, so the linked channels receive clones of its new Bypass.
        /// </summary>
        internal void SetExtendBypass(string inchannel, uint val, bool chanLink = true)
        {
            this.CurMess.ExtendBypassList[inchannel].Bypass.BpValue = val;
            DataRow[] netlinks = FrameBuild.IsNetLink(CurRow, "In", "EXTENDER", "ByPass");
            string[] InChannels = null;
            if (chanLink)
                InChannels = FrameBuild.IsLink(CurRow, inchannel, "In", "EXTENDER", "ByPass");
            else
                InChannels = new string[] { inchannel };

            foreach (string ch in InChannels)
            {
                Bypass old = this.CurMess.ExtendBypassList[ch].Bypass.Clone() as Bypass;
                if (ch != inchannel)
                    this.CurMess.ExtendBypassList[ch].Bypass = CurMess.ExtendBypassList[inchannel].Bypass.Clone() as Bypass;
                else
                {
                    // The snapshot for inchannel is put back to its prior value as 1 - val, which
                    // holds for 0/1 values: writing 1 gives a snapshot of 0.
                    old.BpValue = 1 - val;
                }
                FrameBuild.UpdateAm(this.CurRow, this.CurMess.ExtendBypassList[ch]);
                MainWindow.Form.homePage.ResetExtendLine(ch, CurMess.ExtendList[ch].RmsDrc.Ratio, CurMess.ExtendList[ch].RmsDrc.Thrd, CurMess.ExtendList[ch].RmsDrc.Knee, chart.MinValue, chart.MaxValue, this.CurMess.ExtendBypassList[ch].Bypass.BpValue==0);
                foreach (DataRow dr in netlinks)
                {
                    DevMess mess = dr["mess"] as DevMess;
                    if (dr["guid"] != CurRow["guid"])
                    {
                        this.CurMess.ExtendBypassList[ch].Bypass.CompareAndLinkObj(old, mess.ExtendBypassList[ch].Bypass);
                        FrameBuild.UpdateAm(dr, mess.ExtendBypassList[ch]);
                    }
                }
                // The panel is redrawn only for the channel on show, which may differ from
                // inchannel.
                if (ch == InChannel)
                {
                    ResetButton();
                    ResetLine();
                }
            }
            if (chanLink)
                MainWindow.Form.UpdateGain();
        }

        /// <summary>
        /// While the button is selected, point 0 moves the threshold: newthd = min + Y * (max -
        /// min) / 500. With range -80..0, a drag to Y 300 gives -32, and ResetLine draws that back
        /// at 500 - 200 = 300.
        /// </summary>
        private void chart_PointMoved(int idx, Point pos, bool update)
        {
            if (idx == 0 && btnCompEnable.IsSelected)
            {
                double newthd = chart.MinValue + pos.Y / (500 / (chart.MaxValue - chart.MinValue));
                sliderComp.Value = (float)newthd;
                sliderComp.UpdateValue();
            }
            else
            {
                // Any other drag, including point 0 while the button is not selected, sets the
                // ratio. offset is the threshold point's Y: a threshold of -40 in -80..0 gives
                // 250. A drag to Y 125 gives 250 / (250 - 125) = 2; at or above Y 250 the ratio
                // becomes the slider's Maximum.
                double offset = (sliderComp.Value - chart.MinValue) * (500 / (chart.MaxValue - chart.MinValue));
                double ratio = sliderRatio.Maximum;
                if ((offset - pos.Y) > 0)
                {
                    ratio = offset / (offset - pos.Y);
                }
                sliderRatio.Value = ratio;
                var newtime = DateTime.Now;
                // UpdateValue runs when the caller asks for it or at least 100 ms have passed
                // since the last call; between those times only the curve is redrawn.
                if (update || ((newtime - lastTime).TotalMilliseconds >= 100))
                {
                    sliderRatio.UpdateValue();
                    lastTime = newtime;
                }
                else ResetLine();
            }
        }
        /// <summary>
        /// Time of the last UpdateValue from a ratio drag; it starts at construction time.
        /// </summary>
        DateTime lastTime = DateTime.Now;
    }
}

/*
 * Runs the limiter panel for the selected output channel. Two sliders set its threshold and
 * release, a toggle button sets its bypass, and a chart draws the transfer curve and lets the user
 * drag the threshold. Each edit is written to the current device for every channel returned by
 * FrameBuild.IsLink, then to the same channels on each other row from FrameBuild.IsNetLink, with
 * FrameBuild.UpdateAm called for each changed object. Device, input and output changes rebind
 * gridLimit to the selected output's PeakDrc and redraw the button and the curve.
 */
using AppHelper;
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmLimit.xaml 的交互逻辑
    /// </summary>
    public partial class FrmLimit : FrmBase
    {
        public FrmLimit()
        {
            InitializeComponent();
            // Template parts are found through Template.FindName, so the template must be applied
            // before ResetLine reads sliderLimit, chart and btnLimitEnable on the next line.
            this.ApplyTemplate();
            ResetLine();
            sliderLimit.SliderValueChanged += SliderLimit_SliderValueChanged;
            sliderLimitRelease.SliderValueChanged += SliderLimitRelease_SliderValueChanged;
        }
        /// <summary>
        /// Each of these properties looks its part up in the template once and caches it in the
        /// backing field; a failed lookup leaves null, and the lookup is tried again on the next
        /// access.
        /// </summary>
        SelectableButton btnLimitEnable { get { _btnLimitEnable = _btnLimitEnable ?? this.Template.FindName("btnLimitEnable", this) as SelectableButton; return _btnLimitEnable; } } SelectableButton _btnLimitEnable = null;
        TextSlider sliderLimit { get { _sliderLimit = _sliderLimit ?? this.Template.FindName("sliderLimit", this) as TextSlider; return _sliderLimit; } } TextSlider _sliderLimit = null;
        TextSlider sliderLimitRelease { get { _sliderLimitRelease = _sliderLimitRelease ?? this.Template.FindName("sliderLimitRelease", this) as TextSlider; return _sliderLimitRelease; } } TextSlider _sliderLimitRelease = null;
        Chart chart { get { _chart = _chart ?? this.Template.FindName("chart", this) as Chart; return _chart; } } Control.Chart _chart = null;
        System.Windows.Controls.Grid gridLimit { get { _gridLimit = _gridLimit ?? this.Template.FindName("gridLimit", this) as System.Windows.Controls.Grid; return _gridLimit; } } System.Windows.Controls.Grid _gridLimit = null;
        MyGrid myGrid { get { _myGrid = _myGrid ?? this.Template.FindName("myGrid", this) as MyGrid; return _myGrid; } } MyGrid _myGrid = null;
        /// <summary>
        /// Copies the release of the edited output to its linked channels and then to linked
        /// devices. ogn is a clone taken before any copy, and for the edited channel its Release is
        /// set back to e.OldValue, so in both branches ogn holds the value before this edit.
        /// </summary>
        private void SliderLimitRelease_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (CurRow != null) {
                var adrs = FrameBuild.IsNetLink(CurRow, "Out", "LIMIT", "Release");
                var chans = FrameBuild.IsLink(CurRow, OutChannel, "Out", "LIMIT", "Release");
                foreach (var cname in chans) {
                    PeakDrc ogn = (PeakDrc)CurMess.ClipList[cname].PeakDrc.Clone();
                    if (cname != OutChannel) CurMess.ClipList[cname].PeakDrc.Release = CurMess.ClipList[OutChannel].PeakDrc.Release;
                    else {
                        ogn.Release = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.ClipList[cname], false);
                    foreach (var ad in adrs) {
                        DevMess newmess = ad["mess"] as DevMess;
                        // Skips the current device's own row, which was already updated above.
                        if (ad["guid"] == CurRow["guid"]) continue;
                        CurMess.ClipList[cname].PeakDrc.CompareAndLinkObj(ogn, newmess.ClipList[cname].PeakDrc, "Release");
                        // The linked device's release goes through FrameBuild.LimitValue with the
                        // slider's Minimum and Maximum, the range set in OnDeviceChanged.
                        newmess.ClipList[cname].PeakDrc.Release = (uint)FrameBuild.LimitValue(newmess.ClipList[cname].PeakDrc.Release, sliderLimitRelease.Minimum, sliderLimitRelease.Maximum);
                        FrameBuild.UpdateAm(ad, newmess.ClipList[cname], false);
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// Follows the same flow as the release handler, for Thrd. It adds one step per channel:
        /// that channel's limit line on the home page is redrawn.
        /// </summary>
        private void SliderLimit_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (CurRow != null) {
                var adrs = FrameBuild.IsNetLink(CurRow, "Out", "LIMIT", "Thrd");
                var chans = FrameBuild.IsLink(CurRow, OutChannel, "Out", "LIMIT", "Thrd");
                foreach (var cname in chans) {
                    PeakDrc ogn = (PeakDrc)CurMess.ClipList[cname].PeakDrc.Clone();
                    if (cname != OutChannel) CurMess.ClipList[cname].PeakDrc.Thrd = CurMess.ClipList[OutChannel].PeakDrc.Thrd;
                    else {
                        ogn.Thrd = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.ClipList[cname], false);
                    // The last argument is true when BpValue is 0, the same test that selects
                    // btnLimitEnable in ResetButton.
                    MainWindow.Form.homePage.ResetLimitLine(cname, CurMess.ClipList[cname].PeakDrc.Thrd, chart.MinValue, chart.MaxValue, CurMess.ClipBypassList[cname].Bypass.BpValue == 0);

                    foreach (var ad in adrs) {
                        DevMess newmess = ad["mess"] as DevMess;
                        if (ad["guid"] == CurRow["guid"]) continue;
                        CurMess.ClipList[cname].PeakDrc.CompareAndLinkObj(ogn, newmess.ClipList[cname].PeakDrc, "Thrd");
                        newmess.ClipList[cname].PeakDrc.Thrd = (float)FrameBuild.LimitValue(newmess.ClipList[cname].PeakDrc.Thrd, sliderLimit.Minimum, sliderLimit.Maximum);
                        FrameBuild.UpdateAm(ad, newmess.ClipList[cname], false);
                    }
                }
                ResetLine();
            }
        }
        /// <summary>
        /// 输入改变
        /// </summary>
        protected override void OnInChannelChanged() {
            // Even on an input change, the grid is bound to the PeakDrc of the selected output,
            // because every limiter parameter here is of the Out channel type.
            base.OnInChannelChanged();
            if (CurRow != null) {
                DevMess mess = CurMess;
                gridLimit.DataContext = mess.ClipList[OutChannel].PeakDrc;
                ResetButton();
                ResetLine();
            }
        }
        /// <summary>
        /// 输出改变
        /// </summary>
        protected override void OnOutChannelChanged() {
            base.OnOutChannelChanged();
            if (CurRow != null) {
                DevMess mess = CurMess;
                gridLimit.DataContext = mess.ClipList[OutChannel].PeakDrc;
                ResetButton();
                ResetLine();
            }            
        }
        /// <summary>
        /// 设备改变
        /// </summary>
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess) {
            base.OnDeviceChanged(guid, dr, mess);
            // For any other interface, only the base handler runs and the panel is left unchanged.
            if (CSysMess.CurInterface != DevInterface.UDPLink && CSysMess.CurInterface != DevInterface.ModbusTCP) return;
            if (CurRow != null) {
                // dr["defobj"] holds the parameter definitions, and only the LIMIT entries of type
                // Out set ranges here.
                List<ParamsDefine> _pds = dr["defobj"] as List<ParamsDefine>;
                List<ParamsDefine> _ppd = _pds.FindAll(d => d.module == "LIMIT" && d.chntype == "Out");
                
                foreach (ParamsDefine pd in _ppd) {
                    switch (pd.parmname) {
                    case "Release":
                        sliderLimitRelease.Maximum = pd.maxvalue;
                        sliderLimitRelease.Minimum = pd.minvalue;
                        sliderLimitRelease.Step = pd.step;
                        break;
                    // The threshold range goes to the chart and not to sliderLimit, because
                    // ResetLine and chart_PointMoved map values through chart.MinValue and
                    // MaxValue.
                    case "Thrd":
                        chart.MaxValue = pd.maxvalue;
                        chart.MinValue = pd.minvalue;
                        // Redraws the home page limit line of every channel with the new range,
                        // not only the selected output.
                        foreach (var dc in mess.ClipList) {
                            MainWindow.Form.homePage.ResetLimitLine(dc.Key, dc.Value.PeakDrc.Thrd, pd.minvalue, pd.maxvalue, mess.ClipBypassList[dc.Key].Bypass.BpValue == 0);
                        }
                        break;
                    }
                }
                gridLimit.DataContext = mess.ClipList[OutChannel].PeakDrc;
                ResetButton();
                ResetLine();
            }
        }
        /// <summary>
        /// 按钮 刷新
        /// </summary>
        private void ResetButton() {
            // If the output has no bypass entry, the button keeps its current state.
            if (CurMess.ClipBypassList.ContainsKey(OutChannel)) {
                btnLimitEnable.IsSelected = CurMess.ClipBypassList[OutChannel].Bypass.BpValue == 0;
            }
            myGrid.Channel = CurMess.OutputNames[OutChannel];
        }

        /// <summary>
        /// 图标 刷新
        /// </summary>
        private void ResetLine() {
            // Maps the threshold onto a 0 to 500 chart coordinate. For example, with a chart range
            // of -40 to 0 and a value of -10, tval = 30 × (500 / 40) = 375.
            double tval = (sliderLimit.Value - chart.MinValue) * (500 / (chart.MaxValue - chart.MinValue));
            List<Point> points = new List<Point>();
            points.Add(new Point(0, 0));
            // When enabled, the points go (0,0), then (tval,tval), then straight up to (tval,500).
            // When not enabled, there is a single diagonal to (500,500).
            if(btnLimitEnable.IsSelected) {
                points.Add(new Point(tval, tval));
                points.Add(new Point(tval, 500));
            } else {
                points.Add(new Point(500, 500));
            }
            chart.Points = new PointCollection(points);
        }

        /// <summary>
        /// 按钮Click事件
        /// </summary>
        private void btnLimitEnable_Click(object sender, RoutedEventArgs e) {
            if (CurMess.ClipBypassList.ContainsKey(OutChannel)) {
                // The M0086 confirmation is asked only when the button is selected. A Yes then
                // passes 1, and an unselected button passes 0 with no question.
                if (!btnLimitEnable.IsSelected || AppCommon.ShowYesNoQuestion("M0086") == System.Windows.Forms.DialogResult.Yes) {
                    SetLimitBypass(OutChannel, btnLimitEnable.IsSelected ? 1u : 0u);
                }
            }
        }

        /// <summary>
        /// Sets the bypass value of outchannel and spreads it to linked channels and devices. With
        /// chanLink false, only outchannel changes locally, though linked devices still get it, and
        /// UpdateGain is skipped.
        /// </summary>
        public void SetLimitBypass(string outchannel, uint val, bool chanLink = true) {
            CurMess.ClipBypassList[outchannel].Bypass.BpValue = val;
            var adrs = FrameBuild.IsNetLink(CurRow, "Out", "LIMIT", "ByPass");
            string[] chans = null;
            if (chanLink)
                chans = FrameBuild.IsLink(CurRow, outchannel, "Out", "LIMIT", "ByPass");
            else
                chans = new string[] { outchannel };
            foreach (var cname in chans) {
                // For other channels, this clone is taken before they copy the value set on the
                // line above. For outchannel, it is taken after that value was set, so BpValue is
                // flipped back to 1 - val to hold the old value; for example, val 1 gives 0.
                Bypass ogn = (Bypass)CurMess.ClipBypassList[cname].Bypass.Clone();
                if (cname != outchannel) CurMess.ClipBypassList[cname].Bypass = (Bypass)CurMess.ClipBypassList[outchannel].Bypass.Clone();
                else {
                    ogn.BpValue = (uint)(1 - val);
                }
                FrameBuild.UpdateAm(CurRow, CurMess.ClipBypassList[cname], false);
                MainWindow.Form.homePage.ResetLimitLine(cname, CurMess.ClipList[cname].PeakDrc.Thrd, chart.MinValue, chart.MaxValue, CurMess.ClipBypassList[cname].Bypass.BpValue == 0);
                foreach (var ad in adrs) {
                    DevMess newmess = ad["mess"] as DevMess;
                    if (ad["guid"] == CurRow["guid"]) continue;
                    CurMess.ClipBypassList[cname].Bypass.CompareAndLinkObj(ogn, newmess.ClipBypassList[cname].Bypass);
                    FrameBuild.UpdateAm(ad, newmess.ClipBypassList[cname], false);
                }
                // The test uses OutChannel, the displayed output, so the button and curve refresh
                // only when the displayed output is among the channels changed.
                if(cname == OutChannel) {
                    ResetButton();
                    ResetLine();
                }
            }
            if(chanLink)
                MainWindow.Form.UpdateGain();
        }
        /// <summary>
        /// Time of the last UpdateValue call made while dragging the chart, used to limit those
        /// calls to one every 100 ms.
        /// </summary>
        System.DateTime lastTime = System.DateTime.Now;
        /// <summary>
        /// 图标 点值改变
        /// </summary>
        private void chart_PointMoved(int idx, Point pos, bool update) {
            double y = pos.Y;
            // Reverses the mapping in ResetLine. With a range of -40 to 0 and y = 375, the value
            // is -40 + 375 / 12.5 = -10.
            double tval = chart.MinValue + y / (500 / (chart.MaxValue - chart.MinValue));
            sliderLimit.Value = tval;
            System.DateTime now = System.DateTime.Now;
            // UpdateValue runs when the caller sets update or when 100 ms have passed since the
            // last call; otherwise, only the curve is redrawn.
            if (update || ((now - lastTime).TotalMilliseconds >= 100)) {
                sliderLimit.UpdateValue();
                lastTime = now;
            } else
                ResetLine();
        }
    }
}

/*
 * Edits the compressor settings (threshold, ratio, knee, attack, release, bypass) of the selected
 * output channel and draws its transfer curve on a 500 by 500 chart. Each slider handler follows
 * the same path: take a snapshot of the old value, copy the new value to every channel linked to
 * the current one, send it to the device row with FrameBuild.UpdateAm, then pass the change to
 * each network-linked device row through CompareAndLinkObj, clamped to the slider range. Device
 * and channel changes rebind the parameter grid and refresh the button and the curve. Dragging a
 * chart point maps back to threshold or ratio.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AppHelper;
using DevOperate;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmComp.xaml 的交互逻辑
    /// </summary>
    public partial class FrmComp : FrmBase
    {
        /// <summary>
        /// Template parts are looked up again on every access, so each property returns null until
        /// ApplyTemplate has run.
        /// </summary>
        private MyGrid myGrid => Template.FindName("myGrid", this) as MyGrid;
        private WpfApp.Control.SelectableButton btnCompEnable => Template.FindName("btnCompEnable", this) as WpfApp.Control.SelectableButton;
        private WpfApp.Control.TextSlider sliderComp => Template.FindName("sliderComp", this) as WpfApp.Control.TextSlider;
        private WpfApp.Control.TextSlider sliderRatio => Template.FindName("sliderRatio", this) as WpfApp.Control.TextSlider;
        private WpfApp.Control.TextSlider sliderKnee => Template.FindName("sliderKnee", this) as WpfApp.Control.TextSlider;
        private WpfApp.Control.TextSlider sliderAttack => Template.FindName("sliderAttack", this) as WpfApp.Control.TextSlider;
        private WpfApp.Control.TextSlider sliderCompRelease => Template.FindName("sliderCompRelease", this) as WpfApp.Control.TextSlider;
        private System.Windows.Controls.Grid gridComp => Template.FindName("gridComp", this) as Grid;
        private WpfApp.Control.Chart chart => Template.FindName("chart", this) as WpfApp.Control.Chart;

        public FrmComp()
        {
            InitializeComponent();
            // ApplyTemplate must come before ResetLine and the event hookups, because both reach
            // the sliders and the chart through Template.FindName.
            ApplyTemplate();
            ResetLine();
            sliderComp.SliderValueChanged += SliderComp_SliderValueChanged;
            sliderRatio.SliderValueChanged += SliderRatio_SliderValueChanged;
            sliderCompRelease.SliderValueChanged += SliderCompRelease_SliderValueChanged;
            sliderAttack.SliderValueChanged += SliderAttack_SliderValueChanged;
            sliderKnee.SliderValueChanged += SliderKnee_SliderValueChanged;
        }

        /// <summary>
        /// Knee change: updates linked channels and linked devices, and redraws each linked
        /// channel's curve on the home page.
        /// </summary>
        private void SliderKnee_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                // Rows of other devices that are network-linked for this parameter; the current
                // row is skipped below by its guid.
                var oldvals = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "Knee");
                // Channel keys linked to OutChannel for Knee; the loop relies on OutChannel being
                // among them, since it is the source of the copied value.
                var channels = FrameBuild.IsLink(CurRow, OutChannel, "Out", "COMPRESSOR", "Knee");
                foreach (var key in channels)
                {
                    // Snapshot taken before any write, so for other linked channels it holds their
                    // pre-change value.
                    RmsDrc oldval = (RmsDrc)CurMess.CompList[key].RmsDrc.Clone();
                    if (key != OutChannel)
                        CurMess.CompList[key].RmsDrc.Knee = CurMess.CompList[OutChannel].RmsDrc.Knee;
                    else
                    {
                        // The output channel's own object already carries the new knee, so the
                        // snapshot is reset to the slider's previous value to describe the state
                        // before this change.
                        oldval.Knee = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.CompList[key]);
                    // The home-page curve is shown as active when the bypass value is 0.
                    MainWindow.Form.homePage.ResetCompLine(key, CurMess.CompList[key].RmsDrc.Ratio, CurMess.CompList[key].RmsDrc.Thrd,
                        CurMess.CompList[key].RmsDrc.Knee, chart.MinValue, chart.MaxValue, CurMess.CompBypassList[key].Bypass.BpValue == 0);
                    foreach (var row in oldvals)
                    {
                        var mess = row["mess"] as DevOperate.DevMess;
                        if (row["guid"] == CurRow["guid"])
                            continue;
                        // Compares the old snapshot with this channel's current values and applies
                        // the Knee change to the other device's object; the result is then kept
                        // within the slider's Minimum and Maximum.
                        CurMess.CompList[key].RmsDrc.CompareAndLinkObj(oldval, mess.CompList[key].RmsDrc, "Knee");
                        mess.CompList[key].RmsDrc.Knee = (uint)FrameBuild.LimitValue(mess.CompList[key].RmsDrc.Knee, sliderKnee.Minimum, sliderKnee.Maximum);
                        FrameBuild.UpdateAm(row, mess.CompList[key]);
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// Time of the last ratio push from a chart drag, used to limit those pushes to one per 100
        /// ms.
        /// </summary>
        DateTime lastTime = DateTime.Now;
        /// <summary>
        /// Attack change: same propagation as the other sliders, without the home-page curve
        /// refresh.
        /// </summary>
        private void SliderAttack_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                var oldvals = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "Attack");
                var channels = FrameBuild.IsLink(CurRow, OutChannel, "Out", "COMPRESSOR", "Attack");
                foreach (var key in channels)
                {
                    RmsDrc oldval = (RmsDrc)CurMess.CompList[key].RmsDrc.Clone();
                    if (key != OutChannel)
                        CurMess.CompList[key].RmsDrc.Attack = CurMess.CompList[OutChannel].RmsDrc.Attack;
                    else
                    {
                        oldval.Attack = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.CompList[key]);
                    foreach (var row in oldvals)
                    {
                        var mess = row["mess"] as DevOperate.DevMess;
                        if (row["guid"] == CurRow["guid"])
                            continue;
                        CurMess.CompList[key].RmsDrc.CompareAndLinkObj(oldval, mess.CompList[key].RmsDrc, "Attack");
                        mess.CompList[key].RmsDrc.Attack = (uint)FrameBuild.LimitValue(mess.CompList[key].RmsDrc.Attack, sliderAttack.Minimum, sliderAttack.Maximum);
                        FrameBuild.UpdateAm(row, mess.CompList[key]);
                    }
                }
                // Keeps Release at or above Attack. For example, raising Attack to 50 while
                // Release shows 30 moves Release to 50.
                if (sliderCompRelease.Value < sliderAttack.Value)
                {
                    sliderCompRelease.Value = sliderAttack.Value;
                    sliderCompRelease.UpdateValue();
                }
                ResetLine();
            }
        }

        /// <summary>
        /// Release change: propagates the new release to linked channels and linked devices, each
        /// clamped to the release slider's range.
        /// </summary>
        private void SliderCompRelease_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                var oldvals = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "Release");
                var channels = FrameBuild.IsLink(CurRow, OutChannel, "Out", "COMPRESSOR", "Release");
                foreach (var key in channels)
                {
                    RmsDrc oldval = (RmsDrc)CurMess.CompList[key].RmsDrc.Clone();
                    if (key != OutChannel)
                        CurMess.CompList[key].RmsDrc.Release = CurMess.CompList[OutChannel].RmsDrc.Release;
                    else
                    {
                        oldval.Release = (uint)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.CompList[key]);
                    foreach (var row in oldvals)
                    {
                        var mess = row["mess"] as DevOperate.DevMess;
                        if (row["guid"] == CurRow["guid"])
                            continue;
                        CurMess.CompList[key].RmsDrc.CompareAndLinkObj(oldval, mess.CompList[key].RmsDrc, "Release");
                        mess.CompList[key].RmsDrc.Release = (uint)FrameBuild.LimitValue(mess.CompList[key].RmsDrc.Release, sliderCompRelease.Minimum, sliderCompRelease.Maximum);
                        FrameBuild.UpdateAm(row, mess.CompList[key]);
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// Ratio change: propagates like the other sliders and also redraws the home-page curves,
        /// because ratio shapes those curves.
        /// </summary>
        private void SliderRatio_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                var oldvals = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "Ratio");
                var channels = FrameBuild.IsLink(CurRow, OutChannel, "Out", "COMPRESSOR", "Ratio");
                foreach (var key in channels)
                {
                    RmsDrc oldval = (RmsDrc)CurMess.CompList[key].RmsDrc.Clone();
                    if (key != OutChannel)
                        CurMess.CompList[key].RmsDrc.Ratio = CurMess.CompList[OutChannel].RmsDrc.Ratio;
                    else
                    {
                        // Ratio is a float, unlike the uint knee, attack and release, so the casts
                        // differ between handlers.
                        oldval.Ratio = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.CompList[key]);

                    MainWindow.Form.homePage.ResetCompLine(key, CurMess.CompList[key].RmsDrc.Ratio, CurMess.CompList[key].RmsDrc.Thrd,
                        CurMess.CompList[key].RmsDrc.Knee,chart.MinValue, chart.MaxValue, CurMess.CompBypassList[key].Bypass.BpValue == 0); 

                    foreach (var row in oldvals)
                    {
                        var mess = row["mess"] as DevOperate.DevMess;
                        if (row["guid"] == CurRow["guid"])
                            continue;
                        CurMess.CompList[key].RmsDrc.CompareAndLinkObj(oldval, mess.CompList[key].RmsDrc, "Ratio");
                        mess.CompList[key].RmsDrc.Ratio = (float)FrameBuild.LimitValue(mess.CompList[key].RmsDrc.Ratio, sliderRatio.Minimum, sliderRatio.Maximum);
                        FrameBuild.UpdateAm(row, mess.CompList[key]);
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// Threshold change, stored as Thrd. Linked device values are clamped to the threshold
        /// slider's range, which may differ from the chart range set in OnDeviceChanged.
        /// </summary>
        private void SliderComp_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                var oldvals = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "Thrd");
                var channels = FrameBuild.IsLink(CurRow, OutChannel, "Out", "COMPRESSOR", "Thrd");
                foreach (var key in channels)
                {
                    RmsDrc oldval = (RmsDrc)CurMess.CompList[key].RmsDrc.Clone();
                    if (key != OutChannel)
                        CurMess.CompList[key].RmsDrc.Thrd = CurMess.CompList[OutChannel].RmsDrc.Thrd;
                    else
                    {
                        oldval.Thrd = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.CompList[key]);
                    MainWindow.Form.homePage.ResetCompLine(key, CurMess.CompList[key].RmsDrc.Ratio, CurMess.CompList[key].RmsDrc.Thrd,
                        CurMess.CompList[key].RmsDrc.Knee,chart.MinValue, chart.MaxValue, CurMess.CompBypassList[key].Bypass.BpValue == 0); 
                    foreach (var row in oldvals)
                    {
                        var mess = row["mess"] as DevOperate.DevMess;
                        if (row["guid"] == CurRow["guid"])
                            continue;
                        CurMess.CompList[key].RmsDrc.CompareAndLinkObj(oldval, mess.CompList[key].RmsDrc, "Thrd");
                        mess.CompList[key].RmsDrc.Thrd = (float)FrameBuild.LimitValue(mess.CompList[key].RmsDrc.Thrd, sliderComp.Minimum, sliderComp.Maximum);
                        FrameBuild.UpdateAm(row, mess.CompList[key]);
                    }
                }
                ResetLine();
            }
        }

        /// <summary>
        /// When another output channel is selected, the parameter grid is rebound to that channel's
        /// values and the button and curve are refreshed; nothing happens while no device row is
        /// selected.
        /// </summary>
        protected override void OnOutChannelChanged()
        {
            base.OnOutChannelChanged();
            if (CurRow != null)
            {
                var mess = CurMess;
                gridComp.DataContext = mess.CompList[OutChannel].RmsDrc;
                ResetButton();
                ResetLine();
            }
        }

        /// <summary>
        /// Applies the device's parameter definitions only for the 485 and 488 interfaces; with any
        /// other interface the form keeps its current ranges and bindings.
        /// </summary>
        protected override void OnDeviceChanged(string guid, DataRow dr, DevOperate.DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            if (CSysMess.CurInterface == DevInterface.Connect485 || CSysMess.CurInterface == DevInterface.Connect488)
            {
                if (CurRow != null)
                {
                    var defs = dr["defobj"] as List<DevOperate.ParamsDefine>;
                    // Only output-channel compressor definitions are used. Each one sets the range
                    // and step of the matching slider.
                    var chnoutgains = defs.FindAll(d => d.module == "COMPRESSOR" && d.chntype == "Out");
                    foreach (var def in chnoutgains)
                    {
                        switch (def.parmname)
                        {
                            case "Thrd":
                                // The threshold definition sets the chart's value range, which
                                // scales both the curve and the drag mapping, rather than setting
                                // a slider's range.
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
                        }
                    }
                    gridComp.DataContext = mess.CompList[OutChannel].RmsDrc;
                    ResetButton();
                    ResetLine();
                    // Redraws the home-page curve of every compressor channel of the new device,
                    // not only the selected one.
                    foreach (var key in mess.CompList.Keys)
                        MainWindow.Form.homePage.ResetCompLine(key, mess.CompList[key].RmsDrc.Ratio, mess.CompList[key].RmsDrc.Thrd,
                    mess.CompList[key].RmsDrc.Knee, chart.MinValue, chart.MaxValue, CurMess.CompBypassList[key].Bypass.BpValue == 0);
                }
            }
        }

        /// <summary>
        /// Shows the button as selected when the bypass value is 0. It also shows the output name
        /// of the current channel on the grid.
        /// </summary>
        private void ResetButton()
        {
            if (CurMess.CompBypassList.ContainsKey(OutChannel))
            {
                btnCompEnable.IsSelected = CurMess.CompBypassList[OutChannel].Bypass.BpValue == 0;
            }
            myGrid.Channel = CurMess.OutputNames[OutChannel];
        }

        /// <summary>
        /// Builds the transfer curve in chart units from 0 to 500. The threshold maps linearly from
        /// the chart range and is clamped to 0..500. Example: MinValue -60, MaxValue 0 and
        /// threshold -30 give 30 × 500/60 = 250. With ratio 4, dw = 250 / 4 = 62.5, so the points
        /// are (0,0), (250,250), (312.5,500), (312.5,500).
        /// </summary>
        private void ResetLine()
        {
            var ratio = sliderRatio.Value;
            var thrd = Math.Min(500, Math.Max(0, (sliderComp.Value - chart.MinValue) * (500d / (chart.MaxValue - chart.MinValue))));
            var max = 500d;
            var pts = new List<Point>();
            pts.Add(new Point(0, 0));
            if (btnCompEnable.IsSelected)
            {
                pts.Add(new Point(thrd, thrd));
                var h = max - thrd;
                // Horizontal run needed for the output to rise the remaining height h at slope
                // 1/ratio; a ratio of 0 would make this infinite.
                var dw = 1 / ratio * h;
                pts.Add(new Point(thrd + dw, max));
                pts.Add(new Point(thrd + dw, 500));
            }
            else
            {
                // When the button is not selected the curve is a straight diagonal.
                pts.Add(new Point(max, 500));
            }
            chart.Points = new PointCollection(pts);
        }

        /// <summary>
        /// Does nothing for channels without a bypass entry. When the button is selected, a yes/no
        /// question is asked first and "No" leaves everything unchanged.
        /// </summary>
        private void btnCompEnable_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.CompBypassList.ContainsKey(OutChannel))
            {
                if (!btnCompEnable.IsSelected || WpfApp.Operation.AppCommon.ShowYesNoQuestion("M0085") == System.Windows.Forms.DialogResult.Yes)
                {
                    // Passes 1 when the button is selected and 0 otherwise.
                    SetCompressBypass(OutChannel, (uint)(btnCompEnable.IsSelected ? 1 : 0));
                }
            }
        }

        /// <summary>
        /// 设置搜索压缩的bypass
        /// </summary>
        /// <param name="outchannel">输出通道</param>
        /// <param name="val">bypass值</param>
        /// <param name="chanLink">通道是否链接</param>
        internal void SetCompressBypass(string outchannel, uint val, bool chanLink = true)
        {
            // The value is written before the loop, so the channel's own object and the clones
            // copied from it already carry it.
            CurMess.CompBypassList[outchannel].Bypass.BpValue = val;   //先修改，
            var pp1 = FrameBuild.IsNetLink(CurRow, "Out", "COMPRESSOR", "ByPass");
            string[] ss = null;
            if (chanLink)
                ss = FrameBuild.IsLink(CurRow, outchannel, "Out", "COMPRESSOR", "ByPass");
            else
                ss = new string[] { outchannel };
            foreach (var key in ss)
            {
                Bypass oldby = (Bypass)CurMess.CompBypassList[key].Bypass.Clone();
                if (key != outchannel)
                    CurMess.CompBypassList[key].Bypass = (Bypass)CurMess.CompBypassList[outchannel].Bypass.Clone();
                else
                    oldby.BpValue = 1 - val;                                    // 正输出通道指反，其它通过该类比较值，为了生成变化指令
                FrameBuild.UpdateAm(CurRow, CurMess.CompBypassList[key]);
                MainWindow.Form.homePage.ResetCompLine(key, CurMess.CompList[key].RmsDrc.Ratio, CurMess.CompList[key].RmsDrc.Thrd,
                    CurMess.CompList[key].RmsDrc.Knee, chart.MinValue, chart.MaxValue, CurMess.CompBypassList[key].Bypass.BpValue == 0);
                foreach (var row in pp1)
                {
                    var mess = row["mess"] as DevOperate.DevMess;
                    if (row["guid"] == CurRow["guid"])
                        continue;
                    // Without a field name the comparison covers the whole Bypass object of the
                    // other device.
                    CurMess.CompBypassList[key].Bypass.CompareAndLinkObj(oldby, mess.CompBypassList[key].Bypass);
                    FrameBuild.UpdateAm(row, mess.CompBypassList[key]);
                }
                // Compares with the form's current channel, not the parameter, so the button and
                // curve refresh only when the edited channel is the one on screen.
                if (key == OutChannel)
                {
                    ResetButton();
                    ResetLine();
                }
            }
            if (chanLink) MainWindow.Form.UpdateGain();
        }

        /// <summary>
        /// Point 0, the threshold knee, sets the threshold when the button is selected. Any other
        /// point sets the ratio from its X position.
        /// </summary>
        private void chart_PointMoved(int idx, Point pos, bool update)
        {
            var y = pos.Y;
            if (idx == 0 && btnCompEnable.IsSelected)
            {
                // Inverse of the ResetLine mapping. With range -60..0, y = 250 gives -60 +
                // 250/(500/60) = -30.
                var v = chart.MinValue + y / (500d / (chart.MaxValue - chart.MinValue));
                sliderComp.Value = (float)v;
                sliderComp.UpdateValue();
            }
            else
            {
                var s = (sliderComp.Value - chart.MinValue) * (500d / (chart.MaxValue - chart.MinValue));
                var ratio = sliderRatio.Maximum;
                // Ratio is the output height left above the threshold divided by the drag distance
                // past it. With s = 250 and x = 312.5 that is 250 / 62.5 = 4. A point at or left
                // of the threshold gives the slider maximum.
                if (pos.X - s > 0)
                    ratio = (500 - s) / (pos.X - s);
                sliderRatio.Value = ratio;
                var now = DateTime.Now;
                // During a drag the value is pushed at most every 100 ms unless update is set; in
                // between only the curve is redrawn.
                if (update || (now - lastTime).TotalMilliseconds >= 100)
                {
                    sliderRatio.UpdateValue();
                    lastTime = now;
                }
                else
                    ResetLine();
            }
        }
    }

}

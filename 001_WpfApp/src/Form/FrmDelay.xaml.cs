/*
 * Provides the per-channel delay page for one channel direction ("In" or "Out"): up to eight
 * sliders edit each channel's delay time, and a mute button per channel, plus a mute-all button,
 * toggles the Bypass byte. OnDeviceChanged binds each visible row to the current device's
 * DelayList entries, keyed by channel name, and fills the maps that the click and slider handlers
 * look channels up in. Every edit is pushed with FrameBuild.UpdateAm and mirrored to the home page
 * via ResetDelay. It is also copied to the linked channels returned by FrameBuild.IsLink and to
 * the other device rows returned by FrameBuild.IsNetLink.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Serialization;
using WpfApp.Control;
using DevOperate;
using AppHelper;
using AppControl;
using WpfApp.UserControls;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmDelay.xaml 的交互逻辑
    /// </summary>
    public partial class FrmDelay : FrmBase
    {
        /// <summary>
        ///     通道类型（In/Out）
        /// </summary>
        public string ChannelType
        {
            get { return (string)GetValue(ChannelTypeProperty); }
            set { SetValue(ChannelTypeProperty, value); }
        }

        /// <summary>
        /// Read by every handler to pick the channel prefix and the DELAY parameter definitions;
        /// the code only handles "In" and "Out".
        /// </summary>
        public static readonly DependencyProperty ChannelTypeProperty;

        static FrmDelay()
        {
            // Registered through the project helper with "In" passed as the last argument.
            ChannelTypeProperty = ControlExtend.RegisterProperty("ChannelType", typeof(string), typeof(FrmDelay), "In");
        }

        #region 布局管理
        /// <summary>
        /// Backing fields for the template lookups below; each stays null until its property is
        /// first read.
        /// </summary>
        SelectableButton _btnMuteChn0 = null;
        SelectableButton _btnMuteChn1 = null;
        SelectableButton _btnMuteChn2 = null;
        SelectableButton _btnMuteChn3 = null;
        SelectableButton _btnMuteChn4 = null;
        SelectableButton _btnMuteChn5 = null;
        SelectableButton _btnMuteChn6 = null;
        SelectableButton _btnMuteChn7 = null;
        SelectableButton _btnMuteAll = null;

        SelectableButton _btnRefreshChn0 = null;
        SelectableButton _btnRefreshChn1 = null;
        SelectableButton _btnRefreshChn2 = null;
        SelectableButton _btnRefreshChn3 = null;
        SelectableButton _btnRefreshChn4 = null;
        SelectableButton _btnRefreshChn5 = null;
        SelectableButton _btnRefreshChn6 = null;
        SelectableButton _btnRefreshChn7 = null;
        SelectableButton _btnRefreshAll = null;
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn0.</value>
        SelectableButton btnMuteChn0
        {
            // Looks the part up in the control template once and caches it; returns null if the
            // template has no element of that name or it is not a SelectableButton. The same
            // pattern repeats for every template part in this region.
            get
            {
                if (_btnMuteChn0 == null)
                    _btnMuteChn0 = this.Template.FindName("btnMuteChn0", this) as SelectableButton;
                return _btnMuteChn0;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn1.</value>
        SelectableButton btnMuteChn1
        {
            get
            {
                if (_btnMuteChn1 == null)
                    _btnMuteChn1 = this.Template.FindName("btnMuteChn1", this) as SelectableButton;
                return _btnMuteChn1;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn2.</value>
        SelectableButton btnMuteChn2
        {
            get
            {
                if (_btnMuteChn2 == null)
                    _btnMuteChn2 = this.Template.FindName("btnMuteChn2", this) as SelectableButton;
                return _btnMuteChn2;
            }
        }

        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn3.</value>
        SelectableButton btnMuteChn3
        {
            get
            {
                if (_btnMuteChn3 == null)
                    _btnMuteChn3 = this.Template.FindName("btnMuteChn3", this) as SelectableButton;
                return _btnMuteChn3;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn4.</value>
        SelectableButton btnMuteChn4
        {
            get
            {
                if (_btnMuteChn4 == null)
                    _btnMuteChn4 = this.Template.FindName("btnMuteChn4", this) as SelectableButton;
                return _btnMuteChn4;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn5.</value>
        SelectableButton btnMuteChn5
        {
            get
            {
                if (_btnMuteChn5 == null)
                    _btnMuteChn5 = this.Template.FindName("btnMuteChn5", this) as SelectableButton;
                return _btnMuteChn5;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn6.</value>
        SelectableButton btnMuteChn6
        {
            get
            {
                if (_btnMuteChn6 == null)
                    _btnMuteChn6 = this.Template.FindName("btnMuteChn6", this) as SelectableButton;
                return _btnMuteChn6;
            }
        }
        /// <summary>
        /// 静音按钮
        /// </summary>
        /// <value>The button mute chn7.</value>
        SelectableButton btnMuteChn7
        {
            get
            {
                if (_btnMuteChn7 == null)
                    _btnMuteChn7 = this.Template.FindName("btnMuteChn7", this) as SelectableButton;
                return _btnMuteChn7;
            }
        }
        /// <summary>
        /// 静音全部
        /// </summary>
        /// <value>The button mute all.</value>
        SelectableButton btnMuteAll
        {
            get
            {
                if (_btnMuteAll == null)
                    _btnMuteAll = this.Template.FindName("btnMuteAll", this) as SelectableButton;
                return _btnMuteAll;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn0.</value>
        SelectableButton btnRefreshChn0
        {
            get
            {
                if (_btnRefreshChn0 == null)
                    _btnRefreshChn0 = this.Template.FindName("btnRefreshChn0", this) as SelectableButton;
                return _btnRefreshChn0;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn1.</value>
        SelectableButton btnRefreshChn1
        {
            get
            {
                if (_btnRefreshChn1 == null)
                    _btnRefreshChn1 = this.Template.FindName("btnRefreshChn1", this) as SelectableButton;
                return _btnRefreshChn1;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn2.</value>
        SelectableButton btnRefreshChn2
        {
            get
            {
                if (_btnRefreshChn2 == null)
                    _btnRefreshChn2 = this.Template.FindName("btnRefreshChn2", this) as SelectableButton;
                return _btnRefreshChn2;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn3.</value>
        SelectableButton btnRefreshChn3
        {
            get
            {
                if (_btnRefreshChn3 == null)
                    _btnRefreshChn3 = this.Template.FindName("btnRefreshChn3", this) as SelectableButton;
                return _btnRefreshChn3;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn4.</value>
        SelectableButton btnRefreshChn4
        {
            get
            {
                if (_btnRefreshChn4 == null)
                    _btnRefreshChn4 = this.Template.FindName("btnRefreshChn4", this) as SelectableButton;
                return _btnRefreshChn4;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn5.</value>
        SelectableButton btnRefreshChn5
        {
            get
            {
                if (_btnRefreshChn5 == null)
                    _btnRefreshChn5 = this.Template.FindName("btnRefreshChn5", this) as SelectableButton;
                return _btnRefreshChn5;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn6.</value>
        SelectableButton btnRefreshChn6
        {
            get
            {
                if (_btnRefreshChn6 == null)
                    _btnRefreshChn6 = this.Template.FindName("btnRefreshChn6", this) as SelectableButton;
                return _btnRefreshChn6;
            }
        }
        /// <summary>
        /// 回复默认值按钮
        /// </summary>
        /// <value>The button refresh chn7.</value>
        SelectableButton btnRefreshChn7
        {
            get
            {
                if (_btnRefreshChn7 == null)
                    _btnRefreshChn7 = this.Template.FindName("btnRefreshChn7", this) as SelectableButton;
                return _btnRefreshChn7;
            }
        }
        /// <summary>
        /// 回复全部默认值按钮
        /// </summary>
        /// <value>The button refresh all.</value>
        SelectableButton btnRefreshAll
        {
            get
            {
                if (_btnRefreshAll == null)
                    _btnRefreshAll = this.Template.FindName("btnRefreshAll", this) as SelectableButton;
                return _btnRefreshAll;
            }
        }
        // 滑块条
        TextSlider _sliderChn0 = null;
        /// <summary>
        /// Sliders 1 to 7 follow the same cache-then-FindName pattern as slider 0.
        /// </summary>
        TextSlider _sliderChn1 = null;
        TextSlider _sliderChn2 = null;
        TextSlider _sliderChn3 = null;
        TextSlider _sliderChn4 = null;
        TextSlider _sliderChn5 = null;
        TextSlider _sliderChn6 = null;
        TextSlider _sliderChn7 = null;

        /// <summary>
        /// 通道0滑块条
        /// </summary>
        /// <value>The slider chn0.</value>
        TextSlider sliderChn0
        {
            get
            {
                if (_sliderChn0 == null)
                    _sliderChn0 = this.Template.FindName("sliderChn0", this) as TextSlider;
                return _sliderChn0;
            }
        }
        /// <summary>
        /// 通道1滑块条
        /// </summary>
        /// <value>The slider chn1.</value>
        TextSlider sliderChn1
        {
            get
            {
                if (_sliderChn1 == null)
                    _sliderChn1 = this.Template.FindName("sliderChn1", this) as TextSlider;
                return _sliderChn1;
            }
        }
        /// <summary>
        /// The slider chn2.
        /// </summary>
        /// <value>The slider chn2.</value>
        TextSlider sliderChn2
        {
            get
            {
                if (_sliderChn2 == null)
                    _sliderChn2 = this.Template.FindName("sliderChn2", this) as TextSlider;
                return _sliderChn2;
            }
        }
        /// <summary>
        /// The slider chn3.
        /// </summary>
        /// <value>The slider chn3.</value>
        TextSlider sliderChn3
        {
            get
            {
                if (_sliderChn3 == null)
                    _sliderChn3 = this.Template.FindName("sliderChn3", this) as TextSlider;
                return _sliderChn3;
            }
        }
        /// <summary>
        /// The slider chn4.
        /// </summary>
        /// <value>The slider chn4.</value>
        TextSlider sliderChn4
        {
            get
            {
                if (_sliderChn4 == null)
                    _sliderChn4 = this.Template.FindName("sliderChn4", this) as TextSlider;
                return _sliderChn4;
            }
        }
        /// <summary>
        /// The slider chn5.
        /// </summary>
        /// <value>The slider chn5.</value>
        TextSlider sliderChn5
        {
            get
            {
                if (_sliderChn5 == null)
                    _sliderChn5 = this.Template.FindName("sliderChn5", this) as TextSlider;
                return _sliderChn5;
            }
        }
        /// <summary>
        /// The slider chn6.
        /// </summary>
        /// <value>The slider chn6.</value>
        TextSlider sliderChn6
        {
            get
            {
                if (_sliderChn6 == null)
                    _sliderChn6 = this.Template.FindName("sliderChn6", this) as TextSlider;
                return _sliderChn6;
            }
        }
        /// <summary>
        /// The slider chn7.
        /// </summary>
        /// <value>The slider chn7.</value>
        TextSlider sliderChn7
        {
            get
            {
                if (_sliderChn7 == null)
                    _sliderChn7 = this.Template.FindName("sliderChn7", this) as TextSlider;
                return _sliderChn7;
            }
        }
        /// <summary>
        /// The my grid.
        /// </summary>
        MyGrid _myGrid = null;
        /// <summary>
        /// 主布局
        /// </summary>
        /// <value>The my grid.</value>
        MyGrid myGrid
        {
            get
            {
                if (_myGrid == null)
                    _myGrid = this.Template.FindName("myGrid", this) as MyGrid;
                return _myGrid;
            }
        }
        /// <summary>
        /// The grd.
        /// </summary>
        Grid _grd = null;
        /// <summary>
        /// 主布局子面板
        /// </summary>
        /// <value>The grd.</value>
        Grid grd
        {
            // Row i + 1 of this grid holds channel row i, so the grid needs at least nine row
            // definitions for the eight channels.
            get
            {
                if (_grd == null)
                    _grd = this.Template.FindName("grd", this) as Grid;
                return _grd;
            }
        }
        #endregion
        /// <summary>
        /// Defaults used by the refresh buttons; they keep these initial values (Bypass 1, time 0)
        /// until OnDeviceChanged finds a DELAY definition for them.
        /// </summary>
        byte defBypass = 1;
        float defTime = 0;
        /// <summary>
        /// Index-aligned lists: entry i of each list belongs to visible channel row i.
        /// </summary>
        List<TextSlider> txtsliderList = null;
        /// <summary>
        /// The three maps are keyed by channel key (for example "In3") and filled in
        /// OnDeviceChanged; until then they are empty, so the handlers find no channels.
        /// </summary>
        Dictionary<string, TextSlider> txtsliderMap = new Dictionary<string, TextSlider>();
        List<SelectableButton> btnList = null;        
        Dictionary<string, SelectableButton> btnRefreshMap = new Dictionary<string, SelectableButton>();
        List<SelectableButton> btnRefreshList = null;
        Dictionary<string, SelectableButton> btnMap = new Dictionary<string, SelectableButton>();
        /// <summary>
        /// 构造
        /// </summary>
        public FrmDelay()
        {
            // ApplyTemplate must run before the lists are built, because every lazy property calls
            // Template.FindName and would find nothing without an applied template.
            InitializeComponent();
            this.ApplyTemplate();
            txtsliderList = new List<TextSlider> { sliderChn0, sliderChn1, sliderChn2, sliderChn3, sliderChn4, sliderChn5, sliderChn6, sliderChn7 };
            btnList = new List<SelectableButton> { btnMuteChn0, btnMuteChn1, btnMuteChn2, btnMuteChn3, btnMuteChn4, btnMuteChn5, btnMuteChn6, btnMuteChn7 };
            btnRefreshList = new List<SelectableButton> { btnRefreshChn0, btnRefreshChn1, btnRefreshChn2, btnRefreshChn3, btnRefreshChn4, btnRefreshChn5, btnRefreshChn6, btnRefreshChn7 };
            
            // Subscribes all eight sliders once; a slider missing from the template would be null
            // here and make this loop throw.
            for (int i = 0; i < txtsliderList.Count; i++)
            {
                TextSlider txt = txtsliderList[i];
                txt.SliderValueChanged += Slider_ValueChanged;
            }
           
        }
        /// <summary>
        /// 任意滑块改变   
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Nothing is written while no device row is selected.
            if (CurRow == null)
                return;
            TextSlider tSlider = sender as TextSlider;
            // Tag holds the channel key that OnDeviceChanged stored, so an unbound slider has no
            // usable Tag.
            string channel = tSlider.Tag.ToString();
            // Other device rows that share this DELAY Time setting through network links.
            DataRow[] drs = FrameBuild.IsNetLink(CurRow, ChannelType, "DELAY", "Time");
            // The edited channel plus any channels linked to it for DELAY Time on this device.
            string[] chanels = FrameBuild.IsLink(CurRow, channel, ChannelType, "DELAY", "Time");
            foreach (string chan in chanels)
            {
                // delayNew is a snapshot of the state before this edit; it is used only as the
                // comparison base when copying to other devices.
                DevOperate.Delay delayNew = (DevOperate.Delay)CurMess.DelayList[chan].Delay.Clone();
                // A linked channel takes a full copy of the edited channel's Delay. The edited
                // channel instead gets its old time written into the snapshot, because the bound
                // Delay already holds the new value.
                if (chan != channel)
                    CurMess.DelayList[chan].Delay = (DevOperate.Delay)CurMess.DelayList[channel].Delay.Clone();
                else
                    delayNew.Time = (float)e.OldValue;
                // Sends the channel's settings to the device, then refreshes the home-page
                // indicator, where Bypass 0 counts as active.
                FrameBuild.UpdateAm(CurRow, CurMess.DelayList[chan]);
                MainWindow.Form.homePage.ResetDelay(chan, CurMess.DelayList[chan].Delay.Bypass == 0, CurMess.DelayList[chan].Delay.Time);
                // Clearing DataContext first forces the binding to refresh even when the same
                // object is set again. A linked channel's Delay was just replaced, so its slider
                // must re-read it. This throws if a linked channel has no slider mapped.
                txtsliderMap[chan].DataContext = null;
                txtsliderMap[chan].DataContext = CurMess.DelayList[chan];
                foreach (DataRow dr in drs)
                {
                    DevMess mess = dr["mess"] as DevMess;
                    // Skips the current device's own row among the network-linked rows.
                    if (dr["guid"] != CurRow["guid"])
                    {
                        // Applies this channel's change to the other device's Delay, using
                        // delayNew as the "before" state.
                        CurMess.DelayList[chan].Delay.CompareAndLinkObj(delayNew, mess.DelayList[chan].Delay, "");
                        // Keeps the copied time inside this slider's Minimum and Maximum before
                        // sending it to the other device.
                        mess.DelayList[chan].Delay.Time = (float)FrameBuild.LimitValue(mess.DelayList[chan].Delay.Time, tSlider.Minimum, tSlider.Maximum);
                        FrameBuild.UpdateAm(dr, mess.DelayList[chan]);
                    }
                }
            }
        }
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            // Does nothing unless the current interface is First or Second, or when no device row
            // is given.
            if (CSysMess.CurInterface != DevInterface.First
                && CSysMess.CurInterface != DevInterface.Second)
                return;
            if (dr == null)
                return;
            // The row's "defobj" column holds the parameter definitions; only DELAY entries for
            // the current ChannelType are applied.
            List<ParamsDefine> defobj = dr["defobj"] as List<ParamsDefine>;
            List<ParamsDefine> charDefine = defobj.FindAll(d => d.module == "DELAY" && d.chntype == ChannelType);
            foreach (ParamsDefine k in charDefine)
            {
                switch (k.parmname)
                {
                    // Time sets the range and step on sliderChn0 and stores the default that the
                    // refresh buttons restore.
                    case "Time":
                        sliderChn0.Maximum = k.maxvalue;
                        sliderChn0.Minimum = k.minvalue;
                        sliderChn0.Step = k.step;
                        defTime = DataOpr.ToFloat(k.defvalue);
                        break;
                    case "Bypass":
                        // Bypass only supplies the default that the refresh buttons restore.
                        defBypass = DataOpr.ToByte(k.defvalue);
                        break;
                }
            }
            // Updates the home-page delay indicator for every channel of this direction on the
            // newly selected device.
            if (ChannelType == "In")
            {
                foreach (KeyValuePair<string, string> s in mess.InputNames)
                {
                    MainWindow.Form.homePage.ResetDelay(s.Key, CurMess.DelayList[s.Key].Delay.Bypass == 0, CurMess.DelayList[s.Key].Delay.Time);
                }
            }
            else if (ChannelType == "Out")
            {
                foreach (KeyValuePair<string, string> s in mess.OutputNames)
                {
                    MainWindow.Form.homePage.ResetDelay(s.Key, CurMess.DelayList[s.Key].Delay.Bypass == 0, CurMess.DelayList[s.Key].Delay.Time);
                }
            }

            // names stays null if ChannelType is neither "In" nor "Out", and the loop below would
            // then throw.
            Dictionary<string, string> names = null;
            if (ChannelType == "In")
                names = CurMess.InputNames;
            else if (ChannelType == "Out")
                names = CurMess.OutputNames;
            //是否显示内容
            int i = 0;
            // Assigns channels to rows in dictionary order. A ninth name would index past the
            // eight-entry lists.
            foreach (KeyValuePair<string, string> kv in names)
            {
                TextSlider txt = txtsliderList[i];
                SelectableButton btn = btnList[i];
                SelectableButton btnRefresh = btnRefreshList[i];
                txt.DataContext = null;
                txt.DataContext = mess.DelayList[kv.Key];
                // Tag carries the channel key that Slider_ValueChanged reads back; Text shows the
                // channel's display name.
                txt.Tag = kv.Key;
                txt.Text = kv.Value;
                // Overwrites the map entries for the keys of this device, so the handlers can find
                // each channel's controls by key.
                txtsliderMap[kv.Key] = txt;
                btnMap[kv.Key] = btn;
                btnRefreshMap[kv.Key] = btnRefresh;
                // Shows the row by giving it one star of height; the first grid row is skipped, so
                // channel row i is grid row i + 1.
                grd.RowDefinitions[i + 1].Height = new GridLength(1, GridUnitType.Star);
                i++;
            }
            //隐藏多余的通道行
            for (int x = i; x < txtsliderList.Count; x++)
            {
                // Rows with no channel get zero height, which hides them. For example, with six
                // names, rows 7 and 8 of the grid are hidden.
                grd.RowDefinitions[x + 1].Height = new GridLength(0, GridUnitType.Star);
            }
            // Syncs the mute buttons to the Bypass values just bound.
            ResetButton();
        }

        /// <summary>
        /// Static, so it acts on the globally current device and row in CSysMess rather than this
        /// form's state. chanLink false limits the change to the given channel and skips
        /// UpdateGain, so bulk callers can run it once at the end.
        /// </summary>
        public static void SetDelayBypass(string channel,string channelType,byte val,bool chanLink=true)
        {
            DevMess mess = CSysMess.CurMess;
            DataRow dr = CSysMess.CurDevRow;
            // The source channel is set before the loop, so linked channels that clone it below
            // get the new value.
            mess.DelayList[channel].Delay.Bypass = val;/*设键值*/
            DataRow[] drs = FrameBuild.IsNetLink(dr, channelType, "DELAY", "Bypass");
            // With linking off, only the requested channel is processed.
            string[] chanels = null;
            //是否使用关联
            if (chanLink)
                chanels = FrameBuild.IsLink(dr, channel, channelType, "DELAY", "Bypass");
            else
                chanels = new string[] { channel };
            foreach (string chan in chanels)
            {
                // Snapshot taken before the copy. For the source channel it is rolled back to 1 -
                // val, treating the call as a toggle: val 0 gives a snapshot Bypass of 1.
                DevOperate.Delay delayNew = (DevOperate.Delay)mess.DelayList[chan].Delay.Clone();
                if (chan != channel)
                    mess.DelayList[chan].Delay = (DevOperate.Delay)mess.DelayList[channel].Delay.Clone();
                else
                    delayNew.Bypass =(byte)(1- val);
                FrameBuild.UpdateAm(dr, mess.DelayList[chan]);
                MainWindow.Form.homePage.ResetDelay(chan, mess.DelayList[chan].Delay.Bypass == 0, mess.DelayList[chan].Delay.Time);
                foreach (DataRow dr1 in drs)
                {
                    DevMess mess1 = dr1["mess"] as DevMess;
                    // Other network-linked devices get only the Bypass difference, passed as the
                    // third argument, and are then updated on their own rows.
                    if (dr1["guid"] != dr["guid"])
                    {
                        mess.DelayList[chan].Delay.CompareAndLinkObj(delayNew, mess1.DelayList[chan].Delay, "Bypass");
                        FrameBuild.UpdateAm(dr1, mess1.DelayList[chan]);
                    }
                }
            }
            // Gain is refreshed once per linked call. Bulk callers pass false and call UpdateGain
            // themselves after their loop.
            if (chanLink)
                MainWindow.Form.UpdateGain();
        }


        /// <summary>
        /// Re-derives the button states from the data rather than from clicks: a channel button is
        /// selected exactly when its Bypass is 1.
        /// </summary>
        public void ResetButton()
        {
            // Mute-all is selected only if every mapped channel present in DelayList has Bypass 1.
            // It also stays selected when no device is current or the map is empty, because b
            // starts true.
            bool b = true;
            if (CurRow != null && CurMess != null)
            {
                foreach (KeyValuePair<string, SelectableButton> kv in btnMap)
                {
                    if (CurMess.DelayList.ContainsKey(kv.Key))
                    {
                        kv.Value.IsSelected = CurMess.DelayList[kv.Key].Delay.Bypass == 1;
                        if (!kv.Value.IsSelected)
                            b = false;
                    }
                }
            }
            btnMuteAll.IsSelected = b;
        }
        private void btnMuteClick(object sender, RoutedEventArgs e)
        {
            SelectableButton btn = sender as SelectableButton;
            // The channel key is ChannelType plus the button's numeric suffix: "btnMuteChn3" on an
            // "Out" page gives "Out3". This assumes that row i is bound to the key ChannelType +
            // i.
            string channel = ChannelType + btn.Name.Replace("btnMuteChn", "");
            if (CurRow != null && CurMess != null)
            {
                // A selected button writes Bypass 0, and an unselected one writes 1. ResetButton
                // then sets the selection from the stored value.
                SetDelayBypass(channel, ChannelType, btn.IsSelected ? ((byte)0) : ((byte)1));
            }
            ResetButton();
        }
        private void btnRefreshClick(object sender, RoutedEventArgs e)
        {
            SelectableButton btn = sender as SelectableButton;
            string channel = ChannelType + btn.Name.Replace("btnRefreshChn", "");
            // Hidden rows have no mapped slider, so their refresh does nothing.
            if (CurRow == null || CurMess == null || !txtsliderMap.ContainsKey(channel))
                return;
            // Setting the slider and calling UpdateValue restores the default time. The default
            // Bypass is then applied with channel linking on.
            txtsliderMap[channel].Value = defTime;
            txtsliderMap[channel].UpdateValue();
            SetDelayBypass(channel, ChannelType, defBypass);
            ResetButton();
        }
        private void btnMuteAll_Click(object sender, RoutedEventArgs e)
        {
            // All mapped channels get the same value, taken from the mute-all button's current
            // selection: selected writes 0, unselected writes 1.
            byte val = (byte)(btnMuteAll.IsSelected ? 0 : 1);
            foreach (KeyValuePair<string, SelectableButton> kv in btnMap)
            {
                string channel = kv.Key;
                if (CurMess.DelayList.ContainsKey(channel))
                {
                    // Linking is off here because every mapped channel is set in turn anyway.
                    SetDelayBypass(channel, ChannelType, val,false);
                }
            }
            ResetButton();
            // The single gain refresh that the unlinked SetDelayBypass calls skipped.
            MainWindow.Form.UpdateGain();
        }
        private void btnRefreshAll_Click(object sender, RoutedEventArgs e)
        {
            byte val = (byte)(btnMuteAll.IsSelected ? 0 : 1);
            foreach (KeyValuePair<string, SelectableButton> kv in btnMap)
            {
                string channel = kv.Key;
                if (CurMess.DelayList.ContainsKey(channel))
                {
                    // Same per-channel reset as btnRefreshClick, applied to every mapped channel
                    // with linking off.
                    txtsliderMap[channel].Value = defTime;
                    txtsliderMap[channel].UpdateValue();
                    SetDelayBypass(channel, ChannelType, defBypass, false);
                }
            }
            ResetButton();
            // The single gain refresh after the loop, because the unlinked calls skipped it.
            MainWindow.Form.UpdateGain();
        }
    }
}

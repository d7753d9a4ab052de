/*
 * Drives one channel strip for a gain channel of the current device: a live level meter, a gain
 * slider with a text box, processing toggle buttons and a group colour. Level notifications arrive
 * from DataReceive and are passed to the UI thread. There they become VU, and a change to VU
 * recomputes MaskHeight and raises VUChanged. Device switches and main-window refresh events
 * rebuild the slider range, channel label, input type and toggle states from the device's DataRow
 * and DevMess. Gain, phase and mute edits are written to the current device, copied to linked
 * channels and pushed to linked network devices through FrameBuild. Two static maps track loaded
 * controls by channel and the selected control per channel type.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfApp.Operation;
using WpfApp.Form;
using System.Threading;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace WpfApp.Control
{
    /// <summary>
    /// GainControl.xaml 的交互逻辑
    /// </summary>
    public partial class GainControl
    {
        /// <summary>
        /// All of these fields are assigned in the static constructor through
        /// ControlExtend.RegisterProperty, together with their default values.
        /// </summary>
        public static readonly DependencyProperty InputTypeProperty;
        public static readonly DependencyProperty VUProperty;
        public static readonly DependencyProperty MainColorProperty;
        public static readonly DependencyProperty ShadowColorProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty MaskHeightProperty;
        public static readonly DependencyProperty ChannelTypeProperty;
        public static readonly DependencyProperty ChannelNameProperty;
        /// <summary>
        /// Channel is the key used for every per-channel dictionary of DevMess (GainList,
        /// DspVuList, PeqList and the bypass lists) and for the static control map, so it has to
        /// match those keys, for example "In0" or "Out3".
        /// </summary>
        public static readonly DependencyProperty ChannelProperty;

        /// <summary>
        /// With Direct routing, only handlers attached to this control receive VUChanged. It is
        /// raised from OnPropertyChanged, and from the meter callback when the new VU equals the
        /// old one.
        /// </summary>
        public static readonly RoutedEvent VUChangedRoutedEvent =
            EventManager.RegisterRoutedEvent("VUChanged", RoutingStrategy.Direct, typeof(EventHandler), typeof(GainControl));

        /// <summary>
        /// Both properties read shared state in CSysMess on every access, so they follow whichever
        /// device is current at that moment, not the device that was current when the control was
        /// built.
        /// </summary>
        public DevMess CurMess { get { return CSysMess.CurMess; } }

        public DataRow CurRow { get { return CSysMess.CurDevRow; } }
        public string InputType
        {
            get { return (string)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }
        public string ChannelName
        {
            get { return (string)GetValue(ChannelNameProperty); }
            set { SetValue(ChannelNameProperty, value); }
        }
        public string Channel
        {
            get { return (string)GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }
        public string ChannelType
        {
            get { return (string)GetValue(ChannelTypeProperty); }
            set { SetValue(ChannelTypeProperty, value); }
        }

        /// <summary>
        /// VU is the filled fraction of the meter. The tick adjustment in the meter callback can
        /// push it above 1, and MaskHeight clamps 1 - VU back into 0..1.
        /// </summary>
        public double VU
        {
            get { return (double)GetValue(VUProperty); }
            set { SetValue(VUProperty, value); }
        }
        public double MaskHeight
        {
            get { return (double)GetValue(MaskHeightProperty); }
            set { SetValue(MaskHeightProperty, value); }
        }
        public Brush MainColor
        {
            get { return (Brush)GetValue(MainColorProperty); }
            set { SetValue(MainColorProperty, value); }
        }
        public System.Windows.Media.Color ShadowColor
        {
            get { return (System.Windows.Media.Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }
        /// <summary>
        /// Each template part is looked up by name in the applied template on first use and cached
        /// in its backing field. A null result is not cached, so the lookup runs again on the next
        /// access. The constructor calls ApplyTemplate before it first uses these getters.
        /// </summary>
        private ToolTip VUToolTip
        {
            get
            {
                if (_VUToolTip == null)
                {
                    _VUToolTip = Template.FindName("VUToolTip", this) as ToolTip;
                }
                return _VUToolTip;
            }
        }
        private SelectableButton btnGroup0
        {
            get
            {
                if (_btnGroup0 == null)
                {
                    _btnGroup0 = Template.FindName("btnGroup0", this) as SelectableButton;
                }
                return _btnGroup0;
            }
        }
        private SelectableButton btnGroup1
        {
            get
            {
                if (_btnGroup1 == null)
                {
                    _btnGroup1 = Template.FindName("btnGroup1", this) as SelectableButton;
                }
                return _btnGroup1;
            }
        }
        private SelectableButton btnGroup2
        {
            get
            {
                if (_btnGroup2 == null)
                {
                    _btnGroup2 = Template.FindName("btnGroup2", this) as SelectableButton;
                }
                return _btnGroup2;
            }
        }
        private SelectableButton btnGroup3
        {
            get
            {
                if (_btnGroup3 == null)
                {
                    _btnGroup3 = Template.FindName("btnGroup3", this) as SelectableButton;
                }
                return _btnGroup3;
            }
        }
        private NewSlider sliderGain
        {
            get
            {
                if (_sliderGain == null)
                {
                    _sliderGain = Template.FindName("sliderGain", this) as NewSlider;
                }
                return _sliderGain;
            }
        }
        private TextBlock textLevel
        {
            get
            {
                if (_textLevel == null)
                {
                    _textLevel = Template.FindName("textLevel", this) as TextBlock;
                }
                return _textLevel;
            }
        }
        private NumberTextBox tbxGain
        {
            get
            {
                if (_tbxGain == null)
                {
                    _tbxGain = Template.FindName("tbxGain", this) as NumberTextBox;
                }
                return _tbxGain;
            }
        }
        private Grid grdTick
        {
            get
            {
                if (_grdTick == null)
                {
                    _grdTick = Template.FindName("grdTick", this) as Grid;
                }
                return _grdTick;
            }
        }
        private SelectableButton btnLimit
        {
            get
            {
                if (_btnLimit == null)
                {
                    _btnLimit = Template.FindName("btnLimit", this) as SelectableButton;
                }
                return _btnLimit;
            }
        }
        private SelectableButton btnCompress
        {
            get
            {
                if (_btnCompress == null)
                {
                    _btnCompress = Template.FindName("btnCompress", this) as SelectableButton;
                }
                return _btnCompress;
            }
        }
        private SelectableButton btnAFC
        {
            get
            {
                if (_btnAFC == null)
                {
                    _btnAFC = Template.FindName("btnAFC", this) as SelectableButton;
                }
                return _btnAFC;
            }
        }
        private SelectableButton btnNG
        {
            get
            {
                if (_btnNG == null)
                {
                    _btnNG = Template.FindName("btnNG", this) as SelectableButton;
                }
                return _btnNG;
            }
        }
        private SelectableButton btnDelay
        {
            get
            {
                if (_btnDelay == null)
                {
                    _btnDelay = Template.FindName("btnDelay", this) as SelectableButton;
                }
                return _btnDelay;
            }
        }
        private SelectableButton btnInPhase
        {
            get
            {
                if (_btnInPhase == null)
                {
                    _btnInPhase = Template.FindName("btnInPhase", this) as SelectableButton;
                }
                return _btnInPhase;
            }
        }
        private SelectableButton btnOutPhase
        {
            get
            {
                if (_btnOutPhase == null)
                {
                    _btnOutPhase = Template.FindName("btnOutPhase", this) as SelectableButton;
                }
                return _btnOutPhase;
            }
        }
        private SelectableButton btnEQ
        {
            get
            {
                if (_btnEQ == null)
                {
                    _btnEQ = Template.FindName("btnEQ", this) as SelectableButton;
                }
                return _btnEQ;
            }
        }
        private SelectableButton btnMute
        {
            get
            {
                if (_btnMute == null)
                {
                    _btnMute = Template.FindName("btnMute", this) as SelectableButton;
                }
                return _btnMute;
            }
        }
        private SelectableButton btnExtend
        {
            get
            {
                if (_btnExtend == null)
                {
                    _btnExtend = Template.FindName("btnExtend", this) as SelectableButton;
                }
                return _btnExtend;
            }
        }
        /// <summary>
        /// Wraps the routed event so handlers can be attached with ordinary += syntax.
        /// </summary>
        public event EventHandler VUChanged
        {
            add { AddHandler(VUChangedRoutedEvent, value); }
            remove { RemoveHandler(VUChangedRoutedEvent, value); }
        }
        /// <summary>
        /// Static events, raised by SetSelectedGainControl only after the new selection has been
        /// stored, so handlers can already read SelectedInChannel or SelectedOutChannel.
        /// </summary>
        public static event Action InChannelChanged = null;
        public static event Action OutChannelChanged = null;
        /// <summary>
        /// Creates the shared maps and registers the dependency properties with their defaults. It
        /// also points the default style key at this type, so the theme template for GainControl
        /// supplies the parts that the getters above look up.
        /// </summary>
        static GainControl()
        {
            _gainControlMap = new Dictionary<string, GainControl>();
            _selectedGainControl = new Dictionary<string, GainControl>();
            IsSelectedProperty = ControlExtend.RegisterProperty("IsSelected", typeof(bool), typeof(GainControl), false);
            MainColorProperty = ControlExtend.RegisterProperty("MainColor", typeof(Brush), typeof(GainControl), Brushes.Transparent);
            // Two registrations share this line; MaskHeight starts at 1, a full mask that matches
            // the initial VU of 0.
            ShadowColorProperty = ControlExtend.RegisterProperty("ShadowColor", typeof(System.Windows.Media.Color), typeof(GainControl), new System.Windows.Media.Color()); MaskHeightProperty = ControlExtend.RegisterProperty("MaskHeight", typeof(double), typeof(GainControl), 1.0);
            VUProperty = ControlExtend.RegisterProperty("VU", typeof(double), typeof(GainControl), 0.0);
            ChannelTypeProperty = ControlExtend.RegisterProperty("ChannelType", typeof(string), typeof(GainControl), "In");
            ChannelProperty = ControlExtend.RegisterProperty("Channel", typeof(string), typeof(GainControl), "In A");
            ChannelNameProperty = ControlExtend.RegisterProperty("ChannelName", typeof(string), typeof(GainControl), "In A");
            InputTypeProperty = ControlExtend.RegisterProperty("InputType", typeof(string), typeof(GainControl), "Line");
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GainControl), new FrameworkPropertyMetadata(typeof(GainControl)));
        }

        /// <summary>
        /// Created on the constructing UI thread, so Send from pool threads runs the meter update
        /// synchronously on that thread's dispatcher.
        /// </summary>
        private DispatcherSynchronizationContext dsc = new DispatcherSynchronizationContext();
        /// <summary>
        /// Maps the group keys "0" to "3", as they appear in the group binding string, to the four
        /// group buttons.
        /// </summary>
        private Dictionary<string, SelectableButton> _groupButtonMap = new Dictionary<string, SelectableButton>();

        /// <summary>
        /// Raised after a slider or text-box gain change, with this control and every linked
        /// channel that was written.
        /// </summary>
        public event Action<GainControl, string[]> GainUpdated = null;

        public GainControl()
        {
            // ApplyTemplate has to run before the template-part getters used below, otherwise
            // FindName finds nothing and the group map would hold nulls.
            InitializeComponent();
            ApplyTemplate();
            AppCommon.SetLanguage(this);

            _groupButtonMap["0"] = btnGroup0;
            _groupButtonMap["1"] = btnGroup1;
            _groupButtonMap["2"] = btnGroup2;
            _groupButtonMap["3"] = btnGroup3;

            //VU值监测
            if (!ControlExtend.IsInDesignMode(this))
            {
                // The level subscription is skipped in the designer. Each notification carries a
                // device guid as key. The handler queues work to the thread pool, waits for delay,
                // then marshals the update to the UI thread.
                DataReceive.DspVuEvents += new DataReceive.VuEvents(delegate (string key)
                {
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        // delay is set to TimeSpan.Zero after this subscription. The lambda reads
                        // the field when it runs, so the wait uses whatever value the field holds
                        // then.
                        Thread.Sleep((int)delay.TotalMilliseconds);
                        dsc.Send(obj =>
                        {
                            // The meter spans -70 to 20, a range of 90 units; readings outside it
                            // are handled below.
                            float max = 20, min = -70, val = (float)0.0;
                            DataRow dr = CurRow;
                            DevMess dm = CurMess;
                            // Updates only when the current row is still attached, the
                            // notification is for the current device and a level exists for this
                            // channel; any other notification is ignored.
                            if (dr != null && dr.RowState != DataRowState.Detached && dr.RowState != DataRowState.Deleted
                             && key == dr["guid"].ToString()
                             && dm.DspVuList.ContainsKey(Channel))
                            {
                                val = dm.DspVuList[Channel].DspVu.Level;
                                // The tooltip shows the raw level before clamping, for example
                                // "-25.00".
                                VUToolTip.Content = val.ToString("0.00");

                                // Infinite readings and readings below -70 empty the meter.
                                if (float.IsInfinity(val) || val < min) { val = min; VU = 0; }
                                else
                                {
                                    // Normalises to 0..1 and then lifts the value by whole tick
                                    // steps of 1/12. Example: -25 gives 45/90 = 0.5, which is 6
                                    // ticks, so 1/12 is added for 0.583 and the mask is 0.417. A
                                    // reading of 10 gives 0.889, about 10.7 ticks, so 3/12 is
                                    // added for 1.139 and the mask clamps to 0.
                                    int tickCount = 12;
                                    float total = max - min;
                                    float average = 1 / (float)tickCount;
                                    float value = (val - min) / (max - min);
                                    if (value > 0)
                                    {
                                        if (value / average > 4 && value / average <= 8)
                                            value += 1.0f * average;
                                        else if (value / average > 8)
                                            value += 3.0f * average;
                                        else if (value / average <= 4)
                                            value += 1.0f * average;
                                    }

                                    // Setting VU to its current value raises no property change,
                                    // so the mask and event are updated here by hand; otherwise
                                    // the setter goes through OnPropertyChanged.
                                    if (VU == value)
                                    {
                                        MaskHeight = Math.Min(1, Math.Max(0, 1 - VU));
                                        RoutedEventArgs e = new RoutedEventArgs(VUChangedRoutedEvent, this);
                                        RaiseEvent(e);
                                    }
                                    else VU = value;
                                }
                            }
                        }, null);
                    });
                });

            }
            delay = TimeSpan.Zero;
            // These handlers all refresh the strip from the device. The Loaded handler registers
            // the control in the static map.
            CSysMess.CurDeviceChanged += CSysMess_CurDeviceChanged;
            MainWindow.UpdateDeviceInfo += CSysMess_CurDeviceChanged;
            MainWindow.UpdateGainUI += CSysMess_CurDeviceChanged;
            sliderGain.SliderValueChanged += SliderGain_SliderValueChanged;
            CSysMess.CurLanguageChanged += CSysMess_CurLanguageChanged;
            this.Loaded += GainControl_Loaded;
        }

        /// <summary>
        /// Shared by all instances. The first map is keyed by Channel; the second is keyed by
        /// channel type ("In" or "Out") and holds the selected control.
        /// </summary>
        private static Dictionary<string, GainControl> _gainControlMap = null;
        private static Dictionary<string, GainControl> _selectedGainControl = null;

        TimeSpan delay;

        private void GainControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration happens on Loaded, keyed by Channel. A later control with the same
            // Channel replaces the earlier entry; nothing here removes entries.
            _gainControlMap[this.Channel] = this;
        }

        private static int seed = 0;
        /// <summary>
        /// Returns null when nothing has been selected for that type yet.
        /// </summary>
        public static GainControl GetSelectedGainControl(string type)
        {
            if (_selectedGainControl.ContainsKey(type)) return _selectedGainControl[type]; else return null;
        }
        /// <summary>
        /// An unknown channel resolves to null, which clears the selection for that type.
        /// </summary>
        public static void SetSelectedGainControl(string type, string chan)
        {
            GainControl gc = null;
            if (_gainControlMap.ContainsKey(chan)) gc = _gainControlMap[chan];
            SetSelectedGainControl(type, gc);
        }
        /// <summary>
        /// The new value is stored before it is marked selected. That order lets OnPropertyChanged
        /// find it already current and not call back in. Reselecting the same control sets it false
        /// and then true again.
        /// </summary>
        public static void SetSelectedGainControl(string type, GainControl value)
        {
            if (_selectedGainControl.ContainsKey(type))
            {
                if (_selectedGainControl[type] != null)
                {
                    _selectedGainControl[type].IsSelected = false;
                }
            }
            _selectedGainControl[type] = value;
            if (value != null)
            {
                value.IsSelected = true;
            }
            if (type == "In" && InChannelChanged != null) InChannelChanged();
            if (type == "Out" && OutChannelChanged != null) OutChannelChanged();
        }
        /// <summary>
        /// Falls back to "Out0" or "In0" when no control of that type is selected.
        /// </summary>
        public static string SelectedOutChannel
        {
            get
            {
                GainControl gc = GetSelectedGainControl("Out");
                if (gc != null) return gc.Channel;
                return "Out0";
            }
        }
        public static string SelectedInChannel
        {
            get
            {
                GainControl gc = GetSelectedGainControl("In");
                if (gc != null) return gc.Channel;
                return "In0";
            }
        }
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        /// <summary>
        /// Setting VU to 0 goes through OnPropertyChanged, so the mask returns to full height and
        /// VUChanged is raised.
        /// </summary>
        public void ClearVU()
        {
            VU = 0;
        }
        void MainWindow_ReadVUChanged()
        {
            if (!MainWindow.ReadVU) VU = 0;
        }
        void CSysMess_CurLanguageChanged()
        {
            AppCommon.SetLanguage(this);
        }

        /// <summary>
        /// Applies a gain change from the slider, or from the text box through tbxGain_LostFocus.
        /// Nothing happens without a current device row.
        /// </summary>
        void SliderGain_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurRow != null)
            {
                // drs are the network-linked device rows for GAIN/Gain of this channel type; chans
                // are the channels linked to this one, including this channel itself.
                DataRow[] drs = FrameBuild.IsNetLink(CurRow, ChannelType, "GAIN", "Gain");
                string[] chans = FrameBuild.IsLink(CurRow, Channel, ChannelType, "GAIN", "Gain");

                foreach (string chan in chans)
                {
                    // Snapshot of each channel's gain before it is overwritten, used as the
                    // baseline for the network link comparison.
                    Gain leaderOldGain = (Gain)CurMess.GainList[chan].Gain.Clone();
                    // A linked channel gets a copy of this channel's whole Gain. For this channel,
                    // the bound Gain already holds the new value, so the snapshot's Value is set
                    // back to e.OldValue.
                    if (chan != Channel) CurMess.GainList[chan].Gain = (Gain)CurMess.GainList[Channel].Gain.Clone();
                    else
                    {
                        leaderOldGain.Value = (float)e.OldValue;
                    }
                    // Sends the channel's gain for the current device.
                    FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan], false);
                    foreach (DataRow dr in drs)
                    {
                        DevMess dm = dr["mess"] as DevMess;
                        if (dr["guid"] != CurRow["guid"])
                        {
                            // For every other linked device, CompareAndLinkObj receives the old
                            // snapshot and that device's gain for the "Value" field. The result is
                            // clamped to the slider range before it is sent.
                            CurMess.GainList[chan].Gain.CompareAndLinkObj(leaderOldGain, dm.GainList[chan].Gain, "Value");
                            dm.GainList[chan].Gain.Value = (float)FrameBuild.LimitValue(dm.GainList[chan].Gain.Value, sliderGain.Minimum, sliderGain.Maximum);
                            FrameBuild.UpdateAm(dr, dm.GainList[chan], false);
                        }
                    }
                }

                if (GainUpdated != null)
                    GainUpdated(this, chans);
            }
        }
        /// <summary>
        /// Rebuilds the strip when the device changes or the main window asks for a refresh. This
        /// only happens for the Converter and Driver interfaces, and only for a non-null row.
        /// </summary>
        void CSysMess_CurDeviceChanged(string key, DataRow dr, DevMess dm)
        {
            if (CSysMess.CurInterface != DevInterface.Converter && CSysMess.CurInterface != DevInterface.Driver) return;
            //更新范围
            if (dr != null)
            {
                // defobj holds the parameter definitions of the device; pds2 selects GAIN
                // parameters for this channel type, and pds3 selects the DANTE_CHAN definition.
                List<ParamsDefine> pds = dr["defobj"] as List<ParamsDefine>;
                List<ParamsDefine> pds2 = pds.FindAll(d => d.module == "GAIN" && d.chntype == ChannelType);
                List<ParamsDefine> pds3 = pds.FindAll(d => d.module == "DANTE_CHAN");
                foreach (ParamsDefine d in pds2)
                {
                    switch (d.parmname)
                    {
                        case "Gain":
                            // The slider range and step come from the "Gain" definition, and the
                            // text box shares the step.
                            sliderGain.Maximum = d.maxvalue;
                            sliderGain.Minimum = d.minvalue;
                            tbxGain.Step = sliderGain.Step = d.step;
                            // The tick grid rows are sized in proportion to max and -min so the
                            // row boundary sits at 0. Example: max 12 and min -60 give w = 72, so
                            // the rows are 12* and 60*.
                            double w = d.maxvalue - d.minvalue;
                            grdTick.RowDefinitions[1].Height = new GridLength(d.maxvalue, GridUnitType.Star);
                            grdTick.RowDefinitions[2].Height = new GridLength(w - d.maxvalue, GridUnitType.Star);
                            break;
                    }
                }
                // The comma-separated fixedval of the first DANTE_CHAN definition lists the
                // channels shown as Dante inputs; with no definition, the list is empty.
                string[] dans = new string[0];
                if (pds3.Count > 0)
                {
                    ParamsDefine pd = pds3.First();
                    dans = pd.fixedval.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }

                //设定参数
                UpdateGain(dm);
                // Selects which DataRow column holds the group binding string for this channel
                // type.
                string inout = "ingains";
                if (ChannelType == "In")
                {
                    // An input channel without a name is hidden, and the method returns before the
                    // group buttons are updated.
                    if (!dm.InputNames.ContainsKey(Channel))
                    {
                        Visibility = Visibility.Hidden;
                        return;
                    }
                    else
                    {
                        Visibility = Visibility.Visible;
                        ChannelName = dm.InputNames[Channel];
                        // Takes the input mode of the first InputModeList entry whose key contains
                        // Channel, and maps it to its source name.
                        uint m = dm.InputModeList.First(d => d.Key.Contains(Channel)).Value.InputMode.Mode;
                        string name = FrmInput.InputSourceNames[m];

                        // The sensitivity text stays hidden unless the mic or 48V branch below
                        // shows it.
                        textLevel.Visibility = Visibility.Hidden;
                        //输入类型
                        if (dans.Contains(Channel))
                        {
                            // Order of precedence: a Dante channel first; then for mode 0, noise,
                            // mic or 48V, and line; any other mode shows its source name.
                            InputType = "Dante";
                        }
                        else if (m == 0)
                        {
                            // The presence checks use dm, while the values shown are read from
                            // CurMess.
                            if (dm.AudioNoiseList.ContainsKey(Channel) && dm.AudioNoiseList[Channel].InputMode.Mode == 1)
                            {
                                if (CurMess.AudioNoiseList[Channel].InputMode.Mode == 1)
                                {
                                    InputType = FrmInput.NoiseNames[CurMess.NoiseMux.InputMode.Mode];
                                }
                                else
                                {
                                    InputType = "Line";
                                }
                            }
                            else if (dm.PowerList.ContainsKey(Channel) && dm.PowerList[Channel].PhantomPower.Line == 0)
                            {
                                // The sensitivity index is shown only when it is within
                                // SensitivityLevelList. The text is lowercased with "db" removed,
                                // for example "-20dB" becomes "-20".
                                int i = CurMess.PowerList[Channel].PhantomPower.SensitivityLevel;
                                if (CurMess.PowerList[Channel].PhantomPower.Power == 1)
                                {
                                    InputType = "48V";
                                }
                                else
                                {
                                    InputType = "Mic";
                                }
                                if (FrmInput.SensitivityLevelList != null && FrmInput.SensitivityLevelList.Length > i)
                                {
                                    textLevel.Visibility = Visibility.Visible;
                                    textLevel.Text = FrmInput.SensitivityLevelList[i].ToLower().Replace("db", "");
                                }
                            }
                            else
                            {
                                InputType = "Line";
                            }
                        }
                        else InputType = name;
                    }
                    inout = "ingains";
                }
                else if (ChannelType == "Out")
                {
                    if (!dm.OutputNames.ContainsKey(Channel))
                    {
                        Visibility = Visibility.Hidden;
                        return;
                    }
                    else
                    {
                        Visibility = Visibility.Visible;
                        ChannelName = dm.OutputNames[Channel];
                        // Out0 to Out3 show as Dante when "Dante" is among the input source names;
                        // other outputs show no type.
                        if (FrmInput.InputSourceNames.ContainsValue("Dante") && (Channel == "Out0" || Channel == "Out1" || Channel == "Out2" || Channel == "Out3")) InputType = "Dante";
                        else InputType = null;
                    }
                    inout = "outgains";
                }
                //分组线性更改
                string gainbindstr = DataOpr.ToString(CurRow[inout], "{0}", "");
                // The binding string is a list of entries separated by "|", each written as
                // channels-key. Example: "In0,In1-2|In2,In3-0" gives key "2" for In1. A later
                // matching entry overrides an earlier one, and entries without "-" are skipped.
                string[] binds = gainbindstr.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                string colorstr = "";
                for (int i = 0; i < binds.Length; i++)
                {
                    string[] binds2 = binds[i].Split('-');
                    if (binds2.Length > 1)
                    {
                        string[] binds3 = binds2[0].Split(',');
                        if (binds3.Contains(Channel)) { colorstr = binds2[1]; }
                    }
                }
                // Exactly the matching group button is selected; with no match, every group button
                // is cleared.
                foreach (KeyValuePair<string, SelectableButton> kv in _groupButtonMap)
                {
                    kv.Value.IsSelected = kv.Key == colorstr;
                }
            }
        }

        /// <summary>
        /// Properties are matched by name. A VU change refreshes the mask and raises VUChanged.
        /// Setting IsSelected to true from anywhere, such as focus handlers or bindings, routes
        /// through SetSelectedGainControl, so the previous control of that type is deselected.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "VU")
            {
                MaskHeight = Math.Min(1, Math.Max(0, 1 - VU));
                RoutedEventArgs args = new RoutedEventArgs(VUChangedRoutedEvent, this);
                RaiseEvent(args);
            }
            else if (e.Property.Name == "IsSelected")
            {
                if (IsSelected && GetSelectedGainControl(ChannelType) != this)
                {
                    SetSelectedGainControl(ChannelType, this);
                }
            }
        }

        private System.Windows.Controls.ToolTip _VUToolTip = null;
        private SelectableButton _btnGroup0 = null;
        private SelectableButton _btnGroup1 = null;
        private SelectableButton _btnGroup2 = null;
        private SelectableButton _btnGroup3 = null;
        private NewSlider _sliderGain = null;
        private TextBlock _textLevel = null;
        private NumberTextBox _tbxGain = null;
        private Grid _grdTick = null;
        private SelectableButton _btnLimit = null;
        private SelectableButton _btnCompress = null;
        private SelectableButton _btnAFC = null;
        private SelectableButton _btnNG = null;
        private SelectableButton _btnDelay = null;
        private SelectableButton _btnInPhase = null;
        private SelectableButton _btnOutPhase = null;
        private SelectableButton _btnEQ = null;
        private SelectableButton _btnMute = null;
        private SelectableButton _btnExtend = null;

        /// <summary>
        /// Clicking the strip makes it the selected control for its channel type.
        /// </summary>
        private void gainControl_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedGainControl(ChannelType, this);
        }

        private void tbxGain_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Enter commits the typed gain by moving keyboard focus to the slider, which takes focus
        /// away from the text box.
        /// </summary>
        private void tbxGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sliderGain.Focus();
            }
        }


        /// <summary>
        /// Opens the channel link dialog for this channel type; the gain controls are refreshed
        /// only when the dialog returns true.
        /// </summary>
        private void groupClick(object sender, RoutedEventArgs e)
        {
            // 通道联调分组
            WpfApp.Form.SubForm.FrmChannelLink frm = new WpfApp.Form.SubForm.FrmChannelLink(ChannelType);
            if (frm.ShowDialog() == true) MainWindow.UpdateGainControl();
        }

        /// <summary>
        /// Binds the slider and text box to this channel's Gain and sets the toggle states from dm.
        /// The DataContexts are cleared first, so a channel missing from GainList is left hidden
        /// with nothing bound.
        /// </summary>
        public void UpdateGain(DevMess dm)
        {
            sliderGain.DataContext = null;
            tbxGain.DataContext = null;
            if (!dm.GainList.ContainsKey(Channel))
            {
                Visibility = Visibility.Hidden;return;
            }
            else Visibility = Visibility.Visible;
            sliderGain.DataContext = dm.GainList[Channel].Gain;
            tbxGain.DataContext = dm.GainList[Channel].Gain;
            // For inputs, Converter shows AFC and Driver shows Extend; outputs show neither.
            if (ChannelType == "In")
            {
                if (CSysMess.CurInterface == DevInterface.Converter)
                {
                    btnAFC.Visibility = Visibility.Visible;
                    btnExtend.Visibility = Visibility.Collapsed;
                }
                else if (CSysMess.CurInterface == DevInterface.Driver)
                {
                    btnExtend.Visibility = Visibility.Visible;
                    btnAFC.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                btnAFC.Visibility = Visibility.Collapsed;
                btnExtend.Visibility = Visibility.Collapsed;
            }
            // Each toggle is selected when its bypass or off flag is 0. A channel absent from a
            // list keeps the button's previous state.
            if (dm.FeedBackList.ContainsKey(Channel)) btnAFC.IsSelected = dm.FeedBackList[Channel].FeedBack.On_Off == 0;
            if (dm.ExtendBypassList.ContainsKey(Channel)) btnExtend.IsSelected = dm.ExtendBypassList[Channel].Bypass.BpValue == 0;
            if (dm.CompBypassList.ContainsKey(Channel)) btnCompress.IsSelected = dm.CompBypassList[Channel].Bypass.BpValue == 0;
            if (dm.DelayList.ContainsKey(Channel)) btnDelay.IsSelected = dm.DelayList[Channel].Delay.Bypass == 0;
            // EQ is selected only when every PEQ band is unbypassed; an empty band array leaves it
            // selected.
            bool onoff = true;
            for (int i = 0; i < dm.PeqList[Channel].Length; i++)
                onoff = onoff && dm.PeqList[Channel][i].Peq.Bypass == 0;
            btnEQ.IsSelected = onoff;
            if (dm.ClipBypassList.ContainsKey(Channel)) btnLimit.IsSelected = dm.ClipBypassList[Channel].Bypass.BpValue == 0;
            // Unlike the bypass buttons, mute is selected when Mute is 1, and phase is selected
            // when Phase is 0.
            btnMute.IsSelected = dm.GainList[Channel].Gain.Mute == 1;
            SelectableButton btnP = ChannelType == "In" ? btnInPhase : btnOutPhase;
            btnP.IsSelected = dm.GainList[Channel].Gain.Phase == 0;
            if (dm.NgBypassList.ContainsKey(Channel)) btnNG.IsSelected = dm.NgBypassList[Channel].Bypass.BpValue == 0;
        }

        /// <summary>
        /// The slider value captured when the text box gains focus; it is the old value reported
        /// for the next commit.
        /// </summary>
        private double oldval = 0;
        private void tbxGain_GotFocus(object sender, RoutedEventArgs e)
        {
            oldval = sliderGain.Value;
            this.IsSelected = true;
        }
        /// <summary>
        /// Commits the text as a gain change only when it parses as a double; unparsable text is
        /// ignored and oldval is kept.
        /// </summary>
        private void tbxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            double newval = 0;
            if (double.TryParse(tbxGain.Text, out newval))
            {
                SliderGain_SliderValueChanged(this, new RoutedPropertyChangedEventArgs<double>(oldval, newval));
                oldval = newval;
            }
        }

        /// <summary>
        /// Writes 1 when the button reads selected and 0 otherwise. Writing 1 first asks for
        /// confirmation with message M0086, and the change is skipped unless the answer is Yes. The
        /// compressor and AFC handlers below follow the same pattern.
        /// </summary>
        private void btnLimit_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.ClipBypassList.ContainsKey(Channel))
            {
                uint value = (uint)(btnLimit.IsSelected ? 1 : 0);
                if (value == 0 || AppCommon.ShowYesNoQuestion("M0086") == System.Windows.Forms.DialogResult.Yes)
                {
                    MainWindow.Form.frmLimit.SetLimitBypass(Channel, value,true);
                }
            }
        }

        private void btnCompress_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.CompBypassList.ContainsKey(Channel))
            {
                uint value = (uint)(btnCompress.IsSelected ? 1 : 0);
                if (value == 0 || AppCommon.ShowYesNoQuestion("M0085") == System.Windows.Forms.DialogResult.Yes)
                {
                    MainWindow.Form.frmComp_Out.SetCompressBypass(Channel, value,true);
                }
            }
        }

        private void btnAFC_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.FeedBackList.ContainsKey(Channel))
            {
                uint value = (uint)(btnAFC.IsSelected ? 1 : 0);
                if (value == 0 || AppCommon.ShowYesNoQuestion("M0087") == System.Windows.Forms.DialogResult.Yes)
                {
                    MainWindow.Form.frmAFC.SetAFCBypass(Channel, value, true);
                }
            }
        }

        /// <summary>
        /// Same mapping as the limiter, but without a confirmation question.
        /// </summary>
        private void btnNG_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.NgBypassList.ContainsKey(Channel))
            {
                uint value = (uint)(btnNG.IsSelected ? 1 : 0);
                MainWindow.Form.frmNoiseGate.SetNGBypass(Channel, value,true);
            }
        }

        /// <summary>
        /// Sets the delay bypass through FrmDelay, then refreshes the buttons on the delay form for
        /// this channel type.
        /// </summary>
        private void btnDelay_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.DelayList.ContainsKey(Channel))
            {
                byte value = (byte)(btnDelay.IsSelected ? 1 : 0);
                FrmDelay.SetDelayBypass(Channel, ChannelType, value,true);
                if (ChannelType == "In") MainWindow.Form.frmDelay_In.ResetButton(); else MainWindow.Form.frmDelay_Out.ResetButton();
            }
        }

        /// <summary>
        /// Writes the phase of this channel through UpdateGainValue, then refreshes the main gain
        /// view and the input or output form buttons.
        /// </summary>
        private void btnPhase_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.GainList.ContainsKey(Channel))
            {
                SelectableButton btnP = ChannelType == "In" ? btnInPhase : btnOutPhase;
                byte value = (byte)(btnP.IsSelected ? 1 : 0);
                UpdateGainValue(Channel, ChannelType, "Phase", value);
                MainWindow.Form.UpdateGain();
                if (ChannelType == "In") MainWindow.Form.frmInput.ResetButton(); else MainWindow.Form.frmOutput.ResetButton();
            }
        }

        /// <summary>
        /// Selects this strip before applying the EQ bypass on the form for its channel type. The
        /// click is marked handled so it stops routing further.
        /// </summary>
        private void btnEQ_Click(object sender, RoutedEventArgs e)
        {
            FrmEQ frmEQ = ChannelType == "In" ? MainWindow.Form.frmEQ_In : MainWindow.Form.frmEQ_Out;
            SetSelectedGainControl(ChannelType, this);
            frmEQ.UpdateEQBypass(Channel, ChannelType, (byte)(btnEQ.IsSelected ? 1 : 0));
            MainWindow.Form.UpdateGain();
            e.Handled = true;
        }

        /// <summary>
        /// Writes 0 when the button reads selected and 1 otherwise, then refreshes the main gain
        /// view and the input form buttons.
        /// </summary>
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.GainList.ContainsKey(Channel))
            {
                byte value = (byte)(btnMute.IsSelected ? 0 : 1);
                UpdateGainValue(Channel, ChannelType, "Mute", value);
                MainWindow.Form.UpdateGain();
                MainWindow.Form.frmInput.ResetButton();
            }
        }

        /// <summary>
        /// Sets Phase or Mute on the current device's gain, then spreads it the same way as the
        /// slider handler: copied to linked channels and compared against linked network devices.
        /// It does nothing without a current device row.
        /// </summary>
        public static void UpdateGainValue(string channel, string channelType, string param, byte val)
        {
            DataRow dr0 = CSysMess.CurDevRow;
            DevMess dm0 = CSysMess.CurMess;
            if (dr0 != null)
            {
                if (param == "Phase") dm0.GainList[channel].Gain.Phase = val;
                else if (param == "Mute") dm0.GainList[channel].Gain.Mute = val;
                DataRow[] drs = FrameBuild.IsNetLink(dr0, channelType, "GAIN", param);
                string[] chans = FrameBuild.IsLink(dr0, channel, channelType, "GAIN", param);
                foreach (string chan in chans)
                {
                    Gain leaderOldGain = (Gain)dm0.GainList[chan].Gain.Clone();
                    if (chan != channel) dm0.GainList[chan].Gain = (Gain)dm0.GainList[channel].Gain.Clone();
                    else
                    {
                        // The old snapshot for the source channel assumes a 0/1 toggle: writing 1
                        // records 0 as the previous value, and writing 0 records 1.
                        if (param == "Phase") leaderOldGain.Phase = (byte)(1 - val);
                        else if (param == "Mute") leaderOldGain.Mute = (byte)(1 - val);
                    }

                    FrameBuild.UpdateAm(dr0, dm0.GainList[chan], false);
                    foreach (DataRow dr in drs)
                    {
                        DevMess dm = dr["mess"] as DevMess;
                        if (dr["guid"] != dr0["guid"])
                        {
                            dm0.GainList[chan].Gain.CompareAndLinkObj(leaderOldGain, dm.GainList[chan].Gain, param);
                            FrameBuild.UpdateAm(dr, dm.GainList[chan], false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Up and Down step the slider by one step, clamped to its range, and commit at once
        /// through the LostFocus handler; a read-only text box ignores the keys.
        /// </summary>
        private void tbxGain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (tbxGain.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                double value = sliderGain.Value;
                value += sliderGain.Step;
                if (value > sliderGain.Maximum) value = sliderGain.Maximum;
                sliderGain.Value = value;
                tbxGain_LostFocus(tbxGain, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                double value = sliderGain.Value;
                value -= sliderGain.Step;
                if (value < sliderGain.Minimum) value = sliderGain.Minimum;
                sliderGain.Value = value;
                tbxGain_LostFocus(tbxGain, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Focusing the slider selects this strip, through the IsSelected handling in
        /// OnPropertyChanged.
        /// </summary>
        private void sliderGain_GotFocus(object sender, RoutedEventArgs e)
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// Writes 1 when the button reads selected and 0 otherwise to the extend bypass, without a
        /// confirmation question.
        /// </summary>
        private void btnExtend_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.ExtendBypassList.ContainsKey(Channel))
            {
                uint value = (uint)(btnExtend.IsSelected ? 1 : 0);
                MainWindow.Form.frmExtend.SetExtendBypass(Channel, value, true);
            }
        }
    }
}

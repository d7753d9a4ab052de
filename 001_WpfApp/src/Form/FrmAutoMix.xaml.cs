/*
 * Drives the auto-mix page. It maps the current device's AutoMix-Out mixers onto eight toggle
 * buttons and sets the output slider ranges from the device's defdt parameter table. It also
 * writes mute, gain, time and slope changes back into the device's DevMess, then hands each
 * changed block to FrameBuild.UpdateAm. Template parts are looked up lazily by name and cached, so
 * they are usable only after ApplyTemplate runs in the constructor. OutSwitch is shared state:
 * while it is false, the output buttons stop toggling and every AutoMix-Out mixer is held muted.
 * ResetButton re-reads DevMess to repaint buttons, input channels and the settings grid.
 */
using DevOperate;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfApp.Control;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmAutoMix.xaml 的交互逻辑
    /// </summary>
    public partial class FrmAutoMix : FrmBase
    {
        /// <summary>
        /// Caches for the named template parts. Each stays null until its property first finds the
        /// part, and a failed lookup is retried on the next access because the null check runs
        /// again.
        /// </summary>
        private Grid _grdSetting = null;
        private TextSlider _sliderGain = null;
        private TextSlider _sliderRatio = null;
        private TextSlider _sliderTime = null;
        private Grid _grdAutoMixIn = null;
        private SelectableButton _btnExcu = null;
        private SelectableButton _btnOut1 = null;
        private SelectableButton _btnOut2 = null;
        private SelectableButton _btnOut3 = null;
        private SelectableButton _btnOut4 = null;
        private SelectableButton _btnOut5 = null;
        private SelectableButton _btnOut6 = null;
        private SelectableButton _btnOut7 = null;
        private SelectableButton _btnOut8 = null;
        /// <summary>
        /// The eight output buttons in fixed order. Button i receives the i-th AutoMix-Out mixer
        /// key as its Tag.
        /// </summary>
        private SelectableButton[] AutoOutList = null;
        /// <summary>
        /// Starts true, so the output buttons toggle mutes until the execute button turns the
        /// switch off.
        /// </summary>
        private bool mOutSwitch = true;

        private Grid grdSetting
        {
            get
            {
                // FindName returns null before the template is applied, and the as cast also
                // yields null if the part has another type.
                if (_grdSetting == null) _grdSetting = Template.FindName("grdSetting", this) as Grid;
                return _grdSetting;
            }
        }

        private TextSlider sliderGain
        {
            get
            {
                if (_sliderGain == null) _sliderGain = Template.FindName("sliderGain", this) as TextSlider;
                return _sliderGain;
            }
        }

        private TextSlider sliderRatio
        {
            get
            {
                if (_sliderRatio == null) _sliderRatio = Template.FindName("sliderRatio", this) as TextSlider;
                return _sliderRatio;
            }
        }

        private TextSlider sliderTime
        {
            get
            {
                if (_sliderTime == null) _sliderTime = Template.FindName("sliderTime", this) as TextSlider;
                return _sliderTime;
            }
        }

        private Grid grdAutoMixIn
        {
            get
            {
                if (_grdAutoMixIn == null) _grdAutoMixIn = Template.FindName("grdAutoMixIn", this) as Grid;
                return _grdAutoMixIn;
            }
        }

        private SelectableButton btnExcu
        {
            get
            {
                if (_btnExcu == null) _btnExcu = Template.FindName("btnExcu", this) as SelectableButton;
                return _btnExcu;
            }
        }

        private SelectableButton btnOut1
        {
            get
            {
                if (_btnOut1 == null) _btnOut1 = Template.FindName("btnOut1", this) as SelectableButton;
                return _btnOut1;
            }
        }

        private SelectableButton btnOut2
        {
            get
            {
                if (_btnOut2 == null) _btnOut2 = Template.FindName("btnOut2", this) as SelectableButton;
                return _btnOut2;
            }
        }

        private SelectableButton btnOut3
        {
            get
            {
                if (_btnOut3 == null) _btnOut3 = Template.FindName("btnOut3", this) as SelectableButton;
                return _btnOut3;
            }
        }

        private SelectableButton btnOut4
        {
            get
            {
                if (_btnOut4 == null) _btnOut4 = Template.FindName("btnOut4", this) as SelectableButton;
                return _btnOut4;
            }
        }

        private SelectableButton btnOut5
        {
            get
            {
                if (_btnOut5 == null) _btnOut5 = Template.FindName("btnOut5", this) as SelectableButton;
                return _btnOut5;
            }
        }

        private SelectableButton btnOut6
        {
            get
            {
                if (_btnOut6 == null) _btnOut6 = Template.FindName("btnOut6", this) as SelectableButton;
                return _btnOut6;
            }
        }

        private SelectableButton btnOut7
        {
            get
            {
                if (_btnOut7 == null) _btnOut7 = Template.FindName("btnOut7", this) as SelectableButton;
                return _btnOut7;
            }
        }

        private SelectableButton btnOut8
        {
            get
            {
                if (_btnOut8 == null) _btnOut8 = Template.FindName("btnOut8", this) as SelectableButton;
                return _btnOut8;
            }
        }

        public bool OutSwitch
        {
            get { return mOutSwitch; }
            set
            {
                // Turning the switch off mutes every AutoMix-Out mixer in memory only; the
                // UpdateAm calls that pass these mutes on come afterwards in btnExcu_Click.
                // Turning it on changes nothing else, so the outputs stay muted until each is
                // toggled.
                mOutSwitch = value;
                if (!value)
                {
                    var dr = CSysMess.CurDevRow;
                    var dm = dr["mess"] as DevMess;
                    // Matches by substring, so any key that contains AutoMix-Out is muted.
                    dm.MixerList.Where(d => d.Key.Contains("AutoMix-Out")).ToList().ForEach(d => { d.Value.Mixer.Mute = 1; });
                    MainWindow.UpdateMix("");
                    ResetButton();
                }
            }
        }

        public FrmAutoMix()
        {
            InitializeComponent();
            // Applies the template now so the button properties below can find their parts.
            // Without this, the array would hold nulls and the Click wiring would fail.
            ApplyTemplate();
            AutoOutList = new SelectableButton[8] { btnOut1, btnOut2, btnOut3, btnOut4, btnOut5, btnOut6, btnOut7, btnOut8 };

            for (int i = 0; AutoOutList.Length > i; i++)
            {
                var ctrl = AutoOutList[i];
                // Each handler captures the ctrl declared inside the loop body, so a click affects
                // only that button's own mixer.
                ctrl.Click += (s, e) =>
                {
                    if (OutSwitch)
                    {
                        var dr = CSysMess.CurDevRow;
                        var dm = dr["mess"] as DevMess;
                        if (ctrl.Tag != null)
                        {
                            var mixer = ctrl.Tag.ToString();
                            if (dm.MixerList.ContainsKey(mixer))
                            {
                                // Flips Mute between 0 and 1: 1 - 0 gives 1, and 1 - 1 gives 0.
                                dm.MixerList[mixer].Mixer.Mute = (byte)(1 - dm.MixerList[mixer].Mixer.Mute);
                                FrameBuild.UpdateAm(dr, dm.MixerList[mixer], false);
                                // A selected button means its mixer is muted.
                                ctrl.IsSelected = dm.MixerList[mixer].Mixer.Mute == 1;
                            }
                        }
                        MainWindow.UpdateMix("");
                    }
                    // Runs even when OutSwitch is off, so every click refreshes the home page.
                    ResetHomePageAutoMix();
                };
            }

            // Subscribed after FrmBase's own OnDeviceChanged, so both handlers are attached to a
            // device change.
            CSysMess.CurDeviceChanged += CSysMess_CurDeviceChanged;
            MainWindow.UpdateDeviceInfo += CSysMess_CurDeviceChanged;
        }

        private void CSysMess_CurDeviceChanged(string guid, DataRow dr, DevMess dm)
        {
            if (dr == null)
                return;
            // Ignored unless the auto-mix interface is current, so the slider ranges and button
            // tags are rebuilt only for this page.
            if (CSysMess.CurInterface != DevInterface.AutoMix)
                return;
            var dt = dr["defdt"] as DataTable;
            // Each query must return at least one row, since only the first row's maxvalue,
            // minvalue and step are read.
            var curr = dt.Select("module='AutoMix_Out_Set' and parmname='Out_Gain'");
            var currt = dt.Select("module='AutoMix_Out_Set' and parmname='Response_Time'");
            var currs = dt.Select("module='AutoMix_Out_Set' and parmname='Slope'");
            sliderGain.Maximum = DataOpr.ToFloat(curr[0]["maxvalue"], 0f);
            sliderTime.Maximum = DataOpr.ToUint32(currt[0]["maxvalue"], 0u);
            sliderRatio.Maximum = DataOpr.ToFloat(currs[0]["maxvalue"], 0f);
            sliderGain.Minimum = DataOpr.ToFloat(curr[0]["minvalue"], 0f);
            sliderTime.Minimum = DataOpr.ToUint32(currt[0]["minvalue"], 0u);
            sliderRatio.Minimum = DataOpr.ToFloat(currs[0]["minvalue"], 0f);
            sliderGain.Step = DataOpr.ToFloat(curr[0]["step"], 0f);
            sliderTime.Step = DataOpr.ToUint32(currt[0]["step"], 0u);
            sliderRatio.Step = DataOpr.ToFloat(currs[0]["step"], 0f);
            // Tags follow MixerList enumeration order. Matches beyond the last button are not
            // shown, and buttons without a match keep a null Tag.
            var pp = dm.MixerList.Where(d => d.Key.Contains("AutoMix-Out")).Take(AutoOutList.Length);
            // Clears every Tag first, so keys from the previous device do not stay on buttons for
            // which the new device has no mixer.
            foreach (var b in AutoOutList)
                b.Tag = null;
            int i = 0;
            foreach (var p in pp)
            {
                AutoOutList[i].Tag = p.Key;
                i++;
            }
            ResetButton();
        }
        /// <summary>
        /// Asks the home page to redraw the auto-mix state of each output channel of the current
        /// device.
        /// </summary>
        public void ResetHomePageAutoMix()
        {
            var dev = CSysMess.CurMess;
            foreach (var item in dev.OutputNames)
                MainWindow.Form.homePage.ResetAutoMix(item.Key);
        }



        private void btnExcu_Click(object sender, RoutedEventArgs e)
        {
            // Setting OutSwitch to false mutes all outputs and repaints. Setting it to true only
            // lets the output buttons toggle again.
            OutSwitch = !OutSwitch;
            ResetButton();
            var dr = CurRow;
            var dm = CurMess;
            var list = CurMess.MixerList.Where(d => d.Key.Contains("AutoMix-Out")).ToList();
            // Passes every AutoMix-Out mixer to UpdateAm, so the mutes set by the OutSwitch setter
            // reach FrameBuild.
            foreach (var item in list)
            {
                FrameBuild.UpdateAm(dr, item.Value, false);
            }
            ResetHomePageAutoMix();
        }


        /// <summary>
        /// Restores every auto-mix parameter from the defvalue column of the defdt table: first per
        /// input channel, then the shared output block, then the output mutes. Each query needs at
        /// least one row, and each defvalue must parse as its target type. Otherwise the reset
        /// stops partway, after the earlier channels were already sent.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            var dr = CurRow;
            var cr = CurMess;
            var dt = dr["defdt"] as DataTable;
            var currp = dt.Select("module='AutoMix_In_Set' and parmname='Pre_Gain'");
            var currm = dt.Select("module='AutoMix_In_Set' and parmname='Mute'");
            var curra = dt.Select("module='AutoMix_In_Set' and parmname='Auto'");
            var currmr = dt.Select("module='AutoMix_In_Set' and parmname='Priority'");
            var currg = dt.Select("module='AutoMix_Out_Set' and parmname='Out_Gain'");
            var currt = dt.Select("module='AutoMix_Out_Set' and parmname='Response_Time'");
            var currs = dt.Select("module='AutoMix_Out_Set' and parmname='Slope'");
            // The cast in foreach requires every child of grdAutoMixIn to be an AutoMixChannel.
            foreach (AutoMixChannel item in grdAutoMixIn.Children)
            {
                cr.AutoMixInList[item.Channel].Mixer.Priority = ushort.Parse(currmr[0]["defvalue"].ToString());
                cr.AutoMixInList[item.Channel].Mixer.Mute = byte.Parse(currm[0]["defvalue"].ToString());
                cr.AutoMixInList[item.Channel].Mixer.Auto = byte.Parse(curra[0]["defvalue"].ToString());
                cr.AutoMixInList[item.Channel].Mixer.Pre_Gain = float.Parse(currp[0]["defvalue"].ToString());
                FrameBuild.UpdateAm(dr, cr.AutoMixInList[item.Channel], false);
            }
            cr.AutoMixOut.Mixer.Out_Gain = float.Parse(currg[0]["defvalue"].ToString());
            cr.AutoMixOut.Mixer.ResponseTime = uint.Parse(currt[0]["defvalue"].ToString());
            cr.AutoMixOut.Mixer.Slope = float.Parse(currs[0]["defvalue"].ToString());
            FrameBuild.UpdateAm(dr, cr.AutoMixOut, false);

            var curro = dt.Select("module='MIXER' and parmname='Mute'");
            // The MIXER Mute default is a comma-separated list of mixer keys that start unmuted.
            // Empty entries are dropped.
            var defvalue = curro[0]["defvalue"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var mixerList = cr.MixerList.Where(d => d.Key.Contains("AutoMix-Out")).ToList();
            foreach (var item in mixerList)
            {
                // Uses an exact key match against the list, not a substring match. With a default
                // of X,Y, the mixers keyed X and Y get Mute 0 and every other AutoMix-Out mixer
                // gets 1.
                item.Value.Mixer.Mute = (byte)(defvalue.Contains(item.Key) ? 0 : 1);
                FrameBuild.UpdateAm(dr, item.Value, false);
            }

            MainWindow.UpdateMix("");
            ResetButton();
        }


        private void ResetButton()
        {
            foreach (var item in AutoOutList)
            {
                // A button whose Tag is not a key of MixerList shows as not selected.
                item.IsSelected = item.Tag != null && CurMess.MixerList.ContainsKey(item.Tag.ToString())
                    && CurMess.MixerList[item.Tag.ToString()].Mixer.Mute == 1;
            }
            // Re-binds each input channel to the current device's mixer for its Channel, then lets
            // the control repaint its own buttons.
            foreach (AutoMixChannel item in grdAutoMixIn.Children)
            {
                // Clearing DataContext first forces the bindings to re-read even when the same
                // Mixer object is assigned again. Setting a dependency property to its current
                // value raises no change.
                item.DataContext = null;
                item.DataContext = CurMess.AutoMixInList[item.Channel].Mixer;
                item.ResetButton();
            }
            // The execute button shows as selected while the outputs are switched off.
            btnExcu.IsSelected = !OutSwitch;

            // Cleared for the same reason as the input channels above, so the sliders re-read
            // AutoMixOut.Mixer.
            grdSetting.DataContext = null;
            grdSetting.DataContext = CurMess.AutoMixOut.Mixer;
            ResetHomePageAutoMix();
        }

        /// <summary>
        /// Uses nothing from the event arguments and sends the whole AutoMixOut block as it stands.
        /// Gain, time and slope therefore go out together, whichever slider moved.
        /// </summary>
        private void slider_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var dr = CurRow;
            var dm = CurMess;
            FrameBuild.UpdateAm(dr, dm.AutoMixOut, false);
        }
    }
}

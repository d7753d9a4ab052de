/*
 * Builds a grid of mixer crosspoint buttons, with input labels across the top row and output
 * labels down the first column, and ties each button (tagged "In{i}-Out{j}") to the entry with the
 * same key in the current device's MixerList. A single click makes a crosspoint the gain slider's
 * target, a double click toggles its mute, and the clear and reset buttons rewrite every
 * crosspoint. These edits send the changed mixer through FrameBuild.UpdateAm and then refresh the
 * home page matrix. ResetButton redraws each button either as a gain/mute crosspoint or, when
 * auto-mix is active for its input and output, as an auto-mix button. A device change rescales the
 * slider from the parameter definitions and collapses rows and columns that have no name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DevOperate;
using System.Windows.Threading;
using WpfApp.Control;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmMatrixMix.xaml 的交互逻辑
    /// </summary>
    public partial class FrmMatrixMix : FrmBase
    {
        private SelectableButton _btnReset = null;
        private SelectableButton _btnClear = null;
        private NewSlider _sliderGain = null;
        private NumberTextBox _tbxGain = null;
        private Grid _grid = null;
        /// <summary>
        /// Input labels keyed "In0", "In1"… and output labels keyed "Out0", "Out1"…;
        /// OnDeviceChanged walks these in enumeration order, pairing each label with the next grid
        /// column or row index starting at 1.
        /// </summary>
        private Dictionary<string, TextBlock> _inTextMap = new Dictionary<string, TextBlock>();
        private Dictionary<string, TextBlock> _outTextMap = new Dictionary<string, TextBlock>();
        /// <summary>
        /// Crosspoint the gain slider currently edits; null until the first successful click.
        /// </summary>
        private SelectableButton selectedButton = null;
        /// <summary>
        /// Every crosspoint button keyed by its tag, 64 with the default counts.
        /// </summary>
        private Dictionary<string, SelectableButton> btnMap = new Dictionary<string, SelectableButton>();
        /// <summary>
        /// Template parts are looked up on first access and cached, so they resolve only once the
        /// template has been applied.
        /// </summary>
        private SelectableButton btnReset { get { if (_btnReset == null) _btnReset = this.Template.FindName("btnReset", this) as SelectableButton; return _btnReset; } }
        private SelectableButton btnClear { get { if (_btnClear == null) _btnClear = this.Template.FindName("btnClear", this) as SelectableButton; return _btnClear; } }
        private NewSlider sliderGain { get { if (_sliderGain == null) _sliderGain = this.Template.FindName("sliderGain", this) as NewSlider; return _sliderGain; } }
        private NumberTextBox tbxGain { get { if (_tbxGain == null) _tbxGain = this.Template.FindName("tbxGain", this) as NumberTextBox; return _tbxGain; } }
        private Grid grid { get { if (_grid == null) _grid = this.Template.FindName("grid", this) as Grid; return _grid; } }

        public FrmMatrixMix()
        {
            InitializeComponent();
            // The template must be applied before InitRoute, which finds the grid through
            // Template.FindName.
            this.ApplyTemplate();
            InitRoute();
            MainWindow.UpdateAutoMix += MainWindow_UpdateAutoMix;
            this.IsVisibleChanged += FrmMatrixMix_IsVisibleChanged;
        }

        void FrmMatrixMix_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On becoming visible with nothing selected, the first crosspoint is clicked so the
            // slider has a target; Btn_Click ignores this while no device row is loaded.
            if (this.Visibility == Visibility.Visible)
            {
                if (selectedButton == null)
                    Btn_Click(btnMap.First().Value, null);
            }
        }

        /// <summary>
        /// Row 0 and column 0 hold labels, so the crosspoint for input i and output j sits at
        /// column i+1, row j+1; for example, In2-Out5 goes to column 3, row 6.
        /// </summary>
        private void InitRoute(int inCount = 8, int outCount = 8)
        {
            Grid grid = this.Template.FindName("grid", this) as Grid;
            _inTextMap.Clear();
            _outTextMap.Clear();
            for (int i = 0; i < inCount; i++)
            {
                TextBlock tbk = new TextBlock { FontSize = 15, TextAlignment = TextAlignment.Center, Margin = new Thickness(6, 3, 6, 3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White, };
                string key = "In" + i;
                // Without device info, labels fall back to char arithmetic: i = 0 gives "In A" and
                // j = 0 gives "Out 1".
                if (CurMess == null)
                    tbk.Text = "In " + (char)(i + 65);
                else
                    tbk.Text = CurMess.InputNames[key];
                _inTextMap.Add(key, tbk);
                grid.Children.Add(tbk);
                Grid.SetColumn(tbk, 1 + i);
                Grid.SetRow(tbk, 0);
            }
            for (int j = 0; j < outCount; j++)
            {
                TextBlock tbk = new TextBlock { FontSize = 15, TextAlignment = TextAlignment.Center, Margin = new Thickness(6, 3, 6, 3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White, };
                string key = "Out" + j;
                if (CurMess == null)
                    tbk.Text = "Out " + (char)(j + 49);
                else
                    tbk.Text = CurMess.OutputNames["Out" + j];
                _outTextMap.Add(key, tbk);
                grid.Children.Add(tbk);
                Grid.SetColumn(tbk, 0);
                Grid.SetRow(tbk, 1 + j);
            }

            for (int i = 0; i < inCount; i++)
            {
                for (int j = 0; j < outCount; j++)
                {
                    // This tag is both the MixerList key and the string that the handlers split on
                    // '-' into input and output parts.
                    string tag = "In" + i + "-Out" + j;
                    SelectableButton button = new SelectableButton
                    {
                        Tag = tag,
                        Style = (Style)this.FindResource("styleSeletableBtn"),
                    };
                    grid.Children.Add(button);
                    Grid.SetColumn(button, i + 1);
                    Grid.SetRow(button, j + 1);
                    button.Click += Btn_Click;
                    button.MouseDoubleClick += Btn_MouseDoubleClick;
                    // Indexer assignment overwrites an existing tag instead of throwing, unlike
                    // the label maps, which are cleared first.
                    btnMap[tag] = button;
                }
            }
        }

        void Btn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Crosspoints in auto-mix mode are left unchanged; the mute toggles only when the
            // output's "AutoMix-Out{j}" mixer is missing or muted, or the input's auto-mix entry
            // is missing or has Auto other than 1.
            if (this.CurRow == null) return;
            SelectableButton btn = sender as SelectableButton;
            string[] strs = btn.Tag.ToString().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            string inCh = strs[0];
            string outCh = strs[1];
            string outChMixerkey = "AutoMix-" + outCh;
            var dev = this.CurMess;
            if (!(dev.MixerList.ContainsKey(outChMixerkey) && dev.AutoMixInList.ContainsKey(inCh) && dev.AutoMixInList[inCh].Mixer.Auto == 1 && dev.MixerList[outChMixerkey].Mixer.Mute == 0))
            {
                btn.IsSelected = !btn.IsSelected;
                var ch = selectedButton.Tag.ToString();
                // The selected state maps to Mute 0 and the unselected state to Mute 1.
                dev.MixerList[ch].Mixer.Mute = (byte)(btn.IsSelected ? 0 : 1);
                FrameBuild.UpdateAm(this.CurRow, dev.MixerList[ch], false);
            }
            // The home page matrix is refreshed even when the mute was left unchanged.
            MainWindow.Form.homePage.ResetMatrix();
        }

        void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (this.CurRow == null) return;
            SelectableButton btn = sender as SelectableButton;

            // Buttons with no MixerList entry only move focus. Otherwise the slider is bound to
            // that mixer, the previous selection's border goes back to white and the new one turns
            // red.
            if (CurMess.MixerList.ContainsKey(btn.Tag.ToString()))
            {
                sliderGain.DataContext = CurMess.MixerList[btn.Tag.ToString()].Mixer;
                if (selectedButton != null)
                {
                    selectedButton.SelectedBorder = selectedButton.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    selectedButton = null;
                }
                selectedButton = btn;
                selectedButton.SelectedBorder = selectedButton.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            }
            sliderGain.Focus();
        }

        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            // Only Ethernet and J2 interfaces update this form. For other interfaces, only the
            // base handling runs.
            if (CSysMess.CurInterface != DevInterface.Eth && CSysMess.CurInterface != DevInterface.J2) return;
            if (this.CurRow != null)
            {
                List<ParamsDefine> defines = this.CurRow["defobj"] as List<ParamsDefine>;
                // The first MIXER/Gain definition sets the range and a step shared by the text box
                // and the slider.
                List<ParamsDefine> defGain = defines.FindAll(d => d.module == "MIXER" && d.parmname == "Gain");
                if (defGain.Count != 0)
                {
                    sliderGain.Maximum = defGain[0].maxvalue;
                    sliderGain.Minimum = defGain[0].minvalue;
                    tbxGain.Step = sliderGain.Step = defGain[0].step;
                }
                if (mess != null)
                {
                    int i = 1;
                    foreach (var inText in _inTextMap)
                    {
                        if (mess.InputNames.ContainsKey(inText.Key))
                        {
                            inText.Value.Text = mess.InputNames[inText.Key];
                            inText.Value.Visibility = Visibility.Visible;
                            // Named inputs get a one-star column, and unnamed ones get a zero-star
                            // column so their whole column of crosspoints collapses.
                            grid.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Star);
                        }
                        else
                        {
                            inText.Value.Visibility = Visibility.Collapsed;
                            grid.ColumnDefinitions[i].Width = new GridLength(0, GridUnitType.Star);
                        }
                        i++;
                    }
                    // The width shrinks by 53 for each input below 8; for example, InputNum 6
                    // gives 700 - 53 * 2 = 594.
                    MainWindow.Form.frmMatrixMix.Width = 700 - 53 * (8 - mess.InputNum); //调整音频矩阵窗口大小

                    int j = 1;
                    foreach (var outText in _outTextMap)
                    {
                        if (mess.OutputNames.ContainsKey(outText.Key))
                        {
                            outText.Value.Text = mess.OutputNames[outText.Key];
                            outText.Value.Visibility = Visibility.Visible;
                            grid.RowDefinitions[j].Height = new GridLength(1, GridUnitType.Star);
                        }
                        else
                        {
                            outText.Value.Visibility = Visibility.Collapsed;
                            grid.RowDefinitions[j].Height = new GridLength(0, GridUnitType.Star);
                        }
                        j++;
                    }
                }
                // An empty channel rebinds every button to the new device's mixers.
                ResetButton("");
                MainWindow.Form.homePage.ResetMatrix();
            }
        }

        void MainWindow_UpdateAutoMix(string channel, DataRow dr, DevMess mess)
        {
            // Only the auto-mode buttons of the named input are rebound; non-auto buttons are
            // refreshed for every channel.
            ResetButton(channel);
        }

        private void SliderGain_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's DataContext was pointed at the selected mixer by Btn_Click, and this
            // sends that mixer to the device on each value change.
            if (this.CurRow == null) return;
            if (selectedButton == null) return;
            string key = selectedButton.Tag.ToString();
            var dev = this.CurMess;
            if (dev.MixerList.ContainsKey(key))
            {
                FrameBuild.UpdateAm(this.CurRow, dev.MixerList[key], false);
            }
        }

        /// <summary>
        /// Bindings are cleared before each rebind so a button never keeps a binding to a previous
        /// mixer. Buttons without a MixerList entry are left untouched.
        /// </summary>
        private void ResetButton(string updatechannel = "")
        {
            foreach (var key in btnMap)
            {
                var dev = this.CurMess;
                if (dev.MixerList.ContainsKey(key.Key))
                {
                    string[] strs = key.Key.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    string inCh = strs[0];
                    string outCh = strs[1];
                    string outChMixerkey = "AutoMix-" + outCh;
                    // Auto mode needs all of: the output's AutoMix mixer exists and is unmuted,
                    // and the input's auto-mix entry exists with Auto == 1.
                    if (dev.MixerList.ContainsKey(outChMixerkey) && dev.AutoMixInList.ContainsKey(inCh) && dev.AutoMixInList[inCh].Mixer.Auto == 1 && dev.MixerList[outChMixerkey].Mixer.Mute == 0)
                    {
                        // An empty updatechannel matches every input; otherwise only auto buttons
                        // whose input part equals it, such as "In3", are rebound.
                        if (inCh == updatechannel || updatechannel == "")
                        {
                            // Auto buttons show the input auto-mix mixer's Pre_Gain with two
                            // decimals, always appear selected and use styleAutoBtn.
                            Binding bind = new Binding();
                            bind.StringFormat = "{0:f2}";
                            BindingOperations.ClearAllBindings(key.Value);
                            bind.Path = new PropertyPath("Pre_Gain");
                            key.Value.DataContext = dev.AutoMixInList[inCh].Mixer;
                            key.Value.IsSelected = true;
                            key.Value.Style = (Style)this.FindResource("styleAutoBtn");
                            key.Value.SetBinding(SelectableButton.TextProperty, bind);
                        }
                    }
                    else
                    {
                        // Normal buttons show the crosspoint's own Gain with one decimal and
                        // appear selected only when Mute is 0.
                        Binding bind = new Binding();
                        bind.StringFormat = "{0:f1}";
                        BindingOperations.ClearAllBindings(key.Value);
                        bind.Path = new PropertyPath("Gain");
                        key.Value.DataContext = dev.MixerList[key.Key].Mixer;
                        key.Value.IsSelected = dev.MixerList[key.Key].Mixer.Mute == 0;
                        key.Value.Style = (Style)this.FindResource("styleSeletableBtn");
                        key.Value.SetBinding(SelectableButton.TextProperty, bind);
                    }
                }
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (this.CurRow == null) return;
            // Every crosspoint with a mixer is muted, its gain set to 0 and then sent to the
            // device one at a time.
            foreach (var key in btnMap)
            {
                var dev = this.CurMess;
                if (dev.MixerList.ContainsKey(key.Key))
                {
                    dev.MixerList[key.Key].Mixer.Mute = 1;
                    dev.MixerList[key.Key].Mixer.Gain = 0;
                    FrameBuild.UpdateAm(this.CurRow, dev.MixerList[key.Key], false);
                }
            }
            ResetButton("");
            if (selectedButton != null)
            {
                // Clearing DataContext before reassigning the same Mixer object forces the slider
                // to rebind; assigning an identical value raises no change and would leave the old
                // gain shown.
                sliderGain.DataContext = null;
                sliderGain.DataContext = CurMess.MixerList[selectedButton.Tag.ToString()].Mixer;
            }
            MainWindow.Form.homePage.ResetMatrix();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            if (this.CurRow == null) return;
            List<ParamsDefine> defines = this.CurRow["defobj"] as List<ParamsDefine>;
            float Gain = 0;
            string[] Mutes = null;
            // Defaults come from the MIXER definitions: Mute's defvalue is a comma-separated list
            // of crosspoint keys to leave unmuted, and Gain's defvalue is one gain for all
            // crosspoints.
            var defMixer = defines.FindAll(d => d.module == "MIXER");
            foreach (var item in defMixer)
            {
                switch (item.parmname)
                {
                    case "Mute":
                        Mutes = item.defvalue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        break;
                    case "Gain":
                        Gain = DataOpr.ToFloat(item.defvalue);
                        break;
                }
            }
            foreach (var key in btnMap)
            {
                var dev = this.CurMess;
                if (dev.MixerList.ContainsKey(key.Key))
                {
                    // For example, a Mute defvalue of "In0-Out0,In1-Out1" unmutes those two
                    // crosspoints and mutes every other one.
                    dev.MixerList[key.Key].Mixer.Mute = (byte)(Mutes.Contains(key.Key) ? 0 : 1);
                    dev.MixerList[key.Key].Mixer.Gain = Gain;
                    FrameBuild.UpdateAm(this.CurRow, dev.MixerList[key.Key], false);
                }
            }
            ResetButton("");
            if (selectedButton != null)
            {
                // Reassigning through null makes the slider show the reset gain of the same Mixer
                // object.
                sliderGain.DataContext = null;
                sliderGain.DataContext = CurMess.MixerList[selectedButton.Tag.ToString()].Mixer;
            }
            MainWindow.Form.homePage.ResetMatrix();
        }

        #region Gain 
        private void tbxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            // The value typed into the text box is committed through the slider when the box loses
            // focus.
            sliderGain.UpdateValue();
        }

        private void tbxGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Moving focus to the slider makes the text box lose focus, which commits the
                // typed value.
                sliderGain.Focus();
            }
        }

        private void tbxGain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down step the slider by its Step and clamp to its range. For example, with
            // Step 0.5, Maximum 12 and Value 11.8, Up gives 12.3, clamped to 12.
            if (this.tbxGain.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                var val = sliderGain.Value;
                val += sliderGain.Step;
                if (val > sliderGain.Maximum) val = sliderGain.Maximum;
                sliderGain.Value = val;
                // The lost-focus handler is called directly so each arrow press is committed at
                // once while focus stays in the box.
                this.tbxGain_LostFocus(this.tbxGain, new RoutedEventArgs());
                return;
            }

            if (e.Key == Key.Down)
            {
                var val = sliderGain.Value;
                val -= sliderGain.Step;
                if (val < sliderGain.Minimum) val = sliderGain.Minimum;
                sliderGain.Value = val;
                this.tbxGain_LostFocus(this.tbxGain, new RoutedEventArgs());
                return;
            }
        }

        #endregion

    }
}

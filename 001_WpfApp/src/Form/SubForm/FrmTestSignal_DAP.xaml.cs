/*
 * Drives the device's test-signal generators (pink noise, white noise, sine) and the source chosen
 * for up to four inputs. Each button, slider or combo box changes a field of the shared Mess
 * objects and at once sends that block with FrameBuild.UpdateAm for base.Row. On load, it binds
 * the sliders to the generator objects and sets their gain ranges from the row's parameter
 * definitions. It also fills the input combo boxes from the Dante-channel and input-mode
 * definitions. After each change, ResetButton re-derives button selection and title highlighting
 * from the current state, and SourceSelectedChanged is raised when a source selection changes.
 */
namespace WpfApp.Form.SubForm
{
    using DevOperate;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using WpfApp.Control;
    using WpfApp.Operation;

    public partial class FrmTestSignal_DAP : FrmWinBase
    {
        /// <summary>
        /// Input keys locked to Dante, parsed from the "DANTE_CHAN" definition; left empty when
        /// that definition is absent.
        /// </summary>
        private string[] dantechan = new string[0];
        /// <summary>
        /// Raised after the noise-mux buttons, an input combo box or
        /// InputSourceChannel_SelectedChanged change a source selection.
        /// </summary>
        public event EventHandler SourceSelectedChanged = null;

        public FrmTestSignal_DAP()
        {
            this.InitializeComponent();
            this.Loaded += this.FrmTestSignal_Loaded;
        }

        private void btnPink_Click(object sender, RoutedEventArgs e)
        {
            if (base.Row != null)
            {
                // Subtracting from 1 flips OnOff between 0 and 1; for example, 1 becomes 0 and 0
                // becomes 1.
                CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff = (byte) (1 - CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff);
                this.ResetButton();
                FrameBuild.UpdateAm(base.Row, Mess.DevPinkNoise, false);
            }
        }

        private void btnPinkSelected_Click(object sender, RoutedEventArgs e)
        {
            // Noise-mux mode 1 picks pink, 0 picks sine and 2 picks white; ResetButton highlights
            // the group that matches these values.
            Mess.NoiseMux.InputMode.Mode = 1;
            this.ResetButton();
            FrameBuild.UpdateAm(base.Row, Mess.NoiseMux, false);
            if (this.SourceSelectedChanged != null)
            {
                this.SourceSelectedChanged(this, EventArgs.Empty);
            }
        }

        private void btnSine_Click(object sender, RoutedEventArgs e)
        {
            if (base.Row != null)
            {
                Mess.DevSineWave.SineWave.OnOff = (byte) (1 - Mess.DevSineWave.SineWave.OnOff);
                this.ResetButton();
                FrameBuild.UpdateAm(base.Row, Mess.DevSineWave, false);
            }
        }

        private void btnSineSelected_Click(object sender, RoutedEventArgs e)
        {
            Mess.NoiseMux.InputMode.Mode = 0;
            this.ResetButton();
            FrameBuild.UpdateAm(base.Row, Mess.NoiseMux, false);
            if (this.SourceSelectedChanged != null)
            {
                this.SourceSelectedChanged(this, EventArgs.Empty);
            }
        }

        private void btnWhite_Click(object sender, RoutedEventArgs e)
        {
            if (base.Row != null)
            {
                CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff = (byte) (1 - CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff);
                this.ResetButton();
                FrameBuild.UpdateAm(base.Row, Mess.DevWhiteNoise, false);
            }
        }

        private void btnWhiteSelected_Click(object sender, RoutedEventArgs e)
        {
            Mess.NoiseMux.InputMode.Mode = 2;
            this.ResetButton();
            FrameBuild.UpdateAm(base.Row, Mess.NoiseMux, false);
            if (this.SourceSelectedChanged != null)
            {
                this.SourceSelectedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Index 0 sets both mode fields to 0, and index 1 sets the input mode to 0 and the
        /// audio-noise mode to 1. Index 2 sets the input mode to 1 and leaves the audio-noise mode
        /// as it was. Both blocks are sent either way.
        /// </summary>
        private void comSrcIn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyComboBox box = sender as MyComboBox;
            // Tag holds the input key shared by InputNames, InputModeList and AudioNoiseList.
            string key = box.Tag.ToString();
            // Dante-locked boxes are made non-interactive during load before their index is set,
            // so that selection sends nothing to the device.
            if (box.IsHitTestVisible)
            {
                switch (box.SelectedIndex)
                {
                    case 0:
                        Mess.InputModeList[key].InputMode.Mode = 0;
                        Mess.AudioNoiseList[key].InputMode.Mode = 0;
                        break;

                    case 1:
                        Mess.InputModeList[key].InputMode.Mode = 0;
                        Mess.AudioNoiseList[key].InputMode.Mode = 1;
                        break;

                    case 2:
                        Mess.InputModeList[key].InputMode.Mode = 1;
                        break;
                }
                this.ResetButton();
                FrameBuild.UpdateAm(base.Row, Mess.AudioNoiseList[key], false);
                FrameBuild.UpdateAm(base.Row, Mess.InputModeList[key], false);
                if (this.SourceSelectedChanged != null)
                {
                    this.SourceSelectedChanged(this, EventArgs.Empty);
                }
            }
        }

        private void FrmTestSignal_Loaded(object sender, RoutedEventArgs e)
        {
            if (base.Row != null)
            {
                List<string> source;
                List<MyComboBox> list2;
                List<TextBlock> list3;
                this.sliderPink.DataContext = Mess.DevPinkNoise.PinkNoise;
                this.sliderWhite.DataContext = Mess.DevWhiteNoise.WhiteNoise;
                this.sliderSine.DataContext = Mess.DevSineWave.SineWave;
                List<ParamsDefine> list = base.Row["defobj"] as List<ParamsDefine>;
                List<ParamsDefine> modeList = list.FindAll(d => d.module == "IN_MODE");
                List<ParamsDefine> danteList = list.FindAll(d => d.module == "DANTE_CHAN");
                List<ParamsDefine> list4 = list.FindAll(d => d.module == "PINK_NOISE");
                List<ParamsDefine> list5 = list.FindAll(d => d.module == "WHITE_NOISE");
                List<ParamsDefine> list6 = list.FindAll(d => d.module == "SINE_WAVE");
                // Only a "Gain" definition sets a slider's range; if several match, the last one
                // wins.
                foreach (ParamsDefine define in list4)
                {
                    string parmname = define.parmname;
                    if (parmname == "Gain")
                    {
                        this.sliderPink.Maximum = define.maxvalue;
                        this.sliderPink.Minimum = define.minvalue;
                        this.sliderPink.Step = define.step;
                    }
                }
                foreach (ParamsDefine define2 in list5)
                {
                    string parmname = define2.parmname;
                    if (parmname == "Gain")
                    {
                        this.sliderWhite.Maximum = define2.maxvalue;
                        this.sliderWhite.Minimum = define2.minvalue;
                        this.sliderWhite.Step = define2.step;
                    }
                }
                foreach (ParamsDefine define3 in list6)
                {
                    string parmname = define3.parmname;
                    if (parmname == "Gain")
                    {
                        this.sliderSine.Maximum = define3.maxvalue;
                        this.sliderSine.Minimum = define3.minvalue;
                        this.sliderSine.Step = define3.step;
                    }
                }
                this.dantechan = new string[0];
                if (danteList.Count != 0)
                {
                    // Empty pieces are dropped, so a value such as "A,,B" gives just two keys.
                    this.dantechan = danteList[0].fixedval.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                bool flag = false;
                if (modeList.Count != 0)
                {
                    // Only the first '|'-separated group of the IN_MODE value is searched, and
                    // Dante is offered only when it appears there as a comma-separated item. For
                    // example, "Analog,Dante|Other" sets flag.
                    string[] strArray2 = modeList[0].fixedval.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strArray = strArray2[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    flag = Array.Exists<string>(strArray, name => name == "Dante");
                }
                // An entry equal to "Dante" is added only when flag is set, so otherwise each box
                // offers just the first two choices.
                source = new List<string> { AppCommon.GetText(this, "Analog"), AppCommon.GetText(this, "Test Signal"), AppCommon.GetText(this, "Dante") };
                list2 = new List<MyComboBox> { this.comSrcIn0, this.comSrcIn1, this.comSrcIn2, this.comSrcIn3 };
                list3 = new List<TextBlock> { this.txtSrcIn0, this.txtSrcIn1, this.txtSrcIn2, this.txtSrcIn3 };
                // Combo box i is paired with label i, and each is matched to its input by the key
                // in the box's Tag.
                for (int i = 0; i < list2.Count; i++)
                {
                    list2[i].Items.Clear();
                    string key = list2[i].Tag.ToString();
                    // An input with no name hides both its combo box and its label.
                    if (!Mess.InputNames.ContainsKey(key))
                    {
                        list2[i].IsEnabled = false;
                        list2[i].Visibility = Visibility.Collapsed;
                        list3[i].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        list3[i].Text = Mess.InputNames[key];
                        // A Dante-locked input gets a single "Dante" entry, index 0, that cannot
                        // be changed.
                        if (Array.Exists<string>(this.dantechan, name => name == key))
                        {
                            list2[i].Items.Add("Dante");
                            list2[i].IsHitTestVisible = false;
                            list2[i].SelectedIndex = 0;
                        }
                        else
                        {
                            for (int j = 0; j < source.Count; j++)
                            {
                                if (source[j] != "Dante")
                                {
                                    list2[i].Items.Add(source[j]);
                                }
                                else if (flag)
                                {
                                    list2[i].Items.Add(source[j]);
                                }
                            }
                            // This reverses the selection mapping. With input mode 0, the
                            // audio-noise mode (0 or 1) is the index; otherwise index 2 is chosen.
                            // For example, input mode 0 with audio-noise mode 1 selects index 1.
                            if (Mess.InputModeList[key].InputMode.Mode == 0)
                            {
                                list2[i].SelectedIndex = (int) Mess.AudioNoiseList[key].InputMode.Mode;
                            }
                            else
                            {
                                list2[i].SelectedIndex = 2;
                            }
                            list2[i].IsHitTestVisible = true;
                        }
                    }
                }
                this.ResetButton();
            }
        }

        /// <summary>
        /// Turns all three generators off, sends all three blocks and then raises
        /// SourceSelectedChanged.
        /// </summary>
        private void InputSourceChannel_SelectedChanged(object sender, EventArgs e)
        {
            CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff = 0;
            CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff = 0;
            CSysMess.CurMess.DevSineWave.SineWave.OnOff = 0;
            this.ResetButton();
            FrameBuild.UpdateAm(base.Row, Mess.DevWhiteNoise, false);
            FrameBuild.UpdateAm(base.Row, Mess.DevPinkNoise, false);
            FrameBuild.UpdateAm(base.Row, Mess.DevSineWave, false);
            if (this.SourceSelectedChanged != null)
            {
                this.SourceSelectedChanged(this, EventArgs.Empty);
            }
        }

        private void ResetButton()
        {
            if (base.Row != null)
            {
                // A button shows selected while its generator is on (OnOff 1).
                this.btnPink.IsSelected = Mess.DevPinkNoise.PinkNoise.OnOff == 1;
                this.btnWhite.IsSelected = Mess.DevWhiteNoise.WhiteNoise.OnOff == 1;
                this.btnSine.IsSelected = Mess.DevSineWave.SineWave.OnOff == 1;
                // Only the generator picked by the noise mux gets the "bruIn" title brush, and the
                // other two turn transparent. A mode other than 0, 1 or 2 leaves the titles as
                // they were.
                switch (Mess.NoiseMux.InputMode.Mode)
                {
                    case 0:
                        this.grdSine.TitleBrush = base.FindResource("bruIn") as System.Windows.Media.Brush;
                        this.grdPink.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        this.grdWhite.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        break;

                    case 1:
                        this.grdPink.TitleBrush = base.FindResource("bruIn") as System.Windows.Media.Brush;
                        this.grdSine.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        this.grdWhite.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        break;

                    case 2:
                        this.grdWhite.TitleBrush = base.FindResource("bruIn") as System.Windows.Media.Brush;
                        this.grdSine.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        this.grdPink.TitleBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        break;
                }
            }
        }

        /// <summary>
        /// The slider's DataContext is the generator object set at load, so this handler copies no
        /// value and only sends the whole block.
        /// </summary>
        private void sliderPink_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (base.Row != null)
            {
                FrameBuild.UpdateAm(base.Row, Mess.DevPinkNoise, false);
            }
        }

        private void sliderSine_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (base.Row != null)
            {
                FrameBuild.UpdateAm(base.Row, Mess.DevSineWave, false);
            }
        }

        /// <summary>
        /// Frequency changes send the same sine block as the gain slider does.
        /// </summary>
        private void sliderSineFreq_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (base.Row != null)
            {
                FrameBuild.UpdateAm(base.Row, Mess.DevSineWave, false);
            }
        }

        private void sliderWhite_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (base.Row != null)
            {
                FrameBuild.UpdateAm(base.Row, Mess.DevWhiteNoise, false);
            }
        }
    }
}

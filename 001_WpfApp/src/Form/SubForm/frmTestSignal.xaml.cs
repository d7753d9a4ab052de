/*
 * Controls the current device's three test signal generators: pink noise, white noise and a sine
 * wave. On load it binds each slider to its generator's parameter object, takes slider limits and
 * steps from the device row's parameter definitions, and shows which generators are on. Each
 * button toggles its generator's OnOff flag, and each button or slider change sends the
 * generator's whole module through FrameBuild.UpdateAm. When the input source selection changes,
 * all three generators are switched off and sent, and SourceSelectedChanged is raised.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmTestSignal.xaml 的交互逻辑
    /// </summary>
    public partial class FrmTestSignal : FrmWinBase
    {
        public FrmTestSignal()
        {
            InitializeComponent();
            this.Loaded += FrmTestSignal_Loaded;
        }

        /// <summary>
        /// Raised after InputSourceChannel_SelectedChanged has switched all generators off, with
        /// this form as sender.
        /// </summary>
        public event EventHandler SourceSelectedChanged;

        private void FrmTestSignal_Loaded(object sender, RoutedEventArgs e)
        {
            if (Row != null)
            {
                // Both sine sliders share the SineWave object, one for gain and one for frequency.
                sliderPink.DataContext = Mess.DevPinkNoise.PinkNoise;
                sliderWhite.DataContext = Mess.DevWhiteNoise.WhiteNoise;
                sliderSine.DataContext = Mess.DevSineWave.SineWave;
                sliderSineFreq.DataContext = Mess.DevSineWave.SineWave;

                // defobj holds the device's parameter definitions; only entries whose module and
                // parmname match set limits, so a slider with no matching definition keeps its
                // XAML range.
                var defs = Row["defobj"] as List<ParamsDefine>;
                var pinks = defs.FindAll((ParamsDefine d) => { return d.module == "PINK_NOISE"; });
                var whites = defs.FindAll((ParamsDefine d) => { return d.module == "WHITE_NOISE"; });
                var sines = defs.FindAll((ParamsDefine d) => { return d.module == "SINE_WAVE"; });

                foreach (var item in pinks)
                {
                    switch (item.parmname)
                    {
                        case "Gain":
                            sliderPink.Maximum = item.maxvalue;
                            sliderPink.Minimum = item.minvalue;
                            sliderPink.Step = item.step;
                            break;
                    }
                }

                foreach (var item in whites)
                {
                    switch (item.parmname)
                    {
                        case "Gain":
                            sliderWhite.Maximum = item.maxvalue;
                            sliderWhite.Minimum = item.minvalue;
                            sliderWhite.Step = item.step;
                            break;
                    }
                }
                foreach (var item in sines)
                {
                    switch (item.parmname)
                    {
                        // Freq and Gain of the sine module go to separate sliders.
                        case "Freq":
                            sliderSineFreq.Maximum = item.maxvalue;
                            sliderSineFreq.Minimum = item.minvalue;
                            sliderSineFreq.Step = item.step;
                            break;
                        case "Gain":
                            sliderSine.Maximum = item.maxvalue;
                            sliderSine.Minimum = item.minvalue;
                            sliderSine.Step = item.step;
                            break;
                    }
                }
                // Buttons are synced only after the limits are set.
                ResetButton();
            }
        }

        private void ResetButton()
        {
            if (Row == null) return;
            // A button shows as selected while its generator is on (OnOff 1).
            btnPink.IsSelected = Mess.DevPinkNoise.PinkNoise.OnOff == 1;
            btnWhite.IsSelected = Mess.DevWhiteNoise.WhiteNoise.OnOff == 1;
            btnSine.IsSelected = Mess.DevSineWave.SineWave.OnOff == 1;
        }

        private void btnSine_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            // 1 - OnOff flips 0 to 1 and 1 to 0; the button is refreshed before the module is
            // sent.
            Mess.DevSineWave.SineWave.OnOff = (byte)(1 - Mess.DevSineWave.SineWave.OnOff);
            ResetButton();
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevSineWave, false);
        }

        private void btnPink_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            // CSysMess.CurMess is the same object that Mess returns, so this toggles the flag that
            // is then sent.
            CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff = (byte)(1 - CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff);
            ResetButton();
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevPinkNoise, false);
        }

        private void btnWhite_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff = (byte)(1 - CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff);
            ResetButton();

            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevWhiteNoise, false);
        }

        private void sliderWhite_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Row == null) return;
            // Sends the current state of the whole white noise module rather than one value.
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevWhiteNoise, false);
        }

        private void sliderPink_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Row == null) return;
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevPinkNoise, false);
        }

        private void sliderSine_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Row == null) return;
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevSineWave, false);
        }

        private void sliderSineFreq_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Row == null) return;
            // Frequency and gain both live in the sine module, so either slider sends the same
            // module.
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevSineWave, false);
        }

        private void InputSourceChannel_SelectedChanged(object sender, EventArgs e)
        {
            // All three generators are forced off, the buttons are updated, and each module is
            // sent before listeners hear of the source change.
            CSysMess.CurMess.DevWhiteNoise.WhiteNoise.OnOff = 0;
            CSysMess.CurMess.DevPinkNoise.PinkNoise.OnOff = 0;
            CSysMess.CurMess.DevSineWave.SineWave.OnOff = 0;
            ResetButton();
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevWhiteNoise, false);
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevPinkNoise, false);
            DevOperate.FrameBuild.UpdateAm(Row, Mess.DevSineWave, false);
            if (SourceSelectedChanged != null) SourceSelectedChanged(this, EventArgs.Empty);
        }
    }
}

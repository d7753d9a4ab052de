/*
 * Code-behind for one auto-mix input channel strip, which edits the current device's mixer entry
 * for the key in Channel. It reads the device row and message from CSysMess, sets the gain and
 * priority slider ranges from the device's parameter definitions, and binds the UI to that
 * channel's mixer object. Device changes, MainWindow.UpdateDeviceInfo and the Loaded event all go
 * through one refresh handler, which does nothing unless the current interface is AutoMix. Each
 * edit sends the entry through FrameBuild.UpdateAm and then calls MainWindow.UpdateMix.
 */
using DevOperate;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WpfApp.Control
{
    /// <summary>
    /// AutoMixChannel.xaml 的交互逻辑
    /// </summary>
    public partial class AutoMixChannel : UserControl
    {
        /// <summary>
        /// Backs Channel, the key into AutoMixInList and InputNames; every handler reads it afresh,
        /// so changing it sends later edits to another entry.
        /// </summary>
        public static DependencyProperty ChannelProperty { get; private set; }
        static AutoMixChannel()
        {
            ChannelProperty = ControlExtend.RegisterProperty("Channel", typeof(string), typeof(AutoMixChannel), "In0");
        }

        /// <summary>
        /// These read CSysMess on each access instead of caching, so handlers act on whichever
        /// device is current at that moment.
        /// </summary>
        DataRow CurRow { get { return CSysMess.CurDevRow; } }

        DevMess CurMess { get { return CSysMess.CurMess; } }

        public string Channel
        {
            get { return (string)this.GetValue(ChannelProperty); }
            set { this.SetValue(ChannelProperty, value); }
        }

        public AutoMixChannel()
        {
            this.InitializeComponent();

            this.ApplyTemplate();

            CSysMess.CurDeviceChanged += CSysMess_CurDeviceChanged;
            MainWindow.UpdateDeviceInfo += CSysMess_CurDeviceChanged;
            sliderGain.SliderValueChanged += SliderGain_SliderValueChanged;
            sliderPR.SliderValueChanged += SliderPR_SliderValueChanged;

            this.Loaded += new RoutedEventHandler(AutoMixChannel_Loaded);
        }

        /// <summary>
        /// Mirrors the stored flags onto the buttons: bypass shows selected when Auto is 0, and
        /// mute shows selected when Mute is 1.
        /// </summary>
        public void ResetButton()
        {
            btnBypass.IsSelected = CurMess.AutoMixInList[this.Channel].Mixer.Auto == 0;
            btnMute.IsSelected = CurMess.AutoMixInList[this.Channel].Mixer.Mute == 1;

            MainWindow.Form.frmAutoMix.ResetHomePageAutoMix();
        }

        void AutoMixChannel_Loaded(object sender, RoutedEventArgs e)
        {
            // Replays the refresh for a device that was already current before this control
            // loaded.
            if (CSysMess.CurDevRow != null)
            {
                CSysMess_CurDeviceChanged(
                    CSysMess.CurDevRow["guid"].ToString(),
                    CSysMess.CurDevRow, CSysMess.CurMess);
            }
        }

        void SliderPR_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The handler does not copy the slider value itself; it sends the channel entry as it
            // stands in CurMess and then notifies MainWindow.
            FrameBuild.UpdateAm(CurRow, CurMess.AutoMixInList[this.Channel], false);
            MainWindow.UpdateMix(this.Channel);
        }

        void SliderGain_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FrameBuild.UpdateAm(CurRow, CurMess.AutoMixInList[this.Channel], false);
            MainWindow.UpdateMix(this.Channel);
        }

        void CSysMess_CurDeviceChanged(string guid, DataRow dr, DevMess dm)
        {
            if (CSysMess.CurInterface != DevInterface.AutoMix) return;

            if (dr != null)
            {
                // A channel missing from InputNames is skipped, which leaves the title, ranges and
                // bindings unchanged.
                if (dm.InputNames.ContainsKey(this.Channel))
                {
                    grdMain.Title = dm.InputNames[this.Channel];
                    List<ParamsDefine> defs = dr["defobj"] as List<ParamsDefine>;
                    // Only the AutoMix_In_Set definitions are used, and among them only Pre_Gain
                    // and Priority change a slider.
                    List<ParamsDefine> amp = defs.FindAll(d => d.module == "AutoMix_In_Set");
                    foreach (ParamsDefine item in amp)
                    {
                        switch (item.parmname)
                        {
                            case "Pre_Gain":
                                this.sliderGain.Maximum = item.maxvalue;
                                this.sliderGain.Minimum = item.minvalue;
                                this.tbxGain.Step = this.sliderGain.Step = item.step;
                                break;
                            case "Priority":
                                this.sliderPR.Maximum = item.maxvalue;
                                this.sliderPR.Minimum = item.minvalue;
                                this.sliderPR.Step = item.step;
                                break;
                        }
                    }

                    // Splits the gain range into five tick intervals; for example, minimum -60 and
                    // maximum 12 give 72 / 5 = 14.4.
                    tickBar.TickFrequency = (this.sliderGain.Maximum - this.sliderGain.Minimum) / 5d;

                    // Clearing first makes WPF re-evaluate the bindings even when the new mixer
                    // object is the same instance.
                    this.DataContext = null;
                    this.DataContext = dm.AutoMixInList[Channel].Mixer;

                    this.ResetButton();
                }
            }
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // 1 - x flips the byte flag, so 0 becomes 1 and 1 becomes 0.
            CurMess.AutoMixInList[this.Channel].Mixer.Mute = (byte)(1 - CurMess.AutoMixInList[this.Channel].Mixer.Mute);
            FrameBuild.UpdateAm(CurRow, CurMess.AutoMixInList[this.Channel], false);
            MainWindow.UpdateMix(this.Channel);
            this.ResetButton();
            MainWindow.Form.frmAutoMix.ResetHomePageAutoMix();
        }

        private void btnBypass_Click(object sender, RoutedEventArgs e)
        {
            CurMess.AutoMixInList[this.Channel].Mixer.Auto = (byte)(1 - CurMess.AutoMixInList[this.Channel].Mixer.Auto);
            FrameBuild.UpdateAm(CurRow, CurMess.AutoMixInList[this.Channel], false);
            MainWindow.UpdateMix(this.Channel);
            this.ResetButton();
            MainWindow.Form.frmAutoMix.ResetHomePageAutoMix();
        }

        private void tbxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            MainWindow.UpdateMix(this.Channel);
            FrameBuild.UpdateAm(CurRow, CurMess.AutoMixInList[Channel], false);
        }

        private void tbxGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sliderGain.Focus();
            }
        }

        private void tbxGain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.tbxGain.IsReadOnly) return;

            if (e.Key == Key.Up)
            {
                double temp = this.sliderGain.Value;
                temp += this.sliderGain.Step;
                // For example, value 10 with step 0.5 and maximum 10.2 gives 10.5, which is cut to
                // 10.2.
                if (temp > this.sliderGain.Maximum)
                    temp = this.sliderGain.Maximum;
                this.sliderGain.Value = temp;
                // Calls the lost-focus handler directly so the nudged value is sent at once.
                tbxGain_LostFocus(tbxGain, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                double temp = this.sliderGain.Value;
                temp -= this.sliderGain.Step;
                if (temp < this.sliderGain.Minimum)
                    temp = this.sliderGain.Minimum;
                this.sliderGain.Value = temp;
                tbxGain_LostFocus(tbxGain, new RoutedEventArgs());
            }
        }
    }
}

/*
 * Code-behind for a DIF440 channel tile that shows one channel's name, mute button and presence
 * indicator for the current device. SetChannel must run first, because the mute handler,
 * UpdateButton and SetSignal all index GainList or SignalPresence by the Channel it stores. A 500
 * ms timer blinks the indicator while the device is online.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

namespace WpfApp.Control
{
    /// <summary>
    /// DIF440_Channel.xaml 的交互逻辑
    /// </summary>
    public partial class DIF440_Channel : UserControl
    {
        System.Timers.Timer timerLight = new System.Timers.Timer();
        public DIF440_Channel()
        {
            this.InitializeComponent();

            CSysMess.CurLanguageChanged += CSysMess_CurLanguageChanged;
            this.Loaded += DIF440_Channel_Loaded;

            timerLight.Elapsed += TimerLight_Elapsed;
            timerLight.Interval = 500;
            timerLight.Start();
        }

        void TimerLight_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the opacity change is
            // marshalled to the UI thread; 1 - Opacity flips it on each tick.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (CSysMess.CurMess != null && CSysMess.CurMess.Online)
                {
                    ellOnline.Opacity = 1 - ellOnline.Opacity;
                }
                else
                {
                    ellOnline.Opacity = 0;
                }
            }));

        }

        void DIF440_Channel_Loaded(object sender, RoutedEventArgs e)
        {
            Operation.AppCommon.SetLanguage(this);
        }

        void CSysMess_CurLanguageChanged()
        {
            Operation.AppCommon.SetLanguage(this);
        }

        public string ChannelType { get; private set; }

        public string Channel { get; private set; }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // Writes the opposite of what the button shows: selected gives Mute 0 and unselected
            // gives 1; UpdateButton then resyncs the button with the stored value.
            CSysMess.CurMess.GainList[Channel].Gain.Mute = btnMute.IsSelected ? (byte)0 : (byte)1;
            FrameBuild.UpdateAm(CSysMess.CurDevRow, CSysMess.CurMess.GainList[Channel], false);
            UpdateButton();
        }

        public void UpdateButton()
        {
            btnMute.IsSelected = CSysMess.CurMess.GainList[Channel].Gain.Mute == 1;
        }

        internal void SetChannel(string channel, string chantype)
        {
            this.Channel = channel;
            this.ChannelType = chantype;
            // Any type other than "In" selects OutputNames, and a channel missing from that
            // dictionary throws on lookup.
            Dictionary<string, string> names = chantype == "In" ? CSysMess.CurMess.InputNames : CSysMess.CurMess.OutputNames;
            txtChannel.Text = names[channel];
            UpdateButton();
        }

        internal void SetSignal()
        {
            DevMess mess = CSysMess.CurMess;
            // Presence 1 takes the bruOnline resource, and any other value gets a fixed dark green
            // fill.
            ellOnline.Fill = mess.SignalPresence[Channel].Signal.Presence == 1 ?
               this.FindResource("bruOnline") as Brush :
               new SolidColorBrush(Color.FromRgb(0, 0x58, 0x39));
        }
    }
}

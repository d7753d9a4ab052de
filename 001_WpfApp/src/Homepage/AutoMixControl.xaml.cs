/*
 * Shows the auto-mix state of one channel. Clicking the auto area selects the main window's
 * auto-mix tab, and ResetAutoMix repaints the panel from the current device data. The constructor
 * pairs each input slot In0–In7 with its border and caption, and ResetAutoMix looks these pairs up
 * by the input keys the device reports.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevOperate;
using AppControl;


namespace WpfApp.Homepage
{
    /// <summary>
    /// AutoMixControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutoMixControl : UserControl
    {
        
        /// <summary>
        /// Keyed by input name and filled once in the constructor. Every key in the device's
        /// InputNames must be one of In0–In7, or the lookups in ResetAutoMix throw.
        /// </summary>
        private Dictionary<string, Border> borderMap = new Dictionary<string, Border>();
        private Dictionary<string, TextBlock> txtMap = new Dictionary<string, TextBlock>();

        public AutoMixControl()
        {
            InitializeComponent();
            borderMap["In0"] = borIn0;
            borderMap["In1"] = borIn1;
            borderMap["In2"] = borIn2;
            borderMap["In3"] = borIn3;
            borderMap["In4"] = borIn4;
            borderMap["In5"] = borIn5;
            borderMap["In6"] = borIn6;
            borderMap["In7"] = borIn7;

            txtMap["In0"] = txtIn0;
            txtMap["In1"] = txtIn1;
            txtMap["In2"] = txtIn2;
            txtMap["In3"] = txtIn3;
            txtMap["In4"] = txtIn4;
            txtMap["In5"] = txtIn5;
            txtMap["In6"] = txtIn6;
            txtMap["In7"] = txtIn7;           
        }

        private void bdAuto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow.Form.btnAutoMix.IsSelected = true;
            // Marking the press handled keeps it from bubbling on to parent elements.
            e.Handled = true;
       
        }

        /// <summary>
        /// Returns without change when no device is current. Otherwise exactly one of bdAuto and
        /// bdOffAuto ends up visible: Mute 0 on the AutoMix-&lt;chan&gt; mixer shows bdAuto.
        /// </summary>
        public void ResetAutoMix(string chan)
        {                    
            DevMess curMess = CSysMess.CurMess;
            if (curMess == null) return;

            if (curMess.MixerList["AutoMix-" + chan].Mixer.Mute == 0)
            {
                bdOffAuto.Visibility = Visibility.Hidden;
                bdAuto.Visibility = Visibility.Visible;
            }
            else
            {
                bdOffAuto.Visibility = Visibility.Visible;
                bdAuto.Visibility = Visibility.Hidden;
            }

            // Inputs with Auto 1 get the group brush and black text, and all others get no
            // background and white text, so each call resets every highlight.
            foreach (KeyValuePair<string, string> pair in curMess.InputNames)
            {
                if (curMess.AutoMixInList[pair.Key].Mixer.Auto == 1)
                {
                    borderMap[pair.Key].Background = this.FindResource("brushGroup") as System.Windows.Media.SolidColorBrush;
                    txtMap[pair.Key].Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                }
                else
                {
                    borderMap[pair.Key].Background = null;
                    txtMap[pair.Key].Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }
    }
}

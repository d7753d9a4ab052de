/*
 * Binds a gain slider and a number box to the current device's G_Gain value and sends that value
 * with FrameBuild.UpdateAm whenever it changes. Reset reads the range and step for the "Gain"
 * parameter from the G_GAIN definitions of the current device row, and it is what binds the
 * slider. A typed value is sent when the box loses focus, and the Up and Down arrow keys step the
 * slider within its limits. The text follows the current language and is refreshed when
 * CSysMess.CurLanguageChanged fires.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Data;
using WpfApp.Operation;
using WpfApp.Help;
using DevOperate;
using System.Windows.Threading;
using System.Collections.Generic;

#endregion

namespace WpfApp.Control
{
    /// <summary>
    /// MainGainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainGainControl : System.Windows.Controls.UserControl
    {
        public MainGainControl()
        {
            InitializeComponent();

            WpfApp.Operation.AppCommon.SetLanguage(this);
            CSysMess.CurLanguageChanged += CSysMess_CurLanguageChanged;
        }

        void CSysMess_CurLanguageChanged()
        {
            WpfApp.Operation.AppCommon.SetLanguage(this);
        }

        /// <summary>
        /// The binding is cleared first, so when no G_GAIN definition exists the slider stays
        /// unbound and Reset returns false. With definitions present, the limits and step are
        /// copied to both the box and the slider before binding to CurMess.G_Gain.Gain.
        /// CurRow["defobj"] must hold a List&lt;ParamsDefine&gt;.
        /// </summary>
        public bool Reset()
        {
            slMainGain.DataContext = null;
            List<DevOperate.ParamsDefine> defobj = CurRow["defobj"] as List<DevOperate.ParamsDefine>;
            var curdefines = defobj.FindAll(delegate(DevOperate.ParamsDefine d)
            {
                return d.module == "G_GAIN";

            });

            if (curdefines.Count > 0)
            {
                foreach (DevOperate.ParamsDefine node in curdefines)
                {
                    NumberTextBox cur;
                    double val;

                    // Only the "Gain" parameter is applied; other G_GAIN parameters are skipped
                    // but still make Reset return true.
                    switch (node.parmname)
                    {

                        case "Gain":
                            cur = tbxMainGain;
                            cur.MaxValue = slMainGain.Maximum = val = node.maxvalue;
                            cur.MinValue = slMainGain.Minimum = val = node.minvalue;
                            cur.Step = slMainGain.Step = val = node.step;
                            break;
                    }
                }

                slMainGain.DataContext = CurMess.G_Gain.Gain;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Holds the slider value taken when the box got focus and is passed as the old value in
        /// the event built below.
        /// </summary>
        private double oldMainval = 0;
        /// <summary>
        /// Unparsable text is ignored. A parsed number is not itself passed on, because the handler
        /// sends the current CurMess.G_Gain object.
        /// </summary>
        private void tbxMainGain_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = 0;
            if (double.TryParse(tbxMainGain.Text, out val))
            {
                slMainGain_SliderValueChanged(slMainGain, new RoutedPropertyChangedEventArgs<double>(oldMainval, val));
                oldMainval = val;
            }
        }

        private void tbxMainGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving focus to the slider makes the box lose focus, and that sends the value.
                slMainGain.Focus();
            }
        }

        /// <summary>
        /// A read-only box ignores the arrow keys. With value 3, step 0.5 and maximum 3.2, Up gives
        /// 3.5, which is clamped to 3.2. The direct LostFocus call then sends the gain without
        /// waiting for focus to leave the box.
        /// </summary>
        private void tbxMainGain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (tbxMainGain.IsReadOnly)
                return;
            if (e.Key == Key.Up)
            {
                double val = slMainGain.Value;
                val += slMainGain.Step;
                if (val > slMainGain.Maximum)
                    val = slMainGain.Maximum;
                slMainGain.Value = val;
                tbxMainGain_LostFocus(tbxMainGain, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                double val = slMainGain.Value;
                val -= slMainGain.Step;
                if (val < slMainGain.Minimum)
                    val = slMainGain.Minimum;
                slMainGain.Value = val;
                tbxMainGain_LostFocus(tbxMainGain, new RoutedEventArgs());
            }
        }
        //音量值发生变化
        private void slMainGain_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FrameBuild.UpdateAm(CurRow, CurMess.G_Gain, false);

        }

        /// <summary>
        /// Both accessors read the global current device, so the control always acts on whichever
        /// device is selected at the time of the call.
        /// </summary>
        private DataRow CurRow
        {
            get
            {
                return DevOperate.CSysMess.CurDevRow;
            }
        }

        private DevMess CurMess
        {
            get
            {
                return DevOperate.CSysMess.CurMess;
            }
        }

        private void tbxMainGain_GotFocus(object sender, RoutedEventArgs e)
        {
            oldMainval = slMainGain.Value;
        }

    }
}

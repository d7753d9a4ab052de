/*
 * Edits the noise-gate settings for the Line, Mic0 and Mic2Beam modes in a dialog. On load, it
 * reads the current device row's "NG" input definitions to set the step and bounds of the
 * threshold and attack boxes. It then clamps each stored MicNoiseGate entry into those bounds and
 * shows it. OK builds a new list from the boxes, replaces CSysMess.SystemSet.MicNG, saves it and
 * closes; Cancel closes with a false result. The arrow-key handlers step values within the same
 * bounds kept in the fields, and each checkbox decides whether its channel's boxes are editable.
 */
namespace WpfApp.Form.SubForm
{
    using DevOperate;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WpfApp.Control;

    public partial class FrmNGSetting : FrmWinBase
    {
        /// <summary>
        /// Threshold and attack bounds, set by the load handler. They stay 0 when the device row is
        /// null or has no matching definition, and then the load clamp and the arrow-key steps pin
        /// every value to 0.
        /// </summary>
        private float maxThrd = 0.0f;
        private float minThrd = 0.0f;
        private float maxAttack = 0.0f;
        private float minAttack = 0.0f;

        public FrmNGSetting()
        {
            InitializeComponent();
            Loaded += FrmNGSetting_Loaded;
        }

        private void FrmNGSetting_Loaded(object sender, RoutedEventArgs e)
        {
            DataRow devRow = CSysMess.CurDevRow;
            if (devRow != null)
            {
                List<ParamsDefine> allDefine = devRow["defobj"] as List<ParamsDefine>;
                // Only module "NG" with channel type "In" counts, and each parameter name sets all
                // three channels alike.
                List<ParamsDefine> listPara = allDefine.FindAll(d => d.module == "NG" && d.chntype == "In");
                foreach (ParamsDefine def in listPara)
                {
                    switch (def.parmname)
                    {
                        case "Thrd":
                            maxThrd = (float)def.maxvalue;
                            minThrd = (float)def.minvalue;
                            numLineThrd.Step = def.step;
                            numMic0Thrd.Step = def.step;
                            numMic1Thrd.Step = def.step;

                            numLineThrd.MaxValue = maxThrd;
                            numMic0Thrd.MaxValue = maxThrd;
                            numMic1Thrd.MaxValue = maxThrd;
                            numLineThrd.MinValue = minThrd;
                            numMic0Thrd.MinValue = minThrd;
                            numMic1Thrd.MinValue = minThrd;
                            // Text starts at the minimum, so a mode missing from the saved
                            // settings still shows an in-range value; saved entries below
                            // overwrite it.
                            numLineThrd.Text = minThrd.ToString();
                            numMic0Thrd.Text = minThrd.ToString();
                            numMic1Thrd.Text = minThrd.ToString();
                            break;
                        case "Attack":
                            maxAttack = (float)def.maxvalue;
                            minAttack = (float)def.minvalue;
                            numLineAttack.Step = def.step;
                            numMic0Attack.Step = def.step;
                            numMic1Attack.Step = def.step;
                            numLineAttack.MaxValue = maxAttack;
                            numMic0Attack.MaxValue = maxAttack;
                            numMic1Attack.MaxValue = maxAttack;
                            numLineAttack.MinValue = minAttack;
                            numMic0Attack.MinValue = minAttack;
                            numMic1Attack.MinValue = minAttack;
                            numLineAttack.Text = minAttack.ToString();
                            numMic0Attack.Text = minAttack.ToString();
                            numMic1Attack.Text = minAttack.ToString();
                            break;
                    }
                }
            }
            // The clamp writes into the shared MicNoiseGate objects themselves, so a stored value
            // outside the bounds stays changed even if the dialog is then cancelled.
            if (CSysMess.SystemSet.MicNG != null)
            {
                foreach (MicNoiseGate item in CSysMess.SystemSet.MicNG)
                {
                    if (item.Thrd > maxThrd) item.Thrd = maxThrd;
                    if (item.Thrd < minThrd) item.Thrd = minThrd;
                    // Attack is an unsigned whole number, so the float bound goes through
                    // Convert.ToUInt32, which rounds to the nearest integer; for example, a
                    // maximum of 99.6 stores 100.
                    if ((float)item.Attack > maxAttack) item.Attack = Convert.ToUInt32(maxAttack);
                    if ((float)item.Attack < minAttack) item.Attack = Convert.ToUInt32(minAttack);

                    // Modes other than these three are clamped but not shown, and a later entry
                    // with the same mode overwrites the boxes filled by an earlier one.
                    switch (item.MicMode)
                    {
                        case MicNoiseGateMode.Line:
                            cbxLine.IsChecked = item.OnSwitch;
                            numLineThrd.Text = item.Thrd.ToString();
                            numLineAttack.Text = item.Attack.ToString();
                            break;
                        case MicNoiseGateMode.Mic0:
                            cbxMic0.IsChecked = item.OnSwitch;
                            numMic0Thrd.Text = item.Thrd.ToString();
                            numMic0Attack.Text = item.Attack.ToString();
                            break;
                        case MicNoiseGateMode.Mic2Beam:
                            cbxMic1.IsChecked = item.OnSwitch;
                            numMic1Thrd.Text = item.Thrd.ToString();
                            numMic1Attack.Text = item.Attack.ToString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A box whose text fails to parse makes OK return early: the dialog stays open and the
        /// stored settings are untouched.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            List<MicNoiseGate> newList;
            try
            {
                newList = generalMicNgList();
            }
            catch (FormatException)
            {
                return;
            }
            catch (OverflowException)
            {
                return;
            }
            DialogResult = true;
            // Clearing empties the old list object itself, so any other holder of that reference
            // sees it empty before the new list takes its place.
            if (CSysMess.SystemSet.MicNG != null) CSysMess.SystemSet.MicNG.Clear();
            CSysMess.SystemSet.MicNG = newList;
            CCommon.SaveSystemSet();
            this.Close();
        }
        /// <summary>
        /// Always builds exactly three entries, in the order Line, Mic0, Mic2Beam, whatever the
        /// stored list held. Convert.ToUInt32 on text rejects "2.5" with FormatException and "-1"
        /// with OverflowException; btnOK_Click catches both.
        /// </summary>
        private List<MicNoiseGate> generalMicNgList()
        {
            List<MicNoiseGate> lst = new List<MicNoiseGate>();

            MicNoiseGate netLine = new MicNoiseGate();
            netLine.MicMode = MicNoiseGateMode.Line;
            netLine.OnSwitch = (bool)cbxLine.IsChecked;
            netLine.Thrd = Convert.ToSingle(numLineThrd.Text);
            netLine.Attack = Convert.ToUInt32(numLineAttack.Text);
            lst.Add(netLine);

            MicNoiseGate netmic0 = new MicNoiseGate();
            netmic0.MicMode = MicNoiseGateMode.Mic0;
            netmic0.OnSwitch = (bool)cbxMic0.IsChecked;
            netmic0.Thrd = Convert.ToSingle(numMic0Thrd.Text);
            netmic0.Attack = Convert.ToUInt32(numMic0Attack.Text);
            lst.Add(netmic0);

            MicNoiseGate netmic1 = new MicNoiseGate();
            netmic1.MicMode = MicNoiseGateMode.Mic2Beam;
            netmic1.OnSwitch = (bool)cbxMic1.IsChecked;
            netmic1.Thrd = Convert.ToSingle(numMic1Thrd.Text);
            netmic1.Attack = Convert.ToUInt32(numMic1Attack.Text);
            lst.Add(netmic1);

            return lst;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Enter moves focus to the window so the text box loses keyboard focus. Focusable is set
        /// first because Focus does nothing on an element that cannot take focus.
        /// </summary>
        private void txtKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Focusable = true;
                this.Focus();
            }
        }

        /// <summary>
        /// Up and Down change an attack box by its Step, with 0 passed to DataOpr.ToFloat as the
        /// fallback for text it cannot read. Only the bound in the direction of travel is checked.
        /// For example, with Step 1 and a maximum of 100, Up on 99 gives 100, and Up again gives
        /// 101, which is clamped back to 100.
        /// </summary>
        private void txtAttack_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            NumberTextBox txt = sender as NumberTextBox;
            // A read-only box, meaning its channel is unchecked, ignores the arrow keys.
            if (txt.IsReadOnly) return;

            if (e.Key == Key.Up)
            {
                float txtVal = (float)DataOpr.ToFloat(txt.Text, 0);
                txtVal = txtVal + (float)txt.Step;
                if (txtVal > maxAttack) txtVal = maxAttack;
                txt.Text = txtVal.ToString();
            }
            else if (e.Key == Key.Down)
            {
                float txtVal = (float)DataOpr.ToFloat(txt.Text, 0);
                txtVal = txtVal - (float)txt.Step;
                if (txtVal < minAttack) txtVal = minAttack;
                txt.Text = txtVal.ToString();
            }
        }
        /// <summary>
        /// Same stepping as the attack handler, but limited by the threshold bounds.
        /// </summary>
        private void txtThrd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            NumberTextBox txt = sender as NumberTextBox;
            if (txt.IsReadOnly) return;

            if (e.Key == Key.Up)
            {
                float txtVal = (float)DataOpr.ToFloat(txt.Text, 0);
                txtVal = txtVal + (float)txt.Step;
                if (txtVal > maxThrd) txtVal = maxThrd;
                txt.Text = txtVal.ToString();
            }
            else if (e.Key == Key.Down)
            {
                float txtVal = (float)DataOpr.ToFloat(txt.Text, 0);
                txtVal = txtVal - (float)txt.Step;
                if (txtVal < minThrd) txtVal = minThrd;
                txt.Text = txtVal.ToString();
            }
        }

        private void cbxLine_Checked(object sender, RoutedEventArgs e)
        {
            // Comparing with true treats an unchecked or indeterminate (null) box alike, so both
            // of the channel's boxes become read-only.
            bool IsReadOnly = cbxLine.IsChecked == true ? false : true;
            numLineThrd.IsReadOnly = IsReadOnly;
            numLineAttack.IsReadOnly = IsReadOnly;
        }

        private void cbxMic0_Checked(object sender, RoutedEventArgs e)
        {
            bool IsReadOnly = cbxMic0.IsChecked == true ? false : true;
            numMic0Thrd.IsReadOnly = IsReadOnly;
            numMic0Attack.IsReadOnly = IsReadOnly;
        }

        private void cbxMic1_Checked(object sender, RoutedEventArgs e)
        {
            bool IsReadOnly = cbxMic1.IsChecked == true ? false : true;
            numMic1Thrd.IsReadOnly = IsReadOnly;
            numMic1Attack.IsReadOnly = IsReadOnly;
        }
    }
}

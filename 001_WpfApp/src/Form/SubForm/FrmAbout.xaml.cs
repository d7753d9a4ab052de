/*
 * Fills an about dialog with the software version and date from CSysMess, and with hardware
 * details from the current device row's "mess" object, but only while that device is online; with
 * no current device, or an offline one, the hardware fields are blanked. OK closes it with a true
 * result.
 */
using System;
using System.Windows;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmAbout.xaml 的交互逻辑
    /// </summary>
    public partial class FrmAbout : FrmWinBase
    {
        public FrmAbout()
        {
            this.InitializeComponent();
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Every "V" in the text is removed, so a version of "V1.2.3" is shown as "1.2.3".
            this.txtSoftwareStr.Text = DevOperate.DataOpr.ToString(DevOperate.CSysMess.Ver, "{0}", "").Replace("V", "");
            this.txtSoftwareDateStr.Text = DevOperate.DataOpr.ToString(DevOperate.CSysMess.VerDate, "{0}", "");
            if (null == DevOperate.CSysMess.CurDevRow)
            {
                this.txtHardwareStr.Text = this.txtHardwareDateStr.Text = "";
                return;
            }
            var device = DevOperate.CSysMess.CurDevRow["mess"] as DevOperate.DevMess;
            if (device.Online)
            {
                // Joins the three revision parts with dots; parts 1, 0 and 5 give "1.0.5".
                this.txtHardwareStr.Text = device.DevInf.DevVer.Rev1 + "." + device.DevInf.DevVer.Rev2 + "." + device.DevInf.DevVer.Rev3;
                this.txtHardwareDateStr.Text = device.DevInf.DevDate.ToString();
                if (null != device.HardwareVer)
                {
                    this.txtHardwareVerStr.Text = device.HardwareVer.ToString();
                }
                else
                    this.txtHardwareVerStr.Text = "";
            }
            else
                this.txtHardwareStr.Text = this.txtHardwareDateStr.Text = this.txtHardwareVerStr.Text = "";
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }
    }
}

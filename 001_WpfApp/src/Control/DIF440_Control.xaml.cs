/*
 * Shows the name, maker and online lamp of one DIF440 device. SetState fills all three from a
 * device row and its status object, and SetOffLine changes only the lamp.
 */
using DevOperate;
using System.Data;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfApp.Control
{
    /// <summary>
    /// DIF440 主界面的设备状态: 名称, 厂家名, 在线灯
    /// </summary>
    public partial class DIF440_Control : UserControl
    {
        public DIF440_Control()
        {
            InitializeComponent();
        }

        public void SetState(DataRow row, DevMess mess)
        {
            txtDevName.Text = DevHelper.GetDeviceDevName(row);
            txtFactName.Text = DevHelper.GetDeviceFactName(row);
            // A null mess counts as offline, the same as Online being false. FindResource throws
            // if either brush key is missing from the resource chain.
            ellOnline.Fill = (mess != null && mess.Online ? this.FindResource("bruOnline") : this.FindResource("bruOffline")) as Brush;
        }

        public void SetOffLine()
        {
            ellOnline.Fill = this.FindResource("bruOffline") as Brush;
        }
    }
}

/*
 * A mute-all button for the current device's input or output channels. ChannelType selects the
 * group by key prefix. UpdateButton mirrors the mute state of that group into the button. A click
 * writes the opposite state to every matching channel through UpdateGainValue, which sends each
 * channel. The main window then refreshes, and the matching channel form resets its buttons.
 */
using DevOperate;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WpfApp.Operation;
using WpfApp.User;

namespace WpfApp.Control
{
    /// <summary>
    /// 总控: 当前设备某一类(ChannelType "In"/"Out")全部通道的静音
    /// </summary>
    public partial class TotalControl : UserControl
    {
        /// <summary>
        /// The value is matched as a prefix of GainList keys. The default "In" selects input
        /// channels.
        /// </summary>
        public static readonly DependencyProperty ChannelTypeProperty = ControlExtend.RegisterProperty("ChannelType", typeof(string), typeof(TotalControl), "In");

        public TotalControl()
        {
            InitializeComponent();
            // Text is set on Loaded and again whenever the language changes, so the control
            // follows the current language.
            this.Loaded += (s, e) => AppCommon.SetLanguage(this);
            CSysMess.CurLanguageChanged += () => AppCommon.SetLanguage(this);
        }

        public string ChannelType
        {
            get { return (string)GetValue(ChannelTypeProperty); }
            set { SetValue(ChannelTypeProperty, value); }
        }

        /// <summary>
        /// 全部通道静音时按钮为选中; 没有该类通道时隐藏
        /// </summary>
        public void UpdateButton(DevMess dm)
        {
            if (dm == null) return;
            // Only channels whose key starts with ChannelType count.
            List<ProGain> gains = dm.GainList.Where(d => d.Key.StartsWith(ChannelType)).Select(d => d.Value).ToList();
            // Hidden keeps the layout space when the device has no channels of this type.
            Visibility = gains.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            // Example: three input channels with two muted gives not selected, and all three muted
            // gives selected. The Count check keeps an empty group from reading as all muted.
            btnMute.IsSelected = gains.Count > 0 && gains.All(d => d.Gain.Mute == (byte)MuteState.yMute);
        }

        /// <summary>
        /// 当前设备该类通道全部设为 value; flag 为 true 时刷新界面
        /// </summary>
        public void Mute(byte value, bool flag)
        {
            // With no current device, nothing changes and nothing is sent.
            if (CSysMess.CurDevRow == null) return;
            UpdateGainValue(CSysMess.CurDevRow, ChannelType, "Mute", value);
            // Passing false lets a caller change several groups and refresh the window once at the
            // end.
            if (flag) MainWindow.Form.UpdateGain();
        }

        /// <summary>
        /// 把设备 row 的 chanType 类通道的 param(Mute/Phase)设为 value 并发送
        /// </summary>
        public static void UpdateGainValue(DataRow row, string chanType, string param, byte value)
        {
            DevMess dm = row["mess"] as DevMess;
            if (dm == null) return;
            foreach (KeyValuePair<string, ProGain> item in dm.GainList)
            {
                if (!item.Key.StartsWith(chanType)) continue;
                // Any param other than Phase or Mute changes no field.
                if (param == "Phase") item.Value.Gain.Phase = value;
                else if (param == "Mute") item.Value.Gain.Mute = value;
                // Each matching channel is sent on its own, so a device with eight input channels
                // gets eight updates.
                FrameBuild.UpdateAm(row, item.Value, false);
            }
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // 选中(已静音)时取消静音
            Mute((byte)(btnMute.IsSelected ? MuteState.yNoMute : MuteState.yMute), true);
            // Any ChannelType other than "In" resets the output form.
            if (ChannelType == "In") MainWindow.Form.frmInput.ResetButton(); else MainWindow.Form.frmOutput.ResetButton();
        }
    }
}

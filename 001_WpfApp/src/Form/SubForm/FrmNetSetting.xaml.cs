/*
 * Edits a network device's addressing from a dialog and chooses its path by the row's "PortType"
 * column. For "3" it drives DanteOpr: the OK handler starts a listener and sends the request, and
 * the dialog only closes later, in DanteOpr_SetDanteCallbackEvnet. For "5" it writes the form
 * values into currentNetDev and sends three frames through scanNetDev. It then waits up to a
 * second on saveDone for the reply handler to raise all three success flags, and on success
 * reconnects and closes. LoadDevInfo fills the fields on load and whenever ScanNetWorkDev reports
 * device parameters.
 */
using AppControl;
using DevOperate;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmNetSetting.xaml 的交互逻辑
    /// </summary>
    public partial class FrmNetSetting : FrmWinBase
    {
        private ScanNetWorkDev scanNetDev;
        private NetDev currentNetDev;
        /// <summary>
        /// Static, so every open instance shares one event. btnOK_Click resets it before each save,
        /// and the reply handler sets it only once all three flags are true.
        /// </summary>
        private static System.Threading.ManualResetEvent saveDone = new System.Threading.ManualResetEvent(false);
        private MainWindow _win = null;
        private System.Data.DataRow dr = null;

        /// <summary>
        /// Each flag is raised by one expected reply in
        /// ScanNetWorkDev_NetDeviceSaveParaCallBackEvents, and all three must be true for a save to
        /// count as done.
        /// </summary>
        private bool SetStandParaSucc = false;
        private bool SetPortParaSucc = false;
        private bool RestartDevSucc = false;

        public FrmNetSetting(System.Data.DataRow row, NetDev netDev, MainWindow win)
        {
            InitializeComponent();
            _win = win;

            scanNetDev = new ScanNetWorkDev();
            ScanNetWorkDev.GetNetDeviceParaEvents += LoadDevInfo;
            ScanNetWorkDev.NetDeviceSaveParaCallBackEvents += ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;

            currentNetDev = netDev;
            dr = row;

            // The two events are static, so without this unsubscription they would keep a
            // reference to this window after it closes and go on calling its handlers.
            Closed += (s, e) =>
            {
                ScanNetWorkDev.GetNetDeviceParaEvents -= LoadDevInfo;
                ScanNetWorkDev.NetDeviceSaveParaCallBackEvents -= ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;
            };
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (null == dr) return;

            #region Dante测试代码
            // This branch returns without closing the dialog; DanteOpr_SetDanteCallbackEvnet
            // closes it once the device answers.
            if (DevOperate.DataOpr.ToString(dr["PortType"], "{0}", "") == "3")
            {
                var devMess = dr["mess"] as DevMess;
                if (null == devMess) return;

                var netDev = dr["NetDev"] as NetDev;

                // The handler is attached and the listener started before SetDHCP or
                // SetInformation is sent, so a reply to the request already has a handler waiting.
                DanteOpr.DanteCallbackEvnet += DanteOpr_SetDanteCallbackEvnet;
                DanteOpr.StartListener(devMess.DevName.ToString());

                // Index 0 of comMode is taken as DHCP here, matching comMode_SelectionChanged,
                // which makes the address boxes read-only at index 0.
                if (comMode.SelectedIndex == 0)
                {
                    DanteOpr.SetDHCP(devMess.DevName.ToString(), true);
                    DanteOpr.GetInformation(devMess.DevName.ToString());

                    netDev.ipType = NetDev.IPType.DHCP;
                }
                else
                {
                    if (!this.InputValidate())
                    {
                        // On invalid input no request has been sent, so the handler and listener
                        // are released here; nothing else would detach them.
                        DanteOpr.DanteCallbackEvnet -= DanteOpr_SetDanteCallbackEvnet;
                        DanteOpr.StopListener();
                        AppCommon.ShowTips("M0079");
                        return;
                    }

                    netDev.ipType = NetDev.IPType.Static;
                    netDev.Gateway = tbxGateway.Text;
                    netDev.IP = tbxIP.Text;
                    // Only the IP and gateway come from the form, trimmed; the mask and DNS server
                    // are fixed values.
                    DanteOpr.SetInformation(devMess.DevName.ToString(),
                        tbxIP.Text.Trim(),
                        "255.255.0.0",
                        "8.8.8.8",
                        tbxGateway.Text.Trim());
                }
                return;
            }
            #endregion

            if ("5" == DevOperate.DataOpr.ToString(dr["PortType"], "{0}", ""))
            {
                #region Ethernet/CAN
                if (!this.InputValidate())
                {
                    AppCommon.ShowTips("M0079");
                    return;
                }

                // The save stops if the address was changed and the new address answers a ping.
                // Keeping the current address skips the ping.
                if (!currentNetDev.IP.Equals(tbxIP.Text.Trim()) && ScanNetWorkDev.PingIP(tbxIP.Text.Trim()))
                {
                    AppCommon.ShowTips("M0081");
                    return;
                }

                // Clearing the flags and the event first keeps replies from an earlier save from
                // counting toward this one.
                SetStandParaSucc = SetPortParaSucc = RestartDevSucc = false;
                saveDone.Reset();

                var netDev = currentNetDev;
                // The combo index is cast straight to NetDev.IPType, so the combo's item order
                // must follow the enum's order.
                netDev.ipType = (NetDev.IPType)this.comMode.SelectedIndex;
                netDev.SubnetMask = "255.255.0.0";
                netDev.Gateway = tbxGateway.Text;
                netDev.IP = tbxIP.Text;
                netDev.MAC = tbxMac.Text;

                netDev.BaudRate = 0x70800;
                netDev.ClearBuffer = 0x01;
                netDev.Index = 0x01;
                netDev.KickOffOldConn = 0x01;
                netDev.TCPSvrCount = 0x03;

                // The frames go out in this order: standard parameters, port parameters, then
                // restart. Each reply is matched in the save callback.
                scanNetDev.ScanStart(netDev.SetStandParaPackageFrame());
                scanNetDev.ScanStart(netDev.SetPortParaPackageFrame());
                scanNetDev.ScanStart(netDev.RestartDevPackageFrame());

                // Returns after at most one second whether or not the event was set, so success is
                // judged from the three flags below and not from the wait's result.
                saveDone.WaitOne(1000);

                if (SetStandParaSucc && SetPortParaSucc && RestartDevSucc)
                {
                    AppCommon.ShowTips("M0024");
                }
                else
                {
                    AppCommon.ShowTips("M0082");
                }

                if (SetStandParaSucc && SetPortParaSucc && RestartDevSucc)
                {
                    // After a full success it waits two seconds, then writes the new address back
                    // to the row and reconnects to it.
                    System.Threading.Thread.Sleep(2000);
                    dr["ip"] = netDev.IP;
                    dr["NetDev"] = netDev;
                    // Both UDP types reconnect over UDP, while TCPServer and any other type use
                    // TCP. A successful connect is followed by FrameBuild.Broadcast with the row's
                    // guid. A failed connect only logs and shows a tip, and the dialog still
                    // closes with DialogResult true.
                    switch (netDev.workType)
                    {
                        case NetDev.NetWorkType.UDPClient:
                            if (UdpSend.ConnectUDP(netDev.IP, System.Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                            }
                            else
                            {
                                Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                                AppCommon.ShowTips("M0080");
                            }
                            break;
                        case NetDev.NetWorkType.UDPServer:
                            if (UdpSend.ConnectUDP(netDev.IP, System.Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                            }
                            else
                            {
                                Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                                AppCommon.ShowTips("M0080");
                            }
                            break;
                        case NetDev.NetWorkType.TCPServer:
                        default:
                            if (TcpSend.ConnectTCP(netDev.IP, System.Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                            }
                            else
                            {
                                Console.WriteLine("Can't not connection IP {0} with TCP;", netDev.IP);
                                AppCommon.ShowTips("M0080");
                            }
                            break;
                    }
                    DialogResult = true;
                    this.Close();
                }
                #endregion
            }
        }

        #region 调试代码
        private void DanteOpr_SetDanteCallbackEvnet()
        {
            // Invoke runs the body on the window's UI thread, which it needs because it writes the
            // row, the dialog result and the window itself.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.currentNetDev.ipType = DanteOpr.GetStatic() == false ? NetDev.IPType.DHCP : NetDev.IPType.Static;
                // A reported "aa:bb:cc:dd:ee:ff" is stored as "AA-BB-CC-DD-EE-FF".
                this.currentNetDev.MAC = DanteOpr.GetMAC().ToUpper().Replace(':', '-');
                // Addresses are copied only when the device reports a static address. A DHCP
                // device keeps its previous values and gets no UDP reconnect.
                if (this.currentNetDev.ipType == NetDev.IPType.Static)
                {
                    this.currentNetDev.IP = DanteOpr.GetIP();
                    this.currentNetDev.DNS = DanteOpr.GetDNS();
                    this.currentNetDev.Gateway = DanteOpr.GetGateway();
                    this.currentNetDev.SubnetMask = DanteOpr.GetMask();
                    dr["ip"] = this.currentNetDev.IP;
                    UdpSend.ConnectUDP(this.currentNetDev.IP, System.Convert.ToInt32(this.currentNetDev.PortNo));
                }
                var devMess = dr["mess"] as DevMess;
                // The reset is sent in both modes, before the listener is stopped.
                DanteOpr.SysReset(devMess.DevName.ToString());

                if (this.currentNetDev.ipType == NetDev.IPType.Static) AppCommon.ShowTips("M0091");

                DanteOpr.DanteCallbackEvnet -= DanteOpr_SetDanteCallbackEvnet;
                DanteOpr.StopListener();

                if (this.currentNetDev.ipType != NetDev.IPType.Static)
                {
                    AppCommon.ShowTips("M0092");
                }
                else
                    LoadDevInfo(this.currentNetDev);

                DialogResult = true;
                this.Close();
            }));
        }
        #endregion

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues the fill on the main window's dispatcher, so it runs after this
            // load handler has returned.
            _win.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.currentNetDev != null)
                {
                    LoadDevInfo(this.currentNetDev);
                }
            }));
        }

        /// <summary>
        /// 界面布局
        /// </summary>
        private void LoadDevInfo(NetDev netDev)
        {
            // This method is also the handler for the static GetNetDeviceParaEvents. BeginInvoke
            // runs the control updates on the main window's dispatcher whichever thread raised the
            // event.
            _win.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The IP-mode label and combo are shown only for PortType "3". For other types the
                // combo index is still set from netDev.ipType, but it stays hidden.
                this.txtIPMode.Visibility = this.comMode.Visibility =
                    "3" == DevOperate.DataOpr.ToString(dr["PortType"], "{0}", "") ? Visibility.Visible : Visibility.Collapsed;

                tbxGateway.Text = netDev.Gateway;
                tbxIP.Text = netDev.IP;
                tbxMac.Text = netDev.MAC;
                this.comMode.SelectedIndex = (int)netDev.ipType;
            }));
        }

        private bool InputValidate()
        {
            // Both checks run before the results are combined, so each box is colored by its own
            // result even when the first one fails.
            bool valid1 = this.ValidateIP(tbxIP.Text.Trim());
            bool valid2 = this.ValidateIP(tbxGateway.Text.Trim());

            SolidColorBrush colorOK = new SolidColorBrush(Colors.Transparent);
            SolidColorBrush colorInvalid = new SolidColorBrush(Colors.Red);

            tbxIP.Background = (valid1 == true) ? colorOK : colorInvalid;
            tbxGateway.Background = (valid2 == true) ? colorOK : colorInvalid;

            return valid1 && valid2;
        }

        private bool ValidateIP(string validateString)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(validateString, @"^(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[0-9]{1,2})(\.(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[0-9]{1,2})){3}$");
        }
        private bool ValidateMAC(string validateString)
        {
            // Looks for six two-digit hex groups joined by hyphens, such as "00-1A-2B-3C-4D-5E".
            return System.Text.RegularExpressions.Regex.IsMatch(validateString, @"[A-Fa-f0-9]{2}-[A-Fa-f0-9]{2}-[A-Fa-f0-9]{2}-[A-Fa-f0-9]{2}-[A-Fa-f0-9]{2}-[A-Fa-f0-9]{2}");
        }
        private bool ValidatePortNo(string validateString)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(validateString, @"([0-9]|[1-9]\d{1,3}|[1-5]\d{4}|6[0-5]{2}[0-3][0-5])");
        }

        private void ScanNetWorkDev_NetDeviceSaveParaCallBackEvents(byte[] buffer)
        {
            string setPortNo = "FF 01 05 4B";
            string setStandParaResult = "FF 01 06 4B";
            string restart = "FF 01 02 4B";
            // The reply bytes become a spaced hex string that is compared whole with the three
            // expected replies. Any other reply is logged and sets no flag.
            string backStr = CCommon.ByteToString(buffer, buffer.Length).Trim();
            if (setPortNo.Equals(backStr))
            {
                SetStandParaSucc = true;
            }
            else if (setStandParaResult.Equals(backStr))
            {
                SetPortParaSucc = true;
            }
            else if (restart.Equals(backStr))
            {
                RestartDevSucc = true;
            }
            else
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, 0, "", backStr, "设置网口参数时返回异常结果:" + backStr);
            }

            // The event is set only by the reply that completes the set of three, whatever order
            // the replies arrive in.
            if (SetStandParaSucc && SetPortParaSucc && RestartDevSucc) saveDone.Set();
        }

        private void comMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 locks the IP and gateway boxes against editing, and any other index unlocks
            // them.
            tbxIP.IsReadOnly = tbxGateway.IsReadOnly = comMode.SelectedIndex == 0 ? true : false;
        }
    }
}

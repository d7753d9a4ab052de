/*
 * A WPF dialog for viewing a project device's version, name, group and network settings, and for
 * changing its name and address. On load it fills the device combo box from CSysMess.ProjectDt and
 * shows the chosen row through SetDeviceInfo, which also records it in curRow for the update
 * buttons. Rows whose PortType is "3" are queried and changed through DanteOpr; callback handlers
 * run on the UI thread, then unsubscribe themselves and stop the listener. Rows whose PortType is
 * "5" get three parameter frames sent through ScanNetWorkDev. The dialog then waits on a shared
 * event that the save callback sets once all three replies have arrived. A configurable key chord
 * shows or hides the factory name field.
 */
using AppHelper;
using DevOperate;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmDeviceManage.xaml 的交互逻辑
    /// </summary>
    public partial class FrmDeviceManage : FrmWinBase
    {
        /// <summary>
        /// Read once per process from the FactoryNameKey app setting, or "Ctrl+F12" when it is
        /// absent. The text is '+'-separated with the key name last, and frm_PreviewKeyDown parses
        /// it that way.
        /// </summary>
        public static string ShortKey = (ConfigurationManager.AppSettings["FactoryNameKey"] ?? "Ctrl+F12").ToString();

        /// <summary>
        /// BrowseDevices returns the names of devices it finds as one ';'-separated string, which
        /// btnUpdateName_Click splits to check for duplicate names.
        /// </summary>
        [DllImport("Dante_API.dll")]
        public static extern string BrowseDevices();

        [DllImport("Dante_API.dll")]
        public static extern IntPtr InitRouting(string deviceName);

        [DllImport("Dante_API.dll")]
        public static extern void CleanUpRouting(IntPtr ptr);

        [DllImport("Dante_API.dll")]
        public static extern string GetDeviceName(IntPtr ptr);

        [DllImport("Dante_API.dll")]
        public static extern int SetDeviceName(IntPtr ptr, string name);

        #region Variables

        /// <summary>
        /// Address table keyed by IP string. It stays null with the parameterless constructor. In
        /// that case SetDeviceInfo leaves the address boxes alone and btnUpdateIP_Click does
        /// nothing.
        /// </summary>
        Dictionary<string, NetDev> NetDevList;
        ScanNetWorkDev scanNetDev;
        /// <summary>
        /// The row SetDeviceInfo last displayed. The rename and the port type "5" update both act
        /// on it.
        /// </summary>
        DataRow curRow;
        /// <summary>
        /// These three flags are overwritten from the keyboard modifiers on every key press, before
        /// the chord is compared.
        /// </summary>
        bool isCtrl = false;
        bool isAlt = false;
        bool isShift = false;
        /// <summary>
        /// Static, so it is shared by all open instances. It is reset before a save, set by the
        /// save callback when all three replies are in, and waited on for at most one second.
        /// </summary>
        static ManualResetEvent saveDone = new ManualResetEvent(false);
        /// <summary>
        /// Each flag is set by ScanNetWorkDev_NetDeviceSaveParaCallBackEvents when its reply
        /// arrives. All three are cleared before each save.
        /// </summary>
        bool SetStandParaSucc = false;
        bool SetPortParaSucc = false;
        bool RestartDevSucc = false;
        #endregion

        #region ctor
        public FrmDeviceManage()
        {
            InitializeComponent();

            this.Focusable = true;
            scanNetDev = new ScanNetWorkDev();
            // The event is static, so it holds this form until the Closed handler removes the
            // subscription. Without that, a closed form would keep receiving replies.
            ScanNetWorkDev.NetDeviceSaveParaCallBackEvents += ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;
            this.Closed += delegate
            {
                ScanNetWorkDev.NetDeviceSaveParaCallBackEvents -= ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;
            };
        }
        /// <summary>
        /// Same as the parameterless constructor, but also keeps the address table needed to show
        /// and change network settings.
        /// </summary>
        public FrmDeviceManage(Dictionary<string, NetDev> netDevList)
        {
            InitializeComponent();

            this.Focusable = true;
            NetDevList = netDevList;
            scanNetDev = new ScanNetWorkDev();
            ScanNetWorkDev.NetDeviceSaveParaCallBackEvents += ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;
            this.Closed += delegate
            {
                ScanNetWorkDev.NetDeviceSaveParaCallBackEvents -= ScanNetWorkDev_NetDeviceSaveParaCallBackEvents;
            };
        }
        #endregion

        #region Event

        /// <summary>
        /// Combo items are added in row order, so item index i equals row index i. That lets
        /// SelectedIndex index ProjectDt.Rows directly on the line that calls SetDeviceInfo. Each
        /// item's Tag holds its DataRow.
        /// </summary>
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (CSysMess.ProjectDt == null || CSysMess.ProjectDt.Rows.Count == 0) { return; }
            for (int i = 0; i < CSysMess.ProjectDt.Rows.Count; i++)
            {
                DataRow dr = CSysMess.ProjectDt.Rows[i];
                string name = string.Format("{0} - {1}", dr["devname"], dr["factoryname"]);

                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Background = new SolidColorBrush(Colors.Black);
                cbi.Foreground = new SolidColorBrush(Colors.White);
                cbi.Content = name;
                cbi.Tag = dr;
                comDevice.Items.Add(cbi);


                // Selects the row whose guid matches Row. Changing SelectedIndex raises
                // SelectionChanged, which for a port type "3" row starts a DanteOpr query.
                if (Row != null && Row["guid"].ToString() == dr["guid"].ToString())
                {
                    comDevice.SelectedIndex = i;
                }
            }
            // With no guid match, the first device is shown.
            if (comDevice.Items.Count > 0 && comDevice.SelectedIndex == -1) comDevice.SelectedIndex = 0;
            if (comDevice.SelectedIndex != -1) SetDeviceInfo(CSysMess.ProjectDt.Rows[comDevice.SelectedIndex]);
            txtMAC.IsReadOnly = true;

            // Looks first for a logo under the current app config's name, then for the generic
            // img\logo.png. If neither exists, the image is left as it is.
            string IcoPath = App.StartupPath + "\\img";
            if (AppCfg.CurrentAppConfig != null && File.Exists(IcoPath + "\\" + AppCfg.CurrentAppConfig.Name + "\\logo.png"))
            {
                BitmapImage bi = new BitmapImage(new Uri(IcoPath + "\\" + AppCfg.CurrentAppConfig.Name + "\\logo.png", UriKind.RelativeOrAbsolute));
                imgLogo.ImageSource = bi;
            }
            else if (File.Exists(IcoPath + "\\logo.png"))
            {
                BitmapImage bi = new BitmapImage(new Uri(IcoPath + "\\logo.png", UriKind.RelativeOrAbsolute));
                imgLogo.ImageSource = bi;
            }
        }

        /// <summary>
        /// Port type "3" devices show the DHCP/static buttons and fill their fields once DanteOpr
        /// answers. Other devices hide the buttons and are displayed right away.
        /// </summary>
        private void comDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comDevice.SelectedIndex == -1) return;
            DataRow dr = (comDevice.SelectedValue as ComboBoxItem).Tag as DataRow;
            if (dr == null) return;

            if (DataOpr.ToString(dr["PortType"], "{0}", "") == "3")
            {
                DevMess dm = dr["mess"] as DevMess;
                if (dm == null) return;
                btnStaticIP.Visibility = btnDHCP.Visibility = Visibility.Visible;
                // The handler is attached before the listener starts and information is requested,
                // so the reply is not missed. The handler detaches itself when it runs.
                DanteOpr.DanteCallbackEvnet += this.DanteOpr_DanteCallbackEvnet;
                DanteOpr.StartListener(dm.DevName.ToString());
                DanteOpr.GetInformation(dm.DevName.ToString());
            }
            else
            {
                btnStaticIP.Visibility = btnDHCP.Visibility = Visibility.Hidden;
                SetDeviceInfo(dr);
            }
        }

        /// <summary>
        /// Handler attached by btnUpdateIP_Click for port type "3". It reads the device's settings
        /// back after the change and resets the device. A device now on static addressing gets its
        /// row's ip updated and a UDP connection to the new address. A device now on DHCP is
        /// removed from the main window by guid.
        /// </summary>
        private void DanteOpr_SetDanteCallbackEvnet()
        {
            this.Dispatcher.Invoke(() =>
            {

                DataRow dr = (comDevice.SelectedValue as ComboBoxItem).Tag as DataRow;
                DevMess dm = dr["mess"] as DevMess;
                NetDev netDev = dr["NetDev"] as NetDev;
                netDev.ipType = DanteOpr.GetStatic() ? NetDev.IPType.Static : NetDev.IPType.DHCP;
                // Normalises the MAC, so "aa:bb:cc:dd:ee:ff" becomes "AA-BB-CC-DD-EE-FF".
                netDev.MAC = DanteOpr.GetMAC().ToUpper().Replace(':', '-');
                if (netDev.ipType == NetDev.IPType.Static)
                {
                    netDev.IP = DanteOpr.GetIP();
                    netDev.DNS = DanteOpr.GetDNS();
                    netDev.Gateway = DanteOpr.GetGateway();
                    netDev.SubnetMask = DanteOpr.GetMask();
                    netDev.ipType = DanteOpr.GetStatic() ? NetDev.IPType.Static : NetDev.IPType.DHCP;
                    dr["ip"] = netDev.IP;
                    UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo));
                }
                DanteOpr.SysReset(dm.DevName.ToString());

                if (netDev.ipType == NetDev.IPType.Static) AppCommon.ShowTips("M0091");
                if (netDev.ipType != NetDev.IPType.Static)
                {
                    MainWindow.Form.RemoveDevice(dr["guid"].ToString());
                    AppCommon.ShowTips("M0092");
                }
                else
                {
                    SetDeviceInfo(dr);
                }

                // Detaching and stopping here means one update produces exactly one run of this
                // handler.
                DanteOpr.DanteCallbackEvnet -= this.DanteOpr_SetDanteCallbackEvnet;
                DanteOpr.StopListener();
            });
        }
        /// <summary>
        /// Handler attached on selection of a port type "3" device. It copies the addressing mode
        /// and MAC, plus the addresses when static, into the row's NetDev, then redisplays the row.
        /// SetDeviceInfo fills the address boxes from the NetDevList entry for dr["ip"], not from
        /// this NetDev object.
        /// </summary>
        void DanteOpr_DanteCallbackEvnet()
        {
            this.Dispatcher.Invoke(() =>
            {
                DataRow dr = (comDevice.SelectedValue as ComboBoxItem).Tag as DataRow;
                DevMess dm = dr["mess"] as DevMess;
                NetDev netDev = dr["NetDev"] as NetDev;
                netDev.ipType = DanteOpr.GetStatic() ? NetDev.IPType.Static : NetDev.IPType.DHCP;
                netDev.MAC = DanteOpr.GetMAC().ToUpper().Replace(':', '-');
                if (netDev.ipType == NetDev.IPType.Static)
                {
                    netDev.IP = DanteOpr.GetIP();
                    netDev.DNS = DanteOpr.GetDNS();
                    netDev.Gateway = DanteOpr.GetGateway();
                    netDev.SubnetMask = DanteOpr.GetMask();
                }
                SetDeviceInfo(dr);

                DanteOpr.DanteCallbackEvnet -= this.DanteOpr_DanteCallbackEvnet;
                DanteOpr.StopListener();
            });
        }

        /// <summary>
        /// Version strings have "V" removed, so "V1.2" shows as "1.2". Hardware revisions are
        /// joined with dots, so Rev1=1, Rev2=0, Rev3=3 gives "1.0.3". Hardware fields are blanked
        /// when the device is offline.
        /// </summary>
        private void SetDeviceInfo(DataRow dr)
        {
            curRow = dr;
            DevMess dm = dr["mess"] as DevMess;
            txtSoftwareStr.Text = DataOpr.ToString(CSysMess.Ver, "{0}", "").Replace("V", "");
            txtSoftwareDateStr.Text = DataOpr.ToString(CSysMess.VerDate, "{0}", "");
            if (dm.Online)
            {
                txtHardwareStr.Text = dm.DevInf.DevVer.Rev1 + "." + dm.DevInf.DevVer.Rev2 + "." + dm.DevInf.DevVer.Rev3;
                txtHardwareDateStr.Text = dm.DevInf.DevDate.ToString();
                if (dm.HardwareVer != null)
                {
                    txtHardwareVerStr.Text = dm.HardwareVer.ToString();
                }
                else txtHardwareVerStr.Text = "";
            }
            else
            {
                txtHardwareStr.Text = txtHardwareDateStr.Text = txtHardwareVerStr.Text = "";
            }
            txtDeviceName.Text = dr["devname"].ToString();

            // A DBNull, null or empty factory name shows as an empty box.
            if (!(dr["factoryname"] is DBNull) && dr["factoryname"] != null && dr["factoryname"].ToString() != "") txtFactoryName.Text = dr["factoryname"].ToString();
            else txtFactoryName.Text = "";

            string groupName = "";
            if (CSysMess.GroupDt != null && CSysMess.GroupDt.Rows.Count > 0)
            {
                // A substring LIKE match of the row's guid against each group's devProids list.
                // The first matching group's TitleName is shown, or "" when none matches.
                DataRow[] rows = CSysMess.GroupDt.Select("devProids LIKE '%" + dr["guid"].ToString() + "%'");
                if (rows.Length != 0) groupName = rows[0]["TitleName"].ToString();
            }
            txtDeviceGroup.Text = groupName;

            // Address fields are filled only when the row has an ip that NetDevList contains.
            // Otherwise the boxes keep whatever they showed before.
            if (dr["ip"].ToString().Length > 0 && NetDevList != null && NetDevList.ContainsKey(dr["ip"].ToString()))
            {
                txtIP.Text = NetDevList[dr["ip"].ToString()].IP;
                txtGateWay.Text = NetDevList[dr["ip"].ToString()].Gateway;
                txtMAC.Text = NetDevList[dr["ip"].ToString()].MAC;
                if (NetDevList[dr["ip"].ToString()].ipType==NetDev.IPType.DHCP)
                {
                    btnDHCP.IsSelected = true;
                    btnStaticIP.IsSelected = false;
                }
                else
                {
                    btnDHCP.IsSelected = false;
                    btnStaticIP.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// The selected button decides which branch btnUpdateIP_Click takes. DHCP also locks the IP
        /// and gateway boxes against editing.
        /// </summary>
        private void btnDHCP_Click(object sender, RoutedEventArgs e)
        {
            btnDHCP.IsSelected = true;
            btnStaticIP.IsSelected = false;

            txtIP.IsReadOnly = true;
            txtGateWay.IsReadOnly = true;
        }

        /// <summary>
        /// Static mode unlocks the IP and gateway boxes for editing.
        /// </summary>
        private void btnStaticIP_Click(object sender, RoutedEventArgs e)
        {
            btnDHCP.IsSelected = false;
            btnStaticIP.IsSelected = true;

            txtIP.IsReadOnly = false;
            txtGateWay.IsReadOnly = false;
        }

        /// <summary>
        /// Both branches need a selection, curRow and a non-empty NetDevList. The port type "3"
        /// branch is therefore blocked too when the table is missing.
        /// </summary>
        private void btnUpdateIP_Click(object sender, RoutedEventArgs e)
        {
            if (comDevice.SelectedIndex == -1 || curRow == null || NetDevList == null || NetDevList.Count == 0) return;
            DataRow dr = (comDevice.SelectedValue as ComboBoxItem).Tag as DataRow;
            if (dr == null) return;
            if (DataOpr.ToString(dr["PortType"], "{0}", "") == "3")
            {
                DevMess dm = dr["mess"] as DevMess;
                if (dm == null) return;
                // Attached before any change is sent. If validation fails, the handler is detached
                // and the listener stopped again, so no stray handler remains.
                DanteOpr.DanteCallbackEvnet += this.DanteOpr_SetDanteCallbackEvnet;
                DanteOpr.StartListener(dm.DevName.ToString());

                NetDev netDev = dr["NetDev"] as NetDev;
                if (btnDHCP.IsSelected)
                {
                    // GetInformation after SetDHCP makes the device report back, which triggers
                    // DanteOpr_SetDanteCallbackEvnet.
                    DanteOpr.SetDHCP(dm.DevName.ToString(), true);
                    DanteOpr.GetInformation(dm.DevName.ToString());
                    netDev.ipType = NetDev.IPType.DHCP;
                }
                else//静态IP
                {
                    if (!InputValidate())
                    {
                        AppCommon.ShowTips("M0079");
                        DanteOpr.DanteCallbackEvnet -= this.DanteOpr_SetDanteCallbackEvnet;
                        DanteOpr.StopListener();
                        return;
                    }
                    netDev.Gateway = txtGateWay.Text;
                    netDev.IP = txtIP.Text;
                    netDev.ipType = NetDev.IPType.Static;
                    DanteOpr.SetInformation(dm.DevName.ToString(), txtIP.Text.Trim(), "255.255.0.0", "8.8.8.8", txtGateWay.Text.Trim());
                }
                // The 100 ms sleeps before and after SysReset block the UI thread.
                Thread.Sleep(100);
                DanteOpr.SysReset(dm.DevName.ToString());
                Thread.Sleep(100);
                AppCommon.ShowTips("M0024");
                // Setting DialogResult closes the dialog without waiting for the callback.
                DialogResult = true;
            }
            else if (DataOpr.ToString(dr["PortType"], "{0}", "") == "5")
            {

                // The port type "5" path edits the NetDevList entry for the current row's ip in
                // place.
                if (!NetDevList.ContainsKey(curRow["ip"].ToString())) return;
                NetDev netDev = NetDevList[curRow["ip"].ToString()];
                // Validation failure shows M0079. A changed IP that already answers a ping shows
                // M0081. Either way nothing is sent.
                if (!InputValidate())
                {
                    AppCommon.ShowTips("M0079");
                    return;
                }
                else if (!netDev.IP.Equals(txtIP.Text.Trim()) && ScanNetWorkDev.PingIP(txtIP.Text.Trim()))
                {
                    AppCommon.ShowTips("M0081");
                    return;
                }
                else
                {
                    // Clearing the flags and the event first means replies from an earlier save
                    // cannot count toward this one.
                    SetStandParaSucc = false;
                    SetPortParaSucc = false;
                    RestartDevSucc = false;
                    saveDone.Reset();
                    // These fields are written into netDev before its three frame methods are
                    // called.
                    if (btnDHCP.IsSelected) { netDev.ipType = NetDev.IPType.DHCP; } else { netDev.ipType = NetDev.IPType.Static; }
                    netDev.Gateway = txtGateWay.Text;
                    netDev.IP = txtIP.Text;
                    netDev.MAC = txtMAC.Text;
                    netDev.BaudRate = 460800;
                    netDev.ClearBuffer = 1;
                    netDev.Index = 1;
                    netDev.KickOffOldConn = 1;
                    netDev.TCPSvrCount = 3;
                    // Frames are sent in this order: standard parameters, port parameters,
                    // restart. Each reply sets one flag.
                    scanNetDev.ScanStart(netDev.SetStandParaPackageFrame());
                    scanNetDev.ScanStart(netDev.SetPortParaPackageFrame());
                    scanNetDev.ScanStart(netDev.RestartDevPackageFrame());

                    // Returns early once the callback sees all three replies, or after 1000 ms.
                    // The flags are checked either way, so a late reply counts as failure and the
                    // dialog stays open.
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
                        // A fixed two-second wait on the UI thread comes before the row is updated
                        // and a connection is opened.
                        Thread.Sleep(2000); //强制等待
                        curRow["ip"] = netDev.IP;
                        curRow["NetDev"] = netDev;
                        // TCPClient and UDPServer connect over UDP. TCPServer and every other type
                        // connect over TCP. A failed connection is only written to the console,
                        // and the dialog still closes with true.
                        switch (netDev.workType)
                        {
                            case NetDev.NetWorkType.TCPClient:
                                if (UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                                {
                                    FrameBuild.Broadcast(curRow["guid"].ToString());
                                }
                                else Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                                break;

                            case NetDev.NetWorkType.UDPServer:
                                if (UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                                {
                                    FrameBuild.Broadcast(curRow["guid"].ToString());
                                }
                                else Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                                break;
                            case NetDev.NetWorkType.TCPServer:
                            default:
                                if (TcpSend.ConnectTCP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                                {
                                    FrameBuild.Broadcast(curRow["guid"].ToString());
                                }
                                else Console.WriteLine("Can't not connection IP {0} with TCP;", netDev.IP);
                                break;
                        }
                        DialogResult = true;
                    }
                }
            }
        }

        /// <summary>
        /// Names are padded with '\0' to 24 characters, so "Amp" becomes "Amp" plus 21 NULs.
        /// PadRight does not cut longer names, so they pass through at full length.
        /// </summary>
        private void btnUpdateName_Click(object sender, RoutedEventArgs e)
        {
            if (comDevice.SelectedIndex == -1 || curRow == null) return;
            DevMess dm = curRow["mess"] as DevMess;
            string devName = txtDeviceName.Text.PadRight(24, '\0');
            string factoryName = txtFactoryName.Text.PadRight(24, '\0');
            if (!string.IsNullOrEmpty(curRow["PortType"].ToString()) && curRow["PortType"].ToString().Equals("3"))
            {
                string deviceList = FrmDeviceManage.BrowseDevices();
                // A null or blank browse result skips the duplicate check. Keeping the row's
                // current name is always allowed.
                if (!string.IsNullOrEmpty(deviceList) && deviceList.Trim().Length > 0)
                {
                    string[] devs = deviceList.Split(';');
                    // For port type "3", the rename stops when another device in the browsed
                    // list, which is split on ';', already has the name.
                    if (devs.Contains(devName.TrimEnd('\0')) && devName.TrimEnd('\0') != curRow["devname"].ToString())
                    {
                        AppCommon.ShowTips("M0090");
                        return;
                    }
                }
            }
            // The padded arrays go into the device structures. The row columns get the same names
            // with the padding trimmed.
            dm.DevName.DevName = devName.ToCharArray();
            dm.FactoryName.FactoryName = factoryName.ToCharArray();
            curRow["devname"] = devName.TrimEnd('\0');
            curRow["factoryname"] = factoryName.TrimEnd('\0');

            // The name frame is built before the factory name frame. The success tip follows
            // without a reply check, and the dialog stays open.
            FrameBuild.BuildFrame(curRow, dm.DevName, CFunIndex.CSetDevName, false);
            FrameBuild.BuildFrame(curRow, dm.FactoryName, CFunIndex.CSetFactoryName, false);
            AppCommon.ShowTips("M0024");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Both boxes are checked every time. Each box turns red if invalid and transparent if
        /// valid, and the result is true only when both are valid.
        /// </summary>
        private bool InputValidate()
        {
            bool bIp = ValidateIP(txtIP.Text.Trim());
            bool bGateWay = ValidateIP(txtGateWay.Text.Trim());
            SolidColorBrush scb_t = new SolidColorBrush(Colors.Transparent);
            SolidColorBrush scb_r = new SolidColorBrush(Colors.Red);
            txtIP.Background = bIp ? scb_t : scb_r;
            txtGateWay.Background = bGateWay ? scb_t : scb_r;
            return bIp & bGateWay;
        }

        private bool ValidateIP(string validateString)
        {
            return Regex.IsMatch(validateString, @"^(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[0-9]{1,2})(\.(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[0-9]{1,2})){3}$");
        }

        /// <summary>
        /// The reply bytes are turned into text and compared with three expected reply strings, one
        /// per save step. Anything else is logged and sets no flag. The event is set only after all
        /// three replies have been seen, in any order.
        /// </summary>
        private void ScanNetWorkDev_NetDeviceSaveParaCallBackEvents(byte[] buffer)
        {
            string standParaOk = "FF 01 05 4B";
            string portParaOk = "FF 01 06 4B";
            string restartOk = "FF 01 02 4B";
            string strReceive = CCommon.ByteToString(buffer, buffer.Length).Trim();
            if (standParaOk.Equals(strReceive)) SetStandParaSucc = true;
            else if (portParaOk.Equals(strReceive)) SetPortParaSucc = true;
            else if (restartOk.Equals(strReceive)) RestartDevSucc = true;
            else LogHelper.WriteLog(CSysMess.DBConnecting, 0, "", strReceive, "设置网口参数时返回异常结果:" + strReceive);

            if (SetStandParaSucc && SetPortParaSucc && RestartDevSucc) saveDone.Set();
        }

        /// <summary>
        /// Modifiers named in ShortKey must be held, but extra held modifiers are not rejected. The
        /// last token is parsed case-insensitively as a Key, so "Ctrl+F12" needs Ctrl and F12. A
        /// last token that is not a Key name makes Enum.Parse throw.
        /// </summary>
        private void frm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            string[] keys = ShortKey.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            isCtrl = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control);
            isAlt = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt);
            isShift = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift);
            bool flag = true;
            flag = flag && (!keys.Contains("Ctrl") || isCtrl);
            flag = flag && (!keys.Contains("Alt") || isAlt);
            flag = flag && (!keys.Contains("Shift") || isShift);
            Key key = (Key)Enum.Parse(typeof(Key), keys[keys.Length - 1], true);
            flag = flag && key == e.Key;
            if (flag)
            {
                // Uses Visibility's values Visible=0, Hidden=1 and Collapsed=2. |v−1| turns
                // Visible into Hidden and Hidden into Visible, and a Collapsed field becomes
                // Hidden. The label follows the text box.
                lblFactoryName.Visibility = txtFactoryName.Visibility = (Visibility)Math.Abs(Convert.ToInt32(txtFactoryName.Visibility) - 1);
            }
        }
        #endregion
    }
}

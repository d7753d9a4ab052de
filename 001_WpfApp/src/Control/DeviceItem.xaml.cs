/*
 * DeviceItem shows one device from a DataRow (columns such as proid, read, xh, PortType, defobj,
 * mess and guid) as a selectable button and keeps its visuals in step with that row and its
 * DevMess. SetState is the central refresh: it runs on the dispatcher and rebuilds text,
 * connection info, gain binding, online colour, context menu and mute/volume visibility according
 * to the device's interface. Button handlers toggle online state, mute inputs, delete the item,
 * open the gain popup or open network settings, with a Dante lookup first for port type "3". A 300
 * ms timer requests signal-presence frames while a selected DSP device is online and read.
 * Template parts are found lazily by name, so the template must be applied before they are used.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfApp.Form.SubForm;
using WpfApp.Operation;
using WpfApp.User;

namespace WpfApp.Control
{
    /// <summary>
    /// DeviceItem.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceItem : SelectableButton, ILanguage
    {
        /// <summary>
        /// Registered in the static constructor through ControlExtend.RegisterProperty; the CLR
        /// wrappers further down read and write them with GetValue/SetValue.
        /// </summary>
        public static readonly DependencyProperty OnlineBrushProperty;
        public static readonly DependencyProperty GuidProperty;
        public static readonly DependencyProperty MessProperty;
        public static readonly DependencyProperty RowProperty;
        public static readonly DependencyProperty FactNameProperty;
        public static readonly DependencyProperty IndexProperty;
        public static readonly DependencyProperty ConnectionInfoProperty;
        public static readonly DependencyProperty NetDevProperty;
        /// <summary>
        /// Template parts are found on first access with Template.FindName and cached; if the
        /// template has no part of that name, the cast gives null and the lookup is repeated on the
        /// next access.
        /// </summary>
        private Popup popGain { get { if (_popGain == null) _popGain = this.Template.FindName("popGain", this) as Popup; return _popGain; } }
        private MainGainControl mainGain { get { if (_mainGain == null) _mainGain = this.Template.FindName("mainGain", this) as MainGainControl; return _mainGain; } }
        private Grid grdMVol { get { if (_grdMVol == null) _grdMVol = this.Template.FindName("grdMVol", this) as Grid; return _grdMVol; } }
        /// <summary>
        /// Toggles the device: an offline device is passed to DevDataOpr.RefreshSingle with its
        /// network info, and an online one is marked offline and redrawn. For an online DSP whose
        /// data has been read, the settings are saved to boot first, but only when AskSave returns
        /// true.
        /// </summary>
        public void OnOffLine()
        {
            if (this.Row != null && this.Mess != null)
            {
                // While CSysMess.IsConnecting is set, the call does nothing, so clicks during a
                // connection pass are ignored.
                if(!CSysMess.IsConnecting)
                {
                    if(!this.Mess.Online)
                        DevDataOpr.Inst.RefreshSingle(Row, NetDevics);
                    else
                    {
                        if (CSysMess.ProInterface[this.Row["proid"].ToString()] == DevInterface.InterDsp && Mess.Online && this.Row["read"].ToString() == "T" && AskSave())
                        {
                            FrmPCPresent.SaveToBoot(Row, Mess);
                            // The 100 ms pause runs on a pool thread so the UI does not freeze,
                            // and the state change is marshalled back with Dispatcher.Invoke
                            // because SetState and the visual parts belong to the UI thread.
                            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                            {
                                System.Threading.Thread.Sleep(100);
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    Mess.Online = false;
                                    this.SetState();
                                }));
                            });
                        }
                        else
                        {
                            Mess.Online = false;
                            this.SetState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nearly every member indexes this row directly, so it must be set before SetState, the
        /// timer or any handler runs.
        /// </summary>
        public DataRow Row
        {
            get { return (DataRow)GetValue(RowProperty); }
            set { SetValue(RowProperty, value); }
        }

        public Brush OnlineBrush
        {
            get { return (Brush)GetValue(OnlineBrushProperty); }
            set { SetValue(OnlineBrushProperty, value); }
        }

        /// <summary>
        /// Reads the row's "mess" column, not MessProperty; the cast yields null when that column
        /// holds anything other than a DevMess.
        /// </summary>
        public DevMess Mess
        {
            get 
            {
                return Row["mess"] as DevMess;
            }
        }

        private Border border { get { if (_border == null) _border = this.Template.FindName("border", this) as Border; return _border; } }
        private Ellipse iconOnline { get { if (_iconOnline == null) _iconOnline = this.Template.FindName("iconOnline", this) as Ellipse; return _iconOnline; } }
        private TextBlock txtVol { get { if (_txtVol == null) _txtVol = this.Template.FindName("txtVol", this) as TextBlock; return _txtVol; } }
        private SelectableButton btnMute { get { if (_btnMute == null) _btnMute = this.Template.FindName("btnMute", this) as SelectableButton; return _btnMute; } }
        private SelectableButton btnOpenGain { get { if (_btnOpenGain == null) _btnOpenGain = this.Template.FindName("btnOpenGain", this) as SelectableButton; return _btnOpenGain; } }
        private Popup _popGain = null;
        private MainGainControl _mainGain = null;
        private Grid _grdMVol = null;
        private Border _border = null;
        private Ellipse _iconOnline = null;
        private TextBlock _txtVol = null;
        private SelectableButton _btnMute = null;
        private SelectableButton _btnOpenGain = null;
        /// <summary>
        /// Defaults: Index starts as "1", the other strings start empty, and object properties
        /// start null.
        /// </summary>
        static DeviceItem()
        {
            ConnectionInfoProperty = ControlExtend.RegisterProperty("ConnectionInfo", typeof(string), typeof(DeviceItem), "");
            GuidProperty = ControlExtend.RegisterProperty("Guid", typeof(string), typeof(DeviceItem), "");
            FactNameProperty = ControlExtend.RegisterProperty("FactName", typeof(string), typeof(DeviceItem), "");
            IndexProperty = ControlExtend.RegisterProperty("Index", typeof(string), typeof(DeviceItem), "1");
            MessProperty = ControlExtend.RegisterProperty("Mess", typeof(DevMess), typeof(DeviceItem), null);
            RowProperty = ControlExtend.RegisterProperty("Row", typeof(DataRow), typeof(DeviceItem), null);
            OnlineBrushProperty = ControlExtend.RegisterProperty("OnlineBrush", typeof(Brush), typeof(DeviceItem), null);
            NetDevProperty = ControlExtend.RegisterProperty("NetDev", typeof(NetDev), typeof(DeviceItem), null);
        }

        public DeviceItem()
        {
            // ApplyTemplate is called at once so that the lazy FindName lookups can find template
            // parts before the item is first shown.
            InitializeComponent();
            this.ApplyTemplate();
            this.Loaded += DeviceItem_Loaded;
            timerUpdate.Interval = 300;
            timerUpdate.Elapsed += TimerUpdate_Elapsed;
            this.IsSelectedChanged += DeviceItem_IsSelectedChanged;
            // Background colours for the selected state, one per interface; InterYMZ and InterCOM
            // share black.
            _brushMap[DevInterface.InterDsp] = new SolidColorBrush(Color.FromRgb(0x3C, 0x00, 0x00));
            _brushMap[DevInterface.InterYMZ] = new SolidColorBrush(Colors.Black);
            _brushMap[DevInterface.InterDanta] = new SolidColorBrush(Color.FromRgb(0x26, 0x1F, 0x4A));
            _brushMap[DevInterface.InterCOM] = new SolidColorBrush(Colors.Black);
        }
        /// <summary>
        /// Looked up on every access, so a change to the "BG" resource takes effect at the next
        /// selection change.
        /// </summary>
        private Brush BGBrush { get { return this.FindResource("BG") as Brush; } }
        /// <summary>
        /// Swaps the background between the interface's colour and BG. It returns early for deleted
        /// or detached rows, whose fields can no longer be read, and for a blank proid, which names
        /// no interface.
        /// </summary>
        private void DeviceItem_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            if (Row.RowState == DataRowState.Deleted || Row.RowState == DataRowState.Detached)
                return;
            if (Row["proid"].ToString().Trim().Length == 0)
                return;
            DevInterface inter = CSysMess.ProInterface[Row["proid"].ToString()];
            border.Background = IsSelected ? _brushMap[inter] : this.BGBrush;
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so all the work is marshalled to
        /// the dispatcher. While read is not "T" the tick returns and the timer keeps running; when
        /// the device is not an online, selected DSP, the timer stops itself and needs
        /// StartSignalTimer to run again.
        /// </summary>
        void TimerUpdate_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (Row.RowState == DataRowState.Deleted || Row.RowState == DataRowState.Detached)
                    return;
                if (Row["read"].ToString() != "T")
                    return;
                DevInterface inter = CSysMess.ProInterface[Row["proid"].ToString()];
                if (inter == DevInterface.InterDsp && Mess.Online && this.IsSelected)
                {
                    // Builds a read request for signal presence on input "In0" only.
                    FrameBuild.BuildFrame(Row, Mess.SignalPresence["In0"], CFunIndex.fSignalPresence_Read, false);
                }
                else
                {
                   timerUpdate.Stop();
                }
            }));
        }

        private void DeviceItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetLanguage();
        }
        /// <summary>
        /// Queued with BeginInvoke, so it can be called from any thread and returns before the
        /// update is applied; callers cannot rely on the new state right after the call.
        /// </summary>
        public void SetState()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Row.RowState == DataRowState.Deleted || Row.RowState == DataRowState.Detached)
                        return;
                    this.Text = Row.GetDeviceDevName();
                    FactName = Row.GetDeviceFactName();
                    // With the "{0}" format, an xh value of 3 gives "<3>".
                    Index = "<" + DataOpr.ToString(Row["xh"], "{0}", "") + ">";
                    // A network device with a non-blank MAC shows its IP. Otherwise PortType "2"
                    // shows USB and "0" shows COM, and any other value leaves the previous
                    // ConnectionInfo in place.
                    if (this.NetDevics != null && this.NetDevics.MAC.Trim().Length > 0)
                        ConnectionInfo = this.NetDevics.IP;
                    else
                    {
                        if (DataOpr.ToString(Row["PortType"], "{0}", "") == "2")
                            ConnectionInfo = "USB";
                        else if (DataOpr.ToString(Row["PortType"], "{0}", "") == "0")
                            ConnectionInfo = "COM";
                    }
                    // The volume text binds to the live gain only when the definitions include a
                    // G_GAIN module and the data has been read; otherwise it binds to a fresh
                    // Gain. Setting DataContext to null first makes the bindings refresh even when
                    // the same object is assigned again.
                    if(Row["defobj"] is List<ParamsDefine> list && list.FindAll(d=>d.module== "G_GAIN").Count>0 && DataOpr.ToString(Row["read"], "{0}", "") == "T")
                    {
                        txtVol.DataContext = null;
                        txtVol.DataContext = Mess.G_Gain.Gain;
                        btnOpenGain.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtVol.DataContext = null;
                        txtVol.DataContext = new Gain();
                        btnOpenGain.Visibility = Visibility.Hidden;
                    }
                    OnlineBrush = (this.Mess != null && this.Mess.Online ? this.FindResource("bruOnline") : this.FindResource("bruOffline")) as Brush;
                    // The "netMenu" context menu is offered only for items that have network
                    // device info.
                    if (this.NetDevics != null)
                        this.ContextMenu = this.FindResource("netMenu") as ContextMenu;
                    else
                        this.ContextMenu = null;
                    // -1 marks "no interface" for a blank proid, so none of the branches below
                    // runs.
                    DevInterface inter = (DevInterface)(-1);
                    if (!string.IsNullOrEmpty(Row["proid"].ToString()))
                        inter = CSysMess.ProInterface[Row["proid"].ToString()];
                    if (inter == DevInterface.InterDsp)
                    {
                        this.grdMVol.Visibility = Visibility.Hidden;
                        this.btnMute.Visibility = Visibility.Hidden;
                        // The shared DSP panels are updated only when this item is the main
                        // window's selection. Going offline resets those panels and sets read to
                        // "F", which also makes later timer ticks return early.
                        if (this == MainWindow.Form.SelectedItem)
                        {
                            MainWindow.Form.dif440_Control.SetState(Row, Mess);
                            if (!Mess.Online)
                            {
                                MainWindow.Form.frmInput_DIF440.SetOffLine();
                                MainWindow.Form.frmOutput_DIF440.SetOffLine();
                                MainWindow.Form.dif440_Control.SetOffLine();
                                Row["read"] = "F";
                            }
                        }
                    }
                    else if (inter == DevInterface.InterDanta)
                    {
                        // Hides only the volume grid; the mute button keeps whatever visibility it
                        // had.
                        this.grdMVol.Visibility = Visibility.Hidden;
                    }
                    else if (inter != (DevInterface)(-1))
                    {
                        this.btnMute.Visibility = Visibility.Visible;

                        // The mute button shows as selected only when every gain whose key
                        // contains "In" is muted. For example, In1 muted and In2 not gives false,
                        // and the loop stops at In2. With no input gains, or with Mess null, the
                        // flag stays true.
                        bool flag = true;
                        if (this.Mess != null)
                        {
                            foreach (KeyValuePair<string, ProGain> item in this.Mess.GainList)
                            {
                                if (item.Key.Contains("In"))
                                {
                                    flag = flag && item.Value.Gain.Mute == (byte)MuteState.yMute;
                                    if (!flag)
                                        break;
                                }
                            }
                            // When offline, the row is marked unread and the main window's VU
                            // meters are cleared.
                            if (this.Mess != null && !this.Mess.Online)
                            {
                                this.Row["read"] = "F";
                                MainWindow.Form.ClearVU();
                            }
                        }
                        this.grdMVol.Visibility = Visibility.Visible;
                        this.btnMute.IsSelected = flag;
                    }
                }));
        }

        private Dictionary<DevInterface, Brush> _brushMap = new Dictionary<DevInterface, Brush>();
        private System.Timers.Timer timerUpdate = new System.Timers.Timer();
        /// <summary>
        /// Resumes the per-tick signal-presence requests after the timer has stopped itself.
        /// </summary>
        public void StartSignalTimer()
        {
            timerUpdate.Start();
        }

        private void miIP_Click(object sender, RoutedEventArgs e)
        {
            // For port type "3" the settings dialog is not opened here: the handler subscribes,
            // starts the Dante listener and requests info, and the dialog opens in the callback.
            // Other port types open the dialog directly.
            if (DataOpr.ToString(Row["PortType"], "{0}", "") == "3")
            {
                DanteOpr.DanteCallbackEvnet += DanteOpr_DanteCallbackEvnet;
                DanteOpr.StartListener(this.Mess.DevName.ToString());
                DanteOpr.GetInformation(this.Mess.DevName.ToString());
            }
            else
            {
                OpenNetSetting();
            }
        }

        /// <summary>
        /// Copies the Dante info into NetDevics, with the MAC upper-cased and colons turned into
        /// dashes ("aa:bb" becomes "AA-BB"). The address fields are copied only for a static IP. It
        /// unsubscribes and stops the listener before opening the dialog, so one request opens one
        /// dialog.
        /// </summary>
        private void DanteOpr_DanteCallbackEvnet()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.NetDevics.MAC = DanteOpr.GetMAC().ToUpper().Replace(':', '-');
                this.NetDevics.ipType = DanteOpr.GetStatic() ? NetDev.IPType.Static : NetDev.IPType.Dynamic;
                if (this.NetDevics.ipType == NetDev.IPType.Static)
                {
                    this.NetDevics.IP = DanteOpr.GetIP();
                    this.NetDevics.DNS = DanteOpr.GetDNS();
                    this.NetDevics.Gateway = DanteOpr.GetGateway();
                    this.NetDevics.SubnetMask = DanteOpr.GetMask();
                }

                DanteOpr.DanteCallbackEvnet -= DanteOpr_DanteCallbackEvnet;
                DanteOpr.StopListener();
                OpenNetSetting();
            }));
        }

        private void OpenNetSetting()
        {
            // Modal; the item is redrawn only when the dialog returns true.
            FrmNetSetting frm = new FrmNetSetting(Row, NetDevics, Window.GetWindow(this) as MainWindow);
            if (frm.ShowDialog() == true)
                this.SetState();
        }

        public NetDev NetDevics
        {
            get { return (NetDev)GetValue(NetDevProperty); }
            set { this.SetValue(NetDevProperty, value); }
        }

        public string ConnectionInfo
        {
            get { return (string)GetValue(ConnectionInfoProperty); }
            set { this.SetValue(ConnectionInfoProperty, value); }
        }

        public string Index
        {
            get { return (string)GetValue(IndexProperty); }
            set { this.SetValue(IndexProperty, value); }
        }

        public string FactName
        {
            get { return (string)GetValue(FactNameProperty); }
            set { this.SetValue(FactNameProperty, value); }
        }

        public string Guid
        {
            get { return (string)GetValue(GuidProperty); }
            set { this.SetValue(GuidProperty, value); }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click does not also act on the surrounding item.
            e.Handled = true;
            this.OnOffLine();
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Ignored when there is no current device row or this item has no Mess.
            if (CSysMess.CurDevRow == null || this.Mess == null)
                return;
            // The read check is on the current device's row, not this item's. The new state is the
            // opposite of the button's selection: a selected button unmutes and an unselected one
            // mutes.
            if (this.Mess.Online && DataOpr.ToString(CSysMess.CurDevRow["read"], "{0}", "") != "T")
                return;
            else if (this.Guid == CSysMess.CurDevRow["guid"].ToString())
            {
                // When this item is the current device, muting goes through the main input panel,
                // followed by a gain refresh.
                MainWindow.Form.totalIn.Mute((byte)(this.btnMute.IsSelected ? MuteState.yNoMute : MuteState.yMute), false);
                MainWindow.Form.UpdateGain();
            }
            else
            {
                // For other devices, the mute value is written into the row's "In" gain values,
                // and SetState then recomputes the button from GainList.
                foreach (var item in this.Mess.GainList)
                {
                    byte mute = (byte)(btnMute.IsSelected ? MuteState.yNoMute : MuteState.yMute);
                    TotalControl.UpdateGainValue(Row, "In", "Mute", mute);
                }
                this.SetState();
            }
        }

        #region ILanguage 成员
        /// <summary>
        /// Called from Loaded so that texts are applied once the item is in the tree.
        /// </summary>
        public void SetLanguage()
        {
            AppCommon.SetLanguage(this);
        }

        public string GetText(string key)
        {
            return AppCommon.GetText(this, key);
        }
        #endregion

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Declining the M0051 question returns before e.Handled is set.
            if (AppCommon.ShowYesNoQuestion("M0051") != System.Windows.Forms.DialogResult.Yes)
                return;
            // The proid is checked for emptiness before the interface lookup here. Otherwise this
            // mirrors OnOffLine: save to boot, wait 100 ms on a pool thread, then remove on the UI
            // thread.
            if (this.Row["proid"].ToString() != "" && CSysMess.ProInterface[this.Row["proid"].ToString()] == DevInterface.InterDsp && Mess.Online && this.Row["read"].ToString() == "T" && AskSave())
            {
                FrmPCPresent.SaveToBoot(Row, Mess);
                System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                {
                    System.Threading.Thread.Sleep(100);
                    this.Dispatcher.Invoke(new Action(() => MainWindow.Form.RemoveDevice(this)));
                });
            }
            else
                MainWindow.Form.RemoveDevice(this);
            e.Handled = true;
        }
        /// <summary>
        /// Returns false, so callers always take their plain offline or remove branch.
        /// </summary>
        public bool AskSave()
        {
            return false;
        }

        private void btnOpenGain_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The gain control is reset before every opening of the popup.
            mainGain.Reset();
            popGain.IsOpen = true;
        }

        /// <summary>
        /// Shows borderMask at 0.01 opacity and then hides it again, leaving it hidden with its
        /// opacity back at 0.5.
        /// </summary>
        private void popGain_Closed(object sender, EventArgs e)
        {
            MainWindow.Form.borderMask.Opacity = 0.01;
            MainWindow.Form.borderMask.Visibility = Visibility.Visible;
            MainWindow.Form.borderMask.Visibility = Visibility.Hidden;
            MainWindow.Form.borderMask.Opacity = 0.5;
        }

        /// <summary>
        /// Stops the mouse-down from bubbling up to the button.
        /// </summary>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}

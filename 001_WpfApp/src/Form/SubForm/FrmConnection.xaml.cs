/*
 * Lets the user choose how the application talks to the device (serial port, USB, TCP or UDP) and
 * stores that choice. On load, connection types not listed in the app configuration are hidden or
 * made unclickable. AddCom then fills the serial port, baud rate and two network-interface lists
 * from the saved settings, and SetSelected marks the saved type. OK checks the chosen type, writes
 * it into CSysMess.SystemSet and saves it. The dialog closes with DialogResult true only after
 * that save, and for serial only once the port has opened.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfApp.Operation;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmConnection.xaml 的交互逻辑
    /// </summary>
    public partial class FrmConnection : FrmWinBase
    {
        /// <summary>
        /// Pairs of a uint key and a network interface. Both network combo boxes get one item per
        /// entry in the same order, so a combo's SelectedIndex is used directly as a position in
        /// this list. An entry whose interface is null is listed as "None".
        /// </summary>
        private List<KeyValuePair<uint, System.Net.NetworkInformation.NetworkInterface>> _dicNetwork = null;
        public FrmConnection()
        {
            InitializeComponent();
            // Read once here. Refresh re-reads the serial ports and saved settings but keeps this
            // list.
            _dicNetwork = DanteOpr.GetNetworkInterface().ToList();
        }

        /// <summary>
        /// Each mode button only switches the highlighted mode and which inputs are visible;
        /// nothing is saved until OK.
        /// </summary>
        private void btnCOM_Click(object sender, RoutedEventArgs e)
        {
            SetSelected(btnCOM);
        }

        private void btnUSB_Click(object sender, RoutedEventArgs e)
        {
            SetSelected(btnUSB);
        }

        private void btnTCP_Click(object sender, RoutedEventArgs e)
        {
            SetSelected(btnTCP);
        }

        private void btnUDP_Click(object sender, RoutedEventArgs e)
        {
            SetSelected(btnUDP);
        }

        /// <summary>
        /// Rescans the serial ports and reloads the saved baud rate and network choices, replacing
        /// any unsaved edits in those inputs.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            AddCom();
        }
 
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // SetSelected keeps at most one mode button selected. If none is selected, OK does
            // nothing and the dialog stays open.
            if (btnCOM.IsSelected)
            {
                CSysMess.Port = comPort.Text;
                // AddCom writes the rate as, for example, "115200 bps", and the suffix is stripped
                // so that "115200" parses. The box is editable, so text that is not a whole number
                // is rejected and the dialog stays open.
                int baudRate;
                if (!int.TryParse(comBaute.Text.Replace(" bps", ""), out baudRate))
                {
                    AppCommon.ShowTips("M0004"); return;
                }
                CSysMess.BaudRate = baudRate;
                // The values are copied into SystemSet and saved only when the port opens. On
                // failure CSysMess.Port and BaudRate already hold the new values, but nothing is
                // persisted.
                bool res = PortHelper.OpenComPort(CSysMess.Port, CSysMess.BaudRate, 8);
                if (res) //连接成功
                {
                    CSysMess.SystemSet.BaudRate = CSysMess.BaudRate;
                    CSysMess.SystemSet.Port = CSysMess.Port;
                    CSysMess.SystemSet.PortType = CSysMess.Prototype.COM;
                    CCommon.SaveSystemSet();
                    DialogResult = true;
                    Close();
                }
                else
                {
                    AppCommon.ShowTips("M0004");
                }
            }
            else if (btnUSB.IsSelected)
            {
                // USB takes no parameters here, so only the type is stored.
                CSysMess.SystemSet.PortType = CSysMess.Prototype.USB;
                CCommon.SaveSystemSet();
                DialogResult = true;
                Close();
            }
            else if (btnUDP.IsSelected || btnTCP.IsSelected)
            {
                
                if (btnUDP.IsSelected)
                {
                    CSysMess.SystemSet.PortType = CSysMess.Prototype.UDP;
                    // An unselected combo (-1) is treated as the first entry.
                    int primary = comPrimary.SelectedIndex == -1 ? 0 : comPrimary.SelectedIndex;
                    int second = comSecond.SelectedIndex == -1 ? 0 : comSecond.SelectedIndex;
                    // Key 0 in the primary position is refused with M0094, and the same key in
                    // both positions is refused with M0093. Either case returns before anything is
                    // saved, so the dialog stays open.
                    if (_dicNetwork[primary].Key == 0)
                    {
                        AppCommon.ShowTips("M0094"); return;
                    }
                    if (_dicNetwork[primary].Key == _dicNetwork[second].Key)//同一个网卡
                    {
                        AppCommon.ShowTips("M0093"); return;
                    }
                    // The keys go to DanteOpr and its own config is saved before the system
                    // settings, so both hold the new choice when the dialog closes.
                    DanteOpr.NetworkInterfaceIndex0 = _dicNetwork[primary].Key;
                    DanteOpr.NetworkInterfaceIndex1 = _dicNetwork[second].Key;
                    DanteOpr.SaveConfig();
                }
                else if (btnTCP.IsSelected)
                    CSysMess.SystemSet.PortType = CSysMess.Prototype.TCP;

                // Shared by UDP and TCP: the port type set above is saved and the dialog closes.
                CCommon.SaveSystemSet();
                DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Fills every input from the current state: the serial port names found on the machine,
        /// the saved baud rate, and both network lists from _dicNetwork with the saved keys
        /// selected. It runs on Load and on Refresh and clears the lists first, so items are not
        /// duplicated.
        /// </summary>
        private void AddCom()
        {
            comPort.Items.Clear();
            string[] port = System.IO.Ports.SerialPort.GetPortNames();
            List<string> comList = new List<string>();

            using (AppControl.MySerialPort comDev = new AppControl.MySerialPort())
            {
                foreach (string strName in port)
                {
                    ComboBoxItem cb = new ComboBoxItem();
                    cb.Background = new SolidColorBrush(Color.FromArgb(0xFF,0x00,0x00,0x00));
                    cb.Content = strName;
                    comList.Add(strName);
                    comPort.Items.Add(cb);
                }
            }
            if (comPort.Items.Count > 0)
            {
                // Reselects the saved port when it is still present, otherwise the first one. When
                // no ports are found, nothing is selected.
                if (CSysMess.Port != "" && comList.Contains(CSysMess.Port))
                {
                    comPort.SelectedIndex = comList.IndexOf(CSysMess.Port);
                }
                else
                {
                    comPort.SelectedIndex = 0;
                }
            }

            // Written with the same " bps" suffix that btnOK strips, so the two places must keep
            // that suffix in step.
            comBaute.Text = CSysMess.SystemSet.BaudRate + " bps";
            // The saved interface keys are loaded before the loop, because the loop compares each
            // entry's key against them.
            DanteOpr.LoadConfig();
            comPrimary.Items.Clear();
            comSecond.Items.Clear();
            for (int i = 0; i < _dicNetwork.Count; i++)
            {
                if (_dicNetwork[i].Value == null)
                {
                    comPrimary.Items.Add("None");
                    comSecond.Items.Add("None");
                }
                else
                {
                    ComboBoxItem cb = new ComboBoxItem();
                    ComboBoxItem cb1 = new ComboBoxItem();
                    cb.Content = _dicNetwork[i].Value.Name;
                    cb1.Content = _dicNetwork[i].Value.Name;
                    cb.Background = new SolidColorBrush(Colors.Black);
                    cb1.Background = new SolidColorBrush(Colors.Black);
                    comPrimary.Items.Add(cb);
                    comSecond.Items.Add(cb1);
                }

                // If several entries share a saved key, the last one wins, because the loop keeps
                // overwriting SelectedIndex.
                if (DanteOpr.NetworkInterfaceIndex0 == _dicNetwork[i].Key)
                {
                    comPrimary.SelectedIndex = i;
                }
                if (DanteOpr.NetworkInterfaceIndex1 == _dicNetwork[i].Key)
                {
                    comSecond.SelectedIndex = i;
                }
            }

            // A saved key that matches no entry falls back to the first entry.
            if (comPrimary.SelectedIndex == -1) comPrimary.SelectedIndex = 0;
            if (comSecond.SelectedIndex == -1) comSecond.SelectedIndex = 0;

        }

        /// <summary>
        /// Works like a radio group: only the passed button ends up selected. UDP shows the primary
        /// and secondary network pickers and hides the port and baud inputs; every other mode does
        /// the reverse. grdCom is enabled only for COM and UDP.
        /// </summary>
        private void SetSelected(Control.SelectableButton btn)
        {
            btnCOM.IsSelected = (btn == btnCOM);
            btnUSB.IsSelected = (btn == btnUSB);
            btnTCP.IsSelected = (btn == btnTCP);
            btnUDP.IsSelected = (btn == btnUDP);
            comBaute.Visibility = btn == btnUDP ? Visibility.Hidden : Visibility.Visible;
            comPort.Visibility = btn == btnUDP ? Visibility.Hidden : Visibility.Visible;
            txtBoute.Visibility = btn == btnUDP ? Visibility.Hidden : Visibility.Visible;
            txtPort.Visibility = btn == btnUDP ? Visibility.Hidden : Visibility.Visible;

            comPrimary.Visibility = btn != btnUDP ? Visibility.Hidden : Visibility.Visible;
            comSecond.Visibility = btn != btnUDP ? Visibility.Hidden : Visibility.Visible;
            txtPrimary.Visibility = btn != btnUDP ? Visibility.Hidden : Visibility.Visible;
            txtSecond.Visibility = btn != btnUDP ? Visibility.Hidden : Visibility.Visible;
            grdCom.IsEnabled = btnCOM.IsSelected || btnUDP.IsSelected;
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Connecttype names the allowed types. When COM is not allowed, its button and fields
            // stay visible but stop reacting to clicks. A disallowed USB, TCP or UDP button is
            // hidden instead.
            if (!AppCfg.CurrentAppConfig.Connecttype.Contains(CSysMess.Prototype.COM.ToString()))
            {
                btnCOM.IsHitTestVisible = false;
                comPort.IsHitTestVisible = false;
                comBaute.IsHitTestVisible = false;
            }
            if (!AppCfg.CurrentAppConfig.Connecttype.Contains(CSysMess.Prototype.USB.ToString()))
                btnUSB.Visibility = Visibility.Hidden;
            if (!AppCfg.CurrentAppConfig.Connecttype.Contains(CSysMess.Prototype.TCP.ToString()))
                btnTCP.Visibility = Visibility.Hidden;
            if (!AppCfg.CurrentAppConfig.Connecttype.Contains(CSysMess.Prototype.UDP.ToString()))
                btnUDP.Visibility = Visibility.Hidden;

            AddCom();
            // Marks the saved type. A type that matches none of these cases leaves no button
            // selected.
            switch (CSysMess.SystemSet.PortType)
            {
                case CSysMess.Prototype.COM:
                    SetSelected(btnCOM);
                    break;
                case CSysMess.Prototype.USB:
                    SetSelected(btnUSB);
                    break;
                case CSysMess.Prototype.UDP:
                    SetSelected(btnUDP);
                    break;
                case CSysMess.Prototype.TCP:
                    SetSelected(btnTCP);
                    break;
            }
        }
    }
}

/*
 * Runs a firmware update dialog that hands the actual update work to a UsbUpdateFrm object and
 * mirrors that object's state in the window. The device-taking constructor loads this window's
 * localized texts from CSysMess.TextDt, picks the device row, and creates the updater only when
 * PortType is "2" or "5", also giving it the ip and port for "5". The updater then raises
 * parameterless change events, and the handlers answer each one by reading the updater's
 * properties into the text boxes and the progress scale. The Open and Start buttons use the
 * updater directly, so they rely on the device-taking constructor having created it.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Data;
using System.Data.OleDb;
using DevOperate;
using WpfApp.Form.SubForm;
using FirmwareUpdate;
using WpfApp.Control;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmFirmwareUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class FrmFirmwareUpdate : FrmWinBase
    {
        /// <summary>
        /// Fraction of progress, recomputed by the bar handlers and copied onto the progress
        /// scale's ScaleX.
        /// </summary>
        public static readonly DependencyProperty PercentProperty = ControlExtend.RegisterProperty("Percent", typeof(double), typeof(ColorItem), 0.0);
        public double Percent
        {
            get { return (double)this.GetValue(PercentProperty); }
            set { this.SetValue(PercentProperty, value); }
        }

        /// <summary>
        /// Device row this window works on; it falls back to CSysMess.CurDevRow when the
        /// constructor receives null.
        /// </summary>
        DataRow DevRow = null;
        /// <summary>
        /// Maps control names to texts in the current language; it is passed to the updater.
        /// </summary>
        Dictionary<string, string> languageMap;
        public FrmFirmwareUpdate()
        {
            InitializeComponent();
        }

        public FrmFirmwareUpdate(DataRow DevRow)
        {
            InitializeComponent();
            if(languageMap == null) languageMap = new Dictionary<string, string>();
            languageMap.Clear();

            // Selects the text rows for this class and the current language; single quotes are
            // doubled so the filter expression stays valid, and a null language becomes an empty
            // string.
            DataRow[] rts = CSysMess.TextDt.Select("class = 'FrmFirmwareUpdate' and langid='" + (CSysMess.SysLang ?? "").Replace("'", "''") + "'");
            foreach (DataRow rt in rts)
            {
                // Add throws if two rows share the same ctrl value.
                languageMap.Add(rt["ctrl"].ToString(), rt["val"].ToString());
            }

            this.DevRow = DevRow ?? CSysMess.CurDevRow;
            // The parameter gets the same fallback so the checks below read the same row as the
            // field.
            if (DevRow == null) DevRow = CSysMess.CurDevRow;
            // Only port types "2" and "5" get an updater; for any other type UpdateOpr stays null.
            if (DevRow["PortType"].ToString() == "2" || DevRow["PortType"].ToString() == "5")
            {
                UpdateOpr = new UsbUpdateFrm((Window)MainWindow.Form, App.StartupPath, DevRow["PortType"].ToString(),languageMap);
                // Type "5" also needs the device ip and, when the row holds a NetDev, its remote
                // port number.
                if (DevRow["PortType"].ToString() == "5") 
                {
                    UpdateOpr.ip = DevRow["ip"].ToString();
                    NetDev tdev = DevRow["NetDev"] as NetDev;
                    if (tdev != null) { UpdateOpr.portNo = Convert.ToInt32(tdev.RemotePortNo); }
                }
                
                // The updater shows its messages through this application's message box.
                UpdateOpr.ShowMessage = FrmMessageBox.Show;
                UpdateOpr.MessTextChanged += UpdateOpr_MessTextChanged;
                UpdateOpr.BarMaximumChanged += UpdateOpr_BarMaximumChanged;
                UpdateOpr.BarValueChanged += UpdateOpr_BarValueChanged;
                UpdateOpr.BinPathTextChanged += UpdateOpr_BinPathTextChanged;
                UpdateOpr.UpdateTextChanged += UpdateOpr_UpdateTextChanged;
                // However the window closes, the updater is closed with it.
                this.Closing += (s,e) => UpdateOpr.Close();
            }
            
        }

        void UpdateOpr_UpdateTextChanged()
        {
            txtInfo.Text = UpdateOpr.UpdateText;
        }

        void UpdateOpr_BinPathTextChanged()
        {
            tbxFile.Text = UpdateOpr.BinPathText;
        }

        /// <summary>
        /// Both bar handlers recompute the same ratio, so the scale follows whichever of BarValue
        /// or BarMaximum changed last.
        /// </summary>
        void UpdateOpr_BarValueChanged()
        {
            Percent = UpdateOpr.BarValue / UpdateOpr.BarMaximum;
            scaleProgress.ScaleX = Percent;
        }

        void UpdateOpr_BarMaximumChanged()
        {
            Percent = UpdateOpr.BarValue / UpdateOpr.BarMaximum;
            scaleProgress.ScaleX = Percent;
        }

        void UpdateOpr_MessTextChanged()
        {
            txtDetail.Text = UpdateOpr.MessText;
        }
        /// <summary>
        /// Set only by the device-taking constructor; it is null otherwise.
        /// </summary>
        FirmwareUpdate.UsbUpdateFrm UpdateOpr = null;
        

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            UpdateOpr.SetBinPath();
        }

        

        /// <summary>
        /// Detaches the handlers before closing so the updater stops writing into this window's
        /// controls; the Closing handler still closes the updater.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (UpdateOpr != null)
            {
                UpdateOpr.MessTextChanged -= UpdateOpr_MessTextChanged;
                UpdateOpr.BarMaximumChanged -= UpdateOpr_BarMaximumChanged;
                UpdateOpr.BarValueChanged -= UpdateOpr_BarValueChanged;
                UpdateOpr.BinPathTextChanged -= UpdateOpr_BinPathTextChanged;
                UpdateOpr.UpdateTextChanged -= UpdateOpr_UpdateTextChanged;
            }
            
            this.Close();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // For a type "5" device, the TCP link to its ip is closed before UpdateOpr.OK() is
            // called.
            if (DevRow["PortType"].ToString() == "5")
            {
                DevOperate.TcpSend.CloseTCP(UpdateOpr.ip);
            }
            UpdateOpr.OK();
        }
    }
}

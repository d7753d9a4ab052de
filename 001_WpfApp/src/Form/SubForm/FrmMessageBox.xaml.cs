/*
 * Shows a WPF message box driven by the Windows Forms button and icon enums, so callers use a
 * MessageBox-style API. The constructor sets the title and text, picks an icon geometry from the
 * window resources, and shows the matching buttons placed in grid columns. Show creates the box,
 * makes the main window its owner, blocks on ShowDialog, and returns the result that the clicked
 * button recorded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using System.Data.OleDb;
using DevOperate;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using WpfApp.Control;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class FrmMessageBox : FrmWinBase
    {
        /// <summary>
        /// Message body, set from the constructor's content argument.
        /// </summary>
        public static readonly DependencyProperty TipProperty = ControlExtend.RegisterProperty("Tip", typeof(string), typeof(FrmMessageBox), "");
        public string Tip
        {
            get { return (string)this.GetValue(TipProperty); }
            set { this.SetValue(TipProperty, value); }
        }
        public FrmMessageBox(string title,string content, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            InitializeComponent();
            Title = title;
            Tip = content;

            // Information, Error/Stop and Warning share values with Asterisk, Hand and
            // Exclamation, so they reach these cases; FindResource throws if a geometry key is
            // missing.
            switch(icons)
            {
                case MessageBoxIcon.None:
                    // With no icon, the text moves to column 1 and spans three columns.
                    Grid.SetColumn(txtTip, 1);
                    Grid.SetColumnSpan(txtTip, 3);
                    break;
                case MessageBoxIcon.Asterisk:
                    pathIcon.Data = this.FindResource("pathInfomation") as Geometry;
                    break;
                case MessageBoxIcon.Hand:
                    pathIcon.Data = this.FindResource("pathError") as Geometry;
                    break;
                case MessageBoxIcon.Exclamation:
                    pathIcon.Data = this.FindResource("pathWarning") as Geometry;
                    break;
                case MessageBoxIcon.Question:
                    pathIcon.Data = this.FindResource("pathQuestion") as Geometry;
                    break;
            }
            // Buttons fill from the right: in each handled case the last button lands in column 3,
            // e.g. YesNoCancel puts Yes, No, Cancel in columns 1, 2, 3.
            switch(buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    btnAbort.Visibility = btnRetry.Visibility = btnIgnore.Visibility = Visibility.Visible;

                    Grid.SetColumn(btnAbort, 1);
                    Grid.SetColumn(btnRetry, 2);
                    Grid.SetColumn(btnIgnore, 3);
                    break;
                case MessageBoxButtons.OK:
                    btnOK.Visibility = Visibility.Visible;
                    Grid.SetColumn(btnOK, 3);
                    break;
                case MessageBoxButtons.OKCancel:
                    btnOK.Visibility = btnCancel.Visibility = Visibility.Visible;
                    Grid.SetColumn(btnOK, 2);
                    Grid.SetColumn(btnCancel, 3);
                    break;
                case MessageBoxButtons.RetryCancel:
                    btnRetry.Visibility = btnCancel.Visibility = Visibility.Visible;
                    Grid.SetColumn(btnRetry, 2);
                    Grid.SetColumn(btnCancel, 3);
                    break;
                case MessageBoxButtons.YesNo:
                    btnYes.Visibility = btnNo.Visibility = Visibility.Visible;
                    Grid.SetColumn(btnYes, 2);
                    Grid.SetColumn(btnNo, 3);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    btnYes.Visibility = btnNo.Visibility = btnCancel.Visibility = Visibility.Visible;
                    Grid.SetColumn(btnYes, 1);
                    Grid.SetColumn(btnNo, 2);
                    Grid.SetColumn(btnCancel, 3);
                    break;
            }
           
        }
        /// <summary>
        /// Set by whichever button closes the box; it stays DialogResult.None if the window is
        /// closed another way.
        /// </summary>
        public DialogResult DlgResult { get; set; }
        /// <summary>
        /// Parameters here are content then title, the reverse of the constructor's order.
        /// </summary>
        public static DialogResult Show(string content,string title = "",MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icons = MessageBoxIcon.None)
        {
            FrmMessageBox frm = new FrmMessageBox(title,content, buttons, icons);

            // Making the main window the owner keeps the box above it while ShowDialog blocks.
            frm.Owner = MainWindow.Form;
            
            frm.ShowDialog();
            return frm.DlgResult;
        }

        /// <summary>
        /// Each button handler records its Windows Forms result before closing, so Show can read it
        /// after ShowDialog returns.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.Yes;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.No;
            Close();
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.Retry;
            Close();
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.Ignore;
            Close();
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = System.Windows.Forms.DialogResult.Abort;
            Close();
        }
    }
}

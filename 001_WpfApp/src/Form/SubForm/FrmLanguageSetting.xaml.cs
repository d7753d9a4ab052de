/*
 * Lets the user pick the system language from a combo box and maps each list position to an id of
 * the form "L00" followed by a one-based number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using DevOperate;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmLanguageSetting.xaml 的交互逻辑
    /// </summary>
    public partial class FrmLanguageSetting : FrmWinBase
    {
        public FrmLanguageSetting()
        {
            InitializeComponent();
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 becomes "L001" and index 2 becomes "L003".
            CSysMess.SysLang = "L00" + (comLanguage.SelectedIndex+1).ToString();
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            string index = CSysMess.SysLang.Replace("L00", "");
            // Reverses the mapping: "L003" gives "3", which selects index 2; a result of 0 gives
            // index -1, which clears the selection.
            comLanguage.SelectedIndex = DataOpr.ToInt32(index,0) - 1;
        }
    }
}

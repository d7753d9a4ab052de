/*
 * Modal dialog that asks for a name: callers set Text before ShowDialog and read it back when
 * DialogResult is true.
 */
using System.Windows;
using System.Windows.Controls;
using WpfApp.Control;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmInputText.xaml 的交互逻辑
    /// </summary>
    public partial class FrmInputText : FrmWinBase
    {
        public static readonly DependencyProperty TipProperty = ControlExtend.RegisterProperty("Tip", typeof(string), typeof(FrmInputText), "请输入名称");
        public string Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }
        public static readonly DependencyProperty TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(FrmInputText), null);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public FrmInputText()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK with null or empty Text leaves the dialog open. Only OK sets DialogResult true,
            // so callers see true only when a name was entered.
            if (string.IsNullOrEmpty(Text)) return;
            DialogResult = true;
            Close();
        }
    }
}

/*
 * Code-behind for a window derived from FrmWinBase; its constructor only loads the XAML-defined
 * components.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmEQWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FrmEQWindow : FrmWinBase
    {
        
        public FrmEQWindow()
        {
            InitializeComponent();
        }
    }
}

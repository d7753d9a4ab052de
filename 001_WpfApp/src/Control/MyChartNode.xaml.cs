/*
 * Plain user control whose constructor only loads its markup through InitializeComponent.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

#endregion

namespace WpfApp.Control
{
    /// <summary>
    /// MyChartNode.xaml 的交互逻辑
    /// </summary>
    public partial class MyChartNode : System.Windows.Controls.UserControl
    {
        public MyChartNode()
        {
            InitializeComponent();
        }

    }
}

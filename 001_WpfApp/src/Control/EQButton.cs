/*
 * A vertical stack with a button on top and a caption under it, for one PEQ band; both parts are
 * exposed for the owner to fill.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfApp.Control
{
    /// <summary>
    /// PEQ 频段按钮: Btn 显示频率/增益, Txt 显示段号. 选中状态由 FrmEQ 设置
    /// </summary>
    public class EQButton : StackPanel
    {
        public SelectableButton Btn { get; private set; }

        public TextBlock Txt { get; private set; }

        public EQButton()
        {
            this.Orientation = Orientation.Vertical;
            this.Margin = new Thickness(2, 0, 2, 0);
            // ClickToSelect is off, so a click does not toggle the selected look by itself. The 50
            // by 36 minimum keeps short labels from shrinking the button.
            Btn = new SelectableButton() { ClickToSelect = false, MinWidth = 50, MinHeight = 36 };
            Txt = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
            this.Children.Add(Btn);
            this.Children.Add(Txt);
        }
    }
}

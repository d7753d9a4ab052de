/*
 * List box item that applies the "myListBoxItem" style from resources once it is loaded. It
 * exposes SelectedBackground and SelectedForeground brushes for that style to use when the item is
 * selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfApp.Control
{
    public class MyListBoxItem : ListBoxItem
    {

        public MyListBoxItem()
        {
            this.Loaded += MyTreeViewItem_Loaded;

        }

        /// <summary>
        /// The style is looked up on Loaded, when resources from the item's ancestors can be found.
        /// FindResource throws if no resource has that key, and this replaces any style set
        /// beforehand.
        /// </summary>
        void MyTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.Style = this.FindResource("myListBoxItem") as Style;
        }
        /// <summary>
        /// 选中内容的背景
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty = ControlExtend.RegisterProperty("SelectedBackground", typeof(Brush), typeof(MyListBoxItem), null);
        /// <summary>
        /// 选中内容的前景
        /// </summary>
        public static readonly DependencyProperty SelectedForegroundProperty = ControlExtend.RegisterProperty("SelectedForeground", typeof(Brush), typeof(MyListBoxItem), null);

        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }


    }



}

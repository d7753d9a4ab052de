/*
 * Extends TreeViewItem with SelectedBackground and SelectedForeground brush properties, both null
 * by default, for a style to use on selected items. Default style lookup is keyed to
 * MyTreeViewItem, yet on Loaded the item's Style is replaced by the "myTreeViewItem" resource.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace WpfApp.Control
{
    public class MyTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty SelectedBackgroundProperty;
        public static readonly DependencyProperty SelectedForegroundProperty;

        static MyTreeViewItem()
        {
            SelectedBackgroundProperty = ControlExtend.RegisterProperty("SelectedBackground", typeof(Brush), typeof(MyTreeViewItem), null);
            SelectedForegroundProperty = ControlExtend.RegisterProperty("SelectedForeground", typeof(Brush), typeof(MyTreeViewItem), null);
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyTreeViewItem), new FrameworkPropertyMetadata(typeof(MyTreeViewItem)));
        }

        public MyTreeViewItem()
        {
            this.Loaded += MyTreeViewItem_Loaded;
        }

        private void MyTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource throws when the key is missing, and this assignment overrides any Style
            // set on the item before it loaded.
            this.Style = this.FindResource("myTreeViewItem") as Style;
        }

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

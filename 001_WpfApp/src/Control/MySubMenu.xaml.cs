/*
 * Popup that serves as the submenu of one IconComboBoxItem (ParentMenu) inside a MyComboBox
 * (RootButton). On Loaded it anchors itself to ParentMenu and opens when the mouse moves over
 * ParentMenu, provided it has child entries. It closes when the mouse moves over any other item of
 * RootButton, or when the mouse leaves ParentMenu near its top, left or bottom edge. While the
 * pointer is over the popup content, RootButton's AutoClose is off; on leaving, the drop-down is
 * reopened and AutoClose restored. ParentMenu and RootButton must be set before Loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfApp.Control
{
    /// <summary>
    /// Interaction logic for MySubMenu.xaml
    /// </summary>
    public partial class MySubMenu : System.Windows.Controls.Primitives.Popup
    {

        public MySubMenu()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MySubMenu_Loaded);
        }


        public static readonly DependencyProperty ParentMenuProperty = ControlExtend.RegisterProperty("ParentMenu", typeof(IconComboBoxItem), typeof(MySubMenu), null);
        public static readonly DependencyProperty RootButtonProperty = ControlExtend.RegisterProperty("RootButton", typeof(MyComboBox), typeof(MySubMenu), null);

        /// <summary>
        /// Runs once before the first MySubMenu is created, and makes MyListBoxItem look up its
        /// default style by its own type.
        /// </summary>
        static MySubMenu()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyListBoxItem), new FrameworkPropertyMetadata(typeof(MyListBoxItem)));
        }

        public IconComboBoxItem ParentMenu
        {
            get { return (IconComboBoxItem)GetValue(ParentMenuProperty); }
            set { SetValue(ParentMenuProperty, value); }
        }

        public MyComboBox RootButton
        {
            get { return (MyComboBox)GetValue(RootButtonProperty); }
            set { SetValue(RootButtonProperty, value); }
        }

        /// <summary>
        /// Every other item of RootButton gets a MouseMove handler that closes this popup, and the
        /// cast expects each of those items to be an IconComboBoxItem.
        /// </summary>
        void MySubMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ParentMenu.MouseMove += new System.Windows.Input.MouseEventHandler(ParentMenu_MouseMove);
            ParentMenu.MouseLeave += new System.Windows.Input.MouseEventHandler(ParentMenu_MouseLeave);
            for (int i = 0; i < RootButton.Items.Count; i++)
            {
                if (RootButton.Items[i] != ParentMenu)
                {
                    IconComboBoxItem cur = RootButton.Items[i] as IconComboBoxItem;
                    cur.MouseMove += new System.Windows.Input.MouseEventHandler(Ici_MouseEnter);
                }
            }

            this.PlacementTarget = ParentMenu;
        }

        void Ici_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.IsOpen = false;
        }
        /// <summary>
        /// Items is an element from the markup whose Children are the submenu entries; when it has
        /// none, the popup never opens.
        /// </summary>
        void ParentMenu_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Items.Children.Count > 0)
            {
                this.IsOpen = true;
                this.Focusable = true;
            }
        }

        /// <summary>
        /// Only leaving through the band 5 pixels wide along the top, left or bottom edge closes
        /// the popup. With ParentMenu 30 high, leaving at Y 27 closes it, while leaving at X 120, Y
        /// 15 does not.
        /// </summary>
        void ParentMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point pt = e.GetPosition(ParentMenu);
            if (pt.Y < 5 || pt.X < 5 || pt.Y > (ParentMenu.ActualHeight - 5))
            {
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// On close, MainWindow.Form.borderMask is made nearly transparent and visible, then
        /// hidden. Its opacity returns to 0.5, so it ends up hidden with opacity 0.5.
        /// </summary>
        private void pop_Closed(object sender, System.EventArgs e)
        {
            MainWindow.Form.borderMask.Opacity = 0.01;
            MainWindow.Form.borderMask.Visibility = System.Windows.Visibility.Visible;
            MainWindow.Form.borderMask.Visibility = System.Windows.Visibility.Hidden;
            MainWindow.Form.borderMask.Opacity = 0.5;
        }

        private void sta_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            RootButton.AutoClose = false;
        }

        /// <summary>
        /// IsDropDownOpen is set again before AutoClose is turned back on.
        /// </summary>
        private void sta_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            RootButton.IsDropDownOpen = true;
            RootButton.AutoClose = true;
        }

        private void sta_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Marking the mouse-down as handled stops ancestors' ordinary handlers, including those of
        /// RootButton, from acting on clicks inside the submenu border.
        /// </summary>
        private void DropDownBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }




    }
}

/*
 * A combo box item used as a menu entry, with an icon, text and an optional submenu arrow as
 * dependency properties. It adds a bubbling Click routed event, raised on left mouse button
 * release. A parent menu can therefore handle clicks from all its items with one handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfApp.Control
{
    /// <summary>
    /// 菜单项: 图标, 文字, 子菜单箭头; 左键松开时引发 Click
    /// </summary>
    public partial class IconComboBoxItem : ComboBoxItem
    {
        public static readonly DependencyProperty TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(IconComboBoxItem), "");
        public static readonly DependencyProperty IconProperty = ControlExtend.RegisterProperty("Icon", typeof(ImageSource), typeof(IconComboBoxItem), null);
        /// <summary>
        /// The default is Hidden rather than Collapsed, so the arrow's space stays reserved and
        /// text lines up between items with and without submenus.
        /// </summary>
        public static readonly DependencyProperty ShowArrowProperty = ControlExtend.RegisterProperty("ShowArrow", typeof(Visibility), typeof(IconComboBoxItem), Visibility.Hidden);
        /// <summary>
        /// Bubble routing lets a container such as the owning ComboBox catch Click from any item.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IconComboBoxItem));

        public IconComboBoxItem()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// 有子菜单时显示箭头
        /// </summary>
        public Visibility ShowArrow
        {
            get { return (Visibility)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }

        /// <summary>
        /// The event uses the routed event store through AddHandler and RemoveHandler instead of a
        /// delegate field, so handlers added in XAML or on ancestors work the same way.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A disabled item raises no Click, but the base handler still runs so normal
            // ComboBoxItem mouse handling continues.
            if (IsEnabled)
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            base.OnMouseLeftButtonUp(e);
        }
    }
}

/*
 * Adds a ShowArrow visibility property, hidden by default, to ToggleButton for templates to bind,
 * and keys default style lookup to MyToggleButton so its own theme style is used instead of
 * ToggleButton's.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace WpfApp.Control
{
    public class MyToggleButton : ToggleButton
    {
        public static readonly DependencyProperty ShowArrowProperty;

        static MyToggleButton()
        {
            ShowArrowProperty = ControlExtend.RegisterProperty("ShowArrow", typeof(Visibility), typeof(MyToggleButton), Visibility.Hidden);
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyToggleButton), new FrameworkPropertyMetadata(typeof(MyToggleButton)));
        }

        public Visibility ShowArrow
        {
            get { return (Visibility)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, (Visibility)value); }
        }
    }
}

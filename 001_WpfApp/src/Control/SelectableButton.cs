/*
 * Adds a selected state to Button: a click toggles IsSelected when the button is enabled and
 * ClickToSelect is set, and every change of IsSelected, whether from a click, a binding or code,
 * is passed on through IsSelectedChanged. The other dependency properties hold text, brushes and a
 * corner radius for the selected and disabled looks. The class itself never reads them, so they
 * take effect only where its style or bindings use them.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace WpfApp.Control
{
    public class SelectableButton : Button
    {

        /// <summary>
        /// 标记选项是否被选择
        /// </summary>
        public bool IsSelected
        {
            // Backed by IsSelectedProperty, so a binding or style can set it as well as OnClick;
            // MenuImgButton also toggles it on double-click.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// button是否能够按下即选择
        /// </summary>
        public bool ClickToSelect
        {
            // Registered with true, so a plain click toggles selection unless this is turned off.
            get { return (bool)GetValue(ClickToSelectProperty); }
            set { SetValue(ClickToSelectProperty, value); }
        }

        /// <summary>
        /// 选择时前景颜色
        /// </summary>
        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }

        /// <summary>
        /// 选择时背景颜色
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// 选择时边框范围
        /// </summary>
        public Brush SelectedBorder
        {
            get { return (Brush)GetValue(SelectedBorderProperty); }
            set { SetValue(SelectedBorderProperty, value); }
        }

        /// <summary>
        /// 选择时文字
        /// </summary>
        public string SelectedText
        {
            get { return (string)GetValue(SelectedTextProperty); }
            set { SetValue(SelectedTextProperty, value); }
        }

        /// <summary>
        /// 禁用时前景颜色
        /// </summary>
        public Brush DisableForeground
        {
            get { return (Brush)GetValue(DisableForegroundProperty); }
            set { SetValue(DisableForegroundProperty, value); }
        }

        /// <summary>
        /// 禁用时背景颜色
        /// </summary>
        public Brush DisableBackground
        {
            get { return (Brush)GetValue(DisableBackgroundProperty); }
            set { SetValue(DisableBackgroundProperty, value); }
        }

        /// <summary>
        /// 禁用时边框范围
        /// </summary>
        public Brush DisableBorder
        {
            get { return (Brush)GetValue(DisableBorderProperty); }
            set { SetValue(DisableBorderProperty, value); }
        }

        /// <summary>
        /// 禁用时文字
        /// </summary>
        public string DisableText
        {
            get { return (string)GetValue(DisableTextProperty); }
            set { SetValue(DisableTextProperty, value); }
        }

        /// <summary>
        /// 文字
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty);   }
            set { SetValue(TextProperty, value);  }
        }

        /// <summary>
        /// 圆弧距离
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// A plain CLR event invoked directly from OnPropertyChanged; despite its routed argument
        /// type it does not travel through the element tree, so only handlers attached to this
        /// button receive it.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsSelectedChanged;

        // Using a DependencyProperty as the backing store for IsSelectedProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSelectedProperty;


        public static readonly DependencyProperty SelectedForegroundProperty;

        public static readonly DependencyProperty SelectedBackgroundProperty;

        public static readonly DependencyProperty SelectedBorderProperty;

        public static readonly DependencyProperty SelectedTextProperty;

        public static readonly DependencyProperty DisableForegroundProperty;

        public static readonly DependencyProperty DisableBackgroundProperty;

        public static readonly DependencyProperty DisableBorderProperty;

        public static readonly DependencyProperty DisableTextProperty;

        public static readonly DependencyProperty TextProperty;

        public static readonly DependencyProperty CornerRadiusProperty;

        // Using a DependencyProperty as the backing store for ClickToSelect.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ClickToSelectProperty;




        /// <summary>
        /// The last argument of each registration differs per property (true for ClickToSelect,
        /// false for IsSelected, a uniform radius of 2 for CornerRadius); subclasses such as
        /// MenuImgButton register further properties the same way.
        /// </summary>
        static SelectableButton()
        {
            ClickToSelectProperty = ControlExtend.RegisterProperty("ClickToSelect", typeof(bool), typeof(SelectableButton), true);
            IsSelectedProperty = ControlExtend.RegisterProperty("IsSelected", typeof(bool), typeof(SelectableButton), false);
            SelectedForegroundProperty = ControlExtend.RegisterProperty("SelectedForeground", typeof(Brush), typeof(SelectableButton), Brushes.White);
            SelectedBackgroundProperty = ControlExtend.RegisterProperty("SelectedBackground", typeof(Brush), typeof(SelectableButton), Brushes.Transparent);
            SelectedBorderProperty = ControlExtend.RegisterProperty("SelectedBorder", typeof(Brush), typeof(SelectableButton), null);
            SelectedTextProperty = ControlExtend.RegisterProperty("SelectedText", typeof(string), typeof(SelectableButton), null);
            DisableForegroundProperty = ControlExtend.RegisterProperty("DisableForeground", typeof(Brush), typeof(SelectableButton), null);
            DisableBackgroundProperty = ControlExtend.RegisterProperty("DisableBackground", typeof(Brush), typeof(SelectableButton), null);
            DisableBorderProperty = ControlExtend.RegisterProperty("DisableBorder", typeof(Brush), typeof(SelectableButton), null);
            DisableTextProperty = ControlExtend.RegisterProperty("DisableText", typeof(string), typeof(SelectableButton), null);
            TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(SelectableButton), null);
            CornerRadiusProperty = ControlExtend.RegisterProperty("CornerRadius", typeof(CornerRadius), typeof(SelectableButton),  new CornerRadius(2));
            // Makes WPF look up the default style keyed by SelectableButton instead of Button's,
            // so the control's appearance comes from a style for this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableButton), new FrameworkPropertyMetadata(typeof(SelectableButton)));
        }

        /// <summary>
        /// Matches the property by name rather than by instance. The old value is derived instead
        /// of read from e: a bool property that changed must have flipped, so switching to true
        /// reports false to true.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "IsSelected")
            {
                if (IsSelectedChanged != null)
                    IsSelectedChanged(this, new RoutedPropertyChangedEventArgs<bool>(!IsSelected, IsSelected));
            }
        }
        /// <summary>
        /// base.OnClick raises Click first, so Click handlers still see the previous IsSelected.
        /// The toggle follows only when the button is enabled and ClickToSelect is true; for
        /// example, a selected button clicked once becomes unselected and raises IsSelectedChanged
        /// from true to false.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            if (this.IsEnabled)
            {
                if (ClickToSelect)
                {
                    IsSelected = !IsSelected;
                }
            }
        }
    }
}

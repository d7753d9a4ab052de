using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WpfApp.Control
{
    /// <summary>
    /// MenuImgButton.xaml 的交互逻辑
    /// </summary>
    public partial class MenuImgButton : SelectableButton
    {

        /// <summary>
        /// Defaults: ShadowColor has alpha 0, so it draws nothing until set; BGColor is transparent
        /// and Path is null.
        /// </summary>
        static MenuImgButton()
        {
            // 阴影(作废)
            ShadowColorProperty = ControlExtend.RegisterProperty("ShadowColor", typeof(Color), typeof(MenuImgButton), Color.FromArgb(0, 0, 0, 0));
            // 背景画刷（复选按钮后面的底版画刷）
            BGColorProperty = ControlExtend.RegisterProperty("BGColor", typeof(Brush), typeof(MenuImgButton), Brushes.Transparent);
            // 图形
            PathProperty = ControlExtend.RegisterProperty("Path", typeof(object), typeof(MenuImgButton), null);
        }

        public Brush BGColor
        {
            get { return (Brush)GetValue(BGColorProperty); }
            set { SetValue(BGColorProperty, value); }
        }
        /// <summary>
        /// 阴影颜色
        /// </summary>
        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        /// <summary>
        /// 图形
        /// </summary>
        public object Path
        {
            get { return (object)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public static readonly DependencyProperty BGColorProperty;
        // Using a DependencyProperty as the backing store for BGColorProperty.  This enables animation, styling, binding, etc...

        // Using a DependencyProperty as the backing store for ShadowColorProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShadowColorProperty;




        public static readonly DependencyProperty PathProperty;




        public MenuImgButton()
        {

            InitializeComponent();

            // A double-click toggles IsSelected whatever ClickToSelect says, and the single clicks
            // that make up the double-click still go through the base OnClick as well.
            this.MouseDoubleClick += MenuImgButton_MouseDoubleClick;
        }

        void MenuImgButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IsSelected = !IsSelected;
        }
    }
}

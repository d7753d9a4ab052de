/*
 * A list box item with three bindable dependency properties: an index, a name and a colour block.
 * The XAML template reads these properties, so callers only set them and never touch inner
 * elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfApp.Control
{
    /// <summary>
    /// 预设列表项: 序号, 名称, 状态色块(RectBrush)
    /// </summary>
    public partial class ColorItem : ListBoxItem
    {
        /// <summary>
        /// Index is a string rather than a number, so the caller decides how the sequence number is
        /// shown, for example with padding.
        /// </summary>
        public static readonly DependencyProperty TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(ColorItem), "");
        public static readonly DependencyProperty IndexProperty = ControlExtend.RegisterProperty("Index", typeof(string), typeof(ColorItem), "");
        /// <summary>
        /// The block defaults to Transparent, so an item shows no status colour until a brush is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty RectBrushProperty = ControlExtend.RegisterProperty("RectBrush", typeof(Brush), typeof(ColorItem), Brushes.Transparent);

        public ColorItem()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Index
        {
            get { return (string)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public Brush RectBrush
        {
            get { return (Brush)GetValue(RectBrushProperty); }
            set { SetValue(RectBrushProperty, value); }
        }
    }
}

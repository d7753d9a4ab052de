/*
 * A templated title-bar control for the app's forms. Its static constructor registers bindable
 * properties for the title, brush, channel text, shortcut and button visibility. When the control
 * loads, it applies its template and looks up its named parts. It then wires those parts: the
 * close button collapses the hosting form, the max button raises PopWindow, and the title border
 * records where a drag started in static state shared by every instance while swapping cursors.
 * The hand and fist cursors are built from embedded byte resources on first use and then cached
 * for the whole process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfApp.Operation;
using WpfApp.Control;
using System.Windows.Input;
using System.IO;
using WpfApp.Properties;

namespace WpfApp.Form
{
    public class MyGrid : UserControl
    {

        public static readonly DependencyProperty ShowTitleProperty;



        public static readonly DependencyProperty ShowMaxProperty;

        public static readonly DependencyProperty TitleBrushProperty;
        public static readonly DependencyProperty TitleProperty;
        public static readonly DependencyProperty ChannelProperty;
        public static readonly DependencyProperty ShortCutProperty;
        public static readonly DependencyProperty ShowCloseProperty;
        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }



        public bool ShowMax
        {
            get { return (bool)GetValue(ShowMaxProperty); }
            set { SetValue(ShowMaxProperty, value); }
        }
        public Brush TitleBrush
        {
            get { return (Brush)GetValue(TitleBrushProperty); }
            set { SetValue(TitleBrushProperty, value); }
        }

        public bool ShowClose
        {
            get { return (bool)GetValue(ShowCloseProperty); }
            set { SetValue(ShowCloseProperty, value); }
        }


        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ShortCut
        {
            get { return (string)GetValue(ShortCutProperty); }
            set { SetValue(ShortCutProperty, value); }
        }
        public string Channel
        {
            get { return (string)GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }


        /// <summary>
        /// Registers every property through ControlExtend.RegisterProperty with its default:
        /// ShowClose and ShowTitle start true, ShowMax false, Title empty, and Channel and ShortCut
        /// null.
        /// </summary>
        static MyGrid()
        {
            TitleBrushProperty = ControlExtend.RegisterProperty("TitleBrush", typeof(Brush), typeof(MyGrid), Brushes.Transparent);
            TitleProperty = ControlExtend.RegisterProperty("Title", typeof(string), typeof(MyGrid), "");
            ChannelProperty = ControlExtend.RegisterProperty("Channel", typeof(string), typeof(MyGrid), null);
            ShortCutProperty = ControlExtend.RegisterProperty("ShortCut", typeof(string), typeof(MyGrid), null);
            ShowCloseProperty = ControlExtend.RegisterProperty("ShowClose", typeof(bool), typeof(MyGrid), true);

            ShowTitleProperty = ControlExtend.RegisterProperty("ShowTitle", typeof(bool), typeof(MyGrid), true);
            ShowMaxProperty = ControlExtend.RegisterProperty("ShowMax", typeof(bool), typeof(MyGrid), false);


            // Points the default style key at MyGrid, so WPF applies the style keyed by this type;
            // that style's template supplies the named parts found below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyGrid), new FrameworkPropertyMetadata(typeof(MyGrid)));

        }
        /// <summary>
        /// Template parts are looked up on first access and cached in the backing fields. A failed
        /// lookup yields null and is not cached, so it is retried on the next access.
        /// </summary>
        private SelectableButton btnMax
        {
            get { return _btnMax == null ? (_btnMax = Template.FindName("btnMax", this) as SelectableButton) : _btnMax; }
        }
        private SelectableButton btnClose
        {
            get { return _btnClose == null ? (_btnClose = Template.FindName("btnClose", this) as SelectableButton) : _btnClose; }
        }

        private Border borderTitle
        {
            get { return _borderTitle == null ? (_borderTitle = Template.FindName("borderTitle", this) as Border) : _borderTitle; }
        }


        private SelectableButton _btnMax = null;
        private SelectableButton _btnClose = null;
        private Border _borderTitle = null;
        /// <summary>
        /// Loaded can fire more than once, for example when the control is removed from the tree
        /// and added again; this flag keeps the click and mouse handlers from being attached twice.
        /// </summary>
        private bool _handlersAttached = false;

        /// <summary>
        /// Raised by the max button; with no subscriber, clicking it does nothing.
        /// </summary>
        public event Action PopWindow = null;

        public MyGrid()
        {
            Loaded += MyGrid_Loaded;
        }

        /// <summary>
        /// Static, so one drag state is shared by all MyGrid instances; it is set by the title
        /// border's mouse-down and cleared by mouse-up.
        /// </summary>
        public static bool IsMouseDown { get; set; }
        public static Point MouseDownPoint { get; set; }
        private void MyGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            // The template must be applied before the part properties run FindName, otherwise
            // every lookup returns null.
            this.ApplyTemplate();
            if (_handlersAttached)
                return;
            _handlersAttached = true;
            if (btnClose != null)
            {
                // Hides the hosting form by collapsing it rather than closing it, so the form can
                // be shown again later.
                btnClose.Click += (s1, e1) =>
                {
                    (this.TemplatedParent as FrmBase).Visibility = Visibility.Collapsed;
                };
            }
            if (btnMax != null)
            {
                btnMax.Click += (s1, e1) =>
                {
                    if (PopWindow != null)
                        PopWindow();
                };
            }
            if (borderTitle != null)
            {
                // Mouse-down saves the cursor position in WPF coordinates as the drag origin and
                // shows the fist cursor; mouse-up switches back to the hand. Enter and leave
                // toggle between the hand and the arrow.
                borderTitle.MouseDown += (s1, e1) =>
                {
                    IsMouseDown = true;
                    MouseDownPoint = MouseOpr.GetCursorWpfPos();
                    this.Cursor = FistCursor;

                };
                borderTitle.MouseUp += (s1, e1) =>
                {
                    IsMouseDown = false;
                    this.Cursor = HandCursor;

                };
                borderTitle.MouseLeave += (s1, e1) =>
                {
                    this.Cursor = Cursors.Arrow;
                };
                borderTitle.MouseEnter += (s1, e1) =>
                {
                    this.Cursor = HandCursor;
                };
            }
        }
        /// <summary>
        /// Cache fields for the two custom cursors; each is created at most once, on its first
        /// access.
        /// </summary>
        private static Cursor _handCursor=null;
        private static Cursor _fistCursor=null;

        public static Cursor HandCursor
        {
            get
            {
                if (_handCursor == null)
                {
                    // The stream is wrapped around the resource bytes only while the Cursor is
                    // constructed, and is disposed right after.
                    using (MemoryStream stream = new MemoryStream(WpfApp.Properties.Resources.hand))//这里是你的byte[]
                    {
                        _handCursor = new Cursor(stream);
                    }
                }
                return _handCursor;
            }
        }


        public static Cursor FistCursor
        {
            get
            {
                if (_fistCursor == null)
                {
                    using (MemoryStream stream = new MemoryStream(WpfApp.Properties.Resources.fist))//这里是你的byte[]
                    {
                        _fistCursor = new Cursor(stream);
                    }
                }
                return _fistCursor;
            }
        }
    }
}

/*
 * Extends ComboBox with dependency properties a template can bind to. ShowText mirrors the
 * selected item's content unless LockShowText is set. IsOpen follows the drop-down: it is set when
 * the list opens with items and cleared on close when AutoClose is true. On Loaded the control
 * swaps in the "myComboBox" style, applies its template and hooks the template's PART_Popup Closed
 * event. Opening an empty list is undone at once, and Click is raised on every attempt to open.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Drawing;
using WpfApp.Operation;

namespace WpfApp.Control
{
    public class MyComboBox : ComboBox
    {
        public static readonly DependencyProperty ShowTextProperty;
        public static readonly DependencyProperty ShowArrowProperty;
        public static readonly DependencyProperty LockShowTextProperty;
        public static readonly DependencyProperty DropDownWidthProperty;
        public static readonly DependencyProperty AutoCloseProperty;
        public static readonly DependencyProperty IsOpenProperty;

        /// <summary>
        /// Found by name in the applied template on first use and cached; a null result is not
        /// cached, so the lookup repeats until the template supplies the part.
        /// </summary>
        private Popup PART_Popup
        {
            get 
            {
                if (_PART_Popup == null)
                    _PART_Popup = this.Template.FindName("PART_Popup", this) as Popup;
                return (Popup)_PART_Popup;
            }
        }
        private Popup _PART_Popup = null;

        public MyComboBox()
        {
            this.Loaded += MyComboBox_Loaded;
        }

        /// <summary>
        /// Static, so one flag is shared by every MyComboBox; it is only ever set to true, when a
        /// popup closes while the mouse is not over it.
        /// </summary>
        public static bool IsPopupClosed
        {
            get;
            set;
        }

        private void MyComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.Style = this.FindResource("myComboBox") as Style;
            // ApplyTemplate builds the new style's template right away so the PART_Popup lookup
            // below can find the part; FindResource throws if "myComboBox" is missing.
            this.ApplyTemplate();
            if (PART_Popup != null)
                PART_Popup.Closed += PART_Popup_Closed;
        }

        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            if (!PART_Popup.IsMouseOver)
            {
                IsPopupClosed = true;
                // Reads the cursor point through MouseOpr and moves it one unit to the right of
                // where it was.
                System.Drawing.Point point = MouseOpr.GetCursorPos();
                MouseOpr.MoveTo(new System.Drawing.Point(point.X+1, point.Y));
            }
        }

        static MyComboBox()
        {
            DropDownWidthProperty = ControlExtend.RegisterProperty("DropDownWidth", typeof(double), typeof(MyComboBox), 0d);
            ShowTextProperty = ControlExtend.RegisterProperty("ShowText", typeof(object), typeof(MyComboBox), null);
            ShowArrowProperty = ControlExtend.RegisterProperty("ShowArrow", typeof(Visibility), typeof(MyComboBox), Visibility.Hidden);
            LockShowTextProperty = ControlExtend.RegisterProperty("LockShowText", typeof(bool), typeof(MyComboBox), false);
            AutoCloseProperty = ControlExtend.RegisterProperty("AutoClose", typeof(bool), typeof(MyComboBox), true);
            IsOpenProperty = ControlExtend.RegisterProperty("IsOpen", typeof(bool), typeof(MyComboBox), false);
            // Theme style lookup uses MyComboBox as the default style key instead of ComboBox's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyComboBox), new FrameworkPropertyMetadata(typeof(MyComboBox)));
        }

        [Category("Behavior")]
        public event RoutedEventHandler Click;

        public object ShowText
        {
            get { return (object)GetValue(ShowTextProperty); }
            set { SetValue(ShowTextProperty, (object)value); }
        }
        /// <summary>
        /// Typed object in the wrapper though registered as bool; the code here only stores true or
        /// false.
        /// </summary>
        public object IsOpen
        {
            get { return (object)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, (object)value); }
        }
        
        public Visibility  ShowArrow
        {
            get { return (Visibility)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, (Visibility)value); }
        }
        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, (bool)value); }
        }
        public bool LockShowText
        {
            get { return (bool)GetValue(LockShowTextProperty); }
            set { SetValue(LockShowTextProperty, (bool)value); }
        }

        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, (Double)value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "SelectedItem")
            {
                if (!LockShowText)
                {
                    var item = SelectedItem as ComboBoxItem;
                    // A ComboBoxItem contributes its Content; a data item is shown as is; no
                    // selection gives null.
                    ShowText = item != null ? ((ComboBoxItem)item).Content : SelectedItem;
                }                
            }
            else if (e.Property.Name == "IsDropDownOpen")
            {
                if (IsDropDownOpen)
                {
                    if (!HasItems)
                    {
                        // Setting this inside the handler re-enters OnPropertyChanged with
                        // IsDropDownOpen false, which clears IsOpen when AutoClose is true;
                        // control then returns here and Click is still raised.
                        this.IsDropDownOpen = false;
                    }
                    else 
                    {
                        this.IsOpen = true;
                    }
                    if (Click != null)
                    {
                        Click(this, new RoutedEventArgs());
                    }
                }
                else
                {
                    if (AutoClose)
                    {
                        this.IsOpen = false;
                    }
                }
            }
        }
    }
}

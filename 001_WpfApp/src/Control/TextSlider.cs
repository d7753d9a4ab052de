/*
 * Builds on NewSlider with dependency properties for text, unit, icon, brushes and mode flags that
 * this class itself does not read, plus keyboard editing in the value text box. On the first
 * Loaded it adds text box handlers: Return moves focus away to commit the typed value, and Up or
 * Down step the slider by Step within its range and commit at once. The init flag keeps those
 * handlers from being attached twice. A mouse-up on the control moves focus to the inner slider.
 */
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfApp.Control
{
    public class TextSlider : NewSlider
    {
        public static readonly DependencyProperty TextBrushProperty;

        public static readonly DependencyProperty MainBrushProperty;

        public static readonly DependencyProperty TextProperty;

        public static readonly DependencyProperty UnitProperty;

        public static readonly DependencyProperty MiniModeProperty;

        public static readonly DependencyProperty IconProperty;

        public static readonly DependencyProperty SingleLineProperty;

        public static readonly DependencyProperty IsTextUpProperty;

        public static readonly DependencyProperty FocusedBrushProperty;



        public bool SingleLine
        {
            get
            {
                return (bool)GetValue(SingleLineProperty);
            }
            set
            {
                SetValue(SingleLineProperty, value);
            }

        }
        public bool IsTextUp
        {
            get
            {
                return (bool)GetValue(IsTextUpProperty);
            }
            set
            {
                SetValue(IsTextUpProperty, value);
            }

        }

        public object Icon
        {
            get
            {
                return (object)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public Brush FocusedBrush
        {
            get
            {
                return (Brush)GetValue(FocusedBrushProperty);
            }
            set
            {
                SetValue(FocusedBrushProperty, value);
            }
        }

        public Brush MainBrush
        {
            get
            {
                return (Brush)GetValue(MainBrushProperty);
            }
            set
            {
                SetValue(MainBrushProperty, value);
            }
        }

        public Brush TextBrush
        {
            get
            {
                return (Brush)GetValue(TextBrushProperty);
            }
            set
            {
                SetValue(TextBrushProperty, value);
            }
        }

        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
            }
        }

        public bool MiniMode
        {
            get
            {
                return (bool)GetValue(MiniModeProperty);
            }
            set
            {
                SetValue(MiniModeProperty, value);
            }
        }
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// TextProperty here is a separate property owned by TextSlider, not SelectableButton's.
        /// Overriding DefaultStyleKey again means the style keyed by TextSlider is used rather than
        /// NewSlider's.
        /// </summary>
        static TextSlider()
        {
            MainBrushProperty = ControlExtend.RegisterProperty("MainBrush", typeof(Brush), typeof(TextSlider), Brushes.Transparent);
            TextBrushProperty = ControlExtend.RegisterProperty("TextBrush", typeof(Brush), typeof(TextSlider), Brushes.White);
            FocusedBrushProperty = ControlExtend.RegisterProperty("FocusedBrush", typeof(Brush), typeof(TextSlider), Brushes.White);
            TextProperty = ControlExtend.RegisterProperty("Text", typeof(string), typeof(TextSlider), null);
            UnitProperty = ControlExtend.RegisterProperty("Unit", typeof(string), typeof(TextSlider), null);
            IconProperty = ControlExtend.RegisterProperty("Icon", typeof(object), typeof(TextSlider), null);
            SingleLineProperty = ControlExtend.RegisterProperty("SingleLine", typeof(bool), typeof(TextSlider), true);
            IsTextUpProperty = ControlExtend.RegisterProperty("IsTextUp", typeof(bool), typeof(TextSlider), true);
            MiniModeProperty = ControlExtend.RegisterProperty("MiniMode", typeof(bool), typeof(TextSlider), false);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextSlider), new FrameworkPropertyMetadata(typeof(TextSlider)));
        }
        /// <summary>
        /// Set once the text box handlers are attached; because Loaded can fire again when the
        /// control is re-added to a tree, this keeps the lambdas from being added a second time.
        /// </summary>
        private bool init = false;


        public TextSlider()
        {
            Loaded += new RoutedEventHandler(TextSlider_Loaded);
            MouseUp += TextSlider_MouseUp;
        }

        /// <summary>
        /// Focusing the inner slider, or this control when the template has no slider part, takes
        /// keyboard focus from the value text box if it had it, and NewSlider's LostKeyboardFocus
        /// handler then commits through UpdateValue.
        /// </summary>
        void TextSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (slider != null)
            {
                slider.Focus();
            }
        }

        void TextSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a txtValue part nothing is attached and init stays false, so a later Loaded
            // searches again.
            if (txtValue != null && !init)
            {
                txtValue.KeyDown += (s1, e1) =>
                    {
                        // Return commits the typed value indirectly: focusing this control makes
                        // the text box lose keyboard focus, and NewSlider's LostKeyboardFocus
                        // handler calls UpdateValue.
                        if (e1.Key == Key.Return)
                        {
                            this.Focus();
                        }
                    };
                txtValue.PreviewKeyDown += (s1, e1) =>
                    {
                        // Up adds Step and clamps to Maximum; for example, value 9.95 with Step
                        // 0.1 and Maximum 10 gives 10.05, which is clamped to 10. Handled keeps
                        // the text box from also treating the key as caret movement.
                        if (e1.Key == Key.Up)
                        {
                            double val = slider.Value;
                            val += Step;
                            if (val > slider.Maximum)
                                val = slider.Maximum;
                            slider.Value = val;
                            UpdateValue();
                            e1.Handled = true;
                        }
                        else if (e1.Key == Key.Down)
                        {
                            // Down mirrors Up: it subtracts Step and clamps to Minimum, so 0.05 -
                            // 0.1 = -0.05 with Minimum 0 becomes 0. The RealMin check in NewSlider
                            // can still raise the result afterwards.
                            double val = slider.Value;
                            val -= Step;
                            if (val < slider.Minimum)
                                val = slider.Minimum;
                            slider.Value = val;
                            UpdateValue();
                            e1.Handled = true;
                        }
                    };
                init = true;
            }
        }
    }
}

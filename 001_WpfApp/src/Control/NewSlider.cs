/*
 * Extends Slider with SliderValueChanged, an event that reports an old and a new value when an
 * edit is committed rather than on every change of Value. Key presses, thumb drags and the value
 * text box losing focus all commit through UpdateValue, which is deferred to the dispatcher.
 * oldval is the state they share: drag start and source updates reset it, and each commit advances
 * it. Template parts are found lazily by name and cached.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace WpfApp.Control
{
    public class NewSlider : Slider
    {
        public static readonly DependencyProperty StepProperty;
        public static readonly DependencyProperty RealMinProperty;

        public event RoutedPropertyChangedEventHandler<double> SliderValueChanged;

        private TextBox _txtValue = null;
        protected TextBox txtValue
        {
            get
            {
                if (_txtValue == null)
                    _txtValue = this.Template.FindName("txtValue", this) as TextBox;

                return _txtValue;
            }
        }

        private Slider _slider = null;
        /// <summary>
        /// Falls back to the control itself when the template has no part named slider, so once
        /// read it is never null and later reads reuse the cached result.
        /// </summary>
        protected Slider slider
        {
            get
            {
                if (_slider == null)
                    _slider = this.Template.FindName("slider", this)as Slider;
                if (_slider == null)
                    _slider = this;

                return _slider;
            }
        }

        private Thumb _thumb = null;
        /// <summary>
        /// Applies the chosen slider's template first so that its PART_Track can be found by name,
        /// then caches the track's Thumb.
        /// </summary>
        protected Thumb thumb
        {
            get
            {
                if (_thumb == null)
                {
                    slider.ApplyTemplate();
                    Track track = slider.Template.FindName("PART_Track", slider) as Track;
                    _thumb = track.Thumb;
                }
                return _thumb;
            }
        }


        public double Step
        {
            get
            {
                return (double)GetValue(StepProperty);
            }
            set
            {
                SetValue(StepProperty, value);
            }
        }

        public double RealMin
        {
            get
            {
                return (double)GetValue(RealMinProperty);
            }
            set
            {
                SetValue(RealMinProperty, value);
            }
        }


        static NewSlider()
        {
            StepProperty = ControlExtend.RegisterProperty("Step", typeof(double), typeof(NewSlider), 0.1);
            RealMinProperty = ControlExtend.RegisterProperty("RealMin", typeof(double), typeof(NewSlider), -10000D);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NewSlider), new FrameworkPropertyMetadata(typeof(NewSlider)));
        }
        /// <summary>
        /// Time of the last commit made while dragging; it starts at construction time.
        /// </summary>
        DateTime _lastUpdate = DateTime.Now;
        double oldval = 0;

        public NewSlider()
        {
            Loaded += new RoutedEventHandler(NewSlider_Loaded);   
            PreviewKeyDown += NewSlider_PreviewKeyDown;
        }

        /// <summary>
        /// Wiring waits for Loaded because the parts are looked up in the applied template; the
        /// text box handlers are only attached when a txtValue part exists.
        /// </summary>
        void NewSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();
            this.ValueChanged += TextSlider_ValueChanged;
            slider.SourceUpdated += Slider_SourceUpdated;
            if (txtValue != null)
            {
                txtValue.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(TxtValue_GotKeyboardFocus);
                txtValue.LostKeyboardFocus += TxtValue_LostKeyboardFocus;
            }
            if (thumb != null)
            {
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragDelta += Thumb_DragDelta;
                thumb.DragCompleted += Thumb_DragCompleted;
            }
        }

        /// <summary>
        /// Keys tunnel here before the slider or the text box handles them; because UpdateValue is
        /// deferred, it still reads the value after the key has taken effect.
        /// </summary>
        void NewSlider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UpdateValue();
        }

        void Slider_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            oldval = slider.Value;
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            UpdateValue();
        }

        /// <summary>
        /// Throttles commits while dragging to one per 30 ms: with the last commit at T, deltas at
        /// T+10 and T+25 are dropped, and one at T+35 commits and moves the mark to T+35.
        /// DragCompleted then commits the final position.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            DateTime now = DateTime.Now;
            //距离上次执行不足间隔时间则返回
            if ((now - _lastUpdate).TotalMilliseconds < 30)
                return;
            UpdateValue();

            _lastUpdate = now;
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            oldval = slider.Value;
        }

        private void TxtValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateValue();
        }

        void TxtValue_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// The queued callback reports oldval to the current value, then calls UpdateTarget so
        /// Value is re-read from its binding source, and finally makes the current value the next
        /// oldval.
        /// </summary>
        public void UpdateValue()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                double val = slider.Value;
                RoutedPropertyChangedEventArgs<double> e2 = new RoutedPropertyChangedEventArgs<double>(oldval, val);
                if (SliderValueChanged != null)
                    SliderValueChanged(this, e2);
                slider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
                oldval = val;
            }));            
        }

        /// <summary>
        /// Keeps Value at or above RealMin: with RealMin -10000 and Minimum -20000, -15000 becomes
        /// -10000. The assignment raises ValueChanged again, but the check then fails, so it does
        /// not repeat.
        /// </summary>
        private void TextSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.Value < RealMin)
            {
                this.Value = RealMin;
            }
        }
    }
}

/*
 * Numeric TextBox whose displayed decimals follow Step and whose value is clamped to MinValue and
 * MaxValue when focus leaves. A Step change rebuilds the existing Text binding with a fixed-point
 * format and a NumberConverter, keeping any text after the old format's closing brace. On losing
 * focus the text is parsed, replaced by a bound if out of range, and pushed to the binding source.
 */
using System;
using System.Windows;
using DevOperate;
using System.Windows.Controls;
using System.Windows.Data;
using WpfApp.Operation;

namespace WpfApp.Control
{
    /// <summary>
    /// NumberTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class NumberTextBox : TextBox
    {
        public static readonly DependencyProperty MaxValueProperty;
        public static readonly DependencyProperty MinValueProperty;
        public static readonly DependencyProperty StepProperty;
        static NumberTextBox()
        {
            MinValueProperty = ControlExtend.RegisterProperty("MinValue", typeof(double), typeof(NumberTextBox), 0d);
            MaxValueProperty = ControlExtend.RegisterProperty("MaxValue", typeof(double), typeof(NumberTextBox), 0d);
            StepProperty = ControlExtend.RegisterProperty("Step", typeof(double), typeof(NumberTextBox), 0d);
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, (double)value); }
        }
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, (double)value); }
        }
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, (double)value); }
        }

        public NumberTextBox()
        {
            InitializeComponent();
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "Step")
            {
                // Step is rounded to two places first, so 0.125 becomes 0.13 and the decimal count
                // comes from that rounded value.
                double tmpStep = Math.Round(Step, 2, MidpointRounding.AwayFromZero);
                int decimalLen = DevOperate.DataOpr.GetDecimalDigits(tmpStep);
                Binding txtbinding = BindingOperations.GetBinding(this, TextProperty);
                // Nothing happens without an existing Text binding; only its ElementName, Path and
                // Mode carry over.
                if (txtbinding != null)
                {
                    Binding binding = new Binding();
                    binding.ElementName = txtbinding.ElementName;
                    string tail = "";
                    if (!string.IsNullOrEmpty(txtbinding.StringFormat))
                    {
                        // Example: old StringFormat "{0:F1} dB" splits into "{0:F1" and " dB", so
                        // tail is " dB" and a decimal count of 2 gives the parameter "{0:F2} dB".
                        string[] parts = txtbinding.StringFormat.ToString().Split('}');
                        if (parts.Length > 1)
                            tail = parts[1];
                    }
                    binding.StringFormat = "{0:F" + decimalLen + "}";
                    binding.Path = txtbinding.Path;
                    binding.Mode = txtbinding.Mode;
                    binding.Converter = new NumberConverter();
                    binding.ConverterParameter = "{0:F" + decimalLen + "}" + tail;
                    // A Binding cannot be changed once in use, so the old one is cleared and the
                    // new one set.
                    BindingOperations.ClearBinding(this, TextProperty);
                    BindingOperations.SetBinding(this, TextProperty, binding);
                }
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double val = DataOpr.ToDouble(Text, 0);
            // Both checks use the parsed val: with MinValue -15 and MaxValue 15, "20" becomes
            // "15"; with both left at 0, any positive value becomes "0".
            if (val > MaxValue)
                Text = MaxValue.ToString();
            if (val < MinValue)
                Text = MinValue.ToString();
            BindingExpression be = this.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }
    }
}

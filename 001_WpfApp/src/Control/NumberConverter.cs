/*
 * Converts between numbers and display text for bindings. Convert formats with the
 * ConverterParameter, and ConvertBack reads the leading number back and ignores any unit suffix.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WpfApp.Control
{
    /// <summary>
    /// 数值与文本互转. ConverterParameter 为格式, 如 "{0:F2} dB"
    /// </summary>
    public class NumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value shows as empty text, whatever the format is.
            if (value == null) return "";
            string format = parameter as string;
            if (string.IsNullOrEmpty(format)) return value.ToString();
            // Example: 3.5 with "{0:F2} dB" in a culture that uses '.' gives "3.50 dB".
            return string.Format(culture, format, value);
        }

        /// <summary>
        /// 取文本开头的数字, 后缀(如 " dB")忽略; 不是数字则不回写
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value ?? "").ToString().Trim();
            int len = 0;
            // The scan stops at the first character that is not a digit, '.', ',', '-' or '+'. For
            // example, "-3.50 dB" keeps "-3.50".
            while (len < text.Length && (char.IsDigit(text[len]) || text[len] == '.' || text[len] == ',' || text[len] == '-' || text[len] == '+'))
                len++;
            double val;
            // Empty text, or a prefix the culture cannot parse, returns UnsetValue, so the binding
            // leaves the source unchanged.
            if (!double.TryParse(text.Substring(0, len), NumberStyles.Float, culture, out val))
                return DependencyProperty.UnsetValue;
            // Nullable targets are unwrapped, so an int? property is converted the same way as an
            // int.
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type == typeof(object) || type == typeof(string)) return val;
            // Convert.ChangeType to an integer type rounds to nearest with ties to even. For
            // example, 2.5 becomes 2.
            return System.Convert.ChangeType(val, type, culture);
        }
    }
}

/*
 * Converts loosely typed values such as DataRow cells by parsing their trimmed ToString text with
 * the invariant culture. Null or unparsable input returns the caller's default.
 */
using System;
using System.Globalization;

namespace DevOperate
{
    /// <summary>
    /// 数据转换，转换失败时返回默认值
    /// </summary>
    public static class DataOpr
    {
        public static string ToString(object obj)
        {
            return ToString(obj, "{0}", "");
        }

        /// <summary>
        /// 按格式转为字符串，空值返回 def
        /// </summary>
        public static string ToString(object obj, string format, string def)
        {
            // DBNull.Value is how a DataRow reports an empty cell, so it gets def just like null.
            if (obj == null || obj == DBNull.Value) return def;
            return string.Format(format, obj);
        }

        public static int ToInt32(object obj, int def = 0)
        {
            int val;
            // Integer style rejects decimals and group separators, so "12.0" or "1,000" returns
            // def. Text outside the int range also fails and returns def.
            if (obj == null || !int.TryParse(obj.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return def;
            return val;
        }

        public static uint ToUint32(object obj, uint def = 0)
        {
            uint val;
            // Negative text such as "-1" fails the unsigned parse and returns def instead of
            // wrapping.
            if (obj == null || !uint.TryParse(obj.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return def;
            return val;
        }

        public static float ToFloat(object obj, float def = 0f)
        {
            float val;
            if (obj == null || !float.TryParse(obj.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                return def;
            return val;
        }

        public static double ToDouble(object obj, double def)
        {
            double val;
            if (obj == null || !double.TryParse(obj.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                return def;
            return val;
        }

        public static byte ToByte(object obj)
        {
            byte val;
            if (obj == null || !byte.TryParse(obj.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                return 0;
            return val;
        }

        /// <summary>
        /// 小数位数，如 0.25 返回 2，1 返回 0
        /// </summary>
        public static int GetDecimalDigits(double value)
        {
            // The decimal cast keeps at most 15 significant digits, so binary noise in the double
            // does not add places. NaN or values beyond the decimal range throw OverflowException.
            string str = ((decimal)value).ToString(CultureInfo.InvariantCulture);
            int index = str.IndexOf('.');
            if (index < 0) return 0;
            // TrimEnd drops trailing zeros. For "2.500" the dot is at 1 and the trimmed length is
            // 4, giving 4-1-1 = 2.
            return str.TrimEnd('0').Length - index - 1;
        }
    }
}

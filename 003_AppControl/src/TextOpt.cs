/*
 * Counts a string's length in bytes of a double-byte encoding: characters above 0xFF count 2, all
 * others 1, so "ab中" gives 4; null or empty gives 0.
 */
namespace AppControl
{
    /// <summary>
    /// 文本长度计算
    /// </summary>
    public static class TextOpt
    {
        /// <summary>
        /// 按双字节编码计算字节数：单字节字符算 1，汉字等宽字符算 2
        /// </summary>
        public static int CalcBytesCount(string str)
        {
            if (string.IsNullOrEmpty(str)) return 0;
            int count = 0;
            foreach (char c in str)
            {
                count += c > 0xFF ? 2 : 1;
            }
            return count;
        }
    }
}

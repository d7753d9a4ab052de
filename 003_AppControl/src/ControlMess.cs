/*
 * Keeps the shared skin name and theme color as static properties that can be changed at run time.
 */
using System.Drawing;

namespace AppControl
{
    /// <summary>
    /// 控件共用的皮肤名称和主题色
    /// </summary>
    public static class ControlMess
    {
        private static string _appStyle = "Brunette";
        /// <summary>
        /// Default theme color RGB 128, 208, 255, the same value as the pressed and title defaults
        /// of MyContextMenuStrip.
        /// </summary>
        private static Color _appColor = Color.FromArgb(128, 208, 255);

        /// <summary>
        /// 皮肤图片名称前缀
        /// </summary>
        public static string AppStyle
        {
            get { return _appStyle; }
            set { _appStyle = value; }
        }

        /// <summary>
        /// 主题色
        /// </summary>
        public static Color AppColor
        {
            get { return _appColor; }
            set { _appColor = value; }
        }
    }
}

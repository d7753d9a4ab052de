/*
 * Label subclass that holds a TextStyle setting, starting at None, and repaints the label on every
 * assignment so paint code reading TextStyle picks up the new value.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 带文字样式的标签
    /// </summary>
    public class MyLable : Label
    {
        private TextStyle _textStyle = TextStyle.None;

        /// <summary>
        /// 文字样式
        /// </summary>
        [DefaultValue(typeof(TextStyle), "None")]
        [Description("文字样式")]
        [Category("附加属性")]
        public TextStyle TextStyle
        {
            get { return _textStyle; }
            set
            {
                _textStyle = value;
                this.Invalidate();
            }
        }
    }
}

/*
 * A TextBox that filters typed keys by the chosen InputTypeSet and paints placeholder text over
 * itself while it is empty. The watermark is drawn in WndProc: the base control handles the
 * message first, then WmPaintWater draws on top. Because of this, setting WaterText or WaterColor
 * only needs Invalidate to show the change. Key filtering happens in OnKeyPress before the base
 * handler, so a rejected key never raises the KeyPress event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using AppResource;
using System.Drawing;
using System.Globalization;

namespace AppControl
{
    [ToolboxBitmap(typeof(TextBox))]
    public class MyBaseTextBox : TextBox
    {
        #region EnumType

        /// <summary>
        /// 输入的数据类型
        /// </summary>
        public enum Inputtype
        {
            Varchar = 0,
            Integer = 1,
            Decimal = 2,
            Datetime = 3,
            NumLetters = 4
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public MyBaseTextBox()
        {
            // Lets BackColor be given a color with alpha below 255 without the control rejecting
            // it.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        #region Property

        private string _waterText = string.Empty;
        private Color _waterColor = Color.DarkGray;
        /// <summary>
        /// 获取或设置水印文字
        /// </summary>
        [Description("水印文字")]
        [Category("自定义属性")]
        public string WaterText
        {
            get { return this._waterText; }

            set
            {
                this._waterText = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 获取或设置水印的颜色
        /// </summary>
        [Description("水印的颜色")]
        [Category("自定义属性")]
        public Color WaterColor
        {
            get { return _waterColor; }
            set
            {
                _waterColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Picks the OnKeyPress branch. NumLetters matches none of the branches, so in that mode no
        /// key is filtered.
        /// </summary>
        private Inputtype inputlx = Inputtype.Varchar;  //输入框中输入的数据的类型
        /// <summary>
        /// 输入的数据类型
        /// </summary>
        [Description("输入的数据类型")]
        [Category("附加属性")]
        public Inputtype InputTypeSet
        {
            get { return inputlx; }
            set { inputlx = value; }
        }

        #endregion

        private void WmPaintWater(ref Message m)
        {
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                // The placeholder shows only while the box is empty, WaterText is non-empty and
                // the box lacks focus. Once the box gains focus, the next paint leaves the
                // placeholder out.
                if (Text.Length == 0 && !string.IsNullOrEmpty(this._waterText) && !this.Focused)
                {
                    TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
                    if (this.RightToLeft == RightToLeft.Yes)
                    {
                        flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                    }
                    // The watermark uses this fixed font, built anew on each paint, rather than
                    // the control's Font.
                    using (Font waterFont = new Font("宋体", 8.5f))
                    {
                        TextRenderer.
                            DrawText(g, this._waterText, waterFont, this.ClientRectangle, this._waterColor, flags);
                    }
                }
            }
        }

        #region Method

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // 15 is WM_PAINT. Drawing after base.WndProc keeps the native paint from covering the
            // watermark.
            if (m.Msg == 15) WmPaintWater(ref m);
        }

        protected override void OnKeyPress(KeyPressEventArgs e) //限制输入的数据类型
        {
            // When read-only, every key but code 3 (Ctrl+C) is marked handled and base.OnKeyPress
            // is never called, so KeyPress subscribers see no keys at all.
            if (this.ReadOnly)
            {
                // 若文本框只读，禁用所有按键，但实现复制功能(ctrl+C)
                if (e.KeyChar != 3) { e.Handled = true; }
            }
            else
            {
                e.Handled = false;
                int cLen = Convert.ToInt32(e.KeyChar);

                if (inputlx == Inputtype.Varchar)
                {
                    // Once TextOpt.CalcBytesCount of the current text reaches MaxLength, only
                    // codes 2 and 8 (backspace) pass. For example, with MaxLength 10 and a count
                    // of 10, a further letter is blocked.
                    if (TextOpt.CalcBytesCount(this.Text) >= this.MaxLength && cLen != 2 && cLen != 8)
                    {
                        e.Handled = true;
                    }
                }
                else if (inputlx == Inputtype.Integer || inputlx == Inputtype.Datetime)
                {
                    // In ASCII, codes 42 to 57 run from '*' to '9', so the digits and * + , - . /
                    // pass. Codes 2, 8 (backspace) and 13 (Enter) are also let through.
                    if ((cLen < 42 || cLen > 57) && cLen != 2 && cLen != 8 && cLen != 13)
                        e.Handled = true;
                }
                else if (inputlx == Inputtype.Decimal)
                {
                    //特定区域性的小数分隔符(“.” 或 “,”)，支持ctrl+C
                    String ss = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                    // Same range as Integer plus the culture's decimal separator; with ',' as
                    // separator it already lies inside 42 to 57. A separator that passes here is
                    // then rejected in the else branch if Text already holds one.
                    if (((cLen < 42 || cLen > 57) && (e.KeyChar.ToString() != ss) && cLen != 2
                        && cLen != 8) && cLen != 13)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // 小数点只能输入一个
                        if (this.Text.IndexOf(ss) >= 0 && e.KeyChar.ToString() == ss)
                            e.Handled = true;
                    }
                }

                if (!e.Handled)
                {
                    // Only accepted keys reach the base handler and the KeyPress event.
                    base.OnKeyPress(e);
                }
            }
        }

        #endregion
    }
}

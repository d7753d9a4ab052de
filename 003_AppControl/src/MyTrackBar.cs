/*
 * TrackBar subclass that keeps the base control's value, range, keyboard and mouse behavior but
 * paints everything itself. ThumbRect derives the thumb rectangle from Value using fixed sizes,
 * 8-pixel end margins and an 11-pixel thumb. OnPaint draws the track, the value fill up to the
 * thumb center, the ticks and then the thumb. The mouse overrides set _thumbState, which picks the
 * thumb color, and OnValueChanged repaints so the drawn thumb follows Value changes from any
 * source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 滑动条配色表（设计器生成的实例）
    /// </summary>
    public class TrackBarColorTable
    {
    }

    /// <summary>
    /// 自绘滑块和轨道颜色的 TrackBar；取值、刻度、键盘和鼠标操作沿用 TrackBar
    /// </summary>
    public class MyTrackBar : TrackBar
    {
        private bool _buttonEllipse = false;
        private bool _buttonImage = false;
        private TrackBarColorTable _colorTable = new TrackBarColorTable();
        private Color _thumbNormalColor = Color.SkyBlue;
        private Color _thumbHoverColor = Color.Gold;
        private Color _thumbPressedColor = Color.Cyan;
        private int _thumbOpacity = 255;
        private Color _trackBarBackColor = Color.FromArgb(63, 63, 63);
        private Color _trackBarColor = Color.SkyBlue;
        private ControlState _thumbState = ControlState.Normal;

        public MyTrackBar()
        {
            // Transparent BackColor needs SupportsTransparentBackColor.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
        }

        #region 属性

        /// <summary>
        /// 滑块画成椭圆（否则为圆角矩形）
        /// </summary>
        [DefaultValue(false), Description("滑块是否为椭圆"), Category("附加属性")]
        public bool buttonEllipse
        {
            get { return _buttonEllipse; }
            set { _buttonEllipse = value; this.Invalidate(); }
        }

        /// <summary>
        /// 滑块带高光（按钮效果）
        /// </summary>
        [DefaultValue(false), Description("滑块是否画成带高光的按钮"), Category("附加属性")]
        public bool ButtonImage
        {
            get { return _buttonImage; }
            set { _buttonImage = value; this.Invalidate(); }
        }

        [Browsable(false)]
        public TrackBarColorTable ColorTable
        {
            get { return _colorTable; }
            set { _colorTable = value; }
        }

        [Description("滑块正常颜色"), Category("附加属性")]
        public Color ThumbNormalColor
        {
            get { return _thumbNormalColor; }
            set { _thumbNormalColor = value; this.Invalidate(); }
        }

        [Description("滑块悬浮颜色"), Category("附加属性")]
        public Color ThumbHoverColor
        {
            get { return _thumbHoverColor; }
            set { _thumbHoverColor = value; this.Invalidate(); }
        }

        [Description("滑块按下颜色"), Category("附加属性")]
        public Color ThumbPressedColor
        {
            get { return _thumbPressedColor; }
            set { _thumbPressedColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 滑块不透明度 0-255
        /// </summary>
        [DefaultValue(255), Description("滑块不透明度"), Category("附加属性")]
        public int ThumbOpacity
        {
            get { return _thumbOpacity; }
            // Clamped to the alpha range, e.g. 300 becomes 255 and -5 becomes 0; OnPaint puts it
            // into the thumb color's alpha channel.
            set { _thumbOpacity = Math.Max(0, Math.Min(255, value)); this.Invalidate(); }
        }

        /// <summary>
        /// 轨道底色
        /// </summary>
        [Description("轨道底色"), Category("附加属性")]
        public Color TrackBarBackColor
        {
            get { return _trackBarBackColor; }
            set { _trackBarBackColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 轨道上从最小值到滑块部分的颜色
        /// </summary>
        [Description("轨道值颜色"), Category("附加属性")]
        public Color TrackBarColor
        {
            get { return _trackBarColor; }
            set { _trackBarColor = value; this.Invalidate(); }
        }

        #endregion

        #region 绘制

        private bool Horizontal
        {
            get { return this.Orientation == Orientation.Horizontal; }
        }

        /// <summary>
        /// 滑块区域：按 Value 在 Minimum..Maximum 中的位置（垂直时最大值在上）
        /// </summary>
        private Rectangle ThumbRect
        {
            get
            {
                // The thumb is 11 long and at most 21 thick, or 4 less than the control's
                // thickness when that is smaller, and it travels between 8-pixel margins. E.g. a
                // horizontal 200 x 30 control at value 5 of 0..10 has travel 200 - 16 - 11 = 173
                // and offset 8 + (int)86.5 = 94, giving (94, 4, 11, 21).
                int len = Horizontal ? this.Width : this.Height;
                int thick = Horizontal ? this.Height : this.Width;
                int thumbLen = 11;
                int thumbThick = Math.Min(21, thick - 4);
                int range = this.Maximum - this.Minimum;
                // An empty range puts the thumb at the minimum end and avoids dividing by zero.
                float pos = range == 0 ? 0 : (float)(this.Value - this.Minimum) / range;
                int travel = len - 2 * 8 - thumbLen;
                int offset = 8 + (int)(pos * travel);
                if (Horizontal)
                    return new Rectangle(offset, (thick - thumbThick) / 2, thumbLen, thumbThick);
                // When vertical, the offset is measured from the bottom so the maximum is at the
                // top.
                return new Rectangle((thick - thumbThick) / 2, len - offset - thumbLen, thumbThick, thumbLen);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle thumb = ThumbRect;
            Rectangle track;
            Rectangle value;
            if (Horizontal)
            {
                // The track is a 4-pixel bar centered across the control, with the same 8-pixel
                // margins as ThumbRect.
                track = new Rectangle(8, this.Height / 2 - 2, this.Width - 16, 4);
                // Fill runs from the track start to the thumb center; zero or negative sizes are
                // skipped below.
                value = new Rectangle(track.X, track.Y, thumb.X + thumb.Width / 2 - track.X, track.Height);
            }
            else
            {
                track = new Rectangle(this.Width / 2 - 2, 8, 4, this.Height - 16);
                int top = thumb.Y + thumb.Height / 2;
                // Vertical fill runs from the thumb center down to the track bottom, which is the
                // minimum end.
                value = new Rectangle(track.X, top, track.Width, track.Bottom - top);
            }
            using (SolidBrush b = new SolidBrush(_trackBarBackColor)) g.FillRectangle(b, track);
            if (value.Width > 0 && value.Height > 0)
                using (SolidBrush b = new SolidBrush(_trackBarColor)) g.FillRectangle(b, value);
            // Ticks are drawn after the track but before the thumb, so the thumb covers any it
            // overlaps.
            DrawTicks(g, track);

            Color c = _thumbState == ControlState.Pressed ? _thumbPressedColor
                : _thumbState == ControlState.Hover ? _thumbHoverColor : _thumbNormalColor;
            // ThumbOpacity replaces the chosen color's alpha.
            c = Color.FromArgb(_thumbOpacity, c);
            if (_buttonEllipse)
            {
                using (SolidBrush b = new SolidBrush(c)) g.FillEllipse(b, thumb);
                // The highlight is a translucent white ellipse over the top half of the thumb.
                if (_buttonImage)
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(60, Color.White)))
                        g.FillEllipse(b, thumb.X, thumb.Y, thumb.Width, thumb.Height / 2);
            }
            else
            {
                // The rounded thumb passes a darkened copy of the color as the first color, and
                // ButtonImage is passed to RenderHelper as a flag.
                RenderHelper.RenderBackgroundInternal(g, thumb, RenderHelper.GetColor(c, 0, -35, -24, -9), c, c,
                    RoundStyle.All, 2, 1f, false, _buttonImage, LinearGradientMode.Vertical);
            }
        }

        private void DrawTicks(Graphics g, Rectangle track)
        {
            int range = this.Maximum - this.Minimum;
            // A TickFrequency of 0 or less would never advance the loop, and an empty range would
            // divide by zero, so both return early.
            if (this.TickStyle == TickStyle.None || range <= 0 || this.TickFrequency <= 0) return;
            using (Pen pen = new Pen(this.ForeColor))
            {
                for (int v = this.Minimum; v <= this.Maximum; v += this.TickFrequency)
                {
                    float pos = (float)(v - this.Minimum) / range;
                    if (Horizontal)
                    {
                        // 8 is the end margin and 5 is about half the thumb length, and Width - 16
                        // - 11 is ThumbRect's travel, so each tick lines up with the thumb center
                        // at its value. Ticks are 3-pixel strokes at the outer edges, drawn in
                        // ForeColor.
                        float x = 8 + 5 + pos * (this.Width - 16 - 11);
                        if (this.TickStyle != TickStyle.BottomRight) g.DrawLine(pen, x, 1, x, 4);
                        if (this.TickStyle != TickStyle.TopLeft) g.DrawLine(pen, x, this.Height - 5, x, this.Height - 2);
                    }
                    else
                    {
                        // Vertical ticks count up from the bottom, matching the flipped thumb.
                        float y = this.Height - 8 - 5 - pos * (this.Height - 16 - 11);
                        if (this.TickStyle != TickStyle.BottomRight) g.DrawLine(pen, 1, y, 4, y);
                        if (this.TickStyle != TickStyle.TopLeft) g.DrawLine(pen, this.Width - 5, y, this.Width - 2, y);
                    }
                }
            }
        }

        #endregion

        #region 滑块状态

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With the left button held, the thumb stays pressed even when the pointer is off it,
            // e.g. while dragging past it.
            if (e.Button == MouseButtons.Left) SetThumbState(ControlState.Pressed);
            else SetThumbState(ThumbRect.Contains(e.Location) ? ControlState.Hover : ControlState.Normal);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any left press shows the pressed look, including one on the track away from the
            // thumb.
            if (e.Button == MouseButtons.Left) SetThumbState(ControlState.Pressed);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SetThumbState(ThumbRect.Contains(e.Location) ? ControlState.Hover : ControlState.Normal);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving resets the thumb to Normal even during a drag.
            SetThumbState(ControlState.Normal);
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            // ThumbRect and the value fill are derived from Value, so every change, whether from
            // code, keys or mouse, needs a repaint.
            this.Invalidate();
        }

        private void SetThumbState(ControlState state)
        {
            // Skipping equal states avoids a repaint on every mouse move.
            if (_thumbState == state) return;
            _thumbState = state;
            this.Invalidate();
        }

        #endregion
    }
}

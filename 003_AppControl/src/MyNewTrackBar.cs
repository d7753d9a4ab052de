/*
 * Self-drawn slider whose properties hold the range and appearance and mostly call Invalidate, so
 * OnPaint redraws from the current state. ValueToPos, PosToValue, PointToPos and TrackerRect
 * convert between values and pixel offsets measured along the track from the minimum end, and the
 * vertical layout is flipped so the maximum sits at the top. The mouse handlers use these
 * conversions to drag the tracker or step it by LargeChange. They send every user change through
 * ChangeByUser, which raises Scroll only when Value really changed. _trackerState, _dragging and
 * _dragOffset are the state the mouse handlers share with the painting code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 自绘滑动条（推子）：轨道、刻度、图片或颜色滑块；拖动或点击轨道改变 Value 并触发 Scroll
    /// </summary>
    [DefaultEvent("Scroll")]
    public class MyNewTrackBar : Control
    {
        private int _minimum = 0;
        private int _maximum = 10;
        private int _value = 0;
        private int _smallChange = 1;
        private int _largeChange = 5;
        private int _tickFrequency = 1;
        private int _smallTickFrequency = 0;
        private int _smallTickWidth = 5;
        private int _tickMultiple = 1;
        private Color _tickColor = Color.Gray;
        private TickStyle _tickStyle = TickStyle.None;
        private Orientation _orientation = Orientation.Horizontal;
        private Size _trackerSize = new Size(10, 20);
        private bool _trackerImage = false;
        private Image _normalImage;
        private Image _hoverImage;
        private Image _pressedImage;
        private Image _enableImage;
        private Image _activityImage;
        private bool _activity = false;
        private Color _borderColor = SystemColors.ActiveBorder;
        private Color _trackBorder = Color.FromArgb(109, 109, 109);
        private Color _trackerColor = Color.FromArgb(24, 130, 198);
        private Color _trackInnerBorder = Color.FromArgb(200, 250, 250, 250);
        private Color _trackLineColor = Color.FromArgb(90, 93, 90);
        private int _trackLineHeight = 5;
        private Color _trackBarColor = Color.Green;
        private int _indentWidth = 0;
        private int _indentHeight = 0;
        private int _defaultValue = 0;
        private bool _doubleClickDefault = false;

        /// <summary>
        /// Tracker look that DrawTracker uses to pick an image or color; it is set through
        /// SetTrackerState so a repaint happens only when the state differs.
        /// </summary>
        private ControlState _trackerState = ControlState.Normal;
        /// <summary>
        /// True from a left press on the tracker until the next mouse-up. While it is set, mouse
        /// moves drag the value and MouseLeave keeps the pressed look.
        /// </summary>
        private bool _dragging = false;
        /// <summary>
        /// Distance along the track from the tracker's start to the press point. Each move
        /// subtracts it so the grabbed spot stays under the cursor instead of the tracker jumping
        /// to it.
        /// </summary>
        private int _dragOffset = 0;

        /// <summary>
        /// 用户拖动或点击改变值时触发（代码设置 Value 不触发）
        /// </summary>
        [Description("用户拖动滑块时触发")]
        public event EventHandler Scroll = null;

        public MyNewTrackBar()
        {
            // ResizeRedraw is needed because every position is derived from the control size.
            // Selectable lets the Focus call in OnMouseDown take effect, and the paint flags send
            // all drawing through OnPaint with double buffering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable, true);
        }

        #region 取值

        [DefaultValue(0), Category("附加属性")]
        public int Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                // 同 TrackBar.SetRange：最小值大于最大值时最大值随之提高
                if (_maximum < _minimum) _maximum = _minimum;
                // The value is clamped here directly, not through the Value setter, so raising
                // Minimum never fires Scroll.
                if (_value < _minimum) _value = _minimum;
                this.Invalidate();
            }
        }

        [DefaultValue(10), Category("附加属性")]
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                // Mirror of Minimum: a lower maximum pulls Minimum and Value down with it, again
                // without Scroll.
                if (_minimum > _maximum) _minimum = _maximum;
                if (_value > _maximum) _value = _maximum;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 当前值，超出范围时取边界值
        /// </summary>
        [DefaultValue(0), Category("附加属性")]
        public int Value
        {
            get { return _value; }
            set
            {
                // Clamps into range; e.g. with Minimum 0 and Maximum 10, 15 becomes 10 and -3
                // becomes 0.
                int v = Math.Max(_minimum, Math.Min(_maximum, value));
                // Returning on no change skips a needless repaint. ChangeByUser compares the field
                // before and after this setter to decide on Scroll.
                if (_value == v) return;
                _value = v;
                this.Invalidate();
            }
        }

        [DefaultValue(1), Category("附加属性")]
        public int SmallChange
        {
            get { return _smallChange; }
            set { _smallChange = value; }
        }

        /// <summary>
        /// 点击轨道时的步长
        /// </summary>
        [DefaultValue(5), Category("附加属性")]
        public int LargeChange
        {
            get { return _largeChange; }
            set { _largeChange = value; }
        }

        /// <summary>
        /// 双击时恢复的值
        /// </summary>
        [DefaultValue(0), Category("附加属性")]
        public int DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        /// <summary>
        /// 双击是否恢复 DefaultValue
        /// </summary>
        [DefaultValue(false), Category("附加属性")]
        public bool DoubleClickDefault
        {
            get { return _doubleClickDefault; }
            set { _doubleClickDefault = value; }
        }

        #endregion

        #region 外观

        [DefaultValue(typeof(Orientation), "Horizontal"), Category("附加属性")]
        public Orientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; this.Invalidate(); }
        }

        /// <summary>
        /// 大刻度间隔
        /// </summary>
        [DefaultValue(1), Category("附加属性")]
        public int TickFrequency
        {
            get { return _tickFrequency; }
            set { _tickFrequency = value; this.Invalidate(); }
        }

        /// <summary>
        /// 小刻度间隔，0 为不画
        /// </summary>
        [DefaultValue(0), Category("附加属性")]
        public int SmallTickFrequency
        {
            get { return _smallTickFrequency; }
            set { _smallTickFrequency = value; this.Invalidate(); }
        }

        /// <summary>
        /// 小刻度线长度
        /// </summary>
        [DefaultValue(5), Category("附加属性")]
        public int SmallTickWidth
        {
            get { return _smallTickWidth; }
            set { _smallTickWidth = value; this.Invalidate(); }
        }

        /// <summary>
        /// 刻度文字 = 刻度值 / TickMultiple（由使用者画刻度文字时读取）
        /// </summary>
        [DefaultValue(1), Category("附加属性")]
        public int TickMultiple
        {
            get { return _tickMultiple; }
            set { _tickMultiple = value; }
        }

        [Category("附加属性")]
        public Color TickColor
        {
            get { return _tickColor; }
            set { _tickColor = value; this.Invalidate(); }
        }

        [DefaultValue(typeof(TickStyle), "None"), Category("附加属性")]
        public TickStyle TickStyle
        {
            get { return _tickStyle; }
            set { _tickStyle = value; this.Invalidate(); }
        }

        /// <summary>
        /// 滑块大小：Width 沿轨道方向，Height 横跨轨道
        /// </summary>
        [Category("附加属性")]
        public Size TrackerSize
        {
            get { return _trackerSize; }
            set { _trackerSize = value; this.Invalidate(); }
        }

        /// <summary>
        /// 滑块用图片画（否则用 TrackerColor）
        /// </summary>
        [DefaultValue(false), Category("附加属性")]
        public bool TrackerImage
        {
            get { return _trackerImage; }
            set { _trackerImage = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Image NormalImage
        {
            get { return _normalImage; }
            set { _normalImage = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Image HoverImage
        {
            get { return _hoverImage; }
            set { _hoverImage = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Image pressedImage
        {
            get { return _pressedImage; }
            set { _pressedImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 不可用时的滑块图片
        /// </summary>
        [Category("附加属性")]
        public Image EnableImage
        {
            get { return _enableImage; }
            set { _enableImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 激活（Activity 为 true）时的滑块图片
        /// </summary>
        [Category("附加属性")]
        public Image ActivityImage
        {
            get { return _activityImage; }
            set { _activityImage = value; this.Invalidate(); }
        }

        [DefaultValue(false), Category("附加属性")]
        public bool Activity
        {
            get { return _activity; }
            set { _activity = value; this.Invalidate(); }
        }

        /// <summary>
        /// 颜色滑块的边框色
        /// </summary>
        [Category("附加属性")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Color TrackBorder
        {
            get { return _trackBorder; }
            set { _trackBorder = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Color TrackerColor
        {
            get { return _trackerColor; }
            set { _trackerColor = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Color TrackInnerBorder
        {
            get { return _trackInnerBorder; }
            set { _trackInnerBorder = value; this.Invalidate(); }
        }

        [Category("附加属性")]
        public Color TrackLineColor
        {
            get { return _trackLineColor; }
            set { _trackLineColor = value; this.Invalidate(); }
        }

        [DefaultValue(5), Category("附加属性")]
        public int TrackLineHeight
        {
            get { return _trackLineHeight; }
            set { _trackLineHeight = value; this.Invalidate(); }
        }

        /// <summary>
        /// 轨道上从最小值到滑块部分的颜色
        /// </summary>
        [Category("附加属性")]
        public Color TrackBarColor
        {
            get { return _trackBarColor; }
            set { _trackBarColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 轨道两端缩进
        /// </summary>
        [DefaultValue(0), Category("附加属性")]
        public int IndentWidth
        {
            get { return _indentWidth; }
            set { _indentWidth = value; this.Invalidate(); }
        }

        /// <summary>
        /// 轨道两侧缩进
        /// </summary>
        [DefaultValue(0), Category("附加属性")]
        public int IndentHeight
        {
            get { return _indentHeight; }
            set { _indentHeight = value; this.Invalidate(); }
        }

        #endregion

        #region 位置换算

        private bool Vertical
        {
            get { return _orientation == Orientation.Vertical; }
        }

        /// <summary>
        /// 滑块沿轨道方向的长度
        /// </summary>
        private int TrackerLength
        {
            // Width is always the length along the track, whichever the orientation; TrackerRect
            // uses Height for the size across it.
            get { return _trackerSize.Width; }
        }

        /// <summary>
        /// 滑块可移动的长度
        /// </summary>
        private int Travel
        {
            // E.g. a horizontal control 200 wide with IndentWidth 10 and tracker length 10 gives
            // 200 - 20 - 10 = 170; a control too small for the tracker gives 0.
            get { return Math.Max(0, (Vertical ? this.Height : this.Width) - _indentWidth * 2 - TrackerLength); }
        }

        /// <summary>
        /// 值对应的滑块起点（沿轨道，从最小值一端算起）
        /// </summary>
        private int ValueToPos(int value)
        {
            // A zero or negative range pins the tracker to the minimum end. The product is taken
            // in double to avoid integer overflow; e.g. range 0..10, Travel 170 and value 5 give
            // Math.Round(5 * 170 / 10) = 85.
            int range = _maximum - _minimum;
            if (range <= 0) return 0;
            return (int)Math.Round((double)(value - _minimum) * Travel / range);
        }

        /// <summary>
        /// 滑块起点对应的值
        /// </summary>
        private int PosToValue(int pos)
        {
            // With no travel every position maps to Minimum, which also avoids dividing by zero
            // below.
            if (Travel <= 0) return _minimum;
            // Clamping keeps the result inside Minimum..Maximum. E.g. with range 0..10 and Travel
            // 170, pos 90 gives 0 + Math.Round(900 / 170.0) = 5, and pos 500 is cut to 170, giving
            // 10.
            pos = Math.Max(0, Math.Min(Travel, pos));
            return _minimum + (int)Math.Round((double)pos * (_maximum - _minimum) / Travel);
        }

        /// <summary>
        /// 鼠标点沿轨道从最小值一端算起的位置
        /// </summary>
        private int PointToPos(Point p)
        {
            // Vertical positions count upward from the bottom indent because the maximum is at the
            // top; e.g. Height 200, IndentWidth 10 and Y 50 give 140.
            return Vertical ? this.Height - _indentWidth - p.Y : p.X - _indentWidth;
        }

        /// <summary>
        /// 滑块区域；垂直时最大值在上
        /// </summary>
        private Rectangle TrackerRect
        {
            get
            {
                int pos = ValueToPos(_value);
                // When vertical, the top is Height - indent - pos - TrackerLength, so at pos 0 the
                // bottom edge rests on the bottom indent. Both branches cap the cross size to the
                // control's thickness and center it.
                if (Vertical)
                {
                    int w = Math.Min(_trackerSize.Height, this.Width);
                    return new Rectangle((this.Width - w) / 2, this.Height - _indentWidth - pos - TrackerLength, w, TrackerLength);
                }
                int h = Math.Min(_trackerSize.Height, this.Height);
                return new Rectangle(_indentWidth + pos, (this.Height - h) / 2, TrackerLength, h);
            }
        }

        #endregion

        #region 鼠标

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Presses other than the left button, and presses on a disabled control, only reach
            // the base handler.
            if (!this.Enabled || e.Button != MouseButtons.Left) return;
            this.Focus();
            Rectangle r = TrackerRect;
            if (r.Contains(e.Location))
            {
                _dragging = true;
                _dragOffset = PointToPos(e.Location) - ValueToPos(_value);
                SetTrackerState(ControlState.Pressed);
                return;
            }
            // 点在滑块外：向点击处移动 LargeChange
            int clickValue = PosToValue(PointToPos(e.Location) - TrackerLength / 2);
            // The click maps to the value whose tracker would be centered on the cursor, and each
            // press moves toward it by at most LargeChange. E.g. with value 2 and LargeChange 5, a
            // click mapping to 9 gives 7, and one mapping to 4 gives 4.
            int newValue = clickValue > _value ? Math.Min(clickValue, _value + _largeChange) : Math.Max(clickValue, _value - _largeChange);
            ChangeByUser(newValue);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging)
            {
                // Each move recomputes the value from the pointer minus the grab offset.
                // PosToValue clamps, so dragging past either end stops at Minimum or Maximum.
                ChangeByUser(PosToValue(PointToPos(e.Location) - _dragOffset));
                return;
            }
            // Outside a drag, moves only update the hover look.
            SetTrackerState(TrackerRect.Contains(e.Location) ? ControlState.Hover : ControlState.Normal);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends the drag, and the state is recomputed from where the pointer
            // now is.
            _dragging = false;
            SetTrackerState(TrackerRect.Contains(e.Location) ? ControlState.Hover : ControlState.Normal);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // During a drag the pressed look is kept even after the pointer leaves the control.
            if (!_dragging) SetTrackerState(ControlState.Normal);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // The target goes through the Value setter, so a DefaultValue outside the range is
            // clamped. The mouse-down of each click still runs first, so a step or a drag can come
            // before the reset.
            if (_doubleClickDefault && this.Enabled) ChangeByUser(_defaultValue);
        }

        /// <summary>
        /// 用户操作改变值：值变了才触发 Scroll
        /// </summary>
        private void ChangeByUser(int value)
        {
            // Only these user paths raise Scroll. Assigning Value in code changes the field
            // without it, and a value that clamps to the current one raises nothing.
            int old = _value;
            this.Value = value;
            if (_value != old && Scroll != null) Scroll(this, EventArgs.Empty);
        }

        private void SetTrackerState(ControlState state)
        {
            // Skipping equal states avoids a repaint on every mouse move.
            if (_trackerState == state) return;
            _trackerState = state;
            this.Invalidate();
        }

        #endregion

        #region 绘制

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle tracker = TrackerRect;
            int half = TrackerLength / 2;
            Rectangle line;
            Rectangle valueLine;
            // The track runs from the tracker's center at the minimum position to its center at
            // the maximum, so its length equals Travel; e.g. width 200, indent 10 and tracker 10
            // give X 15 and width 170.
            if (Vertical)
            {
                int x = (this.Width - _trackLineHeight) / 2;
                line = new Rectangle(x, _indentWidth + half, _trackLineHeight, Math.Max(0, this.Height - 2 * _indentWidth - TrackerLength));
                // Vertical fill runs from the tracker's center down to the track bottom, which is
                // the minimum end.
                valueLine = new Rectangle(x, tracker.Y + half, _trackLineHeight, Math.Max(0, line.Bottom - tracker.Y - half));
            }
            else
            {
                int y = (this.Height - _trackLineHeight) / 2;
                line = new Rectangle(_indentWidth + half, y, Math.Max(0, this.Width - 2 * _indentWidth - TrackerLength), _trackLineHeight);
                // Horizontal fill runs from the track start to the tracker center. Since tracker.X
                // = indent + pos, its width works out to pos, e.g. 85 at value 5 in the example
                // above.
                valueLine = new Rectangle(line.X, y, Math.Max(0, tracker.X + half - line.X), _trackLineHeight);
            }
            // Ticks are drawn first so the track and tracker cover them where they overlap.
            DrawTicks(g, line);
            // A control too small for the tracker leaves the track with no area, and drawing it is
            // skipped.
            if (line.Width > 0 && line.Height > 0)
            {
                using (SolidBrush b = new SolidBrush(_trackLineColor)) g.FillRectangle(b, line);
                if (valueLine.Width > 0 && valueLine.Height > 0)
                    using (SolidBrush b = new SolidBrush(_trackBarColor)) g.FillRectangle(b, valueLine);
                using (Pen p = new Pen(_trackBorder)) g.DrawRectangle(p, line);
                // Shrinking by one pixel on each side gives a second outline just inside the
                // border.
                Rectangle inner = Rectangle.Inflate(line, -1, -1);
                if (inner.Width > 0 && inner.Height > 0)
                    using (Pen p = new Pen(_trackInnerBorder)) g.DrawRectangle(p, inner);
            }
            // The tracker is drawn last so it sits above the track and its fill.
            DrawTracker(g, tracker);
        }

        private void DrawTicks(Graphics g, Rectangle line)
        {
            int range = _maximum - _minimum;
            // Nothing is drawn for TickStyle.None or an empty range, which also keeps DrawTickSet
            // from dividing by zero.
            if (_tickStyle == TickStyle.None || range <= 0) return;
            using (Pen pen = new Pen(_tickColor))
            {
                // Large ticks reach from the center line to the control edge less IndentHeight;
                // e.g. height 40 and IndentHeight 4 give 16. Small ticks get half of
                // SmallTickWidth per side, and a frequency of 0 or less skips that set.
                if (_tickFrequency > 0) DrawTickSet(g, pen, line, _tickFrequency, (Vertical ? this.Width : this.Height) / 2 - _indentHeight);
                if (_smallTickFrequency > 0) DrawTickSet(g, pen, line, _smallTickFrequency, _smallTickWidth / 2);
            }
        }

        private void DrawTickSet(Graphics g, Pen pen, Rectangle line, int frequency, int length)
        {
            if (length <= 0) return;
            int range = _maximum - _minimum;
            // A long counter keeps v += frequency from overflowing when Maximum is near
            // int.MaxValue. The last tick lands on Maximum only if the range is a multiple of
            // frequency; e.g. 0..10 by 3 gives 0, 3, 6 and 9.
            for (long v = _minimum; v <= _maximum; v += frequency)
            {
                // Ticks are spread over the track line, whose ends match the tracker center at
                // Minimum and Maximum, so each tick lines up with the tracker center at its value.
                float pos = (float)(v - _minimum) / range;
                if (Vertical)
                {
                    float y = line.Bottom - pos * line.Height;
                    float c = this.Width / 2f;
                    // Each tick starts at the control's center. TopLeft draws only the top or left
                    // half, BottomRight only the other half, and Both draws both.
                    if (_tickStyle != TickStyle.BottomRight) g.DrawLine(pen, c - length, y, c, y);
                    if (_tickStyle != TickStyle.TopLeft) g.DrawLine(pen, c, y, c + length, y);
                }
                else
                {
                    float x = line.X + pos * line.Width;
                    float c = this.Height / 2f;
                    if (_tickStyle != TickStyle.BottomRight) g.DrawLine(pen, x, c - length, x, c);
                    if (_tickStyle != TickStyle.TopLeft) g.DrawLine(pen, x, c, x, c + length);
                }
            }
        }

        private void DrawTracker(Graphics g, Rectangle r)
        {
            Image img = null;
            if (_trackerImage)
            {
                // Image priority is disabled, then Activity, then pressed, then hover. A missing
                // image for the chosen state falls back to NormalImage, and with no NormalImage
                // either, the colored tracker is drawn.
                if (!this.Enabled) img = _enableImage;
                else if (_activity) img = _activityImage;
                else if (_trackerState == ControlState.Pressed) img = _pressedImage;
                else if (_trackerState == ControlState.Hover) img = _hoverImage;
                if (img == null) img = _normalImage;
            }
            if (img != null)
            {
                g.DrawImage(img, r);
                return;
            }
            // Without an image, a disabled control uses SystemColors.ControlDark. Hover and
            // pressed pass fixed channel offsets to RenderHelper.GetColor, with larger offsets for
            // pressed.
            Color c = this.Enabled ? _trackerColor : SystemColors.ControlDark;
            if (_trackerState == ControlState.Hover) c = RenderHelper.GetColor(c, 0, -13, -8, -3);
            else if (_trackerState == ControlState.Pressed) c = RenderHelper.GetColor(c, 0, -35, -24, -9);
            RenderHelper.RenderBackgroundInternal(g, r, c, c, _borderColor, RoundStyle.All, 2, 1f, true, false, LinearGradientMode.Vertical);
        }

        #endregion
    }
}

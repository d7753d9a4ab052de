/*
 * Draws a round knob and lets the user drag it to set a float value between MinValue and MaxValue.
 * OnPaint draws an outer ring in the track color, fills its inside with BackColor, and paints a
 * gradient face on top. It then rotates a small white thumb about the face centre, sweeping 270
 * degrees across the range. The user presses a mouse button, moves with the left button held, and
 * releases. Each move turns the pointer position into a clock angle in ConRadToDeg, then into a
 * value in getValueFromDegree. isPassLtoR and isPassRtoL carry state between moves and are cleared
 * on release.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppControl
{
    public class MyKnobButton : Control
    {
        #region 变量
        /// <summary>
        /// The setters of MaxValue and MinValue keep _minValue &lt;= _maxValue and pull _value back
        /// inside the range when a bound moves past it.
        /// </summary>
        float _maxValue = 20;
        float _minValue = 0;
        float _value = 0;
        int _places = 0;
        /// <summary>
        /// Set by OnMouseDown and cleared by OnMouseUp; OnMouseMove only changes the value while
        /// this is true.
        /// </summary>
        bool isKnobRotating = false;
        /// <summary>
        /// Latches that pin the knob to one end while the pointer crosses the 90 degree gap at the
        /// bottom. ConRadToDeg sets them and clears them, and OnMouseUp resets both at the end of a
        /// drag.
        /// </summary>
        bool isPassRtoL = false;
        bool isPassLtoR = false;
        /// <summary>
        /// Alpha 200, so the face and track are partly see-through; OnPaint darkens this colour
        /// with StepColor for the far end of each gradient.
        /// </summary>
        Color _baseColor = Color.FromArgb(200, 193, 227, 247);
        Color _tickColor = Color.Black; //刻度颜色
        Color _trackcolor = Color.FromArgb(200, 193, 227, 247); //轨道颜色
        int _tickStep = 1; //指示多少个间隔画一刻度（小格）,默认为1，每个间隔都画小格
        int _tickFrequency = 5; //指示在多少个小格画一大格，默认为5，每5个小格画一大格
        int _trackWidth = 5; //轨道宽度
        int _tickWidth = 1; //刻度线宽度
        bool _showTick = true; //是否显示刻度
        #endregion

        #region 事件

        [Description("当旋钮的值发生变化时")]
        public new event EventHandler ValueChanged = null;
        #endregion

        #region 构造函数
        public MyKnobButton()
            : base()
        {
            this.SetStyle(ControlStyles.UserPaint
            | ControlStyles.ResizeRedraw | // Redraw on size of control changes.
            ControlStyles.SupportsTransparentBackColor | // Allow "transparent" bitmaps.
            ControlStyles.AllPaintingInWmPaint | // do not send WM_ERASEBACKGROUND message to window.
            ControlStyles.OptimizedDoubleBuffer // double-buffer to minimize flickering
            , true);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 控制轨道的宽度
        /// </summary>
        public int TrackWidth
        {
            get { return _trackWidth; }
            set
            {
                _trackWidth = value;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 控制旋钮的最大值
        /// </summary>
        [Description("最大值")]
        [Category("附加属性")]
        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                // A maximum below the current minimum is silently ignored rather than clamped.
                if (value < _minValue) return;
                _maxValue = value;
                if (_value > _maxValue)
                {
                    _value = _maxValue;
                }
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 控制旋钮的最小值
        /// </summary>
        [Description("最小值")]
        [Category("附加属性")]
        public float MinValue
        {
            get { return _minValue; }
            set
            {
                // A minimum above the current maximum is silently ignored.
                if (value > _maxValue) return;
                _minValue = value;
                if (_value < _minValue)
                {
                    _value = _minValue;
                }
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// 控制旋钮的值
        /// </summary>
        [Description("值")]
        [Category("附加属性")]
        public float Value
        {
            get { return _value; }
            set
            {
                // Out-of-range values are dropped without clamping, so the old value stays.
                if (value >= _minValue && value <= _maxValue)
                {
                    _value = value;
                    this.Invalidate(false);
                }
            }
        }

        [Description("保留小数位")]
        [Category("附加属性")]
        public int Places
        {
            get { return _places; }
            // Only read in OnMouseMove to round dragged values; it does not repaint.
            set { _places = value; }
        }

        /// <summary>
        /// 旋钮的颜色
        /// </summary>
        [Description("旋钮颜色")]
        [Category("附加属性")]
        public Color BaseColor
        {
            set
            {
                this._baseColor = value;
                this.Invalidate(false);
            }
            get
            {
                return _baseColor;
            }
        }

        /// <summary>
        /// 轨道的颜色
        /// </summary>
        [Description("轨道颜色")]
        [Category("附加属性")]
        public Color Trackcolor
        {
            set
            {
                this._trackcolor = value;
                this.Invalidate(false);
            }
            get
            {
                return this._trackcolor;
            }
        }

        /// <summary>
        /// 是否显示刻度
        /// </summary>
        [Description("是否显示刻度")]
        [Category("附加属性")]
        public bool ShowTick
        {
            set
            {
                this._showTick = value;
                this.Invalidate(false);
            }
            get
            {
                return this._showTick;
            }
        }

        /// <summary>
        /// 指示多少个间隔画一刻度（小格）,默认为1，每个间隔都画小格
        /// </summary>
        [Description("指示多少个间隔画一刻度（小格）")]
        [Category("附加属性")]
        public int TickStep
        {
            set
            {
                this._tickStep = value;
                this.Invalidate(false);
            }
            get
            {
                return _tickStep;
            }
        }

        /// <summary>
        /// 指示在多少个小格画一大格，默认为5，每5个小格画一大格
        /// </summary>
        [Description("指示在多少个小格画一大格")]
        [Category("附加属性")]
        public int TickFrequency
        {
            set
            {
                this._tickFrequency = value;
                this.Invalidate(false);
            }
            get
            {
                return _tickFrequency;
            }
        }
        #endregion 属性

        #region overrides

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            //设置控制大小范围
            int min = 60;

            // Keeps the control square with a side of at least 60. For example, 100x50 becomes
            // 60x60 and 100x80 becomes 100x100. Setting Width or Height re-enters this handler,
            // and that pass makes no further change.
            if (this.Width < min || this.Height < min)
            {
                this.Width = min;
            }
            this.Height = this.Width;
        }

        /// <summary>
        /// 重绘事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; //确定指定 Graphics 对象的呈现质量。AntiAlias指定消除锯齿的呈现

            // The span is MaxValue − MinValue, and getValueFromDegree
            // uses the same span, so drawing and dragging agree. The thumb sits at 9 o'clock and
            // is rotated clockwise: -45 puts MinValue at lower left, +225 puts MaxValue at lower
            // right. With a range of 0..20 and value 10: 270*10/20 - 45 = 90, straight up.
            float range = _maxValue - _minValue;
            //计算线对应的角度, +180 -45
            float radioAngle = 270 * (_value - _minValue) / range - 45;

            //* basecolor *
            Color color1 = _baseColor;
            // With alpha 5, StepColor scales each channel to 5 percent. The default base colour
            // (193,227,247) becomes (9,11,12) with the alpha kept at 200.
            Color color2 = StepColor(color1, 5);
            Rectangle rec1 = this.ClientRectangle;
            // Face rectangle, inset from the edge by the track width; it is replaced below when
            // ticks are shown.
            RectangleF rec2 = new RectangleF(_trackWidth,
                                    _trackWidth,
                                    Width - _trackWidth * 2,
                                    Height - _trackWidth * 2);
            // A 10x10 thumb just inside the track at 9 o'clock; the rotation later moves it to the
            // value's angle.
            RectangleF recThumb = new RectangleF(
                _trackWidth + 4,
                Height / 2 - 5,
                10,
                10);
            //指示ClientRectangle的中心点
            PointF middleCenter = new PointF(this.Size.Width / 2, this.Size.Height / 2);

            // The rotation centre mp is taken from this rec2, before the ShowTick branch may
            // replace rec2. With a 60x60 control and trackWidth 5, rec2 is (6,6,48,48) and mp is
            // (30,30).
            rec2.Inflate(-1, -1);
            //中心点坐标
            PointF mp = new PointF(rec2.X + (rec2.Width / 2), rec2.Y + (rec2.Height / 2));

            System.Drawing.Drawing2D.LinearGradientBrush gradientbrush;
            //* 显示刻度时 *
            if (_showTick)
            {
                // When ticks are shown, the ring, face and thumb are all pushed inward by
                // _tickWidth.
                rec1 = new Rectangle(_tickWidth,
                        _tickWidth,
                        Width - _tickWidth * 2,
                        Height - _tickWidth * 2);
                float temp = _tickWidth + _trackWidth;
                rec2 = new RectangleF(temp,
                        temp,
                        Width - temp * 2,
                        Height - temp * 2);
                recThumb = new RectangleF(
                        temp + 4,
                        Height / 2 - 5,
                        10,
                        10);
            }

            // Shrinking by one pixel keeps the outer circle off the control border.
            rec1.Inflate(-1, -1);

            #region TickBack

            // Fills the whole outer disc with the track gradient; the inner fill below covers all
            // but a ring of width _trackWidth.
            using (System.Drawing.Drawing2D.GraphicsPath fp =
                CreatePath(rec1))
            {
                System.Drawing.Drawing2D.LinearGradientBrush
                bl = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rec1,
                    _trackcolor,
                    color2,
                    225f,
                    true);

                //使用指定的画笔填充由 Path 参数指定的区域。（Inherited from Graphics.）
                g.FillPath(bl, fp);
                bl.Dispose();
            }
            // Fill the interior.
            rec1.Inflate(-_trackWidth, -_trackWidth);
            //进行填充
            using (System.Drawing.Drawing2D.GraphicsPath path = CreatePath(rec1))
            {
                // Both ends of this brush are BackColor, so the disc inside the ring is a plain
                // fill that hides the centre of the track disc.
                System.Drawing.Drawing2D.LinearGradientBrush
                bl = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rec1,
                    this.BackColor,
                    this.BackColor,
                    45f,
                    true);

                g.FillPath(bl, path);
                bl.Dispose();
            }

            #endregion

            //创建并初始化梯度形状刷、绘制圆形的背景
            gradientbrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                rec2,
                color1,
                color2,
                45f,
                true);

            // The face is drawn over the ring and background before any transform is applied.
            g.FillEllipse(gradientbrush, rec2);

            //* 角度转换 *
            //平移此 Graphics 对象的坐标系矩阵，方法是对该矩阵附加转换矩阵。
            g.TranslateTransform(mp.X, mp.Y);
            //指定矩阵绕原点顺时针旋转，将结果附加到此 Graphics 对象的转换矩阵上。当 order 参数为 MatrixOrder.Prepend 时，这种旋转将作为前段运算执行。指定的角旋转角度 (以度为单位)
            g.RotateTransform(radioAngle);
            //平移此 Graphics 对象的坐标系矩阵，方法是对该矩阵预置转换矩阵。
            g.TranslateTransform(-mp.X, -mp.Y);

            //画圆形方法
            g.FillEllipse(Brushes.White, recThumb);

            // Undoes the rotation so later drawing on this Graphics is not rotated.
            g.ResetTransform();
            gradientbrush.Dispose();
        }//OnPaint end

        /// <summary>
        /// Draws a new, blank bitmap into bounds through a colour matrix built from level.
        /// </summary>
        void DrawButton(Graphics g, Rectangle bounds, float level)
        {
            //根据级别绘制值。

            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);

            using (System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes())
            {
                //创建颜色矩阵。矩阵的每个元素都是一个实数，这些实数确定颜色的缩放和转换。
                System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();

                // Level -1 keeps the colours and scales alpha to 0.7. Any other level scales red,
                // green and blue by level and keeps alpha.
                if (level == -1)
                {
                    matrix.Matrix00 = 1;
                    matrix.Matrix11 = 1;
                    matrix.Matrix22 = 1;
                    matrix.Matrix33 = 0.7F;
                    matrix.Matrix44 = 1;
                }
                else
                {
                    matrix.Matrix00 = level;
                    matrix.Matrix11 = level;
                    matrix.Matrix22 = level;
                    matrix.Matrix33 = 1;
                    matrix.Matrix44 = 1;
                }
                //设置颜色调整和静态颜色转换的缺省矩阵
                attributes.SetColorMatrix(matrix);
                //为绘制的图像绘制目标矩形，按照指定的位置与大小缩放图像，并应用指定的属性
                g.DrawImage(bitmap,
                            bounds,
                            0,
                            0,
                            bitmap.Width,
                            bitmap.Height,
                            GraphicsUnit.Pixel,
                            attributes);

            }
        }

        //创建颜色
        public Color StepColor(Color clr, int alpha)
        {
            // 100 means no change. Other inputs are clamped to 0..200, and below 100 the colour is
            // blended toward black by alpha/100.
            if (alpha == 100)
                return clr;

            // now copy the value from the color settings
            byte a = clr.A;
            byte r = clr.R;
            byte g = clr.G;
            byte b = clr.B;
            float fr = 0;

            int new_alpha = Math.Min(alpha, 200);//返回两个数中较小的一个
            new_alpha = Math.Max(new_alpha, 0);//返回两个数中较大的一个
            // For inputs at or below 100 this yields a value from -1 to 0, so the else branch
            // below gives a blend factor of 1 + percent, from 0 to 1.
            double percent = (new_alpha - 100) / (double)100;
            //根据条件修改百分比
            if (percent > 100)
            {
                fr = 255;
                percent = 1 - percent;
            }
            else
            {
                fr = 0;
                percent = 1 + percent;
            }
            // Now determine the offset for specified amount. 
            r = (byte)(BlendColour(r, fr, percent));
            g = (byte)(BlendColour(g, fr, percent));
            b = (byte)(BlendColour(b, fr, percent));
            //为 ARGB 值的指定组件创建 Color 结构
            return Color.FromArgb(a, r, g, b);
        }

        public double BlendColour(double fg, double bg, double alpha)
        {
            // Linear blend from bg at alpha 0 to fg at alpha 1, clamped to the 0..255 channel
            // range.
            double result = bg + (alpha * (fg - bg));
            if (result < 0.0) result = 0.0;
            if (result > 255) result = 255;
            return result;
        }

        /// <summary>
        /// 根据矩阵画出轨道
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private System.Drawing.Drawing2D.GraphicsPath CreatePath(Rectangle rect)
        {
            //图像路径段
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            //获得中心点坐标 画回一个圆形
            PointF mp = new PointF(rect.X + (rect.Width / 2f), rect.Y + (rect.Height / 2f));
            //获得宽高的平均值
            int wh = (rect.Width + rect.Height) / 2;
            // Centres a square whose side is the mean of width and height. For rect (1,1,58,58),
            // mp is (30,30) and wh is 58, so the square starts at 30 - 29 = 1.
            rect.X = (int)mp.X - (wh / 2);
            rect.Y = (int)mp.Y - (wh / 2);
            rect.Width = wh;
            rect.Height = wh;

            path.AddEllipse(rect);
            path.CloseFigure(); //关闭曲线

            return path;
        }
        #endregion overrides

        /// <summary>
        /// 根据角度获取值 ,相应的图形 r*cosangle
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        private float getValueFromDegree(double degree)
        {
            // Takes a clock angle from ConRadToDeg, measured clockwise from 12 o'clock. It
            // re-bases the angle to start at 7:30, so 225 maps to 0 and 135 maps to 270.
            float value = 0f;
            if (degree >= 225)//-135
            {
                degree -= 225;
            }
            else
            {
                degree += 135;
            }
            // The 270 degree sweep is scaled onto the range. For 0..20, clock angle 0 (12 o'clock)
            // gives 135 * 20 / 270 = 10, which matches the upright thumb OnPaint draws for 10.
            value = (float)(degree * (MaxValue - MinValue)) / 270;//减去最小边界
            value += MinValue; //杠杆旋钮的范围
            if (value > MaxValue) value = MaxValue;
            if (value < MinValue) value = MinValue;

            return value;
        }

        /// <summary>
        /// 转换弧度给二维的坐标,坐标变换rotate
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        private float ConRadToDeg(double radians)
        {
            //弧度转角度
            float degree = (float)(57.29577951308232 * radians);
            // degree is the pointer's clock angle, from -90 to 270. Shifting it the same way as
            // getValueFromDegree gives modifiedDegree, running clockwise from 7:30. On that scale,
            // 0..45 is 7:30 to 9 o'clock, 225..270 is 3 to 4:30, and above 270 is the bottom gap.
            float modifiedDegree = 0;

            if (degree >= 225)//90+135
            {
                modifiedDegree = degree - 225;
            }
            else
            {
                modifiedDegree = degree + 135;
            }

            // Entering the first 45 degrees near the minimum end releases the minimum latch.
            // Entering the last 45 degrees near the maximum end releases the maximum latch.
            if (modifiedDegree >= 0 && modifiedDegree <= 45)
            {
                isPassLtoR = false;
            }

            if (modifiedDegree >= 225 && modifiedDegree <= 270)
            {
                isPassRtoL = false;
            }

            // A set latch wins over the pointer's position. 225 maps to MinValue and 135 to
            // MaxValue in getValueFromDegree. Outside the gap with no latch, the raw clock angle
            // is returned.
            if (isPassLtoR)
            {
                return 225;
            }
            else if (isPassRtoL)
            {
                return 135;
            }
            else if (modifiedDegree > 270 && modifiedDegree < 360)
            {
                // In the gap, the pointer snaps to the nearer end and latches there. For example,
                // modifiedDegree 350 is 10 from 360 and 80 from 270, so it pins to the minimum.
                if (Math.Abs(360 - modifiedDegree) <= Math.Abs(270 - modifiedDegree))
                {
                    isPassLtoR = true;
                    return 225;
                }
                else
                {
                    isPassRtoL = true;
                    return 135;
                }
            }
            else return degree;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (isKnobRotating)
                {
                    Cursor = Cursors.Hand;
                    // atan2 gives a counter-clockwise angle from 3 o'clock with y pointing up;
                    // PI/2 minus it turns that into a clockwise angle from 12 o'clock.
                    Point mPt = new Point(e.X, e.Y);
                    // cal. angle.
                    double dtheta = Math.Atan2(this.Height / 2 - mPt.Y, mPt.X - this.Width / 2);
                    // get place.
                    string temp = "0.".PadRight(_places + 2, '0');
                    // The value is rounded by formatting it with a "0." pattern padded to _places
                    // zeros and parsing it back. With _places 2, 10.456 becomes "10.46" and then
                    // 10.46.
                    float value = getValueFromDegree(ConRadToDeg(Math.PI / 2 - dtheta));
                    // reset value.
                    Value = (float)Convert.ToDecimal(value.ToString(temp));
                    Invalidate(false);
                }
                // Raised on each move with the left button held, even when no drag is under way.
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, null);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Cursor = Cursors.Default;
            // Clearing both latches here means the next drag starts unpinned.
            isKnobRotating = false;
            isPassLtoR = false;
            isPassRtoL = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any mouse button starts a drag, but OnMouseMove only acts while the left button is
            // down.
            isKnobRotating = true;
            Cursor = Cursors.Hand;
            base.OnMouseDown(e);
        }
    }

}

/*
 * Draws a horizontal level meter as a bar of three zones: the left zone spans all but the last two
 * grid cells, and the middle and right zones take one cell each. Each zone has a bright colour for
 * its lit part and a dark colour for the rest, and grid lines split the bar into StepCount cells.
 * Every property setter invalidates the control. OnPaint maps Value from MinValue..MaxValue onto
 * the width, fills the zones into a cached bitmap and draws that bitmap in one call. DrawLevel
 * lays out the same bar through a GDI memory DC and copies it with BitBlt onto a Graphics from
 * CreateGraphics.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AppControl
{
    /// <summary>
    /// 水平方向的能量值显示控件
    /// 改进：添加双buffer 消除刷新的时候的闪烁现象
    /// </summary>
    public class MyHorizontalLevel : PictureBox
    {
        #region gdi32.dll

        /// <summary>
        /// 从特定的设备场景到场景里拷贝一个象素矩阵
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool BitBlt(
              IntPtr hdcDest, // 目标设备的句柄
              int nXDest,  // 目标对象的左上角的X坐标
              int nYDest,  // 目标对象的左上角的Y坐标
              int nWidth,  // 目标对象的矩形的宽度
              int nHeight, // 目标对象的矩形的长度
              IntPtr hdcSrc,  // 源设备的句柄
              int nXSrc,   // 源对象的左上角的X坐标
              int nYSrc,   // 源对象的左上角的Y坐标
              int dwRop   // 光栅的操作值
        );

        /// <summary>
        /// 创建一个与指定设备兼容的内存设备上下文环境（DC）
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(
              IntPtr hdc // handle to DC
        );

        /// <summary>
        /// 选择一对象到指定的设备上下文环境中，该新对象替换先前的相同类型的对象
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(
              IntPtr hdc,  // 设备场景句柄
              IntPtr hbitmap  // GDI对象句柄 
        );

        /// <summary>
        /// 删除指定的设备上下文环境（DC）
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteDC(
              IntPtr hDc //设备场景句柄 
        );

        /// <summary>
        /// 删除一个逻辑笔、画笔、字体、位图、区域或者调色板，释放所有与该对象有关的系统资源，在对象被删除之后，指定的句柄也就失效了
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(
              IntPtr bmp  // 逻辑对象的句柄
        );

        #endregion

        #region clousors

        /// <summary>
        /// These four handles serve only DrawLevel: ClientDC wraps the control's window, hdc is its
        /// raw device context, memdc is a memory DC compatible with it, and memDC draws into memdc
        /// with GDI+.
        /// </summary>
        Graphics ClientDC;
        Graphics memDC;
        IntPtr hdc;     // 拷贝源设备句柄 
        IntPtr memdc;   // 拷贝目标设备句柄 
        /// <summary>
        /// Offscreen frame for OnPaint; it is kept across paints and rebuilt together with grpBuff
        /// when the control's Width or Height no longer match it.
        /// </summary>
        private Bitmap bmpBuff = null;  // 拷贝使用的DC
        private Graphics grpBuff = null;

        #endregion

        #region 变量

        /// <summary>
        /// 变量：最高值
        /// </summary>
        private float _maxValue = 0;

        /// <summary>
        /// 变量：最小值
        /// </summary>
        private float _minValue = -80;

        /// <summary>
        /// 变量：当前值
        /// </summary>
        private float _value = -30;

        /// <summary>
        /// 变量：值最高时右边区域的深颜色
        /// </summary>
        private Color _rightDark = Color.FromArgb(127, 32, 32);

        /// <summary>
        /// 变量：值最高时右边区域的亮颜色
        /// </summary>
        private Color _rightBright = Color.Red;

        /// <summary>
        /// 变量：值最高时中间区域的深颜色
        /// </summary>
        private Color _midDark = Color.FromArgb(127, 127, 0);

        /// <summary>
        /// 变量：值最高时中间区域的亮颜色
        /// </summary>
        private Color _midBright = Color.Yellow;

        /// <summary>
        /// 变量：值最低时左边区域的暗颜色
        /// </summary>
        private Color _leftDark = Color.FromArgb(0, 127, 0);

        /// <summary>
        /// 变量：值最低时左边区域的亮颜色
        /// </summary>
        private Color _leftBright = Color.FromArgb(65, 222, 48);

        /// <summary>
        /// 变量：线的颜色
        /// </summary>
        private Color _lineColor = Color.FromArgb(32, 52, 85);

        /// <summary>
        /// 变量：水平方向区域数目
        /// </summary>
        private int _stepCount = 12;

        /// <summary>
        /// 变量：水平方向格子分割线宽度
        /// </summary>
        private float _splitWidth = 4;

        #endregion
        public MyHorizontalLevel()
            : base()
        {
            // 设置反闪烁
            this.SetStyle(ControlStyles.UserPaint, true);
            // UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint with no separate
            // background erase, and OptimizedDoubleBuffer has each paint composed off screen;
            // UpdateStyles applies the flags to the existing window.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();

            //默认宽高
            this.Width = 250;
            // With the default 12 steps, this width gives cells 250 / 12 ≈ 20.83 pixels wide.
            this.Height = 20;

        }

        #region 属性

        /// <summary>
        /// 属性：线的颜色
        /// </summary>
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // Invalidate(false) repaints this control without its children; the change shows
                // on the next OnPaint.
                Invalidate(false);
            }
        }

        /// <summary>
        /// 属性：最高值
        /// </summary>
        [DefaultValue(0), Description("最高值"), Category("附加属性")]
        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                // Moving either bound does not clamp _value again; if a bound passes the current
                // value, OnPaint computes a lit length below 0 or above the full width.
                _maxValue = value;
                Invalidate(false);
            }
        }

        /// <summary>
        /// 属性：最小值
        /// </summary>
        [DefaultValue(-80), Description("最小值"), Category("附加属性")]
        public float MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Invalidate(false);
            }
        }

        /// <summary>
        /// 属性：值
        /// </summary>
        [DefaultValue(-10), Description("当前值"), Category("附加属性")]
        public float Value
        {
            get { return _value; }
            set
            {
                // An equal value returns before any repaint. Other values are clamped to the
                // bounds in force at this moment: with -80..0, setting 5 stores 0 and setting -100
                // stores -80.
                if (value == _value) return;
                if (value < _minValue)
                    _value = _minValue;
                else if (value > _maxValue)
                    _value = _maxValue;
                else
                    _value = value;
                Invalidate(false);
            }
        }

        /// <summary>
        /// 属性：水平方向区域数目
        /// </summary>
        [DefaultValue(12), Description("指示控件显示多少个格子"), Category("附加属性")]
        public int StepCount
        {
            get { return _stepCount; }
            set
            {
                // Sets both the cell count and the cell width that sizes the middle and right
                // zones; it is used as a float divisor, so 0 makes the cell width infinite.
                _stepCount = value;
                Invalidate(false);
            }
        }

        /// <summary>
        /// 属性：分割线宽度
        /// </summary>
        [ Description("分割线宽度"), Category("附加属性")]
        public float SplitWidth
        {
            get { return _splitWidth; }
            set
            {
                // Pen width for each grid line; the line is centred on the cell boundary.
                _splitWidth = value;
                Invalidate(false);
            }
        }

        /// <summary>
        /// 使用拷贝DC技术，保证在改变数据时不闪烁
        /// </summary>
        private void DrawLevel()
        {
            // The bar is drawn into a GDI bitmap selected into a memory DC and copied to the
            // window in one BitBlt; the zone arithmetic matches OnPaint.
            Bitmap temp = new Bitmap(this.Width, this.Height);
            ClientDC = this.CreateGraphics();
            // 拷贝操作区域
            RectangleF bmpRect = new RectangleF(this.ClientRectangle.X,
                this.ClientRectangle.Y,
                this.ClientRectangle.Width,
                this.ClientRectangle.Height
                );

            // 设置显示区域
            ClientDC.SetClip(bmpRect);

            // 做拷贝工作 
            hdc = ClientDC.GetHdc();
            // memdc has the window DC's format so BitBlt can copy between the two; memDC draws on
            // the GDI bitmap that GetHbitmap makes from temp, not on temp itself.
            memdc = CreateCompatibleDC(hdc);
            SelectObject(memdc, temp.GetHbitmap());
            memDC = Graphics.FromHdc(memdc);

            // 计算每小格宽度
            float unitWidth = bmpRect.Width / _stepCount;

            // 设置显示区域
            RectangleF vLeftRect = new RectangleF(bmpRect.X,
                bmpRect.Y,
                bmpRect.Width - unitWidth * 2,
                bmpRect.Height
                );

            RectangleF vMidRect = new RectangleF(vLeftRect.Right,
                bmpRect.Y,
                unitWidth,
                bmpRect.Height
                );

            RectangleF vRightRect = new RectangleF(vMidRect.Right,
                bmpRect.Y,
                unitWidth,
                bmpRect.Height
                );

            // 计算前置区域大小
            float lightSize = (_value - _minValue) / (_maxValue - _minValue) * bmpRect.Width;

            // 绘制左、中、右三部分
            if (lightSize <= bmpRect.Width - unitWidth * 2) // 仅仅点亮左边
            {
                RectangleF vLightDraw = new RectangleF(bmpRect.X, bmpRect.Y,
                    lightSize, bmpRect.Height);

                RectangleF vDarkDraw = new RectangleF(vLightDraw.Right, bmpRect.Y,
                    bmpRect.Width - unitWidth * 2 - lightSize, bmpRect.Height);

                // 左边两部分
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    memDC.FillRectangle(Drawer, vLightDraw);
                }
                using (Brush Drawer = new SolidBrush(_leftDark))
                {
                    memDC.FillRectangle(Drawer, vDarkDraw);
                }

                // middle
                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    memDC.FillRectangle(Drawer, vMidRect);
                }

                // right
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    memDC.FillRectangle(Drawer, vRightRect);
                }
            }
            else if (lightSize <= bmpRect.Width - unitWidth) // 点亮左边一部分还有中间
            {
                // left
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    memDC.FillRectangle(Drawer, vLeftRect);
                }

                RectangleF vMidRectSmall = new RectangleF(vLeftRect.Right,
                    bmpRect.Y,
                    lightSize - vLeftRect.Width,
                    bmpRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    memDC.FillRectangle(Drawer, vMidRectSmall);
                }

                RectangleF vMidRectDark = new RectangleF(vMidRectSmall.Right,
                    bmpRect.Y,
                    bmpRect.Width - unitWidth - lightSize,
                    bmpRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    memDC.FillRectangle(Drawer, vMidRectDark);
                }

                // right
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    memDC.FillRectangle(Drawer, vRightRect);
                }
            }
            else if (lightSize <= bmpRect.Width) // 点亮第一个和中间
            {
                // left and middle
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    memDC.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    memDC.FillRectangle(Drawer, vMidRect);
                }

                // right
                RectangleF vMidRectSmall = new RectangleF(vMidRect.Right,
                    bmpRect.Y,
                    lightSize - (bmpRect.Width - unitWidth * 2) - unitWidth,
                    bmpRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_rightBright))
                {
                    memDC.FillRectangle(Drawer, vMidRectSmall);
                }

                RectangleF vMidRectDark = new RectangleF(vMidRectSmall.Right,
                    bmpRect.Y,
                    bmpRect.Width - lightSize,
                    bmpRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    memDC.FillRectangle(Drawer, vMidRectDark);
                }
            }
            else if (lightSize > bmpRect.Width) // 点亮所有的
            {
                // left middle right
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    memDC.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    memDC.FillRectangle(Drawer, vMidRect);
                }

                using (Brush Drawer = new SolidBrush(_rightBright))
                {
                    memDC.FillRectangle(Drawer, vRightRect);
                }
            }
            else
            {
                // left middle right
                using (Brush Drawer = new SolidBrush(_leftDark))
                {
                    memDC.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    memDC.FillRectangle(Drawer, vMidRect);
                }

                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    memDC.FillRectangle(Drawer, vRightRect);
                }
            }

            // 划线格子
            for (int i = 0; i <= _stepCount; i++)
            {
                bmpRect.Inflate(0, 1f);
                memDC.DrawLine(new Pen(_lineColor, _splitWidth), i * unitWidth, bmpRect.Y, i * unitWidth, bmpRect.Height);
            }

            // 复制bmp到当前DC
            BitBlt(hdc, 0, 0, this.Width, this.Height, memdc, 0, 0, 0x00CC0020);

            // ReleaseHdc comes after BitBlt because hdc is the copy target; while the HDC is held,
            // ClientDC cannot be used for GDI+ drawing.
            ClientDC.ReleaseHdc(hdc);
            DeleteDC(memdc);
            // 删除所创建的位图
            DeleteObject(temp.GetHbitmap());
            temp.Dispose();
        }

        #endregion

        /// <summary>
        /// The whole bar is built in bmpBuff and reaches the screen as a single image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Whatever the PictureBox itself draws, such as its Image, is painted before bmpBuff
            // is drawn over it.
            base.OnPaint(pe);

            Graphics g = pe.Graphics;
            if (bmpBuff != null)
            {
                // After a resize the cached buffer has the wrong size; grpBuff is disposed before
                // the bitmap it draws on, and both are rebuilt below.
                if (bmpBuff.Width != this.Width || bmpBuff.Height != this.Height)
                {
                    grpBuff.Dispose();
                    bmpBuff.Dispose();
                    bmpBuff = null;
                }
            }

            if (bmpBuff == null)
            {
                bmpBuff = new Bitmap(this.Width, this.Height);
                grpBuff = Graphics.FromImage(bmpBuff);
            }

            // Removes the previous frame before redrawing.
            grpBuff.Clear(Color.Transparent);

            // 显示区域
            RectangleF vRect = new RectangleF(this.ClientRectangle.X,
                this.ClientRectangle.Y,
                this.ClientRectangle.Width,
                this.ClientRectangle.Height
                );

            // 计算每小格宽度
            float unitWidth = vRect.Width / _stepCount;

            // 设置显示区域
            RectangleF vLeftRect = new RectangleF(vRect.X,
                vRect.Y,
                vRect.Width - unitWidth * 2,
                vRect.Height
                );

            // At 250 pixels and 12 steps the left zone runs 0 to 208.33, the middle 208.33 to
            // 229.17 and the right 229.17 to 250.
            RectangleF vMidRect = new RectangleF(vLeftRect.Right,
                vRect.Y,
                unitWidth,
                vRect.Height
                );

            RectangleF vRightRect = new RectangleF(vMidRect.Right,
                vRect.Y,
                unitWidth,
                vRect.Height
                );

            // 计算前置区域大小
            float lightSize = (_value - _minValue) / (_maxValue - _minValue) * vRect.Width;

            // 绘制左、中、右三部分
            if (lightSize <= vRect.Width - unitWidth * 2) // 仅仅点亮左边
            {
                // lightSize maps _value linearly onto 0..Width. With the defaults -80..0, a value
                // of -30 gives 50 / 80 × 250 = 156.25, so bright green covers 0 to 156.25 and dark
                // green 156.25 to 208.33, and the middle and right zones stay dark.
                RectangleF vLightDraw = new RectangleF(vRect.X, vRect.Y,
                    lightSize, vRect.Height);

                RectangleF vDarkDraw = new RectangleF(vLightDraw.Right, vRect.Y,
                    vRect.Width - unitWidth * 2 - lightSize, vRect.Height);

                // 左边两部分
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    grpBuff.FillRectangle(Drawer, vLightDraw);
                }
                using (Brush Drawer = new SolidBrush(_leftDark))
                {
                    grpBuff.FillRectangle(Drawer, vDarkDraw);
                }

                // middle
                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    grpBuff.FillRectangle(Drawer, vMidRect);
                }

                // right
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    grpBuff.FillRectangle(Drawer, vRightRect);
                }
            }
            else if (lightSize <= vRect.Width - unitWidth) // 点亮左边一部分还有中间
            {
                // left
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    grpBuff.FillRectangle(Drawer, vLeftRect);
                }

                // A value of -12 gives 68 / 80 × 250 = 212.5: the left zone is all bright, bright
                // yellow covers 208.33 to 212.5 (4.17 px), and dark yellow fills the rest up to
                // 229.17.
                RectangleF vMidRectSmall = new RectangleF(vLeftRect.Right,
                    vRect.Y,
                    lightSize - vLeftRect.Width,
                    vRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    grpBuff.FillRectangle(Drawer, vMidRectSmall);
                }

                RectangleF vMidRectDark = new RectangleF(vMidRectSmall.Right,
                    vRect.Y,
                    vRect.Width - unitWidth - lightSize,
                    vRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    grpBuff.FillRectangle(Drawer, vMidRectDark);
                }

                // right
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    grpBuff.FillRectangle(Drawer, vRightRect);
                }
            }
            else if (lightSize <= vRect.Width) // 点亮第一个和中间
            {
                // left and middle
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    grpBuff.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    grpBuff.FillRectangle(Drawer, vMidRect);
                }

                // right
                RectangleF vMidRectSmall = new RectangleF(vMidRect.Right,
                    vRect.Y,
                    lightSize - (vRect.Width - unitWidth * 2) - unitWidth,
                    vRect.Height
                    );
                // A value of -3 gives 77 / 80 × 250 = 240.625: the bright red strip starts at
                // 229.17 and is 240.625 − 208.33 − 20.83 = 11.46 px wide, and dark red fills the
                // last 9.375 px.
                using (Brush Drawer = new SolidBrush(_rightBright))
                {
                    grpBuff.FillRectangle(Drawer, vMidRectSmall);
                }

                RectangleF vMidRectDark = new RectangleF(vMidRectSmall.Right,
                    vRect.Y,
                    vRect.Width - lightSize,
                    vRect.Height
                    );
                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    grpBuff.FillRectangle(Drawer, vMidRectDark);
                }
            }
            else if (lightSize > vRect.Width) // 点亮所有的
            {
                // left middle right
                using (Brush Drawer = new SolidBrush(_leftBright))
                {
                    // This case needs lightSize above the width. The Value setter's clamp rules
                    // that out unless a bound moved later, or MaxValue equals MinValue with _value
                    // above them, which divides a positive number by zero and gives positive
                    // infinity.
                    grpBuff.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midBright))
                {
                    grpBuff.FillRectangle(Drawer, vMidRect);
                }

                using (Brush Drawer = new SolidBrush(_rightBright))
                {
                    grpBuff.FillRectangle(Drawer, vRightRect);
                }
            }
            else
            {
                // left middle right
                using (Brush Drawer = new SolidBrush(_leftDark))
                {
                    // The four tests above cover every real lightSize, so only NaN lands here:
                    // MaxValue equal to MinValue with _value equal to both gives 0 / 0, and the
                    // whole bar is drawn dark.
                    grpBuff.FillRectangle(Drawer, vLeftRect);
                }

                using (Brush Drawer = new SolidBrush(_midDark))
                {
                    grpBuff.FillRectangle(Drawer, vMidRect);
                }

                using (Brush Drawer = new SolidBrush(_rightDark))
                {
                    grpBuff.FillRectangle(Drawer, vRightRect);
                }
            }

            // 划线格子
            for (int i = 0; i <= _stepCount; i++)
            {
                // Inflate moves vRect.Y up by 1 and grows Height by 2 on each pass, so line i runs
                // from y = −(i + 1) to y = Height + 2(i + 1), past both edges; at height 20 the
                // first line spans −1 to 22. Of the StepCount + 1 lines, the first and last sit on
                // the control's edges, so only half their pen width shows.
                vRect.Inflate(0, 1f);
                grpBuff.DrawLine(new Pen(_lineColor, _splitWidth), i * unitWidth, vRect.Y, i * unitWidth, vRect.Height);
            }

            // At the origin and at full size, the buffer covers the whole client area.
            g.DrawImage(bmpBuff, 0, 0);
        }
    }
}

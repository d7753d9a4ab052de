/*
 * Draws an interactive compressor transfer graph on a square grid whose axes both run in dB from
 * MinValue to MaxValue, and lets the user drag two handles to set the threshold and the ratio.
 * Inlit derives the grid geometry from the control width and then calls drawCurve, which turns
 * threshold and ratio into three curve points and moves the handles onto them. OnPaint only
 * renders those cached points, plus a soft-knee arc from DrawArc. Mouse down picks a handle and
 * stores a drag anchor; mouse move converts the pixel movement back to dB, updates threshold or
 * ratio and raises an event. Label texts can be read and replaced as "key|text" pairs joined by
 * ';'.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
namespace AppControl
{
    /// <summary>
    /// Implements IText through GetLableText and SetLableText, which expose the three entries of
    /// _textList.
    /// </summary>
    public class MyCompRatio : Control, IText
    {
        /// <summary>
        /// 鼠标拖动触发的事件
        /// </summary>
        [Description("鼠标拖动紫色（启动电平）控点时触发"), Category("附加属性")]
        public event EventHandler ButtonThdMoved = null;
        /// <summary>
        /// Raised from OnMouseMove on every move step while the ratio handle is dragged, after
        /// _ratio and the handle positions are updated; the sender is the control and the argument
        /// is the MouseEventArgs of that move.
        /// </summary>
        [Description("鼠标拖动红色（压缩比）控点时触发"), Category("附加属性")]
        public event EventHandler ButtonRateMoved = null;

        #region 定义变量
        /// <summary>
        /// Drag anchor: the mouse position at the last mouse down on a handle or the last processed
        /// move, so each move applies only the delta since then.
        /// </summary>
        private PointF p;
        /// <summary>
        /// Curve vertices filled by Inlit and drawCurve: [0] the bottom-left grid corner, [1] the
        /// threshold point on the diagonal, [2] the curve end on the right grid edge.
        /// </summary>
        private PointF[] points;
        /// <summary>
        /// Corners of the translucent shaded area: bottom-left, bottom-right, the curve end point,
        /// and the left edge at the curve end's height.
        /// </summary>
        private PointF[] Start_EndPoints;
        /// <summary>
        /// 文本列表
        /// </summary>
        Dictionary<string, string> _textList = new Dictionary<string, string>();
        /// <summary>
        /// 控点字典列表
        /// </summary>
        Dictionary<string, CpRItem> BtnList = new Dictionary<string, CpRItem>();
        /// <summary>
        /// 控点按下事件
        /// </summary>
        bool _isBtnDown = false;
        /// <summary>
        /// 表格左边空白区域宽度
        /// </summary>
        float _tableLeft = 25;
        /// <summary>
        /// 表格右边空白区域宽度
        /// </summary>
        float _tableRight = 15;
        /// <summary>
        /// 表格上边空白区域宽度
        /// </summary>
        float _tableTop = 20;
        /// <summary>
        /// 表格的步距
        /// </summary>
        float step = 14;
        /// <summary>
        ///  主表格的宽度和高度
        /// </summary>
        float pWidth = 140;
        /// <summary>
        /// Inlit overwrites both with Width minus the left and right margins, so the grid is always
        /// square; 140 matches the minimum width of 180 with the default margins 25 and 15.
        /// </summary>
        float pHeight = 140;
        /// <summary>
        /// Number of whole SteptValue blocks between MinValue and MaxValue, set by Inlit, e.g. (21
        /// - -90) / 15 = 7.
        /// </summary>
        int row = 0;
        /// <summary>
        /// Leftover height at the top of the grid that is less than one step, so the whole blocks
        /// line up from the bottom; with the defaults 140 - 7 * 18.92 ≈ 7.57 pixels.
        /// </summary>
        float offsetvalue = 0;
        /// <summary>
        /// 图纵坐标的最大关系值
        /// </summary>
        int _maxValue = 21;//dB
        /// <summary>
        /// 图纵坐标的最小关系值
        /// </summary>
        int _minValue = -90;//dB
        /// <summary>
        /// 输入的最大值
        /// </summary>
        int _inMaxValue = 21;//dB
        /// <summary>
        /// 输入的最小值
        /// </summary>
        int _inMinValue = -90;//dB
        /// <summary>
        /// 压缩比的最小值
        /// </summary>
        float _minRate = 1;
        /// <summary>
        /// 压缩比的最大值
        /// </summary>
        float _maxRate = 60;
        /// <summary>
        /// 每格的差值
        /// </summary>
        int _steptValue = 15;
        /// <summary>
        /// 启动电平
        /// </summary>
        float _threshold = -90;//dB
        /// <summary>
        /// 压缩比
        /// </summary>
        float _ratio = 1;

        /// <summary>
        /// 旁通按下
        /// </summary>
        bool _byPass = false;

       /// <summary>
       /// Slope of the line below the threshold, used only by DrawArc; 1 means output follows
       /// input.
       /// </summary>
       float _rexPd = 1;//扩展比;

       /// <summary>
       /// Width of the soft knee used by DrawArc; 0 suppresses the arc and its labels.
       /// </summary>
       float _knee = 0;//深度，即软拐点值(Knee)；
        /// <summary>
        /// 通道名称，用于多区域同时压缩界面
        /// </summary>
        string _channelName = "";

        /// <summary>
        /// 控点大小
        /// </summary>
        int _btnWidth = 10;
        /// <summary>
        /// 控点颜色
        /// </summary>
        Color _btnColor = Color.FromArgb(199, 210, 216);
        /// <summary>
        /// 线条颜的色
        /// </summary>
        Color _lineColor = Color.Green;
        /// <summary>
        /// 刻度颜色
        /// </summary>
        Color _tickColor = Color.Yellow;
        /// <summary>
        /// 控点选中颜色
        /// </summary>
        Color _activeBtnColor = Color.Yellow;
        /// <summary>
        /// 曲线颜色
        /// </summary>
        Color _curveColor = Color.FromArgb(255, 25, 172, 255);
        /// <summary>
        /// 刻度字体
        /// </summary>
        Font _tickFont = new Font(SystemFonts.DefaultFont.Name, 8);
        /// <summary>
        /// 控点字体
        /// </summary>
        Font _btnFont = new Font(SystemFonts.DefaultFont.Name, 10);
        /// <summary>
        /// 是否显示值文本
        /// </summary>
        bool _drawValueText = true;
        /// <summary>
        ///是否显示压缩比值和文本 
        /// </summary>
        bool _drawRatio = true;
        #endregion
        #region 公开属性
        
        #region 图表属性
        #region 布局属性
        /// <summary>
        /// 表格左边空白区域宽度
        /// </summary>
        public float TableLeft
        {
            get
            {
                return _tableLeft;
            }
            set
            {
                if (_tableLeft == value) return;
                // The margin setters only repaint; pWidth, the grid step and the handle rectangles
                // keep their old values until Inlit runs again through a resize or a setter that
                // calls it.
                _tableLeft = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格右边空白区域宽度
        /// </summary>
        public float TableRight
        {
            get
            {
                return _tableRight;
            }
            set
            {
                if (_tableRight == value) return;
                _tableRight = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 表格上边空白区域宽度
        /// </summary>
        public float TableTop
        {
            get
            {
                return _tableTop;
            }
            set
            {
                if (_tableTop == value) return;
                _tableTop = value;
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// 图纵坐标的最大关系值
        /// </summary>
        [Description("刻度最大值"), Category("附加属性")]
        public int MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue == value) return;
                // Inlit rebuilds the grid for the new range and re-runs drawCurve; the current
                // threshold is kept even if it now lies outside the range.
                _maxValue = value;
                Inlit();
                Invalidate();
            }
        }
        /// <summary>
        /// 图纵坐标的最小关系值
        /// </summary>
        [Description("刻度最小值"), Category("附加属性")]
        public int MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue == value) return;
                _minValue = value;
                // Moving the lower bound also resets the threshold to it, so the threshold point
                // starts at the bottom-left grid corner once Inlit redraws the curve.
                _threshold = _minValue;
                Inlit();
                Invalidate();
            }
        }
        /// <summary>
        /// 输入的最大值
        /// </summary>
        [Description("输入最大值"), Category("附加属性")]
        public int InMaxValue
        {
            get
            {
                return _inMaxValue;
            }
            set
            {
                if (value == _inMaxValue) return;
                // The input limits are clipped to the axis range; the early return compares the
                // requested value, so setting 30 twice with MaxValue 21 stores 21 both times.
                if (value > _maxValue)
                {
                    _inMaxValue = _maxValue;
                }
                else
                {
                    _inMaxValue = value;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// 输入的最小值
        /// </summary>
        [Description("输入最小值"), Category("附加属性")]
        public int InMinValue
        {
            get
            {
                return _inMinValue;
            }
            set
            {
                if (value == _inMinValue) return;
                // Clipped to MinValue; this limit bounds how far down the threshold handle can be
                // dragged.
                if (value < _minValue)
                {
                    _inMinValue = _minValue;
                }
                else
                {
                    _inMinValue = value;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// 压缩比的最小值
        /// </summary>
        [Description("压缩比最小值"), Category("附加属性")]
        public float MinRate
        {
            get { return _minRate; }
            // Neither rate limit repaints; MaxRate is read by the ratio drag in OnMouseMove to cap
            // the ratio.
            set { _minRate = value; }
        }
        /// <summary>
        /// 压缩比的最大值
        /// </summary>
        [Description("压缩比最大值"), Category("附加属性")]
        public float MaxRate
        {
            get
            {
                return _maxRate;
            }
            set { _maxRate = value; }
        }
        /// <summary>
        /// 每格的差值
        /// </summary>
        [Description("步进值"), Category("附加属性")]
        public int SteptValue
        {
            get
            {
                return _steptValue;
            }
            set
            {
                // Inlit divides by this value as an integer, so it must be non-zero; it sets both
                // the grid spacing and the tick label values.
                _steptValue = value;
                Inlit();
                Invalidate();
            }
        }
        /// <summary>
        /// 启动电平
        /// </summary>
        [Description("启动电平"), Category("附加属性")]
        public float Threshold
        {
            // The getter rounds to whole dB through a string, e.g. -30.6 becomes -31, while the
            // stored _threshold keeps its fraction.
            get {float v= (float)Convert.ToDecimal(_threshold.ToString("0"));
            return v; }
            set
            {
                // The value is stored as given; the input limits are applied only while dragging.
                // drawCurve moves the threshold handle to the new point.
                _threshold = value;
                drawCurve(BtnList["Thd"], _threshold, _ratio);
                Invalidate();
            }
        }
        /// <summary>
        /// 压缩比
        /// </summary>
        [Description("压缩比"), Category("附加属性")]
        public float Ratio
        {
            // Rounds to one decimal through a string formatted and parsed with the current
            // culture, e.g. 3.96 becomes 4.0.
            get {float v= (float)Convert.ToDecimal(_ratio.ToString("0.0"));
            return v;
            }
            set
            {
                _ratio = value;
                // drawCurve places its item at the threshold point and then places the Rate entry
                // at the curve end, so passing the Rate entry here leaves the threshold handle
                // where it was and puts Rate at the end point.
                drawCurve(BtnList["Rate"], _threshold, _ratio);
                Invalidate();
            }
        }
        /// <summary>
        /// 旁通开关
        /// </summary>
        [Description("旁通"), Category("附加属性")]
        public bool Bypass
        {
            get
            {
                return _byPass;
            }
            set
            {
                // When set, OnPaint overlays a large OFF text on the grid; the curve and handles
                // are still drawn.
                _byPass = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 扩展比
        /// </summary>
        [Description("扩展比"), Category("附加属性")]
        public float RexPd
        {
            get
            {
                return _rexPd;
            }
            set
            {
                _rexPd = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 深度，即软拐点值(Knee)
        /// </summary>
        [Description("深度，即软拐点值(Knee)"), Category("附加属性")]
        public float Knee
        {
            get
            {
                return _knee;
            }
            set
            {
                // Only DrawArc reads this; a value of 0 hides the knee arc.
                _knee = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 通道名称
        /// </summary>
        [Description("通道名称"), Category("附加属性")]
        public string ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                _channelName = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 控点大小
        /// </summary>
        [Description("控点大小"), Category("附加属性")]
        public int BtnWidt
        {
            get
            {
                return _btnWidth;
            }
            set
            {
                if (_btnWidth == value) return;
                _btnWidth = value;
                // Inlit rebuilds the handle rectangles with the new size around the current curve
                // points.
                Inlit();
                Invalidate();
            }
        }
        /// <summary>
        /// 控点颜色
        /// </summary>
        [Description("控点颜色"), Category("附加属性")]
        public Color BtnColor
        {
            get { return _btnColor; }
            set
            {
                if (_btnColor == value) return;
                _btnColor = value;
                // Both handles share this base color; DrawOneItem derives the fill and outline
                // alphas from it.
                foreach (string key in BtnList.Keys)
                {
                    BtnList[key].BackColor = _btnColor;
                }
                Invalidate();
            }
        }


        /// <summary>
        /// 线条颜色
        /// </summary>
        [Description("线条颜色"), Category("附加属性")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                if (_lineColor == value) return;
                _lineColor = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 刻度颜色
        /// </summary>
        [Description("刻度颜色"), Category("附加属性")]
        public Color TickColor
        {
            get
            {
                return _tickColor;
            }
            set
            {
                if (_tickColor == value) return;
                _tickColor = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// 控点选中颜色
        /// </summary>
        [Description("选中控点颜色"), Category("附加属性")]
        public Color ActiveBtnColor
        {
            get
            {
                return _activeBtnColor;
            }
            set
            {
                if (_activeBtnColor == value) return;
                _activeBtnColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 曲线颜色
        /// </summary>
        [Description("曲线颜色"), Category("附加属性")]
        public Color CurveColor
        {
            get
            {
                return _curveColor;
            }
            set
            {
                if (_curveColor == value) return;
                _curveColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 刻度颜色
        /// </summary>
        [Description("刻度颜色"), Category("附加属性")]
        public Font TickFont
        {
            get { return _tickFont; }
            set
            {
                if (_tickFont == value) return;
                _tickFont = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 控点字体
        /// </summary>
        [Description("控点字体"), Category("附加属性")]
        public Font BtnFont
        {
            get { return _btnFont; }
            set
            {
                if (_btnFont == value) return;
                _btnFont = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 是否显示值文本
        /// </summary>
        [Description("是否显示值文本"), Category("附加属性")]
        public bool DrawValueText
        {
            get { return _drawValueText; }
            set
            {
                if (_drawValueText == value) return;
                _drawValueText = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 是否显示压缩比控点
        /// </summary>
        [Description("是否显示压缩比控点"), Category("附加属性")]
        public bool DrawRatio
        {
            get { return _drawRatio; }
            set
            {
                _drawRatio = value;
                // Hiding the ratio handle also removes it from hit testing in the mouse handlers
                // and hides the ratio text in OnPaint.
                this.BtnList["Rate"].Visible = _drawRatio;
                Invalidate();
            }
        }
        #endregion
        
        #endregion
        #endregion
        #region 构造函数
        public MyCompRatio()
        {
            // Double buffering with all painting done in WM_PAINT avoids flicker during drag
            // redraws; ResizeRedraw repaints on every resize.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);

            this.BackColor = Color.Black;
            // The arrays hold real positions only after Inlit, which runs from OnSizeChanged once
            // the width is non-zero.
            points = new PointF[3];
            Start_EndPoints = new PointF[4];

            CpRItem item = new CpRItem();
            item.Name = "Thd";
            item.Text = "T";
            item.BackColor = _btnColor;
            item.Value = 0;
            // The keys "Thd" and "Rate" are looked up directly throughout the control, so they
            // must stay as they are.
            BtnList.Add("Thd", item);

            CpRItem item2 = new CpRItem();
            item2.BackColor = _btnColor;
            item2.Name = "Rate";
            item2.Text = "R";
            item2.Value = 0;
            BtnList.Add("Rate", item2);

            // These keys are the only ones SetLableText will replace; OnPaint reads "Unit" and
            // "Ratio" and DrawArc reads "Thrd".
            _textList.Add("Unit", "Unit：dB");
            _textList.Add("Ratio", "Ratio：");
            _textList.Add("Thrd", "Thrd：");

        }
        #endregion
        #region 方法

        /// <summary>
        /// Renders from state computed by Inlit and drawCurve; nothing here changes the curve
        /// geometry.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Any exception while painting is swallowed, leaving whatever was drawn so far.
            try
            {
                Graphics g = e.Graphics;

                Pen p = new Pen(_lineColor, 1);
                string CountryName = "";
                SizeF size = new SizeF();
                StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Far;

                // Frame of the square grid, pWidth by pHeight from the top-left margin corner.
                g.DrawLine(p, _tableLeft, _tableTop, _tableLeft + pWidth, _tableTop);
                g.DrawLine(p, _tableLeft, _tableTop + pHeight, _tableLeft + pWidth, _tableTop + pHeight);
                g.DrawLine(p, _tableLeft, _tableTop, _tableLeft, _tableTop + pHeight);
                g.DrawLine(p, _tableLeft + pWidth, _tableTop, _tableLeft + pWidth, _tableTop + pHeight);
                //绘制行和列
                for (int j = 0; j < row; j++)
                {
                    // Horizontal lines start offsetvalue below the top so they sit at whole steps
                    // counted up from the bottom; vertical lines are counted from the left edge at
                    // the same spacing.
                    g.DrawLine(p, _tableLeft, _tableTop + offsetvalue + step * j, _tableLeft + pWidth, _tableTop + offsetvalue + step * j);
                    g.DrawLine(p, _tableLeft + step * (j + 1), _tableTop, _tableLeft + step * (j + 1), _tableTop + pHeight);
                }


                //横坐标值文本绘制
                for (int j = 0; j <= row; j++)
                {
                    format.Alignment = StringAlignment.Far;
                    CountryName = (_minValue + (j) * _steptValue).ToString("0");
                    size = g.MeasureString(CountryName, _tickFont);
                 
                    // Even indexes label the left axis at j steps above the bottom; odd indexes
                    // instead label the bottom axis at index j + 1. With the defaults the left
                    // axis shows -90, -60, -30, 0 and the bottom axis -60, -30, 0, while -90 + 8 *
                    // 15 = 30 is skipped because it exceeds MaxValue.
                    if (j % 2 == 0)
                    {
                        RectangleF rc = new RectangleF(_tableLeft - size.Width - 1, _tableTop + pHeight - step * j - size.Height / 2.0f, size.Width, size.Height);
                        g.DrawString(CountryName, _tickFont, new SolidBrush(_tickColor), rc, format);
                    }
                    else
                    {
                        format.Alignment = StringAlignment.Center;
                        float crDB = _minValue + (j + 1) * _steptValue;

                        if (crDB > _maxValue) continue;
                        CountryName = crDB.ToString("0");
                        RectangleF rc = new RectangleF(_tableLeft + step * (j + 1) - size.Width / 2f, _tableTop + pHeight + 2, size.Width, size.Height);
                        g.DrawString(crDB.ToString("0"), _tickFont, new SolidBrush(_tickColor), rc, format);
                    }
                }
                // When the range is not a whole number of steps (111 % 15 = 6 with the defaults),
                // the top of the grid has no tick label, so the maximum is added at the top-left
                // and bottom-right corners.
                if ((Math.Abs(_maxValue) + Math.Abs(_minValue)) % Math.Abs(_steptValue) > 0)
                {

                    string cr = _maxValue.ToString("0");
                    if (_maxValue > 0) cr = "+" + cr;
                    else if (_maxValue < 0) cr = "-" + cr;
                    format.Alignment = StringAlignment.Far;
                    size = g.MeasureString(cr, _tickFont);
                    RectangleF rc = new RectangleF(_tableLeft - size.Width - 1, _tableTop - size.Height / 2.0f, size.Width, size.Height);
                    g.DrawString(cr, _tickFont, new SolidBrush(_tickColor), rc, format);

                    format.Alignment = StringAlignment.Center;
                    size = g.MeasureString(cr, _tickFont);
                    RectangleF rc2 = new RectangleF(_tableLeft + pWidth - size.Width / 2f, _tableTop + pHeight + 2, size.Width, size.Height);
                    g.DrawString(cr, _tickFont, new SolidBrush(_tickColor), rc2, format);
                }

                string unit = _textList["Unit"];
                float unit_w = g.MeasureString(unit, _tickFont).Width;
                float unit_h = g.MeasureString(unit, _tickFont).Height;
                // The unit text is centered horizontally over the grid and vertically inside the
                // top margin.
                RectangleF rec_unit = new RectangleF(_tableLeft + (pWidth - unit_w) / 2f, (_tableTop - unit_h) / 2.0f, unit_w, unit_h);
                g.DrawString(unit, _tickFont, new SolidBrush(_tickColor), rec_unit, format);



                Pen pp = new Pen(new SolidBrush(_curveColor), 2);
                SolidBrush editwhitebrush = new SolidBrush(Color.FromArgb(50, Color.White));

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The curve is the straight polyline through the three points; DrawArc later draws
                // the knee over it.
                g.DrawLines(pp, points);
                g.FillPolygon(editwhitebrush, Start_EndPoints);

                DrawArc(g);
                format.Alignment = StringAlignment.Near;
                size = g.MeasureString(Text, this.Font);
                // The control's Text is drawn faintly at a fixed offset inside the grid.
                RectangleF rcText = new RectangleF(TableLeft + 10, TableTop + 30, size.Width, size.Height);
                g.DrawString(Text, this.Font, new SolidBrush(Color.FromArgb(100, this.ForeColor)), rcText, format);


                format.Alignment = StringAlignment.Near;
                if (_drawValueText && _drawRatio)
                {
                    string t = _textList["Ratio"];
                    Font f = new Font(SystemFonts.DefaultFont.Name, 8);
                    string s2 = t + _ratio.ToString("0.0") + ":1";
                    SizeF size2 = g.MeasureString(s2, f);
                    // The ratio text is placed relative to the curve end point and formatted with
                    // one decimal, e.g. "Ratio：4.0:1".
                    RectangleF rcText2 = new RectangleF(points[2].X - size2.Width + 4, points[2].Y - size2.Width + 40, size2.Width, size2.Height);
                    g.DrawString(s2, f, new SolidBrush(Color.White), rcText2, format);
                    f.Dispose();
                }



                if (_byPass)
                {
                    Font bfont = new Font(SystemFonts.DefaultFont.Name, 40, FontStyle.Bold);
                    string s3 = "OFF";
                    float width = g.MeasureString(s3, bfont).Width;
                    float height = g.MeasureString(s3, bfont).Height;
                    RectangleF byrectf = new RectangleF(_tableLeft + (pWidth - width) / 2, _tableTop + (pHeight - height) / 2, width, height);
                    g.DrawString(s3, bfont, new SolidBrush(Color.White), byrectf, format);
                    bfont.Dispose();
                }
                // Handles are drawn last so they stay on top of the curve, labels and OFF text.
                foreach (string key in BtnList.Keys)
                {
                    DrawOneItem(g, format, BtnList[key]);
                }
                p.Dispose();
                format.Dispose();

                pp.Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// 冗余计算
        /// </summary>
        void Inlit()
        {
            // With zero width no layout is possible yet, so the default geometry stays in place.
            if (Width == 0) return;
            pWidth = pHeight = (Width - _tableLeft - _tableRight);
            //纵轴总数
            int sum = _maxValue - _minValue;
            // Worked example for width 180: pHeight = 180 - 25 - 15 = 140, sum = 111, row = 7
            // whole blocks, and step = 140 / 7.4 ≈ 18.92 pixels per SteptValue so the full dB
            // range fits exactly in pHeight; the 6 dB remainder becomes offsetvalue at the top.
            row = sum / _steptValue;//计算有整数块个数
            //计算剩余的不足一整块值
            int modeV = sum % _steptValue;
            //一步表示的值
            step = pHeight / ((float)sum / _steptValue);
            //剩余的块值
            offsetvalue = pHeight - step * row - 0;

            // The curve start and the shaded area's bottom edge are fixed at the bottom grid
            // corners; only points[1] and points[2] depend on threshold and ratio.
            points[0].X = _tableLeft;
            points[0].Y = _tableTop + pHeight;

            Start_EndPoints[0] = points[0];
            Start_EndPoints[1].X = _tableLeft + pWidth;
            Start_EndPoints[1].Y = _tableTop + pHeight;

            // These starting rectangles only set the size; drawCurve right after moves both
            // handles onto the curve points. The half width uses integer division, so an odd
            // BtnWidt is rounded down.
            BtnList["Thd"].Rectangle = new RectangleF((Width - _tableLeft - pWidth) - _btnWidth / 2, _tableTop - _btnWidth / 2, (float)_btnWidth, (float)_btnWidth);

            BtnList["Rate"].Rectangle = new RectangleF((Width - _tableLeft - pWidth) - _btnWidth / 2, _tableTop - _btnWidth / 2, (float)_btnWidth, (float)_btnWidth);

            drawCurve(BtnList["Thd"], _threshold, _ratio);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The control keeps a square shape of at least 180 pixels; assigning Width or Height
            // here re-enters this handler, and the nested calls find the size already square and
            // wide enough, so the recursion ends.
            if (this.Width < 180) Width = 180;
            Height = Width;
            Inlit();
            Invalidate(false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Dragging works only at run time with the left button.
            if (DesignMode) return;
            if (e.Button != MouseButtons.Left) return;
            foreach (string key in BtnList.Keys)
            {
                CpRItem item = BtnList[key];
                // A click inside a visible handle selects it and arms the drag; every handle not
                // under the cursor is deselected, so unless handles overlap at most one stays
                // selected.
                if (item.Rectangle.Contains(e.Location))
                {
                    // A hidden handle under the cursor is skipped and keeps its previous selection
                    // state.
                    if (!item.Visible)
                    {
                        continue;
                    }
                    item.IsSelect = true;
                    item.MouseState = ControlState.Pressed;
                    _isBtnDown = true;
                    // The press position becomes the anchor from which OnMouseMove measures the
                    // first drag delta.
                    p.X = (float)e.X;
                    p.Y = (float)e.Y;
                    Invalidate(false);
                }
                else
                {
                    item.MouseState = ControlState.Normal;
                    item.IsSelect = false;
                    Invalidate(false);
                }
            }

        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (DesignMode) return;
            if (e.Button != MouseButtons.Left) return;
            // Ending the drag leaves IsSelect set, so the handle keeps the active color until the
            // next mouse down.
            _isBtnDown = false;
            foreach (string key in BtnList.Keys)
            {
                CpRItem item = BtnList[key];
                if (item.Rectangle.Contains(e.Location))
                {
                    // A hidden handle under the cursor stops the loop, so handles after it keep
                    // their current state.
                    if (!item.Visible)
                           return;
                    item.MouseState = ControlState.Focused;

                    Invalidate(false);
                }
                else
                {
                    item.MouseState = ControlState.Normal;
                    Invalidate(false);
                }
            }

        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (DesignMode) return;
            if (e.Button != MouseButtons.Left) return;
            // Moves count only while the left button is held after a mouse down on a handle.
            if (!_isBtnDown) return;


            CpRItem selectItem = null;
            // The first selected handle is the one being dragged.
            foreach (string key in BtnList.Keys)
            {
                CpRItem item = BtnList[key];
                if (item.IsSelect)
                {
                    selectItem = item;
                    break;
                }
            }
            if (selectItem == null) return;
            if (selectItem.Name == "Thd")
            {
                RectangleF rect = selectItem.Rectangle;
                // The proposed rectangle corner is the current one shifted by the mouse movement
                // since the anchor.
                float newX = rect.Left + e.Location.X - p.X;
                float newY = rect.Top + e.Location.Y - p.Y;
                // nY is how far the proposed corner lies above the bottom grid line, in the same
                // offset frame as newX. The following condition is true whenever the two distances
                // differ, so newX becomes the origin plus nY: the threshold handle stays on the
                // diagonal and only vertical mouse movement moves it.
                float nY = _tableTop - _btnWidth / 2 + pHeight - newY;
                //范围限制
                if ((newX - (_tableLeft - _btnWidth / 2)) > nY || (newX - (_tableLeft - _btnWidth / 2)) < nY)
                    newX = (_tableLeft - _btnWidth / 2) + nY;
                //输入最小值
                float vMin = Math.Abs((float)(_inMinValue - _minValue) / (float)(_maxValue - _minValue));
                // vMin and vMax are the fractions of the axis range lying below InMinValue and
                // above InMaxValue; with the default limits both are 0 and the handle may use the
                // whole grid.
                float pheight1 = pHeight * (1 - vMin);
                ////输入最大值
                float vMax = Math.Abs((float)(_maxValue - _inMaxValue) / (float)(_maxValue - _minValue));
                float pheight2 = pHeight * vMax;
                //X最左边的距离
                if (newX < (_tableLeft - _btnWidth / 2 - pWidth * vMin)) newX = (_tableLeft - _btnWidth / 2) + pWidth * vMin;
                if (newX > _tableLeft - _btnWidth / 2 + pWidth - pheight2) newX = _tableLeft - _btnWidth / 2 + pWidth - pheight2;
                if (newY < (_tableTop - _btnWidth / 2 + pheight2)) newY = _tableTop - _btnWidth / 2 + pheight2;
                if (newY > _tableTop - _btnWidth / 2 + pheight1) newY = _tableTop - _btnWidth / 2 + pheight1;

                // Pixel offset back to dB: with pHeight 140 and a 111 dB range, an offset of 70
                // pixels gives 55.5 dB, so the threshold becomes -90 + 55.5 = -34.5, then limited
                // to the input range.
                float v = (newX - (_tableLeft - _btnWidth / 2)) / pHeight * ((float)_maxValue - (float)_minValue);
                float V2 = (float)_minValue + v;
                if (V2 < _inMinValue) V2 = _inMinValue;
                if (V2 > _inMaxValue) V2 = _inMaxValue;
                _threshold = V2;


                // drawCurve repositions the handle from the new threshold, and the anchor moves to
                // the current mouse position so the next move applies only its own delta.
                drawCurve(selectItem, _threshold, _ratio);
                p = e.Location;
                if (ButtonThdMoved != null)
                {
                    ButtonThdMoved(this, e);
                }
            }
            else
            {
                RectangleF rect = selectItem.Rectangle;
                // The ratio handle stays on the right grid edge; only its vertical movement
                // counts, clamped to the grid height.
                float newX = _tableLeft + pWidth;
                float newY = rect.Top + e.Location.Y - p.Y;
                if (newY < (_tableTop - _btnWidth / 2)) newY = _tableTop - _btnWidth / 2;
                if (newY > _tableTop + pHeight - _btnWidth / 2) newY = _tableTop + pHeight - _btnWidth / 2;
                //控点值限制
                /*算法：由开始电平及压缩起始电平位置连线交叉在最大值【即控点的行】
                 * 根据压缩比得到与最大值相交的点       
                 * */
                float yMin = (_maxValue - _threshold) / _maxRate + _threshold;
                // yMin, computed just above, is the output level at the right edge for ratio
                // MaxRate; e.g. threshold -30, MaxValue 21 and MaxRate 60 give 51 / 60 - 30 =
                // -29.15 dB, so the handle cannot go below it.
                float v = (newY - (_tableTop - _btnWidth / 2)) / pHeight * ((float)_maxValue - (float)_minValue);
                float v2 = _maxValue - v;
                if (v2 < yMin) v2 = yMin;
                // v2 is the output level at the right edge read from the handle height; the ratio
                // is the input span above the threshold over the output span, e.g. v2 = -17.25
                // with threshold -30 gives 51 / 12.75 = 4, and the handle at the top gives v2 = 21
                // and ratio 1.
                float rateValu = (_maxValue - _threshold) / (v2 - _threshold);

                // The ratio changes only while the output level is above the threshold, which
                // keeps the division positive and finite.
                if (v2 > _threshold) _ratio = rateValu;

                drawCurve(selectItem, _threshold, _ratio);
                p = e.Location;
                if (ButtonRateMoved != null)
                {
                    ButtonRateMoved(this, e);
                }
            }
        }
        /// <summary>
        /// 画单个按钮
        /// </summary>
        /// <param name="g"></param>
        /// <param name="item"></param>
        void DrawOneItem(Graphics g, StringFormat format, CpRItem item)
        {
            // Hidden handles are not drawn.
            if (!item.Visible) return;
            Color brush, brush2;
            // A selected handle uses the active color regardless of its mouse state; otherwise the
            // alpha of fill and outline rises from Normal to Hover to Pressed.
            if (item.IsSelect)
            {
                brush = Color.FromArgb(100, _activeBtnColor);
                brush2 = Color.FromArgb(215, _activeBtnColor);
            }
            else
            {
                switch (item.MouseState)
                {
                    case ControlState.Hover:
                        brush = Color.FromArgb(100, item.BackColor);
                        brush2 = Color.FromArgb(225, item.BackColor);
                        break;
                    case ControlState.Pressed:
                        brush = Color.FromArgb(150, item.BackColor);
                        brush2 = Color.FromArgb(255, item.BackColor);
                        break;
                    case ControlState.Normal:
                        brush = Color.FromArgb(50, item.BackColor);
                        brush2 = Color.FromArgb(200, item.BackColor);

                        break;
                    default:
                        brush = Color.FromArgb(50, item.BackColor);
                        brush2 = Color.FromArgb(200, item.BackColor);
                        break;

                }

            }
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            g.FillEllipse(new SolidBrush(brush), item.Rectangle);
            g.DrawEllipse(new Pen(brush2, 2f), item.Rectangle);
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            float size_x = g.MeasureString(item.Text, this.Font).Width;
            float size_y = g.MeasureString(item.Text, this.Font).Height;
            // The letter is centered in the handle's rectangle, shifted one pixel right and down.
            RectangleF rectf = new RectangleF(item.Rectangle.X + (item.Rectangle.Width - size_x) / 2 + 1,
                item.Rectangle.Y + (item.Rectangle.Height - size_y) / 2 + 1, size_x, size_y);
            g.DrawString(item.Text, _btnFont, new SolidBrush(brush2), rectf, format);

        }
        /// <summary>
        /// //绘制曲线
        /// </summary>
        /// <param name="item"></param>
        /// <param name="thd"></param>
        /// <param name="rate"></param>
        public void drawCurve(CpRItem item, float thd, float rate)
        {
            // Both values are stored here, so this is also how the Threshold and Ratio setters and
            // the drag code update state.
            _threshold = thd;
            _ratio = rate;

            // The threshold point lies on the diagonal: with threshold -30 and MinValue -90 it is
            // 60 / 15 * 18.92 ≈ 75.7 pixels right of the left edge and the same distance above the
            // bottom, i.e. (100.7, 84.3) with the default margins.
            float deference = Math.Abs(thd - _minValue);
            //X点坐标
            points[1].X = _tableLeft + deference / _steptValue * step;
            float deference_height = deference / _steptValue * step;
            //Y点坐标
            points[1].Y = _tableTop + pHeight - deference_height;

            points[2].X = _tableLeft + pWidth;
            // Above the threshold the output rises 1/ratio pixels per input pixel up to the right
            // edge; with ratio 4, (140 - 75.7) / 4 + 75.7 ≈ 91.8 pixels above the bottom, so y ≈
            // 68.2.
            points[2].Y = _tableTop + pHeight - ((pWidth - deference_height) / _ratio + deference_height);

            // The shaded area's top edge follows the curve end height.
            Start_EndPoints[2] = points[2];

            Start_EndPoints[3].Y = points[2].Y;
            Start_EndPoints[3].X = _tableLeft;
            //重绘控点位置
            RectangleF rectf = item.Rectangle;
            // Handle rectangles are centered on the points using the integer half width.
            rectf.X = points[1].X - _btnWidth / 2;
            rectf.Y = points[1].Y - _btnWidth / 2;
            item.Rectangle = rectf;

            // The Rate entry always ends on the curve end, whichever item was passed in.
            RectangleF rectf2 = BtnList["Rate"].Rectangle;
            rectf2.X = points[2].X - _btnWidth / 2;
            rectf2.Y = points[2].Y - _btnWidth / 2;
            BtnList["Rate"].Rectangle = rectf2;
            Invalidate();

        }
        /// <summary>
        /// 绘制膝盖拐点曲线
        /// </summary>
        /// <param name="g"></param>
        private void DrawArc(Graphics g)
        {
            // DrawArc works in a y-up frame and converts back with Height minus y; that lines up
            // with the grid when Height equals 2 * TableTop + pHeight, as with the defaults (180 =
            // 2 * 20 + 140).
            float deference = Math.Abs(_threshold - _minValue);
            //点坐标
            double X_dL = _tableLeft + deference / _steptValue * step;

            float deference_height = deference / (float)Math.Abs(_maxValue - _minValue) * pHeight;
            //Y点坐标
            double Y_dL = _tableTop + deference_height;

            // Y_CR is the slope above the threshold; at ratio 1 the curve is straight and no knee
            // is drawn.
            double Y_CR = 1.0f / _ratio;//压缩比值
            if (Y_CR == 1) return;
            double KEE = _rexPd;
            // newY and b are the y-intercepts of the compressed line and of the line below the
            // threshold with slope RexPd, both passing through the threshold point.
            double newY = Y_dL - (Y_CR * X_dL);
            double b = Y_dL - (KEE * X_dL);
            if (_knee == 0 || _ratio == 1) return;

            // The knee start lies _knee times this factor pixels left of the threshold on the
            // lower line; with ratio 4 the factor is 1 / (1 + sqrt(2 / 1.0625)) ≈ 0.42, so a knee
            // of 10 starts about 4.2 pixels left.
            double knee = (1 / (1 + Math.Sqrt(2 / (1 + Math.Pow(Y_CR, 2)))));
            double knee_x = X_dL - (_knee * knee);
            double knee_y = (KEE * knee_x) + b;
            // distance is the squared length from the knee start to the threshold point.
            double distance = Math.Pow((X_dL - knee_x), 2) + Math.Pow(Y_dL - knee_y, 2);

            // Coefficients of the quadratic for the points on the compressed line at that same
            // distance from the threshold point; with no real root nothing is drawn.
            double a1 = 1.0 + Math.Pow(Y_CR, 2);
            double b2 = 2 * ((newY * Y_CR) - X_dL - Y_dL * Y_CR);
            double c = (Math.Pow(X_dL, 2) + Math.Pow(Y_dL, 2) - (2 * Y_dL * newY)) + Math.Pow(newY, 2) - distance;
            if (Math.Pow(b2, 2) - 4 * (a1 * c) < 0) return;

            // The larger root is the knee end, right of the threshold on the compressed line.
            double xc = (-1 * b2 + Math.Sqrt(Math.Pow(b2, 2) - 4 * (a1 * c))) / (2 * a1);
            double yc = Y_CR * xc + newY;
            // knee_b is the intercept of the perpendicular to the lower line through the knee
            // start.
            double knee_b = knee_y + knee_x / KEE;

            double xc2 = 0;
            double yc2 = 0;
            if (Y_CR == 0)
            {
                xc2 = xc;
            }
            else
            {
                // xc3 is the intercept of the perpendicular to the compressed line through the
                // knee end; where the two perpendiculars meet is the center of a circle touching
                // both lines, which gives a smooth arc.
                double xc3 = yc + xc / Y_CR;
                xc2 = Y_CR * KEE * (xc3 - knee_b) / (KEE - Y_CR);
            }

            yc2 = ((-1) * xc2 / KEE) + knee_b;

            // distance2 is the squared radius of that circle.
            double distance2 = Math.Pow(knee_x - xc2, 2) + Math.Pow(knee_y - yc2, 2);
            PointF[] curvePoints = new PointF[(int)pWidth];
            // One sample per pixel column across the grid: the lower line before the knee start,
            // the upper half of the circle up to the knee end, and the compressed line after it.
            for (int x = 0; x < (int)pWidth; x++)
            {
                PointF point = new PointF();
                point.X = _tableLeft + x;
                float newPoindY = 0;
                if (point.X < knee_x)
                {
                    newPoindY = (float)(KEE * point.X + b);
                }
                else if (point.X <= xc)
                {
                    newPoindY = (float)(yc2 + Math.Sqrt(distance2 - Math.Pow(point.X - xc2, 2)));
                }
                else
                {
                    newPoindY = (float)(Y_CR * point.X + newY);
                }
                point.Y = this.Height - newPoindY;
                curvePoints[x] = point;

            }
            // The samples are drawn in red as a smooth spline over the straight polyline from
            // OnPaint.
            g.DrawCurve(new Pen(Color.Red, 2), curvePoints);
            // Yellow dots mark the knee start and end.
            g.FillEllipse(new SolidBrush(Color.Yellow), (float)knee_x - 3, (float)(this.Height - knee_y - 3), 6, 6);
            g.FillEllipse(new SolidBrush(Color.Yellow), (float)xc - 3, (float)(this.Height - yc - 3), 6, 6);

            //辅助线
            Pen pc = new Pen(Color.Red, 1);
            pc.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            pc.DashPattern = new float[] { 3, 3 };
            PointF point1 = new PointF((float)knee_x, (float)(this.Height - knee_y));//曲线起始位置
            PointF point2 = new PointF((float)xc, (float)(this.Height - yc));//曲线结束位置
            // Dashed vertical guides at both knee ends reach 10 pixels past the two end heights.
            g.DrawLine(pc, point1.X, point2.Y - 10, point1.X, point1.Y + 10);
            g.DrawLine(pc, point2.X, point2.Y - 10, point2.X, point1.Y + 10);//曲线结束位置
            pc.Dispose();

            StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;
            Font f = new Font(SystemFonts.DefaultFont.Name, 8);
            string s = _knee.ToString("0.0") + "dB";
            float width = g.MeasureString(s, f).Width;
            float height = g.MeasureString(s, f).Height;
            float p_space = 15;
            Pen pCap = new Pen(Color.Red, 1);
            System.Drawing.Drawing2D.AdjustableArrowCap bigArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(3, 3, true);
            pCap.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            pCap.CustomEndCap = bigArrow;//右箭头
            RectangleF RecText = new RectangleF(point1.X + p_space, point1.Y - height / 2, width, height);
            // If the label fits between the guides and the knee end is inside the grid, it is
            // centered there with arrows pointing out to each guide; otherwise it goes left of the
            // knee start if there is room, or else right of the knee end, with arrows pointing
            // inward.
            if ((point2.X - point1.X - p_space) >= width && point2.X < _tableLeft + pWidth)
            {
                p_space = (point2.X - point1.X - width) / 2;
                RecText = new RectangleF(point1.X + p_space, point1.Y - height / 2, width, height);

                g.DrawLine(pCap, point1.X + p_space, point1.Y, point1.X + 3, point1.Y);
                g.DrawLine(pCap, point2.X - p_space, point1.Y, point2.X - 1, point1.Y);
            }
            else if (point1.X - p_space - _tableLeft > width)
            {
                RecText = new RectangleF(point1.X - width - p_space, point1.Y - height / 2, width, height);

                g.DrawLine(pCap, point1.X - p_space, point1.Y, point1.X - 3, point1.Y);
                g.DrawLine(pCap, point2.X + p_space, point1.Y, point2.X + 1, point1.Y);
            }
            else
            {
                RecText = new RectangleF(point2.X + p_space, point1.Y - height / 2, width, height);
                g.DrawLine(pCap, point1.X - p_space, point1.Y, point1.X - 3, point1.Y);
                g.DrawLine(pCap, point2.X + 10, point1.Y, point2.X + 1, point1.Y);
            }
            if (_drawValueText)
            {
                g.DrawString(s, f, new SolidBrush(Color.White), RecText, format);

                // The threshold caption is centered just above the threshold point.
                string t = _textList["Thrd"];
                float w_t = g.MeasureString(t, f).Width;
                float h_t = g.MeasureString(t, f).Height;
                RectangleF rc = new RectangleF(points[1].X - w_t / 2f, points[1].Y - h_t - 3f, w_t, h_t);
                g.DrawString(t, f, new SolidBrush(Color.White), rc, format);
            }
            pCap.Dispose();
        }
        #endregion
        #region IText成员
        /// <summary>
        /// Joins every entry as key|text separated by ';', e.g.
        /// "Unit|Unit：dB;Ratio|Ratio：;Thrd|Thrd：" with the defaults; Trim removes the trailing
        /// separator.
        /// </summary>
        public string GetLableText()
        {
            string key = "";
            foreach (string s in _textList.Keys)
            {
                key += s + "|" + _textList[s] + ";";
            }
            return key.Trim(';');
        }

        public void SetLableText(string NameAndTexts)
        {
            // A failure while parsing is swallowed, leaving any texts already replaced in place.
            try
            {
                // Null or empty input changes nothing and does not repaint.
                if (string.IsNullOrEmpty(NameAndTexts)) return;
                string[] texts = NameAndTexts.Split(';');
                foreach (string s in texts)
                {
                    // Each pair splits on '|'; pairs with fewer than two parts are skipped and
                    // parts after the second are dropped, so texts cannot contain '|' or ';'.
                    string[] names = s.Split('|');
                    if (names.Length < 2)
                    {
                        continue;
                    }
                    // Only existing keys are replaced; unknown keys are ignored, so the set of
                    // labels never grows.
                    if (_textList.ContainsKey(names[0]))
                    {
                        _textList[names[0]] = names[1];
                    }
                }
                Invalidate(false);
            }
            catch
            {

            }

        }

        #endregion
    }
}

/*
 * Draws an equalizer response graph on a PictureBox: a grid whose x axis is logarithmic, starting
 * at 10 Hz and spanning 3.45 decades, and a curve of the summed response of up to 31 parametric
 * bands plus one high-pass and one low-pass filter. OnSizeChanged must run before a curve can be
 * painted. It sizes the pixel buffers and the gain scale in InlitDrawParameters, then resets the
 * bands with InitiPeq and the pass filters with InitiHlp. SetEq and SetHlp change single filters
 * and trigger a repaint. On each paint DrawCurve hands the arrays to FilterCurve in filter.dll,
 * which fills one response value per pixel column, and maps those values to screen points.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;



namespace AppControl
{
    public class MyEqIcon : PictureBox
    {
        #region Fields
        

        /// <summary>
        /// Y点集
        /// </summary>
        private float[] _yOutList;
        /// <summary>
        /// 相位Y点集
        /// </summary>
        private float[] _yPhaseOutList;
        /// <summary>
        /// 比例
        /// </summary>
        private float _ratio;
        /// <summary>
        /// 可控曲线的点集
        /// </summary>
        private Point[] _eqPointList;
        /// <summary>
        /// Band settings handed to FilterCurve. InitiPeq rebuilds them with flat defaults, so
        /// values set through SetEq are lost on each resize or PeqCount change.
        /// </summary>
        private Peq[] _peqList;
        /// <summary>
        /// Copy of the first band's curve points without the two bracketing end points, taken at
        /// the end of DrawCurve.
        /// </summary>
        private Point[] FillPoints;
        /// <summary>
        /// Holds _pixl + 2 points: the first band's response in the middle slots, bracketed by a
        /// point at the left edge and one at the 22 kHz position, both on the 0 dB line.
        /// </summary>
        private Point[] Start_EndPoints;
        /// <summary>
        /// Response of the first band alone, filled per pixel column by FilterCurve in DrawCurve.
        /// </summary>
        private float[] FillY_out;
        #endregion
        #region Define Members
        /// <summary>
        /// 画笔颜色数组
        /// </summary>
        private List<Color> _peqBtnColorList = new List<Color>();
        /// <summary>
        /// 深色线条画笔
        /// </summary>
        private Pen dPen = new Pen(Color.FromArgb(0, 127, 0), 1f);
        /// <summary>
        /// 亮色线条画笔
        /// </summary>
        private Pen bPen = new Pen(Color.FromArgb(0, 255, 0), 1f);
        /// <summary>
        /// 可控曲线颜色
        /// </summary>
        private Pen curve_pen = new Pen(Color.FromArgb(255, Color.Red), 1f);
        private SolidBrush fillBrush = new SolidBrush(Color.FromArgb(50, Color.Gainsboro));
        private Pen fill_pen = new Pen(Color.DimGray, 1f);

        private Font m_font = new Font("Arial", 8);
        #endregion

        #region Defaults
        private float _tableLeft = 5f;
        private float _tableRight = 5f;
        private float _tableTop = 5f;
        private float _tableBottom = 5f;
        private int _decCount = 12;
        private Color _darkLineColor = Color.FromArgb(0, 127, 0);
        private Color _tickColor = Color.Yellow;
        private Color _brightLineColor = Color.FromArgb(0, 255, 0);
        /// <summary>
        /// Pixel offsets inside one decade of the 20, 30 … 90 marks, filled by InlitDrawParameters;
        /// with OffsetX 40 the entry for 20 is about 12.
        /// </summary>
        private float[] _pStepList = new float[8];
        private int _minTickGain = -18;
        private int _maxTickGain = 18;
        private int _minGain = -15;
        private int _maxGain = 15;
        private int _steptGain = 3;
        /// <summary>
        /// Number of pixel columns the curve spans from 10 Hz to 22 kHz; it sizes every per-pixel
        /// buffer and is the pixel count given to FilterCurve.
        /// </summary>
        private int _pixl = 0;
        private int _peqCount = 31;
        private Color _mainCurveColor = Color.FromArgb(0, 100, 0);


        /// <summary>
        /// Entry 0 is the high-pass filter and entry 1 the low-pass filter; the two entries match
        /// the hlp_size of 2 used in DrawCurve.
        /// </summary>
        private Hlp[] _hLpList = new Hlp[2];

        private bool _allByPass = false;

        /// <summary>
        /// RCO_Y is the control height, used as the lower clamp; std_y is the y pixel of 0 dB;
        /// RCO_X stays 0; buttonleft is the x pixel of 10 Hz, where the first curve column sits.
        /// </summary>
        private int RCO_Y = 0;
        private int std_y = 0;
        private int RCO_X = 0;
        private int buttonleft = 0;

        private IContainer components = null;

        #endregion

        public MyEqIcon()
        {
            InitializeComponent();
            // UserPaint with double buffering lets OnPaint draw everything itself without flicker,
            // and ResizeRedraw repaints after every resize.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint| ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #region Prosperties
        /// <summary>
        /// 表格左边坐标
        /// </summary>
        public float TableLeft
        {
            get { return _tableLeft; }
            set { _tableLeft = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 表格右面坐标
        /// </summary>
        public float TableRight
        {
            get { return _tableRight; }
            set { _tableRight = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 表格上坐标
        /// </summary>
        public float TableTop
        {
            get { return _tableTop; }
            set { _tableTop = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 表格下坐标
        /// </summary>
        public float TableBottom
        {
            get { return _tableBottom; }
            set { _tableBottom = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public float TableWidth
        {
            get { return this.Width - _tableLeft - _tableRight; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public float TableHeight
        {
            get { return this.Height - _tableTop - _tableBottom; }
        }
        /// <summary>
        /// X轴点数
        /// </summary>
        public float OffsetX
        {
            // One decade of frequency in pixels. The table width holds 3.45 decades from 10 Hz, so
            // a point x pixels right of TableLeft stands for 10^(1 + x/OffsetX) Hz.
            get { return TableWidth / 3.45f; }
        }
        /// <summary>
        /// Y轴点数
        /// </summary>
        public int DecCount
        {
            get { return _decCount; }
            set { _decCount = value; this.Invalidate(false); }
        }
        /// <summary>
        /// Y轴长度
        /// </summary>
        public float OffsetY
        {
            // Height of one grid row; with DecCount 12 and TableHeight 80 it is about 6.7 pixels.
            get { return TableHeight / _decCount; }
        }

        /// <summary>
        /// 定义均衡器旋钮的背景色
        /// </summary>
        [Category("附加属性"), Description("控点的颜色列表")]
        public List<Color> PeqBtnColorList
        {
            get { return _peqBtnColorList; }
            set { _peqBtnColorList = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 深色格线颜色
        /// </summary>
        public Color DarkLineColor
        {
            get { return _darkLineColor; }
            set { _darkLineColor = value; dPen.Color = _darkLineColor; this.Invalidate(false); }
        }
        /// <summary>
        /// 刻度线颜色
        /// </summary>
        public Color TickColor
        {
            get { return _tickColor; }
            set { _tickColor = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 亮色格线颜色
        /// </summary>
        public Color BrightLineColor
        {
            get { return _brightLineColor; }
            set { _brightLineColor = value; bPen.Color = _brightLineColor; this.Invalidate(false); }
        }
        /// <summary>
        /// 获得或设置可控曲线的颜色
        /// </summary>
        [Category("附加属性"), Description("可控曲线颜色")]
        public Color MainCurveColor
        {
            get { return _mainCurveColor; }
            set { _mainCurveColor = value; curve_pen.Color = _mainCurveColor; this.Invalidate(false); }
        }
        /// <summary>
        /// 获得水平格线偏移量集
        /// </summary>
        [Category("附加属性"), Description("小格的偏移量集")]
        public float[] pStepList
        {
            get { return _pStepList; }
        }
        /// <summary>
        /// 获得或设置刻度最小增益
        /// </summary>
        [Category("附加属性"), Description("刻度最小增益")]
        public int MinTickGain
        {
            get { return _minTickGain; }
            set { _minTickGain = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 获得或设置刻度最大增益
        /// </summary>
        public int MaxTickGain
        {
            get { return _maxTickGain; }
            set { _maxTickGain = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 获得或设置增益最小值
        /// </summary>
        public int MinGain
        {
            get { return _minGain; }
            set { _minGain = value; }
        }
        /// <summary>
        /// 获得或设置增益最大值
        /// </summary>
        public int MaxGain
        {
            get { return _maxGain; }
            set { _maxGain = value; }
        }
        /// <summary>
        /// 获得或设置增益步进值
        /// </summary>
        [Category("附加属性"), Description("增益步进值")]
        public int SteptGain
        {
            get { return _steptGain; }
            // A zero or negative step is ignored and the previous value is kept.
            set { if (value <= 0) return; _steptGain = value; this.Invalidate(false); }
        }
        /// <summary>
        /// 获得或设置均衡器是否旁通
        /// </summary>
        [Category("附加属性"), Description("指示均衡器是否全部旁通")]
        public bool AllByPass
        {
            get { return _allByPass; }
            set { _allByPass = value; this.Invalidate(false); }
        }
        public Peq[] PeqList
        {
            get { return _peqList; }
        }
        [DefaultValue(31)]
        [Description("Peq段数"), Category("附加属性")]
        public int PeqCount
        {
            get { return _peqCount; }
            set
            {
                // Values above 31 are refused, so PeqCount always matches the band list that the
                // native filter is given with it.
                if (_peqCount == value) return;
                if (value > 31) return;
                _peqCount = value;
                // The rebuild resets every band, not only the ones added or removed.
                InitiPeq(_peqCount);
                this.Invalidate(false);
            }
        }
        #region override members
        protected override Size DefaultSize
        {
            get
            {
                return new Size(150, 90);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 详细参数绘制画法
        /// </summary>
        public void InlitDrawParameters()
        {
            // Runs from OnSizeChanged. Margins or gain limits changed later reach the curve's
            // buffers and scale only when this runs again.
            int i = 0;
            for (int j = 20; j < 100; j += 10)
            {
                _pStepList[i] = (float)(OffsetX * (Math.Log10(j) - 1));
                i++;
            }
            // The curve spans 3 + log10(2.2) ≈ 3.342 decades, from 10 Hz to 22 kHz. With
            // TableWidth 140, OffsetX ≈ 40.58, which rounds to _pixl = 136.
            _pixl = Convert.ToInt32(OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX);
            _yOutList = new float[_pixl];
            _yPhaseOutList = new float[_pixl];
            _eqPointList = new Point[_pixl];
            // The gain range cancels out, so _ratio equals TableHeight / (MaxTickGain −
            // MinTickGain). With TableHeight 80 and ticks from −18 to 18 that is about 2.22 px per
            // dB, and the 0 dB line lies at TableTop + 80 × 18 / 36 = 45 when TableTop is 5.
            float _y = Math.Abs(MaxTickGain - MinTickGain);//坐标间的高度差
            float _up = Math.Abs(MaxTickGain);
            float горизонт = Math.Abs(_maxGain - _minGain);
            float V = TableHeight * горизонт / _y;
            float offsetHoverizont = TableHeight * _up / _y + TableTop;

            _ratio = V / Math.Abs(_maxGain - _minGain);

            // log10(10) − 1 is zero, so the curve starts at TableLeft, the 10 Hz position. rpp is
            // the 22 kHz position where the curve ends.
            buttonleft = (int)(TableLeft + ((float)Math.Log10(10) - 1) * OffsetX);
            float rpp = TableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX;

            RCO_Y = this.Height;
            std_y = (int)offsetHoverizont;
            FillY_out = new float[_pixl];
            FillPoints = new Point[_pixl];
            // Two extra slots hold the fixed end points on the 0 dB line around the per-pixel
            // values.
            Start_EndPoints = new Point[_pixl + 2];
            Start_EndPoints[0].X = (int)_tableLeft;
            Start_EndPoints[0].Y = (int)offsetHoverizont;
            Start_EndPoints[_pixl + 1].X = (int)rpp;
            Start_EndPoints[_pixl + 1].Y = (int)offsetHoverizont;
        }
        /// <summary>
        /// 初始化均衡器参数
        /// </summary>
        /// <param name="peqCount"></param>
        public void InitiPeq(int peqCount)
        {
            // w is the pixel span from 20 Hz to 22 kHz. Splitting it into peqCount + 1 gaps spaces
            // the bands evenly on the log axis with none at either end; 31 bands give 32 gaps.
            float w = TableLeft + OffsetX * 3 + ((float)Math.Log10(22) - 1) * OffsetX - (TableLeft + ((float)Math.Log10(20) - 1) * OffsetX);
            float deg = w / (peqCount + 1);
            Peq[] peq = new Peq[_peqCount];
            
            float _y = Math.Abs(MaxTickGain - MinTickGain);
            float _up = Math.Abs(MaxTickGain);
            float offsetHoverizont = TableHeight * _up / _y;
            for (int i = 0; i < peqCount; i++)
            {
                float x = TableLeft + ((float)Math.Log10(20) - 1) * OffsetX + deg * (i + 1);
                float y = TableTop + offsetHoverizont ;
                // index is the whole decade the point lies in and position the pixels into it, so
                // fc = 10^(1 + position/OffsetX) × 10^index. A point halfway through decade 1
                // gives 10^1.5 × 10 ≈ 316 Hz.
                int index = (int)((x - TableLeft) / OffsetX);
                float position = x - TableLeft - OffsetX * (index);
                float fc = (float)Math.Pow(10, position / OffsetX + 1);
                switch ((int)index)
                {
                    case 0:
                        break;
                    case 1:
                        fc = (float)fc * 10;
                        break;
                    case 2:
                        fc = (float)fc * 100;
                        break;
                    case 3:
                        fc = (float)fc * 1000;
                        break;
                    default:
                        break;
                }
                // The value goes through string and decimal and back, then Convert.ToUInt32 rounds
                // it to the nearest whole hertz.
                fc = (float)Convert.ToDecimal(fc.ToString());
                // Every band starts flat: gain 0, Q 1, type 0 and not bypassed.
                peq[i].Type = (byte)0x0;
                peq[i].Gain = 0;
                peq[i].Q = 1f;
                peq[i].Bypass = 0x0;
                peq[i].Fc = Convert.ToUInt32(fc);
                
            }
            _peqList = peq;
        }

        //初始化HLP
        public void InitiHlp()
        {
            if (_hLpList == null)
                return;
            float _y = Math.Abs(MaxTickGain - MinTickGain);//坐标间的高度差
            float _up = Math.Abs(MaxTickGain);
            float _sh = TableHeight * _up / _y;

            // High-pass at 20 Hz and low-pass at 22 kHz, both enabled with slope 0.
            _hLpList[0].Type = 0x0;
            _hLpList[0].Enable = 0x1;
            _hLpList[0].Fc = 20;
            _hLpList[0].Slope = 0x0;

            _hLpList[1].Type = 0x01;
            _hLpList[1].Enable = 0x1;
            _hLpList[1].Fc = 22000;
            _hLpList[1].Slope = 0x0;
        }

        /// <summary>
        /// 设置曲线数据
        /// </summary>
        private void DrawCurve(Graphics g)
        {
            // Any exception in here is caught and dropped, so the paint goes on without a curve.
            // That includes arrays not yet built before the first resize and a failed call into
            // filter.dll.
            try
            {
                // All bands go to FilterCurve for the drawn curve, and the first band alone is run
                // again for the fill buffers. Each call passes the address of the buffer's first
                // element with _pixl as the column count.
                Peq[] filteredPeq = new Peq[1];
                filteredPeq[0] = _peqList[0];
                ushort hlp_size = 2;
                FilterCurve(_peqList, _peqCount, _hLpList, hlp_size, ref _yOutList[0], _pixl);
                FilterCurve(filteredPeq, 1, _hLpList, hlp_size, ref FillY_out[0], _pixl);
                for (int i = 0; i < _pixl; i++)
                {
                    _eqPointList[i].X = RCO_X + i + buttonleft;
                    // Positive dB moves up from the 0 dB line. With std_y 45 and _ratio 2.22, +6
                    // dB gives 45 − 13.3, which rounds to 32, and adding 1 makes 33. Points below
                    // the control become RCO_Y + 1 and points above it −1, just outside the
                    // drawable area.
                    _eqPointList[i].Y = Convert.ToInt32(std_y - _ratio * _yOutList[i]) + 1;
                    if (_eqPointList[i].Y > RCO_Y)
                    {
                        _eqPointList[i].Y = RCO_Y + 1;
                    }
                    else if (_eqPointList[i].Y < 0)
                    {
                        _eqPointList[i].Y = -1;
                    }

                    Start_EndPoints[i + 1].X = RCO_X + i + buttonleft;
                    Start_EndPoints[i + 1].Y = Convert.ToInt32(std_y - _ratio * FillY_out[i]);
                    if (Start_EndPoints[i + 1].Y > RCO_Y)
                    {
                        Start_EndPoints[i + 1].Y = RCO_Y + 1;
                    }
                    else if (Start_EndPoints[i + 1].Y < 0)
                    {
                        Start_EndPoints[i + 1].Y = -1;
                    }
                }
                Array.Copy(Start_EndPoints, 1, FillPoints, 0, _pixl);
                g.DrawLines(curve_pen, _eqPointList);

            }
            catch
            {
            }
        }
        //设置HLP滤波器参数
        /*
         * 高通滤波参数对应结构体float1[1];
            低通滤波参数对应结构体float1[2];
         */
        public void SetHlp(string HorL, float fc, byte slope, byte bypass)
        {
            // Only "H" selects the high-pass entry; any other string, null included, sets the
            // low-pass entry. Hlp.Fc is 16-bit, so a frequency above 65535 is stored as 0, and
            // Convert.ToUInt64 throws OverflowException for a negative fc.
            if (HorL == "H")
            {
                if (Convert.ToUInt64(fc) > 65535 )
                    _hLpList[0].Fc = 0;
                else
                    _hLpList[0].Fc =  Convert.ToUInt16(fc);
                _hLpList[0].Slope =  slope;
                // The bypass argument is written unchanged to the Enable field.
                _hLpList[0].Enable = bypass;
            }
            else 
            {
                if (Convert.ToUInt64(fc) > 65535)
                    _hLpList[1].Fc = 0;
                else
                    _hLpList[1].Fc = Convert.ToUInt16(fc);
                _hLpList[1].Slope = slope;
                _hLpList[1].Enable = bypass;
            }
            this.Invalidate(false); 
        }
        //设置EQ参数
        public void SetEq(int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // eqIndex must lie inside _peqList, otherwise an IndexOutOfRangeException is thrown.
            // Peq.Fc is 32-bit, but fc is limited as in SetHlp: above 65535 it becomes 0,
            // otherwise it is rounded to a 16-bit value.
            _peqList[eqIndex].Gain = gain;
            if (Convert.ToUInt64(fc) > 65535)
                _peqList[eqIndex].Fc = 0;
            else
                _peqList[eqIndex].Fc = Convert.ToUInt16(fc);
            _peqList[eqIndex].Type = type;
            _peqList[eqIndex].Q = Qvalue;
            _peqList[eqIndex].Bypass = bypass;
            this.Invalidate(false);
        }

        #region overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            //画垂直线
            for (int i = 1; i < 4; i++)
            {
                // Vertical lines at one, two and three decades past 10 Hz, that is at 100 Hz, 1
                // kHz and 10 kHz.
                g.DrawLine(bPen, _tableLeft + OffsetX * i, _tableTop, _tableLeft + OffsetX * i, _tableTop + OffsetY * _decCount);
            }

            //画水平线
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft + TableWidth, _tableTop);
            g.DrawLine(bPen, _tableLeft, _tableTop + OffsetY * _decCount, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);

            //画边框
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft, _tableTop + OffsetY * _decCount);
            g.DrawLine(bPen, _tableLeft + TableWidth, _tableTop, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);
            
            StringFormat _stringFormat = new StringFormat(StringFormatFlags.FitBlackBox);
            _stringFormat.Alignment = StringAlignment.Far;
            _stringFormat.LineAlignment = StringAlignment.Far;
            // 画曲线
            DrawCurve(g);
            _stringFormat.Dispose();
            // The BYPASS label is drawn centered over the table; the curve is still drawn
            // underneath it.
            if (_allByPass)
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias; //消除锯齿
                SizeF size = g.MeasureString("BYPASS", new Font("宋体", 12f, FontStyle.Bold));
                g.DrawString("BYPASS", new Font("宋体", 12f, FontStyle.Bold), new SolidBrush(Color.White), new PointF(_tableLeft + (TableWidth - size.Width) / 2, TableTop + TableHeight / 2 - size.Height / 2));
            }
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Order matters here. InlitDrawParameters first sizes the pixel buffers and the scale
            // that DrawCurve reads, then every band and both pass filters are reset to their
            // defaults.
            InlitDrawParameters();
            InitiPeq(_peqCount);
            InitiHlp();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "MyEqIcon";
            this.Size = new Size(157, 93);
            this.ResumeLayout(false);
        }
        #endregion
        #region
        /// <summary>
        /// Passed to filter.dll in arrays. C# structs marshal with sequential layout, so the field
        /// order and types here decide what the native code reads.
        /// </summary>
        public struct Hlp
        {
            public ushort Fc;
            public byte Type;
            public byte Slope;
            public byte Enable;
        }

        /// <summary>
        /// Same marshaling rule as Hlp. Fc is 32-bit here, but SetEq still limits it to 65535.
        /// </summary>
        public struct Peq
        {
            public uint Fc;
            public float Gain;
            public float Q;
            public byte Type;
            public byte Bypass;
        }
        #endregion
        #region DllImports
        //获得总的滤波频响结果
        [DllImport("filter.dll",CallingConvention = CallingConvention.Cdecl)]
        private static extern void FilterCurve(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel);
        //获得总的滤波相位结果
        [DllImport("filter.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void FilterPhaseCurve(Peq[] peq, int peq_size, Hlp[] hlp, int hlp_size, ref float y_Out, int pixel);
        #endregion
    }
}

/*
 * Draws a parametric-equalizer view: a log-frequency grid with gain and phase labels, one response
 * curve per channel, and the draggable control points, with native functions from filter.dll
 * filling float buffers of curve samples. PaintToGraphics does the whole paint in a fixed order:
 * grid and labels, then DrawCurve, then each point's parameters copied from _peqList, then the
 * points, the readout text, the channel name and the bypass banner. The static OutList, PhaseList
 * and ModList dictionaries are keyed by channel name and shared by every instance. OutList and
 * PhaseList cache computed samples, and ModList marks a channel whose cache must be recomputed.
 * The layout from InlitDrawParameters must exist before painting, because the curve buffers and
 * pixel ratios are created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace AppControl
{
    [DefaultProperty("Items")]
    [DefaultEvent("SelectedIndexChanged")]
    public partial class MyEqualizer : PictureBox, IText
    {
        #region 图形插值
        /// <summary>
        /// 当前通道增益值
        /// </summary>
        private float[] _yOutList = null;
        /// <summary>
        /// 相位曲线纵轴数据
        /// </summary>
        private float[] _yPhaseOutList = null;

        /// <summary>
        /// 纵轴增益值比例
        /// </summary>
        private float _ratio = 0;
        /// <summary>
        /// 相位最纵轴比例
        /// </summary>
        private float _phaseRatio = 0;
        /// <summary>
        /// 增益曲线的像素点
        /// </summary>
        private Point[] _eqPointList = null;
        /// <summary>
        /// 相位曲线的像素点
        /// </summary>
        private Point[] _phasePointList = null;
        #endregion
        #region 重复利用的量
        /// <summary>
        /// 鼠标按下时的坐标
        /// </summary>
        private PointF p = new PointF();
        /// <summary>
        /// 鼠标按右键按下时的坐标
        /// </summary>
        private PointF p1 = new PointF();
        /// <summary>
        /// FillY_out and FillPoints are allocated with _pixl entries by InlitDrawParameters and are
        /// replaced whenever the layout is rebuilt.
        /// </summary>
        private float[] FillY_out = null; // 填充曲线Y值
        private Point[] FillPoints = null; // 填充曲线需要的曲线（因为要闭合成曲线区域，因此内部的曲线还需要在前面和后面补充两个点）
        /// <summary>
        /// InlitDrawParameters allocates this with _pixl + 2 entries and sets only the first and
        /// last, at the left and right table edges on the 0 dB row.
        /// </summary>
        private Point[] Start_EndPoints = null; // 曲线首尾（首尾都是一个点，没有Y值，只保持x值）
        #endregion
        /// <summary>
        /// 调用dsp的函数
        /// </summary>
        /// <param name="peq">参数数组</param>
        /// <param name="peq_size">数组大小</param>
        /// <param name="hlp">高低通</param>
        /// <param name="hlp_size">数组大小</param>
        /// <param name="y_Out">存储数据的地方</param>
        /// <param name="pixel">长度</param>
        [DllImport("filter.dll",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        static extern void FilterCurve(Peq[] peq,
            int peq_size,
            Hlp[] hlp,
            int hlp_size,
            ref float y_Out,
            int pixel);

        /// <summary>
        /// 调用dsp的函数
        /// </summary>
        /// <param name="peq">参数数组</param>
        /// <param name="peq_size">数组大小</param>
        /// <param name="hlp">高低通</param>
        /// <param name="hlp_size">数组大小</param>
        /// <param name="y_Out">存储数据的地方</param>
        /// <param name="pixel">长度</param>
        [DllImport("filter.dll",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        static extern void FilterPhaseCurve(Peq[] peq,
            int peq_size,
            Hlp[] hlp,
            int hlp_size,
            ref float y_Out,
            int pixel);

        /// <summary>
        /// 调用dsp的函数
        /// </summary>
        /// <param name="peq">参数数组</param>
        /// <param name="peq_size">数组大小</param>
        /// <param name="hlp">高低通</param>
        /// <param name="hlp_size">数组大小</param>
        /// <param name="y_Out">存储数据的地方</param>
        /// <param name="pixel">长度</param>
        [DllImport("filter.dll",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        static extern void FilterY(Peq[] peq,
            int peq_size,
            Hlp[] hlp,
            int hlp_size,
            ref float y_Out,
            int pixel,
            float minHz,
            float maxHz);

        /// <summary>
        /// 调用dsp的函数
        /// </summary>
        /// <param name="peq">参数数组</param>
        /// <param name="peq_size">数组大小</param>
        /// <param name="hlp">高低通</param>
        /// <param name="hlp_size">数组大小</param>
        /// <param name="y_Out">存储数据的地方</param>
        /// <param name="pixel">长度</param>
        [DllImport("filter.dll",
            CharSet = CharSet.Ansi,
            CallingConvention = CallingConvention.Cdecl)]
        static extern void FilterPhaseY(Peq[] peq,
            int peq_size,
            Hlp[] hlp,
            int hlp_size,
            ref float y_Out,
            int pixel,
            float minHz,
            float maxHz);

        #region 字符串定义
        // 字符串列表
        private Dictionary<string, string> _textList = new Dictionary<string, string>();
        #endregion


        #region 调色板颜色
        /// <summary>
        /// Fifteen colours, copied into _peqBtnColorList by the constructor. Points and HP/LP
        /// handles pick index i % Count, so the 16th point reuses the first colour.
        /// </summary>
        private System.Drawing.Color[] colorlist = new System.Drawing.Color[]
        {
            System.Drawing.Color.Gold,
            System.Drawing.Color.FromArgb(56,157,2),
            System.Drawing.Color.FromArgb(193,227,247),
            System.Drawing.Color.FromArgb(191,188,132),
            System.Drawing.Color.FromArgb(192,0,192),
            System.Drawing.Color.Red,
            System.Drawing.Color.FromArgb(103,165,216),
            System.Drawing.Color.SpringGreen,
            System.Drawing.Color.FromArgb(114,121,60),
            System.Drawing.Color.FromArgb(233,238,238),
            System.Drawing.Color.FromArgb(156,116,132),
            System.Drawing.Color.FromArgb(145,230,232),
            System.Drawing.Color.FromArgb(255,192,255),
            System.Drawing.Color.FromArgb(185,244,45),
            System.Drawing.Color.FromArgb(238,106,167)};
        #endregion

        /// <summary>
        /// 计算结果列表
        /// </summary>
        public static Dictionary<string, float[]> OutList = new Dictionary<string, float[]>();
        /// <summary>
        /// 相位曲线计算结果列表
        /// </summary>
        private static Dictionary<string, float[]> PhaseList = new Dictionary<string, float[]>();
        /// <summary>
        /// 标记参数是否修改
        /// </summary>
        public static Dictionary<string, bool> ModList = new Dictionary<string, bool>();  // 通道 布尔值，指示用户是否修改过参数
        /// <summary>
        /// 修改回调
        /// </summary>
        public event Action<EqItem> EqItemChanged = null;
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MyEqualizer()
        {
            // With UserPaint and AllPaintingInWmPaint, all drawing goes through OnPaint into
            // PaintToGraphics. Double buffering stops flicker during drags, and ResizeRedraw
            // repaints the control after a resize.
            SetStyle(
                       ControlStyles.UserPaint |
                       ControlStyles.ResizeRedraw |
                       ControlStyles.Selectable |
                       ControlStyles.SupportsTransparentBackColor |
                        ControlStyles.AllPaintingInWmPaint |
                       ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer,
                       true);
            this.BackColor = System.Drawing.Color.Black;
            // ToList builds a separate List from the array, so changes to _peqBtnColorList do not
            // touch colorlist.
            _peqBtnColorList= colorlist.ToList();
            #region 初始化字符串
            // These keys are read by DrawText, the bypass banner, InlitMenu, GetLableText and
            // SetLableText. They must be added before InlitMenu runs, because it reads "LockGain"
            // and "LockFreq" from this dictionary.
            _textList.Add("Gain", "Gain： ");
            _textList.Add("Num", "Num： ");
            _textList.Add("Freq", "Freq： ");
            _textList.Add("Q", "Q： ");
            _textList.Add("Bp", "EQ BYPASS");
            _textList.Add("LockGain", "Lock Gain");
            _textList.Add("LockFreq", "Lock Freq");
            #endregion
            InlitMenu();
            // Makes sure colour slot 0 exists and holds the main curve colour.
            if (_colorList.Count == 0)
            {
                _colorList.Add(0, _mainCurveColor);
            }
        }
        #endregion
        #region 绘图函数
        /// <summary>
        /// 写图
        /// </summary>
        public void PaintToGraphics(Graphics g)
        {
            // When no channel is selected, nothing is painted, not even the grid.
            if (string.IsNullOrEmpty(CurChannel))
                return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.Clear(this.BackColor);
            // Fine style draws every horizontal grid row; the other style draws every second row.
            int sep = _formStyle == EqStyle.Fine ? 1 : 2;
            // 绘制横线
            for (int i = sep; i < _decCount; i += sep)
            {
                // Rows run from sep up to _decCount - 1. The top and bottom edges come from the
                // border drawn further down.
                g.DrawLine(dPen, _tableLeft, _tableTop + OffsetY * i, _tableLeft + this.TableWidth, _tableTop + OffsetY * i);
            }
            // 绘制纵线
            for (int i = 1; i < 4; i++)
            {
                // The x axis is logarithmic, with the table's left edge at 10 Hz and one OffsetX
                // per decade. These three heavier lines therefore mark 100 Hz, 1 kHz and 10 kHz,
                // matching the labels placed below.
                g.DrawLine(bPen, _tableLeft + OffsetX * i, _tableTop, _tableLeft + OffsetX * i, _tableTop + OffsetY * _decCount);
            }
            // 画精细线
            if (_formStyle == EqStyle.Fine)
            {
                for (int i = 0; i < 8; i++)
                {
                    // pStepList[i] is added to the start of each of the first three decades. Index
                    // 0 and index 3 are the offsets the labels use for 20 and 50.
                    g.DrawLine(dPen, _tableLeft + pStepList[i], _tableTop, _tableLeft + pStepList[i], _tableTop + OffsetY * _decCount);
                    g.DrawLine(dPen, _tableLeft + OffsetX + pStepList[i], _tableTop, _tableLeft + OffsetX + pStepList[i], _tableTop + OffsetY * _decCount);
                    g.DrawLine(dPen, _tableLeft + OffsetX * 2 + pStepList[i], _tableTop, _tableLeft + OffsetX * 2 + pStepList[i], _tableTop + OffsetY * _decCount);
                }
                // Marks the right end of the axis, where x = OffsetX * (3 + log10(22) - 1). For
                // example, with OffsetX = 100 the line is about 334.2 px from the left edge, at 22
                // kHz.
                g.DrawLine(dPen, _tableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX, _tableTop, _tableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX, _tableTop + OffsetY * _decCount);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    // The coarse style keeps only offsets 0 and 3 in each decade, which are the 20
                    // and 50 positions.
                    if (i == 0 || i == 3)
                    {
                        g.DrawLine(dPen, _tableLeft + pStepList[i], _tableTop, _tableLeft + pStepList[i], _tableTop + OffsetY * _decCount);
                        g.DrawLine(dPen, _tableLeft + OffsetX + pStepList[i], _tableTop, _tableLeft + OffsetX + pStepList[i], _tableTop + OffsetY * _decCount);
                        g.DrawLine(dPen, _tableLeft + OffsetX * 2 + pStepList[i], _tableTop, _tableLeft + OffsetX * 2 + pStepList[i], _tableTop + OffsetY * _decCount);
                    }
                }
            }
            // Drawn in both styles: the first offset after the 10 kHz line, where the 20kHz label
            // sits.
            g.DrawLine(dPen, _tableLeft + OffsetX * 3 + pStepList[0], _tableTop, _tableLeft + OffsetX * 3 + pStepList[0], _tableTop + OffsetY * _decCount);
            // 绘制外边框
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft + TableWidth, _tableTop);
            g.DrawLine(bPen, _tableLeft, _tableTop + OffsetY * _decCount, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);
            g.DrawLine(bPen, _tableLeft, _tableTop, _tableLeft, _tableTop + OffsetY * _decCount);
            g.DrawLine(bPen, _tableLeft + TableWidth, _tableTop, _tableLeft + TableWidth, _tableTop + OffsetY * _decCount);

            StringFormat sf0 = new StringFormat(StringFormatFlags.FitBlackBox);
            sf0.Alignment = StringAlignment.Far;
            sf0.LineAlignment = StringAlignment.Far;
            StringFormat sf = new StringFormat(StringFormatFlags.FitBlackBox);
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Near;
            // 绘制增益数值
            for (int i = 0; i <= _decCount; i += _tickStept)
            {
                // Worked example with _maxTickGain 20 and _steptGain 5: the labels read +20, +15,
                // and so on. Positive values get "+", negatives keep their own "-", and only zero
                // gets the unit, as "0dB".
                int tickg = _maxTickGain - (_steptGain * i);
                string strg = tickg.ToString();
                if (tickg != 0)
                {
                    strg = tickg > 0 ? "+" + tickg : strg;
                }
                else
                {
                    strg = strg + "dB";
                }
                float height = g.MeasureString(strg, m_font).Height;
                // The box ends 6 px left of the table and is centred on the grid row. sf0
                // right-aligns the text inside it.
                RectangleF rect = new RectangleF(0, _tableTop + OffsetY * i - height / 2, _tableLeft - 6, height);
                g.DrawString(strg, m_font, new System.Drawing.SolidBrush(_tickColor), rect, sf0);
            }
            // 绘制相位数值
            float tickheight = g.MeasureString("180°", m_font).Height;
            // The phase scale is drawn as three fixed labels right of the table: 180° at the table
            // top, 0° at the control's vertical middle, and 180° at the table bottom.
            g.DrawString("180°", m_font, new System.Drawing.SolidBrush(_tickColor), new RectangleF(this.Width - _tableRight + 6, _tableTop - tickheight / 2, _tableRight, tickheight), sf);
            g.DrawString("0°", m_font, new System.Drawing.SolidBrush(_tickColor), new RectangleF(this.Width - _tableRight + 6, (this.Height - tickheight) / 2, _tableRight, tickheight), sf);
            g.DrawString("180°", m_font, new System.Drawing.SolidBrush(_tickColor), new RectangleF(this.Width - _tableRight + 6, this.Height - _tableBottom - tickheight / 2, _tableRight, tickheight), sf);

            // 绘制频率数值
            g.DrawString("20Hz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + pStepList[0] - 15), (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("50Hz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + pStepList[3] - 14), (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("100Hz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 1) - 16, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("200Hz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 1 + pStepList[0]) - 16, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("500Hz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 1 + pStepList[3]) - 15, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("1kHz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2) - 13, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("2kHz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2 + pStepList[0]) - 14, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("5kHz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 2 + pStepList[3]) - (int)g.MeasureString("50kHz", m_font).Width / 3, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("10kHz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 3) - (int)g.MeasureString("10kHz", m_font).Width / 2, (int)(_tableTop + OffsetY * 12 + 3)));
            g.DrawString("20kHz", m_font, new System.Drawing.SolidBrush(_tickColor), new Point((int)(_tableLeft + OffsetX * 3 + pStepList[0]) - (int)g.MeasureString("20kHz", m_font).Width / 2, (int)(_tableTop + OffsetY * 12 + 3)));

            // The curves are drawn before the points so that the points stay on top of them.
            DrawCurve(g);

            #region 同步控点参数
            // Copies every parameter of the current channel from _peqList into the matching
            // EqItems entry by index. EqItems must therefore hold at least as many items as
            // _peqList[CurChannel].
            if (_peqList != null && _peqList.ContainsKey(CurChannel))
            {
                for (int i = 0; i < _peqList[CurChannel].Length; i++)
                {
                    EqItem item = EqItems[i];

                    item.Bypass = _peqList[CurChannel][i].Bypass;
                    item.Fc = _peqList[CurChannel][i].Fc;
                    item.Gain = _peqList[CurChannel][i].Gain;
                    item.Q = _peqList[CurChannel][i].Q;
                    item.Type = _peqList[CurChannel][i].Type;
                }
            }
            #endregion

            // DrawOneItem sets both alignments of this StringFormat to Center. That is why the
            // alignment is set back to Near before the channel name is drawn.
            DrawItems(g, sf0);

            if (_isDrawText)
            {
                DrawText(g);
            }
            sf0.Alignment = StringAlignment.Near;
            SizeF chnTextSize = g.MeasureString(this.Text, _chnFont);
            RectangleF chnRect = new RectangleF(_tableLeft + 10, _tableTop + 30, chnTextSize.Width, chnTextSize.Height);
            // Alpha 50 makes the channel name a faint label inside the top-left of the table.
            g.DrawString(this.Text, _chnFont, new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(50, ChnFontColor)), chnRect, sf0);
            sf0.Dispose();
            if (_allByPass)
            {
                // 写字
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The banner text comes from _textList["Bp"]. It is centred horizontally and
                // placed one point-height below the table's vertical middle.
                SizeF sizebp = g.MeasureString(_textList["Bp"], new Font("Calibri", 42, FontStyle.Bold));

                g.DrawString(_textList["Bp"], new Font("Calibri", 42, FontStyle.Bold), new System.Drawing.SolidBrush(System.Drawing.Color.White), new PointF(_tableLeft + (TableWidth - sizebp.Width) / 2, TableTop + (TableHeight / 2 + _eqItemSize.Height)));
            }
        }
        /// <summary>
        /// 当通道总数量变化后调用
        /// </summary>
        public void CallSizeChanged()
        {
            // The same sequence as OnSizeChanged: layout first, because InitiPeq and InitiHlp
            // position points with it. InitiPeq rebuilds every point with default parameters (gain
            // 0, Q 1, evenly spaced frequencies), so calling this discards the current settings.
            InlitDrawParameters();
            InitiPeq(_peqCount, _showNum);
            InitiHlp();
        }

        /// <summary>
        /// 输入位图对象，根据当前控件状态绘制波形图
        /// </summary>
        /// <param name="bitmap">要绘制的bitmap对象</param>
        public void PaintToBitmap(Bitmap bitmap)
        {
            // The Graphics is disposed here; the bitmap stays owned by the caller.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                this.PaintToGraphics(g);
            }
        }
        /// <summary>
        /// 控件默认大小
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // Used by the designer when the control is first placed: 600 by 150 pixels.
                return new Size(600, 150);
            }
        }
        #endregion
    }
}

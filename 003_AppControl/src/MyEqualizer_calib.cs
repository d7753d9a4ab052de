/*
 * Sets up the geometry and the default state, and draws the control points and the parameter
 * readout. InlitDrawParameters turns OffsetX, the table size and the gain ranges into pixel
 * offsets per frequency, pixels per dB and per degree, the 0 dB row and the sample count _pixl,
 * and it allocates the buffers DrawCurve works in. InitiPeq and InitiHlp then rebuild, for every
 * channel key in _visbleList, the PEQ points and the HP/LP handles with default parameters.
 * DrawItems paints EQ points as circles and HP/LP handles as hexagons, coloured by selection and
 * mouse state. DrawText shows the current point's number, frequency, Q and gain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    public partial class MyEqualizer : PictureBox
    {
        #region 初始化
        /// <summary>
        /// 初始化外观参数
        /// </summary>
        public void InlitDrawParameters()
        {

            // Fills eight offsets within a decade for 20, 30, ..., 90. With OffsetX 100, 20 maps
            // to 30.1 px and 50 maps to 69.9 px.
            int j = 0;
            for (int i = 20; i < 100; i += 10)
            {
                _pStepList[j] = (float)(OffsetX * (Math.Log10(i) - 1));
                j++;

            }
            // 像素宽度等于3个decade 和 eQcenterline的宽度
            _pixl = Convert.ToInt32(OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX);

            // One curve sample per pixel column from 10 Hz to 22 kHz. For example, OffsetX 100
            // gives _pixl = 334. The native filter calls are given this count.
            _yOutList = new float[_pixl];
            _yPhaseOutList = new float[_pixl];

            _eqPointList = new Point[_pixl];
            // y6 is the pixel distance from the table top to the 0 dB row. For example, ticks from
            // +20 to -20 on a 240 px table give y3 = 40 and y6 = 120.
            float y3 = Math.Abs(_maxTickGain - _minTickGain);
            float y4 = Math.Abs(_maxTickGain);
            float y6 = this.TableHeight * y4 / y3;
            float y7 = (float)this.TableHeight * (Math.Abs(_maxGain - _minGain)) / y3;
            float y5 = this.TableTop + y6;
            // The gain range cancels out, so _ratio = TableHeight / tick span, in pixels per dB.
            // With the example above that is 240 / 40 = 6 px per dB.
            this._ratio = y7 / Math.Abs(_maxGain - _minGain);
            this._phasePointList = new Point[_pixl];
            // This reduces to TableHeight / 360, so the full table height spans 360 degrees of
            // phase, centred on the 0 dB row. A 240 px table gives about 0.667 px per degree.
            this._phaseRatio = y7 / (360f * (Math.Abs(_maxGain - _minGain)) / y3);
            // Math.Log10(10) - 1 is zero, so buttonleft is TableLeft truncated to int. DrawCurve
            // adds it and then subtracts it again.
            this.buttonleft = (int)(TableLeft + (((float)Math.Log10(10)) - 1) * OffsetX);
            float endp = TableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX;
            this.RCO_Y = this.Height;
            // std_y is the 0 dB row in control coordinates; DrawCurve measures every sample from
            // it.
            this.std_y = (int)y5;
            FillY_out = new float[_pixl];
            FillPoints = new Point[_pixl];
            Start_EndPoints = new Point[_pixl + 2];
            Start_EndPoints[0].X = (int)_tableLeft;
            Start_EndPoints[0].Y = (int)y5;
            Start_EndPoints[_pixl + 1].X = (int)endp;
            Start_EndPoints[_pixl + 1].Y = (int)y5;
        }

        /// <summary>
        /// 初始化peq
        /// </summary>
        /// <param name="peqCount"></param>
        public void InitiPeq(int peqCount, int shownum)
        {
            // Without a current channel no points are built at all.
            if (string.IsNullOrEmpty(CurChannel))
                return;
            // 总长 右边 - 左边
            float TotalLength = TableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX - (TableLeft + (((float)Math.Log10(20)) - 1) * OffsetX);
            // 每个段的间距
            float steft = TotalLength / (peqCount + 1);
            float y3 = Math.Abs(MaxTickGain - MinTickGain);
            float y4 = Math.Abs(MaxTickGain);
            float y6 = this.TableHeight * y4 / y3;
            // Only the keys are used, so hidden channels are reset too. Every channel gets a new
            // Peq array, and its item list is cleared and refilled.
            foreach (var _v in _visbleList)
            {
                var key = _v.Key;
                Peq[] v = new Peq[_peqCount];
                _eqItems[key].Clear();
                // 标记参数已修改
                ModList[key] = true;
                for (int i = 0; i < peqCount; ++i)
                {
                    // 计算控点的位置
                    float ff = TableLeft + (((float)Math.Log10(20)) - 1) * OffsetX + steft * (i + 1) - _eqItemSize.Width / 2f;
                    
                    // Every point starts centred on the 0 dB row.
                    float h2 = TableTop + y6 - _eqItemSize.Height / 2f;
                    // 计算 fs 
                    int dec = (int)((ff + _eqItemSize.Width / 2f - TableLeft) / OffsetX);
                    float n = ff + _eqItemSize.Width / 2f - TableLeft - OffsetX * dec;
                    float fc = (float)Math.Pow(10, n / OffsetX + 1);
                    switch (dec)
                    {
                        case 0:
                            break;
                        case 1:
                            fc = fc * 10;
                            break;
                        case 2:
                            fc = fc * 100;
                            break;
                        case 3:
                            fc = fc * 1000;
                            break;

                    }

                    // 四舍五入小数
                    string nums = "0.".PadRight(FcPlaces + 2, '0');
                    fc = (float)Convert.ToDecimal(fc.ToString(nums));
                    v[i].Type = 0;                   // 默认类型
                    v[i].Gain = 0;                   // 默认增益0
                    v[i].Q = 1;                      // 默认Q值1 
                    v[i].Bypass = 0;                 // 默认旁通禁止  
                    v[i].Fc = Convert.ToUInt32(fc);  // 计算的频率
                    _peqList[key] = v;

                    EqItem item = new EqItem();
                    Rectangle rect = new Rectangle((int)ff, (int)h2, _eqItemSize.Width, _eqItemSize.Height);
                    item.Rectangle = rect;
                    // Each point either cycles through the palette by index or uses the single
                    // _itemColor.
                    if (_itemDiffColor)
                    {
                        int index = i % _peqBtnColorList.Count;
                        item.BackColor = _peqBtnColorList[index];
                    }
                    else
                    {
                        item.BackColor = _itemColor;
                    }
                    item.EqIndex = i;
                    item.Name = i.ToString();
                    item.Text = (i + 1).ToString();
                    // Points at or beyond shownum are created but hidden; the rest follow
                    // _allVisible.
                    if (item.EqIndex >= shownum)
                        item.Visible = false;
                    else
                        item.Visible = _allVisible;
                    _eqItems[key].Add(item);
                }
            }
        }
        /// <summary>
        /// 初始化Lp和Hp
        /// </summary>
        public void InitiHlp()
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            // With no HP/LP parameter store, no handles are built.
            if (_hLpList == null)
                return;
            float y3 = Math.Abs(MaxTickGain - MinTickGain);
            float y4 = Math.Abs(MaxTickGain);
            float y6 = this.TableHeight * y4 / y3;
            foreach (var _v in _visbleList)
            {
                var key = _v.Key;
                _hlpItems[key].Clear();
                // Each index adds an "i_H" handle at the 20 Hz end and an "i_L" handle at the 22
                // kHz end, both on the 0 dB row. MoveHlpItem pairs the two by swapping H and L in
                // the name.
                for (int i = 0; i < _hLpCount; i++)
                {
                    HlpItem item = new HlpItem();
                    item.Name = i + "_H";
                    item.HorL = "H";
                    item.Text = "H";
                    item.HlpIndex = i;

                    HlpItem lownItem = new HlpItem();
                    lownItem.Name = i + "_L";
                    lownItem.HorL = "L";
                    lownItem.Text = "L";
                    lownItem.HlpIndex = i;

                    int index = i % _peqBtnColorList.Count;
                    item.BackColor = _peqBtnColorList[index];
                    lownItem.BackColor = _peqBtnColorList[index];

                    int top = Convert.ToInt32(this.TableTop + y6 - this._hlpItemSize.Height / 2f);
                    int leftl = Convert.ToInt32(this.TableLeft + (((float)Math.Log10(20)) - 1) * OffsetX - this._hlpItemSize.Width / 2f);
                    int leftr = Convert.ToInt32(this.TableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX - this._hlpItemSize.Width / 2f);
                    RectangleF rect = new RectangleF(leftl, top, _hlpItemSize.Width, _hlpItemSize.Height);
                    item.Rectangle = rect;
                    RectangleF lRect = new RectangleF(leftr, top, _hlpItemSize.Width, _hlpItemSize.Height);
                    lownItem.Rectangle = lRect;


                    item.Visible = _allVisible;
                    lownItem.Visible = _allVisible;

                    _hlpItems[key].Add(item);
                    _hlpItems[key].Add(lownItem);
                    // Entry 0 is the high-pass (type 0, 20 Hz) and entry 1 is the low-pass (type
                    // 1, 22000 Hz). Both start disabled with slope 0. The array is replaced on
                    // each iteration, so every channel keeps one pair whatever _hLpCount is.
                    Hlp[] list = new Hlp[2];
                    list[0].Type = 0;
                    list[0].Enable = 0;
                    list[0].Fc = 20;
                    list[0].Slope = 0;


                    list[1].Type = 1;
                    list[1].Enable = 0;
                    list[1].Fc = 22000;
                    list[1].Slope = 0;

                    _hLpList[key] = list;
                }
            }
        }

        #endregion



        #region 控点
        /// <summary>
        /// 绘制一个Item
        /// </summary>
        /// <param name="g"></param>
        /// <param name="format"></param>
        /// <param name="item"></param>
        private void DrawOneItem(Graphics g, StringFormat format, IItem item)
        {
            // Hidden points are neither drawn nor labelled.
            if (!item.Visible)
                return;
            Color backColor, borderColor;
            #region 颜色计算
            // A selected point uses alpha 100 for the fill and 215 for the border, from its own
            // colour or _activeItemColor. Otherwise the mouse state chooses: Hover 100/225,
            // Pressed 150/255, and Normal or anything else 50/200.
            if (item.IsSelect)
            {
                if (_itemDiffColor)
                {
                    backColor = Color.FromArgb(100, item.BackColor);
                    borderColor = Color.FromArgb(215, item.BackColor);
                }
                else
                {
                    backColor = Color.FromArgb(100, _activeItemColor);
                    borderColor = Color.FromArgb(215, _activeItemColor);
                }
            }
            else
            {
                switch (item.MouseState)
                {
                    case ControlState.Hover:
                        backColor = Color.FromArgb(100, item.BackColor);
                        borderColor = Color.FromArgb(225, item.BackColor);
                        break;
                    case ControlState.Pressed:
                        backColor = Color.FromArgb(150, item.BackColor);
                        borderColor = Color.FromArgb(255, item.BackColor);
                        break;
                    case ControlState.Normal:
                        backColor = Color.FromArgb(50, item.BackColor);
                        borderColor = Color.FromArgb(200, item.BackColor);

                        break;
                    default:
                        backColor = Color.FromArgb(50, item.BackColor);
                        borderColor = Color.FromArgb(200, item.BackColor);
                        break;
                }
            }
            #endregion
            // 画图
            if (item is EqItem)
            {
                // EQ points are circles filling their rectangle. Anything else is drawn as a
                // hexagon.
                g.FillEllipse(new System.Drawing.SolidBrush(backColor), item.Rectangle);
                g.DrawEllipse(new Pen(borderColor, 2f), item.Rectangle);
            }
            else
            {
                DrawRegularPoly(g, item as HlpItem, backColor, borderColor);
            }
            // This changes the caller's StringFormat as well, which PaintToGraphics accounts for
            // afterwards.
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            SizeF iSize = g.MeasureString(item.Text, _btnTextFont);
            // The label is centred in the rectangle, shifted 1 px right and down, and uses the
            // border colour.
            RectangleF btnRect = new RectangleF(item.Rectangle.X + (item.Rectangle.Width - iSize.Width) / 2 + 1, item.Rectangle.Y + (item.Rectangle.Height - iSize.Height) / 2 + 1, iSize.Width, iSize.Height);
            g.DrawString(item.Text, _btnTextFont, new System.Drawing.SolidBrush(borderColor), btnRect, format);
        }
        /// <summary>
        /// 绘制控点
        /// </summary>
        /// <param name="g"></param>
        /// <param name="format"></param>
        private void DrawItems(Graphics g, StringFormat format)
        {
            // HP/LP handles are drawn after the EQ points, so they cover them where the two
            // overlap.
            foreach (var item in EqItems)
            {
                DrawOneItem(g, format, item);
            }
            foreach (var item in HlpItems)
            {
                DrawOneItem(g, format, item);
            }
        }
        /// <summary>
        /// 绘制高低通控点的正六边形
        /// </summary>
        /// <param name="g"></param>
        /// <param name="item"></param>
        /// <param name="backcolor"></param>
        /// <param name="bordercolor"></param>
        private void DrawRegularPoly(Graphics g, HlpItem item, Color backcolor, Color bordercolor)
        {
            // Six vertices at 60° steps on the ellipse inside the rectangle, starting at the
            // rightmost point. Because y grows downward, they run clockwise on screen.
            double step = Math.PI / 3;
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < 6; i++)
            {
                double angle = step * i;
                PointF point = new PointF();
                point.X = (float)(item.Rectangle.X + item.Rectangle.Width / 2f + item.Rectangle.Width / 2f * Math.Cos(angle));
                point.Y = (float)(item.Rectangle.Y + item.Rectangle.Height / 2f + item.Rectangle.Height / 2f * Math.Sin(angle));
                points.Add(point);
            }
            // The outline is drawn before the fill, so the half-transparent fill covers the inner
            // half of the 2 px border. FillPath closes the open figure by itself.
            g.DrawPolygon(new Pen(bordercolor, 2f), points.ToArray());
            GraphicsPath path = new GraphicsPath();
            path.AddLines(points.ToArray());
            g.FillPath(new System.Drawing.SolidBrush(backcolor), path);
        }
        #endregion

        #region 绘制均衡器文字
        /// <summary>
        /// 绘制均衡器文字
        /// </summary>
        /// <param name="g"></param>
        private void DrawText(Graphics g)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            // 显示颜色
            System.Drawing.Color NC = System.Drawing.Color.FromArgb(31, 101, 255);
            System.Drawing.Color TC = System.Drawing.Color.FromArgb(31, 101, 255);
            // With no parameter lists at all, there is nothing to show.
            if (_peqList.Keys.Count == 0)
                return;
            float gain = _peqList[CurChannel][_currEqIndex].Gain;
            // For example, -7.5 dB shows the gain value in yellow and 12 dB shows it in red. Up to
            // 6 dB in magnitude keeps the label blue.
            if (Math.Abs(gain) > 10.0)
            {
                NC = System.Drawing.Color.FromArgb(255, 0, 0);
            }
            else if (Math.Abs(gain) > 6.0)
            {
                NC = System.Drawing.Color.FromArgb(255, 255, 0);
            }
            // The fields sit at fixed x offsets 0, 70, 180, 270 and 310 from the table's left
            // edge, 4 px from the top. The point number is shown 1-based.
            g.DrawString(_textList["Num"] + (_currEqIndex + 1), base.Font, new System.Drawing.SolidBrush(TC), _tableLeft, 4);
            g.DrawString(_textList["Freq"] + _peqList[CurChannel][_currEqIndex].Fc + "Hz", base.Font, new System.Drawing.SolidBrush(TC), _tableLeft + 70, 4);
            g.DrawString(_textList["Q"] + _peqList[CurChannel][_currEqIndex].Q, base.Font, new System.Drawing.SolidBrush(TC), _tableLeft + 180, 4);
            g.DrawString(_textList["Gain"], base.Font, new System.Drawing.SolidBrush(TC), _tableLeft + 270, 4);
            g.DrawString(gain + "dB", base.Font, new System.Drawing.SolidBrush(NC), _tableLeft + 310, 4);
        }
        #endregion
    }
}

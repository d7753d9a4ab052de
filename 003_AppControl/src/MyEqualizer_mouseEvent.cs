/*
 * Renders the response curves into an off-screen bitmap the size of the table, then copies it onto
 * the target Graphics at the table's origin. Each channel key in _visbleList is processed, with
 * the current channel last so it is drawn on top. Its magnitude, and phase when shown, comes from
 * the OutList and PhaseList caches if ModList says it is unchanged, and from the native filter
 * functions otherwise; the flag is then cleared. Samples are converted to pixel rows with _ratio
 * and _phaseRatio around std_y and clamped just outside the table. Only the current channel gets a
 * filled area and a phase line.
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
        #region 重绘界面
        /// <summary>
        /// 绘图函数
        /// </summary>
        /// <param name="g"></param>
        public void DrawCurve(Graphics g)
        {
            // In the designer nothing is drawn, not even the bitmap.
            if (this.DesignMode)
                return;
            // 图片大小变化时重新新建缓冲图片
            if (bmpBuff != null)
            {
                // The buffer is recreated whenever the table's integer size changes.
                if (bmpBuff.Width != (int)this.TableWidth || bmpBuff.Height != (int)this.TableHeight)
                {
                    this.grpBuff.Dispose();
                    this.bmpBuff.Dispose();
                    this.bmpBuff = null;
                }
            }
            if (bmpBuff == null)
            {
                this.bmpBuff = new Bitmap((int)this.TableWidth, (int)this.TableHeight);
                this.grpBuff = Graphics.FromImage(this.bmpBuff);
            }
            // The other channels go first and the current channel last, so its curve is drawn over
            // the rest.
            var keys = new List<string>();
            foreach (var item in _visbleList)
            {
                if (item.Key != CurChannel)
                {
                    keys.Add(item.Key);
                }
            }
            keys.Add(CurChannel);
            // A transparent clear lets the grid behind the table show through.
            this.grpBuff.Clear(Color.Transparent);
            foreach (var _chan in keys)
            {
                // These locals hide the fields of the same names; the fields only supply the
                // lengths. Each channel gets fresh arrays, which can safely be stored as cache
                // entries.
                float[] _yOutList = new float[this._yOutList.Length];
                float[] _yPhaseOutList = new float[this._yPhaseOutList.Length];
                Point[] _phasePointList = new Point[this._phasePointList.Length];
                Point[] _eqPointList = new Point[this._eqPointList.Length];
                Point startp = new Point(0, 0);
                Point endp = new Point(this.Width, 0);
                List<Point> points = new List<Point>();
                Point lastPoint = new Point(0, 0);
                var _peq = new Peq[1];
                // A channel whose parameter entry exists but is null is skipped.
                if (_peqList.ContainsKey(_chan) && _peqList[_chan] == null)
                    continue;
                _peq[0] = _peqList[_chan][_currEqIndex];
                var hlpCount = 0;
                var _hLpList = new Hlp[2];
                // The native call gets a private two-entry HP/LP copy, or a count of 0 when there
                // are no handles. A slope within range of HpfTypeValueList is replaced by the
                // value at that index; a slope outside it is passed unchanged.
                if (_hLpCount > 0)
                {
                    for (int i = 0; i < _hLpList.Length; i++)
                    {
                        _hLpList[i] = new Hlp();
                        _hLpList[i].Enable = this._hLpList[_chan][i].Enable;
                        _hLpList[i].Fc = this._hLpList[_chan][i].Fc;
                        _hLpList[i].Slope = this._hLpList[_chan][i].Slope;
                        _hLpList[i].Type = this._hLpList[_chan][i].Type;
                    }
                    hlpCount = 2;
                    if (HpfTypeValueList != null)
                    {
                        for (int i = 0; i < _hLpList.Length; i++)
                        {
                            if (HpfTypeValueList.Length > _hLpList[i].Slope)
                            {
                                _hLpList[i].Slope = HpfTypeValueList[_hLpList[i].Slope];
                            }
                        }
                    }
                }
                // The cache is used only if the channel is unmodified and the cached length equals
                // the current _pixl. A resize therefore forces a recompute. The native function
                // fills _pixl floats starting at the first element, using the first _showNum PEQ
                // entries.
                if (OutList.ContainsKey(_chan) && ModList.ContainsKey(_chan) && !ModList[_chan] && (_yOutList.Length == OutList[_chan].Length))
                {
                    _yOutList = OutList[_chan];
                }
                else
                {
                    // 调用封装好的函数
                    FilterCurve(_peqList[_chan], _showNum, _hLpList, hlpCount, ref _yOutList[0], _pixl);
                    OutList[_chan] = _yOutList;
                }
                #region 绘制相位曲线
                if (_showPhase)
                {
                    if (PhaseList.ContainsKey(_chan) && ModList.ContainsKey(_chan) && !ModList[_chan] && (_yPhaseOutList.Length == PhaseList[_chan].Length))
                    {
                        _yPhaseOutList = PhaseList[_chan];
                    }
                    else
                    {
                        // 调用封装好的函数
                        FilterPhaseCurve(_peqList[_chan], _showNum, _hLpList, hlpCount, ref _yPhaseOutList[0], _pixl);
                        PhaseList[_chan] = _yPhaseOutList;
                    }
                }
                // Cleared whether or not the phase was computed, so later paints use the cache
                // until a setter or drag marks the channel again.
                ModList[_chan] = false;
                #endregion
                // Hidden channels are still computed and cached but not drawn.
                if (!_visbleList[_chan])
                {
                    continue;
                }
                int minTop = Convert.ToInt32(_tableTop);
                int maxTop = Convert.ToInt32(_tableTop + TableHeight);
                #region m_FillPoints部分代码
                // 计算表格下方填充区域
                for (int i = 0; i < this._pixl; i++)
                {
                    // Adding and then subtracting buttonleft leaves x = RCO_X + i. y is std_y -
                    // _ratio * dB + 1; for example, std_y 130, 6 px/dB and +3 dB give row 113.
                    _eqPointList[i].X = this.RCO_X + i + this.buttonleft;
                    _eqPointList[i].Y = Convert.ToInt32((float)this.std_y - this._ratio * _yOutList[i]) + 1;

                    lastPoint = _eqPointList[i];
                    // Drawn points are clamped one pixel outside the table, while the fill copy is
                    // clamped onto the edge rows.
                    if (_eqPointList[i].Y > maxTop)                   // 比表格底部还低
                    {
                        _eqPointList[i].Y = maxTop + 1;
                        lastPoint.Y = maxTop;
                    }
                    else if (_eqPointList[i].Y < minTop)         // 比表格顶部还高
                    {

                        _eqPointList[i].Y = minTop - 1;
                        lastPoint.Y = minTop;
                    }
                    // 点不低于表格底部时加入填充区域
                    if (lastPoint.Y <= maxTop)
                    {
                        // The fill and curve points are shifted into bitmap coordinates, whose
                        // origin is the table's top-left.
                        lastPoint.X = lastPoint.X - buttonleft;
                        lastPoint.Y = lastPoint.Y - Convert.ToInt32(_tableTop);
                        points.Add(lastPoint);
                    }
                    // 绘制eq曲线的x y值耦合缩小偏移量
                    _eqPointList[i].X = _eqPointList[i].X - buttonleft;
                    _eqPointList[i].Y = _eqPointList[i].Y - Convert.ToInt32(_tableTop);
                    // 勾画相位曲线
                    if (_showPhase)
                    {
                        _phasePointList[i].X = this.RCO_X + i + this.buttonleft;
                        _phasePointList[i].Y = Convert.ToInt32((float)this.std_y - this._phaseRatio * _yPhaseOutList[i]) + 1;
                        if (_phasePointList[i].Y > maxTop)                   // 比表格底部还低
                        {
                            _phasePointList[i].Y = maxTop + 1;
                        }
                        else if (_phasePointList[i].Y < minTop)         // 比表格顶部还高
                        {
                            _phasePointList[i].Y = minTop - 1;
                        }
                        _phasePointList[i].X = _phasePointList[i].X - buttonleft;
                        _phasePointList[i].Y = _phasePointList[i].Y - Convert.ToInt32(_tableTop);
                    }

                }



                // With no samples (a _pixl of 0), the whole method ends here, including the final
                // DrawImage.
                if (points.Count == 0)
                    return;
                // Pads the polyline with vertical runs below its first and last points, plus
                // points on the maxTop row, so FillPolygon closes an area under the curve.
                startp = points[0];
                endp = points[points.Count - 1];
                // 记录起始点的y值
                int s0 = maxTop - startp.Y;
                for (int i = 0; i < s0; ++i)
                {
                    // 补全起点的y值
                    points.Insert(0, new Point(startp.X, startp.Y + i));
                }
                int s1 = maxTop - endp.Y;
                // 补全终点的y值
                for (int i = 0; i < s1; ++i)
                {
                    points.Add(new Point(endp.X, endp.Y + i));
                }
                int s2 = endp.X - startp.X;
                for (int i = 0; i < s2; ++i)
                {
                    points.Add(new Point(startp.X + 1, maxTop));
                }
                // Channels without an entry in LineColorList are computed but never drawn.
                if (LineColorList.ContainsKey(_chan))
                {
                    if (_chan == CurChannel)
                    {
                        grpBuff.FillPolygon(fillBrush, points.ToArray());
                        // 要在绘制控件前绘制相位曲线
                        if (_showPhase)
                        {
                            //给相位曲线重新着色
                            grpBuff.DrawLines(phcurve_pen, _phasePointList);
                        }
                        Pen pp = new Pen(LineColorList[_chan], 2);
                        grpBuff.DrawLines(pp, _eqPointList);
                    }
                    else
                    {
                        Pen pp0 = new Pen(LineColorList[_chan], 2);
                        grpBuff.DrawLines(pp0, _eqPointList);
                    }
                }
                #endregion
            }
            // The bitmap is drawn 1 px right of the table's left edge so the border line stays
            // visible.
            if (g != null)
                g.DrawImage(bmpBuff, _tableLeft + 1, _tableTop);
        }
        #endregion
    }
}

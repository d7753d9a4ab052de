/*
 * Handles dragging for the two kinds of control: OnMouseMove calls MoveEqItem or MoveHlpItem while
 * _isBtnDown is set. Each takes the mouse offset from the field p (set on mouse down), clamps the
 * new rectangle to the 20 Hz to 22 kHz span (and, for EQ points, to the gain limits), and converts
 * the position back to parameters. It writes those parameters into both the item and _peqList or
 * _hLpList, then repaints and raises PeqMoved or HlpMoved. After a move, p is reset to the
 * rectangle's new centre, so later offsets are measured from there.
 */
using System;

using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    public partial class MyEqualizer : PictureBox
    {
        #region 均衡器控点
        /// <summary>
        /// 移动EQ按钮控件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="e"></param>
        private void MoveEqItem(EqItem item, MouseEventArgs e)
        {
            // Ignores moves that arrive without an active press, and moves of hidden points.
            if (!_isBtnDown)
                return;
            if (!item.Visible)
                return;

            RectangleF rect = item.Rectangle;
            // 由频率推导横轴的最小值
            float min = TableLeft + OffsetX * (float)(Math.Log10(20) - 1) - item.Rectangle.Width / 2;
            // 由频率推导横轴的最大值
            float max = TableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX - rect.Width / 2;
            // 增益变多，位置变上
            // 增益最大对应的偏移量
            float y3 = Math.Abs(MaxTickGain - MinTickGain);
            // min_y and max_y are the top-edge limits that put the centre at MaxGain and at
            // MinGain. For example, ticks from +20 to -20 on 240 px with gains of ±15 give 30 px
            // and 210 px, each minus half the height.
            float y4 = Math.Abs(MaxTickGain - MaxGain);
            // 纵轴最大值
            float y5 = this.TableHeight * y4 / y3 - rect.Height / 2;

            float y8 = Math.Abs(MaxTickGain - MinGain);
            float y9 = this.TableHeight * y8 / y3 - rect.Height / 2;
            float min_y = this.TableTop + y5;
            float max_y = this.TableTop + y9;
            // New position = old rectangle plus mouse position minus p.
            float curX = rect.X + e.X - p.X;
            float curY = rect.Y + e.Y - p.Y;
            if (curX < min)
            {
                curX = min;
            }
            if (curX > max)
            {
                curX = max;
            }
            if (curY < min_y)
            {
                curY = min_y;
            }
            if (curY > max_y)
            {
                curY = max_y;
            }

            // A frequency lock freezes horizontal movement, and a gain lock freezes vertical
            // movement. With either lock set, the other axis still moves.
            if (item.LockParameter != LockType.Fc)
            {
                rect.X = Convert.ToInt32(curX);
                // The same decade conversion as InitiPeq. The result is rounded to FcPlaces,
                // capped at 22000 and stored as whole hertz.
                int dec = (int)((curX + rect.Width / 2 - TableLeft) / OffsetX);
                float n = (float)(curX + rect.Width / 2 - TableLeft - OffsetX * dec);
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
                string nums = "0.".PadRight(FcPlaces + 2, '0');
                fc = (float)Convert.ToDecimal(fc.ToString(nums));
                if (fc > 22000)
                    fc = 22000;
                _peqList[CurChannel][item.EqIndex].Fc = item.Fc = Convert.ToUInt32(fc);
            }
            if (item.LockParameter != LockType.Gain)
            {
                rect.Y = Convert.ToInt32(curY);
                float maxg = MaxTickGain;
                float ming = MinTickGain;
                // The centre offset from the table top maps linearly onto the tick range and is
                // rounded to 0.1 dB. For example, 60 px on a 240 px table with ±20 ticks gives 20
                // - 10 = 10.0 dB.
                float yt = (float)(curY + rect.Width / 2 - TableTop);
                float ym = yt / TableHeight * (maxg - ming);
                float ybyta = MaxTickGain - ym;
                _peqList[CurChannel][item.EqIndex].Gain = item.Gain = (float)Convert.ToDecimal(ybyta.ToString("0.0"));
            }
            // If the rectangle did not move, there is no repaint and no event.
            if (item.Rectangle.Location == rect.Location)
                return;
            item.Rectangle = rect;
            this.Invalidate(false);
            // p becomes the rectangle's top-left plus half its width on both axes.
            p.X = rect.X + (rect.Width + 0) / 2;
            p.Y = rect.Y + (rect.Width + 0) / 2;
            if (PeqMoved == null)
                return;
            PeqMoved(item.EqIndex, e);
        }
        /// <summary>
        /// 移动Hlp按钮控件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="e"></param>
        private void MoveHlpItem(HlpItem item, MouseEventArgs e)
        {
            // Handles move horizontally only, and only their frequency changes.
            if (string.IsNullOrEmpty(CurChannel))
                return;

            #region 一些计算

            if (!_isBtnDown)
                return;
            if (!item.Visible)
                return;
            // 得到控件的矩形大小
            RectangleF rect = item.Rectangle;
            // 计算左边界
            float min = TableLeft + OffsetX * (float)(Math.Log10(20) - 1) - rect.Width / 2;
            // 记算右边界
            float max = TableLeft + OffsetX * 3 + (((float)Math.Log10(22)) - 1) * OffsetX - rect.Width / 2;

            // 计算当前坐标
            float curX = rect.Left + e.X - p.X;
            if (curX < min)
            {
                curX = min;
            }
            if (curX > max)
            {
                curX = max;
            }
            #endregion
            #region 判断Hp
            // A high-pass handle may not pass its low-pass partner's left edge, and the reverse.
            // The partner found by the name swap is used without a null check, so it must be
            // present in HlpItems.
            if (item.HorL == "H")
            {
                HlpItem Litem =null;
                foreach (var lItem in HlpItems)
                {
                    if(lItem.Name == item.Name.Replace("H","L"))
                    {
                        Litem = lItem;
                        break;
                    }
                }
                if (curX > Litem.Rectangle.Left)
                    curX = Litem.Rectangle.Left;
            }
            else if (item.HorL == "L")
            {
                HlpItem Hitem = null;
                foreach (var bItem in HlpItems)
                {
                    if (bItem.Name == item.Name.Replace("L", "H"))
                    {
                        Hitem = bItem;
                        break;
                    }
                }
                if (curX < Hitem.Rectangle.Left)
                    curX = Hitem.Rectangle.Left;
            }
            #endregion
            rect.X = curX;
            // 计算所在的十倍频程区间及区间内的偏移
            int dec = (int)((rect.Left + this._hlpItemSize.Width / 2f - TableLeft) / OffsetX);
            float n = rect.Left + _hlpItemSize.Width / 2f - TableLeft - OffsetX * dec;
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
            string nums = "0.".PadRight(FcPlaces + 2, '0');
            // 四舍五入
            fc = (float)Convert.ToDecimal(fc.ToString(nums));
            // Hlp.Fc is a ushort. Capping at 22000 keeps the value inside its range for
            // Convert.ToUInt16.
            if (fc > 22000)
                fc = 22000;
            // Entry 0 holds the high-pass and entry 1 the low-pass, as laid out by InitiHlp.
            if (item.HorL == "H")
            {
                _hLpList[CurChannel][0].Fc = Convert.ToUInt16(fc);
            }
            else
            {
                _hLpList[CurChannel][1].Fc = Convert.ToUInt16(fc);

            }
            item.Fc = Convert.ToUInt16(fc);

            if (item.Rectangle.Location == rect.Location)
                return;
            item.Rectangle = rect;
            this.Invalidate(false);
            p.X = rect.X + (rect.Width + 0) / 2;
            p.Y = rect.Y + (rect.Width + 0) / 2;
            if (HlpMoved == null)
                return;
            HlpMoved(this, e);
        }

        #endregion
    }

}

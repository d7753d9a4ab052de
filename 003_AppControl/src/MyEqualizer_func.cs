/*
 * Connects the WinForms events to the equalizer state. Painting and resizing go through
 * PaintToGraphics and the rebuild sequence. A mouse press picks an EQ point or HP/LP handle and
 * starts a drag. A left-button move either updates hover state or drags through MoveEqItem or
 * MoveHlpItem; a right-button move adjusts Q. Release clears the drag. The Call* methods let
 * outside code inject the same events with plain coordinates. The setters change _peqList or
 * _hLpList, move the matching rectangle and raise ModList flags, so DrawCurve recomputes that
 * channel on the next paint. GetLableText and SetLableText exchange the display strings.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace AppControl
{
    public partial class MyEqualizer : PictureBox, IText
    {
        #region 重载事件
        /// <summary>
        /// 在Paint事件上重绘
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Screen painting and PaintToBitmap share one drawing routine.
            Graphics g = e.Graphics;
            this.PaintToGraphics(g);
        }
        /// <summary>
        /// 在修改大小事件上重绘
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A zero size, for example while minimised, skips the rebuild. Any other size change
            // resets every point to its defaults, because InitiPeq is called.
            if (Width != 0 && Height != 0)
            {
                this.InlitDrawParameters();
                InitiPeq(_peqCount, _showNum);
                InitiHlp();
            }
        }

        /// <summary>
        /// 重写鼠标移动事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.DesignMode)
                return;
            // This local p hides the field p. The drag code in MoveEqItem reads the field, which
            // is set on mouse down.
            Point p = e.Location;
            if (e.Button == MouseButtons.Left)
            {
                // With no press in progress, only hover states change. The selected EQ point and
                // the selected HP/LP handle are skipped so their states stay as they are.
                if (!_isBtnDown)
                {
                    #region EQ点部分
                    foreach (EqItem item in EqItems)
                    {
                        if (item == CurrEqItem)
                        {
                            continue;
                        }
                        if (item.Rectangle.Contains(p))
                        {
                            item.MouseState = ControlState.Hover;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                    #endregion
                    #region Hp/Lp部分
                    foreach (HlpItem item in HlpItems)
                    {
                        if (item == SelectedHlpItem)
                        {
                            continue;
                        }
                        if (item.Rectangle.Contains(p))
                        {
                            item.MouseState = ControlState.Hover;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                    #endregion
                }
                else
                {
                    // The channel is marked as modified before each drag step, so DrawCurve does
                    // not reuse its cached curve.
                    if (_selectType == NodeType.Peq)//鼠标点中Eq控点
                    {
                        ModList[CurChannel] = true;
                        MoveEqItem(CurrEqItem, e);
                    }
                    else//鼠标点中高低通控点
                    {
                        ModList[CurChannel] = true;
                        MoveHlpItem(SelectedHlpItem, e);
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {//按下右键后Q增宽时变高，变窄时变低
                if (!_isBtnDown)
                    return;
                // Each 2 px of horizontal movement changes Q by 0.1; for example, moving 10 px
                // right adds 0.5. p1.X advances on each event, so the change is incremental. Q is
                // clamped to 0.27 to 15.
                float Qvalue = _peqList[CurChannel][CurrEqItem.EqIndex].Q;
                float F_y = (e.Location.X - p1.X) / 2 * 0.1f + Qvalue;
                p1.X = e.X;
                if (F_y > 15)
                {
                    F_y = 15;
                }
                if (F_y < 0.27)
                {
                    F_y = 0.27f;
                }
                // Round-tripping through the invariant culture rounds Q to two decimals, whatever
                // the system's decimal separator is.
                _peqList[CurChannel][CurrEqItem.EqIndex].Q = float.Parse(F_y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                this.Invalidate(false);
                // ModList is set whether or not someone handles PeqMoved.
                ModList[CurChannel] = true;
                if (PeqMoved == null)
                    return;
                PeqMoved(CurrEqItem.EqIndex, e);
            }
        }
        /// <summary>
        /// 外部滚动调节
        /// </summary>
        public void CallMouseMove(bool left, bool middle, bool right, double x, double y)
        {
            // Only one button is passed on, in the priority left, middle, right. Coordinates are
            // truncated to int, and the click and wheel counts are 0.
            System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs
                (
                (left ? MouseButtons.Left : middle ? MouseButtons.Middle : right ? MouseButtons.Right : MouseButtons.None)
                , 0, (int)x, (int)y, 0
                );
            OnMouseMove(e);
        }
        /// <summary>
        /// 在鼠标离开时自动触发
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.DesignMode)
                return;

            // Only EQ points other than the current one are set back to Normal; HP/LP handle
            // states are left as they are.
            foreach (EqItem item in EqItems)
            {
                if (item != CurrEqItem)
                {
                    item.MouseState = ControlState.Normal;
                    this.Invalidate(false);
                }
            }
        }
        /// <summary>
        /// 鼠标离开
        /// </summary>
        public void CallMouseLeave()
        {
            this.OnMouseLeave(EventArgs.Empty);
        }
        /// <summary>
        /// 重写鼠标按下事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            //e.Location 是鼠标指针相对于控件的座位
            if (this.DesignMode)
                return;
            // As in OnMouseMove, this local p hides the field; the field is set separately for the
            // drag.
            Point p = e.Location;
            bool inBtn = false;
            // 左键按下
            if (e.Button == MouseButtons.Left)
            {
                // First pass: a click on a visible point that is not current only makes it current
                // and stops, so inEqBtn stays false and the general search below handles it. A
                // click on the already current point starts the drag directly.
                bool inEqBtn = false;
                bool inHlpBtn = false;
                #region 判断鼠标是否在Eq上
                foreach (EqItem item in EqItems)
                {
                    if (!item.Visible)
                        continue;
                    if (!item.Rectangle.Contains(p))
                        continue;
                    if (_currEqIndex != item.EqIndex)
                    {
                        this.CurrEqIndex = item.EqIndex;  //选中当前控点
                        break;                       //后面不再搜索

                    }
                    else
                    {
                        inEqBtn = true;
                        _isBtnDown = true;          //点击状态
                        this.p.X = e.X;
                        this.p.Y = e.Y;
                        break;
                    }
                }
                #endregion
                #region 判断鼠标是否在Hlp上
                // A handle counts here only if a handle is already selected and it is of the same
                // H or L kind as the handle clicked.
                foreach (HlpItem item in HlpItems)
                {
                    if (!item.Rectangle.Contains(p))
                        continue;
                    if (_selectedHlpItem == null)
                    {
                        continue;
                    }
                    if (_selectedHlpItem.HorL != item.HorL)
                        continue;
                    {
                        inHlpBtn = true;
                        _isBtnDown = true;          //点击状态
                        this.p.X = e.X;
                        this.p.Y = e.Y;
                        break;
                    }
                }
                #endregion
                // 判断按下的是否为同一个控件
                #region 控件按下
                // 选中的控点类型是EQ 且 在Eq按钮上按下
                if (_selectType == NodeType.Peq && inEqBtn)
                {
                    CurrEqItem.IsSelect = true;
                    _selectType = NodeType.Peq;

                    if (EqPressed != null)
                    {
                        EqPressed(this, e);
                    }
                }
                else if ((_selectType == NodeType.Hp && inHlpBtn)
              || (_selectType == NodeType.Lp && inHlpBtn))
                {
                    _selectedHlpItem.IsSelect = true;
                    if (HLpPressed != null)
                    {
                        HLpPressed(this, e);
                    }

                }
                #endregion
                #region 1、在Eq按钮上按下
                else
                {
                    // General search: every visible EQ point under the cursor becomes current,
                    // pressed and selected, and starts a drag; every other point is deselected. If
                    // circles overlap, each hit is handled in turn, so the last one stays current.
                    foreach (EqItem item in EqItems)
                    {
                        if (item.Rectangle.Contains(p))
                        {
                            if (!item.Visible)
                                continue;
                            if (item != CurrEqItem)
                            {
                                this.CurrEqIndex = item.EqIndex;  //选中当前控点
                                item.MouseState = ControlState.Pressed;
                                this.Invalidate(false);
                            }
                            else
                            {
                                item.MouseState = ControlState.Pressed;
                                this.Invalidate(false);
                            }
                            item.IsSelect = true;
                            _selectType = NodeType.Peq;
                            _isBtnDown = true;      //点击状态
                            this.p.X = e.X;
                            this.p.Y = e.Y;
                            inBtn = true;
                        }
                        else
                        {
                            item.IsSelect = false;
                            item.MouseState = ControlState.Normal;
                            this.Invalidate(false);
                        }
                    }
                    if (inBtn)
                    {
                        // 触发Eq按钮按下的操作
                        if (EqPressed != null)
                        {
                            EqPressed(this, e);
                        }
                    }
                    #endregion
                    #region 2、在高低通按钮上按下
                    else
                    {
                        // Reached only when no EQ point was hit. The handle under the cursor
                        // becomes the selected handle, and the selection type follows its H or L
                        // kind.
                        foreach (HlpItem item in HlpItems)
                        {
                            if (item.Rectangle.Contains(p))
                            {
                                if (item != SelectedHlpItem)
                                {
                                    _selectedHlpItem = item;
                                    _selectedHlpIndex = item.HlpIndex;
                                    item.MouseState = ControlState.Pressed;
                                    this.Invalidate(false);
                                }
                                else
                                {
                                    item.MouseState = ControlState.Pressed;
                                    this.Invalidate(false);
                                }
                                item.IsSelect = true;
                                _selectType = item.HorL == "H" ? NodeType.Hp : NodeType.Lp;
                                _isBtnDown = true;      //点击状态
                                this.p.X = e.X;
                                this.p.Y = e.Y;
                                inBtn = true;
                            }
                            else
                            {
                                item.IsSelect = false;
                                item.MouseState = ControlState.Normal;
                                this.Invalidate(false);
                            }
                        }
                        if (inBtn)
                        {
                            // 触发高低通按钮按下的操作
                            if (HLpPressed != null)
                            {
                                HLpPressed(this, e);
                            }
                        }
                        #endregion
                    }
                }
            }
            // 右键按下
            else if (e.Button == MouseButtons.Right)
            {
                // A right press on a point sets the selection type to Peq. A hidden point under
                // the cursor ends the handler at once. Only when EqType is true does the point
                // become current and start a Q drag from p1.
                foreach (EqItem item in EqItems)
                {
                    if (!item.Rectangle.Contains(p))
                        continue;
                    if (!item.Visible)
                        return;
                    _selectType = NodeType.Peq;
                    if (EqType)
                    {
                        // 只能修改一个参数
                        this._currEqItem = item;
                        this._currEqIndex = item.EqIndex;
                        item.MouseState = ControlState.Pressed;
                        _isBtnDown = true;      //点击状态
                        this.p1.X = e.X;
                        this.p1.Y = e.Y;
                        inBtn = true;
                    }
                }
                if (inBtn)
                {
                    // 触发Eq按钮按下的操作
                    if (EqPressed != null)
                    {
                        EqPressed(this, e);
                    }
                }
            }

        }
        /// <summary>
        /// 在Eq控件外部按动
        /// </summary>
        /// <param name="left"></param>
        /// <param name="middle"></param>
        /// <param name="right"></param>
        public void CallMouseDown(bool left, bool middle, bool right, double x, double y)
        {
            // Builds the event the same way as CallMouseMove and passes it to OnMouseDown.
            System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs
            (
            (left ? MouseButtons.Left : middle ? MouseButtons.Middle : right ? MouseButtons.Right : MouseButtons.None)
            , 0, (int)x, (int)y, 0
            );
            OnMouseDown(e);
        }
        /// <summary>
        /// 重载鼠标UP事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.DesignMode)
                return;
            Point p = e.Location;
            bool inBtn = false;
            // Every release ends any drag, whichever button is released.
            _isBtnDown = false;
            // 左键按下松开
            if (e.Button == MouseButtons.Left)
            {
                #region Eq部分
                // On left release, a non-current point under the cursor gets hover state. The
                // current point stays selected only if the cursor is still over it.
                foreach (EqItem item in EqItems)
                {
                    if (!item.Visible)
                        continue;
                    // 如果不是当前控点
                    if (item != CurrEqItem)
                    {
                        if (item.Rectangle.Contains(p))
                        {
                            item.MouseState = ControlState.Hover;
                            inBtn = true;
                        }
                        else
                        {
                            item.MouseState = ControlState.Normal;
                        }
                    }
                    else
                    {
                        if (item.Rectangle.Contains(p))
                        {
                            item.IsSelect = true;
                            inBtn = true;
                        }
                        else
                        {
                            item.IsSelect = false;
                        }
                    }
                }
                if (inBtn)
                {
                    // 触发EQ松开的事件
                    if (EqMouseUp != null)
                    {
                        EqMouseUp(this, e);
                    }
                }
                #endregion
                #region CutFilter部分
                else
                {
                    // Reached only when no EQ point is under the cursor. Only in this left-button
                    // path does base.OnMouseUp raise the standard MouseUp event.
                    foreach (HlpItem item in HlpItems)
                    {
                        if (item.Rectangle.Contains(p))
                            inBtn = true;
                    }
                    if (inBtn)
                    {
                        // 触发Hlp 松开的事件
                        if (HlpMouseUp != null)
                        {
                            HlpMouseUp(this, e);
                        }
                    }
                    base.OnMouseUp(e);
                }
                #endregion
            }
            else if (e.Button == MouseButtons.Right)
            {
                // 判断鼠标在控点范围内
                if (CurrEqItem.Rectangle.Contains(e.Location))
                {
                    foreach (ToolStripItem item in CtextMenu.Items)
                    {
                        if (item is ToolStripMenuItem)
                        {
                            ToolStripMenuItem targetItem = item as ToolStripMenuItem;
                            // 设置锁定参数菜单的选中状态
                            if ((LockType)targetItem.Tag == CurrEqItem.LockParameter && (LockType)CurrEqItem.LockParameter != LockType.None)
                            {
                                targetItem.Checked = true;
                            }
                            else
                            {
                                targetItem.Checked = false;
                            }

                        }
                    }
                }
                else
                {
                    // _isBtnDown was cleared at the start of this method, so this test passes
                    // whenever the right button is released away from the current point.
                    if (!_isBtnDown)
                        base.OnMouseUp(e);
                }
            }
        }
        /// <summary>
        /// 在Eq控件外部松开
        /// </summary>
        /// <param name="left"></param>
        /// <param name="middle"></param>
        /// <param name="right"></param>
        public void CallMouseUp(bool left, bool middle, bool right, double x, double y)
        {
            // The same button mapping as CallMouseMove, passed to OnMouseUp.
            System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs
            (
            (left ? MouseButtons.Left : middle ? MouseButtons.Middle : right ? MouseButtons.Right : MouseButtons.None)
            , 0, (int)x, (int)y, 0
            );
            OnMouseUp(e);
        }
        #endregion
        /// <summary>
        /// 得到m_HlpCutoffItems的HorlL对应的高低通项
        /// </summary>
        /// <param name="HorL">“Hr L</param>
        /// <returns></returns>
        private HlpItem GetHlpItem(string chan, string HorL)
        {
            if (_hlpItems == null)
                return null;
            // Returns the first item of the channel whose HorL matches. Where several handles
            // share a kind, only the first is found.
            foreach (HlpItem item in _hlpItems[chan])
            {
                if (item.HorL == HorL)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// 设置高低通控点的频率
        /// </summary>
        /// <param name="HorL">“H” 或者 “L” 或者 "ALL"</param>
        public void SetHlpFc(string chan, string HorL, float fc)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            HlpItem item = GetHlpItem(chan, HorL);
            if (item == null)
                return;
            RectangleF rect = item.Rectangle;
            // Places the handle's centre at the log position of fc. For example, OffsetX 100 and
            // fc 1000 put the centre 200 px right of the table's left edge.
            rect.X = (float)(TableLeft + (Math.Log10((double)fc) - 1) * OffsetX - _hlpItemSize.Width / 2f);
            item.Rectangle = rect;
            if (HorL == "H")
            {
                // The flag is only ever raised here, never cleared; DrawCurve clears it after
                // recomputing. Values of fc above 65535 make Convert.ToUInt16 throw.
                ModList[chan] = ModList[chan] || (_hLpList[chan][0].Fc != Convert.ToUInt16(fc));
                _hLpList[chan][0].Fc = Convert.ToUInt16(fc);
            }
            else
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][1].Fc != Convert.ToUInt16(fc));
                _hLpList[chan][1].Fc = Convert.ToUInt16(fc);
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通控点的斜率
        /// </summary>
        /// <param name="slope"></param>
        public void SetHlpSlope(string chan,string HorL, byte slope)
        {
            // Any HorL other than "H" updates entry 1, the low-pass.
            if (HorL == "H")
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][0].Slope != slope);
                _hLpList[chan][0].Slope = slope;
            }
            else
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][1].Slope != slope);
                _hLpList[chan][1].Slope = slope;
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通控点的是否旁通
        /// </summary>
        /// <param name="bypass"></param>
        public void SetHlpBypass(string chan, string HorL, byte bypass)
        {
            // The bypass byte is stored in the Enable field of the HP/LP entry.
            if (HorL == "H")
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][0].Enable != bypass);
                _hLpList[chan][0].Enable = bypass;
            }
            else
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][1].Enable != bypass);
                _hLpList[chan][1].Enable = bypass;
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通控件
        /// </summary>
        /// <param name="fc">频率</param>
        /// <param name="slope">斜率</param>
        /// <param name="bypass">旁通</param>
        public void SetHlp(string chan, string HorL, float fc, byte slope, byte bypass)
        {
            // Sets the frequency, slope and bypass in one step, and marks the channel modified if
            // any of them differs.
            HlpItem item = GetHlpItem(chan, HorL);
            if (item == null)
                return;
            RectangleF rect = item.Rectangle;
            rect.X = (float)(TableLeft + (Math.Log10((double)fc) - 1) * OffsetX - _hlpItemSize.Width / 2f);
            item.Rectangle = rect;
            if (HorL == "H")
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][0].Fc != Convert.ToUInt16(fc) || _hLpList[chan][0].Slope != slope || _hLpList[chan][0].Enable != bypass);

                _hLpList[chan][0].Fc = Convert.ToUInt16(fc);
                _hLpList[chan][0].Slope = slope;
                _hLpList[chan][0].Enable = bypass;
            }
            else
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][1].Fc != Convert.ToUInt16(fc) || _hLpList[chan][1].Slope != slope || _hLpList[chan][1].Enable != bypass);

                _hLpList[chan][1].Fc = Convert.ToUInt16(fc);
                _hLpList[chan][1].Slope = slope;
                _hLpList[chan][1].Enable = bypass;
            }
            this.Invalidate(false);
        }

        /// <summary>
        /// 设置Eq控点的增益
        /// </summary>
        public void SetEqGain(int eqIndex, float gain)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            EqItem item = _eqItems[CurChannel][eqIndex];
            float y3 = Math.Abs(_maxTickGain - _minTickGain);
            float y4 = Math.Abs(_maxTickGain - gain);
            RectangleF rect = item.Rectangle;
            // Puts the circle's centre on the gain's row. For example, ±20 ticks on 240 px with a
            // gain of -5 give 150 px, minus half the height and 0.5.
            rect.Y = this.TableTop + this.TableHeight * (y4 / y3) - this._eqItemSize.Height / 2f - 0.5F;
            ModList[CurChannel] = ModList[CurChannel] || (_peqList[CurChannel][eqIndex].Gain != gain);
            // Both the item and the parameter store get the same value, so the next paint's sync
            // loop agrees with them.
            _eqItems[CurChannel][eqIndex].Gain = _peqList[CurChannel][eqIndex].Gain = gain;
            item.Rectangle = rect;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq控点的频率
        /// </summary>
        public void SetEqFc(int eqIndex, float fc)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            EqItem item = _eqItems[CurChannel][eqIndex];
            RectangleF rect = item.Rectangle;
            // The x position is rounded to whole pixels. Fc is stored through Convert.ToUInt16, so
            // values above 65535 throw.
            rect.X = Convert.ToInt32(TableLeft + (Math.Log10((double)fc) - 1) * OffsetX - this._eqItemSize.Width / 2f);
            ModList[CurChannel] = ModList[CurChannel] || (_peqList[CurChannel][eqIndex].Fc != Convert.ToUInt16(fc));
            _eqItems[CurChannel][eqIndex].Fc = _peqList[CurChannel][eqIndex].Fc = Convert.ToUInt16(fc);
            item.Rectangle = rect;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq控点的预设类型
        /// </summary>
        public void SetEqType(int eqIndex, byte type)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            // Type, Q and bypass do not move the point; only the stored values and the dirty flag
            // change.
            ModList[CurChannel] = ModList[CurChannel] || (_peqList[CurChannel][eqIndex].Type != type);
            _eqItems[CurChannel][eqIndex].Type = _peqList[CurChannel][eqIndex].Type = type;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq控点的固定q值
        /// </summary>
        public void SetEqQ(int eqIndex, float Qvalue)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            ModList[CurChannel] = ModList[CurChannel] || (_peqList[CurChannel][eqIndex].Q != Qvalue);
            _eqItems[CurChannel][eqIndex].Q = _peqList[CurChannel][eqIndex].Q = Qvalue;
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置Eq控点的旁通
        /// </summary>
        public void SetEqBypass(int eqIndex, byte bypass)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            ModList[CurChannel] = ModList[CurChannel] || (_peqList[CurChannel][eqIndex].Bypass != bypass);
            _eqItems[CurChannel][eqIndex].Bypass = _peqList[CurChannel][eqIndex].Bypass = bypass;

            this.Invalidate(false);
        }
        /// <summary>
        /// 统一设置Eq的 Type,Gain,Fc,Q,Bypass
        /// </summary>
        public void SetEq(int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            if (string.IsNullOrEmpty(CurChannel))
                return;
            EqItem item = _eqItems[CurChannel][eqIndex];
            RectangleF rect = item.Rectangle;
            float y3 = Math.Abs(_maxTickGain - _minTickGain);
            float y4 = Math.Abs(_maxTickGain - gain);
            // Positions both axes at once, the same way SetEqGain and SetEqFc do.
            rect.Y = _tableTop + TableHeight * (y4 / y3) - this._eqItemSize.Height / 2f - 0.5F;
            rect.X = TableLeft + ((float)Math.Log10(fc) - 1) * OffsetX - _eqItemSize.Width / 2f;

            ModList[CurChannel] = ModList[CurChannel] || ((_peqList[CurChannel][eqIndex].Gain != gain) || (_peqList[CurChannel][eqIndex].Fc != Convert.ToUInt16(fc))
                || _peqList[CurChannel][eqIndex].Type != type || _peqList[CurChannel][eqIndex].Q != Qvalue || _peqList[CurChannel][eqIndex].Bypass != bypass);
            _eqItems[CurChannel][eqIndex].Gain = _peqList[CurChannel][eqIndex].Gain = gain;
            _eqItems[CurChannel][eqIndex].Fc = _peqList[CurChannel][eqIndex].Fc = Convert.ToUInt16(fc);
            _eqItems[CurChannel][eqIndex].Type = _peqList[CurChannel][eqIndex].Type = type;
            _eqItems[CurChannel][eqIndex].Q = _peqList[CurChannel][eqIndex].Q = Qvalue;
            _eqItems[CurChannel][eqIndex].Bypass = _peqList[CurChannel][eqIndex].Bypass = bypass;
            item.Rectangle = rect;
            this.Invalidate(false);
        }

        /// <summary>
        /// 设置其他通道的Eq控点
        /// </summary>
        /// <param name="chan">通道</param>
        /// <param name="eqIndex">Eq点</param>
        /// <param name="gain">增益</param>
        /// <param name="fc">中心频率</param>
        /// <param name="Qvalue">Q值</param>
        /// <param name="type">类型</param>
        /// <param name="bypass">旁通</param>
        public void SetOtherEq(string chan, int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // The comparison runs before the writes below. When SetEq runs for the current
            // channel, its values already match and it adds no further change to the flag.
            ModList[chan] = ModList[chan] || ((_peqList[chan][eqIndex].Gain != gain) || (_peqList[chan][eqIndex].Fc != Convert.ToUInt16(fc))
                  || _peqList[chan][eqIndex].Type != type || _peqList[chan][eqIndex].Q != Qvalue || _peqList[chan][eqIndex].Bypass != bypass);
            _peqList[chan][eqIndex].Gain = gain;
            _peqList[chan][eqIndex].Fc = Convert.ToUInt16(fc);
            _peqList[chan][eqIndex].Type = type;
            _peqList[chan][eqIndex].Q = Qvalue;
            _peqList[chan][eqIndex].Bypass = bypass;
            if (chan == CurChannel)
            {
                // SetEq sets the point's values and moves its rectangle to them.
                SetEq(eqIndex, type, fc, gain, Qvalue, bypass);
            }
            this.Invalidate(false);
        }
        /// <summary>
        /// 设置高低通控点
        /// </summary>
        /// <param name="chan">通道</param>
        /// <param name="HorL">种类</param>
        /// <param name="fc">频率</param>
        /// <param name="slope">斜率</param>
        /// <param name="bypass">旁通</param>
        public void SetOtherHlp(string chan, string HorL, float fc, byte slope, byte bypass)
        {
            // Updates the parameters even when no handle exists for the channel; only
            // repositioning the handle depends on GetHlpItem.
            if (HorL == "H")
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][0].Fc != Convert.ToUInt16(fc) || _hLpList[chan][0].Slope != slope || _hLpList[chan][0].Enable != bypass);

                _hLpList[chan][0].Fc = Convert.ToUInt16(fc);
                _hLpList[chan][0].Slope = slope;
                _hLpList[chan][0].Enable = bypass;
            }
            else
            {
                ModList[chan] = ModList[chan] || (_hLpList[chan][1].Fc != Convert.ToUInt16(fc) || _hLpList[chan][1].Slope != slope || _hLpList[chan][1].Enable != bypass);

                _hLpList[chan][1].Fc = Convert.ToUInt16(fc);
                _hLpList[chan][1].Slope = slope;
                _hLpList[chan][1].Enable = bypass;
            }
            HlpItem item = GetHlpItem(chan, HorL);
            if (item == null)
                return;
            RectangleF rect = item.Rectangle;
            rect.X = (float)(TableLeft + (Math.Log10((double)fc) - 1) * OffsetX - _hlpItemSize.Width / 2f);
            item.Rectangle = rect;
            this.Invalidate(false);
        }

        /// <summary>
        /// 得到菜单的字符串
        /// </summary>
        /// <returns></returns>
        public string GetLableText()
        {
            // Produces "Name|Text" pairs separated by ";", without a trailing separator. This is
            // the format SetLableText reads.
            string txt = "";
            txt += "Gain" + "|" + _textList["Gain"] + ";";
            txt += "Num" + "|" + _textList["Num"] + ";";
            txt += "Freq" + "|" + _textList["Freq"] + ";";
            txt += "Q" + "|" + _textList["Q"] + ";";
            txt += "Bp" + "|" + _textList["Bp"] + ";";
            txt += "LockGain" + "|" + _textList["LockGain"] + ";";
            txt += "LockFreq" + "|" + _textList["LockFreq"];
            return txt;
        }
        /// <summary>
        /// 设置文本|文字集合字符串
        /// </summary>
        public void SetLableText(string NameAndTexts)
        {
            try
            {
                if (string.IsNullOrEmpty(NameAndTexts))
                    return;
                // Entries with fewer than two parts are skipped and extra parts are ignored.
                // Unknown names are added to the dictionary. Texts cannot contain "|" or ";".
                string[] items = NameAndTexts.Split(';');
                foreach (string item in items)
                {
                    string[] texts = item.Split('|');
                    if (texts.Length < 2)
                    {
                        continue;
                    }
                    _textList[texts[0]] = texts[1];      // 修改成”频率: “
                    if (texts[0] == "LockGain" || texts[0] == "LockFreq")
                    {
                        // The lock menu items are looked up by the names InlitMenu gave them.
                        CtextMenu.Items[texts[0]].Text = texts[1];
                    }
                }
                this.Invalidate(false);
            }
            catch
            {

            }
        }
    }
}

/*
 * Hosts the AppControl.MyEqualizer surface in WPF: it paints with GDI+ into a Bitmap sharing pixel
 * memory with a WriteableBitmap, which OnRender draws at the element's size. Mouse input is
 * forwarded in element coordinates, with redraws after releases and drags. When the user moves a
 * filter point, the move handlers compare the equalizer's items with CSysMess.CurMess for this
 * Channel, store changed copies back and push them onto updateStack. A 10 ms timer drains that
 * stack on the UI thread through FrameBuild.UpdateAm and PeqChanged. SetEQ and SetHlpf carry
 * values the other way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Imaging;
using AppControl;
using System.Timers;
using DevOperate;
using System.Drawing.Imaging;
using System.Windows.Input;
using WpfApp.Operation;

namespace WpfApp.Control
{
    public class MyEqualizer : FrameworkElement
    {
        public AppControl.MyEqualizer Eq
        {
            get { return _eq; }
        }

        WriteableBitmap wbmp;
        /// <summary>
        /// Key used to index CurMess's PeqList, HpfList and LpfList; set only inside the assembly.
        /// </summary>
        public string Channel { get; internal set; }
        /// <summary>
        /// Stack count left after the previous tick's pop; an equal count on a later tick means
        /// nothing was pushed in between.
        /// </summary>
        int lastUpdateCount = 0;
        /// <summary>
        /// Fires on a thread-pool thread every 10 ms while enabled; each tick sends at most one
        /// queued change.
        /// </summary>
        System.Timers.Timer updateTimer = new System.Timers.Timer(10);
        Stack<object> updateStack = new Stack<object>();
        AppControl.MyEqualizer _eq = new AppControl.MyEqualizer();
        public event Action<object> PeqChanged = null;
        public MyEqualizer()
        {
            Eq.ActiveItemColor = System.Drawing.Color.Yellow;
            Eq.AllByPass = false;
            Eq.BtnTextFont = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Eq.DecCount = 12;
            Eq.Dock = System.Windows.Forms.DockStyle.Bottom;
            Eq.EqItemSize = new System.Drawing.Size(16, 16);
            Eq.FcPlaces = ((byte)(0));
            Eq.HlpItemSize = new System.Drawing.Size(20, 20);
            Eq.IsDrawText = true;
            Eq.ItemDiffColor = true;
            Eq.Location = new System.Drawing.Point(2, 23);
            Eq.MaxGain = 15;
            Eq.MaxTickGain = 18;
            Eq.MinGain = -15;
            Eq.MinTickGain = -18;
            Eq.Name = "Eq";
            Eq.SelectedHlpIndex = 0;
            Eq.SelectType = AppControl.MyEqualizer.NodeType.Peq;
            Eq.ShowLockMenu = true;
            Eq.Size = new System.Drawing.Size(809, 234);
            Eq.SteptGain = 3;
            Eq.TabIndex = 0;
            Eq.TableBottom = 20F;
            Eq.TableLeft = 35F;
            Eq.TableRight = 35F;
            Eq.TableTop = 20F;
            Eq.TabStop = false;
            Eq.TextFont = new System.Drawing.Font("Arial", 8F);
            Eq.TickStept = 2;
            Eq.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            Eq.BrightLineColor = System.Drawing.Color.FromArgb(128, 128, 128);
            Eq.DarkLineColor = System.Drawing.Color.FromArgb(96, 96, 96);
            Eq.TickColor = System.Drawing.Color.White;

            Eq.EqType = true;
            Eq.ShowPhase = false;
            updateTimer.Elapsed += UpdateTimer_Elapsed;
            Eq.PeqMoved += Eq_PeqMoved;
            Eq.HlpMoved += Eq_HlpMoved;
        }

        public event Action RenderSizeChanged;
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (this.RenderSize.Width != 0 && this.RenderSize.Height != 0)
            {
                Eq.CallSizeChanged();
                if (RenderSizeChanged != null)
                    RenderSizeChanged();
            }
        }

        public void Redraw()
        {
            // Repaints into the existing shared buffer; if the size changed, BuildGraphics has
            // already replaced the buffer and painted once.
            if (this.RenderSize.Height != 0 && this.RenderSize.Width != 0)
            {
                BuildGraphics();
                // Lock keeps WPF off the back buffer while GDI+ writes to it; the whole-bitmap
                // dirty rect makes WPF pick up the new pixels on Unlock.
                wbmp.Lock();
                _eq.PaintToGraphics(gra);
                gra.Flush();
                wbmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                wbmp.Unlock();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (this.RenderSize.Width != 0 && this.RenderSize.Height != 0)
            {
                BuildGraphics();
                dc.DrawImage(wbmp, new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
                base.OnRender(dc);
            }
        }

        int width = 0;
        int height = 0;
        Bitmap bmp = null;
        Graphics gra = null;
        private void BuildGraphics()
        {
            // Sizes are compared after truncation to int, e.g. 800.6 by 234.2 gives 800 by 234, so
            // layout changes within the same pixel size keep the current buffers.
            if (wbmp == null || _eq.Width != (int)this.RenderSize.Width || _eq.Height != (int)this.RenderSize.Height)
            {
                _eq.Size = new System.Drawing.Size((int)this.RenderSize.Width, (int)this.RenderSize.Height);
                width = (int)this.RenderSize.Width;
                height = (int)this.RenderSize.Height;
                wbmp = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
                // The GDI+ Bitmap wraps the WriteableBitmap's back buffer with the same stride;
                // Format24bppRgb stores bytes blue, green, red, matching Bgr24, so drawing on gra
                // writes straight into the WPF pixels.
                bmp = new Bitmap(width, height, wbmp.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, wbmp.BackBuffer);
                gra = Graphics.FromImage(bmp);
                wbmp.Lock();
                _eq.PaintToGraphics(gra);
                gra.Flush();
                wbmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                wbmp.Unlock();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _eq.CallMouseLeave();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            _eq.CallMouseUp(e.LeftButton == MouseButtonState.Pressed,
                           e.MiddleButton == MouseButtonState.Pressed,
                           e.RightButton == MouseButtonState.Pressed, point.X, point.Y);

            // A release always redraws, a move redraws only while left or right is held, and a
            // press does not redraw.
            Redraw();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            _eq.CallMouseDown(e.LeftButton == MouseButtonState.Pressed,
                           e.MiddleButton == MouseButtonState.Pressed,
                           e.RightButton == MouseButtonState.Pressed, point.X, point.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            _eq.CallMouseMove(e.LeftButton == MouseButtonState.Pressed,
                           e.MiddleButton == MouseButtonState.Pressed,
                           e.RightButton == MouseButtonState.Pressed, point.X, point.Y);

            if (e.LeftButton == MouseButtonState.Pressed||e.RightButton == MouseButtonState.Pressed)
                Redraw();
        }

        #region  communication
        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so the stack and handlers are touched only inside
            // BeginInvoke on the dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Example: three entries pushed; the first tick pops the newest, leaving 2 and
                // lastUpdateCount 2; with no push before the next tick, 2 equals 2, so the stack
                // is cleared and the timer stops.
                if (lastUpdateCount == updateStack.Count)
                {
                    lastUpdateCount = 0;
                    updateStack.Clear();
                    updateTimer.Stop();
                }
                else
                {
                    object am = updateStack.Pop();
                    DevOperate.FrameBuild.UpdateAm(DevOperate.CSysMess.CurDevRow, am, false);                   
                    if (PeqChanged != null)
                        PeqChanged(am);
                    lastUpdateCount = updateStack.Count;
                }
            }));
        }

        private void Eq_HlpMoved(object sender, EventArgs e)
        {
            if (CSysMess.CurDevRow != null)
            {
                // Tick work is queued to the dispatcher and cannot run until this handler returns,
                // so the pushes below are seen by the first tick.
                if (!updateTimer.Enabled)
                    updateTimer.Start();
                DevMess mess = CSysMess.CurMess;
                var item = Eq.SelectedHlpItem;
                if (item != null)
                {
                    ProHlpf hlpf = null;
                    // HorL selects the high-pass ("H") or low-pass ("L") list; the entry is
                    // cloned, changed and stored back in place of the original rather than edited
                    // where it sits.
                    if (item.HorL == "H")
                        hlpf = (ProHlpf)mess.HpfList[Channel].Clone();
                    else if (item.HorL == "L")
                        hlpf = (ProHlpf)mess.LpfList[Channel].Clone();
                    // Only Bypass and Fc are compared and written; Fc is truncated to uint, so
                    // 1000.7 is stored as 1000.
                    if (hlpf.Hlpf.Bypass != item.Bypass || hlpf.Hlpf.Fc != item.Fc)
                    {
                        hlpf.Hlpf.Bypass = item.Bypass;
                        hlpf.Hlpf.Fc = (uint)item.Fc;
                        if (item.HorL == "H")
                            mess.HpfList[Channel] = hlpf;
                        else if (item.HorL == "L")
                            mess.LpfList[Channel] = hlpf;
                        updateStack.Push(hlpf);
                    }
                }
            }
        }

        private void Eq_PeqMoved(object sender, EventArgs e)
        {
            if (CSysMess.CurDevRow != null)
            {
                if (!updateTimer.Enabled)
                    updateTimer.Start();
                DevMess mess = CSysMess.CurMess;
                // Reads the equalizer item at each stored band's index, so Eq.EqItems needs at
                // least as many items as PeqList[Channel]; SetEQ's AddItem call provides them.
                for (int i = 0; i < mess.PeqList[Channel].Length; i++)
                {
                    ProPeq peq = (ProPeq)mess.PeqList[Channel][i].Clone();
                    EqItem item = Eq.EqItems[i];
                    // A band counts as changed if any of Bypass, Fc, Gain, Q or Type differs; each
                    // changed band is pushed separately.
                    if (peq.Peq.Bypass != item.Bypass || peq.Peq.Fc != item.Fc || peq.Peq.Gain != item.Gain || peq.Peq.Q != item.Q||peq.Peq.Type!=item.Type)
                    {
                        peq.Peq.Bypass = item.Bypass;
                        peq.Peq.Fc = item.Fc;
                        peq.Peq.Gain = item.Gain;
                        peq.Peq.Q = item.Q;
                        peq.Peq.Type = item.Type;
                        mess.PeqList[Channel][i] = peq;
                        updateStack.Push(peq);
                    }
                }
            }
        }

        /// <param name="chan">if not current channel,it's other channel,second ouput channel</param>
        public void SetHlpf(string chan, string HorL, Hlpf hlpf)
        {
            if (chan == Channel)
            {
                Eq.SetHlp(Channel, HorL,(float)hlpf.Fc, hlpf.Type, hlpf.Bypass);
            }
            else
            {
                Eq.SetOtherHlp(chan, HorL, (float)hlpf.Fc, hlpf.Type, hlpf.Bypass);
            }
        }

        /// <param name="chan">if not current channel,it's other channel,second ouput channel</param>
        public void SetEQ(string chan, int idx, Peq peq)
        {
            if (chan == Channel)
            {
                // AddItem runs first so index idx exists in EqItems before SetEq writes to it.
                AddItem(idx);
                _eq.SetEq(idx, peq.Type, (float)peq.Fc, peq.Gain, peq.Q, peq.Bypass);
            }
            else
            {
                _eq.SetOtherEq(chan, idx, peq.Type, (float)peq.Fc, peq.Gain, peq.Q, peq.Bypass);
            }
        }

        public void AddItem(int idx)
        {
            // Adds at most one item per call, at the end of the list: with 2 items and idx 5, one
            // item labelled "6" with EqIndex 5 lands at list position 2.
            if (_eq.EqItems.Count <= idx)
            {
                EqItem item = new EqItem();
                item.EqIndex = idx;
                item.IsSelect = false;
                item.MouseState = AppControl.ControlState.Normal;
                item.Name = idx.ToString();
                item.Rect = new System.Drawing.Rectangle(0, 0, 0, 0);
                item.Text = (idx + 1).ToString();
                _eq.EqItems.Add(item);
            }
        }
        #endregion
    }
}

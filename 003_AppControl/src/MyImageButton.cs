/*
 * A PictureBox-based button that swaps among four images by mouse state and enabled flags, and
 * draws its Text on top. Mouse events update a private ControlState through SetState, which
 * repaints only on a real change; OnPaint then picks the image. A click copies DialogResult to the
 * owning form. An optional ToolTip is created lazily and disposed with the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 以图片显示各鼠标状态的按钮，文字画在图片上
    /// </summary>
    public class MyImageButton : PictureBox
    {
        private Image _normalImage;
        private Image _hoverImage;
        private Image _downImage;
        private Image _disEnableImage;
        private Color _fontColor = Color.White;
        private bool _isEnabled = true;
        private ContentAlignment _textAlign = ContentAlignment.MiddleCenter;
        private string _toolTipText;
        private ToolTip _toolTip;
        private ControlState _state = ControlState.Normal;

        public MyImageButton()
        {
            // Double buffering avoids flicker on state changes, and ResizeRedraw repaints because
            // the image is stretched to the client area.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        #region 属性

        /// <summary>
        /// 正常图片
        /// </summary>
        [Description("正常图片"), Category("附加属性")]
        public Image NormalImage
        {
            get { return _normalImage; }
            set { _normalImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 悬浮图片
        /// </summary>
        [Description("悬浮图片"), Category("附加属性")]
        public Image HoverImage
        {
            get { return _hoverImage; }
            set { _hoverImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 按下图片
        /// </summary>
        [Description("按下图片"), Category("附加属性")]
        public Image DownImage
        {
            get { return _downImage; }
            set { _downImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 禁用图片
        /// </summary>
        [Description("禁用图片"), Category("附加属性")]
        public Image DisEnableImage
        {
            get { return _disEnableImage; }
            set { _disEnableImage = value; this.Invalidate(); }
        }

        /// <summary>
        /// 文字颜色
        /// </summary>
        [Description("文字颜色"), Category("附加属性")]
        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; this.Invalidate(); }
        }

        /// <summary>
        /// 为 false 时显示禁用图片
        /// </summary>
        [DefaultValue(true), Description("是否显示为可用"), Category("附加属性")]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; this.Invalidate(); }
        }

        /// <summary>
        /// 文字对齐方式
        /// </summary>
        [DefaultValue(typeof(ContentAlignment), "MiddleCenter"), Description("文字对齐方式"), Category("附加属性")]
        public ContentAlignment TextAlign
        {
            get { return _textAlign; }
            set { _textAlign = value; this.Invalidate(); }
        }

        /// <summary>
        /// 提示文字
        /// </summary>
        [Description("提示文字"), Category("附加属性")]
        public string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value;
                // The ToolTip is created only when the first non-empty text arrives; later values,
                // even empty ones, are passed to the existing one.
                if (_toolTip == null && !string.IsNullOrEmpty(value)) _toolTip = new ToolTip();
                if (_toolTip != null) _toolTip.SetToolTip(this, value);
            }
        }

        /// <summary>
        /// 单击时设给所在窗体的结果
        /// </summary>
        [DefaultValue(typeof(DialogResult), "None"), Description("单击时返回给窗体的结果"), Category("附加属性")]
        public DialogResult DialogResult { get; set; }

        #endregion

        #region 鼠标和绘制

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            SetState(ControlState.Hover);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetState(ControlState.Normal);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button shows the pressed image.
            if (e.Button == MouseButtons.Left) SetState(ControlState.Pressed);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // After release the state is Hover if the pointer is still over the button and Normal
            // otherwise, so releasing outside does not leave it highlighted.
            SetState(this.ClientRectangle.Contains(e.Location) ? ControlState.Hover : ControlState.Normal);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Form form = this.FindForm();
            // DialogResult None leaves the form untouched; any other value is set on the form,
            // which closes a modal form.
            if (form != null && this.DialogResult != DialogResult.None) form.DialogResult = this.DialogResult;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The text is drawn in OnPaint, so a text change needs a repaint.
            this.Invalidate();
        }

        private void SetState(ControlState state)
        {
            // Repeated mouse events with the same state cause no repaint.
            if (_state == state) return;
            _state = state;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            // Chooses the image: when disabled, the disabled image if set; otherwise the down
            // image when pressed, and the hover image in any other non-normal state. Each case
            // falls back to the normal image when its own image is null.
            Image img = _normalImage;
            if (!_isEnabled || !this.Enabled)
            {
                if (_disEnableImage != null) img = _disEnableImage;
            }
            else if (_state == ControlState.Pressed && _downImage != null)
            {
                img = _downImage;
            }
            else if (_state != ControlState.Normal && _hoverImage != null)
            {
                img = _hoverImage;
            }
            // The image is stretched over the whole client rectangle; with no image only the text
            // is drawn.
            if (img != null) g.DrawImage(img, this.ClientRectangle);
            // Alignment and right-to-left layout are mapped to text flags by
            // MyBaseButton.GetTextFormatFlags.
            TextRenderer.DrawText(g, this.Text, this.Font, this.ClientRectangle, _fontColor,
                MyBaseButton.GetTextFormatFlags(_textAlign, this.RightToLeft == RightToLeft.Yes));
        }

        protected override void Dispose(bool disposing)
        {
            // The lazily created ToolTip is disposed only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing && _toolTip != null) _toolTip.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}

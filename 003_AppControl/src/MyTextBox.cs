/*
 * Wraps a borderless MyBaseTextBox inside a painted frame that shows a background image, which
 * changes when the mouse hovers, and an optional clickable icon at the right edge. Most public
 * properties pass straight through to the inner box. The inner box's key, text and Leave events
 * are re-raised as this control's own, and a text change also raises ValueChanged. PositionTextBox
 * recomputes the inner box's size and place whenever the size, font, Multiline or icon settings
 * change. The hover and button-press state fields decide what OnPaint draws, and setting them
 * through their properties triggers a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{
	public class MyTextBox : UserControl
	{
		#region 组件

		private MyBaseTextBox BaseText;

		#endregion

		#region 变量

		/// <summary>
		/// Loaded from the assembly resources by the current style prefix when fields initialise,
		/// before the constructor body runs. OnPaint draws this image when the control is disabled
		/// or not hovered.
		/// </summary>
		private Image _borderImage=AppResource.AssemblyHelper.GetImage(ControlMess.AppStyle+".TextBox.normal.png");
        private Image _moveImage=AppResource.AssemblyHelper.GetImage(ControlMess.AppStyle+".TextBox.move.png");
        /// <summary>
        /// Backing field for the overridden Cursor property; its setter writes only this field.
        /// </summary>
        private Cursor _cursor = Cursors.IBeam;
        private EMouseState _mouseState=EMouseState.Normal;
		private EMouseState _downButtonMouseState=EMouseState.Normal;
		private bool _showDownButton=false;
		private Image _downButtonIcon=AppResource.AssemblyHelper.GetImage(ControlMess.AppStyle+".TextBox.down.png");
        /// <summary>
        /// Pushed to the inner box only while Enabled matches; OnEnabledChanged picks between this
        /// and the disabled colour.
        /// </summary>
        private Color _enableBackColor = Color.Transparent;
        private Color _disableBackColor = Color.Transparent;
		private Color _foreColor=Color.Black;
		#endregion

		#region 初始化

		/// <summary>
		/// 构造函数
		/// </summary>
		public MyTextBox()
		{
            // UserPaint and AllPaintingInWmPaint let OnPaint draw the whole frame itself.
            // ResizeRedraw repaints everything on resize, because the background is drawn to fill
            // ClientRectangle.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);//后面两个属性对性能有较大提高
			
            // Must run before InitEvents, which subscribes to BaseText, and BaseText is only
            // created here.
            InitializeComponent();

			InitEvents();
			// Replaces the Black that InitializeComponent assigns.
			BackColor = Color.Transparent;
			UpdateStyles();
		}
		#endregion

		#region 公共事件

		[Category("附加属性"), Description("文本改变时触发")]
		public event EventHandler ValueChanged = null;

		/// <summary>
		/// Raised from OnMouseUp when the left button is released inside DownButtonRect while the
		/// icon is shown.
		/// </summary>
		public event EventHandler IconClick;

		private void OnIconClick()
		{
			if (IconClick != null) IconClick(this, EventArgs.Empty);
		}
		#endregion
		#region 公开属性

		[Category("附加属性"), Description("输入的数据类型")]
		public MyBaseTextBox.Inputtype InputTypeSet
		{
			get { return BaseText.InputTypeSet; }
			set { BaseText.InputTypeSet = value; }
		}
		[Category("附加属性"), Description("指定可以在编辑控件中输入的最大字符数。")]
		public virtual int MaxLength
		{
			get { return BaseText.MaxLength; }
			set { BaseText.MaxLength = value; }
		}
		[Category("附加属性"), Description("控件编辑控件的文本是否能够跨越多行。")]
		public virtual bool Multiline
		{
			get { return BaseText.Multiline; }
			// Repositioning is needed because PositionTextBox stretches a multiline inner box to
			// the outer height, but makes a single-line outer box fit the inner height.
			set { BaseText.Multiline = value; PositionTextBox(); Invalidate(); }
		}
		[Category("附加属性"), Description("指示将为单行编辑控件的密码输入显示的字符。")]
		public char IsPasswordChat
		{
			get { return BaseText.PasswordChar; }
			set { BaseText.PasswordChar = value; }
		}
		[Category("附加属性"), Description("控制能否更改编辑控件中的文本。")]
		public virtual bool ReadOnly
		{
            get { return BaseText.ReadOnly; }
            set { BaseText.ReadOnly = value; }
		}
		[Category("附加属性"), Description("指示编辑控件中的文本是否以默认的密码字符显示。")]
		public virtual bool IsSystemPasswordChar
		{
			get { return BaseText.UseSystemPasswordChar; }
			set { BaseText.UseSystemPasswordChar = value; }
		}
		[Category("附加属性"), Description("指示多行编辑控件是否自动换行。")]
		public virtual bool WordWrap
		{
			get { return BaseText.WordWrap; }
			set { BaseText.WordWrap = value; }
		}
		[Category("附加属性"), Description("此组件的前景色，用于显示文本。")]
		public override Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
				BaseText.ForeColor = value;
			}
		}
		[Category("附加属性"), Description("此组件可用时的文本框的背景色，控件背景颜色。")]
		public virtual Color TextEnableBackColor
		{
			get { return _enableBackColor; }
			set
			{
                _enableBackColor = value;
                if (this.Enabled)
                {
                    BaseText.BackColor = value;
                    Invalidate();
                }
			}
		}
		[Category("附加属性"), Description("此组件可用时的文本框的背景色，控件背景颜色。")]
		public virtual Color TextDisableBackColor
		{
			get { return _disableBackColor; }
			set
			{
				_disableBackColor = value;
				if (!Enabled)
				{
					BaseText.BackColor = value;
					Invalidate();
				}
			}
		}
		[Category("附加属性"), Description("多行编辑中的文本行，作为字符串值的数组。")]
		public virtual string[] Lines
		{
			get { return BaseText.Lines; }
			set { BaseText.Lines = value; }
		}
		[Category("附加属性"), Description("指示对于多行编辑控件，将为此控件显示哪些滚动条。")]
		public virtual ScrollBars ScrollBars
		{
			get { return BaseText.ScrollBars; }
			set { BaseText.ScrollBars = value; }
		}
		[Category("附加属性"), Description("指示应该如何对齐编辑控件的文本。")]
		public virtual HorizontalAlignment TextAlign
		{
			get { return BaseText.TextAlign; }
			set { BaseText.TextAlign = value; }
		}
		
		#region 绘图控制
		[Category("附加属性"), Description("文本框背景")]
		public virtual Image BorderImage
		{
			get { return _borderImage; }
            set { _borderImage = value; Invalidate(); }
		}
		[Category("附加属性"), Description("鼠标划过")]
		public virtual Image MouseMoveImage
		{
            get { return _moveImage; }
            // The setter does not invalidate, so a new image appears on the next repaint.
            set { _moveImage = value; }
		}
		[Category("附加属性"), Description("文本框的图标")]
		public virtual Image DownButtonIcon
		{
			get { return _downButtonIcon; }
			// The field is assigned first, so DownButtonRect and PositionTextBox both use the new
			// icon's width.
			set { _downButtonIcon = value; Invalidate(DownButtonRect); PositionTextBox(); }
		}
		[Category("附加属性"), Description("文本框是否显示向下按钮")]
		public virtual bool ShowDownButton
		{
			get { return _showDownButton; }
			set { _showDownButton = value; PositionTextBox(); Invalidate(); }
		}
		#endregion
		[Category("附加属性"), Description("水印文字")]
		public virtual string WaterText
		{
			get { return BaseText.WaterText; }
			set { BaseText.WaterText = value; }
		}
		[Category("附加属性"), Description("水印颜色")]
		public virtual Color WaterColor
		{
			get { return BaseText.WaterColor; }
			set { BaseText.WaterColor = value; }
		}
		[Category("附加属性"), Description("指示所有字符应保持不变还是应转换为大写或小写。"), DefaultValue(CharacterCasing.Normal)]
		public virtual CharacterCasing CharacterCasing
		{
			get { return BaseText.CharacterCasing; }
			set { BaseText.CharacterCasing = value; }
		}

        [Browsable(true)]
        public override string Text
        {
            get { return BaseText.Text; }
            set { BaseText.Text = value; }
        }
		#endregion
		#region 重写基类属性
		public override Cursor Cursor
		{
			get
			{
				return _cursor;
			}

			set
			{
				_cursor = value;
			}
		}
		public override Size MinimumSize
		{
			// The getter returns 20x24 whatever was set; the setter only stores the value in the
			// base.
			get { return new Size(20, 24); }
			set { base.MinimumSize = value; }
		}
        #endregion

        #region 用于处理MouseState的属性

        protected virtual EMouseState MouseState
        {
            get { return _mouseState; }
            set { _mouseState = value; Invalidate(); }
        }
		protected virtual EMouseState DownButtonMouseState
		{
			get { return _downButtonMouseState; }
			set { _downButtonMouseState = value; Invalidate(); }
		}
		/// <summary>
		/// X lines the icon's right edge up with the control's right edge; for example, Width 118
		/// and a 16-pixel icon give X 102. The icon is drawn scaled into the fixed 20x20 box. With
		/// no icon the box starts at Width, so no client point falls inside it.
		/// </summary>
		protected virtual Rectangle DownButtonRect
		{
			get
			{

				if (_downButtonIcon != null)
				{
					return new Rectangle(Width - _downButtonIcon.Width, 2, 20, 20);
				}
				else
				{
					return new Rectangle(Width, 3, 20, 20);
				}
			}
		}
        #endregion

		#region 初始化设置组件

		/// <summary>
		/// Mouse movement over the child box goes to the child, not to this control, so its
		/// MouseMove and MouseLeave are mirrored here to keep the hover image right.
		/// </summary>
		private void InitEvents()
		{
            BaseText.MouseMove += new MouseEventHandler(BaseText_MouseMove);
            BaseText.MouseLeave += new EventHandler(BaseText_MouseLeave);
			BaseText.KeyDown += new KeyEventHandler(BaseText_KeyDown);
			BaseText.KeyPress += new KeyPressEventHandler(BaseText_KeyPress);
			BaseText.KeyUp += new KeyEventHandler(BaseText_KeyUp);
			BaseText.TextChanged += new EventHandler(BaseText_TextChanged);
		}

		private void InitializeComponent()
		{
			this.BaseText = new MyBaseTextBox();
			this.SuspendLayout();
			// 
			// BaseText
			// 
			this.BaseText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.BaseText.BackColor = System.Drawing.SystemColors.Window;
			this.BaseText.BorderStyle = BorderStyle.None;
			this.BaseText.InputTypeSet = MyBaseTextBox.Inputtype.Varchar;
			this.BaseText.Location = new Point(0, 5);
			this.BaseText.Margin = new Padding(0);
			this.BaseText.Name = "BaseText";
			this.BaseText.Size = new Size(118, 14);
			this.BaseText.TabIndex = 0;
			this.BaseText.WaterColor = Color.DarkGray;
			this.BaseText.WaterText = "";
            this.BaseText.Leave += new EventHandler(BaseText_Leave);
			// 
			// MyTextBox
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Black;
			this.Controls.Add(this.BaseText);
			this.Name = "MyTextBox";
			this.Size = new Size(118, 24);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region 事件

		/// <summary>
		/// With the icon shown, the inner width is Width minus icon width minus 4; otherwise it is
		/// Width minus 8, and the box sits at x 4. For example, Width 118 gives 110 with no icon,
		/// or 98 with a 16-pixel icon, which ends at x 102 where the icon begins. The box is then
		/// centred vertically. Changing Width or Height here raises OnSizeChanged, which calls this
		/// method again.
		/// </summary>
		protected virtual void PositionTextBox()
		{
			if (Width < 24)
			{
				Width = 24;
			}
			if (_downButtonIcon != null && _showDownButton)
			{
				BaseText.Width = Width - _downButtonIcon.Width - 4;
				if (BaseText.Multiline)
				{
					BaseText.Height = this.Height - 4;
				}
				else
				{
					// In single-line mode the outer height follows the inner box, which has a
					// font-driven height, leaving a 2-pixel band above and below.
					Height = BaseText.Height + 4;
				}
				BaseText.Location = new Point(4, (Height - BaseText.Height) / 2);
			}
			else
			{
				BaseText.Width = Width - 8;
				if (BaseText.Multiline)
				{
					BaseText.Height = this.Height - 4;
				}
				else
				{
					Height = BaseText.Height + 4;
				}
				BaseText.Location = new Point(4, (Height - BaseText.Height) / 2);
			}
		}
        #region MyBaseTextBox的事件
        protected void BaseText_MouseLeave(object sender, EventArgs e)
        {
            MouseState = EMouseState.Leave;
        }
        protected void BaseText_MouseMove(object sender, MouseEventArgs e)
        {
            MouseState = EMouseState.Move;
        }
		private void BaseText_KeyUp(object sender, KeyEventArgs e)
		{
			OnKeyUp(e);
		}
		private void BaseText_KeyPress(object sender, KeyPressEventArgs e)
		{
			OnKeyPress(e);
		}
		private void BaseText_KeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
		}
        /// <summary>
        /// The standard TextChanged is raised first, then ValueChanged; both report this control as
        /// the sender.
        /// </summary>
        private void BaseText_TextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
			if (ValueChanged != null)
			{
				ValueChanged(this, e);
			}
        }
        #endregion
        protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			PositionTextBox();
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			#region 背景图

			// While enabled, the hover image appears only in the Move state. Leave and Normal fall
			// back to the border image, and the disabled path passes true to DrawHelper.
			if (this.Enabled)
			{
				switch (_mouseState)
				{
					case EMouseState.Move:
						DrawHelper.RendererBackground(g, this.ClientRectangle, _moveImage, false);
						break;
					default:
						DrawHelper.RendererBackground(g, this.ClientRectangle, _borderImage, false);
						break;
				}
			}
			else
				DrawHelper.RendererBackground(g, this.ClientRectangle, _borderImage, true);

			#endregion

			#region 绘制downbutton图标
			if (_showDownButton)
			{
				Rectangle btnRect = DownButtonRect;
				// Shifting the icon 1 pixel right and down while pressed gives a pushed-in look.
				if (_downButtonMouseState == EMouseState.Down)
				{
					btnRect.X += 1; btnRect.Y += 1;
				}
				if (_downButtonIcon != null)
				{
					g.DrawImage(_downButtonIcon, btnRect, 0, 0, _downButtonIcon.Width, _downButtonIcon.Height, GraphicsUnit.Pixel);
				}
			}
			#endregion

		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			MouseState = EMouseState.Move;
			// The cursor changes only while the pointer is inside DownButtonRect: Hand when the
			// icon is shown, Default otherwise. OnMouseLeave resets it.
			if (_downButtonIcon != null)
			{
				if (DownButtonRect.Contains(e.Location))
				{
					if (_showDownButton)
						Cursor = Cursors.Hand;
					else
						Cursor = Cursors.Default;
				}
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (_downButtonIcon != null && _showDownButton)
			{
				// Only a left press inside the icon box sets the pressed state.
				if (e.Button==MouseButtons.Left && DownButtonRect.Contains(e.Location))
				{
					DownButtonMouseState = EMouseState.Down;
				}
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			
			if (_downButtonIcon != null && _showDownButton)
			{
				// Any button release clears the pressed look. IconClick fires only if the left
				// button is released inside the icon box, so releasing elsewhere does not click.
				DownButtonMouseState = EMouseState.Up;
				if (e.Button==MouseButtons.Left && DownButtonRect.Contains(e.Location))
					OnIconClick();
			}
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			MouseState = EMouseState.Leave;
			Cursor = Cursors.Default;
		}
		
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			PositionTextBox();
			Invalidate();
		}
		
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// Swaps the inner box's background between the two stored colours so its fill matches
			// the enabled state.
			if (Enabled)
				BaseText.BackColor =_enableBackColor;
			else
				BaseText.BackColor = _disableBackColor;
			Invalidate();
		}

		#endregion
		
		
		
		public override void Refresh()
		{
			base.Refresh();
		}

		/// <summary>
		/// Hooked up in InitializeComponent rather than InitEvents; it forwards the inner box's
		/// Leave as this control's Leave.
		/// </summary>
		private void BaseText_Leave(object sender, System.EventArgs e)
		{
			OnLeave(e);
		}
	}
}

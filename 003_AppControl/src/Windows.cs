/*
 * MyTextScreen is a self-drawn Control whose OnPaint picks one of three layouts: a segmented
 * progress bar with a percentage, a centered large text, or a titled panel with an underline, an
 * optional logo image and body text. Appearance setters call Invalidate(false), so each change
 * triggers a repaint. The mouse handlers drag the containing form: OnMouseDown records the negated
 * press point, OnMouseMove moves the form after the screen cursor while leftFlag is set, and
 * OnMouseUp clears the flag. MyToolStripDropDown makes the base VScroll property public.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;


namespace AppControl
{
	/// <summary>
	/// 普通文本屏
	/// </summary>
	public class MyTextScreen : Control
	{

		/// <summary>
		/// Holds the negated press position inside this control; it is set on a left press and read
		/// by OnMouseMove.
		/// </summary>
		Point mouseOff;//鼠标移动位置变量
		/// <summary>
		/// True from a left press until the next mouse-up of any button.
		/// </summary>
		bool leftFlag;//标签是不是鼠标左键点下状态

		private string _titleText = "";
		private bool _showLargeText = false;
		private bool _showBar = false;
		private float _value = 0f;
		private float _maxValue = 100f;
		private Font _largeTextFont = SystemFonts.DefaultFont;
		private Color _largeForeColor = Color.FromArgb(196, 211, 218);
		private Color _titleForeColor = Color.FromArgb(196, 211, 218);
		private Font _titleFont = SystemFonts.DefaultFont;
		private bool _isInBottom = false;
		private string _titleLogNoPathName = "";

		/// <summary>
		/// 普通文本屏
		/// </summary>
		public MyTextScreen()
		{
			// Buffered user painting plus ResizeRedraw, so the centered layouts are recomputed
			// whenever the size changes.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
		}


		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				// Invalidate(false) repaints this control without invalidating its child controls.
				Invalidate(false);
			}
		}

		/// <summary>
		/// 标题文本
		/// </summary>
		[DescriptionAttribute("标题文本"),
		CategoryAttribute("附加属性")]
		public string TitleText
		{
			get
			{
				return _titleText;
			}
			set
			{
				if (_titleText == value) return;
				_titleText = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 指示是否只显示大文本
		/// </summary>
		[DescriptionAttribute("指示是否只显示大文本"),
		CategoryAttribute("附加属性")]
		public bool ShowLargeText
		{
			get
			{
				return _showLargeText;
			}
			set
			{
				if (_showLargeText == value) return;
				_showLargeText = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 指示是否显示连接进度条
		/// </summary>
		[DescriptionAttribute("指示是否显示连接进度条"),
		CategoryAttribute("附加属性")]
		public bool ShowBar
		{
			get
			{
				return _showBar;
			}
			set
			{
				_showBar = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 进度条值
		/// </summary>
		[DescriptionAttribute("进度条值"),
		CategoryAttribute("附加属性")]
		public float Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Only the upper bound is enforced, against MaxValue as it is at the time of the
				// set; lowering MaxValue later does not re-clamp a stored value.
				if (value > _maxValue)
				{
					_value = _maxValue;
				}
				else
				{
					_value = value;
				}
				Invalidate(false);
			}
		}

		/// <summary>
		/// 进度条最大值
		/// </summary>
		[DescriptionAttribute("进度条最大值"),
		CategoryAttribute("附加属性")]
		public float MaxValue
		{
			get
			{
				return _maxValue;
			}
			set
			{
				// MaxValue is the divisor for the ratio in both OnPaint and DrawProgressBar.
				_maxValue = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 大文本字体
		/// </summary>
		[DescriptionAttribute("大文本字体"),
		CategoryAttribute("附加属性")]
		public Font LargeTextFont
		{
			get
			{
				return _largeTextFont;
			}
			set
			{
				if (_largeTextFont == value) return;
				_largeTextFont = value;
				Invalidate(false);
			}
		}


		/// <summary>
		/// 大文本颜色
		/// </summary>
		[DescriptionAttribute("大文本颜色"),
		CategoryAttribute("附加属性")]
		public Color LargeForeColor
		{
			get
			{
				return _largeForeColor;
			}
			set
			{
				if (_largeForeColor == value) return;
				_largeForeColor = value;
				Invalidate(false);
			}
		}


		/// <summary>
		/// 标题文本颜色
		/// </summary>
		[DescriptionAttribute("标题文本颜色"),
		CategoryAttribute("附加属性")]
		public Color TitleForeColor
		{
			get
			{
				return _titleForeColor;
			}
			set
			{
				if (_titleForeColor == value) return;
				_titleForeColor = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// 指示标题的字体
		/// </summary>
		[DescriptionAttribute("指示标题的字体"),
		CategoryAttribute("附加属性"),
		DefaultValue(typeof(Color))]
		public Font TitleFont
		{
			get
			{
				return _titleFont;
			}
			set
			{
				if (_titleFont == value) return;
				_titleFont = value;
				Invalidate(false);
			}
		}

		/// <summary>
		/// Changes how OnMouseMove computes the vertical form offset; its setter does not repaint.
		/// </summary>
		[DefaultValue(false)]
		[DescriptionAttribute("指示是否在界面上方"),
		CategoryAttribute("附加属性")]
		public bool IsInBottom
		{
			get
			{
				return _isInBottom;
			}
			set
			{
				_isInBottom = value;
			}
		}


		/// <summary>
		/// The getter returns the name prefixed with "Image/" only while that file exists relative
		/// to the working directory, and an empty string otherwise. OnPaint tests that result to
		/// decide whether to use the logo layout.
		/// </summary>
		[DescriptionAttribute("标题LogNo文件路径"),
		CategoryAttribute("附加属性")]
		public string TitleLogNoPathName
		{
			get
			{
				if (File.Exists("Image/" + _titleLogNoPathName))
					return "Image/" + _titleLogNoPathName;
				else
					return "";
			}
			set
			{
				_titleLogNoPathName = value;
				Invalidate(false);
			}
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);


			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.HighQuality;

			// Default brush; each branch below replaces it with its own color.
			Brush brush = new SolidBrush(ForeColor);
			// One format serves every DrawString call: single line, centered both ways, trimmed
			// with an ellipsis, and hotkey prefixes shown.
			StringFormat sf = new StringFormat();
			sf.FormatFlags = StringFormatFlags.NoWrap;
			sf.LineAlignment = StringAlignment.Center;
			sf.Alignment = StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

			if (_showBar)
			{
				//绘制进度条
				float width = this.Width - 20;
				// The bar is one fifth of the height, computed by integer division, and starts 12
				// pixels from the left. A 120x50 control gives a bar at (12,20,100,10).
				float height = this.Height / 5;
				RectangleF rec = new RectangleF(12f, (this.Height - height) / 2, width, height);
				DrawProgressBar(g, rec);
				//绘制文本
				string percentString = (_value / _maxValue).ToString("##0 %");
				// The "##0 %" format multiplies the ratio by 100, so a Value of 45.6 with a
				// MaxValue of 100 prints "46 %".
				float stringWidth = e.Graphics.MeasureString(percentString, this.Font).Width;
				float stringHeight = e.Graphics.MeasureString(percentString, this.Font).Height;
				// Centers the measured percentage text inside the bar, 1 pixel lower than true
				// center.
				RectangleF percentStringRec = new RectangleF((rec.Width - stringWidth) / 2 + rec.X , (rec.Height - stringHeight) / 2 + rec.Y+1, stringWidth, stringHeight);
				e.Graphics.DrawString(percentString, this.Font, new System.Drawing.SolidBrush(Color.Red), percentStringRec,sf);
			}
			else if (_showLargeText)
			{
				// The large text is drawn at its measured size, centered in the control.
				SizeF textSize = g.MeasureString(Text, _largeTextFont);
				brush = new SolidBrush(_largeForeColor);
				RectangleF textRec = new RectangleF((Width - textSize.Width) / 2, (Height - textSize.Height) / 2, textSize.Width, textSize.Height);
				g.DrawString(Text, _largeTextFont, brush, textRec, sf);
			}
			else
			{
				// These stay 0 when there is no title, so the body text then starts near the top
				// and no logo offset is applied.
				float titleBottom = 0;
				float titleWidth = 0;
				//绘制标题文本
				if (!string.IsNullOrEmpty(_titleText))
				{
					SizeF textSize = g.MeasureString(_titleText, _titleFont);
					// Caps the title width at Width - 16, so the format's ellipsis trims longer
					// titles.
					if (textSize.Width > Width - 16)
					{
						textSize.Width = Width - 16;
					}
					float x = (Width - textSize.Width) / 2;
					//判断显示客户标识位置
					if (!string.IsNullOrEmpty(TitleLogNoPathName))
					{
						// With a logo file present, the title moves to X 30, and its width is kept
						// so the body text can be placed to its right.
						x = 30;
						titleWidth = textSize.Width;
					}

					// The title text and its underline share this color at alpha 100.
					brush = new SolidBrush(Color.FromArgb(100, _titleForeColor));
					RectangleF textRec = new RectangleF(x, 8, textSize.Width, textSize.Height);
					g.DrawString(_titleText, _titleFont, brush, textRec, sf);
					titleBottom = textRec.Bottom + 1;
					g.DrawLine(new Pen(brush,1f),8,titleBottom, Width - 8,titleBottom);
					//绘制客户标识
					if (!string.IsNullOrEmpty(TitleLogNoPathName))
					{
						// The logo is read from disk on every paint and scaled into the area under
						// the line, starting 3 pixels below it. Disposing it afterwards releases
						// the file.
						Image img = Image.FromFile(TitleLogNoPathName);
						textRec = new RectangleF(10, titleBottom+3, Width - 8 - 10, Height - titleBottom - 10);
						g.DrawImage(img, textRec);
						img.Dispose();
					}
				}


				//绘制文本
				if (!string.IsNullOrEmpty(Text))
				{

					// The default body area lies below the title line with 8-pixel side margins.
					float x = 8;
					float y = titleBottom+2;
					float width = Width - 16;
					float height = Height - titleBottom - 10;

					Font font = this.Font;
					// With a logo, the body text uses the title font and moves onto the title row.
					if (!string.IsNullOrEmpty(TitleLogNoPathName))
						font = _titleFont;

					SizeF textSize = g.MeasureString(Text, font);

					if (!string.IsNullOrEmpty(TitleLogNoPathName))
					{
						// Example: a title 60 wide places the body text at X 105 and Y 8, sized to
						// its own measured extent.
						x = 30 + titleWidth + 15;
						y = 8;
						width = textSize.Width;
						height = textSize.Height;
						brush = new SolidBrush(ForeColor);
					}
					else
						brush = new SolidBrush(ForeColor);

					RectangleF textRec = new RectangleF(x, y, width, height);
					g.DrawString(Text, font, brush, textRec, sf);
				}

			}
			sf.Dispose();
			brush.Dispose();

		}

		private void DrawProgressBar(Graphics g, RectangleF rec)
		{
			float padding = 1f;//边框粗细
			// Ratio of Value to MaxValue; 0.5 fills half of the inner width.
			float percent = _value / _maxValue;//百分比

			float barWidth = 6f;//每个bar的宽度
			float spaceWidth = 0;//每个bar之间间距
			SolidBrush sb = new SolidBrush(SystemColors.ActiveCaption);
			// The inner width excludes the 1-pixel border on each side and is truncated to an
			// integer; a 100-wide rec at 0.5 gives 49.
			float usefulWidth = (int)((rec.Width - padding * 2) * percent);//有效的绘制进度条的宽度
			float everyBarWidth = barWidth + spaceWidth;//每个的宽度
			//使总宽度刚刚好为bar 和空格的总和
			float totalWidth = usefulWidth / everyBarWidth * everyBarWidth;
			// Above 99 percent, the leftover inner width divided by everyBarWidth is added to
			// totalWidth. With an inner width of 98 and a used width of 97, 1/6 is added.
			if (percent > 0.99f)
			{
				if (rec.Width - padding * 2 - totalWidth > 0)
				{
					totalWidth += (rec.Width - padding * 2 - totalWidth) / everyBarWidth;
				}
			}


			// Despite its name, this is the X position of the next bar, starting just inside the
			// left border.
			float realWidth = rec.Left + padding;//真正的进度条长度
			float realTop = rec.Top + padding;
			float realHeigth = rec.Height - padding * 2;

			// Draws one 6-pixel bar for each full everyBarWidth inside totalWidth; a totalWidth of
			// 49 draws 8 bars covering 48 pixels.
			for (float i = everyBarWidth; i <= totalWidth; i += everyBarWidth)
			{
				g.FillRectangle(sb, realWidth, realTop, barWidth, realHeigth);
				realWidth += everyBarWidth;
			}
			//最后补一个
			float width = rec.Width - realWidth - padding;
			// A partial segment is filled only when the computed remainder lies strictly between 0
			// and one bar width; lastWidth recomputes the same value.
			if (width > 0 && width < everyBarWidth)
			{
				float lastWidth = rec.Width - realWidth - padding;
				if (lastWidth > 0)
				{
					g.FillRectangle(sb, realWidth, realTop, lastWidth, realHeigth);
				}
			}
			sb.Dispose();
		}

		/// <summary>
		/// 鼠标按下触发
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left press stores the negated press point and sets leftFlag, which starts a drag
			// of the containing form.
			base.OnMouseDown(e);
			//如果鼠标左键按下，则开始拖动窗体
			if (e.Button == MouseButtons.Left)
			{
				//记录鼠标位置
				mouseOff = new Point(-e.X, -e.Y);
				//启动拖动窗体的标签
				leftFlag = true;
			}
		}

		/// <summary>
		/// 鼠标按下移动触发
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While leftFlag is set, the form moves to the screen cursor plus mouseOff minus this
			// control's offset in the form. For example, a cursor at (500,300), a press at (10,5)
			// and Left 20 with Top 0 put the form at (470,295). With IsInBottom, form height minus
			// control height replaces Top.
			base.OnMouseMove(e);
			//如果鼠标左键按下，则开始拖动窗体
			if (leftFlag)
			{
				//获取鼠标当前位置
				Point mouseSet = System.Windows.Forms.Control.MousePosition;
				//鼠标当前位置加上偏移量
				if (IsInBottom)
					mouseSet.Offset(mouseOff.X - Left, mouseOff.Y - (FindForm().Height - Height));
				else
					mouseSet.Offset(mouseOff.X - Left, mouseOff.Y - Top);
				//设置窗体的位置
				this.FindForm().Location = mouseSet;
			}
		}

		/// <summary>
		/// 鼠标放开触发
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A release of any button ends the drag.
			base.OnMouseUp(e);
			if (leftFlag)
			{
				//清楚拖动窗体的标签
				leftFlag = false;
			}
		}
	}

	/// <summary>
	/// 对控件ToolStripDropDown进行继承
	/// </summary>
	public class MyToolStripDropDown : ToolStripDropDown
	{
		//设置属性VScroll
		public bool VScroll
		{
			// Redeclares VScroll as public and passes reads and writes straight to the base
			// property, so outside code can get and set it.
			get { return base.VScroll; }
			set { base.VScroll = value; }
		}

	}

}

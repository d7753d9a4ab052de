/*
 * A Button subclass that, when ShowNice is on, paints over the standard rendering with a rounded
 * gradient background, an image placed by ImageAlign, and text laid out by CalculateRect and
 * GetTextFormatFlags. The mouse handlers move the internal ControlState between Normal, Hover and
 * Pressed. Each state change, like each appearance setter, calls Invalidate, so OnPaint redraws
 * with matching colors. With ShowNice off, OnPaint returns right after the base painting, so the
 * button looks like a plain Button while still tracking its state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{

	#region MyBaseButton

	public class MyBaseButton : Button
	{
		#region Private member variables

		/// <summary>
		/// Disposed in Dispose(bool) only when disposing is true and the container is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Internal data

		/// <summary>
		/// Holds the enum's default value until the first mouse event. It is written only through
		/// the ControlState property, so a change of state always triggers a repaint.
		/// </summary>
		private ControlState _controlState;
		/// <summary>
		/// Matches the "128, 208, 255" string in BaseColor's DefaultValue attribute, so the
		/// designer treats an untouched color as the default.
		/// </summary>
		private Color _baseColor = Color.FromArgb(128, 208, 255);
		/// <summary>
		/// Side length of the square image slot that CalculateRect lays out; the setter keeps it at
		/// 12 or more.
		/// </summary>
		private int _imageWidth = 18;
		private RoundStyle _roundStyle = RoundStyle.All;
		/// <summary>
		/// Corner radius passed to RenderHelper.RenderBackgroundInternal; the setter keeps it at 1
		/// or more.
		/// </summary>
		private int _radius = 4;
		private bool _showNice = false;
		private bool _showBorder = true;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the MyBaseButton class.
		/// </summary>
		public MyBaseButton()
		{
			// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer routes all drawing
			// through a buffered OnPaint. ResizeRedraw repaints after each resize, so the rounded
			// shape and centered layout follow the new size.
			this.SetStyle(ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.SupportsTransparentBackColor
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer, true);


		}

		#endregion

		#region Properties

		/// <summary>
		/// 背景色
		/// </summary>
		[DefaultValue(typeof(Color), "128, 208, 255")]
		[Description("背景色"),
		Category("附加属性")]
		public Color BaseColor
		{
			set
			{
				_baseColor = value;
				// There is no equality check, so assigning the current color still repaints.
				Invalidate();
			}
			get
			{
				return _baseColor;
			}
		}


		/// <summary>
		/// 图片宽度
		/// </summary>
		[DefaultValue(18)]
		[Description("图片宽度"),
		Category("附加属性")]
		public int ImageWidth
		{
			get
			{
				return _imageWidth;
			}
			set
			{
				// The comparison uses the raw value before clamping. With 12 stored, setting 5
				// passes the check, stores 12 again and repaints; setting 18 stores 18.
				if (value != _imageWidth)
				{
					_imageWidth = (value < 12) ? 12 : value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 圆角路径样式
		/// </summary>
		[DefaultValue(typeof(RoundStyle), "1")]
		[Description("圆角路径样式"),
		Category("附加属性")]
		public RoundStyle RoundStyle
		{
			get
			{
				return _roundStyle;
			}
			set
			{
				if (_roundStyle != value)
				{
					_roundStyle = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 圆弧大小
		/// </summary>
		[DefaultValue(4)]
		[Description("圆弧大小"),
		Category("附加属性")]
		public int Radius
		{
			get
			{
				return _radius;
			}
			set
			{
				if (_radius != value)
				{
					// Values below 1 are stored as 1, so 0 or -3 both give a radius of 1.
					_radius = (value < 1 ? 1 : value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 是否显示自绘模式
		/// </summary>
		[DefaultValue(false)]
		[Description("是否显示自绘模式"),
		Category("附加属性")]
		public bool ShowNice
		{
			get
			{
				return _showNice;
			}
			set
			{
				_showNice = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 是否显示边框
		/// </summary>
		[DefaultValue(true)]
		[Description("是否显示边框"),
		Category("附加属性")]
		public bool ShowBorder
		{
			get
			{
				return _showBorder;
			}
			set
			{
				_showBorder = value;
				Invalidate();
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Setting the same state again is ignored, which avoids a repaint on every repeated mouse
		/// event.
		/// </summary>
		internal ControlState ControlState
		{
			get
			{
				return _controlState;
			}

			set
			{
				if (_controlState != value)
				{
					_controlState = value;
					Invalidate();
				}
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Returning false suppresses the focus rectangle that the base Button paints from this
		/// property.
		/// </summary>
		protected override bool ShowFocusCues
		{
			get
			{
				return false;
			}
		}

		#region Mouse

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// The base handler runs first, so MouseEnter subscribers see the event before the
			// hover repaint is queued.
			ControlState = ControlState.Hover;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			ControlState = ControlState.Normal;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Only a left press shows the pressed look; other buttons leave the state unchanged.
			if (e.Button == MouseButtons.Left)
			{
				ControlState = ControlState.Pressed;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Releasing inside the client area returns to Hover and releasing outside returns to
			// Normal, so a press dragged off the button does not stay highlighted. A release with
			// another button, or with a Clicks count other than 1, leaves the state as it is.
			if (e.Button == MouseButtons.Left && e.Clicks == 1)
			{
				if (this.ClientRectangle.Contains(e.Location))
				{
					ControlState = ControlState.Hover;
				}
				else
				{
					ControlState = ControlState.Normal;
				}
			}
		}

		#endregion

		#region Paint

		#region overwrite

		protected override void OnPaint(PaintEventArgs e)
		{
			// Base painting always runs, so the custom drawing below is layered on top of it.
			base.OnPaint(e);

			if (!_showNice)
				return;

			//避免ToolStrip 对此控件影响
			base.OnPaintBackground(e);

			Graphics g = e.Graphics;
			Rectangle imageRect;
			Rectangle textRect;
			// Only textRect is consumed below, as the bounds for the final DrawText call.
			CalculateRect(out imageRect, out textRect);

			g.SmoothingMode = SmoothingMode.AntiAlias;

			Color start;
			Color end;
			// A white border at alpha 200, handed to RenderHelper together with the _showBorder
			// flag.
			Color borderColor = Color.FromArgb(200, 255, 255, 255);

			// 设置背景渐变颜色
			if (Enabled)
			{
				// Only Hover and Pressed make start differ from _baseColor, using the offsets
				// passed to RenderHelper.GetColor; Pressed uses larger offsets than Hover. Any
				// other state gets a flat fill.
				switch (ControlState)
				{
					case ControlState.Hover:
						start = RenderHelper.GetColor(_baseColor, 0, -13, -8, -3);
						end = _baseColor;
						break;
					case ControlState.Pressed:
						start = RenderHelper.GetColor(_baseColor, 0, -35, -24, -9);
						end = _baseColor;
						break;
					default:
						start = _baseColor;
						end = _baseColor;
						break;
				}
			}
			else
			{
				// A disabled button uses flat ControlDark whatever its mouse state.
				start = SystemColors.ControlDark;
				end = SystemColors.ControlDark;
			}

			// 绘制背景
			RenderHelper.RenderBackgroundInternal(g, ClientRectangle, start, end, borderColor, RoundStyle,
				Radius, 1f, _showBorder, false, LinearGradientMode.Vertical);

			// 绘制图片
			if (Image != null)
			{
				// Copies Image into a temporary Bitmap that is disposed after drawing, leaving the
				// Image property's own object alone.
				Bitmap img = new Bitmap(Image);
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				Rectangle rec = new Rectangle(0, 0, img.Width, img.Height);
				// Only the three middle alignments move rec; any other ImageAlign draws the image
				// at (0,0) at its natural size. For example, a 16x16 image on an 80x30 button with
				// MiddleCenter lands at X=32, Y=7.
				switch (ImageAlign)
				{
					case ContentAlignment.MiddleCenter:
						rec.X = (Width - img.Width) / 2;
						rec.Y = (Height - img.Height) / 2;
						break;
					case ContentAlignment.MiddleLeft:
						rec.X = 3;
						rec.Y = (Height - img.Height) / 2;
						break;
					case ContentAlignment.MiddleRight:
						// MiddleRight keeps a 3-pixel gap from the right edge, mirroring the 3
						// pixels used for MiddleLeft.
						rec.X = Width - img.Width - 3;
						rec.Y = (Height - img.Height) / 2;
						break;
					default:
						break;
				}
				g.DrawImage(img, rec, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
				img.Dispose();
			}
			// 绘制文字
			TextRenderer.DrawText(g, Text, Font, textRect, ForeColor, GetTextFormatFlags(TextAlign, (RightToLeft == RightToLeft.Yes)));

		}

		#endregion

		#region private

		/// <summary>
		/// 计算文本和图片相对位置
		/// </summary>
		/// <param name="imageRect"></param>
		/// <param name="textRect"></param>
		private void CalculateRect(out Rectangle imageRect, out Rectangle textRect)
		{
			// Both rectangles start Empty, so imageRect stays Empty when there is no image.
			imageRect = Rectangle.Empty;
			textRect = Rectangle.Empty;

			if (Image == null)
			{
				// Without an image, the text gets the full height with 2-pixel side margins; an
				// 80-wide button gives X=2 and width 76.
				textRect = new Rectangle(2, 0, Width - 4, Height);
			}
			else
			{
				switch (TextImageRelation)
				{
					case TextImageRelation.ImageAboveText:
						// The image is a square of ImageWidth, centered horizontally 2 pixels from
						// the top; the text fills the space below it.
						imageRect = new Rectangle((Width - ImageWidth) / 2, 2, ImageWidth, ImageWidth);
						textRect = new Rectangle(2, imageRect.Bottom, Width, Height - imageRect.Bottom - 2);
						break;
					case TextImageRelation.ImageBeforeText:
						// Example: Width 100, Height 30, ImageWidth 18 gives an image at
						// (2,6,18,18) with Right 20, and text at X 22 with width 76.
						imageRect = new Rectangle(2, (Height - ImageWidth) / 2, ImageWidth, ImageWidth);
						textRect = new Rectangle(imageRect.Right + 2, 0, Width - imageRect.Right - 4, Height);
						break;
					case TextImageRelation.Overlay:
						imageRect = new Rectangle(2, (Height - ImageWidth) / 2, ImageWidth, ImageWidth);
						textRect = new Rectangle(2, 0, Width - 4, Height);
						break;
					case TextImageRelation.TextAboveImage:
						imageRect = new Rectangle((Width - ImageWidth) / 2, Height - ImageWidth - 2, ImageWidth, ImageWidth);
						textRect = new Rectangle(0, 2, Width, Height - imageRect.Y - 2);
						break;
					case TextImageRelation.TextBeforeImage:
						// The image sits 2 pixels from the right edge, and the text runs from X 2
						// up to the image's left side.
						imageRect = new Rectangle(Width - ImageWidth - 2, (Height - ImageWidth) / 2, ImageWidth, ImageWidth);
						textRect = new Rectangle(2, 0, imageRect.X - 2, Height);
						break;
				}
				// Mirrors both rectangles horizontally as X = Width - Right; an image at
				// (2,6,18,18) on a 100-wide button moves to X=80.
				if (this.RightToLeft == RightToLeft.Yes)
				{
					imageRect.X = Width - imageRect.Right;
					textRect.X = Width - textRect.Right;
				}
			}

		}

		/// <summary>
		/// Starts from SingleLine | WordBreak. In right-to-left mode Right is added before the
		/// switch, and because the left-aligned cases add nothing that clears it, their text ends
		/// up right-aligned.
		/// </summary>
		internal static TextFormatFlags GetTextFormatFlags(ContentAlignment alignment, bool rightToleft)
		{
			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.WordBreak;
			if (rightToleft)
			{
				flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
			}
			switch (alignment)
			{
				case ContentAlignment.BottomCenter:
					flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
					break;
				case ContentAlignment.BottomLeft:
					flags |= TextFormatFlags.Bottom;
					break;
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.Bottom | TextFormatFlags.Right;
					break;
				case ContentAlignment.MiddleCenter:
					flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.MiddleLeft:
					flags |= TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.MiddleRight:
					flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
					break;
				case ContentAlignment.TopCenter:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case ContentAlignment.TopLeft:
					// Default is zero, so TopLeft keeps only the base flags and falls back to the
					// zero-valued top and left placement.
					flags |= TextFormatFlags.Default;
					break;
				case ContentAlignment.TopRight:
					flags |= TextFormatFlags.Right;
					break;
			}
			return flags;
		}

		#endregion


		#endregion

	}

	#endregion
}

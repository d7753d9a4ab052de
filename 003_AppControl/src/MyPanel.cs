/*
 * Panel that paints its own border in one of several 3D styles chosen by Border3DStyle, using
 * single-pixel lines in the system light and dark colors or in BorderColor. BorderWith does not
 * set the line thickness; it sets how far a second, inner frame is inset from the outer one, and
 * it is added into the base Padding so child content clears the border. The built-in BorderStyle
 * is forced to None so only the custom border shows, and MouseWheelScroll can switch off wheel
 * scrolling.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace AppControl
{
    public class MyPanel : Panel
    {
        /// <summary>
        /// Padding exactly as the caller set it, without the border allowance the Padding setter
        /// adds to the base value.
        /// </summary>
        private Padding _padding;

        #region 变量定义

        /// <summary>
        /// OnPaint has no case for None, so it draws no border; ColorRaised is the only style that
        /// uses BorderColor.
        /// </summary>
        public enum BorderMode
        {
            RaisedOuter = 0,
            Raised = 1,
            RaisedSunken = 2,
            SunkenOuter = 3,
            SunkenRaised = 4,
            Sunken = 5,
            None = 6,
			ColorRaised = 7
        }


        private BorderMode _border3DStyle = BorderMode.None;

        private Color _borderColor = Color.FromArgb(180, 180, 180);
        /// <summary>
        /// Used as a pixel offset for the inner frame and as extra padding, not as a pen width:
        /// every line is drawn with a default 1 px pen.
        /// </summary>
        private float _borderWith = 1f;

        private bool _mouseWheelScroll = true;

        #endregion

        #region 构造函数

        /// <summary>
        /// UserPaint with double buffering lets OnPaint draw the border without flicker; Selectable
        /// lets the panel take focus.
        /// </summary>
        public MyPanel()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, true);

            UpdateStyles();
        }

        #endregion

        #region 属性定义

        public BorderMode Border3DStyle
        {
            get
            {
                return _border3DStyle;
            }
            set
            {
                _border3DStyle = value;
                // Invalidate(false) repaints only the panel surface, not its child controls, which
                // is where the border is drawn.
                Invalidate(false);
            }
        }

        [Browsable(false)]
        new public BorderStyle BorderStyle
        {
            get
            {
                return base.BorderStyle;
            }
            set
            {
                // Whatever value is assigned, the base style becomes None, and the property is
                // hidden from the designer, so the built-in border never shows beneath the custom
                // one.
                base.BorderStyle = BorderStyle.None;
            }
        }

        [DefaultValue(typeof(Color), "180.180.180")]
        [Description("边框颜色")]
        [Category("附加属性")]
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        [DefaultValue(1f)]
        [Description("边框线条大小")]
        [Category("附加属性")]
        public float BorderWith
        {
            get
            {
                return _borderWith;
            }
            set
            {
                // Changing this repaints but does not recompute base.Padding, which happens only
                // in the Padding setter, so set BorderWith before Padding when both change.
                _borderWith = value;
                Invalidate();
            }
        }

        [DefaultValue(1f)]
        [Description("指示鼠标滚轮滚动时是否引起滚动条滑动")]
        [Category("附加属性")]
        public bool MouseWheelScroll
        {
            get
            {
                return _mouseWheelScroll;
            }
            set
            {
                // OnMouseWheel reads this on every wheel event, so it can be switched at any time.
                _mouseWheelScroll = value;
            }
        }

        [DefaultValue(typeof(Padding), "0")]
        [Description("控件内部间距")]
        [Category("附加属性")]
        public new Padding Padding
        {
            get
            {
                return _padding;
            }
            set
            {
                _padding = value;

                // Adds the border width, truncated to whole pixels, on every side plus one more
                // pixel on the right and bottom. For BorderWith 1 and Padding 5, base.Padding
                // becomes 6, 6, 7, 7 while the getter still returns 5.
                base.Padding = new Padding((int)_borderWith + _padding.Left, (int)_borderWith + _padding.Top, (int)_borderWith + _padding.Right + 1, (int)_borderWith + _padding.Bottom + 1);

            }
        }

        #endregion

        #region 事件重载

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Raised-family outer lines stop at Width - 2 and Height - 2, while the sunken ones
            // reach Width - 1 or Width, so the two families differ by a pixel at the right and
            // bottom edges.
            switch (_border3DStyle)
            {
				// ColorRaised: a single frame in BorderColor on all four sides, with no inner
				// frame.
				case BorderMode.ColorRaised:
					e.Graphics.DrawLine(new Pen(_borderColor),
						0, 0, 0, Height - 2);
					e.Graphics.DrawLine(new Pen(_borderColor),
						0, 0, Width - 2, 0);

					e.Graphics.DrawLine(new Pen(_borderColor), Width - 2, Height - 2, 0, Height - 2);
					e.Graphics.DrawLine(new Pen(_borderColor),
						Width - 2, Height - 2, Width - 2, 0);
					break;
				// RaisedOuter: light top and left, dark bottom and right, outer frame only.
				case BorderMode.RaisedOuter:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, Width - 2, 0);
                   
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - 2, Height - 2, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        Width - 2, Height - 2, Width - 2, 0);
                    break;
                // Raised: the outer raised frame plus an inner frame in the same colors, inset by
                // BorderWith + 1.
                case BorderMode.Raised:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, Width - 2, 0);

                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - 2, Height - 2, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        Width - 2, Height - 2, Width - 2, 0);
                    // With BorderWith 1 on a 100 by 50 panel the inner frame runs from (2, 2) to
                    // (96, 46).
                    if (_borderWith > 0)
                    {
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                            _borderWith + 1, _borderWith + 1, _borderWith + 1, Height - (_borderWith + 3));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                            _borderWith + 1, _borderWith + 1, Width - (_borderWith + 3), _borderWith + 1);

                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - (_borderWith + 3), Height - (_borderWith + 3), _borderWith + 1, Height - (_borderWith + 3));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - (_borderWith + 3), Height - (_borderWith + 3), Width - (_borderWith + 3), _borderWith + 1);
                    }
                    break;
                // RaisedSunken: raised outer frame with a reversed inner frame, dark top-left and
                // light bottom-right, inset by BorderWith.
                case BorderMode.RaisedSunken:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        0, 0, Width - 2, 0);

                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - 2, Height - 2, 0, Height - 2);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        Width - 2, Height - 2, Width - 2, 0);
                    if (_borderWith > 0)
                    {
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                            _borderWith, _borderWith, _borderWith, Height - (_borderWith * 1 + 2));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                            _borderWith, _borderWith, Width - (_borderWith * 1 + 2), _borderWith);

                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - (_borderWith + 2), Height - (_borderWith + 2), _borderWith, Height - (_borderWith + 2));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - (_borderWith + 2), Height - (_borderWith + 2), Width - (_borderWith + 2), _borderWith);
                    }
                    break;
                // SunkenOuter: dark top and left, light bottom and right, outer frame only.
                case BorderMode.SunkenOuter:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark) ,
                        0, 0, 0, Height);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark) ,
                        0, 0, Width, 0);

                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - 1, Height - 1, 0, Height - 1);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        Width - 1, Height - 1, Width - 1, 0);
                    break;
                // SunkenRaised: the sunken outer frame with an inner raised frame, light top-left
                // and dark bottom-right, inset by BorderWith.
                case BorderMode.SunkenRaised:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        0, 0, 0, Height);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        0, 0, Width, 0);

                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - 1, Height - 1, 0, Height - 1);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        Width - 1, Height - 1, Width - 1, 0);
                    if (_borderWith > 0)
                    {
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                            _borderWith, _borderWith, _borderWith, Height - _borderWith);
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                            _borderWith, _borderWith, Width - _borderWith, _borderWith);

                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - (_borderWith + 1), Height - (_borderWith + 1), _borderWith, Height - (_borderWith + 1));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), Width - (_borderWith + 1), Height - (_borderWith + 1), Width - (_borderWith + 1), _borderWith);
                    }
                    break;
                // Sunken: both frames are dark top-left and light bottom-right; the inner top and
                // left lines sit at BorderWith + 1 while its bottom and right lines reach back to
                // BorderWith.
                case BorderMode.Sunken:
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        0, 0, 0, Height);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                        0, 0, Width, 0);

                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - 1, Height - 1, 0, Height - 1);
                    e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight),
                        Width - 1, Height - 1, Width - 1, 0);
                    if (_borderWith > 0)
                    {

                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                            _borderWith + 1, _borderWith + 1, _borderWith + 1, Height - (_borderWith * 1 + 2));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlDark),
                            _borderWith + 1, _borderWith + 1, Width - (_borderWith * 1 + 2), _borderWith + 1);

                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - (_borderWith + 2), Height - (_borderWith + 2), _borderWith, Height - (_borderWith + 2));
                        e.Graphics.DrawLine(new Pen(SystemColors.ControlLightLight), Width - (_borderWith + 2), Height - (_borderWith + 2), Width - (_borderWith + 2), _borderWith);
                    }
                    break;
            }
        }

        /// <summary>
        /// When MouseWheelScroll is false the base handler is skipped, so the panel neither scrolls
        /// nor raises its MouseWheel event.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!_mouseWheelScroll) return;

            base.OnMouseWheel(e);
        }
        #endregion

    }
}

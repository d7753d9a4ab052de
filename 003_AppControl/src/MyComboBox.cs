/*
 * Builds a combo box from a borderless text box inside a skinned user control, with the drop-down
 * arrow drawn as an image at the right edge and the item list shown in a tool-strip drop-down.
 * Most appearance and editing properties pass straight through to the inner text box, while Items,
 * SelectedIndex and Text keep the selection index and the shown text in step. Mouse handlers on
 * the control set a hover or pressed state, and OnPaint uses that state to choose which skin
 * images to draw. A left press inside the arrow rectangle fills and opens the drop-down; clicking
 * an entry sets Text and raises SelectIdChanged only if the index moved. Key, click, text and
 * focus events from the inner text box are passed on, so callers see them as raised by the combo
 * box itself.
 */
using AppHelper;
using AppResource;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// 文件名：自定义流行下拉列表框     
    /// 功能:1、下拉列表框的宽度和行数可调
    /// </summary>
    public class MyComboBox : UserControl
    {
        /// <summary>
        /// Inner text box that holds the shown text. It is created in InitializeComponent, so every
        /// pass-through property and InitEvents need that call to have run first.
        /// </summary>
        private MyBaseTextBox BaseText;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MyComboBox()
        {
            // Custom painting with double buffering lets OnPaint draw the skin images and redraw
            // on every resize without flicker.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer, true);
            // InitializeComponent must run before InitEvents, because InitEvents subscribes to
            // events of the BaseText instance that InitializeComponent creates.
            InitializeComponent();
            //初始化事件
            InitEvents();
            //指定控件的背底为透明的
            this.BackColor = Color.Transparent;
            this.UpdateStyles();
            // The drop-down width starts at the control width set in InitializeComponent,
            // replacing the field initializer value of 75.
            _itemWidth = this.Width;
        }

        #region 定义下拉框的事件
        /// <summary>
        /// 当选定项改变时发生
        /// </summary>
        [Description("选项改变时触发")]
        [Category("附加属性")]
        public event EventHandler SelectIdChanged;
        /// <summary>
        /// 当文本改变时发生
        /// </summary>
        [Description("文本改变时触发")]
        [Category("附加属性")]
        public event EventHandler MyTextChanged;
        #endregion

        #region 定义textbox的事件传递
        /// <summary>
        /// These flags are set by the inner text box's focus handlers and read by the OnGotFocus
        /// and OnLostFocus overrides, so only focus changes that come through the text box are
        /// passed on.
        /// </summary>
        private bool _focus = false;
        private bool _lostfocus = false;
        /// <summary>
        /// Raised by OnMouseUp when the left button is released inside the arrow rectangle, whether
        /// or not a list was opened.
        /// </summary>
        public event EventHandler IconClick;
        private void OnIconClick()
        {
            if (IconClick != null)
                IconClick(this, EventArgs.Empty);
        }
        #endregion

        #region 实现下拉框重要功能的属性
        /// <summary>
        /// 指示可以在基础文本框中输入文本的类型
        /// </summary>
        [Description("输入的数据类型")]
        [Category("附加属性")]
        public MyBaseTextBox.Inputtype InputTypeSet
        {
            get
            {
                // Pure delegation: there is no backing field, so the value lives only on the inner
                // text box.
                return BaseText.InputTypeSet;
            }
            set
            {
                BaseText.InputTypeSet = value;
            }
        }
        /// <summary>
        /// 获取或设置文本框中最大的字符个数
        /// </summary>
        [Description("指定可以在编辑控件中输入的最大字符数。")]
        [Category("附加属性")]
        public virtual int MaxLength
        {
            get
            {
                return BaseText.MaxLength;
            }
            set
            {
                BaseText.MaxLength = value;
            }
        }
        /// <summary>
        /// 获取或设置当前文本框的内容是否只读属性
        /// </summary>
        [Description("控制能否更改编辑控件中的文本。")]
        [Category("附加属性")]
        public virtual bool ReadOnly
        {
            get
            {
                return BaseText.ReadOnly;
            }
            set
            {
                BaseText.ReadOnly = value;
            }
        }
        /// <summary>
        /// 获取或设定当前选定项的索引。
        /// </summary>
        [Description("获取或设定当前选定项的索引")]
        [Category("附加属性")]
        public virtual int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // The index is stored before it is checked, so a negative value is kept while the
                // text is cleared below.
                _selectedIndex = value;
                // With no items or a negative index the text is emptied; otherwise the item at the
                // index is shown, e.g. value 2 with Items {"A","B","C"} shows "C". No
                // SelectIdChanged event is raised here.
                if (_items != null && _items.Length != 0 && value >= 0)
                {
                    BaseText.Text = _items[_selectedIndex];
                }
                else
                {
                    BaseText.Text = "";
                }
            }
        }
        /// <summary>
        /// 此组件的前景色，用于显示文本。
        /// </summary>
        [Description("此组件的前景色，用于显示文本。")]
        [Category("附加属性")]
        public virtual Color ForeColor
        {
            get
            {
                return BaseText.ForeColor;
            }
            set
            {
                BaseText.ForeColor = value;
            }
        }
        /// <summary>
        /// 获取或设定文本框中的文本是如何对齐的
        /// </summary>
        [Description("指示应该如何对齐编辑控件的文本。")]
        [Category("附加属性")]
        public virtual HorizontalAlignment TextAlign
        {
            get
            {
                return BaseText.TextAlign;
            }
            set
            {
                BaseText.TextAlign = value;
            }
        }
        /// <summary>
        /// 此组件的背景色。
        /// </summary>
        [Description("此组件的前景色，用于显示文本。")]
        [Category("附加属性")]
        public virtual Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // The inner text box takes the new colour only while the control is enabled; when
                // disabled only the base colour changes and no repaint is requested.
                base.BackColor = value;
                if (Enabled == true)
                {
                    BaseText.BackColor = base.BackColor;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// 为下拉框设定的图标
        /// </summary>
        [Description("下拉框的图标")]
        [Category("附加属性")]
        public Image DownButtonIcon
        {
            get
            {
                return _downButtonIcon;
            }
            set
            {
                // A new icon moves the arrow rectangle and changes the space left for the text.
                // The area is invalidated using the new icon's rectangle, and then the text box is
                // laid out again.
                _downButtonIcon = value;
                this.Invalidate(DownButtonRect);
                PositionTextBox();
            }
        }


        /// <summary>
        /// 鼠标在下拉框时下拉框的图标
        /// </summary>
        [Description("鼠标在下拉框时下拉框的图标")]
        [Category("附加属性")]
        public Image DownButtonHoverIcon
        {
            get
            {
                return _downbuttonHoverIcon;
            }
            set
            {
                // This image is drawn in place of the normal arrow while the pointer is over the
                // arrow in the Move state.
                _downbuttonHoverIcon = value;
                this.Invalidate(DownButtonRect);
                PositionTextBox();
            }
        }


        /// <summary>
        /// 获取或设置文本框中的文本行（字符串值数组）。
        /// </summary>
        [Description("多行编辑中的文本行，作为字符串值的数组。")]
        [Category("附加属性")]
        public virtual string[] Lines
        {
            get
            {
                return BaseText.Lines;
            }
            set
            {
                BaseText.Lines = value;
            }
        }
        /// <summary>
        /// 获取或设置在文本框中没有输入任何内容时显示的文本
        /// </summary>
        [Description("水印文字")]
        [Category("附加属性")]
        public virtual string WaterText
        {
            get
            {
                return BaseText.WaterText;
            }
            set
            {
                BaseText.WaterText = value;
            }
        }
        /// <summary>
        /// 获取或设置在文本框中没有输入任何内容时显示的文本的颜色
        /// </summary>
        [Description("水印颜色")]
        [Category("附加属性")]
        public virtual Color WaterColor
        {
            get
            {
                return BaseText.WaterColor;
            }
            set
            {
                BaseText.WaterColor = value;
            }
        }
        /// <summary>
        /// 获取或设置在文本框中显示的文本
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get
            {
                // Returns the text box's current content, which in DropDown style may be typed
                // text that is not in Items.
                return BaseText.Text;
            }
            set
            {
                // Text only takes values that are present in Items. Array.IndexOf gives the index
                // of the first matching entry, and any other string clears the box. With Items
                // {"A","B"}, setting "B" gives index 1 and shows "B", while "X" gives -1 and an
                // empty box.
                if (_items != null && _items.Length != 0)
                {
                    _selectedIndex = Array.IndexOf(_items, value);
                }
                else
                {
                    _selectedIndex = -1;
                }
                if (_selectedIndex >= 0)
                {
                    BaseText.Text = value;
                }
                else
                {
                    BaseText.Text = "";
                }
            }
        }
        /// <summary>
        /// 包含当前所显示的背景
        /// </summary>
        Image _borderImage = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle+".ComboBox.normal.png");
        /// <summary>
        /// Skin drawn over the whole client area in every state except Move and Down; setting it
        /// repaints the control.
        /// </summary>
        [Description("文本框背景")]
        [Category("附加属性")]
        public virtual Image BorderImage
        {
            get
            {
                return _borderImage;
            }
            set
            {
                _borderImage = value;
                this.Invalidate();
            }
        }

        // 获取新的光标图形
        private Cursor _cursor = Cursors.IBeam;
        /// <summary>
        /// The setter only stores the value in _cursor and the getter returns it; base.Cursor is
        /// not assigned here.
        /// </summary>
        public override Cursor Cursor
        {
            set
            {
                _cursor = value;
            }
            get
            {
                return _cursor;
            }
        }

        /// <summary>
        /// The getter always reports 20 by 24 whatever was assigned; the setter still passes the
        /// value to the base property.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return new Size(20, 24);
            }
            set
            {
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// 控件的动画状态
        /// </summary>
        private EMouseState _mouseState = EMouseState.Normal;
        /// <summary>
        /// Each change invalidates the whole control so that OnPaint picks the skin images for the
        /// new state.
        /// </summary>
        protected virtual EMouseState MouseState
        {
            get
            {
                return _mouseState;
            }
            set
            {
                _mouseState = value;
                this.Invalidate();
            }
        }

        EMouseState _downButtonMouseState = EMouseState.Normal;
        /// <summary>
        /// Set when the arrow is pressed and released. Its only effect is the invalidate; OnPaint
        /// reads _mouseState and _downbuttonHover, not this value.
        /// </summary>
        protected virtual EMouseState DownButtonMouseState
        {
            get
            {
                return _downButtonMouseState;
            }
            set
            {
                _downButtonMouseState = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 设置下拉箭头的位置及区域
        /// </summary>
        protected virtual Rectangle DownButtonRect
        {
            get
            {
                // The arrow rectangle sits against the right edge at y 2, shifted left by the
                // icon's width but always 20 by 20. A 118-wide control with a 20-wide icon gives
                // (98, 2, 20, 20). With no icon it starts at Width, outside the client area.
                if (_downButtonIcon != null)
                {
                    return new Rectangle(this.Width - _downButtonIcon.Width, 2, 20, 20);
                }
                else
                {
                    return new Rectangle(this.Width, 2, 20, 20);
                }
            }
        }
        #endregion

        #region 定义下拉位置的各种属性
        /// <summary>
        /// Entries for the drop-down. Text and SelectedIndex look values up here, and OnMouseDown
        /// rebuilds the list from this array on each open. Assigning a new array does not reset
        /// _selectedIndex or the shown text.
        /// </summary>
        private string[] _items; 
        [Description("组合框中的项")]
        [Category("附加属性")]
        public string[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        Image _downButtonIcon = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.btn_normal.png");

        /// <summary>
        /// Refresh does not reload this image, so it keeps the style it was loaded with.
        /// </summary>
        Image _downbuttonHoverIcon = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.btn_highlight.png");
        /// <summary>
        /// Set by OnMouseMove while the pointer is inside the arrow rectangle and cleared when the
        /// pointer leaves the control. It is read only when painting the Move state.
        /// </summary>
        bool _downbuttonHover = false;
        /// <summary>
        /// 当前选定项的索引
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Height in pixels of each drop-down entry.
        /// </summary>
        private int _itemHeight = 21;
        /// <summary>
        /// Width of the drop-down; each entry is made 4 pixels narrower.
        /// </summary>
        private int _itemWidth = 75;
        private int _maxDropDowItems = 8;
        [DefaultValue(0)]
        [Description("下拉列表高度")]
        [Category("附加属性")]
        public int ItemHeight
        {
            get
            {
                return _itemHeight;
            }
            set
            {
                _itemHeight = value;
            }
        }
        [DefaultValue(0)]
        [Description("下拉列表宽度")]
        [Category("附加属性")]
        public int ItemWidth
        {
            get
            {
                return _itemWidth;
            }
            set
            {
                _itemWidth = value;
            }
        }

        [DefaultValue(8)]
        [Description("下拉列表个数")]
        [Category("附加属性")]
        public int MaxDropDowItems
        {
            get
            {
                return _maxDropDowItems;
            }
            set
            {
                _maxDropDowItems = value;
            }
        }
        /// <summary>
        /// 组合框的样式
        /// </summary>
        ComboBoxStyle _dropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
        /// <summary>
        /// 获取或设置指定组合框样式的值
        /// </summary>
        [Description("控制组合框的功能")]
        [Category("附加属性")]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return _dropDownStyle;
            }
            set
            {
                // DropDownList makes the text box read-only so only list picks can change the
                // text. Any other style makes it editable again and overrides an earlier ReadOnly
                // value.
                if (value == ComboBoxStyle.DropDownList)
                {
                    BaseText.ReadOnly = true;
                }
                else
                {
                    BaseText.ReadOnly = false;
                }
                _dropDownStyle = value;
            }
        }
        #endregion

        #region 定义事件

        /// <summary>
        /// 下拉窗体
        /// </summary>
        MyToolStripDropDown dropDown = new MyToolStripDropDown();

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvents()
        {
            // The text box covers most of the control, so its mouse events must set the hover
            // state as well. Without them the Move skin would not show while the pointer is over
            // the text.
            BaseText.MouseMove += new MouseEventHandler(BaseText_MouseMove);
            BaseText.MouseLeave += new EventHandler(BaseText_MouseLeave);
            BaseText.KeyDown += new KeyEventHandler(BaseText_KeyDown);
            BaseText.KeyPress += new KeyPressEventHandler(BaseText_KeyPress);
            BaseText.KeyUp += new KeyEventHandler(BaseText_KeyUp);
            BaseText.TextChanged += new EventHandler(BaseText_TextChanged);
            BaseText.GotFocus += new EventHandler(BaseText_GotFocus);
            BaseText.LostFocus += new EventHandler(BaseText_LostFocus);
            BaseText.Click += new EventHandler(BaseText_Click);
        }
        /// <summary>
        /// BackColor set here goes through the overriding property above and is replaced by
        /// Transparent in the constructor afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.BaseText = new MyBaseTextBox();
            this.SuspendLayout();
            // 
            // BaseText
            // 
            this.BaseText.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
            this.BaseText.BackColor = System.Drawing.SystemColors.Window;
            this.BaseText.BorderStyle = BorderStyle.None;
            this.BaseText.InputTypeSet = MyBaseTextBox.Inputtype.Varchar;
            this.BaseText.Location = new System.Drawing.Point(0, 5);
            this.BaseText.Margin = new System.Windows.Forms.Padding(0);
            this.BaseText.Name = "BaseText";
            this.BaseText.Size = new System.Drawing.Size(118, 14);
            this.BaseText.TabIndex = 0;
            this.BaseText.WaterColor = System.Drawing.Color.DarkGray;
            this.BaseText.WaterText = "";

            // this
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.Controls.Add(this.BaseText);
            this.Name = "MyComboBox";
            this.Size = new System.Drawing.Size(118, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 在下拉列表被点击时候进行的操作
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            // Clicks on the inner text box also reach here through BaseText_Click.
            base.OnClick(e);
        }

        private void item_Click(object sender, EventArgs e)
        {
            // The index before the pick is kept so SelectIdChanged is raised only when the Text
            // setter actually moves it.
            int oldSelectId = _selectedIndex;
            // The Text setter looks the entry up by string, so with duplicate strings in Items the
            // first match's index is taken.
            ToolStripItem m = sender as ToolStripItem;
            //设置文本框的内容
            Text = m.Text;
            // Picking the entry that is already selected returns here without raising any event.
            if (oldSelectId == _selectedIndex)
                return;
            //如果项改变了，则做相应的事件
            if (SelectIdChanged == null)
                return;
            SelectIdChanged(this, e);
        }

        /// <summary>
        /// 固定某个地方
        /// </summary>
        protected virtual void PositionTextBox()
        {
            // Setting Width or Height here raises OnSizeChanged, which calls this method again;
            // the second pass sets the same values, so the recursion stops there.
            if (this.Width < 24)
            {
                this.Width = 24;
            }
            // Leaves room for the arrow and a 4-pixel inset: width 118 with a 20-wide icon gives
            // 118 - 20 - 4 = 94.
            BaseText.Width = this.Width - (_downButtonIcon != null ? _downButtonIcon.Width : 0) - 4;
            // A multiline text box is stretched to the control height minus 4. Otherwise the
            // control height follows the text box, which is sized by its font, plus 4.
            if (BaseText.Multiline)
            {
                BaseText.Height = this.Height - 4;
            }
            else
            {
                this.Height = BaseText.Height + 4;
            }
            // Centres the text box vertically; in the single-line case this is always y 2.
            BaseText.Location = new System.Drawing.Point(4, (this.Height - BaseText.Height) / 2);
        }

        /// <summary>
        /// 绘制下拉箭头的样式
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rec"></param>
        /// <param name="state"></param>
        private void drawSjx(Graphics g, Rectangle rec, EMouseState state)
        {
            // Builds a small black triangle inside rec: pointing up in the Down state and down in
            // every other state. For rec (98, 2, 20, 20) in a non-Down state the points are (104,
            // 9), (112, 9) and (108, 13). The integer division rounds these values down.
            PointF[] point = new PointF[3];
            if (state == EMouseState.Down)
            {
                point[0] = new PointF(rec.X + rec.Width / 2, rec.Y + rec.Height / 3);
                point[1] = new PointF(rec.X + rec.Width / 4 + 1, rec.Y + rec.Height / 3 * 2 + 1);
                point[2] = new PointF(rec.X + rec.Width / 4 * 3 - 1, rec.Y + rec.Height / 3 * 2 + 1);
            }
            else
            {
                point[0] = new PointF(rec.X + rec.Width / 4 + 1, rec.Y + rec.Height / 3 + 1);
                point[1] = new PointF(rec.X + rec.Width / 4 * 3 - 1, rec.Y + rec.Height / 3 + 1);
                point[2] = new PointF(rec.X + rec.Width / 2, rec.Y + rec.Height / 3 * 2 - 1);
            }
            g.FillPolygon(new SolidBrush(Color.Black), point);
        }

        #endregion

        #region 定义文本框中的事件
        /// <summary>
        /// Pointer moves and leaves over the text box drive the same skin states as over the
        /// control itself.
        /// </summary>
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
            // The key events are raised again as the control's own, so key handlers attached to
            // the combo box see keys typed into the inner text box.
            this.OnKeyUp(e);
        }

        private void BaseText_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.OnKeyPress(e);
        }

        private void BaseText_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        protected void BaseText_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void BaseText_TextChanged(object sender, EventArgs e)
        {
            // Typed edits and changes made by the Text or SelectedIndex setters all arrive here.
            // Each one raises the standard TextChanged and then MyTextChanged.
            this.OnTextChanged(e);
            if (MyTextChanged != null)
            {
                MyTextChanged(this, e);
            }
        }



        private void BaseText_GotFocus(object sender, EventArgs e)
        {
            // The flag must be set before the call, because OnGotFocus passes the event on only
            // while the flag is set, and then clears it.
            _focus = true;
            OnGotFocus(e);

        }

        private void BaseText_LostFocus(object sender, EventArgs e)
        {
            // Same gating as the focus case: OnLostFocus raises the event only while this flag is
            // set.
            _lostfocus = true;
            OnLostFocus(e);
        }


        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Lays out the text box again after every resize, including resizes that
            // PositionTextBox makes itself.
            PositionTextBox();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus events that do not come through BaseText_GotFocus are dropped here, e.g. the
            // user control itself getting focus.
            if (_focus == false) return;
            base.OnGotFocus(e);
            _focus = false;
        }


        protected override void OnLostFocus(EventArgs e)
        {
            if (_lostfocus == false) return;
            base.OnLostFocus(e);
            _lostfocus = false;
        }
        #endregion

        #region 绘制自定义的控件
        /// <summary>
        /// 绘制出整个文本框
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Move draws the hover skin with the hover or normal arrow. Down draws the hover skin
            // with the pressed arrow. Every other state, including Up and Leave, draws
            // _borderImage with the normal arrow.
            switch (_mouseState)
            {
                case EMouseState.Move:
                    // Images loaded during painting are disposed after drawing, while the field
                    // images are kept and reused on every paint.
                    using (Image img = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.move.png"))
                    {
                        DrawHelper.RendererBackground(g, this.ClientRectangle, img, true);
                    }
                    if (_downbuttonHover == true)
                    {
                        DrawHelper.RendererBackground(g, DownButtonRect, _downbuttonHoverIcon, false);

                    }
                    else
                    {
                        DrawHelper.RendererBackground(g, DownButtonRect, _downButtonIcon, false);
                    }
                    break;
                case EMouseState.Down:
                    using (Image img = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.move.png"))
                    {
                    DrawHelper.RendererBackground(g, this.ClientRectangle, img,true );
                    }
                    using (Image img = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.btn_down.png"))
                    {
                        DrawHelper.RendererBackground(g, DownButtonRect, img, false);
                    }
                    break;
                default:
                     DrawHelper.RendererBackground(g, this.ClientRectangle, _borderImage, true);
                     DrawHelper.RendererBackground(g, DownButtonRect, _downButtonIcon, false);
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MouseState = EMouseState.Move;
            // MouseState has already queued a repaint; the hover flag is set before that paint
            // runs, so it uses the hover icon. No hover is tracked when there is no arrow icon.
            if (_downButtonIcon != null && DownButtonRect.Contains(e.Location))
            {
                this.Cursor = Cursors.Hand;
                _downbuttonHover = true;
            }
            else
            {
                _downbuttonHover = false;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any mouse button pressed anywhere on the control shows the pressed skin; only a left
            // press inside the arrow opens the list.
            MouseState = EMouseState.Down;
            if (_downButtonIcon != null)
            {
                if (e.Button == MouseButtons.Left && DownButtonRect.Contains(e.Location))
                {
                    DownButtonMouseState = EMouseState.Down;
                    // The pressed arrow is drawn at once with a temporary Graphics instead of
                    // waiting for the queued repaint.
                    Graphics g = this.CreateGraphics();
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (Image img = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.btn_down.png"))
                    {
                        DrawHelper.RendererBackground(g, DownButtonRect, img, true);
                    }
                    g.Dispose();
                    // With no Items array the pressed arrow is still drawn, but no list opens.
                    if (_items == null) return;
                    // The list is rebuilt on every open: old entries are cleared, and each string
                    // becomes a fixed-size entry wired to item_Click.
                    dropDown.Items.Clear();
                    dropDown.Font = this.Font;
                    dropDown.ShowItemToolTips = false;
                    dropDown.VScroll = true;
                    dropDown.Width = _itemWidth;
                    foreach (string item in this.Items)
                    {
                        dropDown.Items.Add(item);
                    }
                    for (int i = 0; i < dropDown.Items.Count; i++)
                    {
                        dropDown.Items[i].Click += new EventHandler(item_Click);
                        dropDown.Items[i].AutoSize = false;
                        // With the default width of 118 each entry is 114 wide and _itemHeight (21
                        // unless changed) tall.
                        dropDown.Items[i].Width = _itemWidth - 4;
                        dropDown.Items[i].Height = _itemHeight;
                        dropDown.Items[i].TextAlign = ContentAlignment.MiddleLeft;
                    }
                    // Opens just below the control, 1 pixel in from its left edge.
                    dropDown.Show(this, 1, this.Height);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The pressed state is released on any button, so the next paint no longer uses the
            // pressed images.
            MouseState = EMouseState.Up;
            if (_downButtonIcon != null)
            {
                DownButtonMouseState = EMouseState.Up;
                if (e.Button == MouseButtons.Left && DownButtonRect.Contains(e.Location))
                    OnIconClick();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Resets the state, the stored cursor and the hover flag so the next paint uses the
            // normal skin.
            MouseState = EMouseState.Leave;
            this.Cursor = Cursors.Default;
            _downbuttonHover = false;
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The text box height can change with the font, so the control height and text
            // position are recomputed.
            PositionTextBox();
            this.Invalidate();
        }
        /// <summary>
        /// 刷新皮肤
        /// </summary>
        public override void Refresh()
        {
            // Reloads the border and normal arrow images for the current AppStyle before
            // repainting, so a style change made elsewhere takes effect.
            _borderImage = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.normal.png");
            _downButtonIcon = AppResource.AssemblyHelper.GetImage(AppControl.ControlMess.AppStyle + ".ComboBox.btn_normal.png");
            base.Refresh();
        }
        #endregion
    }
}

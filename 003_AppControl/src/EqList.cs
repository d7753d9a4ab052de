/*
 * Draws a horizontal row of clickable items, each showing a label with its Fc, Gain and Q values
 * beneath, and tracks which item is selected. OnPaint lays the items out left to right and stores
 * each item's rectangle on the item. The mouse handlers hit-test against those stored rectangles,
 * so hit tests follow the most recent paint. Mouse movement sets each item's hover state, a press
 * changes the selected item and raises the selection events, and a release sets IsSelect flags and
 * raises ButtonClick. Every state change ends with Invalidate so the row is repainted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AppControl
{
    [DefaultProperty("Items")]
    [DefaultEvent("SelectedIndexChanged")]
    public class MyButtonList : Control
    {
        /// <summary>
        /// Keys into the control's Events list. Each event has its own key object, so the handlers
        /// for the two events are stored separately.
        /// </summary>
        private static readonly object EventSelectedIndexChanged = new object();
        private static readonly object EventSelectedItemChanged = new object();
        /// <summary>
        /// Created lazily by the Items getter. SelectedIndex and SelectedName read this field
        /// directly, so they do nothing until Items has been read at least once.
        /// </summary>
        private EqItemCollection _items = null;
        /// <summary>
        /// Every item is drawn with this size. Its height also fixes the control's height, through
        /// the ItemSize setter and OnSizeChanged.
        /// </summary>
        private Size _itemSize = new Size(30, 20);//项的大小
        private Size _imageSize = new Size(48, 48);
        private int _itemSpace = 5;
        /// <summary>
        /// Starts at 0, which matches SelectedItem falling back to the first item when nothing has
        /// been chosen.
        /// </summary>
        private int _selectedIndex = 0;
        private Color _selectColor = Color.FromArgb(50, 208, 50);
        private Color _normalColor = Color.FromArgb(128, 208, 255);
        private RoundStyle _roundStyle = RoundStyle.All;
        private int _radius = 4;//圆角大小
        private bool _multiSelect = false;
        /// <summary>
        /// Passed to RenderHelper in colour mode to turn item borders on or off. Image mode does
        /// not use it.
        /// </summary>
        private bool _itemBoder = true;
        private EqItem _selectedItem = null;
        private string _selectedName = "";
        [Description("边框颜色")]
        [Category("附加属性")]
        private Color _borderColor = Color.FromArgb(200, 255, 255, 255);

         /// <summary>
        /// Button单击事件
        /// </summary>
        [Description("单击按钮时触发")]
        [Category("附加属性")]
        public event EventHandler ButtonClick = null;

        /// <summary>
        /// Turns on user painting, double buffering and support for a transparent back colour
        /// before Initialize runs. WinForms rejects a transparent BackColor unless
        /// SupportsTransparentBackColor is set, so this order is required.
        /// </summary>
        public MyButtonList()

        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Opaque is cleared so the background is painted beneath the items.
            this.SetStyle(ControlStyles.Opaque, false);
            this.UpdateStyles();
            this.Initialize();
        }
        #region ==属性==

        [Description("按钮")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EqItemCollection Items
        {
            get
            {
                // The collection is given this control as its owner.
                if (this._items == null)
                {
                    this._items = new EqItemCollection(this);
                }
                return this._items;
            }
        }

        [Description("Item 的大小")]
        public Size ItemSize
        {
            get { return this._itemSize; }
            // Also resizes the control to the item height, and OnSizeChanged keeps it at that
            // height afterwards.
            set
            {
                this._itemSize = value;
                this.Height = this._itemSize.Height;
            }
        }
        [Description("项与项之间的间隔")]
        public int ItemSpace
        {
            get { return this._itemSpace; }
            set
            {
                this._itemSpace = value;
                this.Invalidate(false);
            }
        }

        [DefaultValue(typeof(RoundStyle), "1")]
        [Description("圆角路径样式")]
        [Category("附加属性")]
        public RoundStyle RoundStyle
        {
            get { return this._roundStyle; }
            set
            {
                if (this._roundStyle != value)
                {
                    this._roundStyle = value;
                    this.Invalidate(false);
                }
            }
        }

        [DefaultValue(4)]
        [Description("圆弧大小")]
        [Category("附加属性")]
        public int Radius
        {
            get { return this._radius; }
            set
            {
                if (this._radius != value)
                {
                    // The comparison runs before clamping, and values below 1 are stored as 1.
                    // Setting 0 or -5 therefore gives a radius of 1.
                    this._radius = value < 1 ? 1 : value;
                    this.Invalidate(false);
                }
            }
        }

        [DefaultValue(typeof(Color))]
        [Description("正常背景颜色")]
        [Category("附加属性")]
        public virtual Color NormalColor
        {
            get { return this._normalColor; }
            set {
                this._normalColor = value;
                this.Invalidate(false);
            }
        }

        [DefaultValue(typeof(Color))]
        [Description("选中背景颜色")]
        [Category("附加属性")]
        public virtual Color SelectColor
        {
            get { return this._selectColor; }
            set {
                this._selectColor = value;
                this.Invalidate(false);
            }
        }

        [Browsable(false)]
        [Description("当前选中的 Item")]
        public EqItem SelectedItem
        {
            // Falls back to the first item when nothing is selected yet. This stores the item in
            // the field but sets no IsSelect flag and raises no event.
            get {
                if (this._selectedItem == null && Items.Count!=0)
                    this._selectedItem = this.Items[0];
                return this._selectedItem;
            }
        }

        [Browsable(false)]
        [Description("选中 Item 的索引")]
        public int SelectedIndex
        {
            get { return this._selectedIndex; }
            // Calls made before the collection exists, and out-of-range values, are ignored
            // without error. A valid index becomes the only item with IsSelect set, and the cached
            // item and name follow it. No change event is raised here; only mouse presses raise
            // them.
            set
            {
                if (this._items == null) return;
                if (value < 0 || value >= this._items.Count) return;
                this._selectedIndex = value;
                for (int i = 0; i < this._items.Count; i++) this._items[i].IsSelect = i == value;
                this._selectedItem = this._items[this._selectedIndex];
                this._selectedName = this._items[this._selectedIndex].Name;

                this.Invalidate(false);
            }
        }

        [Browsable(false)]
        [Description("选中 Item 的索引")]
        public string SelectedName
        {
            get { return this._selectedName; }
            // Selects the first item whose Name equals the value, and changes nothing when no item
            // matches. The fields are set, then SelectedIndex is assigned. That setter sets them
            // again, updates every item's IsSelect flag and repaints.
            set
            {
                if (this._items == null) return;
                for (int i = 0; i < this._items.Count; i++)
                {
                    if (_items[i].Name == value)
                    {
                        _selectedName = value;
                        _selectedIndex = i;
                        _selectedItem = this._items[i];
                        this.SelectedIndex = i;
                        break;
                    }
                }                

            }
        }

        [DefaultValue(false)]
        [Description("是否允许多选")]
        [Category("附加属性")]
        public bool MutiSelect
        {
            get { return this._multiSelect; }
            set { this._multiSelect = value; }
        }

        [Description("是否显示边框")]
        [Category("附加属性")]
        public bool ItemBoder {
            get { return this._itemBoder; }
            set { this._itemBoder = value;this.Invalidate(false); }
        }
        public Color BorderColor {
            get { return this._borderColor; }
            set { this._borderColor = value;this.Invalidate(false); }
        }

        [Description("列表中的项采用画图片显示")]
        [Category("附加属性")]
        public bool DrawItemImage { get; set; }

        /// <summary>
        /// A height of 20 matches the default ItemSize height, so OnSizeChanged does not change it
        /// at creation.
        /// </summary>
        protected override Size DefaultSize { get { return new Size(300, 20); } }

        #endregion
        #region ==事件==

        /// <summary>
        /// Handlers are kept in the control's Events list under the matching key, and
        /// OnSelectedIndexChanged reads them back from there.
        /// </summary>
        public event EventHandler SelectedIndexChanged
        {
            add { this.Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { this.Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }

        public event EventHandler SelectedItemChanged
        {
            add { this.Events.AddHandler(EventSelectedItemChanged, value); }
            remove { this.Events.RemoveHandler(EventSelectedItemChanged, value); }
        }

        #endregion

        private void Initialize()
        {
            this.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Lays out the items in one row. X starts at Padding.Left and advances by the item width
        /// plus ItemSpace: with zero padding, width 30 and spacing 5, items start at 0, 35 and 70.
        /// Each item's rectangle is written back to the item so the mouse handlers can hit-test it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            int startX = this.Padding.Left;
            int startY = this.Padding.Top;

            foreach (EqItem t in this.Items)
            {
                Rectangle rect = new Rectangle(startX, startY, this._itemSize.Width, this._itemSize.Height);
                t.Rect = rect;
                // In image mode the picture depends on selection and mouse state. A selected item
                // in the Pressed state falls through to its plain selected image.
                if (DrawItemImage)
                {
                    Image b = null;
                    if (t.IsSelect)
                    {
                        switch (t.MouseState)
                        {
                            case ControlState.Hover:
                                b = t.SelectedHoverImage;
                                break;
                            case ControlState.Normal:
                                b = t.SelectedImage;
                                break;
                            default:
                                b = t.SelectedImage;
                                break;
                        }
                    }
                    else
                    {
                        switch (t.MouseState)
                        {
                            case ControlState.Hover:
                                b = t.HoverImage;
                                break;
                            case ControlState.Pressed:
                                b = t.NorImage;
                                break;
                            default:
                                b = t.NorImage;
                                break;
                        }
                    }

                    // An item with no image for its current state is skipped completely, text
                    // included. It still takes its slot, so the items after it keep their
                    // positions.
                    if (b == null)
                    {
                        startX = startX + rect.Width + _itemSpace;
                        continue;
                    }

                    DrawHelper.RendererBackground(g, rect, b, true);
                }
                else
                {
                    // In colour mode the base colour depends on whether the item is selected.
                    // Hover and Pressed derive a second gradient colour from the base through
                    // RenderHelper.GetColor. Any other state uses the base colour for both ends,
                    // giving a flat fill.
                    Color colorEnd, colorBegin;
                    Color borderColor = Color.FromArgb(200, 255, 255, 255);

                    if (t.IsSelect)
                    {
                        switch (t.MouseState)
                        {
                            case ControlState.Hover:
                                colorEnd = RenderHelper.GetColor(this._selectColor, 0, -13, -8, -3);
                                colorBegin = this._selectColor;
                                break;
                            case ControlState.Pressed:
                                colorEnd = RenderHelper.GetColor(this._selectColor, 0, -35, -24, -9);
                                colorBegin = this._selectColor;
                                break;
                            default:
                                colorEnd = this._selectColor;
                                colorBegin = this._selectColor;
                                break;
                        }
                    }
                    else
                    {
                        switch (t.MouseState)
                        {
                            case ControlState.Hover:
                                colorEnd = RenderHelper.GetColor(this._normalColor, 0, -13, -8, -3);
                                colorBegin = this._normalColor;
                                break;
                            case ControlState.Pressed:
                                colorEnd = RenderHelper.GetColor(this._normalColor, 0, -35, -24, -9);
                                colorBegin = this._normalColor;
                                break;
                            default:
                                colorEnd = this._normalColor;
                                colorBegin = this._normalColor;
                                break;
                        }
                    }

                    RenderHelper.RenderBackgroundInternal(
                        g,
                        rect, //路径大小，大于区域时圆角效果无效
                        colorEnd, //渐变色
                        colorBegin, //基色
                        borderColor, //边框颜色
                        this.RoundStyle,
                        Radius, //圆角大小
                        1,       //边框线条宽度
                        this._itemBoder,         //边框
                        false,        //斜角
                        System.Drawing.Drawing2D.LinearGradientMode.Vertical); //渐变方向
                }
                // Text is stacked in four rows inside the item. The item's Text goes on top at the
                // measured text height, then Fc, Gain and Q share the remaining height in three
                // equal rows. For an 80-high item and 14-high text, the value rows start at
                // offsets 15, 37 and 59, each (80 - 14) / 3 = 22 high.
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;
                SizeF size = g.MeasureString(t.Text, this.Font);
                Rectangle tempTextRectangle = new Rectangle();
                tempTextRectangle.X = rect.X ;
                tempTextRectangle.Y = rect.Y ;
                tempTextRectangle.Height = (int)size.Height;
                tempTextRectangle.Width = rect.Width;
                // The label uses ForeColor at alpha 150, so it looks fainter than the value rows
                // below it.
                Color aa = Color.FromArgb(150, this.ForeColor);
                g.DrawString(t.Text, this.Font, new SolidBrush(aa), tempTextRectangle, stringFormat);
                string tempstrText = t.Fc.ToString();
                tempTextRectangle.Y = tempTextRectangle.Bottom + 1;
                // The cast applies to the difference before the integer division, so any
                // fractional part of the row height is dropped.
                tempTextRectangle.Height = (int)(rect.Height - size.Height) / 3;
                g.DrawString(tempstrText, this.Font, new SolidBrush(this.ForeColor), tempTextRectangle, stringFormat);

                tempstrText = t.Gain.ToString();
                tempTextRectangle.Y = tempTextRectangle.Bottom;
                g.DrawString(tempstrText, this.Font, new SolidBrush(this.ForeColor), tempTextRectangle, stringFormat);

                tempstrText = t.Q.ToString();
                tempTextRectangle.Y = tempTextRectangle.Bottom;
                g.DrawString(tempstrText, this.Font, new SolidBrush(this.ForeColor), tempTextRectangle, stringFormat);

                startX = startX + rect.Width + _itemSpace;
                // Disposed at the end of each item, because a new StringFormat is created on every
                // pass.
                stringFormat.Dispose();
            }
        }

        /// <summary>
        /// Marks the item under the pointer as Hover and every other item, the selected one
        /// included, as Normal, then repaints on every move. Skipped in the designer so design-time
        /// mouse actions leave item states alone.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.DesignMode)
            {
                Point p = e.Location;
                foreach (var v in this.Items)
                {
                    if (v.Rect.Contains(p))
                    {
                        v.MouseState = ControlState.Hover;
                    }
                    else
                    {
                        v.MouseState = ControlState.Normal;
                    }
                }
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// When the pointer leaves, every item except SelectedItem returns to Normal, and the
        /// selected item keeps whatever state it had. Reading SelectedItem here may select the
        /// first item if none was chosen yet.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.DesignMode)
            {
                foreach (var v in this.Items)
                {
                    if (v != this.SelectedItem) v.MouseState = ControlState.Normal;
                }
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// A press over an item that is not the current selection makes it the selection, then
        /// raises SelectedItemChanged followed by SelectedIndexChanged. IsSelect flags are not
        /// changed here; OnMouseUp sets them. Pressing the current selection only marks it Hover,
        /// and every item not under the pointer becomes Normal.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (!this.DesignMode)
            {
                Point p = e.Location;
                int index = 0;

                foreach (var v in this.Items)
                {
                    if (v.Rect.Contains(p))
                    {
                        if (v != SelectedItem)
                        {
                            this._selectedItem = v;
                            this._selectedName = v.Name;
                            // SelectedItemChanged handlers see the loop counter as the index. The
                            // counter is then replaced by the collection's own lookup before
                            // SelectedIndexChanged fires.
                            this._selectedIndex = index;
                            this.OnSelectedItemChanged(EventArgs.Empty);
                            this._selectedIndex = this.Items.GetIndexOfRange(v);
                            this.OnSelectedIndexChanged(EventArgs.Empty);
                            // 选中的项
                        }
                        else
                        {
                            v.MouseState = ControlState.Hover;
                        }
                    }
                    else
                    {
                        v.MouseState = ControlState.Normal;
                    }
                    index++;
                }

                this.Invalidate(false);
            }
        }

        /// <summary>
        /// Runs after OnMouseDown, so the pressed item is normally SelectedItem by now. Any item
        /// under the pointer gets IsSelect set, and ButtonClick is raised with the MouseEventArgs.
        /// Other non-selected items lose IsSelect. The selected item keeps its flag and is set to
        /// Hover whether or not the pointer is over it.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!this.DesignMode)
            {
                Point p = e.Location;
                foreach (var v in this.Items)
                {
                    if (v != this.SelectedItem)
                    {
                        if (v.Rect.Contains(p))
                        {
                            v.MouseState = ControlState.Hover;
                            v.IsSelect = true;
                            if (this.ButtonClick !=null)
                            {
                                this.ButtonClick(this, e);
                            }
                        }
                        else
                        {
                            v.IsSelect = false;
                        }

                    }
                    else
                    {
                        if (v.Rect.Contains(p))
                        {
                            v.IsSelect = true;
                            if (this.ButtonClick != null)
                            {
                                this.ButtonClick(this, e);
                            }
                        }
                        v.MouseState = ControlState.Hover;
                    }
                }
                this.Invalidate(false);
            }
        }
        /// <summary>
        /// The handler is fetched from Events and called only when one is attached. The method is
        /// public and virtual, so callers and derived classes can raise the event or extend it.
        /// </summary>
        public virtual void OnSelectedItemChanged(EventArgs e)
        {
            EventHandler handler = this.Events[EventSelectedItemChanged] as EventHandler;
            if (handler != null) handler(this, e);
        }
        public virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = this.Events[EventSelectedIndexChanged] as EventHandler;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Keeps the control's height equal to the item height whatever size the layout or designer
        /// asks for. Only the width follows the requested size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Height = this._itemSize.Height;
        }
    }
}

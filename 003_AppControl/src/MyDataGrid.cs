/*
 * Draws a DataGridView whose header cells are custom painted. The top-left corner, the column
 * headers and the row headers each get a background image stretched over the cell, centred text
 * and a slate-grey outline, while ordinary cells keep the base painting. OnCellPainting drives the
 * work: it calls TekenAchtergrond for the background, then HAlignWithin and VAlignWithin to place
 * the caption. The header image is held in a field that is loaded at construction from a resource
 * name built from ControlMess.AppStyle, and Refresh reloads it before repainting. Callers can also
 * raise an event through EditControlValueWirteToCell to hand an edited value and its cell to
 * subscribers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AppControl
{
	/// <summary>
	/// 扩展自DataGrid的高级控件
    /// </summary>
	public class MyDataGrid:DataGridView
    { 
     


        /// <summary>
        /// 重绘需要的公共变量 
        /// </summary>
        #region 变量声明
        private ContentAlignment anyRight = ContentAlignment.BottomRight | ContentAlignment.MiddleRight | ContentAlignment.TopRight;
        /// <summary>
        /// These fields, together with anyRight above, are flag masks that group three
        /// ContentAlignment values per column or row. ContentAlignment members are distinct bits,
        /// so ANDing an alignment with a mask is non-zero exactly when the alignment is in that
        /// group. The two align helpers rely on this test.
        /// </summary>
        private ContentAlignment anyTop = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
        private ContentAlignment anyBottom = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;
        private ContentAlignment anyCenter = ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter;
        private ContentAlignment anyMiddle = ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight;
        /// <summary>
        /// The header background is fetched by a resource name built from the current
        /// ControlMess.AppStyle. It is read once here and replaced only by Refresh.
        /// TekenAchtergrond draws nothing when it is null, so headers then show only their text and
        /// outline.
        /// </summary>
        private Image img = AppResource.AssemblyHelper.GetImage(ControlMess.AppStyle + ".DataGridView.Head.png");
        #endregion


     


        #region 声明在编辑状态下，按下Enter键的事件
        /// <summary>
        /// Handler shape for EditControlValueChanged: the value typed into the editor and the cell
        /// it belongs to.
        /// </summary>
        public delegate void EditControlValueChange(object value, DataGridViewCell e);
        public event EditControlValueChange EditControlValueChanged;
        /// <summary>
        /// 用户按下某键后激发此事件，自己处理此事件可以处理指定列的内容，详细请参见demo
        /// </summary>
        /// <param name="value">用户输入到编辑框中的值</param>
        /// <param name="e">当前CELL的引用</param>
        public void EditControlValueWirteToCell(object value, DataGridViewCell e)
        {
            // With no subscribers the call does nothing, and this method itself never writes the
            // value into the cell, so a handler has to do that.
            if (EditControlValueChanged != null)
            {
                EditControlValueChanged(value, e);
            }
        }

        #endregion


        #region 重绘方法
        /// <summary>
        /// 处理绘制的图片
        /// </summary>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // The base call runs first and raises CellPainting to outside handlers. The header
            // branches below then draw over the cell and set Handled.
            base.OnCellPainting(e);

            //存储文本格式  
            StringFormat m_sfFormat = new StringFormat();
            //和DataGridViewCellStyle同步  
            m_sfFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

            //字体颜色  
            Brush forecolorBrush = new SolidBrush(Color.Black);
            // Row and column index both -1 means the top-left corner cell, which shows the fixed
            // caption "No." instead of any value.
            if (e.RowIndex == -1 && e.ColumnIndex == -1)
            {
                this.TekenAchtergrond(e.Graphics, img, e.CellBounds, 1);
                // The text is measured within the cell size, and Size.Ceiling rounds the result up
                // to whole pixels so the aligned box is never smaller than the text.
                SizeF sz = e.Graphics.MeasureString("No.", this.Font, new SizeF(Convert.ToSingle(e.CellBounds.Width), Convert.ToSingle(e.CellBounds.Height)), m_sfFormat);
                Size sizeRect = new Size();
                sizeRect = Size.Empty;

                sizeRect = Size.Ceiling(sz);
                e.CellBounds.Inflate(-4, -4);

                Rectangle rect = e.CellBounds;

                // Horizontal and then vertical centring shrinks the cell rectangle to the text
                // size and moves it to the middle. Each helper changes only its own axis, so both
                // calls are needed.
                rect = HAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                rect = VAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                e.Graphics.DrawString("No.", this.Font, forecolorBrush, rect, m_sfFormat);
                // Because the outline starts one pixel left and keeps the cell's width, it runs
                // from X-1 to Right-1. It therefore does not reach into the next cell on the
                // right.
                Rectangle rec = new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height - 1);
                e.Graphics.DrawRectangle(Pens.LightSlateGray, rec);
                e.Graphics.DrawLine(Pens.LightSlateGray, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.X, e.CellBounds.Height - 1);
                // Setting Handled stops the grid from painting this cell itself, so only the
                // drawing above appears.
                e.Handled = true;
            }
            else if (e.RowIndex == -1)//表头  
            {
                // Column header: the cell's Value, passed through Convert.ToString, is the
                // caption, and a null value gives an empty string.
                this.TekenAchtergrond(e.Graphics, img, e.CellBounds, 1);
                SizeF sz = e.Graphics.MeasureString(Convert.ToString(e.Value), this.Font, new SizeF(Convert.ToSingle(e.CellBounds.Width), Convert.ToSingle(e.CellBounds.Height)), m_sfFormat);
                Size sizeRect = new Size();
                sizeRect = Size.Empty;

                sizeRect = Size.Ceiling(sz);
                e.CellBounds.Inflate(-4, -4);

                Rectangle rect = e.CellBounds;

                rect = HAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                rect = VAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                e.Graphics.DrawString(Convert.ToString(e.Value), this.Font, forecolorBrush, rect, m_sfFormat);
                Rectangle rec = new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height - 1);
                e.Graphics.DrawRectangle(Pens.LightSlateGray, rec);
                e.Handled = true;
            }
            else if (e.ColumnIndex == -1)//第一列  
            {
                // Row header: the caption is the 1-based row number, so row index 0 shows "1". The
                // cell's Value is not used.
                this.TekenAchtergrond(e.Graphics, img, e.CellBounds, 1);
                SizeF sz = e.Graphics.MeasureString(Convert.ToString(e.RowIndex + 1), this.Font, new SizeF(Convert.ToSingle(e.CellBounds.Width), Convert.ToSingle(e.CellBounds.Height)), m_sfFormat);
                Size sizeRect = new Size();
                sizeRect = Size.Empty;

                sizeRect = Size.Ceiling(sz);
                e.CellBounds.Inflate(-4, -4);

                Rectangle rect = e.CellBounds;

                rect = HAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                rect = VAlignWithin(sizeRect, rect, ContentAlignment.MiddleCenter);
                e.Graphics.DrawString(Convert.ToString(e.RowIndex + 1), this.Font, forecolorBrush, rect, m_sfFormat);
                // Unlike the column header, this outline also starts one pixel up, so its top line
                // lies on the row above's bottom edge.
                Rectangle rec = new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y - 1, e.CellBounds.Width, e.CellBounds.Height);
                e.Graphics.DrawRectangle(Pens.LightSlateGray, rec);
                e.Graphics.DrawLine(Pens.LightSlateGray, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.X, e.CellBounds.Bottom - 1);
                if (this.RowHeadersVisible == false && e.ColumnIndex == 0)
                {
                    e.Graphics.DrawLine(Pens.LightSlateGray, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.X, e.CellBounds.Bottom - 1);
                }
                e.Handled = true;
            }
            // The format and brush are created for every painted cell, including ordinary cells
            // that skip all branches, and are disposed here after whichever branch ran.
            m_sfFormat.Dispose();
            forecolorBrush.Dispose();
        }
        /// <summary>
        /// 将背景图片绘制到指定区域
        /// </summary>
        /// <param name="g">绘制图面</param>
        /// <param name="obj">原图像</param>
        /// <param name="r">需要填充的图像区域</param>
        /// <param name="index">图片分段索引</param>
        private void TekenAchtergrond(Graphics g, Image obj, Rectangle r, int index)
        {
            // The method draws one horizontal strip of the image into r and chooses a branch by
            // whether r is taller or wider than the image. The pieces follow a border layout in
            // which r2 would hold the unscaled margin at each edge. r2 is built from zeros, so
            // every margin is 0 and the centre piece stretches the strip over the whole of r.
            if (obj != null)
            {
                int imgWidth = obj.Width;
                Rectangle r2 = Rectangle.FromLTRB(0, 0, 0, 0);
                Rectangle r3 = new Rectangle();
                Rectangle r4 = new Rectangle();
                // index selects which image-wide strip is copied. Since imgWidth is the full image
                // width, index 1 gives left 0 and index 2 gives left imgWidth.
                int left = (index - 1) * imgWidth;
                const int top = 0;
                int left2 = r.Left;
                int top2 = r.Top;
                if (r.Height > obj.Height && r.Width <= imgWidth)
                {
                    r4 = new Rectangle(left, top, imgWidth, r2.Top);
                    r3 = new Rectangle(left2, top2, r.Width, r2.Top);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left, r2.Top, imgWidth, obj.Height - (r2.Top - r2.Bottom));
                    r3 = new Rectangle(left2, top2 + r2.Top, r.Width, r.Height - (r2.Top - r2.Bottom));
                    // With zero top and bottom margins, the source height drops by one pixel,
                    // which leaves the image's last row out of the stretched copy.
                    if (r2.Top + r2.Bottom == 0)
                    {
                        r4.Height--;
                    }
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left, obj.Height - r2.Bottom, imgWidth, r2.Bottom);
                    r3 = new Rectangle(left2, top2 + (r.Height - r2.Bottom), r.Width, r2.Bottom);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                }
                else if (r.Height <= obj.Height && r.Width > imgWidth)
                {
                    r4 = new Rectangle(left, top, r2.Left, obj.Height);
                    r3 = new Rectangle(left2, top2, r2.Left, r.Height);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + r2.Left, top, imgWidth - (r2.Left - r2.Right), obj.Height);
                    r3 = new Rectangle(left2 + r2.Left, top2, r.Width - (r2.Left - r2.Right), r.Height);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + (imgWidth - r2.Right), top, r2.Right, obj.Height);
                    r3 = new Rectangle(left2 + (r.Width - r2.Right), top2, r2.Right, r.Height);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                }
                else if (r.Height <= obj.Height && r.Width <= imgWidth)
                {
                    // When the cell fits within the image, the strip minus its bottom row is
                    // scaled into r in a single draw.
                    r4 = new Rectangle((index - 1) * imgWidth, 0, imgWidth, obj.Height - 1);
                    g.DrawImage(obj, new Rectangle(left2, top2, r.Width, r.Height), r4, GraphicsUnit.Pixel);
                }
                else if (r.Height > obj.Height && r.Width > imgWidth)
                {
                    // When the cell is both taller and wider than the image, the four corners, the
                    // four edges and the centre are drawn as nine separate pieces.
                    r4 = new Rectangle(left, top, r2.Left, r2.Top);
                    r3 = new Rectangle(left2, top2, r2.Left, r2.Top);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left, obj.Height - r2.Bottom, r2.Left, r2.Bottom);
                    r3 = new Rectangle(left2, top2 + (r.Height - r2.Bottom), r2.Left, r2.Bottom);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left, r2.Top, r2.Left, obj.Height - (r2.Top - r2.Bottom));
                    r3 = new Rectangle(left2, top2 + r2.Top, r2.Left, r.Height - (r2.Top - r2.Bottom));
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + r2.Left, top, imgWidth - (r2.Left - r2.Right), r2.Top);
                    r3 = new Rectangle(left2 + r2.Left, top2, r.Width - (r2.Left - r2.Right), r2.Top);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + (imgWidth - r2.Right), top, r2.Right, r2.Top);
                    r3 = new Rectangle(left2 + (r.Width - r2.Right), top2, r2.Right, r2.Top);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + (imgWidth - r2.Right), r2.Top, r2.Right, obj.Height - (r2.Top - r2.Bottom));
                    r3 = new Rectangle(left2 + (r.Width - r2.Right), top2 + r2.Top, r2.Right, r.Height - (r2.Top - r2.Bottom));
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + (imgWidth - r2.Right), obj.Height - r2.Bottom, r2.Right, r2.Bottom);
                    r3 = new Rectangle(left2 + (r.Width - r2.Right), top2 + (r.Height - r2.Bottom), r2.Right, r2.Bottom);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + r2.Left, obj.Height - r2.Bottom, imgWidth - (r2.Left - r2.Right), r2.Bottom);
                    r3 = new Rectangle(left2 + r2.Left, top2 + (r.Height - r2.Bottom), r.Width - (r2.Left - r2.Right), r2.Bottom);
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                    r4 = new Rectangle(left + r2.Left, r2.Top, imgWidth - (r2.Left - r2.Right), obj.Height - (r2.Top - r2.Bottom));
                    r3 = new Rectangle(left2 + r2.Left, top2 + r2.Top, r.Width - (r2.Left - r2.Right), r.Height - (r2.Top - r2.Bottom));
                    g.DrawImage(obj, r3, r4, GraphicsUnit.Pixel);
                }
            }
        }
        /// <summary>
        /// 水平对齐
        /// </summary>
        /// <param name="alignThis">对齐的大小</param>
        /// <param name="withinThis">要对齐的大小</param>
        /// <param name="align">对齐方式</param>
        private Rectangle HAlignWithin(Size alignThis, Rectangle withinThis, ContentAlignment align)
        {
            // Example with MiddleCenter, a 100-pixel-wide cell and 31-pixel-wide text:
            // MiddleCenter is not in anyRight but is in anyCenter, so X moves by (100 - 31 + 1) /
            // 2 = 35. Left alignments leave X unchanged.
            if ((align & anyRight) != 0)
            {
                withinThis.X += (withinThis.Width - alignThis.Width);
            }
            else if ((align & anyCenter) != 0)
            {
                withinThis.X += (withinThis.Width - alignThis.Width + 1) / 2;
            }
            // Width is set to the text width whatever the alignment, so the returned rectangle is
            // exactly the text's box on this axis.
            withinThis.Width = alignThis.Width;
            return withinThis;
        }
        /// <summary>
        /// 垂直对齐
        /// </summary>
        /// <param name="alignThis">对齐的大小</param>
        /// <param name="withinThis">要对齐的大小</param>
        /// <param name="align">对齐方式</param>
        private Rectangle VAlignWithin(Size alignThis, Rectangle withinThis, ContentAlignment align)
        {
            // The vertical axis follows the same scheme. anyBottom pushes the box to the bottom,
            // and anyMiddle centres it, rounding an odd gap up: a gap of 5 moves it down 3. Top
            // alignments keep Y as it is.
            if ((align & anyBottom) != 0)
            {
                withinThis.Y += (withinThis.Height - alignThis.Height);
            }
            else if ((align & anyMiddle) != 0)
            {
                withinThis.Y += (withinThis.Height - alignThis.Height + 1) / 2;
            }
            withinThis.Height = alignThis.Height;
            return withinThis;
        }
        /// <summary>
        /// 重载Refresh方法，改变背景图片
        /// </summary>
        public override void Refresh()
        {
            // Reloading here picks up a changed ControlMess.AppStyle, and the base Refresh then
            // repaints so the header branches draw with the new image.
            img = AppResource.AssemblyHelper.GetImage(ControlMess.AppStyle + ".DataGridView.Head.png");
            base.Refresh();
        }
        #endregion




    }
}

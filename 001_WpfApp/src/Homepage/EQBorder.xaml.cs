/*
 * Draws an equalizer curve with GDI+ into a WPF WriteableBitmap whose back buffer also backs a
 * System.Drawing Bitmap, and OnRender shows that bitmap. BuildGraphics allocates both bitmaps
 * once, at the control's first non-zero size, and paints the first frame. Redraw repaints into the
 * same buffer between Lock and Unlock and marks the whole area dirty. PaintToGraphics takes the
 * curve data from MyEqualizer.OutList, using the control's Tag as the key.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Drawing;
using AppControl;


namespace WpfApp.Homepage
{
    public class EQBorder : UserControl
    {
        #region 构建

        static EQBorder()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EQBorder), new FrameworkPropertyMetadata(typeof(EQBorder)));
        }
        #endregion

        #region 成员
        /// <summary>
        /// bmp is built over wbmp's back buffer, so drawing through gra writes straight into wbmp's
        /// pixels.
        /// </summary>
        Bitmap bmp = null;
        Graphics gra = null;
        int width = 0;
        int height = 0;
        #endregion
        WriteableBitmap wbmp = null;

        public EQBorder()
        {
   
        }
    
        public void Redraw()
        {
            //RenderSize.Height is 0 during application launch
            if (this.RenderSize.Height == 0 || this.RenderSize.Width == 0)
                return;

            BuildGraphics();

            wbmp.Lock();

            PaintToGraphics(gra);
            gra.Flush();
            wbmp.AddDirtyRect(new Int32Rect(0, 0, wbmp.PixelWidth, wbmp.PixelHeight));

            wbmp.Unlock();
        }


        private void PaintToGraphics(Graphics gra)
        {
            if (Tag == null) return;

            width = (int)RenderSize.Width;
            height = (int)RenderSize.Height;

            int tmax = -18, tmin = 18, lmax = -15, lmin = 15;
            float dy = (float)Math.Abs(tmin - tmax), dtmax = (float)Math.Abs(tmax), dlmax = (float)Math.Abs(lmin - lmax);
            // dx_ reduces to height*30/36, and fff = dx_/30 = height/36 pixels per unit, so ±18
            // spans the full height. With height 72, fff is 2.
            float dx_ = (float)height * dlmax / dy;                 
            float fff = dx_ / Math.Abs(lmin - lmax);
            gra.Clear(System.Drawing.Color.Transparent);
            // When the tag has no curve data, or its module is marked in ModList, the input or
            // output EQ page's curve is drawn with null data. The Tag text containing In picks the
            // input page.
            if (!MyEqualizer.OutList.ContainsKey(Tag.ToString()) || MyEqualizer.ModList[Tag.ToString()]== true) //判断是否有模块旁路
            {
                if (Tag.ToString().Contains("In"))
                    MainWindow.Form.frmEQ_In.Eq.DrawCurve(null);
                else
                    MainWindow.Form.frmEQ_Out.Eq.DrawCurve(null);
            }
            
            if (!MyEqualizer.OutList.ContainsKey(Tag.ToString())) return;
            
            float[] eqdata = MyEqualizer.OutList[Tag.ToString()];
            System.Drawing.Point[] points = new System.Drawing.Point[width];
            for (int i = 0; i < width; i++)
            {
                points[i].X = i;
                // Each pixel column samples the data in proportion: with width 200 and 400 values,
                // i = 10 gives j = 20. Because i stays below width, j stays below Length.
                int j = (int)(i * eqdata.Length / width);
                // Zero sits at mid-height and positive values move up. With height 72 and value 6,
                // Y = 36 - 12 + 1 = 25.
                points[i].Y = Convert.ToInt32(height / 2 - fff * eqdata[j]) + 1;
            }
            System.Drawing.Pen pen_white = new System.Drawing.Pen(System.Drawing.Color.White, 1.0f);
            gra.DrawLines(pen_white, points);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Without a Tag nothing is drawn, and base.OnRender is skipped too.
            if (Tag == null) return;
            //RenderSize.Height is 0 during application launch
            if (this.RenderSize.Width != 0 && this.RenderSize.Height != 0)
            {
                BuildGraphics();
                dc.DrawImage(wbmp, new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
            }
            base.OnRender(dc);
        }

        private void BuildGraphics()
        {
            // The size is captured only on first creation, so after a resize the first bitmap is
            // kept and stretched by OnRender.
            if (wbmp == null)
            {
                width = (int)RenderSize.Width;
                height = (int)RenderSize.Height;
                wbmp = new WriteableBitmap(width, height, 96, 96,
                    System.Windows.Media.PixelFormats.Bgr24, null);
                bmp = new Bitmap(width, height, wbmp.BackBufferStride,
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb, wbmp.BackBuffer);
                gra = Graphics.FromImage(bmp);

                wbmp.Lock();

                PaintToGraphics(gra);
                gra.Flush();
                wbmp.AddDirtyRect(new Int32Rect(0, 0, width, height));

                wbmp.Unlock();
            }
        }
    }
}

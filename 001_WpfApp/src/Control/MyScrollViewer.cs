/*
 * Horizontal scroller with previous-page and next-page buttons, built from the "MyScrollViewer"
 * control template in resources. The constructor applies the template. The cached lookups svForm,
 * btnPrePage, btnNextPage and grdContent then find the named parts so the button clicks and the
 * content size check can be wired. Each click scrolls by PageOffset, which is 20 by default. Both
 * buttons are collapsed while the content's desired width fits inside the scroll viewer.
 */
#region using

using System.Windows.Controls;
using System.Windows;
using WpfApp.Operation;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

#endregion

namespace WpfApp.Control
{
    public class MyScrollViewer : System.Windows.Controls.UserControl
    {
        private System.Windows.Controls.ScrollViewer svForm
        {
            get
            {
                if (_svForm == null)
                    _svForm = Template.FindName("svForm", this) as System.Windows.Controls.ScrollViewer;

                return _svForm;
            }
        }
        private SelectableButton btnPrePage
        {
            get
            {
                if (_btnPrePage == null)
                    _btnPrePage = Template.FindName("btnPrePage", this) as SelectableButton;

                return _btnPrePage;
            }
        }
        private SelectableButton btnNextPage
        {
            get
            {
                if (_btnNextPage == null)
                    _btnNextPage = Template.FindName("btnNextPage", this) as SelectableButton;

                return _btnNextPage;
            }
        }

        private System.Windows.Controls.ScrollViewer _svForm = null;
        private SelectableButton _btnPrePage = null;
        private SelectableButton _btnNextPage = null;

        private System.Windows.Controls.Grid grdContent
        {
            get
            {
                if (_grdContent == null)
                    _grdContent = Template.FindName("grdContent", this) as System.Windows.Controls.Grid;

                return _grdContent;
            }
        }
        private System.Windows.Controls.Grid _grdContent = null;

        public MyScrollViewer()
        {
            // FindResource throws if the key is missing. ApplyTemplate must run before the part
            // properties are read, because FindName searches only the applied template.
            this.Template = this.FindResource("MyScrollViewer") as ControlTemplate;
            this.ApplyTemplate();

            // Each part is wired only if the template contains it.
            if (btnPrePage != null)
                btnPrePage.Click += new RoutedEventHandler(btnPrePage_Click);
            if (btnNextPage != null)
                btnNextPage.Click += new RoutedEventHandler(btnNextPage_Click);
            if (grdContent != null)
                grdContent.SizeChanged += new SizeChangedEventHandler(GrdContent_SizeChanged);
        }

        /// <summary>
        /// Compares the content grid's desired width with the viewer's rendered width. Content 900
        /// wide in a viewer 600 wide shows both buttons, and content 500 wide collapses them. The
        /// check runs only when the grid's size changes.
        /// </summary>
        private void GrdContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (grdContent.DesiredSize.Width <= svForm.RenderSize.Width)
            {
                btnNextPage.Visibility = btnPrePage.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnNextPage.Visibility = btnPrePage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ScrollViewer clamps the offset, so with offset 10 and PageOffset 20 this lands at 0
        /// rather than -10.
        /// </summary>
        private void btnPrePage_Click(object sender, RoutedEventArgs e)
        {
            svForm.ScrollToHorizontalOffset(svForm.HorizontalOffset - PageOffset);
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            svForm.ScrollToHorizontalOffset(svForm.HorizontalOffset + PageOffset);
        }


        /// <summary>
        /// Scrolls only if pos lies outside the visible span, and pos then becomes the left edge.
        /// With offset 100 and width 400, any pos from 100 through 500 leaves the view as it is.
        /// </summary>
        internal void ScrollToHorizontalOffset(double pos)
        {
            if (pos < svForm.HorizontalOffset || pos > svForm.HorizontalOffset + svForm.ActualWidth)
                svForm.ScrollToHorizontalOffset(pos);
        }

        /// <summary>
        /// The page step is registered through ControlExtend.RegisterProperty with a default of 20.
        /// </summary>
        public static readonly DependencyProperty PageOffsetProperty = ControlExtend.RegisterProperty("PageOffset", typeof(double), typeof(MyScrollViewer), 20d);
        public double PageOffset
        {
            get
            {
                return (double)GetValue(MyScrollViewer.PageOffsetProperty);
            }
            set
            {
                SetValue(MyScrollViewer.PageOffsetProperty, value);
            }
        }
    }
}

/*
 * Draws one input channel strip whose Tag holds the channel key, such as "In1". After Loaded it
 * listens for device changes and widens or collapses grid columns for the expander and
 * feedback-suppression blocks. These depend on whether the device lists this channel in ExtendList
 * and FeedBackList. Homepage calls the Reset methods with new parameters. The two curve methods
 * draw noise-gate and expander transfer curves in a fixed 500 by 500 coordinate space. The others
 * update texts and highlight brushes. Clicking a block marks this channel as selected in
 * GainControl and switches the main window to the matching page.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfApp.Homepage
{
    /// <summary>
    /// InputControl.xaml 的交互逻辑
    /// </summary>
    public partial class InputControl : UserControl
    {
        public InputControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(InputControl_Loaded);
        }

        void InputControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription is made on Loaded rather than in the constructor, and it is added
            // again each time Loaded is raised.
            CSysMess.CurDeviceChanged += new Action<string, System.Data.DataRow, DevMess>(CSysMess_CurDeviceChanged);
        }

        void CSysMess_CurDeviceChanged(string guid, System.Data.DataRow dr, DevMess dm)
        {
            if (dm == null) return;
            // Tag must be set, since ToString is called on it. It is the key looked up in the
            // device lists.
            string chan = this.Tag.ToString();
            if (dm.ExtendList != null && dm.ExtendList.ContainsKey(chan))
            {
                // Columns 9 and 10 (32 px and 55 px) hold the expander block. Setting them to 0 px
                // hides it for channels without an expander.
                grd.ColumnDefinitions[9].Width = new GridLength(32, GridUnitType.Pixel);
                grd.ColumnDefinitions[10].Width = new GridLength(55, GridUnitType.Pixel);
            }
            else
            {
                grd.ColumnDefinitions[9].Width = new GridLength(0, GridUnitType.Pixel);
                grd.ColumnDefinitions[10].Width = new GridLength(0, GridUnitType.Pixel);
            }
            if (dm.FeedBackList != null && dm.FeedBackList.ContainsKey(chan))
            {
                // Columns 2 and 3 hold the feedback-suppression block and are handled the same
                // way.
                grd.ColumnDefinitions[2].Width = new GridLength(55, GridUnitType.Pixel);
                grd.ColumnDefinitions[3].Width = new GridLength(32, GridUnitType.Pixel);
            }
            else
            {
                grd.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
                grd.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Maps the threshold into 0..500 and draws either a step-then-diagonal curve (enabled) or
        /// a plain diagonal (disabled) into pathLine.
        /// </summary>
        public void ResetNGLine(double value, double min, double max, bool enabled)
        {
            // For example, min -80, max 0, value -40 gives y = 40 * (500 / 80) = 250, so the
            // points are (0,250), (250,250), (500,500). Results outside the range are clamped to 0
            // or 500.
            double y = Math.Min(500, Math.Max(0, (value - min) * (500.0 / (max - min))));
            Point[] points = new Point[enabled ? 3 : 2];
            if (enabled)
            {
                points[0] = new Point(0, y);
                points[1] = new Point(y, y);
                points[2] = new Point(500, 500);
            }
            else
            {
                points[0] = new Point(0, 0);
                points[1] = new Point(500, 500);
            }
            PointCollection mappedPoints = new PointCollection(points);
            int mappedPointsCount = Math.Max(0, mappedPoints.Count - 2);
            PathGeometry newGeom = new PathGeometry();
            PathFigure newFigure = new PathFigure();
            if (mappedPoints.Count > 0)
            {
                newFigure.StartPoint = mappedPoints[0];
                newGeom.Figures.Add(newFigure);
                // The corner branch needs the middle point to differ from both neighbours. When
                // value is at or below min, y is 0, points 0 and 1 coincide, and plain line
                // segments are drawn.
                if (mappedPoints.Count >= 3 && mappedPoints[1] != mappedPoints[0] && mappedPoints[1] != mappedPoints[2])
                {
                    Vector toPrevious = mappedPoints[1] - mappedPoints[0];
                    Vector toNext = mappedPoints[1] - mappedPoints[2];
                    toPrevious.Normalize();
                    toNext.Normalize();
                    Point p1 = mappedPoints[1];
                    Point p2 = mappedPoints[1];
                    // Here p1 and p2 are both the middle point, so the Bezier has zero length and
                    // the corner stays sharp.
                    p1 = new Point(Math.Min(p1.X, 500), Math.Min(p1.Y, 500));
                    p2 = new Point(Math.Min(p2.X, 500), Math.Min(p2.Y, 500));
                    LineSegment seg2 = new LineSegment(p1, true);
                    BezierSegment seg3 = new BezierSegment(mappedPoints[1], mappedPoints[1], p2, true);
                    newFigure.Segments.Add(seg2);
                    newFigure.Segments.Add(seg3);
                    newFigure.Segments.Add(new LineSegment(mappedPoints[2], true));
                }
                else
                {
                    for (int i = 1; i < mappedPoints.Count; i++) newFigure.Segments.Add(new LineSegment(mappedPoints[i], true));;
                }
                pathLine.Data = newGeom;
            }
            // The highlight brush comes from the resource "bruIn" when enabled and is cleared
            // otherwise. The text always shows the threshold with one decimal place.
            borderNG.Background = enabled ? this.FindResource("bruIn") as SolidColorBrush : null;
            txtNG.Text = string.Format("{0:F1}", value);
        }

        public void ResetChannelName(string name)
        {
            txtChannel.Text = name; 
        }

        /// <summary>
        /// Redraws the EQ preview, then paints the EQ border red when every PEQ band of this
        /// channel has Bypass equal to 1.
        /// </summary>
        public void ResetEQ()
        {
            if (this.Tag == null) return;
            borderEQPic.Redraw();
            borderEQPic.InvalidateVisual();
            bool EQByPass = true;
            // The channel's list is read from the current device by this strip's Tag. An empty
            // list leaves EQByPass true, so the border turns red.
            foreach (ProPeq item in CSysMess.CurMess.PeqList[this.Tag.ToString()])
            {
                EQByPass = EQByPass && item.Peq.Bypass == 1;
            }
            if (EQByPass)
            {
                borderEQ.Background = new SolidColorBrush(Colors.Red);
            }
            else
            {
                borderEQ.Background = null;
            }
        }

        public void ResetDelay(bool enabled, double delay)
        {
            // For example, delay 12.5 shows "12.50ms". When disabled, the text is "OFF" whatever
            // the delay.
            txtDelay.Text = enabled ? string.Format("{0:F2}ms", delay) : "OFF";
            borderDelay.Background = enabled ? this.FindResource("bruIn") as SolidColorBrush : null;
        }

        public void ResetAFC(bool enabled, uint level)
        {
            // For example, level 3 shows "ON 3".
            txtAFC.Text = enabled ? "ON " + level : "OFF";
            borderAFC.Background = enabled ? this.FindResource("bruIn") as SolidColorBrush : null;
        }

        /// <summary>
        /// Draws the expander transfer curve into pathExtendLine, from the top-right corner
        /// (500,500) toward the left edge.
        /// </summary>
        internal void ResetExtendLine(double value, double ratio, double knee, double min, double max, bool enabled)
        {
            // The threshold is measured from max. With min -80, max 0, value -40 and ratio 2: y =
            // 250 and width = 250, so height = 125. The points are (500,500), (250,250), (0,125)
            // and (0,125).
            double y = Math.Min(500, Math.Max(0, (max - value) * (500.0 / (max - min))));
            double yMin = 500;
            List<Point> pointList = new List<Point>();
            pointList.Add(new Point(500, 500));
            if (enabled)
            {
                pointList.Add(new Point(500 - y, 500 - y));
                double width = yMin - y;
                double height = 1 / ratio * width;
                // 500 - yMin is 0, so the third and fourth points coincide and the curve ends at
                // points[2].
                pointList.Add(new Point(500 - yMin, 500 - y - height));
                pointList.Add(new Point(0, 500 - y - height));
            }
            else
            {
                // When disabled, the curve is the plain diagonal to (0,0).
                pointList.Add(new Point(0, 500 - yMin));
            }
            PointCollection mappedPoints = new PointCollection(pointList);
            int mappedPointsCount = Math.Max(0, mappedPoints.Count - 2);
            PathGeometry newGeom = new PathGeometry();
            PathFigure newFigure = new PathFigure();
            if (mappedPoints.Count > 0)
            {
                newFigure.StartPoint = mappedPoints[0];
                newGeom.Figures.Add(newFigure);
                if (mappedPoints.Count >= 3 && mappedPoints[1] != mappedPoints[0] && mappedPoints[1] != mappedPoints[2])
                {
                    Vector toPrevious = mappedPoints[1] - mappedPoints[0];
                    Vector toNext = mappedPoints[1] - mappedPoints[2];
                    toPrevious.Normalize();
                    toNext.Normalize();
                    // The corner is rounded over a distance of knee * 5 on each side. p1 moves
                    // back toward (500,500), p2 moves on toward points[2], and the Bezier uses the
                    // corner as both control points. A knee of 0 gives a sharp corner.
                    Point p1 = mappedPoints[1] - toPrevious * knee * 5;
                    Point p2 = mappedPoints[1] - toNext * knee * 5;
                    p1 = new Point(Math.Min(p1.X, 500), Math.Min(p1.Y, 500));
                    // p2 is kept inside 0..500 on both axes, while p1 is only capped at 500.
                    p2 = new Point(Math.Min(Math.Max(0, p2.X), 500), Math.Min(Math.Max(0, p2.Y), 500));
                    LineSegment seg2 = new LineSegment(p1, true);
                    BezierSegment seg3 = new BezierSegment(mappedPoints[1], mappedPoints[1], p2, true);
                    newFigure.Segments.Add(seg2);
                    newFigure.Segments.Add(seg3);
                    newFigure.Segments.Add(new LineSegment(mappedPoints[2], true));
                }
                else
                {
                    for (int i = 1; i < mappedPoints.Count; i++) newFigure.Segments.Add(new LineSegment(mappedPoints[i], true));
                    ;
                }
                pathExtendLine.Data = newGeom;
            }
            borderExtend.Background = enabled ? this.FindResource("bruIn") as SolidColorBrush : null;
            txtExtend.Text = string.Format("{0:F1}", value);
        }

        /// <summary>
        /// 选择噪声门
        /// </summary>
        private void bdNG_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selects this input channel in GainControl before switching the main window page.
            // Handled stops the click from reaching parent elements. The other block handlers
            // below follow the same steps.
            Control.GainControl.SetSelectedGainControl("In", this.Tag.ToString());
            MainWindow.Form.btnNoiseGate.IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// 选择声反馈抑制
        /// </summary>
        private void bdAFC_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Control.GainControl.SetSelectedGainControl("In", this.Tag.ToString());
            MainWindow.Form.btnAFC.IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// 选择均衡
        /// </summary>
        private void bdEQ_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Control.GainControl.SetSelectedGainControl("In", this.Tag.ToString());
            MainWindow.Form.btnPeq_In.IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// 选择延时
        /// </summary>
        private void bdDelay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Control.GainControl.SetSelectedGainControl("In", this.Tag.ToString());
            MainWindow.Form.btnDelay_In.IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// 选择扩展器
        /// </summary>
        private void bdExtend_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Control.GainControl.SetSelectedGainControl("In", this.Tag.ToString());
            MainWindow.Form.btnExtend.IsSelected = true;
            e.Handled = true;
        }
    }
}

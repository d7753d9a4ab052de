/*
 * Shows one output channel's processing chain. Clicks on the delay, EQ, limiter and compressor
 * blocks pass "Out" and the control's Tag to GainControl.SetSelectedGainControl, then select the
 * matching tab button on MainWindow.Form. The public Reset methods are called from outside to
 * refresh each block's text, background and curve. The Tag string is the channel key both for
 * selection and for the PEQ list lookup in CSysMess.CurMess. Compressor and limiter curves are
 * built as paths in a 0–500 box, with the threshold mapped linearly from the min–max range onto
 * that span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using WpfApp.Control;

namespace WpfApp.Homepage
{
    /// <summary>
    /// OutputControl.xaml 的交互逻辑
    /// </summary>
    public partial class OutputControl : UserControl
    {
        public OutputControl()
        {
            InitializeComponent();
        }

        #region 描述图及控制器选中功能
        /// <summary>
        /// Handles a click on the delay block; setting Handled to true stops the routed event from
        /// bubbling to parent elements, so their handlers don't also react.
        /// </summary>
        private void bdDelay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag must be non-null here; its string is the same channel key that ResetEQ uses to
            // index PeqList.
            GainControl.SetSelectedGainControl("Out", this.Tag.ToString());
            MainWindow.Form.btnDelay_Out.IsSelected = true;
            e.Handled = true;
        }

        public void ResetDelay(bool enabled, double delay)
        {
            // F2 gives two decimals, so a delay of 1.5 shows as "1.50ms"; when disabled the text
            // is "OFF" whatever the delay value.
            txtDelay.Text = enabled ? string.Format("{0:F2}ms", delay) : "OFF";
            // FindResource throws if "bruOut" is not found in this element's or its ancestors'
            // resources; a null background removes the highlight.
            borderDelay.Background = enabled ? this.FindResource("bruOut") as SolidColorBrush : null;
        }
        public void ResetChannelName(string name)
        {
            this.txtChannel.Text = name;
        }

        /// <summary>
        /// Same pattern as the delay click, but selects the PEQ tab.
        /// </summary>
        private void bdEQ_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GainControl.SetSelectedGainControl("Out", this.Tag.ToString());
            MainWindow.Form.btnPeq_Out.IsSelected = true;
            e.Handled = true;
        }
        public void ResetEQ()
        {
            // Without a Tag there is no channel key to look up, so nothing is redrawn.
            if (this.Tag ==null) return;
            borderEQPic.Redraw();
            // Starts true and is ANDed with each band, so it stays true only when every band has
            // Bypass == 1; an empty list also leaves it true and paints the block red.
            bool bypass = true;
            foreach (DevOperate.ProPeq peq in DevOperate.CSysMess.CurMess.PeqList[this.Tag.ToString()])
            {
                bypass = bypass && peq.Peq.Bypass == 1;
            }
            if (bypass)
            {
                borderEQ.Background = new SolidColorBrush(Colors.Red);
            }
            else
            {
                borderEQ.Background = null;
            }
        }

        /// <summary>
        /// Same pattern, selecting the limiter tab.
        /// </summary>
        private void bdLimit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GainControl.SetSelectedGainControl("Out", this.Tag.ToString());
            MainWindow.Form.btnLimit.IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern, selecting the output compressor tab.
        /// </summary>
        private void bdComp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GainControl.SetSelectedGainControl("Out", this.Tag.ToString());
            MainWindow.Form.btnComp_Out.IsSelected = true;
            e.Handled = true;
        }
        #endregion

        public void ResetCompLine(double value, double ratio, double knee, double min, double max, bool enabled)
        {
            // Maps the threshold linearly onto 0..500 and clamps it; e.g. min -60, max 0, value
            // -30 gives 30 * 500 / 60 = 250.
            double leftX = Math.Min(500, Math.Max(0, (value - min) * (500 / (max - min))));
            double lY = 500;

            List<Point> list = new List<Point>();
            list.Add(new Point(0, 0));

            // Enabled curve: a unity line up to the threshold, then the remaining rise of 500 -
            // leftX divided by ratio; with leftX 250 and ratio 4, X is 62.5, giving (312.5, 500),
            // which the fourth point repeats.
            if (enabled)
            {
                list.Add(new Point(leftX, leftX));
                double Y = lY - leftX;
                double X = 1 / ratio * Y;
                list.Add(new Point(leftX + X, lY));
                list.Add(new Point(leftX + X, 500));
            }
            else
            {
                // Disabled draws a single diagonal from (0,0) to (500,500).
                list.Add(new Point(lY, 500));
            }

            PointCollection points = new PointCollection(list);
            int KneeIndex = Math.Max(0, points.Count - 2);

            PathGeometry myPathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            if (points.Count>0)
            {
                pathFigure.StartPoint = points[0];
                myPathGeometry.Figures.Add(pathFigure);

                // The rounded knee is used only when the threshold point differs from both
                // neighbours; if value <= min, leftX is 0, points[1] equals points[0], and the
                // else branch draws plain lines.
                if (points.Count >= 3 && (points[1] != points[0] && points[1] != points[2]))
                {
                    //Find the tangent vector of   the straight line from point n-1 to point n.
                    //Vecteur d'entrée
                    Vector seg1 = points[1] - points[0];
                    //Vecteur de sortie
                    Vector seg2 = points[1] - points[2];

                    //Normalize the tangent vector.
                    seg1.Normalize();
                    seg2.Normalize();
                    // Steps back from the corner by knee * 5 units along each segment; with knee 2
                    // and the corner at (250,250), p1 lands near (242.9, 242.9) and p2 lies 10
                    // units toward points[2].
                    Point p1 = points[1] - seg1 * knee * 5;
                    Point p2 = points[1] - seg2 * knee * 5;
                    // Keeps the bend points inside the 500 box; p2 is also floored at 0.
                    p1 = new Point(Math.Min(p1.X, 500), Math.Min(p1.Y,500));
                    p2 = new Point(Math.Min(Math.Max(0, p2.X), 500), Math.Min(Math.Max(0, p2.Y), 500));

                    //Add a line that make the bend
                    LineSegment arcPoint1 = new LineSegment(p1, true);

                    //The input vecteur is used to calculate the first control point of the curve.[in补间]
                    //The output vecteur is used to calculate the second control point of the curve.[out补间]
                    BezierSegment myBezierSegment = new BezierSegment(points[1], points[1], p2, true);
                    // Path order: a line to p1, a cubic curve whose two control points sit on the
                    // corner and which ends at p2, then a line to points[2]; only the first three
                    // points are drawn in this branch.
                    pathFigure.Segments.Add(arcPoint1);
                    //Add a curve control point
                    pathFigure.Segments.Add(myBezierSegment);
                    pathFigure.Segments.Add(new LineSegment(points[2], true));
                }
                else
                {
                    for (int i = 1; i < points.Count; i++)
                        pathFigure.Segments.Add(new LineSegment(points[i], true));
                }

                pathCompLine.Data = myPathGeometry;
            }

            borderComp.Background = enabled ? this.FindResource("bruOut") as SolidColorBrush : null;
            // One decimal, so -30 shows as "-30.0".
            txtComp.Text = string.Format("{0:F1}", value);
        }
        public void ResetLimitLine(double value, double min, double max, bool enabled)
        {
            // Same threshold mapping as ResetCompLine.
            double leftX = Math.Min(500, Math.Max(0, (value - min) * (500 / (max - min))));

            List<Point> list = new List<Point>();
            list.Add(new Point(0, 0));
            // Enabled limiter: unity up to the threshold, then a vertical drop to y = 500 at the
            // same x, with no ratio applied.
            if (enabled)
            {
                list.Add(new Point(leftX, leftX));
                list.Add(new Point(leftX, 500));
            }
            else
            {
                list.Add(new Point(500, 500));
            }

            PointCollection points = new PointCollection(list);
            int KneeIndex = Math.Max(0, points.Count - 2);

            PathGeometry myPathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            if (points.Count > 0)
            {
                pathFigure.StartPoint = points[0];
                myPathGeometry.Figures.Add(pathFigure);

                if (points.Count >= 3 && (points[1] != points[0] && points[1] != points[2]))
                {
                    //Find the tangent vector of   the straight line from point n-1 to point n.
                    Vector seg1 = points[1] - points[0];
                    Vector seg2 = points[1] - points[2];

                    //Normalize the tangent vector.
                    seg1.Normalize();
                    seg2.Normalize();
                    // Both bend points are the corner itself, so the Bezier collapses and the
                    // corner stays sharp; the normalized vectors do not change the result.
                    Point p1 = points[1];
                    Point p2 = points[1];
                    p1 = new Point(Math.Min(p1.X, 500), Math.Min(p1.Y, 500));
                    p2 = new Point(Math.Min(p2.X, 500), Math.Min(p2.Y, 500));

                    //Add a line that make the bend
                    LineSegment arcPoint1 = new LineSegment(p1, true);

                    BezierSegment myBezierSegment = new BezierSegment(points[1], points[1], p2, true);
                    pathFigure.Segments.Add(arcPoint1);
                    //Ajoutez des points de contrôle de courbe
                    pathFigure.Segments.Add(myBezierSegment);
                    pathFigure.Segments.Add(new LineSegment(points[2], true));
                }
                else
                {
                    for (int i = 1; i < points.Count; i++)
                        pathFigure.Segments.Add(new LineSegment(points[i], true));
                }

                // The list always holds at least two points, so a figure is always built and
                // assigned.
                pathLimitLine.Data = myPathGeometry;
            }
            borderLimit.Background = enabled ? this.FindResource("bruOut") as SolidColorBrush : null;
            txtLimit.Text = string.Format("{0:F1}", value);
        }

    }
}

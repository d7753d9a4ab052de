/*
 * A WPF user control that draws a line through the Points collection onto a canvas, puts a
 * draggable round node on each interior point, and draws tick labels along a vertical and a
 * horizontal axis. Changing Points creates, reuses or hides nodes and redraws the path. Changing
 * Knee redraws the path, and changing MaxValue or MinValue rebuilds the tick labels. Nodes never
 * move themselves: mouse-down records the pressed node, and the canvas move and up handlers raise
 * PointMoved so the owner can update Points, which in turn repositions the nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WpfApp.Control
{
    /// <summary>
    /// Chart.xaml 的交互逻辑
    /// </summary>
    public partial class Chart : UserControl
    {
        /// <summary>
        /// None of these registrations has a change callback; OnPropertyChanged matches the
        /// property name instead, so only MaxValue, MinValue, Knee and Points cause any redraw.
        /// </summary>
        public static readonly DependencyProperty VTextProperty = ControlExtend.RegisterProperty("VText", typeof(string), typeof(Chart), "");
        public static readonly DependencyProperty HTextProperty = ControlExtend.RegisterProperty("HText", typeof(string), typeof(Chart), "");
        public static readonly DependencyProperty KneeProperty = ControlExtend.RegisterProperty("Knee", typeof(double), typeof(Chart), 0.0d);
        public static readonly DependencyProperty PointsProperty = ControlExtend.RegisterProperty("Points", typeof(PointCollection), typeof(Chart), new PointCollection());
        public static readonly DependencyProperty MaxValueProperty = ControlExtend.RegisterProperty("MaxValue", typeof(double), typeof(Chart), 100.0d);
        public static readonly DependencyProperty MinValueProperty = ControlExtend.RegisterProperty("MinValue", typeof(double), typeof(Chart), -10.0d);
        public static readonly DependencyProperty TickFrequencyProperty = ControlExtend.RegisterProperty("TickFrequency", typeof(double), typeof(Chart), 15.0d);
        public static readonly DependencyProperty LineBrushProperty = ControlExtend.RegisterProperty("LineBrush", typeof(Brush), typeof(Chart), Brushes.Transparent);
        public static readonly DependencyProperty PointCharsProperty = ControlExtend.RegisterProperty("PointChars", typeof(string), typeof(Chart), "");

        public Brush LineBrush
        {
            get { return (Brush)GetValue(LineBrushProperty); }
            set { SetValue(LineBrushProperty, value); }
        }
        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }
        public double Knee
        {
            get { return (double)GetValue(KneeProperty); }
            set { SetValue(KneeProperty, value); }
        }
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public string PointChars
        {
            get { return (string)GetValue(PointCharsProperty); }
            set { SetValue(PointCharsProperty, value); }
        }
     
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public string HText
        {
            get { return (string)GetValue(HTextProperty); }
            set { SetValue(HTextProperty, value); }
        }
        public string VText
        {
            get { return (string)GetValue(VTextProperty); }
            set { SetValue(VTextProperty, value); }
        }

        /// <summary>
        /// Nodes keyed by interior point index; entries are reused across Points changes and only
        /// hidden, never removed from the dictionary or the canvas.
        /// </summary>
        Dictionary<int, MyChartNode> ellipseList = new Dictionary<int, MyChartNode>();
        List<TextBlock> vTxtList = new List<TextBlock>();
        List<TextBlock> hTxtList = new List<TextBlock>();
        /// <summary>
        /// Node being dragged; set on its mouse-down, cleared on mouse-up or when a move arrives
        /// with the left button released.
        /// </summary>
        MyChartNode pressEllipse = null;

        /// <summary>
        /// Returns null both for an index past the dictionary and for a node hidden because Points
        /// shrank.
        /// </summary>
        public MyChartNode GetEllipse(int idx)
        {
            if (idx < ellipseList.Count)
                return ellipseList[idx].Visibility == Visibility.Visible ? ellipseList[idx] : null;
            return null;
        }
        public Chart()
        {
            InitializeComponent();
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "MaxValue" || e.Property.Name == "MinValue")
            {
                ResetTicks();
            }
            else if (e.Property.Name == "Knee")
            {
                RedrawLine();
            }
            else if (e.Property.Name == "Points")
            {
                // The first and last points get no node, so node i sits on Points[i + 1]; for 5
                // points max is 3 and nodes 0 to 2 cover Points[1] to Points[3], while fewer than
                // 3 points gives 0 and hides every node.
                int max = Math.Max(0, Points.Count - 2);
                for (int i = max - 1; i >= 0; i--)
                {
                    MyChartNode elli = null;
                    if (!ellipseList.ContainsKey(i))
                    {
                        elli = new MyChartNode();
                        elli.Visibility = Visibility.Visible;
                        elli.Ellipse.Style = this.FindResource("styEllipse") as Style;
                        // The index stored in Tag is what the drag handlers report through
                        // PointMoved.
                        elli.Tag = i;
                        ellipseList.Add(i, elli);
                        canvas.Children.Add(elli);
                        // The label letter is read only when a node is first created, so a later
                        // PointChars change does not relabel existing nodes.
                        if (PointChars.Length > i)
                            elli.Txt.Text = PointChars[i] + "";
                        elli.RenderTransform = this.FindResource("nodeTransform") as TranslateTransform;
                        elli.MouseDown += Ellipse_MouseDown;

                    }
                    else
                        elli = ellipseList[i];

                    elli.Visibility = Visibility.Visible;
                    elli.SetValue(Canvas.TopProperty, Points[1 + i].Y);
                    elli.SetValue(Canvas.LeftProperty, Points[1 + i].X);
                }
                // Hides nodes left over from an earlier, longer Points collection.
                for (int i = max; i < ellipseList.Count; i++)
                {
                    ellipseList[i].Visibility = Visibility.Hidden;
                }
                RedrawLine();
            }
        }
        /// <summary>
        /// Removes the previous labels from both axis canvases before building new ones, so
        /// repeated Max/Min changes do not stack labels; a TickFrequency change alone does not call
        /// this.
        /// </summary>
        private void ResetTicks()
        {
            vTxtList.ForEach(d => canV.Children.Remove(d));
            hTxtList.ForEach(d => canH.Children.Remove(d));
            vTxtList.Clear();
            hTxtList.Clear();

            // With the defaults (-10, 100, 15) the labels are 5, 20, 35, 50, 65, 80 and 95; after
            // the first label the step is a literal 15.
            for (double ii = MinValue + TickFrequency; ii < MaxValue; ii += 15)
            {
                // Maps the value into 0 to 500 pixels along the axis; for 5 with the defaults, 500
                // * 15 / 110 is about 68.2.
                double r = 500 * ((ii - MinValue) / (MaxValue - MinValue));
                //vTxtList
                TextBlock vtxt = new TextBlock();
                vtxt.Text = ii + "";
                vtxt.Foreground = new SolidColorBrush(Colors.White);
                Canvas.SetRight(vtxt, 5);
                // Vertical labels are right-aligned and raised by r; horizontal labels below are
                // moved right by the same r.
                Canvas.SetBottom(vtxt, 2 + r);
                vTxtList.Add(vtxt);
                //hTxtList
                TextBlock htxt = new TextBlock();
                htxt.Text = ii + "";
                htxt.Foreground = new SolidColorBrush(Colors.White);
                Canvas.SetLeft(htxt, 2 + r);
                Canvas.SetBottom(htxt, 0);
                hTxtList.Add(htxt);

                canV.Children.Add(vtxt);
                canH.Children.Add(htxt);
            }
        }
        /// <summary>
        /// Builds a fresh geometry each call; with an empty Points the previous path data is left
        /// as it was.
        /// </summary>
        private void RedrawLine()
        {
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            if (Points.Count > 0)
            {
                pf.StartPoint = Points[0];
                pg.Figures.Add(pf);
                // Curving needs three points with the corner point distinct from both neighbours,
                // since normalizing a zero-length vector would not give a direction.
                if (Points.Count >= 3 && Points[1] != Points[0] && Points[1] != Points[2])
                {
                    Vector v1 = Points[1] - Points[0]; v1.Normalize();
                    Vector v2 = Points[1] - Points[2]; v2.Normalize();
                    // p1 and p2 lie Knee * 5 units back from the corner toward Points[0] and
                    // Points[2]; for (0,0), (100,0), (100,100) and Knee 2, p1 is (90,0) and p2 is
                    // (100,10).
                    Point p1 = Points[1] - v1 * Knee * 5;
                    Point p2 = Points[1] - v2 * Knee * 5;
                    p1 = new Point(Math.Min(p1.X, 500), Math.Min(p1.Y, 500));
                    // Clamps p2 into 0 to 500 on both axes; p1 is clamped only above.
                    p2 = new Point(Math.Min(Math.Max(0, p2.X), 500), Math.Min(Math.Max(0, p2.Y), 500));
                    LineSegment ls = new LineSegment(p1, true);
                    // A cubic curve from the start point to p2 with both control points on the
                    // corner rounds the bend; the figure then continues straight through Points[2]
                    // and the remaining points.
                    BezierSegment f1 = new BezierSegment(Points[1], Points[1], p2, true);
                    pf.Segments.Add(f1);
                    pf.Segments.Add(new LineSegment(Points[2], true));
                    for (int i = 3; i < Points.Count; i++)
                        pf.Segments.Add(new LineSegment(Points[i], true));
                }
                else
                {
                    for (int i = 1; i < Points.Count; i++)
                        pf.Segments.Add(new LineSegment(Points[i], true));
                }

                pathLine.Data = pg;
            }
        }
        #region Events

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pressEllipse = sender as MyChartNode;
        }

        /// <summary>
        /// Arguments are the node index, the cursor position relative to canvas, and true only for
        /// the final position on mouse-up.
        /// </summary>
        public event Action<int, Point, bool> PointMoved = null;
        private void canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A release outside the canvas produces no mouse-up here, so the drag is dropped
            // without a final event.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                pressEllipse = null;
            }
            else
            {
                if (pressEllipse != null)
                {
                    Point pt = e.GetPosition(canvas);
                    int idx = (int)pressEllipse.Tag;
                    if (PointMoved != null)
                    {
                        PointMoved(idx, pt, false);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the final position with true and then always ends the drag.
        /// </summary>
        private void canvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (pressEllipse != null)
            {
                Point pt = e.GetPosition(canvas);
                int idx = (int)pressEllipse.Tag;
                if (PointMoved != null)
                {
                    PointMoved(idx, pt, true);
                }
            }
            pressEllipse = null;
        }
        #endregion
    }

    public static class ControlExtend
    {
        /// <summary>
        /// Whether the control is on design mode.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static bool IsInDesignMode(this System.Windows.Controls.Control control)
        {
            return DesignerProperties.GetIsInDesignMode(control);
        }

        /// <summary>
        /// Reigister a dependency property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyType"></param>
        /// <param name="controlType"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static DependencyProperty RegisterProperty(string propertyName, Type propertyType, Type controlType, object def)
        {
            // Metadata carries only the default value, with no flags or callbacks; Register throws
            // if the same name is registered twice for one owner type.
            DependencyProperty dp = DependencyProperty.Register(propertyName, propertyType, controlType, new FrameworkPropertyMetadata(def));
            return dp;
        }

    }
}

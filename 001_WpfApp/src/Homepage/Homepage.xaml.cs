/*
 * Hosts the home view: input and output channel strips in grid grd, an auto-mix column and a
 * routing canvas grdMatrix. When the current device changes, it shows only the strips whose Tag is
 * a channel key of that device, toggles the auto-mix controls and redraws the routing lines. Other
 * code passes a channel key and new values to the public Reset methods. Each one scans
 * grd.Children and forwards the values to every strip whose Tag text matches. Routing lines are
 * rebuilt from CSysMess.CurMess through the dispatcher, so they use the laid-out size of
 * grdMatrix.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AppHelper;

namespace WpfApp.Homepage
{
    /// <summary>
    /// Homepage.xaml 的交互逻辑
    /// </summary>
    public partial class Homepage : UserControl
    {
        public Homepage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Homepage_Loaded);
            // CurDeviceChanged is a static event, so this subscription keeps the control
            // referenced for as long as it stays attached.
            CSysMess.CurDeviceChanged += new Action<string, DataRow, DevMess>(CSysMess_CurDeviceChanged);
        }

        /// <summary>
        /// Switches the layout to the device dm: channel visibility comes from its name maps, and
        /// the auto-mix layout depends on whether it has AutoMixOut.
        /// </summary>
        void CSysMess_CurDeviceChanged(string guid, DataRow dr, DevMess dm)
        {
            // A null device leaves visibility, column widths and routing lines as they were.
            if (dm == null) return;
            // Only strips collected in Homepage_Loaded are affected, so a device change raised
            // before Loaded changes no channel visibility.
            foreach (KeyValuePair<string, InputControl> item in InputControlMap)
            {
                item.Value.Visibility = dm.InputNames.ContainsKey(item.Key) ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (KeyValuePair<string, OutputControl> item in OutputControlMap)
            {
                item.Value.Visibility = dm.OutputNames.ContainsKey(item.Key) ? Visibility.Visible : Visibility.Hidden;
            }
            if (dm.AutoMixOut == null)
            {
                // With no AutoMixOut, column 3 gets a fixed 87 px and the eight auto-mix controls
                // are hidden.
                grd.ColumnDefinitions[3].Width = new GridLength(87, GridUnitType.Pixel);
                autoControl0.Visibility = autoControl1.Visibility = autoControl2.Visibility = autoControl3.Visibility = autoControl4.Visibility = autoControl5.Visibility = autoControl6.Visibility = autoControl7.Visibility = Visibility.Hidden;
                ResetMatrix();
            }
            else
            {
                // With AutoMixOut present, column 3 collapses to 0 px and the auto-mix controls
                // become visible.
                grd.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Pixel);
                autoControl0.Visibility = autoControl1.Visibility = autoControl2.Visibility = autoControl3.Visibility = autoControl4.Visibility = autoControl5.Visibility = autoControl6.Visibility = autoControl7.Visibility = Visibility.Visible;
                ResetMatrix();
            }
        }

        /// <summary>
        /// 加载完成后把所有输入输出控件做成字典
        /// </summary>
        private Dictionary<string, InputControl> InputControlMap = new Dictionary<string, InputControl>();
        /// <summary>
        /// Both maps are keyed by the control's Tag text, which is the same key used in
        /// DevMess.InputNames and OutputNames.
        /// </summary>
        private Dictionary<string, OutputControl> OutputControlMap = new Dictionary<string, OutputControl>();
        void Homepage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only direct children of grd are scanned, so strips nested in other panels are not
            // mapped.
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                OutputControl outConttol = item as OutputControl;
                if (inControl != null)
                {
                    // Tag must be non-null here, and a second strip with the same Tag replaces the
                    // first in the map.
                    InputControlMap[inControl.Tag.ToString()] = inControl;
                }
                if (outConttol != null)
                {
                    OutputControlMap[outConttol.Tag.ToString()] = outConttol;
                }
            }
        }

        /// <summary>
        /// Copies display names from the current device into the strips. A strip whose key is not
        /// in the device's name maps keeps its old text.
        /// </summary>
        public void ResetChannelName()
        {
            DevMess dev = DevOperate.CSysMess.CurMess;
            if (dev == null) return;
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                OutputControl outConttol = item as OutputControl;
                if (inControl != null)
                {
                    if (dev.InputNames.ContainsKey(inControl.Tag.ToString())) inControl.ResetChannelName(dev.InputNames[inControl.Tag.ToString()]);
                }
                if (outConttol != null)
                {
                    if (dev.OutputNames.ContainsKey(outConttol.Tag.ToString())) outConttol.ResetChannelName(dev.OutputNames[outConttol.Tag.ToString()]);
                }
            }
        }

        /// <summary>
        /// Routing lines are requested again on every render, so they follow changes to grdMatrix's
        /// size.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            ResetMatrix();
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Every Reset method below scans grd.Children and compares each control's Tag, formatted
        /// as text, with chan. Every match is updated, and a chan with no match does nothing.
        /// </summary>
        public void ResetNGLine(string chan, double value, double min, double max, bool enabled)
        {
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                if (inControl != null && DataOpr.ToString(inControl.Tag, "{0}", "") == chan)
                {
                    inControl.ResetNGLine(value, min, max, enabled);
                }
            }
        }

        /// <summary>
        /// Delay is forwarded to both input and output strips, because either kind can carry the
        /// channel key.
        /// </summary>
        public void ResetDelay(string chan, bool enabled, double delay)
        {
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                OutputControl outControl = item as OutputControl;
                if (inControl != null && DataOpr.ToString(inControl.Tag, "{0}", "") == chan)
                {
                    inControl.ResetDelay(enabled, delay);
                }
                if (outControl != null && DataOpr.ToString(outControl.Tag, "{0}", "") == chan)
                {
                    outControl.ResetDelay(enabled, delay);
                }
            }
        }

        public void ResetAFC(string chan, bool enabled, uint level)
        {
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                if (inControl != null && DataOpr.ToString(inControl.Tag, "{0}", "") == chan)
                {
                    inControl.ResetAFC(enabled, level);
                }
            }
        }

        public void ResetEQ(string chan)
        {
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                if (inControl != null && DataOpr.ToString(inControl.Tag, "{0}", "") == chan)
                {
                    inControl.ResetEQ();
                }
                OutputControl outControl = item as OutputControl;
                if (outControl != null && DataOpr.ToString(outControl.Tag, "{0}", "") == chan)
                {
                    outControl.ResetEQ();
                }
            }
        }

        /// <summary>
        /// The parameters come in as (ratio, value) but are forwarded as (value, ratio) to match
        /// InputControl.ResetExtendLine's order.
        /// </summary>
        public void ResetExtendLine(string chan, double ratio, double value, double knee, double min, double max, bool enabled)
        {
            foreach (object item in grd.Children)
            {
                InputControl inControl = item as InputControl;
                if (inControl != null && DataOpr.ToString(inControl.Tag, "{0}", "") == chan)
                {
                    inControl.ResetExtendLine(value, ratio, knee, min, max, enabled);
                }
            }
        }

        public void ResetCompLine(string chan, double ratio, double value, double knee, double min, double max, bool enabled)
        {
            foreach (object item in grd.Children)
            {
                OutputControl outControl = item as OutputControl;
                if (outControl != null && DataOpr.ToString(outControl.Tag, "{0}", "") == chan)
                {
                    outControl.ResetCompLine(value, ratio, knee, min, max, enabled);
                }
            }
        }

        /// <summary>
        /// Targets AutoMixControl children and passes chan on, so the control reloads its own
        /// settings for that key.
        /// </summary>
        public void ResetAutoMix(string chan)
        {
            foreach (object item in grd.Children)
            {
                AutoMixControl autoMixControl = item as AutoMixControl;
                if (autoMixControl != null && DataOpr.ToString(autoMixControl.Tag, "{0}", "") == chan)
                {
                    autoMixControl.ResetAutoMix(chan);
                }
            }
        }

        public void ResetLimitLine(string chan, double value, double min, double max, bool enabled)
        {
            foreach (object item in grd.Children)
            {
                OutputControl outControl = item as OutputControl;
                if (outControl != null && DataOpr.ToString(outControl.Tag, "{0}", "") == chan)
                {
                    outControl.ResetLimitLine(value, min, max, enabled);
                }
            }
        }

        /// <summary>
        /// Draws one line for each unmuted input-to-output crosspoint of the current device.
        /// </summary>
        public void ResetMatrix()
        {
            // BeginInvoke queues the work on the dispatcher, so the method returns at once and the
            // drawing reads RenderSize after layout.
            this.Dispatcher.BeginInvoke(new Action(() => {
                DevMess dev = DevOperate.CSysMess.CurMess;
                // Children are cleared before the device check, so with no current device the
                // canvas is left empty.
                grdMatrix.Children.Clear();
                if (dev == null) return;
                // The height is split into eight equal rows. For example, a height of 400 gives 50
                // per row, so channel 2 is centered at (2 + 0.5) * 50 = 125.
                double channelWidth = grdMatrix.RenderSize.Height / 8;
                double width = this.grdMatrix.RenderSize.Width;
                foreach (KeyValuePair<string, string> item in dev.InputNames)
                {
                    string inChannel = item.Key;
                    // The index is taken from the key by removing "In", with 0 passed as the
                    // fallback. "In2" gives 2; a key that does not parse gives the fallback.
                    int inIndex = DataOpr.ToInt32(inChannel.Replace("In", ""), 0);
                    foreach (KeyValuePair<string, string> item2 in dev.OutputNames)
                    {
                        string outChannel = item2.Key;
                        int outIndex = DataOpr.ToInt32(outChannel.Replace("Out", ""), 0);
                        string chan = inChannel + "-" + outChannel;
                        // The mixer is looked up by the combined key, such as "In2-Out5". Pairs
                        // with no entry draw nothing.
                        if (dev.MixerList.ContainsKey(chan))
                        {
                            // Only crosspoints with Mute equal to 0 get a line, running from the
                            // input row on the left edge to the output row on the right edge.
                            if (dev.MixerList[chan].Mixer.Mute == 0)
                            {
                                Line line = new Line();
                                line.X1 = 0;
                                line.X2 = width;
                                line.Y1 = (inIndex + 0.5) * channelWidth;
                                line.Y2 = (outIndex + 0.5) * channelWidth;
                                line.Fill = new SolidColorBrush(Colors.Gray);
                                line.Stroke = new SolidColorBrush(Colors.Gray);
                                line.StrokeThickness = 1;
                                grdMatrix.Children.Add(line);
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Clicking the routing canvas selects the matrix-mix page button in the main window.
        /// Handled stops the click from bubbling to parent elements.
        /// </summary>
        private void grdMatrix_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.Form.btnMatrixMix.IsSelected = true;
            e.Handled = true;
        }
    }
}

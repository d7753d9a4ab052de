/*
 * A camera-control window for the current device. A 300 ms timer polls the device for camera
 * status. Incoming status events light eight indicator ellipses and show the active input name.
 * Eight toggle buttons and an on/off button flip bits in the device's CameraFuncSet and push the
 * whole CameraFunctionSet back through FrameBuild.UpdateAm. Three sliders take their ranges from
 * the "CAMERA_FUN_SET" parameter definitions. Loaded must run before the click, slider and event
 * handlers can do anything, because it wires them up, and Closed undoes the subscriptions and
 * stops polling.
 */
using DevOperate;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Control.WaveForm;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmCamera.xaml 的交互逻辑
    /// </summary>
    public partial class FrmCamera : FrmWinBase
    {
        /// <summary>
        /// Polling interval in milliseconds. System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so that handler touches no controls.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(300);
        private SelectableButton[] ButtonList = null;
        private System.Windows.Shapes.Ellipse[] EllipseList = null;
        /// <summary>
        /// Index 0 is the bit-off colour (dark red) and index 1 is the bit-on colour (green), so a
        /// status bit indexes it directly.
        /// </summary>
        private SolidColorBrush[] BrushList = null;
        public FrmCamera()
        {
            InitializeComponent();
            BrushList = new SolidColorBrush[] { new SolidColorBrush(System.Windows.Media.Colors.DarkRed), new SolidColorBrush(System.Windows.Media.Colors.LawnGreen) };
            ButtonList = new SelectableButton[] { btnIn0, btnIn1, btnIn2, btnIn3, btnIn4, btnIn5, btnIn6, btnIn7, };
            EllipseList = new System.Windows.Shapes.Ellipse[] { ellipseIn0, ellipseIn1, ellipseIn2, ellipseIn3, ellipseIn4, ellipseIn5, ellipseIn6, ellipseIn7, };
            // Each tick sends a camera-status read request for the current device. A tick is
            // skipped when there is no device row, the row is detached, or no status object exists
            // yet.
            timer.Elapsed += (s1, e1) =>
            {
                DataRow dr = CSysMess.CurDevRow;
                if (dr == null) return;
                if (dr.RowState == DataRowState.Detached) return;
                DevMess dm = dr["mess"] as DevMess;
                if (dm.CameraStatusRead == null) return;
                FrameBuild.BuildFrame(dr, dm.CameraStatusRead, CFunIndex.FUNC_INDEX_READ_CAMERA_SATAUS, false);
            };
        }

        /// <summary>
        /// Pressing Enter in each value box moves focus to its matching slider.
        /// </summary>
        private void TextBox0_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                sliderThrd.Focus();
            }
        }

        private void TextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sliderAttack.Focus();
            }
        }

        private void TextBox2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                sliderRelease.Focus();
            }
        }

        /// <summary>
        /// Redraws the selection state of the input buttons from CameraFuncSet bit i and redraws
        /// the on/off button. Only as many buttons as there are input names are touched.
        /// </summary>
        private void ResetButton()
        {
            DataRow dr = CSysMess.CurDevRow;
            if (dr == null) return;
            DevMess dm = dr["mess"] as DevMess;
            var names = dm.InputNames.Keys.ToArray();
            for(int i = 0; i < names.Length; i++)
            {
                ButtonList[i].IsSelected = dm.CameraFunctionSet.CameraFuncSet.GetBit(i) == 1;
            }
            btnOnOff.IsSelected = dm.CameraFunctionSet.CameraFuncSet.OnOff == 1;
        }

        /// <summary>
        /// Wiring happens once per load. Button text and Tag come from the input names in key
        /// order, and the Tag index later selects the bit to flip.
        /// </summary>
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            DataRow dr = CSysMess.CurDevRow;
            if (dr == null) return;
            DevMess dm = dr["mess"] as DevMess;
            ResetButton();
            var names = dm.InputNames.Keys.ToArray();
            for(int i = 0; i < names.Length; i ++)
            {
                ButtonList[i].Text = dm.InputNames[names[i]];
                ButtonList[i].Tag = i;
                ButtonList[i].Click += (s1, e1) =>
                {
                    SelectableButton so = s1 as SelectableButton;
                    int index = (int)so.Tag;
                    byte b_ = dm.CameraFunctionSet.CameraFuncSet.GetBit(index);
                    // Toggles one bit: |b_ - 1| turns 1 into 0 and 0 into 1. The result of SetBit
                    // is stored as Valid_Channel, sent to the device, and then the buttons are
                    // redrawn.
                    dm.CameraFunctionSet.CameraFuncSet.Valid_Channel = dm.CameraFunctionSet.CameraFuncSet.SetBit(index, (byte)(Math.Abs(b_ - 1)));
                    FrameBuild.UpdateAm(dr, dm.CameraFunctionSet);
                    ResetButton();
                };
            }
            // The power toggle uses the same |b - 1| flip on OnOff, then sends and redraws.
            btnOnOff.Click += (s1, e1) =>
            {
                var b_ = dm.CameraFunctionSet.CameraFuncSet.OnOff;
                dm.CameraFunctionSet.CameraFuncSet.OnOff = (byte)Math.Abs(b_ - 1);
                FrameBuild.UpdateAm(dr, dm.CameraFunctionSet);
                ResetButton();
            };

            // Slider limits, step and tick spacing come from the device's parameter definitions.
            // The step is shared by the slider and its text box, and the range is split into 20
            // ticks, so a range of 0 to 100 gives ticks every 5.
            var vals = dr["defobj"] as List<ParamsDefine>;
            var vlist = vals.FindAll(d => d.module == "CAMERA_FUN_SET");
            foreach (ParamsDefine p in vlist)
            {
                switch (p.parmname)
                {
                    case "Thrd":
                        sliderThrd.Maximum = p.maxvalue;
                        sliderThrd.Minimum = p.minvalue;
                        sliderThrd.Step = tbxThrd.Step = p.step;
                        tbThrd.TickFrequency = (p.maxvalue - p.minvalue) / 20;
                        break;
                    case "Attack":
                        sliderAttack.Maximum = p.maxvalue;
                        sliderAttack.Minimum = p.minvalue;
                        sliderAttack.Step =  tbxAttack.Step = p.step;
                        tbAttack.TickFrequency = (p.maxvalue - p.minvalue) / 20;
                        break;
                    case "Release":
                        sliderRelease.Maximum = p.maxvalue;
                        sliderRelease.Minimum = p.minvalue;
                        sliderRelease.Step = tbxRelease.Step = p.step;
                        tbRelease.TickFrequency = (p.maxvalue - p.minvalue) / 20;
                        break;
                }
            }

            // Camera_Position is 1-based. Position 3 shows the name of the third input key, 0
            // shows a dash, and any other value leaves the text as it is.
            int channel = dm.CameraStatusRead.CameraStatusRead.Camera_Position;
            if (channel > 0 && channel <= 8)
            {
                txtNowChannel.Text = dm.InputNames[names[channel - 1]];
            }
            else if(channel == 0)
            {
                txtNowChannel.Text = "—";
            }

            sliderRelease.DataContext = dm.CameraFunctionSet.CameraFuncSet;
            sliderThrd.DataContext = dm.CameraFunctionSet.CameraFuncSet;
            sliderAttack.DataContext = dm.CameraFunctionSet.CameraFuncSet;
            // The events are reached through the DataReceive type, so these subscriptions outlive
            // the window unless they are removed in Closed.
            DataReceive.ReadCameraStatusEvent += DataReceive_ReadCameraEvent;
            DataReceive.ReadCameraSetEvent += DataReceive_ReadCameraSetEvent;

            Closed += (s1, e1) =>
            {
                timer.Stop();
                DataReceive.ReadCameraStatusEvent -= DataReceive_ReadCameraEvent;
                DataReceive.ReadCameraSetEvent -= DataReceive_ReadCameraSetEvent;
            };
            // Polling starts only after the handlers are attached, so replies are not missed.
            timer.Start();
        }

        /// <summary>
        /// BeginInvoke queues the update onto the window's UI thread without blocking the caller.
        /// Bit i of the status picks the brush for ellipse i, and the active-channel text follows
        /// the same 1-to-8 rule as in Loaded.
        /// </summary>
        private void DataReceive_ReadCameraEvent(string key, ProCameraStatusRead status)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                for (int i = 0; i < 8; i ++)
                {
                    EllipseList[i].Fill = BrushList[status.CameraStatusRead.GetBit(i)];
                }

                DataRow dr = CSysMess.CurDevRow;
                DevMess dm = dr["mess"] as DevMess;
                var names = dm.InputNames.Keys.ToArray();
                int channel = status.CameraStatusRead.Camera_Position;
                if (channel > 0 && channel <= 8)
                {
                    txtNowChannel.Text = dm.InputNames[names[channel - 1]];
                }
                else if (channel == 0)
                {
                    txtNowChannel.Text = "—";
                }
            }));
        }

        /// <summary>
        /// Only Attack, Release and Thrd are copied from the received settings into the stored
        /// object. The input buttons are then redrawn from the stored bits, which this handler does
        /// not overwrite.
        /// </summary>
        private void DataReceive_ReadCameraSetEvent(string key, ProCameraFunctionSet set)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataRow dr = CSysMess.CurDevRow;
                DevMess dm = dr["mess"] as DevMess;
          
                dm.CameraFunctionSet.CameraFuncSet.Attack = set.CameraFuncSet.Attack;
                dm.CameraFunctionSet.CameraFuncSet.Release = set.CameraFuncSet.Release;
                dm.CameraFunctionSet.CameraFuncSet.Thrd = set.CameraFuncSet.Thrd;
                sliderRelease.DataContext = dm.CameraFunctionSet.CameraFuncSet;
                sliderThrd.DataContext = dm.CameraFunctionSet.CameraFuncSet;
                sliderAttack.DataContext = dm.CameraFunctionSet.CameraFuncSet;
                ResetButton();
            }));

        }

        /// <summary>
        /// Any slider change resends the whole CameraFunctionSet for the current device, not just
        /// the slider's own value.
        /// </summary>
        private void slider_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            DataRow dr = CSysMess.CurDevRow;
            DevMess dm = dr["mess"] as DevMess;
            FrameBuild.UpdateAm(dr, dm.CameraFunctionSet);
        }

        /// <summary>
        /// Up and Down step the slider by its Step and clamp it to its limits. For example, with
        /// Value 98, Step 5 and Maximum 100, Up gives 100. UpdateValue is called after each change.
        /// </summary>
        private void TextBoxKeyDown(KeyEventArgs e, NewSlider slider)
        {
            if (e.Key == Key.Up)
            {
                double d = slider.Value; 
                d += slider.Step;
                if (d > slider.Maximum) d = slider.Maximum;
                slider.Value = d;
                slider.UpdateValue();
            }
            else if (e.Key == Key.Down)
            {
                double d = slider.Value;
                d -= slider.Step;
                if (d < slider.Minimum) d = slider.Minimum;
                slider.Value = d;
                slider.UpdateValue();
            }
        }

        /// <summary>
        /// Each preview handler routes arrow keys from one text box to its slider: box 0 to Thrd,
        /// box 1 to Attack, box 2 to Release.
        /// </summary>
        private void TextBox0_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDown(e, sliderThrd);
        }

        private void TextBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDown(e, sliderAttack);
        }

        private void TextBox2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBoxKeyDown(e, sliderRelease);
        }
    }
}

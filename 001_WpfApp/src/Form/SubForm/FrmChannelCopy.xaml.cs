/*
 * Copies DSP parameter blocks from one channel of a source device to chosen channels of a device
 * in the same project, as a WPF dialog. Loading fills the source list. Choosing a source rebuilds
 * the destination and channel lists, and the input/output toggle rebuilds the function check
 * boxes. On OK the chosen blocks are cloned into the destination's DevMess and one DataFrame per
 * block is queued in _tempDic. When the destination is online, the first frame is sent and each
 * device acknowledgement sends the next, behind a modal progress window, until the queue is empty.
 */
using DevOperate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmChannelCopy.xaml 的交互逻辑
    /// </summary>
    public partial class FrmChannelCopy : FrmWinBase
    {
        /// <summary>
        /// Function names offered for input channels, in display order. Each string becomes a check
        /// box Tag and must match a case label in the input switch of btnOK_Click.
        /// </summary>
        string[] iarr = new string[6] { "Gain", "NoiseGate", "PEQ", "Delay", "HPF", "LPF" };
        /// <summary>
        /// Function names offered for output channels, matched the same way against the output
        /// switch in btnOK_Click.
        /// </summary>
        string[] oarr = new string[7] { "Gain", "X-Over", "Delay", "Compressor","Clipper", "HPF", "LPF" };

        /// <summary>
        /// Set while code changes check boxes itself. The Checked/Unchecked handlers that fire as a
        /// result then return early, so the select-all box and the single boxes do not keep writing
        /// back to each other.
        /// </summary>
        bool _editing = false;
        /// <summary>
        /// Function check boxes by name, rebuilt by SetTree. Add would throw on a duplicate name,
        /// and the fixed arrays hold none.
        /// </summary>
        Dictionary<string, CheckBox> _checkBoxMap = new Dictionary<string, CheckBox>();
        /// <summary>
        /// Frames still to be sent to the destination. btnOK_Click fills it and sends the first
        /// frame, and DataReceive_RecAckEvents sends one more per acknowledgement.
        /// </summary>
        Queue<DataFrame> _tempDic = new Queue<DataFrame>();

        public FrmChannelCopy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 发送滤波器数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="err"></param>
        private void DataReceive_RecAckEvents(string key, uint err)
        {
            // The queue and the progress window are only touched through the Dispatcher, so each
            // acknowledgement is handled on the window's thread in the order it was posted.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Example: with three frames queued, btnOK_Click sends the first and leaves two.
                // The first ack sends the second frame and the second ack sends the third. The
                // third ack finds the queue empty and takes the else branch.
                if (_tempDic.Count > 0)
                {
                    // The next frame goes to the device named by the acknowledgement's key, not to
                    // a stored guid.
                    FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue(), false);
                    MainWindow.FrmProgress.Value++;
                }
                else
                {
                    // A new delegate for the same method on the same instance compares equal, so
                    // this removes the subscription added in btnOK_Click. Without it, later
                    // acknowledgements would still reach this handler.
                    DataReceive.RecAckEvents -=
                        new DataReceive.AckEvents(DataReceive_RecAckEvents);
                    // Closing the progress window ends the ShowDialog call in btnOK_Click. VU
                    // reading, paused there, is then turned back on and the device view is
                    // refreshed.
                    MainWindow.FrmProgress.Close();
                    MainWindow.ReadVU = true;
                    MainWindow.UpdateDevice();
                }
            }));
        }

        /// <summary>
        /// 控件加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            #region 读取所有设备
            // With no project rows the combo stays empty and no tree is built.
            if (CSysMess.ProjectDt == null || CSysMess.ProjectDt.Rows.Count == 0) return;
            for (int n = 0; n < CSysMess.ProjectDt.Rows.Count; n++)
            {
                DataRow dr = CSysMess.ProjectDt.Rows[n];
                string name = string.Format("{0} - {1}", dr["devname"], dr["unit"]);
                ComboBoxItem item = new ComboBoxItem();
                item.Background = new SolidColorBrush(Colors.Black);
                item.Foreground = new SolidColorBrush(Colors.White);
                item.Content = name;
                item.Tag = dr;
                comSrcDevice.Items.Add(item);
                // Preselects the row whose guid matches Row. Setting SelectedIndex raises
                // SelectionChanged, which runs ResetItems.
                if (Row != null && Row["guid"].ToString() == dr["guid"].ToString())
                {
                    comSrcDevice.SelectedIndex = n;
                }
            }
            // Falls back to the first device when no row matched Row.
            if (comSrcDevice.Items.Count > 0 && comSrcDevice.SelectedIndex == -1)
                comSrcDevice.SelectedIndex = 0;
            if (comSrcDevice.SelectedIndex == -1) return;
            // Indexes ProjectDt rows by combo position. This works because one item was added per
            // row, in row order.
            SetTree(CSysMess.ProjectDt.Rows[comSrcDevice.SelectedIndex]); 
            #endregion
        }

        /// <summary>
        /// 重新加载下拉框
        /// </summary>
        private void ResetItems()
        {
            // Returns without change when nothing is selected or the project table is empty,
            // leaving the previous lists in place.
            if (comSrcDevice.SelectedIndex == -1
                || CSysMess.ProjectDt == null
                || CSysMess.ProjectDt.Rows.Count == 0) return;
            ComboBoxItem item = comSrcDevice.SelectedItem as ComboBoxItem;
            DataRow row = item.Tag as DataRow;


            #region 目标设备
            comDstDevice.Items.Clear();
            // Destinations are all devices whose proid equals the source's, including the source
            // device itself. The filter string is built by concatenating the proid value.
            DataRow[] drArr = CSysMess.ProjectDt.Select("proid=" + row["proid"].ToString());
            for (int n = 0; n < drArr.Length; n++)
            {
                DataRow dr = drArr[n];
                string name = string.Format("{0} - {1}", dr["devname"], dr["unit"]);
                ComboBoxItem comboItem = new ComboBoxItem();
                comboItem.Background = new SolidColorBrush(Colors.Black);
                comboItem.Foreground = new SolidColorBrush(Colors.White);
                comboItem.Content = name;
                comboItem.Tag = dr;
                comDstDevice.Items.Add(comboItem);
            }
            #endregion


            #region 通道更新
            // The source channel list and the destination channel check boxes both come from the
            // source device's names. btnOK_Click looks these keys up in the destination's lists.
            DevMess mess = row["mess"] as DevMess;
            comSrcChannel.Items.Clear();
            gridIn.Children.Clear();

            // btnIn/btnOut decide whether input or output channels are listed.
            Dictionary<string, string> dic = btnIn.IsSelected
                    ? mess.InputNames : mess.OutputNames;
            foreach (var kv in dic)
            {
                ComboBoxItem comboItem = new ComboBoxItem();
                comboItem.Background = new SolidColorBrush(Colors.Black);
                comboItem.Foreground = new SolidColorBrush(Colors.White);
                comboItem.Content = kv.Value;
                comboItem.Tag = kv.Key;
                comSrcChannel.Items.Add(comboItem);

                // One check box per channel. Tag holds the dictionary key that btnOK_Click uses as
                // the destination index, and both Checked and Unchecked resync the select-all box.
                CheckBox cbx = new CheckBox();
                cbx.Style = FindResource("styleCheckBox") as Style;
                cbx.Content = kv.Value;
                cbx.Tag = kv.Key;
                gridIn.Children.Add(cbx);
                cbx.Checked += new RoutedEventHandler(CbxChannel_Checked);
                cbx.Unchecked += new RoutedEventHandler(CbxChannel_Checked);
            }
            // Both lists were cleared above, so these defaults select the first entry each time.
            if (comDstDevice.Items.Count > 0 && comDstDevice.SelectedIndex == -1)
                comDstDevice.SelectedIndex = 0;
            if (comSrcChannel.Items.Count > 0 && comSrcChannel.SelectedIndex == -1)
                comSrcChannel.SelectedIndex = 0;
            #endregion
        }

        /// <summary>
        /// 源设备选择框事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comSrcDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetItems();
        }

        private void btnOut_Click(object sender, RoutedEventArgs e)
        {
            // Flips the Out toggle and forces In to the opposite, so exactly one of the two is
            // selected after a click. Clicking an already selected button therefore switches to
            // the other mode.
            btnOut.IsSelected = !btnOut.IsSelected; btnIn.IsSelected = !btnOut.IsSelected;
            // The channel check boxes are about to be rebuilt unchecked, so the select-all box is
            // cleared to match.
            cbxSelectAll.IsChecked = false;
            if (comSrcDevice.SelectedIndex != -1)
                SetTree(CSysMess.ProjectDt.Rows[comSrcDevice.SelectedIndex]);
            ResetItems();
        }

        private void btnIn_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as btnOut_Click, with the roles swapped.
            btnIn.IsSelected = !btnIn.IsSelected; btnOut.IsSelected = !btnIn.IsSelected;
            cbxSelectAll.IsChecked = false;
            if (comSrcDevice.SelectedIndex != -1)
                SetTree(CSysMess.ProjectDt.Rows[comSrcDevice.SelectedIndex]);
            ResetItems();
        }

        /// <summary>
        /// Rebuilds the function check boxes for the current mode from the given device row. Every
        /// box starts checked.
        /// </summary>
        private void SetTree(DataRow dr)
        {
            DevMess mess = dr["mess"] as DevMess;

            #region 生成树结构
            gridParams.Children.Clear();
            _checkBoxMap.Clear();
            if (btnIn.IsSelected)
            {
                foreach (var v in iarr)
                {
                    // For inputs, Delay, HPF and LPF are only offered when the device's matching
                    // list contains the key In0. Gain, NoiseGate and PEQ are always offered.
                    if (v == "Delay" && !mess.DelayList.ContainsKey("In0")) continue;
                    if (v == "HPF" && !mess.HpfList.ContainsKey("In0")) continue;
                    if (v == "LPF" && !mess.LpfList.ContainsKey("In0")) continue;

                    CheckBox cbx = new CheckBox();
                    cbx.Style = FindResource("styleCheckBox") as Style;
                    cbx.Content = v;
                    cbx.Tag = v;
                    cbx.IsChecked = true;
                    gridParams.Children.Add(cbx);
                    _checkBoxMap.Add(v, cbx);

                    cbx.Checked += new RoutedEventHandler(CbxFunc_Checked);
                    cbx.Unchecked += new RoutedEventHandler(CbxFunc_Checked);
                }
            }
            else
            {
                foreach (var v in oarr)
                {
                    // Compressor is the only output function that can be left out, which happens
                    // when CompList is null or empty.
                    if (v == "Compressor")
                    {
                        if (mess.CompList == null || mess.CompList.Keys.Count == 0) continue;
                    }

                    CheckBox cbx = new CheckBox();
                    cbx.Style = FindResource("styleCheckBox") as Style;
                    cbx.Content = v;
                    cbx.Tag = v;
                    cbx.IsChecked = true;
                    gridParams.Children.Add(cbx);
                    _checkBoxMap.Add(v, cbx);

                    cbx.Checked += new RoutedEventHandler(CbxFunc_Checked);
                    cbx.Unchecked += new RoutedEventHandler(CbxFunc_Checked);
                }
            }
            #endregion
        }

        private void CbxChannel_Checked(object sender, RoutedEventArgs e)
        {
            // Any change to a channel box recomputes the channel select-all box.
            ResetChecked(gridIn, cbxSelectAll);
        }

        private void CbxFunc_Checked(object sender, RoutedEventArgs e)
        {
            ResetChecked(gridParams, cbxSelectAllFunc);
        }

        private void ResetChecked(StackPanel stk, CheckBox cbx)
        {
            // Skips the resync while a select-all handler is setting the boxes. It also blocks the
            // re-entry caused by setting cbx below.
            if (_editing) return;
            _editing = true;

            // An empty panel leaves isAllTrue true, so the select-all box becomes checked. A null
            // (indeterminate) box counts as not checked.
            bool isAllTrue = true;
            foreach (CheckBox check in stk.Children)
            {
                if (check.IsChecked != true) isAllTrue = false;
            }
            cbx.IsChecked = isAllTrue;

            _editing = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Both device combos and the source channel combo must have a selection here.
            // Otherwise the member access on the cast item throws.
            DataRow drDest = ((ComboBoxItem)comDstDevice.SelectedItem).Tag as DataRow;
            DataRow drSrc = ((ComboBoxItem)comSrcDevice.SelectedItem).Tag as DataRow;
            DevMess src = drSrc["mess"] as DevMess; DevMess dst = drDest["mess"] as DevMess;

            // Drops frames left over from an earlier copy to an offline device.
            _tempDic.Clear();
            if (btnIn.IsSelected)
            {
                // Source channel key. Every checked destination channel receives the selected
                // blocks from this channel.
                string srcIndex = ((ComboBoxItem)comSrcChannel.SelectedItem).Tag.ToString();
                foreach (CheckBox cbx in gridIn.Children)
                {
                    if (cbx == null || cbx.IsChecked != true) continue;
                    foreach (CheckBox func in gridParams.Children)
                    {
                        string dstIndex = cbx.Tag.ToString();
                        // The destination channel whose key equals the source key is skipped, even
                        // when the destination device differs from the source. Example: source In0
                        // with In1 and In2 checked, and Gain plus a PEQ array of length 3
                        // selected, gives 1 + 3 frames per channel, 8 in all.
                        if (func == null || func.IsChecked != true || dstIndex == srcIndex) continue;
                        switch (func.Tag.ToString())
                        {
                            case "Gain":
                                // The destination block is replaced by a Clone of the source's. A
                                // frame is then built from the updated destination entry and
                                // queued.
                                dst.GainList[dstIndex].Gain = (Gain)src.GainList[srcIndex].Gain.Clone();
                                DataFrame gainDf = FrameBuild.BuildFrame(
                                    drDest, dst.GainList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(gainDf);
                                break;
                            case "NoiseGate":
                                // Noise gate copies two entries, the gate settings and its bypass,
                                // so it queues two frames.
                                dst.NoiseGateList[dstIndex].RmsDrc = (RmsDrc)src.NoiseGateList[srcIndex].RmsDrc.Clone();
                                DataFrame ngDf = FrameBuild.BuildFrame(
                                    drDest, dst.NoiseGateList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(ngDf);
                                dst.NgBypassList[dstIndex].Bypass = (Bypass)src.NgBypassList[srcIndex].Bypass.Clone();
                                DataFrame ngbDf = FrameBuild.BuildFrame(
                                    drDest, dst.NgBypassList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(ngbDf);
                                break;
                            case "PEQ":
                                // One frame per PEQ array element. The loop count comes from the
                                // source array and is used to index the destination array too.
                                for (int ch = 0; ch < src.PeqList[srcIndex].Length; ch++)
                                {
                                    dst.PeqList[dstIndex][ch].Peq = (Peq)src.PeqList[srcIndex][ch].Peq.Clone();
                                    DataFrame peqDf = FrameBuild.BuildFrame(
                                        drDest, dst.PeqList[dstIndex][ch], CFunIndex.F0_SetOutputGain);
                                    _tempDic.Enqueue(peqDf);
                                }
                                break;
                            case "Delay":
                                // If the source has no delay for this channel, continue moves to
                                // the next function, not the next channel, because it applies to
                                // the inner foreach.
                                if (!src.DelayList.ContainsKey(srcIndex)) continue;
                                dst.DelayList[dstIndex].Delay = (Delay)src.DelayList[srcIndex].Delay.Clone();
                                DataFrame delayDf = FrameBuild.BuildFrame(
                                    drDest, dst.DelayList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(delayDf);
                                break;
                            case "HPF":
                                // HPF and LPF are only copied when the destination has that
                                // channel key.
                                if (dst.HpfList.ContainsKey(dstIndex))
                                {
                                    dst.HpfList[dstIndex].Hlpf = (Hlpf)src.HpfList[srcIndex].Hlpf.Clone();
                                    DataFrame hpfDf = FrameBuild.BuildFrame(
                                        drDest, dst.HpfList[dstIndex], CFunIndex.F0_SetOutputGain);
                                    _tempDic.Enqueue(hpfDf);
                                }
                                break;
                            case "LPF":
                                if (dst.LpfList.ContainsKey(dstIndex))
                                {
                                    dst.LpfList[dstIndex].Hlpf = (Hlpf)src.LpfList[srcIndex].Hlpf.Clone();
                                    DataFrame lpfDf = FrameBuild.BuildFrame(
                                        drDest, dst.LpfList[dstIndex], CFunIndex.F0_SetOutputGain);
                                    _tempDic.Enqueue(lpfDf);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
            else
            {
                // Output mode mirrors the input loop, using the output function set.
                string srcIndex = ((ComboBoxItem)comSrcChannel.SelectedItem).Tag.ToString();
                foreach (CheckBox cbx in gridIn.Children)
                {
                    if (cbx == null || cbx.IsChecked != true) continue;
                    foreach (CheckBox func in gridParams.Children)
                    {
                        string dstIndex = cbx.Tag.ToString();
                        if (func == null || func.IsChecked != true || dstIndex == srcIndex) continue;
                        switch (func.Tag.ToString())
                        {
                            case "Gain":
                                dst.GainList[dstIndex].Gain = (Gain)src.GainList[srcIndex].Gain.Clone();
                                DataFrame gainDf = FrameBuild.BuildFrame(
                                    drDest, dst.GainList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(gainDf);
                                break;
                            case "PEQ":
                                for (int ch = 0; ch < src.PeqList[srcIndex].Length; ch++)
                                {
                                    dst.PeqList[dstIndex][ch].Peq = (Peq) src.PeqList[srcIndex][ch].Peq.Clone();
                                    DataFrame peqDf = FrameBuild.BuildFrame(
                                        drDest, dst.PeqList[dstIndex][ch], CFunIndex.F0_SetOutputGain);
                                    _tempDic.Enqueue(peqDf);
                                }
                                break;
                            case "Clipper":
                                // Clipper, like Compressor below, queues its settings and its
                                // bypass as two frames.
                                dst.ClipList[dstIndex].PeakDrc = (PeakDrc)src.ClipList[srcIndex].PeakDrc.Clone();
                                DataFrame peakCbDf = FrameBuild.BuildFrame(
                                    drDest, dst.ClipList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(peakCbDf);
                                dst.ClipBypassList[dstIndex].Bypass = (Bypass)src.ClipBypassList[srcIndex].Bypass.Clone();
                                peakCbDf = FrameBuild.BuildFrame(
                                    drDest, dst.ClipBypassList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(peakCbDf);
                                break;
                            case "X-Over":
                                // X-Over copies the same PeqList entries as PEQ, one frame per
                                // element.
                                for (int ch = 0; ch < src.PeqList[srcIndex].Length; ch++)
                                {
                                    dst.PeqList[dstIndex][ch].Peq = (Peq)src.PeqList[srcIndex][ch].Peq.Clone();
                                    DataFrame peqDf = FrameBuild.BuildFrame(
                                        drDest, dst.PeqList[dstIndex][ch], CFunIndex.F0_SetOutputGain);
                                    _tempDic.Enqueue(peqDf);
                                }
                                break;
                            case "Delay":
                                dst.DelayList[dstIndex].Delay = (Delay)src.DelayList[srcIndex].Delay.Clone();
                                DataFrame delayDf = FrameBuild.BuildFrame(
                                    drDest, dst.DelayList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(delayDf);
                                break;
                            case "Compressor":
                                // Moves to the next function when the source has no compressor for
                                // this channel.
                                if (src.CompList == null || !src.CompList.ContainsKey(srcIndex)) continue;
                                dst.CompList[dstIndex].RmsDrc = (RmsDrc)src.CompList[srcIndex].RmsDrc.Clone();
                                DataFrame rmsDf = FrameBuild.BuildFrame(
                                    drDest, dst.CompList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(rmsDf);
                                dst.CompBypassList[dstIndex].Bypass = (Bypass)src.CompBypassList[srcIndex].Bypass.Clone();
                                rmsDf = FrameBuild.BuildFrame(
                                    drDest, dst.CompBypassList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(rmsDf);
                                break;
                            case "HPF":
                                dst.HpfList[dstIndex].Hlpf = (Hlpf)src.HpfList[srcIndex].Hlpf.Clone();
                                DataFrame hpfDf = FrameBuild.BuildFrame(
                                    drDest, dst.HpfList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(hpfDf);
                                break;
                            case "LPF":
                                dst.LpfList[dstIndex].Hlpf = (Hlpf)src.LpfList[srcIndex].Hlpf.Clone();
                                DataFrame lpfDf = FrameBuild.BuildFrame(
                                    drDest, dst.LpfList[dstIndex], CFunIndex.F0_SetOutputGain);
                                _tempDic.Enqueue(lpfDf);
                                break;
                            default:
                                break;
                        }
                    }

                }
            }

            // With an offline destination, the DevMess changes stay in memory and nothing is sent.
            if (dst.Online && _tempDic.Count > 0)
            {
                // VU reading is paused for the transfer and turned back on by the ack handler.
                MainWindow.ReadVU = false;
                MainWindow.FrmProgress.Text = "Cpoying......";
                // Total is the number of frames queued before the first one is dequeued.
                MainWindow.FrmProgress.Total = _tempDic.Count;
                MainWindow.FrmProgress.Cancelable = false;

                // Subscribes before sending, so the first acknowledgement is not missed. The
                // handler removes itself when the queue runs dry.
                DataReceive.RecAckEvents += 
                    new DataReceive.AckEvents(DataReceive_RecAckEvents);
                string guid = drDest["guid"].ToString();
                // Only the first frame is sent here. The rest follow, one per acknowledgement.
                FrameBuild.EnqueueDevFrame(guid, _tempDic.Dequeue(), false);
                // Waits here until the progress window is closed, which the ack handler does once
                // the queue is empty.
                MainWindow.FrmProgress.ShowDialog();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reports false as the dialog result before closing.
            this.DialogResult = false;
            this.Close();
        }


        private void cbxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // The guard makes each channel box's own handler return early while the boxes are
            // being set, and stops re-entry from ResetChecked.
            if (_editing) return;
            _editing = true;
            // Applies the select-all state, including null, to every channel box.
            foreach (var child in gridIn.Children)
            {
                if (child == null) continue;
                (child as CheckBox).IsChecked = cbxSelectAll.IsChecked;
            }
            _editing = false;
        }

        private void cbxSelectAllFunc_Checked(object sender, RoutedEventArgs e)
        {
            // Same as cbxSelectAll_Checked, but for the function boxes. Nothing is set when
            // gridParams is null.
            if (_editing) return;
            _editing = true;
            if (gridParams != null)
            {
                foreach (var child in gridParams.Children)
                {
                    if (child == null) continue;
                    (child as CheckBox).IsChecked = cbxSelectAllFunc.IsChecked;
                }
            }
            _editing = false;
        }
    }
}

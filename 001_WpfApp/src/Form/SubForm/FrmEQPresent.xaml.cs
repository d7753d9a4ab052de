/*
 * Manages a fixed number of EQ preset slots for one channel of the current device. Each filled
 * slot is backed by a file in the EQPresets folder under the startup path. Loading places matching
 * files into their slots. Save captures the channel's PEQ, high-pass and low-pass settings to a
 * file, Rename rewrites the stored preset under a new name, and Delete removes it. Use copies a
 * preset back into the device model and, when the device is online, sends each changed block one
 * at a time under a modal progress window. btnUse sends the first block, and each acknowledgement
 * handled by DataReceive_RecAckEvents sends the next from _tempDic until the queue is empty.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using WpfApp.Control;
using WpfApp.Operation;
using System.Collections.Generic;
using DevOperate;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmEQPresent.xaml 的交互逻辑
    /// </summary>
    public partial class FrmEQPresent : FrmWinBase
    {
        /// <summary>
        /// Raised after Use has applied a preset, whether or not the device was online, so the
        /// owner can refresh its display.
        /// </summary>
        public event EventHandler LoadPresent = null;
        /// <summary>
        /// Brush that marks a slot holding a preset. It is looked up in the resources on each read.
        /// </summary>
        public Brush usingBrush
        {
            get { return this.FindResource("usingBrush") as SolidColorBrush; }
        }
        /// <summary>
        /// Channel name such as "In0"; the constructor replaces this default. Names containing "In"
        /// are treated as inputs and all others as outputs. Dropping the last character gives the
        /// part used in file names, so "In0" becomes "In".
        /// </summary>
        private string _channel="In0";
        private string Channel
        {
            get { return _channel; }
        }
        /// <summary>
        /// Blocks still waiting to be sent during Use. It is touched only on the UI thread: btnUse
        /// fills it, and the ack handler dequeues through the Dispatcher.
        /// </summary>
        private Queue<object> _tempDic = new Queue<object>();


        public FrmEQPresent(string channel)
        {
            this.InitializeComponent();
            _channel = channel;
            this.Closed += new EventHandler(FrmEQPresent_Closed);
            // Unsubscribed in FrmEQPresent_Closed, so a closed dialog no longer reacts to
            // acknowledgements.
            DataReceive.RecAckEvents += DataReceive_RecAckEvents;
        }

        void FrmEQPresent_Closed(object sender, EventArgs e)
        {
            DataReceive.RecAckEvents -= DataReceive_RecAckEvents;
        }
        void DataReceive_RecAckEvents(string key, uint err)
        {
            // btnUse sets ReadVU false while its upload runs. While ReadVU is true,
            // acknowledgements are ignored here.
            if (MainWindow.ReadVU)
                return;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataRow curDevRow = CSysMess.CurDevRow;
                // Each ack sends the next queued block and advances the progress bar. An ack that
                // finds the queue empty closes the progress window and ends the upload. With three
                // blocks, btnUse sends the first, two acks send the rest and move the bar to 2,
                // and the third ack closes the window.
                if (_tempDic.Count != 0)
                {
                    MainWindow.FrmProgress.Value += 1;
                    object dic = _tempDic.Dequeue();
                    FrameBuild.UpdateAm(curDevRow, dic,false);
                }
                else
                {
                    MainWindow.FrmProgress.Close();
                    MainWindow.ReadVU = true;
                }
            }));
       }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Captures the current settings into the selected slot. The slot's 1-based Index
            // becomes the 0-based slot number, and its current file is passed so SavePresent can
            // replace it. The returned path becomes the new Tag.
            ColorItem colItem = lstBox.SelectedItem as ColorItem;
            if (colItem == null)
                return;

            FrmInputText frm = new FrmInputText();
            frm.Text = colItem.Text;
            bool isRename = false;
            isRename = false;
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                colItem.Tag = SavePresent(DataOpr.ToInt32(colItem.Index,0)-1, frm.Text, isRename, DataOpr.ToString(colItem.Tag, "{0}", ""));
                colItem.RectBrush = usingBrush;
                colItem.Text = frm.Text;
            }
        }

        /// <summary>
        /// idx is the 0-based slot. Without isRename, the current device settings are captured;
        /// with it, the stored model is written again under the new name. A file name that another
        /// file already has is refused with a tip, and the slot keeps its old file, which is
        /// deleted only once the new one is written. Returns the file the slot now holds ("" when
        /// none).
        /// </summary>
        private string SavePresent(int idx, string text, bool isRename, string savePath)
        {
            DataRow curDevrow = CSysMess.CurDevRow;
            DevMess curDev = CSysMess.CurMess;
            // Keeps the slot's current file so it can be compared with the new name and removed
            // afterwards.
            string oldPath = savePath;

            bool result = false;
            DevEqPreset model = new DevEqPreset();
            if (!isRename)
            {
                // A slot that already has a file starts from its stored model, so fields not set
                // below keep their saved values. If that file has vanished, M0013 is shown and the
                // old path is returned unchanged.
                if (savePath != null && savePath != "")
                {
                    if (!System.IO.File.Exists(savePath))
                    {
                        AppCommon.ShowTips("M0013"); return savePath;
                    }
                    else
                    {
                        model = CCommon.ReadEqPreset(savePath);
                    }
                }

                model.Index = idx;
                model.ProId = curDev.DevInf.ProId;
                model.Unit = curDevrow["unit"].ToString();

                // Input presets store InPeqCount bands with InOrOut 1 and take the high-pass and
                // low-pass filters only when the channel has them. Output presets use OutPeqCount
                // with InOrOut 2. The loader uses InOrOut to skip presets of the other direction.
                if (Channel.Contains("In"))
                {
                    model.EqPreset = new ProPeq[curDev.InPeqCount];
                    model.InOrOut = 1;
                    for (int i = 0; i < curDev.InPeqCount; i++)
                    {
                        model.EqPreset[i] = (ProPeq)curDev.PeqList[Channel][i].Clone();
                    }
                    if (curDev.HpfList.ContainsKey(Channel)) model.HpfPreset = (ProHlpf)curDev.HpfList[Channel].Clone();
                    if (curDev.LpfList.ContainsKey(Channel)) model.LpfPreset = (ProHlpf)curDev.LpfList[Channel].Clone();
                }
                else
                {
                    model.InOrOut = 2;
                    model.EqPreset = new ProPeq[curDev.OutPeqCount];
                    for (int i = 0; i < curDev.OutPeqCount; i++)
                    {
                        model.EqPreset[i] = (ProPeq)curDev.PeqList[Channel][i].Clone();
                    }
                    model.HpfPreset = (ProHlpf)curDev.HpfList[Channel].Clone();
                    model.LpfPreset = (ProHlpf)curDev.LpfList[Channel].Clone();
                }
            }
            else
            {
                // Rename keeps the stored content and only changes the file name.
                model = CCommon.ReadEqPreset(savePath);
            }
            savePath = App.StartupPath + "\\EQPresets";
            if (!System.IO.Directory.Exists(savePath))
            {
                System.IO.Directory.CreateDirectory(savePath);
            }
            // The file name is the user text plus ".E", the channel without its last character,
            // and the unit column after its first four characters. For channel "Out1" the suffix
            // begins ".EOut". The loader builds the same suffix to find files, so both must change
            // together.
            string name = "\\" + text + ".E" + Channel.Substring(0, Channel.Length-1) + model.Unit.Substring(4);
            savePath += name;

            // Compared ignoring case, so saving under the slot's own name, even with a different
            // letter case, overwrites the file instead of being refused as a clash.
            bool sameFile = string.Equals(savePath, oldPath, StringComparison.OrdinalIgnoreCase);
            if (System.IO.File.Exists(savePath) && !sameFile)
            {
                AppCommon.ShowTips("M0057");
                return oldPath;
            }
            else
            {
                result = CCommon.SaveEqPreset(model, savePath);
                if (result)
                {
                    // The old file is deleted only after the new one is written and only when the
                    // names differ, so a same-name save never deletes what was just written.
                    if (!string.IsNullOrEmpty(oldPath) && !sameFile) System.IO.File.Delete(oldPath);
                    return savePath;
                }
            }
            // Reached when SaveEqPreset reports failure.
            return "";
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // One confirmation covers every selected slot. In ProMode 0 each slot's file is
            // deleted and its Tag cleared; in other modes only the slot's name and mark are
            // cleared. In ProMode 0, an empty Tag or a missing file stops the loop at that slot.
            if (AppCommon.ShowYesNoQuestion("M0056") != System.Windows.Forms.DialogResult.Yes) return;
            foreach (var item in lstBox.SelectedItems)
            {
                ColorItem colItem = item as ColorItem;
                if (colItem == null)
                    return;
                DataRow curDevrow = CSysMess.CurDevRow;
                DevMess curDev = CSysMess.CurMess;
                if (CSysMess.ProMode == 0)
                {
                    if (colItem.Tag == null || colItem.Tag.ToString() == "")
                    {
                        AppCommon.ShowTips("M0026"); return;
                    }
                    string tag = colItem.Tag.ToString();
                    if (!System.IO.File.Exists(tag)) return;
                    System.IO.File.Delete(tag);
                    colItem.Tag = "";
                }
                colItem.Text = "";
                colItem.RectBrush = null;
                
            }
        }

        private void btnUse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ColorItem colItem = lstBox.SelectedItem as ColorItem;
                if (colItem == null)
                    return;

                DataRow curDevrow = CSysMess.CurDevRow;
                if (curDevrow == null) return;

                DevMess curDev = CSysMess.CurMess;
                string guid = curDevrow["guid"].ToString();
                // Clears blocks left from an earlier upload before this one is queued.
                _tempDic.Clear();

                if(colItem.Tag == null || colItem.Tag.ToString()=="")
                {
                    AppCommon.ShowTips("M0026"); return;
                }
                string tag = colItem.Tag.ToString();
                // Each band and filter of the preset is copied into the live model, and the live
                // object is queued so it can be sent.
                DevEqPreset model = CCommon.ReadEqPreset(tag);
                if (Channel.Contains("In"))
                {
                    for (int i = 0; i < curDev.InPeqCount; i++)
                    {
                        curDev.PeqList[Channel][i].Peq = (Peq)model.EqPreset[i].Peq.Clone();
                        _tempDic.Enqueue(curDev.PeqList[Channel][i]);
                    }
                    if (curDev.HpfList.ContainsKey(Channel))
                    {
                        curDev.HpfList[Channel].Hlpf = (Hlpf)model.HpfPreset.Hlpf.Clone();
                        _tempDic.Enqueue(curDev.HpfList[Channel]);
                    }
                    if (curDev.LpfList.ContainsKey(Channel))
                    {
                        curDev.LpfList[Channel].Hlpf = (Hlpf)model.LpfPreset.Hlpf.Clone();
                        _tempDic.Enqueue(curDev.LpfList[Channel]);
                    }
                }
                else
                {
                    for (int i = 0; i < curDev.OutPeqCount; i++)
                    {
                        curDev.PeqList[Channel][i].Peq = (Peq)model.EqPreset[i].Peq.Clone();
                        _tempDic.Enqueue(curDev.PeqList[Channel][i]);
                    }
                    if (curDev.HpfList.ContainsKey(Channel))
                    {
                        curDev.HpfList[Channel].Hlpf = (Hlpf)model.HpfPreset.Hlpf.Clone();
                        _tempDic.Enqueue(curDev.HpfList[Channel]);
                    }
                    if (curDev.LpfList.ContainsKey(Channel))
                    {
                        curDev.LpfList[Channel].Hlpf = (Hlpf)model.LpfPreset.Hlpf.Clone();
                        _tempDic.Enqueue(curDev.LpfList[Channel]);
                    }
                }
                // For an offline device only the model is updated. For an online device the first
                // block is sent here and the progress window opens modally. The ack handler sends
                // the rest and closes the window, and only then does LoadPresent fire.
                if (curDev.Online)
                {
                    if (_tempDic.Count > 0)
                    {
                        MainWindow.ReadVU = false;
                        MainWindow.FrmProgress.Text = AppCommon.GetText("Progress", "pgsLoading");
                        MainWindow.FrmProgress.Total = _tempDic.Count;
                        MainWindow.FrmProgress.Cancelable = false;
                        object dic = _tempDic.Dequeue();
                        FrameBuild.UpdateAm(curDevrow, dic, false);
                        MainWindow.FrmProgress.ShowDialog();
                    }
                }
                if (LoadPresent != null) LoadPresent(this, new EventArgs());
            }
            catch (Exception er)
            {
                // Any failure while reading or applying the preset is shown as the M0027 text
                // followed by the exception details.
                string msg = GetText("M0027") + er.ToString();
                AppCommon.ShowTips(msg);
            }
        }

        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            ColorItem colItem = lstBox.SelectedItem as ColorItem;
            // Rename works only on a slot that shows a name. The preset is reread from its file
            // and saved under the new name.
            if (colItem == null || string.IsNullOrEmpty (colItem.Text )) return;
            FrmInputText frm = new FrmInputText();
            frm.Text = colItem.Text;
            bool isRename = false;
            isRename = true;
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                colItem.Tag = SavePresent(DataOpr.ToInt32(colItem.Index, 0) - 1, frm.Text, isRename, DataOpr.ToString(colItem.Tag, "{0}", ""));
                colItem.RectBrush = usingBrush;
                colItem.Text = frm.Text;
            }
        }

        /// <summary>
        /// Builds EqPresetCount empty slots, then fills them from files in EQPresets whose name
        /// ends with this channel's suffix and whose ProId and direction match. The file's Index
        /// picks the slot, so it must be below EqPresetCount. A later file for the same slot
        /// overwrites the display. Any exception ends the filling silently, keeping the slots
        /// filled so far.
        /// </summary>
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            DataRow row = CSysMess.CurDevRow;
            if (row == null) return;
            DevMess curDev = CSysMess.CurMess;
            try
            {
                // Slots are added in order, so list position i holds the item whose Index is i +
                // 1. That position is what a file's stored 0-based Index points to.
                for (int i = 0; i < CSysMess.EqPresetCount; i++)
                {
                    ColorItem colItem = new ColorItem();
                    colItem.Index = (i + 1).ToString();
                    colItem.Text = "";
                    lstBox.Items.Add(colItem);
                }

                string strPath = App.StartupPath + "\\EQPresets";
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                string[] files = Directory.GetFiles(strPath);
                string channel = ".E" + Channel.Substring(0, Channel.Length - 1) + row["unit"].ToString().Substring(4);
                foreach (string pfile in files)
                {
                    // The name must end with this suffix, so unit 3 does not list unit 31's files;
                    // ProId and direction are checked from the file content below.
                    if (!pfile.EndsWith(channel)) continue;
                    DevEqPreset model = CCommon.ReadEqPreset(pfile);
                    if (model.ProId != curDev.DevInf.ProId) continue;
                    if (Channel.Contains("In")&&model.InOrOut ==2) continue;
                    if (Channel.Contains("Out") && model.InOrOut == 1) continue;

                    // The stored Index picks the slot directly, without checking the file name.
                    ColorItem colItem = lstBox.Items[model.Index] as ColorItem;
                    colItem.Tag = pfile;
                    colItem.RectBrush =usingBrush;
                    string[] texts = pfile.Split(new char[] { '\\' });
                    // The displayed name is the file name up to its first dot, so "Bass.EIn…"
                    // shows "Bass". A name that itself contains a dot is cut at that dot.
                    string first = texts[texts.Length - 1].Split(new char[] { '.' })[0];

                    colItem.Text = first;
                }
            }
            catch (Exception)
            {       
            }
        }
    }
}

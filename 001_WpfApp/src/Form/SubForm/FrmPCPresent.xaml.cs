/*
 * Shows a device's preset slots in a list and lets the user store, apply, delete and pick a boot
 * preset, and move settings to and from .Parm and .Fac files. Loading fills the list once, with
 * list position equal to preset index. Each edit then changes the shared DevMess arrays
 * (PresetFlag, ArchiveNames, Aarhive) in step and sends a frame to the device through FrameBuild.
 * ResetItemColor repaints the entries from those arrays after each edit, and also when the current
 * device changes over a USB interface. Under the UDP interface the window shrinks and only the
 * first two slots are offered.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Formatters.Binary;
using Forms = System.Windows.Forms;
using DevOperate;
using WpfApp.Form;
using WpfApp.Operation;
using WpfApp.Control;
using AppHelper;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmPCPresent.xaml 的交互逻辑
    /// </summary>
    public partial class FrmPCPresent : FrmWinBase
    {
        public FrmPCPresent()
        {
            InitializeComponent();

            // The handler is a static event, so it is removed on Closed; otherwise the static
            // event would keep this form alive and keep calling it after it closes.
            CSysMess.CurDeviceChanged += CSysMess_CurDeviceChanged;
            this.Closed += (s1, e1) => CSysMess.CurDeviceChanged -= CSysMess_CurDeviceChanged;

            // UDP layout: the window is shortened, grid rows 3 and 4 are collapsed, and the
            // delete, clear, set and save controls are hidden, leaving only the load/import
            // actions.
            if (CSysMess.CurInterface == DevInterface.ifUdp)
            {
                grdWindow.Height = 243;
                frm.Height = 270;
                grdRight.RowDefinitions[3].Height = grdRight.RowDefinitions[4].Height = new GridLength(0);
                btnDelete.Visibility = btnClear.Visibility = btnSet.Visibility = rectLine.Visibility = stackSave.Visibility = Visibility.Collapsed;
            }
        }
        //当前设备改变
        void CSysMess_CurDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            // Only the two USB interfaces trigger a repaint; other interfaces ignore device
            // switches here.
            if (CSysMess.CurInterface != DevInterface.ifUsb && CSysMess.CurInterface != DevInterface.ifUsbFast)
                return;
            // BeginInvoke queues the refresh on this window's dispatcher, so the list is only
            // touched from the thread that owns it.
            this.Dispatcher.BeginInvoke(new Action(() => ResetItemColor()));
        }
        /// <summary>
        /// 选中的项
        /// </summary>
        private ColorItem SelectedItem
        {
            get
            {
                return lstBox.SelectedItem as ColorItem;
            }
        }
        /// <summary>
        /// Recolours every existing entry from the shared preset state and renames slots above 1
        /// from ArchiveNames; it does not add or remove entries, so it relies on the list built in
        /// FrmWinBase_Loaded.
        /// </summary>
        private void ResetItemColor()
        {
            if (Row == null) return;
            foreach (object o in lstBox.Items)
            {
                ColorItem item = o as ColorItem;
                DevMess m = Mess;
                // The entry's string Index is turned back into the preset number that indexes
                // PresetFlag and ArchiveNames.
                uint i = DataOpr.ToUint32(item.Index, 0);

                // Slots 0 and 1 keep the fixed labels set at load time ("Auto" and, when used,
                // "Default").
                if (i > 1) item.Text = m.ArchiveNames[i];
                if (m.PresetFlag[i] == 1)
                {
                    // Colour priority for a used slot: boot and current both → rectOnAndNow, boot
                    // only → rectOn, current only → rectNow, otherwise rectDevice. For example,
                    // BootPreset 3 and CurrentPreset 5 give slot 3 rectOn and slot 5 rectNow.
                    if (m.BootPreset == i && m.CurrentPreset == i)
                    {
                        item.RectBrush = rectOnAndNow.Fill;
                    }
                    else if (m.BootPreset == i)
                    {
                        item.RectBrush = rectOn.Fill;
                    }
                    else if (m.CurrentPreset == i)
                    {
                        item.RectBrush = rectNow.Fill;
                    }
                    else
                    {
                        item.RectBrush = rectDevice.Fill;
                    }
                }
                else
                {
                    item.RectBrush = rectNotUse.Fill;
                }
            }
        }
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;

            DevMess m = Mess;
            lstBox.Items.Clear();
            ColorItem item = new ColorItem();
            // Slot 0 is coloured from BootPreset/CurrentPreset alone; PresetFlag[0] is not
            // consulted here.
            if (m.BootPreset == 0 && m.CurrentPreset == 0)
            {
                item.RectBrush = rectOnAndNow.Fill;
            }
            else if (m.BootPreset == 0)
            {
                item.RectBrush = rectOn.Fill;
            }
            else if (m.CurrentPreset == 0)
            {
                item.RectBrush = rectNow.Fill;
            }
            else
            {
                item.RectBrush = rectDevice.Fill;
            }
            item.Text = GetText("Auto");
            item.Index = "0";
            lstBox.Items.Add(item);

            // Entries are added in index order, so list position i matches preset i;
            // btnClear_Click relies on this when it writes to lstBox.Items[i].
            for (int i = 1; i < m.PresetFlag.Length; i++)
            {
                ColorItem item1 = new ColorItem();
                item1.Index = i.ToString();
                item1.Text = m.ArchiveNames[i];

                // Under UDP the loop stops at i = 2, so the list holds just "Auto" and slot 1.
                if (CSysMess.CurInterface == DevInterface.ifUdp && i > 1) break;//udp接口时出厂数据恢复按钮在此页面内

                if (m.PresetFlag[i] == 1)
                {
                    uint n = Convert.ToUInt32(i);
                    if (m.BootPreset == n && m.CurrentPreset == n)
                    {
                        item1.RectBrush = rectOnAndNow.Fill;
                    }
                    else if (m.BootPreset == n)
                    {
                        item1.RectBrush = rectOn.Fill;
                    }
                    else if (m.CurrentPreset == n)
                    {
                        item1.RectBrush = rectNow.Fill;
                    }
                    else
                    {
                        item1.RectBrush = rectDevice.Fill;
                    }
                    // A used slot 1 is labelled with the "Default" text instead of its archive
                    // name.
                    if (i == 1)
                    {
                        item1.Text = GetText("Default");
                    }
                }
                else
                {
                    item1.RectBrush = rectNotUse.Fill;
                }
                lstBox.Items.Add(item1);
            }
        }
        //导出固件包
        private void btnExportPack_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            DevMess m = Mess;
            // Reading or writing a firmware pack needs a connected device; offline only shows the
            // M0075 tip.
            if (!m.Online)
            {
                AppCommon.ShowTips("M0075");
                return;
            }
            using (Forms.SaveFileDialog sfd = new Forms.SaveFileDialog())
            {
                sfd.Filter = "Fac files(*.Fac)|*.Fac";
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
                if (sfd.ShowDialog() == Forms.DialogResult.OK)
                {
                    // The .Fac export works from the DevMess state, not from the grid row.
                    DeviceHelper.SaveFactory(m, sfd.FileName);
                }
            }
        }
        //导入固件包
        private void btnImportPack_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            DevMess m = Mess;
            if (!m.Online)
            {
                AppCommon.ShowTips("M0075");
                return;
            }
            using (Forms.OpenFileDialog fb = new Forms.OpenFileDialog())
            {
                fb.Filter = "Fac files(*.Fac)|*.Fac";
                fb.FilterIndex = 1;
                fb.RestoreDirectory = true;
                if (fb.ShowDialog() == Forms.DialogResult.OK)
                {
                    if (AppCommon.ShowYesNoQuestion("M0021") == Forms.DialogResult.Yes)
                    {
                        // After the user confirms, an archive of the row's current settings is put
                        // in slot 0 before the pack is loaded.
                        DevArchive a = AppCommon.BuildArchive(Row);
                        m.Aarhive[0] = a;
                        string fn = fb.FileName;
                        if (System.IO.File.Exists(fn))
                        {
                            DeviceHelper.LoadFactory(m, fn);
                        }
                    }
                }
            }
        }
        //导出存档
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            using (Forms.SaveFileDialog sfd = new Forms.SaveFileDialog())
            {
                sfd.Filter = "Parm files(*.Parm)|*.Parm";
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
                if (sfd.ShowDialog() == Forms.DialogResult.OK)
                {
                    
                    string fn = sfd.FileName;
                    // The .Parm file is a DevFactory holding exactly one preset, built from the
                    // row and named after its "unit" value, with the row's "proid" kept for the
                    // check on import.
                    DevFactory fac = new DevFactory();
                    fac.DevUint = Row["unit"].ToString();
                    fac.PresetNames = new string[1];
                    fac.Presets = new DevArchive[1];
                    // Convert.ToUInt32 throws if the "proid" text is not an unsigned number.
                    fac.ProId = Convert.ToUInt32(Row["proid"].ToString());
                    fac.Presets[0] = AppCommon.BuildArchive(Row);
                    fac.PresetNames[0] = Row["unit"].ToString();
                    AppCommon.SaveFac(fac, fn);
                }
            }
        }
        //导入存档
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null) return;
            DevMess m = Mess;
            using (Forms.OpenFileDialog fb = new Forms.OpenFileDialog())
            {
                fb.Filter = "Parm files(*.Parm)|*.Parm";
                fb.FilterIndex = 1;
                fb.RestoreDirectory = true;
                if (fb.ShowDialog() == Forms.DialogResult.OK)
                { 
                    string fn = fb.FileName;
                    if (System.IO.File.Exists(fn))
                    {
                        byte[] data = null;
                        // The whole file is read into memory and deserialized as a DevFactory; the
                        // cast throws if the file holds another type.
                        using (System.IO.FileStream fs = new System.IO.FileStream(fn, FileMode.Open, FileAccess.Read))
                        {
                            data = new byte[fs.Length];
                            fs.Read(data, 0, (int)fs.Length);
                        }
                        object o = ObjHelper.DeserializeObject(data);
                        DevFactory f = (DevFactory)o;
                        // The file is only applied when its ProId matches the current device row's
                        // "proid"; otherwise the M0023 tip is shown and nothing changes.
                        if (CSysMess.CurDevRow["proid"].ToString() == f.ProId.ToString())
                        {
                            // The first preset is applied to the in-memory state first. It then
                            // goes to the device if online, or DevHelper.InitlRoute(Row) is called
                            // offline. Either way slot 0 becomes the current preset.
                            AppCommon.TbCurrPreset(m, f.Presets[0]);
                            if (m.Online)
                            {
                                DeviceHelper.LoadFile(m, f);
                            }
                            else
                            {
                                DevHelper.InitlRoute(Row);
                            }
                            m.CurrentPreset = 0;
                        }
                        else
                        {
                            AppCommon.ShowTips("M0023");
                        }
                    }
                }
            }
        }
        //设置为开机存档
        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null) return;
            int i = int.Parse(SelectedItem.Index);
            DevMess m = Mess;
            // Slot 0 is always accepted, and any other slot must be in use (PresetFlag 1).
            if (i >= 1 && m.PresetFlag[i] == 0)
            {
                AppCommon.ShowTips("M0031");
            }
            else
            {
                m.BootPreset = (uint)i;
                ProPresetLoad pm = new ProPresetLoad();
                pm.LoadNo = m.BootPreset;
                // A preset-load frame with the new boot number is sent, then the colours are
                // redrawn so the boot marker moves.
                FrameBuild.BuildFrame(Row, pm, CFunIndex.FunPreseLoad, true);
                ResetItemColor();
                AppCommon.ShowTips("M0034");
            }
        }
        //清除所有存档
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (AppCommon.ShowYesNoQuestion("M0035") != Forms.DialogResult.Yes) return;
            DevMess m = Mess;
            bool isExist = false;
            // Slots 0 and 1 are never cleared; only used slots from 2 up are reset in all three
            // arrays and blanked in the list.
            for (int i = 2; i < m.PresetFlag.Length; i++)
            {
                if (m.PresetFlag[i] == 0)
                    continue;
                m.Aarhive[i] = null;
                m.ArchiveNames[i] = "";
                m.PresetFlag[i] = 0;
                (lstBox.Items[i] as ColorItem).Text = "";
                isExist = true;
            }
            // If no slot was in use, no frame is sent and no tip is shown.
            if (!isExist) return;
            ProDelPreset pm = new ProDelPreset();
            // The mask has bits 2 to 31 set, one bit per slot, so a single delete frame covers
            // every clearable slot.
            pm.Valid = 0xFFFFFFFC;//2-31
            FrameBuild.BuildFrame(Row, pm, CFunIndex.FunPresetDel, false);
            ResetItemColor();
            AppCommon.ShowTips("M0036");
        }
        //删除存档
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Row == null || SelectedItem == null) return;
            // Slots 0 and 1 cannot be deleted.
            if (SelectedItem.Index == "0" || SelectedItem.Index == "1")
            {
                AppCommon.ShowTips("M0030");
                return;
            }
            int i = int.Parse(SelectedItem.Index);
            DevMess m = Mess;
            if (m.PresetFlag[i] == 0)
            {
                AppCommon.ShowTips("M0031");
                return;
            }
            if (AppCommon.ShowYesNoQuestion("M0032") != Forms.DialogResult.Yes) return;
            // Deleting the boot or current preset needs a second confirmation, after which boot
            // falls back to slot 0 and current to slot 1.
            if (m.BootPreset == Convert.ToUInt32(i) || m.CurrentPreset == Convert.ToUInt32(i))
            {
                if (AppCommon.ShowYesNoQuestion("M0033") != Forms.DialogResult.Yes) return;
                m.BootPreset = 0;
                m.CurrentPreset = 1;
            }
            ProDelPreset pm = new ProDelPreset();
            m.ArchiveNames[i] = "";
            m.Aarhive[i] = null;
            m.PresetFlag[i] = 0;
            // One bit selects the slot in the delete frame, e.g. slot 5 gives 1 << 5 = 0x20.
            int v = 1 << i;
            pm.Valid = (uint)v;
            FrameBuild.BuildFrame(Row, pm, CFunIndex.FunPresetDel, true);
            SelectedItem.Text = "";
            ResetItemColor();
        }
        //使用选中存档
        private void btnUse_Click(object sender, RoutedEventArgs e)
        {
            // Slot 0 cannot be applied from here.
            if (SelectedItem == null || SelectedItem.Index == "0") return;
            int i = int.Parse(SelectedItem.Index);
            DevMess m = Mess;
            if (m.PresetFlag[i] == 0)
            {
                AppCommon.ShowTips("M0031");
                return;
            }
            // Applying slot 1 needs an extra confirmation.
            if (i == 1)
            {
                if (AppCommon.ShowYesNoQuestion("M0077") != Forms.DialogResult.Yes)
                {
                    return;
                }
            }
            // Offline, the slot becomes current and its stored archive is applied if one exists.
            // Online, the row's "read" column is set to "F" and DeviceHelper.BeginRead is started
            // for that slot number.
            if (!m.Online)
            {
                m.CurrentPreset = (uint)i;
                if (m.Aarhive[i] != null)
                {
                    AppCommon.TbCurrPreset(m, m.Aarhive[i]);
                }
            }
            else
            {
                Row["read"] = "F";
                DeviceHelper.BeginRead(Row, (byte)i);
            }
        }

        /// <summary>
        /// 保存开机存档
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dm"></param>
        public static void SaveToBoot(DataRow dr, DevMess dm)
        {
            // Stores the current device row's settings as slot 0 and marks it used, but sends the
            // save frame against the dr argument.
            int n = 0;
            DevArchive a = AppCommon.BuildArchive(CSysMess.CurDevRow);
            dm.Aarhive[n] = a;
            dm.PresetFlag[n] = 1;
            ProPresetSave fm = new ProPresetSave();
            fm.PresetNo = (uint)n;
            // The name is padded with spaces to at least 20 characters; an empty or null name
            // becomes 20 spaces, and a longer name is not shortened.
            if (string.IsNullOrEmpty(dm.ArchiveNames[n])) fm.PresetName = "".PadRight(20).ToArray();
            else fm.PresetName = dm.ArchiveNames[n].PadRight(20, ' ').ToArray();
            FrameBuild.BuildFrame(dr, fm, CFunIndex.FunPresetSave, true);
            AppCommon.ShowTips("M0024");
        }
        //保存当前设置
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (lstBox.SelectedItem == null || Row == null) return;
            //DIF440专用
            if (CSysMess.CurInterface == DevInterface.DIF440 && SelectedItem.Index == "0")
            {
                SaveToBoot(CSysMess.CurDevRow, Mess);
                return;
            }
            DevMess m = Mess;
            // Otherwise slots 0 and 1 are read-only for saving.
            if (SelectedItem.Index == "1" || SelectedItem.Index == "0")
            {
                AppCommon.ShowTips("M0030");
                return;
            }
            int index = int.Parse(SelectedItem.Index);
            FrmInputText frm = new FrmInputText();
            frm.Text = SelectedItem.Text;
            frm.Tip = frm.Title = AppCommon.GetText("FrmMessageBox", "M0088");
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                string data = frm.Text;
                // Names containing a character in the U+4E00–U+9FA5 range are rejected.
                string pattern = "[\\u4e00-\\u9fa5]";
                Regex reg = new Regex(pattern);
                Match maToN = reg.Match(data);
                if (maToN.Success)
                {
                    AppCommon.ShowTips("M0037");
                    return;
                }

                // A name may not match another slot's name; matching the slot being saved is
                // allowed, so it can be kept on overwrite.
                for (int i = 0; i < m.ArchiveNames.Length; i++)
                {
                    if (m.ArchiveNames[i] == data && i != index)
                    {
                        AppCommon.ShowTips("M0058");
                        return;
                    }
                }
                // The archive is built before the overwrite question, so a "No" discards it and
                // leaves the slot unchanged.
                DevArchive a = AppCommon.BuildArchive(CSysMess.CurDevRow);
                if (m.PresetFlag[index] == 1)
                {
                    if (AppCommon.ShowYesNoQuestion("M0007") != Forms.DialogResult.Yes) return;
                }
                // The three arrays are updated together before the save frame is sent, which keeps
                // the slot's flag, name and archive consistent.
                m.Aarhive[index] = a;
                m.ArchiveNames[index] = data;
                m.PresetFlag[index] = 1;
                ProPresetSave fm = new ProPresetSave();
                fm.PresetNo = (uint)index;
                fm.PresetName = data.PadRight(20, ' ').ToArray();
                FrameBuild.BuildFrame(CSysMess.CurDevRow, fm, CFunIndex.FunPresetSave, true);
                SelectedItem.Text = data;
                ResetItemColor();
            }
        }

        //存档列表项改变
        private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // All four action buttons switch together; each handler then checks the chosen slot
            // itself.
            if (SelectedItem == null)
            {
                btnDelete.IsEnabled = false;
                btnUse.IsEnabled = false;
                btnSave.IsEnabled = false;
                btnSet.IsEnabled = false;
            }
            else
            {
                btnDelete.IsEnabled = true;
                btnUse.IsEnabled = true;
                btnSave.IsEnabled = true;
                btnSet.IsEnabled = true;
            }
        }
    }
}

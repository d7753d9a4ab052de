/*
 * Lets the user merge devices from CSysMess.ProjectDt into link groups, which are rows of
 * CSysMess.GroupDt shown in a tree. The tree's top-level nodes are groups, with a "create new"
 * placeholder first, and their children are member devices. A grouped device is hidden in the
 * device list, and guid-keyed dictionaries keep the list and tree items in step. Selecting a group
 * loads its main device, link mode, asynMainDev flag, name and In/Out parameter check boxes, and
 * each control writes its change straight back into that group's DataRow. OK rebuilds GroupDt from
 * the tree and passes new groups to DevDataOpr, while Cancel restores the copy taken on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevOperate;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmNetLink.xaml 的交互逻辑
    /// </summary>
    public partial class FrmNetLink : FrmWinBase
    {
        /// <summary>
        /// Re-entrancy guard: setting IsChecked from code raises the check-box handlers again, and
        /// while this is true they return at once instead of recomputing and writing parameters.
        /// </summary>
        private bool _editing = false;
        /// <summary>
        /// Outer key is "In" or "Out" and inner key is the node key from LinkOpr.CreateNodes. Boxes
        /// are reused across group selections, so each key has one CheckBox in its panel.
        /// </summary>
        private Dictionary<string, Dictionary<string, CheckBox>> _paramsItemMap
            = new Dictionary<string, Dictionary<string, CheckBox>>();
        /// <summary>
        /// Device guid to its list entry; the entry's Tag holds the device's ProjectDt row, which
        /// group and device nodes read for unit, proid and display name.
        /// </summary>
        private Dictionary<string, MyListBoxItem> _deviceItemMap
            = new Dictionary<string, MyListBoxItem>();
        /// <summary>
        /// Device guid to its tree node, only for devices currently in a group; used to move the "*
        /// " main-device marker.
        /// </summary>
        private Dictionary<string, MyTreeViewItem> _deviceTreeItemMap
            = new Dictionary<string, MyTreeViewItem>();
        private LinkOpr _unionOpr;

        /// <summary>
        /// The placeholder node with a null Tag; selecting it disables the group settings, and
        /// union then creates a new group.
        /// </summary>
        private MyTreeViewItem tviNewGrp = null;
        /// <summary>
        /// Copy of GroupDt taken on load; edits go directly into the live group rows, so Cancel
        /// swaps this copy back in.
        /// </summary>
        private System.Data.DataTable _groupDtBackup = null;

        public FrmNetLink()
        {
            _unionOpr = new LinkOpr(this);
            InitializeComponent();
        }

        /// <summary>
        /// Adds one device to the list box and registers it by guid. This must run for every device
        /// before the groups are built, because group and device nodes look devices up in
        /// _deviceItemMap.
        /// </summary>
        private void CreateDeviceList(System.Data.DataRow dr)
        {
            MyListBoxItem lbi= new MyListBoxItem();
            lbi.Tag = dr;
            lbi.Content = DevHelper.GetDeviceShowName(dr);
            _deviceItemMap[DataOpr.ToString(dr["guid"], "{0}", "")] = lbi;
            lstDevice.Items.Add(lbi);
        }

        /// <summary>
        /// Builds or refreshes the check boxes for one direction; any channelType other than "In"
        /// goes to the Out panel. A key seen the first time gets a new box wired to
        /// cbxParams_Checked, while an existing key keeps its box and only takes the new IsChecked
        /// and Tag. Afterwards the select-all box is checked only when no box in either direction
        /// is unchecked, or null. The caller's _editing value is restored at the end.
        /// </summary>
        void SetParamsCheckBoxList(string channelType, string paramstr,string type)
        {
            StackPanel gridParams
                = channelType == "In" ? gridInParams : gridOutParams;
            if (gridParams == null) return;
            if (!_paramsItemMap.ContainsKey(channelType)) _paramsItemMap[channelType] = new Dictionary<string, CheckBox>();
            Dictionary<string, CheckBox> stackPanel=null;
            stackPanel=_unionOpr.CreateNodes(paramstr, channelType,type);
            bool wasEditing = _editing;
            _editing = true;
            foreach (var ctrl in stackPanel)
            {
                if(!_paramsItemMap[channelType].ContainsKey(ctrl.Key))
                {
                    _paramsItemMap[channelType][ctrl.Key] = ctrl.Value;
                    ctrl.Value.Unchecked += cbxParams_Checked;
                    ctrl.Value.Checked += cbxParams_Checked;
                    gridParams.Children.Add(ctrl.Value);
                }
                else
                {
                    // Assigning IsChecked to an existing box raises its Checked or Unchecked
                    // handler. With _editing set, cbxParams_Checked returns at once, and the
                    // select-all box is set after the loop.
                    _paramsItemMap[channelType][ctrl.Key].IsChecked = ctrl.Value.IsChecked;
                    _paramsItemMap[channelType][ctrl.Key].Tag = ctrl.Value.Tag;
                }
            }
            // IsChecked != true counts null as unchecked. For example, 3 In boxes all checked and
            // 1 Out box unchecked give a sum of 1, so select-all is cleared.
            cbxSelectAllFunc.IsChecked = _paramsItemMap.Select((d) => d.Value.Where((d2)=>d2.Value.IsChecked!=true).Count()).Sum() == 0;
            _editing = wasEditing;
        }

        /// <summary>
        /// With a null row, adds the placeholder node. Otherwise builds a group node with one child
        /// per guid in devProids. A row whose devProids has no entries gets no node and returns
        /// null. The group's unit comes from the first member found in _deviceItemMap and is
        /// written into the row, and an empty titleName is filled with that unit, which also
        /// becomes the header.
        /// </summary>
        MyTreeViewItem CreateGroupNode(System.Data.DataRow dr)
        {
            if (dr == null)
            {
                tviNewGrp = new MyTreeViewItem();
                tviNewGrp.Tag = null;
                tviNewGrp.Header = GetText("CreateNew");

                tviNewGrp.FontSize = 15;
                
                tviNewGrp.Style = FindResource("myTreeViewItem") as Style;

                tvGroup.Items.Add(tviNewGrp);
                return tviNewGrp;
            }
            string[] devs = DataOpr.ToString(dr["devProids"], "{0}", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (devs.Length == 0) return null;
            MyTreeViewItem tvi = new MyTreeViewItem();
            
            tvi.FontSize = 15;
            
            tvi.Style = FindResource("myTreeViewItem") as Style;
            
            tvGroup.Items.Add(tvi);
            string unit = "";
            string titleName = DataOpr.ToString(dr["titleName"], "{0}", "");
            string mainDev = DataOpr.ToString(dr["mainDev"], "{0}", "");
            for (int i = 0; i < devs.Length; i++)
            {
                string guid = devs[i];
                if (unit == "")
                {
                    if (_deviceItemMap.ContainsKey(guid))
                    {
                        System.Data.DataRow drDevInfo = _deviceItemMap[guid].Tag as System.Data.DataRow;
                        unit = DataOpr.ToString(drDevInfo["unit"], "{0}", "");
                    }
                }
                CreateDeviceNode(tvi, guid, guid == mainDev);
            }
            dr["unit"] = unit;
            tvi.Tag = dr;
            if (titleName == "")
            {
               dr["titleName"] = unit;
            }
            tvi.Header = titleName == "" ? unit : titleName;
            tvi.IsExpanded = true;
            return tvi;
        }

        /// <summary>
        /// Guids not in _deviceItemMap are skipped silently. A main device's header is prefixed "*
        /// " and others "  ", which comMainDevice_SelectionChanged later swaps. Collapsing the list
        /// entry keeps the device from being offered for another group.
        /// </summary>
        void CreateDeviceNode(TreeViewItem tvi, string guid, bool ismain)
        {
            if (_deviceItemMap.ContainsKey(guid))
            {
                MyTreeViewItem mytvi = new MyTreeViewItem();
                System.Data.DataRow drDevInfo = _deviceItemMap[guid].Tag as System.Data.DataRow;
                
                mytvi.Tag = drDevInfo;
                mytvi.Header = (ismain?"* ":"  ") +DevHelper.GetDeviceShowName(drDevInfo);
                mytvi.FontSize = tvi.FontSize;
                mytvi.Style = FindResource("myTreeViewItem") as Style;
                tvi.Items.Add(mytvi);
                _deviceTreeItemMap[guid] = mytvi;
                _deviceItemMap[guid].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Walks up Parent links until reaching the node whose parent is the TreeView, so a
        /// selected device or group resolves to its top-level group node. Null, or a node without a
        /// parent, yields null.
        /// </summary>
        TreeViewItem GetGroupItem(TreeViewItem item)
        {
            if (item == null) return null;
            if (item.Parent == null)
            {
                return null;
            }
            if(item.Parent as TreeView!=null)
            {
                return item;
            }
            return GetGroupItem(item.Parent as TreeViewItem);
        }

        private void ReLoaded(uint proid)
        {
        }

        /// <summary>
        /// Rebuilds inlinkparas and outlinkparas from the checked boxes. Each box's Tag is
        /// "type=value". Values of one type are joined with "+", and the type=values pairs are
        /// joined with ".", in the dictionary's enumeration order. For example, tags A=1, A=2 and
        /// B=3 give the pairs A=1+2 and B=3 joined by a dot. If nothing is checked in a direction,
        /// that field keeps its old text and tip M0064 is shown.
        /// </summary>
        void SetNetLinkParams(System.Data.DataRow dr)
        {
            string[] dirs = new string[] { "In", "Out" };
            for (int i = 0; i < dirs.Length; i++)
			{
                string dir = dirs[i];
                string field=dir=="In"?"inlinkparas":"outlinkparas";
                string str=DataOpr.ToString(dr[field], "{0}", "");
                Dictionary<string,string> dic=new Dictionary<string,string>();
                string old=str;
                str="";
                foreach (var ctrl in _paramsItemMap[dir])
                {
                    var tgl = ctrl.Value;
                    if (tgl.IsChecked == true)
                    {
                        string type = DataOpr.ToString(tgl.Tag,"{0}","").Split(new char[] { '=' })[0];
                        string proVal = DataOpr.ToString(tgl.Tag, "{0}", "").Split(new char[] { '=' })[1];
                        if (!dic.ContainsKey(type)) dic[type] = "";
                        if (dic[type] == "") dic[type] = proVal;
                        else dic[type] += "+" + proVal;
                    }
                }
                foreach (var item in dic)
                {
                    string spStr =item.Key+"="+item.Value;
                    if (str == "") str = spStr;
                    else str += "." + spStr;
                }
                if(str=="")
                {
                    str = old;
                    AppCommon.ShowTips("M0064");
                }
                dr[field] = str;
            }
        }

        /// <summary>
        /// Does nothing unless both tables exist. The device list is filled before any group node,
        /// since groups read units and names from _deviceItemMap. Then the placeholder is added
        /// first, then one node per GroupDt row.
        /// </summary>
        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (CSysMess.ProjectDt == null
                || CSysMess.GroupDt == null) return;
            _groupDtBackup = CSysMess.GroupDt.Copy();
            tvGroup.Items.Clear();
            lstDevice.Items.Clear();
            gridInParams.Children.Clear();
            gridOutParams.Children.Clear();
            System.Data.DataRow[] rows = CSysMess.ProjectDt.Select();
            for (int i = 0; i < rows.Length; i++)
            {
                CreateDeviceList(rows[i]);
            }
            CreateGroupNode(null);
            for (int i = 0; i < CSysMess.GroupDt.Rows.Count; i++)
            {
                CreateGroupNode(CSysMess.GroupDt.Rows[i]);
            }
        }

        /// <summary>
        /// Skipped while code is setting boxes. Setting select-all here would fire
        /// cbxSelectAllFunc_Checked, which returns because _editing is already true. The new
        /// parameter strings go into the selected group's row, unless no group or only the
        /// placeholder is selected.
        /// </summary>
        private void cbxParams_Checked(object sender, RoutedEventArgs e)
        {
            if (_editing) return;
            _editing = true;
            cbxSelectAllFunc.IsChecked = _paramsItemMap.Select((d) => d.Value.Where((d2)=>d2.Value.IsChecked!=true).Count()).Sum() == 0;
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;

            TreeViewItem curGrp = GetGroupItem(cur);

            if (curGrp != null&&curGrp.Tag!=null) SetNetLinkParams(curGrp.Tag as System.Data.DataRow);

            _editing = false;
        }

        /// <summary>
        /// Copies the select-all state onto every box in both directions; their own handlers return
        /// because _editing is set. Clearing select-all unchecks everything, so SetNetLinkParams
        /// keeps the old strings and shows the tip.
        /// </summary>
        private void cbxSelectAllFunc_Checked(object sender, RoutedEventArgs e)
        {
            if (_editing) return;
            _editing = true;

            foreach (var type in _paramsItemMap)
            {
                foreach (var ctrl in type.Value)
                {
                    ctrl.Value.IsChecked= cbxSelectAllFunc.IsChecked;
                }
            }
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;

            TreeViewItem curGrp = GetGroupItem(cur);
            if (curGrp != null && curGrp.Tag != null) SetNetLinkParams(curGrp.Tag as System.Data.DataRow);
            _editing = false;
        }

        /// <summary>
        /// The combo box is cleared on every selection change. The placeholder disables the
        /// settings and Break. A real group resets LinkOpr with its first member's proid, so a
        /// group with no children returns before any controls are refilled.
        /// </summary>
        private void tvGroup_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem curGrp = GetGroupItem(cur);
            comMainDevice.Items.Clear();
            if (curGrp == null) return;
            if (curGrp.Tag == null)
            {
                grpSetting.IsEnabled = btnBreak.IsEnabled = false;
            }
            else
            {
                if (curGrp.Items.Count == 0) return;
                grpSetting.IsEnabled = btnBreak.IsEnabled = true;
                TreeViewItem firstDevItem =curGrp.Items[0] as TreeViewItem;
                System.Data.DataRow firstDevInfo= firstDevItem.Tag as System.Data.DataRow;
                uint proid=DataOpr.ToUint32(firstDevInfo["proid"],0);
                _unionOpr.Reset(proid);
                System.Data.DataRow gridInfo = curGrp.Tag as System.Data.DataRow;
                string inParamsStr = DataOpr.ToString(gridInfo["inlinkparas"], "{0}", "");
                string outParamsStr = DataOpr.ToString(gridInfo["outlinkparas"], "{0}", "");
                // An empty stored string builds the boxes in "Add" mode, otherwise "Mod". An empty
                // field is then filled with LinkOpr.GetFullString of the new boxes, so the row
                // never stays empty after it is shown.
                SetParamsCheckBoxList("In", inParamsStr,inParamsStr==""?"Add":"Mod");
                SetParamsCheckBoxList("Out", outParamsStr, outParamsStr == "" ? "Add" : "Mod");
                if (inParamsStr == "")
                {
                    gridInfo["inlinkparas"] = _unionOpr.GetFullString(_paramsItemMap["In"]);
                }
                if (outParamsStr == "")
                {
                    gridInfo["outlinkparas"] = _unionOpr.GetFullString(_paramsItemMap["Out"]);
                }
                for (int i = 0; i < curGrp.Items.Count; i++)
                {
                    TreeViewItem tvi = curGrp.Items[i] as TreeViewItem;
                    System.Data.DataRow dr = tvi.Tag as System.Data.DataRow;
                    string guid = DataOpr.ToString(dr["guid"], "{0}", "");
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = DevHelper.GetDeviceShowName(dr);
                    cbi.Tag = guid;
                    cbi.Background = null;
                    cbi.Foreground = comMainDevice.Foreground;
                    comMainDevice.Items.Add(cbi);
                    if(DataOpr.ToString(gridInfo["mainDev"],"{0}","")==guid)
                    {
                        // Selecting the stored main device raises comMainDevice_SelectionChanged,
                        // which rewrites the same guid and markers.
                        comMainDevice.SelectedItem = cbi;
                    }
                }
                // Setting the index raises comMode_SelectionChanged, which writes the mode back
                // and enables cbxAsyn only for mode 0.
                comMode.SelectedIndex = (int)(LinkMode)gridInfo["linkmode"];
                cbxAsyn.IsChecked = (bool)gridInfo["asynMainDev"];
                tbxGrpName.Text = DataOpr.ToString(gridInfo["titleName"], "{0}", "");
            }
            
        }

        /// <summary>
        /// A union needs at least two devices, counting those already in the selected group. All
        /// selected devices, and the members of the selected group, must share one proid,
        /// otherwise nothing happens. The first selected device becomes the main device of a new
        /// group.
        /// </summary>
        private void btnUnion_Click(object sender, RoutedEventArgs e)
        {
            // Selecting a device inside a group counts as selecting that group, through
            // GetGroupItem. The placeholder has no children, so with it selected at least two list
            // devices are still needed.
            TreeViewItem tviCur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem grpItem = GetGroupItem(tviCur);
            if (grpItem != null)
            {
                if(grpItem.Items.Count+lstDevice.SelectedItems.Count<2)
                {
                    return;
                }
            }
            else if(lstDevice.SelectedItems.Count<2)
            {
                return;
            }
            // A proid of 0 means no reference yet. Otherwise the group's first member sets it. If
            // none is set, the first selected device's proid becomes the reference for the rest.
            uint curProid=0;
            if (grpItem != null && grpItem.Tag != null && grpItem.Items.Count > 0)
                curProid = DataOpr.ToUint32(((grpItem.Items[0] as TreeViewItem).Tag as System.Data.DataRow)["proid"], 0);
            string devGuids = "";
            List<string> sgDevList = new List<string>();
            for (int i = 0; i < lstDevice.SelectedItems.Count; i++)
            {
                System.Data.DataRow dr = (lstDevice.SelectedItems[i] as ListBoxItem).Tag as System.Data.DataRow;
                uint proid=0;
                proid = DataOpr.ToUint32(dr["proid"], 0);
                if(curProid != 0)
                {
                    if(curProid!=proid)
                    {
                        return;
                    }
                }
                else curProid=proid;
                sgDevList.Add(DataOpr.ToString(dr["guid"], "{0}", ""));
            }
            devGuids = string.Join(",", sgDevList.ToArray());
            if (grpItem == null||grpItem.Tag==null)
            {
                // NewRow gives a row that belongs to no table yet, which leaves it Detached. btnOK
                // uses that state to tell groups created in this session from loaded ones.
                System.Data.DataRow drNew = CSysMess.GroupDt.NewRow();
                drNew["devProids"] = devGuids;
                drNew["mainDev"] = sgDevList[0];
                drNew["linkmode"] = default(LinkMode);
                drNew["asynMainDev"] = (bool)true;
                MyTreeViewItem tviNew = CreateGroupNode(drNew);
                // Selecting the new node runs tvGroup_SelectedItemChanged, which builds its
                // parameter boxes and fills its empty parameter strings.
                tviNew.IsSelected = true;
            }
            else
            {
                // Members added to an existing group are not main devices; their guids are
                // appended to devProids after a comma.
                sgDevList.ForEach((d)=>CreateDeviceNode(grpItem, d, false));
                System.Data.DataRow drGrp = grpItem.Tag as System.Data.DataRow;
                drGrp["devProids"] = DataOpr.ToString(drGrp["devProids"], "{0}", "") + "," + devGuids;
            }
            lstDevice.SelectedItem = null;
        }

        /// <summary>
        /// With the group node selected, or with two or fewer members, the whole group is
        /// dissolved. Every member returns to the device list and the node leaves the tree, so OK
        /// drops it from GroupDt. With more than two members and a device selected, only that
        /// device is removed from the tree, devProids and the main-device combo.
        /// </summary>
        private void btnBreak_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem tviCur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem grpItem = GetGroupItem(tviCur);
            if (grpItem != null)
            {
                if(grpItem.Tag!=null)
                {
                    if(grpItem.Items.Count>2)
                    {
                        // The group's Tag is its group row and a child's Tag is a device row, so
                        // differing Tags mean a member device is selected.
                        if (grpItem.Tag != tviCur.Tag)
                        {
                            System.Data.DataRow drCur = tviCur.Tag as System.Data.DataRow;
                            string guid = DataOpr.ToString(drCur["guid"], "{0}", "");
                            _deviceItemMap[guid].Visibility = Visibility.Visible;
                            grpItem.Items.Remove(tviCur);
                            _deviceTreeItemMap.Remove(guid);
                            System.Data.DataRow drGrp = grpItem.Tag as System.Data.DataRow;
                            drGrp["devProids"] = string.Join(",", DataOpr.ToString(drGrp["devProids"], "{0}", "").Split(',').Where((d) => d != guid).ToArray());
                            for (int i = 0; i < comMainDevice.Items.Count; i++)
                            {
                                ComboBoxItem cbi = comMainDevice.Items[i] as ComboBoxItem;
                                if (guid == DataOpr.ToString(cbi.Tag, "{0}", "")) comMainDevice.Items.Remove(cbi);
                            }
                            // If the removed device was selected in the combo, index 0 is
                            // selected. That raises comMainDevice_SelectionChanged and makes the
                            // first remaining member the main device.
                            if (comMainDevice.SelectedIndex == -1) comMainDevice.SelectedIndex = 0;
                        }
                        else
                        {
                            for (int i = 0; i < grpItem.Items.Count; i++)
                            {
                                TreeViewItem tvi = grpItem.Items[i] as TreeViewItem;
                                System.Data.DataRow dr = tvi.Tag as System.Data.DataRow;
                                string guid = DataOpr.ToString(dr["guid"], "{0}", "");
                                _deviceTreeItemMap.Remove(guid);
                                _deviceItemMap[guid].Visibility = Visibility.Visible;
                            }
                            grpItem.Items.Clear();
                            tvGroup.Items.Remove(grpItem);
                        }
                   }
                   else
                   {
                       for (int i = 0; i < grpItem.Items.Count; i++)
                       {
                           TreeViewItem tvi = grpItem.Items[i] as TreeViewItem;
                           System.Data.DataRow dr = tvi.Tag as System.Data.DataRow;
                           string guid = DataOpr.ToString(dr["guid"], "{0}", "");
                           _deviceTreeItemMap.Remove(guid);
                           _deviceItemMap[guid].Visibility = Visibility.Visible;
                       }
                       grpItem.Items.Clear();
                       tvGroup.Items.Remove(grpItem);
                   }

                }
            }
            // Deselects the placeholder so that a following union does not act on it.
            if (tviNewGrp != null) if (tviNewGrp.IsSelected) tviNewGrp.IsSelected = false;
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Clone copies only the schema. Each group node's values are copied in through
            // ItemArray in tree order, skipping the placeholder, whose Tag is null.
            System.Data.DataTable dtNew= CSysMess.GroupDt.Clone();
            List<System.Data.DataRow> netLinkChanged = new List<System.Data.DataRow>();
            for (int i = 0; i < tvGroup.Items.Count; i++)
            {
                TreeViewItem grpItem = tvGroup.Items[i] as TreeViewItem;
                System.Data.DataRow drGroup=grpItem.Tag as System.Data.DataRow;
                if (drGroup == null) continue;
                // Only groups created in this window are still Detached. Their members have
                // ingains and outgains cleared, and if a member is this form's Row,
                // MainWindow.UpdateDevice is called.
                if (drGroup.RowState == System.Data.DataRowState.Detached)
                {
                    netLinkChanged.Add(drGroup);
                    for (int j = 0; j < grpItem.Items.Count; j++)
                    {
                        TreeViewItem devItem = grpItem.Items[j] as TreeViewItem;
                        System.Data.DataRow drDevInfo = devItem.Tag as System.Data.DataRow;
                        string guid = DataOpr.ToString(drDevInfo["guid"], "{0}", "");
                        drDevInfo["outgains"] = "";
                        drDevInfo["ingains"] = "";
                        if (Row != null)
                        {
                            if (guid == DataOpr.ToString(Row["guid"], "{0}", ""))
                            {
                                MainWindow.UpdateDevice();
                            }
                        }
                    }
                }
                dtNew.Rows.Add(drGroup.ItemArray);
            }
            DevDataOpr.Inst.Copy(netLinkChanged.ToArray(), "");
            CSysMess.GroupDt = dtNew;
            DialogResult = true;
            Close();

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Live group rows were edited in place, so the backup copy replaces the table. A null
            // backup means Loaded returned early, and the table is left as is.
            if (_groupDtBackup != null) CSysMess.GroupDt = _groupDtBackup;
            DialogResult = false;
            Close();
        }

        private void comMainDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 happens when the combo is cleared or its selected item is removed, and it
            // is ignored.
            if (comMainDevice.SelectedIndex == -1) return;
            TreeViewItem cur = (tvGroup.SelectedItem as TreeViewItem);
            TreeViewItem curGrp = GetGroupItem(cur);
            ComboBoxItem newSelectedItem = comMainDevice.SelectedItem as ComboBoxItem;
            if (curGrp != null && curGrp.Tag != null)
            {
                // Moves the "* " marker: the old main device's header gets the plain prefix,
                // mainDev is updated, then the new main device's header gets the star. Guids
                // without a tree node are only written to the row.
                string newGuid=newSelectedItem.Tag.ToString();
                System.Data.DataRow drGrp=curGrp.Tag as System.Data.DataRow;
                string curGuid = drGrp["mainDev"].ToString();
                if(_deviceTreeItemMap.ContainsKey(curGuid))
                {
                    System.Data.DataRow drCurDev=_deviceTreeItemMap[curGuid].Tag as System.Data.DataRow;
                    _deviceTreeItemMap[curGuid].Header = "  "+DevHelper.GetDeviceShowName(drCurDev);
                }
                drGrp["mainDev"] = newGuid;
                if(_deviceTreeItemMap.ContainsKey(newGuid))
                {
                    System.Data.DataRow drCurDev=_deviceTreeItemMap[newGuid].Tag as System.Data.DataRow;
                    _deviceTreeItemMap[newGuid].Header = "* "+DevHelper.GetDeviceShowName(drCurDev);

                }
            }
        }

        private void comMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetMode();
        }

        /// <summary>
        /// Writes the combo index into the selected group's linkmode as a LinkMode value. The
        /// asynMainDev box can be used only in mode 0.
        /// </summary>
        void ResetMode()
        {
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem curGrp = GetGroupItem(cur);
            if (curGrp != null && curGrp.Tag != null)
            {
                System.Data.DataRow drGrp = curGrp.Tag as System.Data.DataRow;
                drGrp["linkmode"] = (LinkMode)comMode.SelectedIndex;
                cbxAsyn.IsEnabled = comMode.SelectedIndex == 0;
            }
        }

        /// <summary>
        /// Runs ResetMode after the base language update, so the link mode and the cbxAsyn enabled
        /// state are written again.
        /// </summary>
        public override void SetLanguage()
        {
            base.SetLanguage();
            ResetMode();
        }

        private void cbxAsyn_Checked(object sender, RoutedEventArgs e)
        {
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem curGrp = GetGroupItem(cur);
            if (curGrp != null && curGrp.Tag != null)
            {
                System.Data.DataRow drGrp = curGrp.Tag as System.Data.DataRow;
                drGrp["asynMainDev"] = cbxAsyn.IsChecked == true;
            }
        }

        /// <summary>
        /// An empty name falls back to the group's unit. The resulting header is stored as
        /// titleName.
        /// </summary>
        private void tbxGrpName_LostFocus(object sender, RoutedEventArgs e)
        {
            TreeViewItem cur = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem curGrp = GetGroupItem(cur);
            if (curGrp != null && curGrp.Tag != null)
            {
                System.Data.DataRow drGrp = curGrp.Tag as System.Data.DataRow;
                curGrp.Header = tbxGrpName.Text != "" ? tbxGrpName.Text : drGrp["unit"].ToString();
                drGrp["titleName"] = curGrp.Header;
            }
        }

        /// <summary>
        /// Return moves focus to the combo; the text box then loses focus, and tbxGrpName_LostFocus
        /// commits the name.
        /// </summary>
        private void tbxGrpName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key==Key.Return)
            {
                comMainDevice.Focus();
            }
        }
    }
}

/*
 * Lets the user link channels into the groups tvi0 to tvi3 of a tree and pick a parameter set for
 * each group, reading and writing the row field "ingains" or "outgains". On load, channel names
 * from Mess fill a list, and the stored text is parsed into group children and group Tags, with
 * grouped channels hidden from the list. Selecting any tree node loads its group's Tag into the
 * checkbox panel through LinkOpr. Checkbox changes rebuild that Tag. The _editing flag stops
 * checkbox events raised by code from running the rebuild again, and OK serializes the tree back
 * into the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevOperate;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmChannelLink.xaml 的交互逻辑
    /// </summary>
    public partial class FrmChannelLink : FrmWinBase
    {
        /// <summary>
        /// Built from the row's "proid". It creates the parameter checkboxes and the default full
        /// parameter string.
        /// </summary>
        private LinkOpr _unionOpr = null;
        /// <summary>
        /// "In" selects Mess.InputNames and the "ingains" field, and any other value selects the
        /// outputs. btnOK_Click saves only for "In" or "Out".
        /// </summary>
        private string _channelType = "In";
        /// <summary>
        /// Maps a channel key to its list item, so a channel can be hidden when it joins a group
        /// and shown again when it leaves.
        /// </summary>
        private Dictionary<string, MyListBoxItem> _channelItemMap = new Dictionary<string, MyListBoxItem>();
        /// <summary>
        /// One checkbox per parameter key, filled by the first SetParamsCheckBoxList call and
        /// reused by every later call.
        /// </summary>
        private Dictionary<string, CheckBox> _paramsItemMap = new Dictionary<string, CheckBox>();
        /// <summary>
        /// True while checkboxes are being set in code, so the Checked and Unchecked handlers
        /// return at once.
        /// </summary>
        private bool _editing = false;

        public FrmChannelLink(string channelType)
        {
            _channelType = channelType;

            // With no Row the constructor returns before InitializeComponent, so no controls are
            // built and _unionOpr stays null.
            if (Row == null)
                return;

            _unionOpr = new LinkOpr(this, DataOpr.ToUint32(Row["proid"], 0));

            InitializeComponent();
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (Row == null)
                return;

            // 清空通道列表框
            lstChannel.Items.Clear();

            // 初始化为选择跳线
            _channelItemMap.Clear();

            Dictionary<string, string> dictChannels = null;
            string strLink = "";
            // 加载联调参数 
            if (_channelType == "In")
            {
                dictChannels = Mess.InputNames;
                strLink = DataOpr.ToString(Row["ingains"]);
            }
            else
            {
                dictChannels = Mess.OutputNames;

                strLink = DataOpr.ToString(Row["outgains"]);
            }

            // Each channel becomes a list item whose Tag is the key and whose Content is the
            // display name.
            foreach (var channel in dictChannels)
            {
                // A failure while adding one channel skips only that channel.
                try
                {
                    MyListBoxItem item = new MyListBoxItem();
                    item.Content = channel.Value;
                    item.Tag = channel.Key;
                    _channelItemMap[channel.Key] = item;

                    lstChannel.Items.Add(item);
                }
                catch (Exception)
                {
                }
            }

            //第一次打开设置初始值
            SetParamsCheckBoxList("", "Add");
            // The first call creates the boxes. GetFullString then turns them into a default
            // string that fills any group Tag still empty, so groups missing from the stored value
            // still have parameters.
            string AddString = _unionOpr.GetFullString(_paramsItemMap);
            if (DataOpr.ToString(tvi0.Tag) == "")
                tvi0.Tag = AddString;
            if (DataOpr.ToString(tvi1.Tag) == "")
                tvi1.Tag = AddString;
            if (DataOpr.ToString(tvi2.Tag) == "")
                tvi2.Tag = AddString;
            if (DataOpr.ToString(tvi3.Tag) == "")
                tvi3.Tag = AddString;

            // 存储的值格式：chan_0,chan_1,chan_2-0-参数|chan_3-1-参数
            string[] gains = strLink.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Example: "chan_0,chan_1-0-P|chan_3-1-Q" gives two entries. The first splits into
            // "chan_0,chan_1", "0" and "P", so tvi0 gets both channels and Tag "P". Entries
            // without '-' are skipped.
            for (int j = 0; j < gains.Length; j++)
            {
                string[] group = gains[j].Split('-');
                if (group.Length > 1)
                {
                    string chanCommand = group[1];
                    TreeViewItem group_item = null;
                    switch (chanCommand)
                    {
                        case "0":
                            group_item = tvi0;
                            break;
                        case "1":
                            group_item = tvi1;
                            break;
                        case "2":
                            group_item = tvi2;
                            break;
                        case "3":
                            group_item = tvi3;
                            break;
                        default:
                            break;
                    }
                    // The Tag is replaced only when a third part exists. Otherwise the default set
                    // above stays.
                    if (group.Length > 2)
                        group_item.Tag = group[2];

                    string[] chans = group[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int k = 0; k < chans.Length; k++)
                    {
                        CreateTreeViewItem(group_item, chans[k]);
                        // Hidden from the list so the same channel cannot be added to a second
                        // group.
                        _channelItemMap[chans[k]].Visibility = Visibility.Collapsed;
                    }

                    // 展开子节点
                    group_item.IsExpanded = true;
                }
            }

            // Changing the selection raises tvGroup_SelectedItemChanged, which loads tvi0's
            // parameters into the panel.
            tvi0.IsSelected = true;
        }

        // 创建结点
        private void CreateTreeViewItem(TreeViewItem tvi, String chan)
        {
            // The child's Tag holds the channel key, which btnBreak_Click and ConfirmJointDebug
            // read back. Its Header is the display name from the same dictionary.
            Dictionary<string, string> channels = null;
            if (_channelType == "In")
            {
                channels = Mess.InputNames;
            }
            else
            {
                channels = Mess.OutputNames;
            }

            MyTreeViewItem item = new MyTreeViewItem();
            item.Tag = chan;
            item.Header = channels[chan];
            item.FontSize = tvi.FontSize;
            item.Style = this.FindResource("myTreeViewItem") as System.Windows.Style;

            tvi.Items.Add(item);
        }

        /// <summary>
        /// type is "Add" or "Mod" and is passed to CreateNodes with paramstr. The null check on
        /// gridParams covers calls made before the controls exist.
        /// </summary>
        private void SetParamsCheckBoxList(string paramstr, string type)
        {
            if (gridParams == null)
                return;
            // 根据通道，设置参数集合
            Dictionary<string, CheckBox> checkboxDict = null;
            //paramstr为传入_unionOpr.CreateNodes的第一个参数
            checkboxDict = _unionOpr.CreateNodes(paramstr, _channelType, type);
            // The previous flag is restored at the end rather than cleared, so a caller that
            // already set _editing stays guarded.
            bool wasEditing = _editing;
            _editing = true;

            // 添加选择项
            foreach (KeyValuePair<string, CheckBox> nodePair in checkboxDict)
            {
                // Only the first call adds boxes and hooks their handlers. Later calls copy the
                // checked state and tag onto the existing boxes, so the panel keeps one box per
                // key. _editing is held meanwhile, so cbxParams_Checked does not rewrite the
                // group tag from half-copied boxes.
                if (!_paramsItemMap.ContainsKey(nodePair.Key))
                {
                    _paramsItemMap[nodePair.Key] = nodePair.Value;
                    nodePair.Value.Unchecked += cbxParams_Checked;
                    nodePair.Value.Checked += cbxParams_Checked;

                    gridParams.Children.Add(nodePair.Value);
                }
                else
                {
                    _paramsItemMap[nodePair.Key].IsChecked = nodePair.Value.IsChecked;
                    _paramsItemMap[nodePair.Key].Tag = nodePair.Value.Tag;
                }
            }
            // Set while _editing is held, so cbxSelectAllFunc_Checked returns without touching the
            // boxes.
            cbxSelectAllFunc.IsChecked = _paramsItemMap.Values.All((c) => c.IsChecked == true);
            _editing = wasEditing;
        }

        // 选择节点，会保存状态
        private void cbxParams_Checked(object sender, RoutedEventArgs e)
        {
            // Returns during code-driven changes, such as the copying in SetParamsCheckBoxList or
            // the loop in cbxSelectAllFunc_Checked.
            if (_editing)
                return;

            _editing = true;

            // 选择组节点
            TreeViewItem selectedItem = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem groupItem = GetGroupItem(selectedItem);
            if (groupItem == null)
                return;

            // The old Tag is kept so the group can stay unchanged when nothing is checked.
            String paramstrold = DataOpr.ToString(groupItem.Tag);
            Dictionary<string, String> gainFuncMap = new Dictionary<string, String>();
            String paramstr = paramstrold;
            paramstrold = "";

            //统计各个模块对应的设置
            foreach (var cbx in _paramsItemMap)
            {
                // Each checked box's Tag is "key=func". Funcs that share a key are joined with
                // '+', and keys are joined with '.'. Example: tags "A=1", "A=2" and "B=3" give
                // "A=1+2.B=3".
                CheckBox temcbx = cbx.Value;
                if (temcbx.IsChecked == true)
                {
                    string[] temArr = DataOpr.ToString(temcbx.Tag).Split('=');

                    var gainKey = temArr[0];
                    string gainfuc = temArr[1];

                    if (!gainFuncMap.ContainsKey(gainKey))
                        gainFuncMap[gainKey] = "";
                    if (gainFuncMap[gainKey] == "")
                        gainFuncMap[gainKey] = gainfuc;
                    else
                        gainFuncMap[gainKey] += "+" + gainfuc;
                }
            }
            foreach (var gainF in gainFuncMap)
            {
                string gainstr = gainF.Key + "=" + gainF.Value;
                if (paramstrold == "")
                    paramstrold = gainstr;
                else
                    paramstrold = paramstrold + "." + gainstr;
            }

            // With no box checked, tip M0064 is shown and the group Tag is not rewritten.
            if (paramstrold == "")
            {
                paramstrold = paramstr;
                AppCommon.ShowTips("M0064"); // 请至少选择一项模块
                _editing = false;
            }
            else
            {
                groupItem.Tag = paramstrold;
                bool bselVideo = true;
                // Select-all is checked only if every box in the panel is checked.
                foreach (CheckBox cbx in gridParams.Children)
                {
                    if (cbx.IsChecked != true)
                        bselVideo = false;
                }
                cbxSelectAllFunc.IsChecked = bselVideo;
                _editing = false;
            }
        }

        /// <summary>
        /// Every box is set to the select-all state while the handler is suppressed.
        /// cbxParams_Checked then runs once with the flag cleared, so the group Tag is rebuilt a
        /// single time. Unchecking all shows tip M0064.
        /// </summary>
        private void cbxSelectAllFunc_Checked(object sender, RoutedEventArgs e)
        {
            if (_editing)
                return; //事件触发太频繁了，这是防止事件多次触发 多次更改值

            _editing = true;
            if (gridParams != null)
            {
                foreach (CheckBox cbx in gridParams.Children)
                {
                    if (cbx == null)
                        continue;

                    cbx.IsChecked = cbxSelectAllFunc.IsChecked;
                }
            }

            _editing = false;
            cbxParams_Checked(null, new RoutedEventArgs());

            _editing = false;
        }

        /// <summary>
        /// Adds the selected list channels as children of the selected node's group and hides them
        /// in the list.
        /// </summary>
        private void btnUnion_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem selectedItem = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem groupItem = GetGroupItem(selectedItem);
            if (groupItem == null)
                return;

            // 总数不能少于两个
            if ((groupItem.Items.Count + lstChannel.SelectedItems.Count) < 2)
                return;

            List<string> tvilist = new List<string>();
            for (int i = 0; i < lstChannel.SelectedItems.Count; i++)
            {
                MyListBoxItem item = lstChannel.SelectedItems[i] as MyListBoxItem;
                if (item == null)
                    continue;

                tvilist.Add(DataOpr.ToString(item.Tag));

                item.Visibility = Visibility.Collapsed;

                CreateTreeViewItem(groupItem, DataOpr.ToString(item.Tag));//添加通道
            }

            // 展开子节点
            groupItem.ExpandSubtree();//扩展给定的treeviewitem的所有子树

            // 取消选择
            lstChannel.SelectedItem = null;
        }

        //断开交叉线
        private void btnBreak_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem selectedItem = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem groupItem = GetGroupItem(selectedItem);
            if (groupItem == null)
                return;

            // A group of two or fewer would drop below two if one channel left, so the whole group
            // is dissolved and all its channels are shown again. With more than two, a selected
            // child is removed alone, and selecting the group node itself clears the whole group.
            if (groupItem.Items.Count <= 2)
            {
                for (int i = 0; i < groupItem.Items.Count; i++)
                {
                    TreeViewItem chanItem = groupItem.Items[i] as TreeViewItem;
                    _channelItemMap[DataOpr.ToString(chanItem.Tag)].Visibility = Visibility.Visible;//将子通道展示出来
                }
                groupItem.Items.Clear();//将子项清空
            }
            else if (groupItem.Tag != selectedItem.Tag) //点击的是子通道
            {
                //将点击的通道的信息 的visible 调整为 可见
                _channelItemMap[DataOpr.ToString(selectedItem.Tag)].Visibility = Visibility.Visible;
                //将点中的子通道从该组中移除
                groupItem.Items.Remove(selectedItem);
            }
            else //点击的是通道自己
            {
                for (int i = 0; i < groupItem.Items.Count; i++)
                {
                    TreeViewItem chanItem = groupItem.Items[i] as TreeViewItem;
                    _channelItemMap[DataOpr.ToString(chanItem.Tag)].Visibility = Visibility.Visible;
                }
                groupItem.Items.Clear();//将子项清空
            }
        }

        /// <summary>
        /// DialogResult true tells the caller the row's gain field was rewritten.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (_channelType == "Out")
            {
                ConfirmJointDebug(Row, "outgains");
            }

            if (_channelType == "In")
            {
                ConfirmJointDebug(Row, "ingains");
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Rebuilds the field from the tree. Each group becomes "channels-index-Tag", where the
        /// index is the group's position in tvGroup, and groups are joined with '|'. Example: tvi0
        /// with chan_0 and chan_1 and Tag "P", plus an empty tvi1 with Tag "Q", gives
        /// "chan_0,chan_1-0-P|-1-Q". Empty groups are written too, so their Tags load back.
        /// </summary>
        private void ConfirmJointDebug(DataRow dr, string fieldStr)
        {
            // Cleared first so the '|' join below starts from an empty value.
            dr[fieldStr] = "";
            for (int i = 0; i < tvGroup.Items.Count; i++)
            {
                TreeViewItem tvi = tvGroup.Items[i] as TreeViewItem;
                string str = "";
                string paramstr = DataOpr.ToString(tvi.Tag);
                for (int j = 0; j < tvi.Items.Count; j++)
                {
                    if (j != 0)
                    {
                        str += ",";
                    }

                    TreeViewItem tvimx = tvi.Items[j] as TreeViewItem;
                    str += DataOpr.ToString(tvimx.Tag);
                }

                string str2 = str + "-" + i + "-" + paramstr;

                if (dr[fieldStr].ToString() == "")
                {
                    dr[fieldStr] = str2;
                }
                else
                {
                    dr[fieldStr] += "|" + str2;
                }
            }
        }

        /// <summary>
        /// A click on a child or on a group node resolves to the group. A null Tag loads the
        /// defaults with "Add", and any other Tag is loaded with "Mod".
        /// </summary>
        private void tvGroup_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem selectedItem = tvGroup.SelectedItem as TreeViewItem;
            TreeViewItem groupItem = GetGroupItem(selectedItem);
            if (groupItem == null)
                return;

            if (groupItem.Tag == null)
            {
                SetParamsCheckBoxList("", "Add");
            }
            else
            {
                SetParamsCheckBoxList(DataOpr.ToString(groupItem.Tag), "Mod"); //paramstr = groupItem.Tag,主界面对应的选择通道信息
            }
        }

        // 获取组节点
        private TreeViewItem GetGroupItem(TreeViewItem item)
        {
            if (item == null)
                return null;

            if (item.Parent == null)
            {
                return null;
            }

            if (item.Parent is TreeView)
            {
                return item;
            }

            return GetGroupItem(item.Parent as TreeViewItem);
        }

        /// <summary>
        /// The row is left unchanged and DialogResult false is returned.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

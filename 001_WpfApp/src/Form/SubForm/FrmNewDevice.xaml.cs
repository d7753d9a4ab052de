/*
 * Lists the device names from CSysMess.DevListDt and lets the user pick one, returning its numeric
 * id. On load, each name keeps the largest proId found among its rows, and the names are listed by
 * ascending id with the first one preselected. OK stores the selected item's id in SelectedID and
 * closes with a true dialog result; Cancel closes with false.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Data.OleDb;
using WpfApp.Control;
using DevOperate;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// FrmNewDevice.xaml 的交互逻辑
    /// </summary>
    public partial class FrmNewDevice : FrmWinBase
    {
        public uint SelectedID { get; private set; }
        

        public FrmNewDevice()
        {
            InitializeComponent();
        }

        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Duplicate names collapse into one entry: rows "A"/3 and "A"/7 leave A mapped to 7.
            Dictionary<string,uint> updMap = new Dictionary<string,uint>();
            for (int i = 0; i < CSysMess.DevListDt.Rows.Count; i++)
            {
                DataRow rw = CSysMess.DevListDt.Rows[i];
                uint upgproId = DataOpr.ToUint32(rw["proId"], 0);
                string name = DataOpr.ToString(rw["devname"], "{0}", "");
                if (!updMap.ContainsKey(name)) updMap[name] = upgproId;
                else updMap[name] = Math.Max(upgproId, updMap[name]);
            }
            // Ascending order puts lower ids first in the list.
            var sortmap = from d in updMap orderby d.Value ascending select d;

            foreach (KeyValuePair<string, uint> pair in sortmap)
            {
                uint id = pair.Value;
                string name = pair.Key;
                // The id is stored boxed in Tag and read back when OK is clicked.
                MyListBoxItem item = new MyListBoxItem() { Tag = id, Content = name };
                lstChannel.Items.Add(item);
            }

            lstChannel.SelectedIndex = 0;
        }

        
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            MyListBoxItem item = lstChannel.SelectedItem as MyListBoxItem;
            // With nothing selected, for example an empty list, the dialog stays open.
            if (item == null) return;
            // The cast matches the boxed uint stored in Tag on load.
            uint id = (uint)item.Tag;
            SelectedID = id;
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

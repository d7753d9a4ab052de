/*
 * Dialog for renaming the current device's input and output channels. On load it builds one label
 * and one text box for each entry of Mess.InputNames and Mess.OutputNames, and copies each name
 * into a local dictionary keyed the same way; edits go into those copies when a box loses focus.
 * OK writes non-empty names back to the device message, updates and sends any matching
 * ChannelNames entry, then refreshes the device and the home page's channel names. Cancel closes
 * without writing.
 */
using DevOperate;
using System.Collections.Generic;
using System.Windows;

namespace WpfApp.Form.SubForm
{
    /// <summary>
    /// frmChannelNames.xaml 的交互逻辑
    /// </summary>
    public partial class FrmChannelNames : FrmWinBase
    {
        /// <summary>
        /// Working copies keyed by channel key; the device dictionaries are changed only in
        /// btnOK_Click.
        /// </summary>
        Dictionary<string, string> _inNames= new Dictionary<string, string>();
        Dictionary<string, string> _outNames = new Dictionary<string, string>();
        public FrmChannelNames()
        {
            InitializeComponent();
            // A focusable window lets Enter move focus onto it, which takes focus off the text box
            // and fires its LostFocus.
            this.Focusable = true;
        }


        private void FrmWinBase_Loaded(object sender, RoutedEventArgs e)
        {
            // With no device selected, both grids stay empty.
            if (Row == null) return;
            var inindex = 0;
            // Cleared so each load starts from the device's current names.
            _inNames.Clear();
            _outNames.Clear();
            foreach (var item in Mess.InputNames) 
            {
                var txt = new System.Windows.Controls.TextBlock();
                // Rows are numbered from 1 in dictionary enumeration order: the third entry is
                // labelled "In 3" and placed in grid row 2.
                txt.Text = $"In {inindex+1}";
                txt.Style = FindResource("styleTextBlock") as Style;
                System.Windows.Controls.Grid.SetColumn(txt, 1);
                System.Windows.Controls.Grid.SetRow(txt, inindex);
                gridIn.Children.Add(txt);

                var txtin = new System.Windows.Controls.TextBox();
                // Tag carries the dictionary key, so the LostFocus handler knows which entry to
                // update.
                txtin.Text = item.Value; txtin.Tag = item.Key;
                txtin.Style = FindResource("styleTextBox") as Style;
                _inNames[item.Key] = item.Value;
                txtin.LostFocus += (s1, e1) =>
                {
                    _inNames[(s1 as System.Windows.Controls.TextBox).Tag.ToString()] = (s1 as System.Windows.Controls.TextBox).Text;
                };
                txtin.KeyDown += (s1, e1) =>
                {
                    // Return moves focus to the window, which commits the text through LostFocus.
                    if (e1.Key == System.Windows.Input.Key.Return) this.Focus();
                };
                System.Windows.Controls.Grid.SetColumn(txtin, 2);
                System.Windows.Controls.Grid.SetRow(txtin, inindex);
                gridIn.Children.Add(txtin);
                ++inindex;
            }

            var outindex = 0;
            // Same layout and commit logic as the input loop, writing to gridOut and _outNames.
            foreach (var item in Mess.OutputNames)
            {
                var txt = new System.Windows.Controls.TextBlock();
                txt.Text = $"Out {outindex + 1}";
                txt.Style = FindResource("styleTextBlock") as Style;
                System.Windows.Controls.Grid.SetColumn(txt, 1);
                System.Windows.Controls.Grid.SetRow(txt, outindex);
                gridOut.Children.Add(txt);

                var txtin = new System.Windows.Controls.TextBox();
                txtin.Text = item.Value; txtin.Tag = item.Key;
                txtin.Style = FindResource("styleTextBox") as Style;
                _outNames[item.Key] = item.Value;
                txtin.LostFocus += (s1, e1) =>
                {
                    _outNames[(s1 as System.Windows.Controls.TextBox).Tag.ToString()] = (s1 as System.Windows.Controls.TextBox).Text;
                };
                txtin.KeyDown += (s1, e1) =>
                {
                    if (e1.Key == System.Windows.Input.Key.Return) this.Focus();
                };
                System.Windows.Controls.Grid.SetColumn(txtin, 2);
                System.Windows.Controls.Grid.SetRow(txtin, outindex);
                gridOut.Children.Add(txtin);
                ++outindex;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (Row != null)
            {
                foreach (var item in _inNames) 
                {
                    // Empty names are skipped, so clearing a box keeps the old name.
                    if (!string.IsNullOrEmpty(item.Value)) 
                    {
                        Mess.InputNames[item.Key] = item.Value;
                        if (Mess.ChannelNames!=null && Mess.ChannelNames.ContainsKey(item.Key)) 
                        {
                            // The device field takes a char array padded with '\0' to 8
                            // characters: "Mic" becomes M, i, c and five nulls. PadRight never
                            // shortens, so a longer name keeps its full length.
                            Mess.ChannelNames[item.Key].Chanel_Name_Set.Name= item.Value.PadRight(8, '\0').ToCharArray();
                            // Each renamed channel found in ChannelNames is sent on its own; a
                            // name without an entry changes only in InputNames.
                            DevOperate.FrameBuild.UpdateAm(Row, Mess.ChannelNames[item.Key], false);
                        }
                    }
                }

                foreach (var item in _outNames)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        Mess.OutputNames[item.Key] = item.Value;
                        if (Mess.ChannelNames != null && Mess.ChannelNames.ContainsKey(item.Key))
                        {
                            Mess.ChannelNames[item.Key].Chanel_Name_Set.Name = item.Value.PadRight(8, '\0').ToCharArray();
                            DevOperate.FrameBuild.UpdateAm(Row, Mess.ChannelNames[item.Key], false);
                        }
                    }
                }
                // Runs once, after all names are written.
                MainWindow.UpdateDevice();
            }
            // Runs even with no device, before the dialog reports true and closes.
            MainWindow.Form.homePage.ResetChannelName();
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

/*
 * Offers a combo box of input modes for a channel pair and writes the chosen mode to the current
 * device. On Loaded it builds two maps from name to code out of FrmInput.InputSourceNames. The
 * names are translated by AppCommon.GetText, and SPDIF is left out of both maps; one map also
 * leaves out Dante. A pair whose Channel1 is In0 or In2 gets the map with Dante. Choosing an entry
 * stores its code in CSysMess.CurMess.InputModeList under "Channel1-Channel2" and sends it with
 * FrameBuild.UpdateAm. A nonzero code also resets phantom power on both channels, and then
 * SelectedChanged is raised.
 */
#region using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using WpfApp.Operation;
using WpfApp.Help;
using DevOperate;
using System.Collections.Generic;
using System.Windows.Threading;

#endregion

namespace WpfApp.Control
{
    /// <summary>
    /// InputSourceChannel.xaml 的交互逻辑
    /// </summary>
    public partial class InputSourceChannel : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// The combo box is found by name in the applied template on first use and cached in
        /// _comSource. The constructor calls ApplyTemplate so this lookup can succeed; the result
        /// is null if the template has no element with that name.
        /// </summary>
        private System.Windows.Controls.ComboBox comSource
        {
            get
            {
                if (_comSource == null)
                    _comSource = Template.FindName("comSource", this) as System.Windows.Controls.ComboBox;

                return _comSource;
            }
        }

        /// <summary>
        /// Channel1 and Channel2 together form the key into InputModeList, e.g. Channel1 "In0" and
        /// Channel2 "In1" give "In0-In1".
        /// </summary>
        public static readonly DependencyProperty Channel1Property = ControlExtend.RegisterProperty("Channel1", typeof(string), typeof(ColorItem), null);
        public static readonly DependencyProperty Channel2Property = ControlExtend.RegisterProperty("Channel2", typeof(string), typeof(ColorItem), null);
        public static readonly DependencyProperty Channel1NameProperty = ControlExtend.RegisterProperty("Channel1Name", typeof(string), typeof(ColorItem), null);
        public static readonly DependencyProperty Channel2NameProperty = ControlExtend.RegisterProperty("Channel2Name", typeof(string), typeof(ColorItem), null);

        public event EventHandler SelectedChanged;

        public string Channel1Name
        {
            get
            {
                return (String)GetValue(InputSourceChannel.Channel1NameProperty);
            }
            set
            {
                SetValue(InputSourceChannel.Channel1NameProperty, value);
            }
        }
        public string Channel2Name
        {
            get
            {
                return (String)GetValue(InputSourceChannel.Channel2NameProperty);
            }
            set
            {
                SetValue(InputSourceChannel.Channel2NameProperty, value);
            }
        }

        public string Channel1
        {
            get
            {
                return (String)GetValue(InputSourceChannel.Channel1Property);
            }
            set
            {
                SetValue(InputSourceChannel.Channel1Property, value);
            }
        }
        public string Channel2
        {
            get
            {
                return (String)GetValue(InputSourceChannel.Channel2Property);
            }
            set
            {
                SetValue(InputSourceChannel.Channel2Property, value);
            }
        }

        private System.Windows.Controls.ComboBox _comSource = null;

        public InputSourceChannel()
        {
            InitializeComponent();

            this.ApplyTemplate();


            // The control is its own DataContext, so bindings without an explicit source resolve
            // against these properties.
            this.DataContext = this;

            // The list is built on Loaded rather than here, because the choice of map and the
            // InputModeList key both read Channel1 and Channel2.
            this.Loaded += InputSourceChannel_Loaded;
        }

        /// <summary>
        /// Both maps go from translated display text to mode code; arrMap keeps Dante and
        /// arrMapNoDante does not. Two sources whose translations are the same text would make Add
        /// throw on the duplicate key.
        /// </summary>
        private Dictionary<string, uint> arrMap = new Dictionary<string, uint>();
        private Dictionary<string, uint> arrMapNoDante = new Dictionary<string, uint>();
        private void InputSourceChannel_Loaded(object sender, RoutedEventArgs e)
        {
            // The maps are cleared first because Loaded can fire again, and Add throws on a key
            // that is already present.
            arrMap.Clear();
            arrMapNoDante.Clear();
            foreach (var item in WpfApp.Form.FrmInput.InputSourceNames)
            {
                if (item.Value != "SPDIF")
                {
                    string key = AppCommon.GetText(this, item.Value);
                    arrMap.Add(key, Convert.ToUInt32(item.Key));
                    if (item.Value != "Dante")
                        arrMapNoDante.Add(key, Convert.ToUInt32(item.Key));
                }
            }

            Dictionary<string, uint> maps = null;
            if (Channel1 == "In0" || Channel1 == "In2")
                maps = arrMap;
            else
                maps = arrMapNoDante;
            // The handler is detached while the items are refilled and preselected. This keeps the
            // preselection from counting as a user choice and from being sent back to the device.
            comSource.SelectionChanged -= comSource_SelectionChanged;
            comSource.Items.Clear();
            foreach (var item in maps)
            {
                ComboBoxItem cb = new ComboBoxItem();
                cb.Foreground = new SolidColorBrush(Colors.White);
                cb.Background = new SolidColorBrush(Colors.Black);
                cb.Content = item.Key;
                comSource.Items.Add(cb);
                // This selects the entry whose code equals the mode already stored for this pair.
                // The indexer throws if InputModeList has no entry for the key, and if no code
                // matches, nothing is selected.
                if (item.Value == CSysMess.CurMess.InputModeList[Channel1 + "-" + Channel2].InputMode.Mode)
                {
                    comSource.SelectedItem = cb;
                }
            }

            comSource.SelectionChanged += comSource_SelectionChanged;
        }

        private void comSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a single newly selected item is acted on; clearing the selection adds no item
            // and is ignored.
            if (e.AddedItems.Count == 1)
            {
                Dictionary<string, uint> maps = null;
                if (Channel1 == "In0" || Channel1 == "In2")
                    maps = arrMap;
                else
                    maps = arrMapNoDante;
                var item = e.AddedItems[0] as ComboBoxItem;
                string key = Channel1 + "-" + Channel2;
                // The displayed text is mapped back to its code through the same map that filled
                // the list, chosen by the same Channel1 test.
                var val = maps[item.Content.ToString()];
                CSysMess.CurMess.InputModeList[key].InputMode.Mode = val;
                FrameBuild.UpdateAm(CSysMess.CurDevRow, CSysMess.CurMess.InputModeList[key], false);
                if (val != 0x00 && CSysMess.CurMess.PowerList.ContainsKey(Channel1))
                {
                    CSysMess.CurMess.PowerList[Channel1].PhantomPower.Line = 0x01;
                    CSysMess.CurMess.PowerList[Channel1].PhantomPower.SensitivityLevel = 0x00;
                    CSysMess.CurMess.PowerList[Channel1].PhantomPower.Power = 0x00;
                    CSysMess.CurMess.PowerList[Channel2].PhantomPower.Line = 0x01;
                    CSysMess.CurMess.PowerList[Channel2].PhantomPower.SensitivityLevel = 0x00;
                    CSysMess.CurMess.PowerList[Channel2].PhantomPower.Power = 0x00;
                    FrameBuild.UpdateAm(CSysMess.CurDevRow, CSysMess.CurMess.PowerList[Channel1], false);
                    FrameBuild.UpdateAm(CSysMess.CurDevRow, CSysMess.CurMess.PowerList[Channel2], false);
                }

                // Listeners are told only after the device updates have been sent.
                if (SelectedChanged != null)
                    SelectedChanged(this, EventArgs.Empty);
            }
        }


    }
}

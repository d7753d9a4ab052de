/*
 * Drives the feedback-suppression panel for the selected input channel: an on/off button and two
 * level buttons whose states mirror the FeedBackList and FeedBackLevelList entries of the current
 * device message. Device and channel change hooks call ResetButton, which redraws the buttons and
 * passes the channel's state to the home page through ResetAFC. Button clicks edit the shared
 * DevMess entries in place, send them with FrameBuild.UpdateAm and then call UpdateGain on the
 * main window. The named template parts are fetched lazily, so the template must be applied before
 * any of them is used.
 */
using AppHelper;
using DevOperate;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using WpfApp.Control;
using WpfApp.Operation;

namespace WpfApp.Form
{
    /// <summary>
    /// FrmAFC.xaml 的交互逻辑
    /// </summary>
    public partial class FrmAFC : WpfApp.Form.FrmBase
    {
        /// <summary>
        /// Each part is looked up by name in the applied control template on first use and cached
        /// in its backing field; a null result is looked up again on the next access.
        /// </summary>
        private SelectableButton btnOnOff
        {
            get
            {
                if (_btnOnOff == null) _btnOnOff = this.Template.FindName("btnOnOff", this) as SelectableButton;
                return _btnOnOff;
            }
        }
        private SelectableButton btn1
        {
            get
            {
                if (_btn1 == null) _btn1 = this.Template.FindName("btn1", this) as SelectableButton;
                return _btn1;
            }
        }
        private SelectableButton btn2
        {
            get
            {
                if (_btn2 == null) _btn2 = this.Template.FindName("btn2", this) as SelectableButton;
                return _btn2;
            }
        }
        MyGrid myGrid
        {
            get
            {
                if (_myGrid == null) _myGrid = this.Template.FindName("myGrid", this) as MyGrid;
                return _myGrid;
            }
        }

        /// <summary>
        /// Backing caches for the template parts; null means the part has not been found yet.
        /// </summary>
        private SelectableButton _btnOnOff = null;
        private SelectableButton _btn1 = null;
        private SelectableButton _btn2 = null;
        private MyGrid _myGrid = null;

        public FrmAFC()
        {
            InitializeComponent();
            // Builds the template now so the FindName lookups in the properties can succeed once
            // the hooks and handlers run.
            this.ApplyTemplate();
        }
        protected override void OnOutChannelChanged()
        {
            base.OnOutChannelChanged();
            ResetButton();
        }
        protected override void OnInChannelChanged()
        {
            base.OnInChannelChanged();
            ResetButton();
        }
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            // Other interfaces get the base handling only; nothing on this panel changes for them.
            if (CSysMess.CurInterface != DevInterface.LB42Interface) return;
            if (mess != null && mess.FeedBackList != null && mess.FeedBackList.Count > 0)
            {
                if (dr != null)
                {
                    foreach (var ctl in mess.FeedBackList)
                    {
                        // Channels with a feedback entry but no level entry are skipped, because
                        // ResetAFC needs the level.
                        if (!mess.FeedBackLevelList.ContainsKey(ctl.Key)) continue;
                        MainWindow.Form.homePage.ResetAFC(ctl.Key, mess.FeedBackList[ctl.Key].FeedBack.On_Off == 0u, mess.FeedBackLevelList[ctl.Key].FeedBackLevel.Level);
                    }
                }
                ResetButton();
            }
        }
        /// <summary>
        /// Mirrors the current channel's feedback state onto the buttons. The on/off button shows
        /// selected when On_Off is non-zero; when On_Off is 0 the level buttons show which level, 1
        /// or 2, is set.
        /// </summary>
        void ResetButton()
        {
            if (CurRow != null)
            {
                DevMess mess = this.CurMess;
                if (mess.FeedBackList.ContainsKey(InChannel))
                {
                    if (mess.FeedBackList[InChannel].FeedBack.On_Off == 0u)
                    {
                        this.btnOnOff.IsSelected = false;
                        if (mess.FeedBackLevelList.ContainsKey(InChannel))
                        {
                            this.btn1.IsSelected = mess.FeedBackLevelList[InChannel].FeedBackLevel.Level == 1u;
                            this.btn2.IsSelected = mess.FeedBackLevelList[InChannel].FeedBackLevel.Level == 2u;
                        }
                    }
                    else
                    {
                        this.btnOnOff.IsSelected = true;
                        this.btn1.IsSelected = false;
                        this.btn2.IsSelected = false;
                    }
                    // Hidden keeps the layout space of the level buttons while they are not shown,
                    // so the panel does not shift between channels.
                    if (!mess.FeedBackLevelList.ContainsKey(InChannel))
                    {
                        this.btn1.Visibility = this.btn2.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        this.btn1.Visibility = this.btn2.Visibility = System.Windows.Visibility.Visible;
                        // The level entry is read here only when it exists for the channel.
                        MainWindow.Form.homePage.ResetAFC(InChannel, mess.FeedBackList[InChannel].FeedBack.On_Off == 0u, mess.FeedBackLevelList[InChannel].FeedBackLevel.Level);
                    }
                }
                // The channel label is set even when the channel has no feedback entry.
                myGrid.Channel = mess.InputNames[InChannel];
            }
        }

        /// <summary>
        /// A selected button writes 0 without asking; an unselected one asks the M0087 question
        /// first and writes 1 only on Yes.
        /// </summary>
        private void btnOnOff_Click(object sender, RoutedEventArgs e)
        {
            if (btnOnOff.IsSelected || AppCommon.ShowYesNoQuestion("M0087") == System.Windows.Forms.DialogResult.Yes)
            {
                SetAFCBypass(InChannel, (uint)(btnOnOff.IsSelected ? 0 : 1));
            }
        }
        /// <summary>
        /// Sets level 1 on the current channel. Both the on/off and level entries must exist, and
        /// both are sent because both change.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.FeedBackList.ContainsKey(InChannel) && CurMess.FeedBackLevelList.ContainsKey(InChannel))
            {
                // A selected level button needs confirmation; on No nothing changes. After
                // confirmation On_Off becomes 1, otherwise 0.
                if (btn1.IsSelected && !(AppCommon.ShowYesNoQuestion("M0087") == System.Windows.Forms.DialogResult.Yes)) { return; }
                CurMess.FeedBackList[InChannel].FeedBack.On_Off = (uint)(btn1.IsSelected ? 1 : 0);
                CurMess.FeedBackLevelList[InChannel].FeedBackLevel.Level = 1u;
                ResetButton();
                FrameBuild.UpdateAm(CurRow, CurMess.FeedBackList[InChannel]);
                FrameBuild.UpdateAm(CurRow, CurMess.FeedBackLevelList[InChannel]);
                MainWindow.Form.UpdateGain();
            }
        }
        /// <summary>
        /// Same as btn1_Click, but for level 2.
        /// </summary>
        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            if (CurMess.FeedBackList.ContainsKey(InChannel) && CurMess.FeedBackLevelList.ContainsKey(InChannel))
            {
                if (btn2.IsSelected && !(AppCommon.ShowYesNoQuestion("M0087") == System.Windows.Forms.DialogResult.Yes)) { return; }
                CurMess.FeedBackList[InChannel].FeedBack.On_Off=(uint)(btn2.IsSelected ? 1 : 0);
                CurMess.FeedBackLevelList[InChannel].FeedBackLevel.Level = 2u;
                ResetButton();
                FrameBuild.UpdateAm(CurRow, CurMess.FeedBackList[InChannel]);
                FrameBuild.UpdateAm(CurRow, CurMess.FeedBackLevelList[InChannel]);
                MainWindow.Form.UpdateGain();
            }
        }
        /// <summary>
        /// Sets On_Off for any channel and sends it; the panel is redrawn only when that channel is
        /// on show. chanLink controls only whether UpdateGain is called.
        /// </summary>
        internal void SetAFCBypass(string channel, uint val, bool chanLink = true)
        {
            // The guard tests the level list, which ResetAFC reads below.
            if (CurMess.FeedBackLevelList.ContainsKey(channel))
            {
                CurMess.FeedBackList[channel].FeedBack.On_Off = val;
                FrameBuild.UpdateAm(this.CurRow, CurMess.FeedBackList[channel]);
                if (channel == InChannel)
                    ResetButton();

                // The home page is updated from CSysMess.CurMess rather than this form's CurMess.
                DevMess mess = CSysMess.CurMess;
                MainWindow.Form.homePage.ResetAFC(channel, mess.FeedBackList[channel].FeedBack.On_Off == 0u, mess.FeedBackLevelList[channel].FeedBackLevel.Level);
                if (chanLink)
                    MainWindow.Form.UpdateGain();
            }
        }
    }
}

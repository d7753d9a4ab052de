/*
 * Runs the gain panel for the selected output: phase and mute buttons, a gain slider, a Dante
 * marker and a main gain control. On a device change, it reads the IN_MODE definition to find a
 * Dante input value, takes the gain range from the GAIN definitions, and resizes the panel
 * according to mainGain.Reset(). Gain slider edits are copied to the channels from
 * FrameBuild.IsLink and to each other row from FrameBuild.IsNetLink, then reported through
 * Gain_GainUpdated. Phase and mute are written through GainControl.UpdateGainValue.
 */
using AppHelper;
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using WpfApp.Control;

namespace WpfApp.Form {
    /// <summary>
    /// FrmOutput.xaml 的交互逻辑
    /// </summary>
    public partial class FrmOutput : FrmBase {
        /// <summary>
        /// Value paired with the Dante name in IN_MODE, or -1 when no such name exists; here it is
        /// only compared against -1.
        /// </summary>
        int danteNum = -1;
        /// <summary>
        /// The outputs that show the Dante marker when danteNum is not -1.
        /// </summary>
        string[] danteChannel = new[] { "Out0", "Out1", "Out2", "Out3" };
        public FrmOutput() {
            InitializeComponent();
            this.ApplyTemplate();
        }

        /// <summary>
        /// Each part is looked up in the template on first use and cached; a null result is looked
        /// up again on the next access.
        /// </summary>
        Path pathDante { get { _pathDante = _pathDante ?? this.Template.FindName("pathDante", this) as Path; return _pathDante; } } Path _pathDante = null;
        SelectableButton btnPhase { get { _btnPhase = _btnPhase ?? this.Template.FindName("btnPhase", this) as SelectableButton; return _btnPhase; } } SelectableButton _btnPhase = null;
        SelectableButton btnMute { get { _btnMute = _btnMute ?? this.Template.FindName("btnMute", this) as SelectableButton; return _btnMute; } } SelectableButton _btnMute = null;
        MyGrid myGrid { get { _myGrid = _myGrid ?? this.Template.FindName("myGrid", this) as MyGrid; return _myGrid; } } MyGrid _myGrid = null;
        Grid grdMain { get { _grdMain = _grdMain ?? this.Template.FindName("grdMain", this) as Grid; return _grdMain; } } Grid _grdMain = null;
        NewSlider slOutGain { get { _slOutGain = _slOutGain ?? this.Template.FindName("slOutGain", this) as NewSlider; return _slOutGain; } } NewSlider _slOutGain = null;
        MainGainControl mainGain { get { _mainGain = _mainGain ?? this.Template.FindName("mainGain", this) as MainGainControl; return _mainGain; } } MainGainControl _mainGain = null;
        /// <summary>
        /// Static, so one dictionary is shared by all instances; it is cleared on each device
        /// change that passes the proid check.
        /// </summary>
        public static Dictionary<uint, string> InputSourceNames = new Dictionary<uint, string>();

        public void ResetButton() {
            if (CurRow != null) {
                // A Phase of 0 and a Mute of 1 select their buttons.
                btnPhase.IsSelected = CurMess.GainList[OutChannel].Gain.Phase == 0;
                btnMute.IsSelected = CurMess.GainList[OutChannel].Gain.Mute == 1;
                if (danteNum != -1 && danteChannel.Contains(OutChannel))
                    pathDante.Opacity = 1;
                else
                    pathDante.Opacity = 0;
                myGrid.Channel = CurMess.OutputNames[OutChannel];
                // Setting null first makes the slider rebind even when the same Gain object is
                // assigned again.
                slOutGain.DataContext = null;
                slOutGain.DataContext = CurMess.GainList[OutChannel].Gain;
            }
        }

        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess) {
            base.OnDeviceChanged(guid, dr, mess);
            if (CSysMess.CurInterface != DevInterface.UDPLink && CSysMess.CurInterface != DevInterface.ModbusTCP) return;
            if (CurRow != null && CurRow["proid"].ToString().Length > 0) {
                if (CurRow != null && CurRow["proid"].ToString().Length > 0) {
                    InputSourceNames.Clear();
                    DataTable defdt = CSysMess.CurDevRow["defdt"] as DataTable;
                    // Expects at least one IN_MODE row, because _drs[0] throws on an empty result.
                    // Its fixedval splits at '|' into comma-separated names and values, paired by
                    // index, so "A,Dante|0,3" gives danteNum 3.
                    DataRow[] _drs = defdt.Select("module='IN_MODE'");
                    string[] groups = _drs[0]["fixedval"].ToString().Split('|');
                    string[] names = groups[0].Split(',');
                    string[] values = groups[1].Split(',');
                    //输入为Dante
                    danteNum = -1;
                    // If Dante appears more than once, the last match wins.
                    for (uint i = 0; i < names.Length; i++) {
                        if (names[i] == "Dante") {
                            danteNum = Convert.ToInt32(values[i]);
                        }
                    }
                    List<ParamsDefine> _pds = dr["defobj"] as List<ParamsDefine>;
                    List<ParamsDefine> _ppd = _pds.FindAll(d => d.module == "GAIN" && d.chntype == "Out");

                    foreach (ParamsDefine pd in _ppd) {
                        switch (pd.parmname) {
                        case "Gain":
                            slOutGain.Maximum = pd.maxvalue;
                            slOutGain.Minimum = pd.minvalue;
                            slOutGain.Step = pd.step;
                            break;
                        }
                    }
                    // When Reset() returns true, the panel is 240 wide and columns 1 and 2 get
                    // widths. Otherwise, it is 165 wide and both columns collapse to zero.
                    if (mainGain.Reset()) {
                        MainWindow.Form.frmOutput.Width = 240;
                        grdMain.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Pixel);
                        grdMain.ColumnDefinitions[2].Width = new GridLength(1.5, GridUnitType.Star);
                    }
                    else {
                        MainWindow.Form.frmOutput.Width = 165;
                        grdMain.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Star);
                        grdMain.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    }
                }
                ResetButton();
            }
        }

        protected override void OnOutChannelChanged() {
            base.OnOutChannelChanged();
            if (CurRow != null) {
                ResetButton();
            }
        }

        private void btnMute_Click(object sender, RoutedEventArgs e) {
            if (CurRow != null && CurMess != null) {
                // The mute written is the opposite of IsSelected, so a selected button sends 0.
                GainControl.UpdateGainValue(OutChannel, "Out", "Mute", (byte)(btnMute.IsSelected ? 0 : 1));
                ResetButton();
                MainWindow.Form.UpdateGain();
            }
        }

        private void btnPhase_Click(object sender, RoutedEventArgs e) {
            if (CurRow != null && CurMess != null) {
                // The phase written follows IsSelected, so a selected button sends 1.
                GainControl.UpdateGainValue(OutChannel, "Out", "Phase", (byte)(btnPhase.IsSelected ? 1 : 0));
                ResetButton();
                MainWindow.Form.UpdateGain();
            }
        }


        /// <summary>
        /// Uses the same propagation as the limiter sliders, except that linked local channels
        /// receive a full clone of the edited Gain, so phase and mute are copied along with Value.
        /// ogn.Value is set back to e.OldValue so that the snapshot holds the gain before this
        /// edit.
        /// </summary>
        private void slOutGain_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (CurRow != null) {
                var adrs = FrameBuild.IsNetLink(CurRow, "Out", "GAIN", "Gain");
                var chans = FrameBuild.IsLink(CurRow, OutChannel, "Out", "GAIN", "Gain");
                foreach (var cname in chans) {
                    Gain ogn = (Gain)CurMess.GainList[cname].Gain.Clone();
                    if (cname != OutChannel) CurMess.GainList[cname].Gain = (Gain)CurMess.GainList[OutChannel].Gain.Clone();
                    else {
                        ogn.Value = (float)e.OldValue;
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.GainList[cname], false);
                    foreach (var ad in adrs) {
                        DevMess newmess = ad["mess"] as DevMess;
                        if (ad["guid"] == CurRow["guid"]) continue;
                        CurMess.GainList[cname].Gain.CompareAndLinkObj(ogn, newmess.GainList[cname].Gain, "Value");
                        // The linked device's gain goes through FrameBuild.LimitValue with the
                        // slider range set in OnDeviceChanged.
                        newmess.GainList[cname].Gain.Value = (float)FrameBuild.LimitValue(newmess.GainList[cname].Gain.Value, slOutGain.Minimum, slOutGain.Maximum);
                        FrameBuild.UpdateAm(ad, newmess.GainList[cname], false);
                    }
                }
                // Reports all changed local channels in one call after the loop.
                MainWindow.Form.Gain_GainUpdated(null, chans);
            }
        }

    }
}

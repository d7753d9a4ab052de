/*
 * Shows and edits the source settings of the current input channel: phantom power, Mic or Line,
 * Dante, test signal, phase, mute and sensitivity level. It acts only when the interface is DAP or
 * DAP2. OnDeviceChanged parses the device's definition rows into shared static lookups and lays
 * out the sensitivity row, then calls ResetButton. ResetButton redraws every button from the
 * records in CurMess. Each click handler edits those records, sends them with FrameBuild, and then
 * calls ResetButton and the MainWindow refresh methods. Power and sensitivity changes are sent
 * between a temporary mute frame and an unmute frame. The handlers return early while either
 * BackgroundWorker is busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using WpfApp.Form.SubForm;
using WpfApp.Operation;
using WpfApp.Control;
using DevOperate;
using System.Windows.Forms;

namespace WpfApp.Form
{
    public partial class FrmInput : FrmBase
    {
        #region 控件相关
        SelectableButton _btn48V = null;
        SelectableButton _btnMic = null;
        SelectableButton _btnLine = null;
        SelectableButton _btnDante = null;
        SelectableButton _btnTest = null;
        SelectableButton _btnPhase = null;
        SelectableButton _btnMute = null;

        TextBlock _txtTest = null;
        TextBlock _txt48V = null;
        TextBlock _txtDigital = null;
        TextBlock _txtAnalog = null;
        TextBlock _txtGain = null;
        MyGrid _myGrid = null;
        Grid _grdMain = null;
        Grid _grd = null;
        MyComboBox _cboSensitivityLevel = null;
        System.Windows.Controls.ListBox _lstSensitivityLevel = null;

        /// <summary>
        /// Each template-part property below works the same way. On first access it looks up the
        /// named element in the applied control template and caches it. If the lookup fails, "as"
        /// leaves the field null, so the next access searches again. The constructor's
        /// ApplyTemplate call is what makes FindName able to find these parts.
        /// </summary>
        System.Windows.Controls.ListBox lstSensitivityLevel
        {
            get
            {
                if (_lstSensitivityLevel == null)
                    _lstSensitivityLevel = this.Template.FindName("lstSensitivityLevel", this) as System.Windows.Controls.ListBox;
                return _lstSensitivityLevel;
            }
        }
        Grid grd
        {
            get
            {
                if (_grd == null)
                    _grd = this.Template.FindName("grd", this) as Grid;
                return _grd;
            }
        }
        Grid grdMain
        {
            get
            {
                if (_grdMain == null)
                    _grdMain = this.Template.FindName("grdMain", this) as Grid;
                return _grdMain;
            }
        }
        MyGrid myGrid
        {
            get
            {
                if (_myGrid == null)
                    _myGrid = this.Template.FindName("myGrid", this) as MyGrid;
                return _myGrid;
            }
        }
        SelectableButton btn48V
        {
            get
            {
                if (_btn48V == null)
                    _btn48V = this.Template.FindName("btn48V", this) as SelectableButton;
                return _btn48V;
            }
        }
        SelectableButton btnMic
        {
            get
            {
                if (_btnMic == null)
                    _btnMic = this.Template.FindName("btnMic", this) as SelectableButton;
                return _btnMic;
            }
        }
        SelectableButton btnLine
        {
            get
            {
                if (_btnLine == null)
                    _btnLine = this.Template.FindName("btnLine", this) as SelectableButton;
                return _btnLine;
            }
        }
        SelectableButton btnDante
        {
            get
            {
                if (_btnDante == null)
                    _btnDante = this.Template.FindName("btnDante", this) as SelectableButton;
                return _btnDante;
            }
        }
        SelectableButton btnMute
        {
            get
            {
                if (_btnMute == null)
                    _btnMute = this.Template.FindName("btnMute", this) as SelectableButton;
                return _btnMute;
            }
        }
        SelectableButton btnPhase
        {
            get
            {
                if (_btnPhase == null)
                    _btnPhase = this.Template.FindName("btnPhase", this) as SelectableButton;
                return _btnPhase;
            }
        }
        SelectableButton btnTest
        {
            get
            {
                if (_btnTest == null)
                    _btnTest = this.Template.FindName("btnTest", this) as SelectableButton;
                return _btnTest;
            }
        }
        TextBlock txtTest
        {
            get
            {
                if (_txtTest == null)
                    _txtTest = this.Template.FindName("txtTest", this) as TextBlock;
                return _txtTest;
            }
        }
        TextBlock txtGain
        {
            get
            {
                if (_txtGain == null)
                    _txtGain = this.Template.FindName("txtGain", this) as TextBlock;
                return _txtGain;
            }
        }
        TextBlock txt48V
        {
            get
            {
                if (_txt48V == null)
                    _txt48V = this.Template.FindName("txt48V", this) as TextBlock;
                return _txt48V;
            }
        }
        TextBlock txtDigital
        {
            get
            {
                if (_txtDigital == null)
                    _txtDigital = this.Template.FindName("txtDigital", this) as TextBlock;
                return _txtDigital;
            }
        }
        TextBlock txtAnalog
        {
            get
            {
                if (_txtAnalog == null)
                    _txtAnalog = this.Template.FindName("txtAnalog", this) as TextBlock;
                return _txtAnalog;
            }
        }
        MyComboBox cboSensitivityLevel
        {
            get
            {
                if (_cboSensitivityLevel == null)
                    _cboSensitivityLevel = this.Template.FindName("cboSensitivityLevel", this) as MyComboBox;
                return _cboSensitivityLevel;
            }
        }
        #endregion

        /// <summary>
        /// Static, so every FrmInput instance shares it. OnDeviceChanged clears and refills it. It
        /// maps the input-mode code parsed from the IN_MODE row's "fixedval" to the matching name.
        /// </summary>
        public static Dictionary<uint, string> InputSourceNames = new Dictionary<uint, string>();
        /// <summary>
        /// Filled the same way as InputSourceNames, but from the NOISE_MUX row.
        /// </summary>
        public static Dictionary<uint, string> NoiseNames = new Dictionary<uint, string>();
        /// <summary>
        /// Channel names from the comma list of the DANTE_CHAN row. Membership decides whether a
        /// channel may select Dante and whether Line is disabled for it.
        /// </summary>
        public static List<string> DanteChannel = new List<string>();
        /// <summary>
        /// Comma-split InputSrc values shared with other code. It is set to null when the device
        /// defines none, and is only replaced when the source string changes.
        /// </summary>
        public static string[] SensitivityLevelList { get; private set; }
        //控制48V接口连续点击线程使用
        #region 线程相关
        BackgroundWorker bw48V = new BackgroundWorker();
        #endregion

        #region 敏感度参数变更的线程相关
        /// <summary>
        /// Carries the mute, power-send and unmute sequence for sensitivity changes off the UI
        /// thread. Its IsBusy flag also gates the button handlers.
        /// </summary>
        BackgroundWorker bwSensitivityLevel = new BackgroundWorker();//添加后台线程处理事件
        #endregion
        /// <summary>
        /// The InputSrc "fixedval" string last applied to the sensitivity controls. It is compared
        /// so that ItemsSource is only reassigned when the device's list actually changes.
        /// </summary>
        string _fixval = "";//数据源
        /// <summary>
        /// The input-mode code whose name is "Dante" in the IN_MODE row. -1 means no such entry,
        /// which disables Dante selection and the Dante checks in ResetButton and btnDante_Click.
        /// </summary>
        int danteNum = -1;
        public FrmInput()
        {

            InitializeComponent();
            // Builds the template now, so the lazy template-part properties can resolve before any
            // handler or ResetButton uses them.
            this.ApplyTemplate();
            bw48V.DoWork += new DoWorkEventHandler(Bw48V_DoWork);
            bw48V.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Bw48V_RunWorkerCompleted);
            bwSensitivityLevel.DoWork += new DoWorkEventHandler(BwSensitivityLevel_DoWork);
            bwSensitivityLevel.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BwSensitivityLevel_RunWorkerCompleted);
        }
        //界面重置
        public void ResetButton()
        {
            // Does nothing until a device row is current. All state is read from CurMess for the
            // channel InChannel.
            if (CurRow != null)
            {
                // A channel with a phantom-power record is the only kind that can select Mic.
                bool hasPower = CurMess.PowerList.ContainsKey(InChannel);
                ProInputMode imd = null;
                // Dante starts disabled and is re-enabled only if an input-mode entry for this
                // channel is found below.
                btnDante.IsEnabled = false;
                foreach (var attribute in CurMess.InputModeList)
                {
                    // Contains here is a substring test on the key. The Mic and Line handlers
                    // instead split the key on '-' and compare whole parts.
                    if (attribute.Key.Contains(InChannel))
                    {
                        imd = attribute.Value;
                        btnMic.IsEnabled = hasPower;
                        btnDante.IsSelected = attribute.Value.InputMode.Mode == danteNum || DanteChannel.Contains(InChannel);
                        // Dante is enabled if a Dante code exists and the channel is in
                        // DanteChannel, or the interface is not DAP, or the key mentions In0, In1,
                        // In2 or In3. Example: on DAP with key "In5" and no Dante listing, every
                        // term is false and the button stays disabled. On DAP2 the middle term is
                        // true.
                        btnDante.IsEnabled = (danteNum != -1 && DanteChannel.Contains(InChannel)) || !(CSysMess.CurInterface == DevInterface.DAP && !attribute.Key.Contains("In0") && !attribute.Key.Contains("In2") && !attribute.Key.Contains("In1")) || attribute.Key.Contains("In3");
                        // Mode 0 is what the Mic and Line handlers write, so any other mode that
                        // is not the Dante code is shown as the test signal.
                        btnTest.IsSelected = attribute.Value.InputMode.Mode != 0 && attribute.Value.InputMode.Mode != danteNum;
                        break;
                    }
                }
                // This branch reads imd, so it relies on the loop above having found an input-mode
                // entry for the channel.
                if (CurMess.PowerList.ContainsKey(InChannel))
                {
                    btnLine.IsEnabled = true;
                    // 48V, Line and Mic show as selected only while the input mode is 0. A Dante
                    // or test source clears all three.
                    btn48V.IsSelected = CurMess.PowerList[InChannel].PhantomPower.Power == 1 && imd.InputMode.Mode == 0;
                    btnLine.IsSelected = CurMess.PowerList[InChannel].PhantomPower.Line == 1 && imd.InputMode.Mode == 0;
                    btnMic.IsSelected = CurMess.PowerList[InChannel].PhantomPower.Line == 0 && imd.InputMode.Mode == 0;

                    if (CurMess.PowerList != null && CurMess.PowerList.Count > 0) {
                        // Setting these indexes raises both SelectionChanged handlers. They do
                        // nothing here, because the stored level then equals the selected index.
                        lstSensitivityLevel.SelectedIndex = cboSensitivityLevel.SelectedIndex = CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel;

                    }
                    // In Line mode the sensitivity selectors stay visible but ignore clicks.
                    if (CurMess.PowerList[InChannel].PhantomPower.Line == 1) {
                        lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = false;
                    } else {
                        lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = true;
                    }
                }
                else
                {
                    // A channel without a power record that is listed as Dante cannot switch to
                    // Line.
                    if (DanteChannel.Contains(InChannel))
                    {
                        btnLine.IsEnabled = false;
                    }
                    else
                    {
                        btnLine.IsEnabled = true;
                        // When a noise-mux record exists, Line also needs that record's mode to be
                        // 0.
                        if (CurMess.AudioNoiseList.ContainsKey(InChannel))
                            btnLine.IsSelected = imd.InputMode.Mode == 0 && CurMess.AudioNoiseList[InChannel].InputMode.Mode == 0;
                        else                            
                            btnLine.IsSelected = imd.InputMode.Mode == 0;
                    } 
                    // A channel without a phantom-power record never shows Mic or 48V as selected.
                    btn48V.IsSelected = btnMic.IsSelected = false;
                }
                // Phase shows as selected when the stored value is 0. btnPhase_Click inverts this.
                btnPhase.IsSelected = CurMess.GainList[InChannel].Gain.Phase == 0;
                btnMute.IsSelected = CurMess.GainList[InChannel].Gain.Mute == 1;
                myGrid.Channel = CurMess.InputNames[InChannel];

                // Calls the layout handler directly, so the form width follows the Mic state even
                // when IsSelected did not change.
                btnMic_IsSelectedChanged(null,null);
            }
        }
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            // Only DAP and DAP2 devices use this form; any other interface leaves the form
            // unchanged.
            if (CSysMess.CurInterface != DevInterface.DAP && CSysMess.CurInterface != DevInterface.DAP2)
                return;
            // A current row with a non-empty "proid" is required before the definition table is
            // read.
            if (CurRow != null && CurRow["proid"].ToString().Length > 0)
            {
                // The static lookups are rebuilt from scratch, so names from a previously selected
                // device do not survive a device change.
                InputSourceNames.Clear();
                NoiseNames.Clear();
                DanteChannel.Clear();
                DataTable defdt = CSysMess.CurDevRow["defdt"] as DataTable;
                DataRow[] diantedr = defdt.Select("module='DANTE_CHAN'");
                DataRow[] imdr = defdt.Select("module='IN_MODE'");
                DataRow[] ngdr = defdt.Select("module='NOISE_MUX'");
                DataRow[] ispdr = defdt.Select("module='InputPower' and chntype='In' and parmname='InputSrc'");
                
                if (diantedr.Length != 0)
                {
                    // Example: a fixedval of "In0,In1" makes channels In0 and In1 Dante-capable.
                    string[] danteChannels = diantedr[0]["fixedval"].ToString().Split(new char[] { ',' });
                    DanteChannel.AddRange(danteChannels);
                }
                if (imdr.Length != 0)
                {
                    // The format is "names|codes", with two comma lists that run in parallel.
                    // Example: "A,Dante|0,5" gives InputSourceNames {0:"A", 5:"Dante"} and
                    // danteNum = 5.
                    string[] values = imdr[0]["fixedval"].ToString().Split(new char[] { '|' });
                    string[] names = values[0].Split(new char[] { ',' });
                    string[] nums = values[1].Split(new char[] { ',' });
                    // danteNum is reset only when an IN_MODE row exists. Without one, the value
                    // from the previous device remains.
                    danteNum = -1;
                    for (uint i = 0; i < names.Length; i++)
                    {
                        if(names[i] == "Dante")
                            danteNum = Convert.ToInt32(nums[i]);
                        InputSourceNames[Convert.ToUInt32(nums[i])] = names[i];
                    }
                }
                if (ngdr.Length != 0)
                {
                    string[] values = ngdr[0]["fixedval"].ToString().Split(new char[] { '|' });
                    string[] names = values[0].Split(new char[] { ',' });
                    string[] nums = values[1].Split(new char[] { ',' });
                    for (uint i = 0; i < names.Length; i++)
                    {
                        // Same "names|codes" layout as IN_MODE; the Dante code is not looked for
                        // here.
                        NoiseNames[Convert.ToUInt32(nums[i])] = names[i];
                    }
                }
                if (mess.PowerList == null || mess.PowerList.Count == 0)
                {
                    // Row 3 of grd is collapsed to zero height when the device has no
                    // phantom-power records.
                    grd.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
                }
                else {
                    grd.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                    // A blank or missing InputSrc value clears the sensitivity list and resets
                    // _fixval, so a later non-empty value is applied again.
                    if (ispdr.Length != 0 && ispdr[0]["fixedval"].ToString().Trim().Length > 0) {
                        String val = ispdr[0]["fixedval"].ToString();
                        if (_fixval != val) {
                            _fixval = val;
                            string[] s = val.Split(',');
                            // The list and the combo box share one array, so the same index means
                            // the same level in both.
                            lstSensitivityLevel.ItemsSource = cboSensitivityLevel.ItemsSource = s;
                            SensitivityLevelList = s;
                        }
                    } else {
                        SensitivityLevelList = null;
                        _fixval = "";
                        lstSensitivityLevel.ItemsSource = cboSensitivityLevel.ItemsSource = null;
                    }
                    // Only the text block and the list box are collapsed when there are no levels;
                    // the combo box's visibility is left as it is.
                    txtGain.Visibility = lstSensitivityLevel.Visibility = (lstSensitivityLevel.Items.Count == 0)?Visibility.Collapsed :Visibility.Visible;
                }
                // ResetButton runs last, so it sees the freshly loaded danteNum, DanteChannel and
                // sensitivity items.
                ResetButton();
            }
        }
        protected override void OnInChannelChanged()
        {
            base.OnInChannelChanged();
            // Redraws the buttons for the newly selected channel once a device row is current.
            if(CurRow!=null)
            {
                ResetButton();
            }
        }
        #region 48V按键相关
        private void Bw48V_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the worker finishes. It refreshes the device and reopens
            // the sensitivity selectors.
            MainWindow.UpdateDevice();
            lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = true;
        }
        /// <summary>
        /// 线程中对48V点击而发送机台帧数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bw48V_DoWork(object sender, DoWorkEventArgs e)
        {
            // The channel arrives as the worker argument, so the whole sequence targets the same
            // channel even if InChannel changes meanwhile.
            string chan = e.Argument.ToString();
            byte mute = CurMess.GainList[chan].Gain.Mute;
            if (mute == 0)
            {
                CurMess.GainList[chan].Gain.Mute = 1;
                FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
                Thread.Sleep(500);
            }
            FrameBuild.UpdateAm(CurRow, CurMess.PowerList[chan]);
            if (mute == 0)
            {
                Thread.Sleep(500);
                CurMess.GainList[chan].Gain.Mute = mute;
                FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
            }
        }
        //48V按键单击事件
        private void btn48V_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while either worker is still sending, so the sequences cannot
            // interleave.
            if (bwSensitivityLevel.IsBusy||bw48V.IsBusy)
                return;
            if (CurRow != null && CurMess.PowerList.ContainsKey(InChannel))
            {
                // Picks one of two message keys for the confirmation depending on whether 48V is
                // currently on.
                string txt = btn48V.IsSelected ? "M0084" : "M0083";
                if (AppCommon.ShowYesNoQuestion(txt) == DialogResult.Yes)
                {
                    // Flips Power between 0 and 1, for example 1 becomes 1 - 1 = 0.
                    CurMess.PowerList[InChannel].PhantomPower.Power = 1 - CurMess.PowerList[InChannel].PhantomPower.Power;
                    MainWindow.UpdateGainControl();
                    ResetButton();
                    // Blocks the sensitivity selectors while the frames below are sent.
                    lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = false;

                    string chan = InChannel;
                    // The same mute wrap as in the worker, but run here on the UI thread. If the
                    // channel was unmuted, it is muted and sent, then after 500 ms the power frame
                    // goes, then after another 500 ms the original mute is restored. An already
                    // muted channel only gets the power frame.
                    byte mute = CurMess.GainList[chan].Gain.Mute;
                    if (mute == 0)
                    {
                        CurMess.GainList[chan].Gain.Mute = 1;
                        FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
                        Thread.Sleep(500);
                    }
                    FrameBuild.UpdateAm(CurRow, CurMess.PowerList[chan]);
                    if (mute == 0)
                    {
                        Thread.Sleep(500);
                        CurMess.GainList[chan].Gain.Mute = mute;
                        FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
                    }
                    // Reopens the selectors unconditionally once sending ends, including in Line
                    // mode.
                    lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = true;
                }
            }
        }
        #endregion
        #region Mic按键相关
        private void btnMic_Click(object sender, RoutedEventArgs e)
        {
            if (bwSensitivityLevel.IsBusy || bw48V.IsBusy)
                return;
            // Clicking Mic when it is already selected changes nothing.
            if (btnMic.IsSelected)
                return;
            bool hasNGSetting = false;
            // Evaluated before any change: noise-gate defaults are applied when a sensitivity list
            // exists, Line is enabled, and the channel is either in Line mode now or its stored
            // level differs from the list's index.
            if (btnLine.IsEnabled && lstSensitivityLevel.Items.Count > 0
                && (CurMess.PowerList[InChannel].PhantomPower.Line != 0 
                || !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel==lstSensitivityLevel.SelectedIndex))
                )
                hasNGSetting = true;
            if (CurRow != null && CurMess.PowerList.ContainsKey(InChannel))
            {
                foreach (var attribute in CurMess.InputModeList)
                {
                    // Splitting on '-' makes this an exact match on one key part, so channel "In1"
                    // does not match a key part "In10".
                    if (attribute.Key.Split(new char[] { '-' }).Contains(InChannel))
                    {
                        // Mode 0 is the source value that ResetButton treats as Mic or Line.
                        attribute.Value.InputMode.Mode = 0;
                        FrameBuild.UpdateAm(CurRow, attribute.Value);
                        break;
                    }
                }
                CurMess.PowerList[InChannel].PhantomPower.Line = 0;
                CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel = 0;
                // ResetButton runs before SetDefaultNG, but SetDefaultNG reads the just-stored
                // Line = 0 and level 0, which selects the Mic1 rule.
                ResetButton();
                if (hasNGSetting) SetDefaultNG(InChannel);
                // The power frame is sent after any noise-gate frames, with no mute wrap here.
                FrameBuild.UpdateAm(CurRow, CurMess.PowerList[InChannel]);
                MainWindow.UpdateGainControl();
            }
        }
        #endregion
        #region Line按键相关
        private void btnLine_Click(object sender, RoutedEventArgs e)
        {
            if (bwSensitivityLevel.IsBusy || bw48V.IsBusy)
                return;
            // Clicking Line when it is already selected changes nothing.
            if (btnLine.IsSelected)
                return;
            bool hasNGSetting = false;
            if (CurRow != null)
            {
                foreach (var attribute in CurMess.InputModeList)
                {
                    if (attribute.Key.Split(new char[] { '-' }).Contains(InChannel))
                    {
                        attribute.Value.InputMode.Mode = 0;
                        FrameBuild.UpdateAm(CurRow, attribute.Value);
                        break;
                    }
                }
                if (CurMess.AudioNoiseList.ContainsKey(InChannel))
                {
                    // Line also resets the noise-mux record's mode to 0, matching the check in
                    // ResetButton.
                    CurMess.AudioNoiseList[InChannel].InputMode.Mode = 0;
                    FrameBuild.UpdateAm(CurRow, CurMess.AudioNoiseList[InChannel]);
                }
                if (CurMess.PowerList.ContainsKey(InChannel))
                {
                    // Evaluated before Line is stored: defaults apply when Mic is enabled, a
                    // sensitivity list exists, and the channel is not already Line or its stored
                    // level differs from the list's index.
                    if (btnMic.IsEnabled && lstSensitivityLevel.Items.Count > 0
                        && (CurMess.PowerList[InChannel].PhantomPower.Line != 1
                        || !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == lstSensitivityLevel.SelectedIndex))
                        )
                        hasNGSetting = true;
                    // A shorter mute wrap than the 48V path, with 50 ms pauses. It is skipped when
                    // the channel is already muted.
                    var t = CurMess.GainList[InChannel].Gain.Mute;
                    if (t == 0)
                    {
                        CurMess.GainList[InChannel].Gain.Mute = 1;
                        FrameBuild.UpdateAm(CurRow, CurMess.GainList[InChannel]);
                        Thread.Sleep(50);
                    }
                    CurMess.PowerList[InChannel].PhantomPower.Line = 1;
                    CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel = 0;
                    // Switching to Line also stores Power = 0 and level 0 in the same frame.
                    CurMess.PowerList[InChannel].PhantomPower.Power = 0;
                    // Called after Line = 1 is stored, so SetDefaultNG matches the Line rule.
                    if (hasNGSetting) SetDefaultNG(InChannel);
                    FrameBuild.UpdateAm(CurRow, CurMess.PowerList[InChannel]);
                    
                    if (t == 0)
                    {
                        Thread.Sleep(50);
                        CurMess.GainList[InChannel].Gain.Mute = t;
                        FrameBuild.UpdateAm(CurRow, CurMess.GainList[InChannel]);
                    }
                }
            }
            // Runs even without a current row; ResetButton itself does nothing in that case.
            ResetButton();
            MainWindow.UpdateGainControl();
        }        
    #endregion

        /// <summary>
        /// 按输入模式设置默认NG参数
        /// </summary>
        /// <param name="InChannel"></param>
        private void SetDefaultNG(string InChannel)
        {
            // Applies the first enabled MicNG rule that matches the channel's stored mode. Line
            // matches when Line = 1. Mic1 matches when Line = 0 and the level is 0. Mic2 matches
            // when Line = 0 and the level is 1. With any other level, or with no enabled match,
            // nothing is sent. The parameter hides the InChannel property.
            if (CSysMess.SystemSet.MicNG != null && CSysMess.SystemSet.MicNG.Count > 0)
            {
                bool micNG = false;
                float thrd = 0f;
                uint attach = 0;
                foreach (var mr in CSysMess.SystemSet.MicNG)
                {
                    if (mr.OnSwitch == false)
                    {
                        continue;
                    }
                    if (mr.MicMode == MicNoiseGateMode.Line && CurMess.PowerList[InChannel].PhantomPower.Line == 1)
                    {
                        micNG = true;
                    }
                    else if (mr.MicMode == MicNoiseGateMode.Mic1 && CurMess.PowerList[InChannel].PhantomPower.Line == 0
                                 && CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == 0)
                    {
                        micNG = true;
                    }
                    else if (mr.MicMode == MicNoiseGateMode.Mic2 && CurMess.PowerList[InChannel].PhantomPower.Line == 0
                         && CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == 1)
                    {
                        micNG = true;
                    }
                    // micNG is only set right before the break, so the first match wins and later
                    // rules are not read.
                    if (micNG)
                    {
                        thrd = mr.Thrd;
                        attach = mr.Attack;
                        break;
                    }
                }
                if (micNG)
                {
                    // Writes the rule's threshold and attack, sends the noise-gate frame, then
                    // sets bypass to 0 and sends that too. Finally the noise-gate form is
                    // refreshed so it shows the new values.
                    CurMess.NoiseGateList[InChannel].RmsDrc.Thrd = thrd;
                    CurMess.NoiseGateList[InChannel].RmsDrc.Attack = attach;
                    FrameBuild.BuildFrame(CurRow, CurMess.NoiseGateList[InChannel], CFunIndex.CF_NOISEGATE, false);
                    CurMess.NgBypassList[InChannel].Bypass.BpValue = 0;
                    FrameBuild.BuildFrame(CurRow, CurMess.NgBypassList[InChannel], CFunIndex.CF_NOISEGATE, false);

                    MainWindow.Form.frmNoiseGate.UpdateRmsDrc();
                }
            }
        }
        /// <summary>
        /// dante按钮单击
        /// </summary>
        /// <param name="sender">按钮控件</param>
        /// <param name="e">参数</param>
        private void btnDante_Click(object sender, RoutedEventArgs e)
        {
            if(CurRow!=null)
            {
                foreach (var attribute in CurMess.InputModeList)
                {
                    if (attribute.Key.Contains(InChannel))
                    {
                        // Dante is applied only when a Dante code is known and the channel is
                        // listed in DanteChannel or the key mentions In0 to In3. Otherwise the
                        // loop goes on to the next matching key.
                        if (danteNum != -1 && (DanteChannel.Contains(InChannel) || (attribute.Key.Contains("In0") || attribute.Key.Contains("In2") || attribute.Key.Contains("In1") || attribute.Key.Contains("In3"))))
                        {
                            // Writes the Dante code parsed from IN_MODE as this channel's input
                            // mode.
                            attribute.Value.InputMode.Mode = Convert.ToUInt32(danteNum);
                            FrameBuild.UpdateAm(CurRow, attribute.Value);

                            if (CurMess.PowerList.ContainsKey(InChannel))
                            {
                                // A Dante source forces Line = 1 and Power = 0 on the channel's
                                // power record, if it has one.
                                CurMess.PowerList[InChannel].PhantomPower.Line = 1;
                                CurMess.PowerList[InChannel].PhantomPower.Power = 0;
                                FrameBuild.UpdateAm(CurRow, CurMess.PowerList[InChannel]);
                            }
                            ResetButton();
                            MainWindow.UpdateGainControl();
                            break;
                        }
                    }
                }
            }
        }
        //Test按键
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if(CurRow!=null)
            {
                // Each interface opens its own modal test-signal dialog; any other interface does
                // nothing.
                if(CSysMess.CurInterface==DevInterface.DAP2)
                {
                    FrmTestSignal_DAP frmTestSignal = new FrmTestSignal_DAP();
                    frmTestSignal.SourceSelectedChanged += (s1, e1) =>
                    {
                        // Every source change made in the dialog redraws this form and refreshes
                        // the device while the dialog is still open.
                        ResetButton();
                        MainWindow.UpdateDevice();
                    };
                    frmTestSignal.ShowDialog();
                }
                else if (CSysMess.CurInterface == DevInterface.DAP)
                {
                    FrmTestSignal frmTestSignal = new FrmTestSignal();
                    frmTestSignal.SourceSelectedChanged += (s1, e1) =>
                    {
                        ResetButton();
                        MainWindow.UpdateDevice();
                    };
                    frmTestSignal.ShowDialog();
                }
            }
        }
        //静音控制
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow!=null && CurMess != null)
            {
                // Passes the inverse of the current state. A selected button means Mute = 1, so 0
                // is passed; otherwise 1 is passed. ResetButton then redraws from the stored
                // value.
                WpfApp.Control.GainControl.UpdateGainValue(InChannel, "In", "Mute", (byte)(btnMute.IsSelected? 0 : 1));
                ResetButton();
                MainWindow.Form.UpdateGain();                
            }
        }
        private void btnPhase_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null && CurMess != null)
            {
                // A selected button means Phase = 0, so 1 is passed; otherwise 0 is passed.
                WpfApp.Control.GainControl.UpdateGainValue(InChannel, "In", "Phase", (byte)(btnPhase.IsSelected ? 1 : 0));
                ResetButton();
                MainWindow.Form.UpdateGain();
            }
        }
        #region 敏感度参数白粉选择控件 相关
        private void BwSensitivityLevel_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the worker. It refreshes the device and reopens the
            // selectors only when the channel is not in Line mode.
            MainWindow.UpdateDevice();
            if (CurMess.PowerList[InChannel].PhantomPower.Line == 1)
            {
                lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = false;
            }
            else
            {
                lstSensitivityLevel.IsHitTestVisible = cboSensitivityLevel.IsHitTestVisible = true;
            }
        }
        /// <summary>
        /// 线程中对白/粉指示而发送机台帧数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BwSensitivityLevel_DoWork(object sender, DoWorkEventArgs e)
        {
            // The target channel is fixed by the worker argument. The send sequence matches the
            // 48V one: mute if unmuted, wait 500 ms, send power, wait 500 ms, restore the mute.
            string chan = e.Argument.ToString();
            byte mute = CurMess.GainList[chan].Gain.Mute;
            if (mute == 0)
            {
                CurMess.GainList[chan].Gain.Mute = 1;
                FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
                Thread.Sleep(500);
            }
            FrameBuild.UpdateAm(CurRow, CurMess.PowerList[chan]);
            if (mute == 0)
            {
                Thread.Sleep(500);
                CurMess.GainList[chan].Gain.Mute = mute;
                FrameBuild.UpdateAm(CurRow, CurMess.GainList[chan]);
            }
        }
        /// <summary>
        /// 更改白粉指示控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstSensitivityLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while a send is still running are dropped, which also keeps
            // RunWorkerAsync from being called on a busy worker.
            if (bwSensitivityLevel.IsBusy)
                return;
            // An index of -1 occurs when the items are cleared, for example when ItemsSource is
            // set to null.
            if (lstSensitivityLevel.SelectedIndex == -1)
                return;
            bool hasNGSetting = false;

            // Computed before the new level is stored: defaults apply when Line is enabled and the
            // channel is either not in Line mode or its stored level differs from the new index.
            if (btnLine.IsEnabled && lstSensitivityLevel.Items.Count > 0
                && (CurMess.PowerList[InChannel].PhantomPower.Line != 1
                || !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == lstSensitivityLevel.SelectedIndex))
                )
                hasNGSetting = true;
            //判断内存中的白粉值是否一致
            if (CurRow != null && CurMess.PowerList.ContainsKey(InChannel) && !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == Convert.ToUInt16(lstSensitivityLevel.SelectedIndex)))
            {
                // Stored before SetDefaultNG, so Mic1 or Mic2 is chosen from the new level, for
                // example index 1 selects Mic2.
                CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel = Convert.ToUInt16(lstSensitivityLevel.SelectedIndex);
                if (hasNGSetting) SetDefaultNG(InChannel);
                bwSensitivityLevel.RunWorkerAsync(InChannel);
            }
        }

        private void cboSensitivityLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same logic as the list-box handler. Both controls share one item array, and
            // ResetButton keeps their indexes equal.
            if (bwSensitivityLevel.IsBusy)
                return;
            if (cboSensitivityLevel.SelectedIndex == -1)
                return;
            bool hasNGSetting = false;
            if (btnLine.IsEnabled && cboSensitivityLevel.Items.Count > 0
                && (CurMess.PowerList[InChannel].PhantomPower.Line != 1
                || !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == cboSensitivityLevel.SelectedIndex))
                )
                hasNGSetting = true;
            if (CurRow != null && CurMess.PowerList.ContainsKey(InChannel) && !(CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel == Convert.ToUInt16(cboSensitivityLevel.SelectedIndex)))
            {
                CurMess.PowerList[InChannel].PhantomPower.SensitivityLevel = Convert.ToUInt16(cboSensitivityLevel.SelectedIndex);
                if (hasNGSetting) SetDefaultNG(InChannel);
                bwSensitivityLevel.RunWorkerAsync(InChannel);
            }
        }
        #endregion

        private void btnMic_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Mic selected widens the input form to 250 and opens column 1 of grdMain as a 2-pixel
            // gap and column 2 at 1.5 star. Otherwise the form is 167 wide and both columns
            // collapse to zero. The width is set through MainWindow.Form.frmInput, not through
            // this.
            if (btnMic.IsSelected)
            {
                MainWindow.Form.frmInput.Width = 250;
                grdMain.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Pixel);
                grdMain.ColumnDefinitions[2].Width = new GridLength(1.5, GridUnitType.Star);
            } else {
                MainWindow.Form.frmInput.Width = 167;
                grdMain.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Star);
                grdMain.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
            }
        }
    }
}

/*
 * Edits the parametric EQ bands and the high- and low-pass filters of one input or output channel
 * of the current device, draws them on an equalizer graph and hands each change to
 * FrameBuild.UpdateAm. OnDeviceChanged builds the page from the device's parameter definitions
 * (ranges, type lists, one button per band), and the channel-change overrides rebind it when the
 * shared channel selection moves. InitiEq loads every channel's filters into the graph, and
 * ResetButton brings the side panel and buttons in line with the model. Each edit follows the same
 * path: write the value into CurMess, redraw, then UpdateEQ, UpdateHPF or UpdateLPF copy it to
 * linked channels and networked devices and retake the old-value snapshots through ResetEQ. Which
 * channel curves are overlaid is stored per edited channel in a static map that all instances
 * share.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Data;
using AppControl;
using DevOperate;
using WpfApp.Control;
using WpfApp.Operation;
using MyComboBox = WpfApp.Control.MyComboBox;
using MyEqualizer = WpfApp.Control.MyEqualizer;


namespace WpfApp.Form
{
    public partial class FrmEQ : FrmBase
    {
        #region 变量
        /// <summary>
        /// Each template part is looked up by name on first use and cached in the matching
        /// underscore field. The lookup needs the template applied, which the constructor forces. A
        /// missing or differently typed part leaves the cache null, so the lookup is retried on
        /// every later access.
        /// </summary>
        MyGrid myGrid
        {
            get
            {
                if (this._myGrid == null) this._myGrid = this.Template.FindName("myGrid", this) as MyGrid;
                return this._myGrid;
            }
        }
        Grid grdChannel
        {
            get
            {
                if (this._grdChannel == null) this._grdChannel = this.Template.FindName("grdChannel", this) as Grid;
                return this._grdChannel;
            }
        }
        Grid gridPeq
        {
            get
            {
                if (this._gridPeq == null) this._gridPeq = this.Template.FindName("gridPeq", this) as Grid;
                return this._gridPeq;
            }
        }
        NumberTextBox txtLPF
        {
            get
            {
                if (this._txtLPF == null) this._txtLPF = this.Template.FindName("txtLPF", this) as NumberTextBox;
                return this._txtLPF;
            }
        }
        NumberTextBox txtHPF
        {
            get
            {
                if (this._txtHPF == null) this._txtHPF = this.Template.FindName("txtHPF", this) as NumberTextBox;
                return this._txtHPF;
            }
        }
        NumberTextBox txtFreq
        {
            get
            {
                if (this._txtFreq == null) this._txtFreq = this.Template.FindName("txtFreq", this) as NumberTextBox;
                return this._txtFreq;
            }
        }
        NumberTextBox txtQ
        {
            get
            {
                if (this._txtQ == null) this._txtQ = this.Template.FindName("txtQ", this) as NumberTextBox;
                return this._txtQ;
            }
        }
        NumberTextBox txtGain
        {
            get
            {
                if (this._txtGain == null) this._txtGain = this.Template.FindName("txtGain", this) as NumberTextBox;
                return this._txtGain;
            }
        }
        TextBlock txtChannel
        {
            get
            {
                if (this._txtChannel == null) this._txtChannel = this.Template.FindName("txtChannel", this) as TextBlock;
                return this._txtChannel;
            }
        }
        TextBlock lblLPF
        {
            get
            {
                if (this._lblLPF == null) this._lblLPF = this.Template.FindName("lblLPF", this) as TextBlock;
                return this._lblLPF;
            }
        }
        TextBlock lblHPF
        {
            get
            {
                if (this._lblHPF == null) this._lblHPF = this.Template.FindName("lblHPF", this) as TextBlock;
                return this._lblHPF;
            }
        }
        TextBlock EQName
        {
            get
            {
                if (this._EQName == null) this._EQName = this.Template.FindName("EQName", this) as TextBlock;
                return this._EQName;
            }
        }
        SelectableButton btnHidden
        {
            get
            {
                if (this._btnHidden == null) this._btnHidden = this.Template.FindName("btnHidden", this) as SelectableButton;
                return this._btnHidden;
            }
        }
        SelectableButton btnHPInfo
        {
            get
            {
                if (this._btnHPInfo == null) this._btnHPInfo = this.Template.FindName("btnHPInfo", this) as SelectableButton;
                return this._btnHPInfo;
            }
        }
        SelectableButton btnLPInfo
        {
            get
            {
                if (this._btnLPInfo == null) this._btnLPInfo = this.Template.FindName("btnLPInfo", this) as SelectableButton;
                return this._btnLPInfo;
            }
        }
        SelectableButton btnHP
        {
            get
            {
                if (this._btnHP == null) this._btnHP = this.Template.FindName("btnHP", this) as SelectableButton;
                return this._btnHP;
            }
        }
        SelectableButton btnLP
        {
            get
            {
                if (this._btnLP == null) this._btnLP = this.Template.FindName("btnLP", this) as SelectableButton;
                return this._btnLP;
            }
        }
        SelectableButton btnOnOff
        {
            get
            {
                if (this._btnOnOff == null) this._btnOnOff = this.Template.FindName("btnOnOff", this) as SelectableButton;
                return this._btnOnOff;
            }
        }
        SelectableButton btnBypass
        {
            get
            {
                if (this._btnBypass == null) this._btnBypass = this.Template.FindName("btnBypass", this) as SelectableButton;
                return this._btnBypass;
            }
        }
        SelectableButton btnCopy
        {
            get
            {
                if (this._btnCopy == null) this._btnCopy = this.Template.FindName("btnCopy", this) as SelectableButton;
                return this._btnCopy;
            }
        }
        SelectableButton btnPaste
        {
            get
            {
                if (this._btnPaste == null) this._btnPaste = this.Template.FindName("btnPaste", this) as SelectableButton;
                return this._btnPaste;
            }
        }
        SelectableButton btnPhase
        {
            get
            {
                if (this._btnPhase == null) this._btnPhase = this.Template.FindName("btnPhase", this) as SelectableButton;
                return this._btnPhase;
            }
        }
        SelectableButton btnView
        {
            get
            {
                if (this._btnView == null) this._btnView = this.Template.FindName("btnView", this) as SelectableButton;
                return this._btnView;
            }
        }
        SelectableButton btnPresent
        {
            get
            {
                if (this._btnPresent == null) this._btnPresent = this.Template.FindName("btnPresent", this) as SelectableButton;
                return this._btnPresent;
            }
        }
        SelectableButton btnReset
        {
            get
            {
                if (this._btnReset == null) this._btnReset = this.Template.FindName("btnReset", this) as SelectableButton;
                return this._btnReset;
            }
        }
        StackPanel stackEQ
        {
            get
            {
                if (this._stackEQ == null) this._stackEQ = this.Template.FindName("stackEQ", this) as StackPanel;
                return this._stackEQ;
            }
        }
        /// <summary>
        /// Wrapper control from WpfApp.Control; SetEQ, SetHlpf and Redraw are called on it, while
        /// the Eq property exposes the AppControl.MyEqualizer inside it.
        /// </summary>
        MyEqualizer myEq
        {
            get
            {
                if (this._myEq == null) this._myEq = this.Template.FindName("myEq", this) as MyEqualizer;
                return this._myEq;
            }
        }
        MyScrollViewer svEQ
        {
            get
            {
                if (this._svEQ == null) this._svEQ = this.Template.FindName("svEQ", this) as MyScrollViewer;
                return this._svEQ;
            }
        }
        /// <summary>
        /// comLPF and comHPF get identical name lists from SetComboItems, built as separate item
        /// objects.
        /// </summary>
        MyComboBox comLPF
        {
            get
            {
                if (this._comLPF == null) this._comLPF = this.Template.FindName("comLPF", this) as MyComboBox;
                return this._comLPF;
            }
        }
        MyComboBox comHPF
        {
            get
            {
                if (this._comHPF == null) this._comHPF = this.Template.FindName("comHPF", this) as MyComboBox;
                return this._comHPF;
            }
        }
        /// <summary>
        /// Item i of this combo carries Tag i, which is the Peq.Type byte for that type name.
        /// </summary>
        MyComboBox comEQType
        {
            get
            {
                if (this._comEQType == null) this._comEQType = this.Template.FindName("comEQType", this) as MyComboBox;
                return this._comEQType;
            }
        }
        /// <summary>
        /// Fixed Q choices; its selection handler acts only while the combo is visible.
        /// </summary>
        MyComboBox comQ
        {
            get
            {
                if (this._comQ == null) this._comQ = this.Template.FindName("comQ", this) as MyComboBox;
                return this._comQ;
            }
        }
        private Grid _gridPeq = null;
        private Grid _grdChannel = null;
        private NumberTextBox _txtLPF = null;
        private NumberTextBox _txtHPF = null;
        private NumberTextBox _txtFreq = null;
        private NumberTextBox _txtQ = null;
        private NumberTextBox _txtGain = null;
        private TextBlock _lblLPF = null;
        private TextBlock _lblHPF = null;
        private TextBlock _EQName = null;
        private TextBlock _txtChannel = null;
        private SelectableButton _btnHidden = null;
        private SelectableButton _btnHP = null;
        private SelectableButton _btnLP = null;
        private SelectableButton _btnHPInfo = null;
        private SelectableButton _btnLPInfo = null;
        private SelectableButton _btnOnOff = null;
        private SelectableButton _btnPhase = null;
        private SelectableButton _btnCopy = null;
        private SelectableButton _btnPaste = null;
        private SelectableButton _btnView = null;
        private SelectableButton _btnBypass = null;
        private SelectableButton _btnPresent = null;
        private SelectableButton _btnReset = null;
        private StackPanel _stackEQ = null;
        private MyEqualizer _myEq = null;
        private MyScrollViewer _svEQ = null;
        private MyComboBox _comLPF = null;
        private MyComboBox _comHPF = null;
        private MyComboBox _comEQType = null;
        private MyComboBox _comQ = null;
        private MyGrid _myGrid = null;
        /// <summary>
        /// Raised with this form as argument when myGrid raises its own PopWindow.
        /// </summary>
        public event Action<FrmEQ> PopWindow = null;
        #endregion
        /// <summary>
        /// Parameter ranges for the current channel type, filled by GetMaxMinValues from the
        /// device's definitions; a range stays 0 until a definition for it is found. The arrow-key
        /// handlers clamp with them, and UpdateEQ, UpdateHPF and UpdateLPF clamp values copied to
        /// networked devices with them.
        /// </summary>
        float maxGain = 0f;
        float maxQ = 0f;
        uint maxFc = 0;
        uint maxHpfFc = 0;
        uint maxLpfFc = 0;
        float minGain = 0f;
        float minQ = 0f;
        uint minFc = 0;
        uint minHpfFc = 0;
        uint minLpfFc = 0;

        /// <summary>
        /// Channel keys are the type prefix plus a channel button's Tag, e.g. "In" + "0" gives the
        /// default "In0". In the name lookups any ChannelType other than "In" is treated as output.
        /// </summary>
        public static readonly DependencyProperty ChannelTypeProperty = ControlExtend.RegisterProperty("ChannelType", typeof(string), typeof(FrmEQ), "In");
        public static readonly DependencyProperty ChannelProperty = ControlExtend.RegisterProperty("Channel", typeof(string), typeof(FrmEQ), "In0");
        #region
        /// <summary>
        /// One EQButton per band of the edited channel, in band order, matching stackEQ's children;
        /// ResetButtonText indexes it with the same band index used in PeqList.
        /// </summary>
        List<EQButton> EQButtonList = new List<EQButton>();
        /// <summary>
        /// 记录了所有画笔颜色
        /// </summary>
        List<SolidColorBrush> brushList = new List<SolidColorBrush>();
        /// <summary>
        /// Both brush lists are indexed by Peq.Type. SetComboItems fills them in PEQ type-list
        /// order and adds an entry even when no resource exists, so later positions stay aligned;
        /// the selected list falls back to the normal brush.
        /// </summary>
        List<SolidColorBrush> selectedBrushList = new List<SolidColorBrush>();

        #endregion
        /// <summary>
        /// _HPFIdNames maps a filter Type byte to its shortened name for the LP/HP info buttons,
        /// and _HPFIdIndex maps it to a combo position. SetComboItems keys both by list position,
        /// so type i maps to position i.
        /// </summary>
        private Dictionary<byte, string> _HPFIdNames = new Dictionary<byte, string>();
        private Dictionary<byte, int> _HPFIdIndex = new Dictionary<byte, int>();
        #region
        /// <summary>
        /// Copies of the edited channel's bands and filters, retaken by ResetEQ after each send;
        /// the Update methods read them as the values before the edit. oldHpf and oldLpf keep their
        /// earlier contents when the channel has no such filter.
        /// </summary>
        DevOperate.Peq[] oldEQ = null;
        DevOperate.Hlpf oldHpf = null;
        DevOperate.Hlpf oldLpf = null;

        /// <summary>
        /// For each edited channel key, which channel keys have their curves shown. Being static,
        /// it is shared by every instance; In and Out entries stay apart through their key
        /// prefixes. SelectableButton_IsSelectedChanged writes it and ResetChannelButton reads it.
        /// </summary>
        private static Dictionary<string, Dictionary<string, bool>> VisibleMap = new Dictionary<string, Dictionary<string, bool>>();

        #endregion
        #region Properties
        /// <summary>
        /// Inner graph of myEq; curves, selected band, visibility and phase display are set on it.
        /// </summary>
        public AppControl.MyEqualizer Eq
        {
            get { return this.myEq.Eq; }
        }
        /// <summary>
        /// True while ResetChannelButton sets button selection in code, so that
        /// SelectableButton_IsSelectedChanged ignores the intermediate states.
        /// </summary>
        bool initing = false;
        public string Channel
        {
            get { return (string)this.GetValue(ChannelProperty); }
            set { this.SetValue(ChannelProperty, value); }
        }
        public string ChannelType
        {
            get { return (string)this.GetValue(ChannelTypeProperty); }
            set { this.SetValue(ChannelTypeProperty, value); }
        }
        #endregion

        /// <summary>
        /// ApplyTemplate must run before any template-part property is read, because Eq goes
        /// through myEq, which FindName can only return once the template is applied.
        /// </summary>
        public FrmEQ()
        {
            InitializeComponent();
            this.ApplyTemplate();
            // Three graph events come back into this form: a new selected band, a dragged band
            // point and a dragged filter corner.
            this.Eq.EqItemChanged += new Action<EqItem>(Eq_EqItemChanged);
            this.Eq.PeqMoved += new EventHandler(Eq_PeqMoved);
            this.Eq.HlpMoved += new EventHandler(Eq_HlpMoved);
            this.myGrid.PopWindow += () =>
            {
                if (this.PopWindow != null) this.PopWindow(this);
            };
            // Static event on MainWindow; whenever device info arrives with a non-null message,
            // the channel buttons' labels and visibility are refreshed.
            MainWindow.UpdateDeviceInfo += delegate(string guid, DataRow dr, DevMess dm)
            {
                if (dm == null) return;
                ResetChannelButton();
            };
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(FrmEQ_IsVisibleChanged);
        }

        void FrmEQ_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the page is no longer shown, the home page thumbnails of every channel are
            // refreshed so they reflect edits made here.
            if (this.Visibility != Visibility.Visible)
                ResetEQSmallPic();
        }

        void Eq_HlpMoved(object sender, EventArgs e)
        {
            // The drag has already changed the model. The text boxes are unbound and rebound so
            // they show the new frequency, and the filter is sent whole (empty parameter) against
            // the snapshot.
            if (CurRow != null)
            {
                this.txtLPF.DataContext = null;
                this.txtHPF.DataContext = null;
                if (this.CurMess.LpfList.ContainsKey(this.Channel))
                    this.txtLPF.DataContext = this.CurMess.LpfList[this.Channel].Hlpf;
                if (this.CurMess.HpfList.ContainsKey(this.Channel))
                    this.txtHPF.DataContext = this.CurMess.HpfList[this.Channel].Hlpf;
                // HorL tells which corner was dragged: "H" means high-pass and anything else is
                // handled as low-pass.
                if (Eq.SelectedHlpItem.HorL == "H")
                    UpdateHPF(this.oldHpf, "");
                else
                    UpdateLPF(this.oldLpf, "");
                ResetButtonText();
            }
        }
        /// <summary>
        /// Rewrites the LP/HP info buttons and every band button from the model. For example, an
        /// LPF at Fc 20000 with a known Type shows "20000" above its shortened name, and a band at
        /// 1000 with gain -3.5 shows "1000" above "-3.50". It needs one EQButton per band and
        /// brushList entries for every Type value in use.
        /// </summary>
        private void ResetButtonText()
        {
            if (this.CurMess.LpfList.ContainsKey(this.Channel))
            {
                string str = "";
                str = this.CurMess.LpfList[this.Channel].Hlpf.Fc + "\r\n";
                if (this._HPFIdNames.ContainsKey(this.CurMess.LpfList[this.Channel].Hlpf.Type))
                    str += this._HPFIdNames[this.CurMess.LpfList[this.Channel].Hlpf.Type];
                btnLPInfo.Text = str;
            }
            if (this.CurMess.HpfList.ContainsKey(this.Channel))
            {
                string str = "";
                str = this.CurMess.HpfList[this.Channel].Hlpf.Fc + "\r\n";
                if (this._HPFIdNames.ContainsKey(this.CurMess.HpfList[this.Channel].Hlpf.Type))
                    str += this._HPFIdNames[this.CurMess.HpfList[this.Channel].Hlpf.Type];
                btnHPInfo.Text = str;
            }
            for (int i = 0; i < this.EQButtonList.Count; i++)
            {
                SelectableButton btn = this.EQButtonList[i].Btn as SelectableButton;
                TextBlock txtBlock = this.EQButtonList[i].Txt as TextBlock;

                // Scrolls the strip so the selected band's button sits at the left edge; GetOffset
                // gives the button's position inside stackEQ.
                if (Eq.CurrEqIndex == i)
                {
                    Vector vt = VisualTreeHelper.GetOffset(this.EQButtonList[i]);
                    svEQ.ScrollToHorizontalOffset(vt.X);
                }

                btn.IsSelected = Eq.CurrEqIndex == i;

                string txt = "";
                txt = this.CurMess.PeqList[this.Channel][i].Peq.Fc + "\r\n";
                txt += string.Format("{0:f2}", this.CurMess.PeqList[this.Channel][i].Peq.Gain);
                // The colour follows the band type: Type is the position in the PEQ type list,
                // which is also the index into both brush lists.
                btn.Foreground = this.brushList[(int)this.CurMess.PeqList[this.Channel][i].Peq.Type];
                btn.SelectedForeground = this.selectedBrushList[(int)this.CurMess.PeqList[this.Channel][i].Peq.Type];
                btn.Text = txt;
                // Band numbers are shown starting at 1.
                txtBlock.Text = (i + 1).ToString();
            }
        }
        void Eq_PeqMoved(object sender, EventArgs e)
        {
            if (CurRow != null)
            {
                // The graph's current item identifies the dragged band. gridPeq is rebound to it,
                // and the whole band is sent (empty parameter) so that every field the drag
                // changed goes out together.
                int index = Eq.CurrEqItem.EqIndex;
                gridPeq.DataContext = CurMess.PeqList[this.Channel][index].Peq;
                this.UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[index], "", index);
                ResetButtonText();
            }
        }
        /// <summary>
        /// Rebuilds the page for a newly selected device. Only the NetSACN and FatSAP interfaces
        /// with a non-null row go further. The steps below run in this order because each later
        /// step reads what the earlier ones build.
        /// </summary>
        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);
            if (CSysMess.CurInterface != DevInterface.NetSACN && CSysMess.CurInterface != DevInterface.FatSAP) return;
            if (dr == null) return;
            // The form follows FrmBase's shared input or output channel, depending on its own
            // type.
            this.Channel = this.ChannelType == "In" ? FrmBase.InChannel : FrmBase.OutChannel;
            this.myEq.Channel = this.Channel;

            // Only the edited channel's curve starts visible. CurChannel takes the first name key,
            // so First() would throw on a device with no channel names.
            Dictionary<string, bool> visible = new Dictionary<string, bool>();
            Dictionary<string, string> channelNames = this.ChannelType == "In" ? mess.InputNames : mess.OutputNames;
            foreach (KeyValuePair<string, string> kv in channelNames)
            {
                visible[kv.Key] = kv.Key == this.Channel;
            }
            Eq.VisibleList = visible; Eq.CurChannel = visible.First().Key;

            // Each curve gets the selected background colour of its channel button, keyed like
            // channels, e.g. "Out" + "2" gives "Out2". The selected background must be a
            // SolidColorBrush for this cast to work.
            Dictionary<string, System.Drawing.Color> lineColors = new Dictionary<string, System.Drawing.Color>();
            foreach (object o in this.grdChannel.Children)
            {
                var cb = o as SelectableButton;
                if (cb != null)
                {
                    string key = this.ChannelType + cb.Tag.ToString();
                    var color = cb.SelectedBackground as SolidColorBrush;
                    lineColors[key] = System.Drawing.Color.FromArgb(color.Color.R, color.Color.G, color.Color.B);
                }
            }
            Eq.LineColorList = lineColors;
            Eq.CallSizeChanged();

            // Ranges are read before any binding so the number boxes already carry their Step,
            // MaxValue and MinValue.
            GetMaxMinValues();

            this.stackEQ.Children.Clear();
            this.EQButtonList.Clear();
            // One button per band of the edited channel; its Tag holds the band index that
            // BtnEQ_Click reads back.
            for (int i = 0; i < this.CurMess.PeqList[this.Channel].Length; i++)
            {
                EQButton button = new EQButton();
                this.stackEQ.Children.Add(button);
                this.EQButtonList.Add(button);
                button.Btn.Click += new RoutedEventHandler(BtnEQ_Click);
                button.Btn.Tag = i;
            }

            // Setting DataContext to null before assigning forces the bindings to refresh even
            // when the same Hlpf object is assigned again. A channel without one of the filters
            // leaves that box unbound.
            this.txtLPF.DataContext = null;
            this.txtHPF.DataContext = null;
            if (this.CurMess.LpfList.ContainsKey(this.Channel))
                this.txtLPF.DataContext = this.CurMess.LpfList[this.Channel].Hlpf;
            if (this.CurMess.HpfList.ContainsKey(this.Channel))
                this.txtHPF.DataContext = this.CurMess.HpfList[this.Channel].Hlpf;
            // SetComboItems must come before Eq_EqItemChanged, because ResetButton and
            // ResetButtonText index brushList and _HPFIdIndex, which it fills.
            SetComboItems();
            Eq.AllVisible = true;
            InitiEq();
            // Runs the band-selection handler by hand so the side panel is filled even though no
            // selection event has fired yet.
            Eq_EqItemChanged(Eq.CurrEqItem);
            ResetChannelButton();
            this.ResetEQSmallPic();
        }

        /// <summary>
        /// Reads the row's "defobj" definitions for this channel type and stores the PEQ Gain, Fc
        /// and Q ranges and the HPF and LPF Fc ranges, copying step and limits onto the matching
        /// number boxes. Other parameter names are ignored. A parameter without a definition keeps
        /// its previous range, which is 0 on first use.
        /// </summary>
        private void GetMaxMinValues()
        {
            DataRow curRow = CurRow;
            DevOperate.DevMess mess = CurMess;
            List<ParamsDefine> defList = curRow["defobj"] as List<ParamsDefine>;
            List<ParamsDefine> peqList = defList.FindAll(d => d.module == "PEQ" && d.chntype == this.ChannelType);
            foreach (ParamsDefine peq in peqList)
            {
                switch (peq.parmname)
                {
                    case "Gain":
                        this.maxGain = DataOpr.ToFloat(peq.maxvalue);
                        this.minGain = DataOpr.ToFloat(peq.minvalue);
                        this.txtGain.Step = DataOpr.ToFloat(peq.step);
                        this.txtGain.MaxValue = this.maxGain;
                        this.txtGain.MinValue = this.minGain;
                        break;
                    case "Fc":
                        // Frequency ranges are held as whole numbers, converted with ToUint32.
                        this.maxFc = DataOpr.ToUint32(peq.maxvalue);
                        this.minFc = DataOpr.ToUint32(peq.minvalue);
                        this.txtFreq.Step = DataOpr.ToUint32(peq.step);
                        this.txtFreq.MaxValue = this.maxFc;
                        this.txtFreq.MinValue = this.minFc;
                        break;
                    case "Q":
                        this.maxQ = DataOpr.ToFloat(peq.maxvalue);
                        this.minQ = DataOpr.ToFloat(peq.minvalue);
                        this.txtQ.Step = DataOpr.ToFloat(peq.step);
                        this.txtQ.MaxValue = this.maxQ;
                        this.txtQ.MinValue = this.minQ;
                        break;
                }
            }

            List<ParamsDefine> hpfList = defList.FindAll(d => d.module == "HPF" && d.chntype == this.ChannelType);
            foreach (ParamsDefine hpf in hpfList)
            {
                switch (hpf.parmname)
                {
                    case "Fc":
                        this.maxHpfFc = DataOpr.ToUint32(hpf.maxvalue);
                        this.minHpfFc = DataOpr.ToUint32(hpf.minvalue);
                        this.txtHPF.Step = DataOpr.ToUint32(hpf.step);
                        this.txtHPF.MaxValue = this.maxHpfFc;
                        this.txtHPF.MinValue = this.minHpfFc;
                        break;
                }
            }
            List<ParamsDefine> lpfList = defList.FindAll(d => d.module == "LPF" && d.chntype == this.ChannelType);
            foreach (ParamsDefine lpf in lpfList)
            {
                switch (lpf.parmname)
                {
                    case "Fc":
                        this.maxLpfFc = DataOpr.ToUint32(lpf.maxvalue);
                        this.minLpfFc = DataOpr.ToUint32(lpf.minvalue);
                        this.txtLPF.Step = DataOpr.ToUint32(lpf.step);
                        this.txtLPF.MaxValue = this.maxLpfFc;
                        this.txtLPF.MinValue = this.minLpfFc;
                        break;
                }
            }
        }
        /// <summary>
        /// Fills the PEQ type combo and the two filter-type combos from the "fixedval" column of
        /// the row's "defdt" table. Each Select filter must match at least one row, since rows[0]
        /// is read without a check.
        /// </summary>
        private void SetComboItems()
        {
            DataTable dt = CurRow["defdt"] as DataTable;
            DataRow[] rows = dt.Select("module='PEQ' and chntype='" + this.ChannelType + "' and parmname='Type' ");
            string items = rows[0]["fixedval"].ToString();
            // The PEQ type list is comma separated; item i gets Tag i, which is the Type byte kept
            // in a Peq.
            string[] peqTypes = items.Split(',');

            this.comEQType.Items.Clear();
            brushList.Clear();
            selectedBrushList.Clear();
            for (int i = 0; i < peqTypes.Length; i++)
            {
                string pt = peqTypes[i];
                ComboBoxItem item = new ComboBoxItem();
                item.Background = new SolidColorBrush(Colors.Black);
                item.Foreground = new SolidColorBrush(Colors.White);
                item.Content = pt;
                // Colours come from the resources named "col" plus the type name and "colSelected"
                // plus the type name; when the normal one is missing, the item keeps white text.
                SolidColorBrush scb = TryFindResource("col" + pt) as SolidColorBrush;
                SolidColorBrush scb1 = TryFindResource("colSelected" + pt) as SolidColorBrush;
                if (scb != null)
                    item.Foreground = scb;
                brushList.Add(scb);
                selectedBrushList.Add(scb1 == null ? scb : scb1);
                item.Tag = i;
                this.comEQType.Items.Add(item);
            }

            var hpfRows = dt.Select("module='HPF' and chntype='" + this.ChannelType + "' and parmname='Type'");
            // The filter definition has two parts split by '|': comma-separated names first, then
            // comma-separated values that go to the graph as HpfTypeValueList.
            string[] hpfArr = hpfRows[0]["fixedval"].ToString().Split('|');
            string[] hpfTypes = hpfArr[0].Split(',');
            var types = CCommon.ArrStringToArrByte(hpfArr[1].Split(','), true);
            Eq.HpfTypeValueList = types;
            this._HPFIdNames.Clear();
            this._HPFIdIndex.Clear();
            comLPF.Items.Clear(); comHPF.Items.Clear();
            for (int i = 0; i < hpfTypes.Length; i++)
            {
                string pt = hpfTypes[i];
                // Names are shortened for the buttons and combos, e.g. "Butterworth 12dB" becomes
                // "BW 12".
                pt = pt.Replace("Butterworth", "BW").Replace("dB", "");
                pt = pt.Replace("Bessel", "BL").Replace("dB", "");
                pt = pt.Replace("Linkwitz", "LW").Replace("dB", "");
                // Both maps use list positions as keys, not the values from the second part, so a
                // Hlpf Type is matched by position.
                _HPFIdNames[(byte)i] = pt;
                _HPFIdIndex[(byte)i] = i;
                // Two items are created per name because one ComboBoxItem element can belong to
                // only one combo; both carry the same name and Tag.
                ComboBoxItem item = new ComboBoxItem();
                ComboBoxItem item1 = new ComboBoxItem();
                item.Background = item1.Background = new SolidColorBrush(Colors.Black);
                item.Foreground = item1.Foreground = new SolidColorBrush(Colors.White);
                item.Content = item1.Content = pt;
                item.Tag = item1.Tag = i;
                this.comLPF.Items.Add(item);
                this.comHPF.Items.Add(item1);
            }
        }

        #region 触发事件
        /// <summary>
        /// 点击了EQ
        /// </summary>
        private void BtnEQ_Click(object sender, RoutedEventArgs e)
        {
            // Only moves the graph's selection; updating the side panel is left to
            // Eq_EqItemChanged.
            SelectableButton btn = sender as SelectableButton;
            int index = (int)btn.Tag;
            this.Eq.CurrEqIndex = index;
        }
		/// <summary>
        /// 改变了页面输入通道
        /// </summary>
        protected override void OnInChannelChanged()
        {
            // Output forms ignore input channel changes. For input forms, Channel is set before
            // InitiEq and ResetButton because both index the model by it.
            base.OnInChannelChanged();
            if (this.ChannelType == "In")
            {
                this.Channel = FrmBase.InChannel;
                this.myEq.Channel = this.Channel;
                InitiEq();
                ResetButton();
                this.ResetChannelButton();
            }
        }
        /// <summary>
        /// Syncs the channel overlay buttons. Selection comes from VisibleMap for the edited
        /// channel, or on a first visit only the edited channel is selected. Buttons for channels
        /// the device lacks are collapsed, and labels take the device's channel names.
        /// </summary>
        public void ResetChannelButton()
        {
            // initing makes the per-button handler ignore each change; the single call at the end
            // records the final state into VisibleMap and redraws.
            this.initing = true;
            if (!VisibleMap.ContainsKey(this.Channel))
            {
                
                foreach (object obj in this.grdChannel.Children)
                {
                    SelectableButton button = obj as SelectableButton;
                    if (button != null)
                    {
                        string key = this.ChannelType + button.Tag.ToString();
                        button.IsSelected = key == this.Channel;
                        if (CurMess != null)
                        {
                            Dictionary<string, string> channelNames = this.ChannelType == "In" ? CurMess.InputNames : CurMess.OutputNames;
                            button.Visibility = channelNames.ContainsKey(key) ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                foreach (object obj in this.grdChannel.Children)
                {
                    SelectableButton button = obj as SelectableButton;
                    if (button != null)
                    {
                        string key = this.ChannelType + button.Tag.ToString();
                        // Indexing assumes VisibleMap holds every button key for this channel,
                        // which SelectableButton_IsSelectedChanged writes for all buttons at once.
                        button.IsSelected = VisibleMap[this.Channel][key];
                        if (CurMess != null)
                        {
                            Dictionary<string, string> channelNames = this.ChannelType == "In" ? CurMess.InputNames : CurMess.OutputNames;
                            button.Visibility = channelNames.ContainsKey(key) ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }
            // Labels come from CSysMess.CurMess; a key missing from its names leaves that button's
            // text as it was.
            DevMess mess = CSysMess.CurMess;
            if (mess != null)
            {
                foreach (object o in this.grdChannel.Children)
                {
                    SelectableButton cb = o as SelectableButton;
                    if (cb != null)
                    {
                        var names = this.ChannelType == "In" ? mess.InputNames : mess.OutputNames;
                        if (names.ContainsKey(this.ChannelType + cb.Tag))
                            cb.Text = names[this.ChannelType + cb.Tag];
                    }
                }
            }
            this.initing = false;
            SelectableButton_IsSelectedChanged(null, null);
        }

        /// <summary>
        /// 改变了页面输出通道
        /// </summary>
        protected override void OnOutChannelChanged()
        {
            // Output counterpart of OnInChannelChanged: only output forms react, and Channel is
            // set before the reload.
            base.OnOutChannelChanged();
            if (this.ChannelType == "Out")
            {
                this.Channel = FrmBase.OutChannel;
                this.myEq.Channel = this.Channel;
                InitiEq();
                ResetButton();
                this.ResetChannelButton();
            }
        }
        /// <summary>
        /// Pushes all filter data again so the graph redraws at its new size.
        /// </summary>
        private void myEq_RenderSizeChanged()
        {
            this.InitiEq();
        }
        /// <summary>
        /// 选中的EQ改变
        /// </summary>
        /// <param name="item"></param>
        private void Eq_EqItemChanged(EqItem item)
        {
            // gridPeq is cleared and then bound so the Fc, Q and gain fields show the selected
            // band. EQName uses the graph's CurrEqIndex starting at 1, e.g. index 2 shows "EQ 3".
            if (item != null && CurRow != null)
            {
                gridPeq.DataContext = null;
                gridPeq.DataContext = CurMess.PeqList[this.Channel][item.EqIndex].Peq;
                EQName.Text = "EQ " + (Eq.CurrEqIndex + 1);
                ResetButton();
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Loads every channel of this type into the graph, not just the edited one, so overlay
        /// curves can be drawn, then redraws. btnBypass ends up selected only if every band of the
        /// edited channel has Bypass 1. A ChannelType other than "In" or "Out" gives a band count
        /// of 0.
        /// </summary>
        public void InitiEq()
        {
            if (CurRow != null)
            {
                DevMess mess = CurMess;
                int peqCount = this.ChannelType == "In" ? mess.InPeqCount : (this.ChannelType == "Out" ? mess.OutPeqCount : 0);
                Dictionary<string, string> channelNames = this.ChannelType == "In" ? mess.InputNames : mess.OutputNames;
                Eq.CurChannel = this.Channel;
                Eq.PeqCount = peqCount;
                bool bypass = true;
                foreach (KeyValuePair<string, string> kv in channelNames)
                {
                    string key = kv.Key;
                    for (int i = 0; i < peqCount; i++)
                    {
                        // PeqList of each channel must hold at least peqCount bands, since every
                        // index up to peqCount is read.
                        myEq.SetEQ(key, i, mess.PeqList[key][i].Peq);
                        if (Channel == key)
                            bypass = bypass && mess.PeqList[key][i].Peq.Bypass == 1;
                    }
                    // The high-pass entry is read whenever a low-pass entry exists, so HpfList
                    // must contain every key that LpfList contains.
                    if (mess.LpfList.ContainsKey(key))
                    {
                        myEq.SetHlpf(key, "L", mess.LpfList[key].Hlpf);
                        myEq.SetHlpf(key, "H", mess.HpfList[key].Hlpf);
                    }

                }
                this.btnBypass.IsSelected = bypass;
                myEq.Redraw();
            }
        }
        /// <summary>
        /// Brings every side-panel control in line with the model for the edited channel and
        /// selected band, then retakes the snapshots through ResetEQ. Callers run it after each
        /// change so the next edit compares against the state just sent.
        /// </summary>
        private void ResetButton()
        {
            if (CurRow != null)
            {
                if (Eq.CurrEqItem != null)
                    btnOnOff.IsSelected = CurMess.PeqList[this.Channel][Eq.CurrEqItem.EqIndex].Peq.Bypass == 0;
                bool allbypass = true;
                // allbypass stays true only while every band has Bypass 1, e.g. bypass values 1,
                // 1, 0 give false.
                CurMess.PeqList[this.Channel].ToList().ForEach(d => allbypass = d.Peq.Bypass == 1 & allbypass);
                btnBypass.IsSelected = allbypass;
                btnView.IsSelected = Eq.AllVisible;
                if (CurMess.HpfList.ContainsKey(this.Channel))
                {
                    btnHPInfo.Visibility = btnHP.Visibility = lblHPF.Visibility = txtHPF.Visibility = Visibility.Visible;
                    btnHPInfo.IsSelected = btnHP.IsSelected = CurMess.HpfList[this.Channel].Hlpf.Bypass == 0;
                    if (_HPFIdIndex.ContainsKey(CurMess.HpfList[this.Channel].Hlpf.Type))
                        comHPF.SelectedIndex = _HPFIdIndex[CurMess.HpfList[this.Channel].Hlpf.Type];
                }
                else
                {
                    // Hidden rather than Collapsed, so the layout keeps the space when a channel
                    // has no high-pass filter.
                    btnHPInfo.Visibility = btnHP.Visibility = lblHPF.Visibility = txtHPF.Visibility = Visibility.Hidden;
                }
                if (CurMess.LpfList.ContainsKey(this.Channel))
                {
                    btnLPInfo.Visibility = btnLP.Visibility = lblLPF.Visibility = txtLPF.Visibility = Visibility.Visible;
                    btnLPInfo.IsSelected = btnLP.IsSelected = CurMess.LpfList[this.Channel].Hlpf.Bypass == 0;
                    // If this changes the selection, the selection handler sees the model's own
                    // type and sends nothing.
                    if (_HPFIdIndex.ContainsKey(CurMess.LpfList[this.Channel].Hlpf.Type))
                        comLPF.SelectedIndex = _HPFIdIndex[CurMess.LpfList[this.Channel].Hlpf.Type];
                }
                else
                {
                    btnLPInfo.Visibility = btnLP.Visibility = lblLPF.Visibility = txtLPF.Visibility = Visibility.Hidden;
                }
                Peq curPeq = CurMess.PeqList[this.Channel][Eq.CurrEqIndex].Peq;
                // comEQType's index equals the Type byte. comQ picks position 0 for Q 0.71 and
                // position 1 for Q 1; any other Q clears the selection (-1). The comparison is
                // exact, and it matches because comEQType_SelectionChanged stores exactly 0.71f.
                comEQType.SelectedIndex = (int)curPeq.Type;
                comQ.SelectedIndex = curPeq.Q == 0.71f ? 0 : (curPeq.Q == 1f ? 1 : -1);
                this.txtLPF.DataContext = null;
                this.txtHPF.DataContext = null;
                if (this.CurMess.LpfList.ContainsKey(this.Channel))
                    this.txtLPF.DataContext = this.CurMess.LpfList[this.Channel].Hlpf;
                if (this.CurMess.HpfList.ContainsKey(this.Channel))
                    this.txtHPF.DataContext = this.CurMess.HpfList[this.Channel].Hlpf;
                // The grid and title show the device's display name for the channel, not its key.
                if (this.ChannelType == "In")
                    myGrid.Channel = CurMess.InputNames[this.Channel];
                else
                    myGrid.Channel = CurMess.OutputNames[this.Channel];
                ResetButtonText();
                ResetEQ();
                txtChannel.Text = myGrid.Channel;
            }
        }
        /// <summary>
        /// Copies by Clone so later edits to the model leave the snapshot untouched; oldEQ is sized
        /// to the edited channel's band count.
        /// </summary>
        private void ResetEQ()
        {
            oldEQ = new Peq[CurMess.PeqList[this.Channel].Length];
            for (int i = 0; i < oldEQ.Length; i++)
                oldEQ[i] = CurMess.PeqList[this.Channel][i].Peq.Clone() as Peq;
            if (CurMess.HpfList.ContainsKey(this.Channel))
                oldHpf = CurMess.HpfList[this.Channel].Hlpf.Clone() as Hlpf;
            if (CurMess.LpfList.ContainsKey(this.Channel))
                oldLpf = CurMess.LpfList[this.Channel].Hlpf.Clone() as Hlpf;
        }
        //更新EQ 图片
        public void ResetEQSmallPic()
        {
            // Visits every channel key in PeqList, so CurMess must be set when this runs.
            foreach (KeyValuePair<string, DevOperate.ProPeq[]> kv in CurMess.PeqList)
            {
                string chan = kv.Key;
                MainWindow.Form.homePage.ResetEQ(chan);
            }
        }
        /// <summary>
        /// Toggles the selected band: selected sends Bypass 0 and cleared sends Bypass 1. The graph
        /// is redrawn before sending, the full reload follows, and UpdateGain on the main form runs
        /// last.
        /// </summary>
        private void btnOnOff_Click(object sender, RoutedEventArgs e)
        {
            if (this.Eq.CurrEqIndex != -1)
            {
                btnOnOff.IsSelected = !btnOnOff.IsSelected;
                this.CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Bypass = btnOnOff.IsSelected ? (byte)0 : (byte)1;
                myEq.SetEQ(this.Channel, this.Eq.CurrEqIndex, this.CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq);
                myEq.Redraw();

                // The snapshot still holds the Bypass from before the toggle; UpdateEQ reads it as
                // the old value before ResetEQ retakes it.
                UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Bypass", this.Eq.CurrEqIndex);
                this.InitiEq();
                this.ResetButton();
                MainWindow.Form.UpdateGain();
            }
        }
        /// <summary>
        /// Reads the band from the model, not from the box text, then sends Gain only; nothing
        /// happens without a selected band (-1).
        /// </summary>
        private void txtGainLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Eq.CurrEqIndex != -1)
            {
                DevMess mess = CurMess;
                myEq.SetEQ(this.Channel, this.Eq.CurrEqIndex, mess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq);
                myEq.Redraw();
                this.UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Gain", this.Eq.CurrEqIndex);
            }
        }
        /// <summary>
        /// Same steps as for gain, sending only Q.
        /// </summary>
        private void txtQLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Eq.CurrEqIndex != -1)
            {
                DevMess mess = CurMess;
                myEq.SetEQ(this.Channel, this.Eq.CurrEqIndex, mess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq);
                myEq.Redraw();
                this.UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Q", this.Eq.CurrEqIndex);
            }
        }
        /// <summary>
        /// Same steps as for gain, sending only Fc.
        /// </summary>
        private void txtFreqLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Eq.CurrEqIndex != -1)
            {
                DevMess mess = CurMess;
                myEq.SetEQ(this.Channel, this.Eq.CurrEqIndex, mess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq);
                myEq.Redraw();
                this.UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Fc", this.Eq.CurrEqIndex);
            }
        }
        /// <summary>
        /// Return makes the form focusable and focuses it, so the edited text box loses keyboard
        /// focus and its lost-focus handling sends the value.
        /// </summary>
        private void txtKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Focusable = true;
                this.Focus();
            }
        }
        private void btnPhase_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null)
            {
                // Toggles the phase curve and mirrors the new state on the button.
                Eq.ShowPhase = !Eq.ShowPhase;
                btnPhase.IsSelected = Eq.ShowPhase;
                myEq.Redraw();
            }
        }
        /// <summary>
        /// Opens the preset dialog modally; when it reports a loaded preset, the graph and panel
        /// are rebuilt from the model.
        /// </summary>
        private void btnPresent_Click(object sender, RoutedEventArgs e)
        {
            Form.SubForm.FrmEQPresent frm = new SubForm.FrmEQPresent(this.Channel);
            frm.LoadPresent += new EventHandler(delegate(object s1, EventArgs e1)
            {
                InitiEq();
                ResetButton();
            });
            frm.ShowDialog();
        }
        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null)
            {
                // Flips AllVisible; ResetButton then shows the new state on btnView.
                Eq.AllVisible = (Eq.AllVisible ? 0 : 1) != 0;
                InitiEq();
                ResetButton();
            }
        }
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // The clipboard key includes the channel type, e.g. "CopyInFilters_Out_" on an output
            // form, so input and output filters are stored apart.
            if (CurRow != null)
                AppCommon.CopyFilter("CopyInFilters_" + this.ChannelType + "_", CurRow, this.Channel);
        }
        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null)
            {
                // PrasteFilter's true result means filters were written into the row. Every band
                // is then redrawn and sent whole (empty parameter) against the snapshot taken
                // before the paste, and the side panel is rebound for the selected band.
                if (AppCommon.PrasteFilter("CopyInFilters_" + this.ChannelType + "_", CurRow, this.Channel))
                {
                    DevMess mess = CurMess;
                    DataRow curRow = CurRow;
                    int eqLen = mess.PeqList[this.Channel].Length;
                    for (int i = 0; i < eqLen; i++)
                    {
                        myEq.SetEQ(this.Channel, i, mess.PeqList[this.Channel][i].Peq);
                        if (Eq.CurrEqIndex == i)
                        {
                            this.gridPeq.DataContext = null;
                            this.gridPeq.DataContext = this.CurMess.PeqList[this.Channel][i].Peq;
                        }
                        this.UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[i], "", i);
                    }
                    // The reload runs after all bands are sent, since each UpdateEQ call on the
                    // edited channel retakes the snapshots.
                    InitiEq();
                    ResetButton();
                    this.myEq.Redraw();
                }
            }
        }
        /// <summary>
        /// After confirmation, sets each band of the edited channel back to the definition
        /// defaults. The Fc default is a comma list with one entry per band; each other field has a
        /// single default shared by all bands.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            //清空当前通道EQ     
            if (AppCommon.ShowYesNoQuestion("M0039") == System.Windows.Forms.DialogResult.Yes)
            {
                DataRow curRow = CurRow;
                DevOperate.DevMess mess = CurMess;
                if (curRow != null)
                {
                    List<DevOperate.ParamsDefine> defList = curRow["defobj"] as List<DevOperate.ParamsDefine>;
                    List<DevOperate.ParamsDefine> peqList = defList.FindAll(d => d.module == "PEQ" && d.chntype == this.ChannelType);
                    int eqLen = mess.PeqList[this.Channel].Length;
                    List<DevOperate.ParamsDefine> peqFc = peqList.FindAll(d => d.parmname == "Fc");
                    // defFc needs at least as many entries as the channel has bands; band j takes
                    // entry j.
                    string[] defFc = peqFc[0].defvalue.Split(',');
                    string devId = curRow["guid"].ToString();
                    byte defBypass = 0;
                    float defGain = 0;
                    float defQ = 0;
                    byte defType = 0;
                   
                    foreach (DevOperate.ParamsDefine md in peqList)
                    {
                        switch (md.parmname)
                        {
                            case "Bypass":
                                defBypass = DevOperate.DataOpr.ToByte(md.defvalue);
                                break;
                            case "Gain":
                                defGain = DevOperate.DataOpr.ToFloat(md.defvalue);
                                break;
                            case "Q":
                                defQ = DevOperate.DataOpr.ToFloat(md.defvalue);
                                break;
                            case "Type":
                                defType = DevOperate.DataOpr.ToByte(md.defvalue);
                                break;
                        }
                    }
                    for (int j = 0; j < eqLen; j++)
                    {
                        Peq peq = mess.PeqList[this.Channel][j].Peq.Clone() as Peq;
                        // Bands already at every default are skipped, so only changed bands are
                        // sent. The clone taken before overwriting serves as the old value, since
                        // oldEQ is not passed here.
                        if (peq.Type == defType && peq.Fc == Convert.ToUInt32(defFc[j]) && peq.Gain == defGain && peq.Q == defQ && peq.Bypass == defBypass)
                        {
                            continue;
                        }
                        mess.PeqList[this.Channel][j].Peq.Bypass = defBypass;
                        mess.PeqList[this.Channel][j].Peq.Fc = Convert.ToUInt32(defFc[j]);
                        mess.PeqList[this.Channel][j].Peq.Gain = defGain;
                        mess.PeqList[this.Channel][j].Peq.Q = defQ;
                        mess.PeqList[this.Channel][j].Peq.Type = defType;
                        myEq.SetEQ(this.Channel, j, mess.PeqList[this.Channel][j].Peq);
                        // When the reset band is the selected one, the side panel is refreshed
                        // from the new values.
                        if (Eq.CurrEqIndex == j)
                        {
                            Eq_EqItemChanged(Eq.CurrEqItem);
                        }
                        this.UpdateEQ(this.Channel, this.ChannelType, peq, "", j);
                    }
                    // One redraw after the loop covers every reset band.
                    myEq.Redraw();
                }
            }
        }
        private void btnBypass_Click(object sender, RoutedEventArgs e)
        {
            // btnBypass is selected while every band is bypassed, so clicking it then un-bypasses
            // all bands (0), and otherwise bypasses them (1). The button is not toggled here;
            // ResetButton recomputes it through SetEQBypass.
            SetEQBypass(this.Channel, this.ChannelType, this.oldEQ, btnBypass.IsSelected ? (byte)0 : (byte)1, true);
        }
        /// <summary>
        /// Sets Bypass on every band of channel and sends each band. The band count comes from this
        /// form's ChannelType, and oldvals must hold at least that many entries. The graph and
        /// panel are refreshed only when channel is the edited one; with chanLink false only
        /// channel itself is sent and UpdateGain is skipped.
        /// </summary>
        public void SetEQBypass(string channel, string chantype, Peq[] oldvals, byte val, bool chanLink)
        {
            if (CurRow != null)
            {
                DevMess mess = CurMess;
                int peqCount = this.ChannelType == "In" ? mess.InPeqCount : (this.ChannelType == "Out" ? mess.OutPeqCount : 0);
                Eq.PeqCount = peqCount;
                for (int i = 0; i < peqCount; i++)
                {
                    mess.PeqList[channel][i].Peq.Bypass = val;
                    if (channel == this.Channel)
                        myEq.SetEQ(this.Channel, i, mess.PeqList[channel][i].Peq);
                    this.UpdateEQ(channel, chantype, oldvals[i], "Bypass", i, chanLink);
                }
                if (channel == this.Channel)
                {
                    this.InitiEq();
                    this.ResetButton();
                }
                // Thumbnails are refreshed even when channel is not the edited one, since the home
                // page shows every channel.
                ResetEQSmallPic();
                if (chanLink)
                    MainWindow.Form.UpdateGain();
            }
        }
        private void btnHP_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null)
            {
                DevMess mess = CurMess;
                // 1 - Bypass flips 0 to 1 and 1 to 0.
                mess.HpfList[this.Channel].Hlpf.Bypass = (byte)(1 - mess.HpfList[this.Channel].Hlpf.Bypass);
                myEq.SetHlpf(this.Channel, "H", mess.HpfList[this.Channel].Hlpf);
                UpdateHPF(this.oldHpf, "Bypass");
                InitiEq();
                ResetButton();
            }
        }
        private void btnLP_Click(object sender, RoutedEventArgs e)
        {
            if (CurRow != null)
            {
                DevMess mess = CurMess;
                // Same flip for the low-pass filter.
                mess.LpfList[this.Channel].Hlpf.Bypass = (byte)(1 - mess.LpfList[this.Channel].Hlpf.Bypass);
                myEq.SetHlpf(this.Channel, "L", mess.LpfList[this.Channel].Hlpf);
                UpdateLPF(this.oldLpf, "Bypass");
                InitiEq();
                ResetButton();
            }
        }
        private void txtHPFLostFocus(object sender, RoutedEventArgs e)
        {
            // There is no CurRow check here, so HpfList must contain the edited channel when this
            // runs.
            DevMess mess = CurMess;
            myEq.SetHlpf(this.Channel, "H", mess.HpfList[this.Channel].Hlpf);
            UpdateHPF(this.oldHpf, "Fc");
            InitiEq();
            ResetButton();
        }
        private void txtLPFLostFocus(object sender, RoutedEventArgs e)
        {
            // Likewise, LpfList must contain the edited channel.
            DevMess mess = CurMess;
            myEq.SetHlpf(this.Channel, "L", mess.LpfList[this.Channel].Hlpf);
            UpdateLPF(this.oldLpf, "Fc");
            InitiEq();
            ResetButton();
        }
        private void txtLPF_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void txtHPF_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void txtGain_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void comLPF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item's Tag is its list position, which becomes the Hlpf Type. The new type is
            // sent only if it differs from the model's, so restoring the selection from the model
            // sends nothing.
            ComboBoxItem item = comLPF.SelectedItem as ComboBoxItem;
            if (item == null) return;
            comLPF.ShowText = item.Content.ToString();
            DevMess mess = CurMess;
            byte value = DataOpr.ToByte(item.Tag);
            myEq.SetHlpf(this.Channel, "L", mess.LpfList[this.Channel].Hlpf);
            if (mess.LpfList[this.Channel].Hlpf.Type != value)
            {
                mess.LpfList[this.Channel].Hlpf.Type = value;
                UpdateLPF(this.oldLpf, "Type");
                InitiEq();
                ResetButton();
            }
        }
        private void comHPF_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // High-pass counterpart of comLPF_SelectionChanged.
            ComboBoxItem item = comHPF.SelectedItem as ComboBoxItem;
            if (item == null) return;
            comHPF.ShowText = item.Content.ToString();
            DevMess mess = CurMess;
            byte value = DataOpr.ToByte(item.Tag);
            myEq.SetHlpf(this.Channel, "H", mess.HpfList[this.Channel].Hlpf);
            if (mess.HpfList[this.Channel].Hlpf.Type != value)
            {
                mess.HpfList[this.Channel].Hlpf.Type = value;
                UpdateHPF(this.oldHpf, "Type");
                InitiEq();
                ResetButton();
            }
        }
        private void comEQType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shelf types set Q to 0.71; allpass types set gain to 0 and make the gain box
            // read-only; other types make both boxes editable. The band is sent only when its type
            // changes.
            ComboBoxItem item = comEQType.SelectedItem as ComboBoxItem;
            if (item == null) return;
            byte value = DataOpr.ToByte(item.Tag);
            string showTxt = item.Content.ToString();
            comEQType.ShowText = showTxt;
            MyEqControl.SLVStep slv = MyEqControl.SLVStep.Step1;
            if (showTxt == "HSLV" || showTxt == "LSLV")
            {
                this.CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Q = 0.71f;
                if (slv == MyEqControl.SLVStep.Step2)
                {
                    this.txtQ.Visibility = System.Windows.Visibility.Collapsed;
                    this.comQ.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.txtQ.Visibility = System.Windows.Visibility.Visible;
                    this.comQ.Visibility = System.Windows.Visibility.Collapsed;
                }
                txtGain.IsReadOnly = false;
            }
            else if (showTxt == "ALLPASS-1" || showTxt == "ALLPASS-2")
            {
                this.CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Gain = 0f;
                txtGain.IsReadOnly = true; txtQ.IsReadOnly = false;
                this.txtQ.Visibility = System.Windows.Visibility.Visible;
                this.comQ.Visibility = System.Windows.Visibility.Collapsed;
                txtQ.MaxValue = maxQ;
                txtQ.MinValue = minQ;
                txtQ.IsEnabled = slv == MyEqControl.SLVStep.Step1;
            }
            else
            {
                txtQ.IsReadOnly = false; txtGain.IsReadOnly = false;
                this.txtQ.Visibility = System.Windows.Visibility.Visible;
                this.comQ.Visibility = System.Windows.Visibility.Collapsed;
                txtQ.IsEnabled = slv == MyEqControl.SLVStep.Step1;
                txtQ.MaxValue = maxQ;
                txtQ.MinValue = minQ;
            }
            // Comparing first stops a loop: ResetButton sets this combo from the model, and the
            // handler then sees an equal type.
            if (CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Type != value)
            {
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Type = value;
                UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Type", this.Eq.CurrEqIndex);
                InitiEq();
                Eq_EqItemChanged(Eq.CurrEqItem);
            }
        }
        private void comQ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only while comQ is shown; the item's content is parsed as the Q value.
            if (comQ.Visibility == Visibility.Visible)
            {
                ComboBoxItem item = comQ.SelectedItem as ComboBoxItem;
                if (item == null) return;
                float value = DataOpr.ToFloat(item.Content);
                if (CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Q != value)
                {
                    CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Q = value;
                    UpdateEQ(this.Channel, this.ChannelType, this.oldEQ[this.Eq.CurrEqIndex], "Q", this.Eq.CurrEqIndex);
                    InitiEq();
                    Eq_EqItemChanged(Eq.CurrEqItem);
                }
            }
        }
        /// <summary>
        /// Bypasses or restores all bands of the channels linked to channel and sends one bypass
        /// command covering them. Each linked channel's position in the name dictionary is passed
        /// to SetBit, e.g. names In0, In1, In2 with In0 and In2 linked give positions 0 and 2. The
        /// mask goes to InChannel on input forms and OutChannel otherwise.
        /// </summary>
        public void UpdateEQBypass(string channel, string chantype, byte val)
        {
            Dictionary<string, string> channelNames = this.ChannelType == "In" ? CurMess.InputNames : CurMess.OutputNames;
            DataRow[] netRows = null;
            netRows = FrameBuild.IsNetLink(CurRow, chantype, "PEQ", "Bypass");

            string[] linkChannels = null;
            linkChannels = FrameBuild.IsLink(CurRow, channel, chantype, "PEQ", "Bypass");

            ProEQBypass bypass = new ProEQBypass();
            byte bypassBit = 0;
            foreach (string linkChannel in linkChannels)
            {
                int index = 0;
                foreach (KeyValuePair<string, string> kv in channelNames)
                {
                    if (kv.Key == linkChannel)
                    {
                        bypassBit = bypass.SetBit(bypassBit, index, 1);
                        for (int i = 0; i < CurMess.PeqList[linkChannel].Length; i++)
                        {
                            CurMess.PeqList[linkChannel][i].Peq.Bypass = val;
                        }
                        // Stops at the first match, so index stays the matched channel's position.
                        break;
                    }
                    index++;
                }
            }
            if (this.ChannelType == "In") bypass.InChannel = bypassBit;
            else bypass.OutChannel = bypassBit;
            // val 1 goes through SetEQBypass; any other value through SetEQNotBypass.
            if (val == 1)
            {
                FrameBuild.SetEQBypass(CurRow, bypass);
            }
            else
            {
                FrameBuild.SetEQNotBypass(CurRow, bypass);
            }
            if (channel == this.Channel)
            {
                this.InitiEq();
                this.ResetButton();
            }
            ResetEQSmallPic();
        }
        /// <summary>
        /// Applies val to every band of every channel of this form's type and sends one command
        /// whose mask passes positions 0 to 7 through SetBit; val 1 bypasses and any other value
        /// restores.
        /// </summary>
        public void UpdateTotalEQBypass(string chantype, byte val)
        {
            Dictionary<string, string> channelNames = this.ChannelType == "In" ? CurMess.InputNames : CurMess.OutputNames;
            ProEQBypass bypass = new ProEQBypass();
            byte bypassBit = 0;
            for (int x = 0; x < 8; x++)
            {
                bypassBit = bypass.SetBit(bypassBit,x,1);
            }
            if (this.ChannelType == "In") bypass.InChannel = bypassBit;
            else bypass.OutChannel = bypassBit;

            foreach (KeyValuePair<string, string> kv in channelNames)
            {
                string key = kv.Key;
                for(int i=0;i<CurMess.PeqList[key].Length;i++)
                {
                    CurMess.PeqList[key][i].Peq.Bypass = val;
                }
            }
            if (val == 1)
            {
                FrameBuild.SetEQBypass(CurRow, bypass);
            }
            else
            {
                FrameBuild.SetEQNotBypass(CurRow, bypass);
            }
            this.InitiEq();
            this.ResetButton();
            ResetEQSmallPic();
        }
        /// <summary>
        /// Sends one band after an edit. Linked channels, or only channel when chanLink is false,
        /// first take the changed parameter from channel, or the whole band when param is not one
        /// of the known names, e.g. "" after a drag. Each resulting band goes to UpdateAm for this
        /// device.
        /// </summary>
        private void UpdateEQ(string channel, string chantype, Peq old, string param, int idx, bool chanLink = true)
        {
            DataRow[] netRows = FrameBuild.IsNetLink(CurRow, chantype, "PEQ", param);
            string[] linkChannels = null;
            if (chanLink)
                linkChannels = FrameBuild.IsLink(CurRow, channel, chantype, "PEQ", param);
            else linkChannels = new string[] { channel };
            foreach (string lchan in linkChannels)
            {
                // Cloned before any copy, so for a linked channel it holds that channel's state
                // before this edit.
                var peq = CurMess.PeqList[lchan][idx].Peq.Clone() as Peq;
                if (lchan != channel)
                {
                    switch (param)
                    {
                        case "Q": CurMess.PeqList[lchan][idx].Peq.Q = CurMess.PeqList[channel][idx].Peq.Q; break;
                        case "Gain": CurMess.PeqList[lchan][idx].Peq.Gain = CurMess.PeqList[channel][idx].Peq.Gain; break;
                        case "Fc": CurMess.PeqList[lchan][idx].Peq.Fc = CurMess.PeqList[channel][idx].Peq.Fc; break;
                        case "Type": CurMess.PeqList[lchan][idx].Peq.Type = CurMess.PeqList[channel][idx].Peq.Type; break;
                        case "Bypass": CurMess.PeqList[lchan][idx].Peq.Bypass = CurMess.PeqList[channel][idx].Peq.Bypass; break;
                        default: CurMess.PeqList[lchan][idx].Peq = CurMess.PeqList[channel][idx].Peq.Clone() as Peq; break;
                    }
                    myEq.SetEQ(lchan, idx, CurMess.PeqList[lchan][idx].Peq);
                }
                else
                {
                    // The edited channel's model already has the new value, so the snapshot's old
                    // value is put back into the clone; either way, peq ends up with the changed
                    // parameter at its pre-edit value.
                    switch (param)
                    {
                        case "Q": peq.Q = old.Q; break;
                        case "Gain": peq.Gain = old.Gain; break;
                        case "Fc": peq.Fc = old.Fc; break;
                        case "Type": peq.Type = old.Type; break;
                        case "Bypass": peq.Bypass = old.Bypass; break;
                        default: peq = old.Clone() as Peq; break;
                    }
                }
                FrameBuild.UpdateAm(CurRow, CurMess.PeqList[lchan][idx], false);
                // Each networked device row other than the current one also receives the band:
                // CompareAndLinkObj is given the pre-edit clone and that device's band, and the
                // result is clamped to this form's Q, gain and Fc ranges before being sent to that
                // device's row.
                foreach (DataRow dr in netRows)
                {
                    DevMess mess = dr["mess"] as DevMess;
                    if (!(dr["guid"] == CurRow["guid"]))
                    {
                        CurMess.PeqList[lchan][idx].Peq.CompareAndLinkObj(peq, mess.PeqList[lchan][idx].Peq, param);
                        mess.PeqList[lchan][idx].Peq.Q = (float)FrameBuild.LimitValue(mess.PeqList[lchan][idx].Peq.Q, this.minQ, this.maxQ);
                        mess.PeqList[lchan][idx].Peq.Gain = (float)FrameBuild.LimitValue(mess.PeqList[lchan][idx].Peq.Gain, this.minGain, this.maxGain);
                        mess.PeqList[lchan][idx].Peq.Fc = (uint)FrameBuild.LimitValue(mess.PeqList[lchan][idx].Peq.Fc, this.minFc, this.maxFc);
                        FrameBuild.UpdateAm(dr, mess.PeqList[lchan][idx], false);
                    }
                }

            }
            // For the edited channel only, labels are refreshed and the snapshot retaken so the
            // next edit compares against the values just sent.
            if (channel == this.Channel)
            {
                this.ResetButtonText();
                ResetEQ();
            }
        }
        /// <summary>
        /// Same steps as UpdateEQ for the edited channel's high-pass filter: linking is always on,
        /// param is "Fc", "Type" or "Bypass", and anything else copies the whole filter. On
        /// networked devices only Fc is clamped, to the HPF range.
        /// </summary>
        private void UpdateHPF(Hlpf old, string param)
        {
            DataRow[] netRows = FrameBuild.IsNetLink(CurRow, this.ChannelType, "HPF", param);
            string[] linkChannels = FrameBuild.IsLink(CurRow, this.Channel, this.ChannelType, "HPF", param);
            foreach (string lchan in linkChannels)
            {
                Hlpf hpf = CurMess.HpfList[lchan].Hlpf.Clone() as Hlpf;
                if (lchan != this.Channel)
                {
                    switch (param)
                    {
                        case "Fc": CurMess.HpfList[lchan].Hlpf.Fc = CurMess.HpfList[this.Channel].Hlpf.Fc; break;
                        case "Type": CurMess.HpfList[lchan].Hlpf.Type = CurMess.HpfList[this.Channel].Hlpf.Type; break;
                        case "Bypass": CurMess.HpfList[lchan].Hlpf.Bypass = CurMess.HpfList[this.Channel].Hlpf.Bypass; break;
                        default: CurMess.HpfList[lchan].Hlpf = CurMess.HpfList[this.Channel].Hlpf.Clone() as Hlpf; break;
                    }
                    myEq.SetHlpf(lchan, "H", CurMess.HpfList[lchan].Hlpf);
                }
                else
                {
                    switch (param)
                    {
                        case "Fc": hpf.Fc = old.Fc; break;
                        case "Type": hpf.Type = old.Type; break;
                        case "Bypass": hpf.Bypass = old.Bypass; break;
                        default: hpf = old.Clone() as Hlpf; break;
                    }

                }
                FrameBuild.UpdateAm(CurRow, CurMess.HpfList[lchan] as object, false);
                foreach (DataRow dr in netRows)
                {
                    DevMess mess = dr["mess"] as DevMess;
                    if (dr["guid"] == CurRow["guid"])
                    {
                    }
                    else
                    {
                        CurMess.HpfList[lchan].Hlpf.CompareAndLinkObj(hpf, mess.HpfList[lchan].Hlpf, param);
                        mess.HpfList[lchan].Hlpf.Fc = (uint)FrameBuild.LimitValue(mess.HpfList[lchan].Hlpf.Fc, this.minHpfFc, this.maxHpfFc);
                        FrameBuild.UpdateAm(dr, mess.HpfList[lchan] as object, false);
                    }
                }

            }
            // Retakes every snapshot, the PEQ bands included.
            ResetEQ();
        }
        /// <summary>
        /// Restores view state from outside: visibility and phase first, then a full reload, with
        /// the selected band applied last so the reload runs before it.
        /// </summary>
        internal void UpdateEQ(bool visible, bool phase, int curIdx)
        {
            Eq.AllVisible = visible;
            Eq.ShowPhase = phase;
            this.btnPhase.IsSelected = this.Eq.ShowPhase;
            InitiEq();
            ResetButton();
            Eq.CurrEqIndex = curIdx;
        }
        /// <summary>
        /// Low-pass counterpart of UpdateHPF; networked Fc is clamped to the LPF range.
        /// </summary>
        private void UpdateLPF(Hlpf old, string param)
        {
            DataRow[] netRows = FrameBuild.IsNetLink(CurRow, this.ChannelType, "LPF", param);
            string[] linkChannels = FrameBuild.IsLink(CurRow, this.Channel, this.ChannelType, "LPF", param);
            foreach (string lchan in linkChannels)
            {
                Hlpf lpf = CurMess.LpfList[lchan].Hlpf.Clone() as Hlpf;
                if (lchan != this.Channel)
                {
                    switch (param)
                    {
                        case "Fc": CurMess.LpfList[lchan].Hlpf.Fc = CurMess.LpfList[this.Channel].Hlpf.Fc; break;
                        case "Type": CurMess.LpfList[lchan].Hlpf.Type = CurMess.LpfList[this.Channel].Hlpf.Type; break;
                        case "Bypass": CurMess.LpfList[lchan].Hlpf.Bypass = CurMess.LpfList[this.Channel].Hlpf.Bypass; break;
                        default: CurMess.LpfList[lchan].Hlpf = CurMess.LpfList[this.Channel].Hlpf.Clone() as Hlpf; break;
                    }
                    myEq.SetHlpf(lchan, "L", CurMess.LpfList[lchan].Hlpf);
                }
                else
                {
                    switch (param)
                    {
                        case "Fc": lpf.Fc = old.Fc; break;
                        case "Type": lpf.Type = old.Type; break;
                        case "Bypass": lpf.Bypass = old.Bypass; break;
                        default: lpf = old.Clone() as Hlpf; break;
                    }
                }
                FrameBuild.UpdateAm(CurRow, CurMess.LpfList[lchan] as object, false);

                foreach (DataRow dr in netRows)
                {
                    DevMess mess = dr["mess"] as DevMess;
                    if (!(dr["guid"] == CurRow["guid"]))
                    {
                        CurMess.LpfList[lchan].Hlpf.CompareAndLinkObj(lpf, mess.LpfList[lchan].Hlpf, param);
                        mess.LpfList[lchan].Hlpf.Fc = (uint)FrameBuild.LimitValue(mess.LpfList[lchan].Hlpf.Fc, this.minLpfFc, this.maxLpfFc);
                        FrameBuild.UpdateAm(dr, mess.LpfList[lchan] as object,false);
                    }
                }
            }
            ResetEQ();
        }
        #endregion
        #region PreviewKeyDown

        /// <summary>
        /// Up and Down step the frequency by the box's Step. The text is parsed as a float and
        /// truncated to a whole number, e.g. "1000" with Step 10 goes to 1010 on Up, and a result
        /// above maxFc is capped. The model is written directly and the lost-focus handler sends
        /// it.
        /// </summary>
        private void txtFreq_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtFreq.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                uint val = (uint)DataOpr.ToFloat(txtFreq.Text);
                val += (uint)txtFreq.Step;
                if (val > this.maxFc) val = this.maxFc;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Fc = val;
                txtFreq.Text = val.ToString();
                txtFreqLostFocus(txtFreq, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                uint val = (uint)DataOpr.ToFloat(txtFreq.Text);
                val -= (uint)txtFreq.Step;
                if (val < this.minFc) val = this.minFc;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Fc = val;
                txtFreq.Text = val.ToString();
                txtFreqLostFocus(txtFreq, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Steps Q by txtQ.Step within the box's own MinValue and MaxValue, which
        /// comEQType_SelectionChanged can reset. The text shows two decimals, e.g. 0.71 plus a step
        /// of 0.1 shows "0.81".
        /// </summary>
        private void txtQ_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtQ.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                float val = DataOpr.ToFloat(txtQ.Text);
                val += (float)txtQ.Step;
                if (val > txtQ.MaxValue) val = (float)txtQ.MaxValue;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Q = val;
                txtQ.Text = string.Format("{0:F2}", val);
                txtQLostFocus(txtQ, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                float val = DataOpr.ToFloat(txtQ.Text);
                val -= (float)txtQ.Step;
                if (val < txtQ.MinValue) val = (float)txtQ.MinValue;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Q = val;
                txtQ.Text = string.Format("{0:F2}", val);
                txtQLostFocus(txtQ, new RoutedEventArgs());
            }
        }
        private void txtGain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtGain.IsReadOnly) return;
            string format = "";
            // The binding's StringFormat is reused for the new text so it looks the same as the
            // bound display.
            Binding bind = BindingOperations.GetBinding(this.txtGain, TextBox.TextProperty);
            if (bind != null)
            {
                format = bind.StringFormat;
            }
            if (e.Key == Key.Up)
            {
                float val = DataOpr.ToFloat(txtGain.Text);
                val += (float)txtGain.Step;
                // Gain is kept within minGain and maxGain from the definitions, not the box's own
                // limits.
                if (val > maxGain) val = maxGain;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Gain = val;
                txtGain.Text = string.Format(format, val);
                txtGainLostFocus(txtGain, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                float val = DataOpr.ToFloat(txtGain.Text);
                val -= (float)txtGain.Step;
                if (val < minGain) val = minGain;
                CurMess.PeqList[this.Channel][this.Eq.CurrEqIndex].Peq.Gain = val;
                txtGain.Text = string.Format(format, val);
                txtGainLostFocus(txtGain, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Same stepping for the high-pass frequency within minHpfFc and maxHpfFc, sent through
        /// txtHPFLostFocus.
        /// </summary>
        private void txtHPF_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtHPF.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                uint val = (uint)DataOpr.ToFloat(txtHPF.Text);
                val += (uint)txtHPF.Step;
                if (val > this.maxHpfFc) val = this.maxHpfFc;
                CurMess.HpfList[this.Channel].Hlpf.Fc = val;
                txtHPF.Text = val.ToString();
                txtHPFLostFocus(txtHPF, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                uint val = (uint)DataOpr.ToFloat(txtHPF.Text);
                val -= (uint)txtHPF.Step;
                if (val < this.minHpfFc) val = this.minHpfFc;
                CurMess.HpfList[this.Channel].Hlpf.Fc = val;
                txtHPF.Text = val.ToString();
                txtHPFLostFocus(txtHPF, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Same stepping for the low-pass frequency within minLpfFc and maxLpfFc, sent through
        /// txtLPFLostFocus.
        /// </summary>
        private void txtLPF_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtLPF.IsReadOnly) return;
            if (e.Key == Key.Up)
            {
                uint val = (uint)DataOpr.ToFloat(txtLPF.Text);
                val += (uint)txtLPF.Step;
                if (val > this.maxLpfFc) val = this.maxLpfFc;
                CurMess.LpfList[this.Channel].Hlpf.Fc = val;
                txtLPF.Text = val.ToString();
                txtLPFLostFocus(txtLPF, new RoutedEventArgs());
            }
            else if (e.Key == Key.Down)
            {
                uint val = (uint)DataOpr.ToFloat(txtLPF.Text);
                val -= (uint)txtLPF.Step;
                if (val < this.minLpfFc) val = this.minLpfFc;
                CurMess.LpfList[this.Channel].Hlpf.Fc = val;
                txtLPF.Text = val.ToString();
                txtLPFLostFocus(txtLPF, new RoutedEventArgs());
            }
        }
        #endregion

        private void btnHidden_Click(object sender, RoutedEventArgs e)
        {
            // Only toggles its own selected state.
            this.btnHidden.IsSelected = !this.btnHidden.IsSelected;
        }

        private void SelectableButton_Click(object sender, RoutedEventArgs e)
        {
            SelectableButton btn = sender as SelectableButton;
            string key = this.ChannelType + btn.Tag.ToString();
            // The edited channel's button cannot be deselected, so its own curve stays marked
            // visible; every other button toggles.
            if (key == this.Channel)
            {
                btn.IsSelected = true;
            }
            else
            {
                btn.IsSelected = !btn.IsSelected;
            }
        }

        /// <summary>
        /// Records every channel button's state under the edited channel in VisibleMap, passes that
        /// dictionary to the graph and redraws. Nothing happens while initing is set.
        /// </summary>
        private void SelectableButton_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            if (this.initing)
                return;

            if (!VisibleMap.ContainsKey(this.Channel))
            {
                VisibleMap[this.Channel] = new Dictionary<string, bool>();
            }
            foreach (object obj in this.grdChannel.Children)
            {
                SelectableButton button = obj as SelectableButton;
                if (button != null)
                {
                    string key = this.ChannelType + button.Tag.ToString();
                    VisibleMap[this.Channel][key] = button.IsSelected;
                }
            }
            Eq.VisibleList = VisibleMap[this.Channel];
            this.myEq.Redraw();
        }
    }
}

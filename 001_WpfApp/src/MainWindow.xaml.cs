/*
 * Drives the main window of a WPF control program for audio processor devices. It keeps one
 * DeviceItem tile per project row in _deviceMap, keyed by the row's guid. It starts the serial,
 * USB, UDP and TCP send threads and reacts to DevOperate events by re-reading devices and
 * switching between the DF45/DF45120 and DIF440 layouts. Selecting a tile sets SelectedItem and
 * calls DevDataHelper.BeginRead; ReadDevFinished then turns ReadVU back on, so VUTm can poll
 * levels whenever that device's send queue is empty. Project files are opened, saved and cleared
 * through CSysMess.ProjectDt, and the borderless window is resized natively while keeping its
 * design aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfApp.Control;
using DevOperate;
using WpfApp.Operation;
using AppHelper;
using System.Configuration;
using System.Threading;
using System.Timers;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.ComponentModel;
using WpfApp.Form;
using WpfApp.Form.SubForm;
using System.Windows.Threading;

namespace WpfApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, WpfApp.Operation.ILanguage
    {
        /// <summary>
        /// Win32 message that carries system commands; ResizeWindow sends it with a size command so
        /// Windows runs a native edge drag.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// Edge or corner being dragged. The values 1 to 8 are the Win32 sizing-edge codes, so
        /// ResizeWindow can add them to the size command. The member names must equal the resize
        /// elements' names with the Resize prefix removed.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        /// <summary>
        /// Win32 SendMessage, used to hand the window a system command synchronously.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Cursor for each resize direction; both mouse-move handlers look the parsed direction up
        /// here, so every enum member needs an entry.
        /// </summary>
        public Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>
        {
            [ResizeDirection.Top] = Cursors.SizeNS,
            [ResizeDirection.Bottom] = Cursors.SizeNS,
            [ResizeDirection.Left] = Cursors.SizeWE,
            [ResizeDirection.Right] = Cursors.SizeWE,
            [ResizeDirection.TopLeft] = Cursors.SizeNWSE,
            [ResizeDirection.BottomRight] = Cursors.SizeNWSE,
            [ResizeDirection.TopRight] = Cursors.SizeNESW,
            [ResizeDirection.BottomLeft] = Cursors.SizeNESW,
        };

        /// <summary>
        /// Shortcut text for opening FrmNGSetting, read once from the MicDefaultNGKey setting.
        /// Parts are joined by '+', and the last part must parse as a WPF Key name.
        /// </summary>
        public static String ShortKey = (ConfigurationManager.AppSettings["MicDefaultNGKey"] ?? "Ctrl+F11").ToString();
        /// <summary>
        /// Raised by the ReadVU setter on every assignment, even when the value does not change.
        /// </summary>
        public static event Action ReadVUChanged = null;
        /// <summary>
        /// Backing flag for ReadVU. It starts true, but VUTm only starts ticking after the first
        /// ReadDevFinished.
        /// </summary>
        public static bool _readVU = true;

        /// <summary>
        /// Win32 source of this window, set in SourceInitialized; ResizeWindow needs its handle, so
        /// resizing works only after that event has fired.
        /// </summary>
        public HwndSource HwndSource;

        /// <summary>
        /// Direction name of the last resize element touched, for example "BottomRight".
        /// OnRenderSizeChanged uses it to keep the aspect ratio, and btnMax_Click empties it so
        /// maximizing does not rescale.
        /// </summary>
        private String MoveMode = "";

        /// <summary>
        /// While no left button is down, sets the cursor from the element under the pointer: a name
        /// containing Resize gives that direction's cursor, and any other name gives the arrow.
        /// With the button down the cursor is left alone, so a running drag keeps its cursor.
        /// </summary>
        private void PelrorexWindowBehindCode_MouseMove(object sender, MouseEventArgs e)
        {
            //只有当在左键未被按下时，才会执行控件的OriginalSource 属性的检查  
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    if (!element.Name.Contains("Resize"))
                    {
                        this.Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        // "ResizeTopLeft" becomes "TopLeft"; Enum.Parse throws if the remainder is
                        // not an enum member name.
                        ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), element.Name.Replace("Resize", ""));
                        this.Cursor = cursors[direction];
                    }
                }
            }
        }
        /// <summary>
        /// Stores the window's HwndSource as soon as the native window exists.
        /// </summary>
        private void PelrorexWindowBehindCode_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Routes both move and press on all eight resize elements to ResizePressed; a move only
        /// updates the cursor unless the left button is held.
        /// </summary>
        private void RegResize()
        {
            ResizeTopLeft.MouseMove += ResizePressed;
            ResizeTopLeft.MouseDown += ResizePressed;
            ResizeTop.MouseMove += ResizePressed;
            ResizeTop.MouseDown += ResizePressed;
            ResizeTopRight.MouseMove += ResizePressed;
            ResizeTopRight.MouseDown += ResizePressed;
            ResizeLeft.MouseMove += ResizePressed;
            ResizeLeft.MouseDown += ResizePressed;
            ResizeRight.MouseMove += ResizePressed;
            ResizeRight.MouseDown += ResizePressed;
            ResizeBottomLeft.MouseMove += ResizePressed;
            ResizeBottomLeft.MouseDown += ResizePressed;
            ResizeBottom.MouseMove += ResizePressed;
            ResizeBottom.MouseDown += ResizePressed;
            ResizeBottomRight.MouseMove += ResizePressed;
            ResizeBottomRight.MouseDown += ResizePressed;
        }

        /// <summary>
        /// Marks a known device offline and redraws its tile; unknown guids are ignored.
        /// </summary>
        internal void OffLine(string guid)
        {
            if (_deviceMap.ContainsKey(guid))
            {
                _deviceMap[guid].Mess.Online = false;
                _deviceMap[guid].SetState();
            }
        }

        /// <summary>
        /// Key lists that are emptied whenever StopThread stops the UDP or TCP sender.
        /// </summary>
        private List<string> onlineTestKeys = new List<string>();
        private List<string> broadcastKeys = new List<string>();

        /// <summary>
        /// Polls the selected device's VU levels. The interval in milliseconds comes from
        /// VUInterval, or 800 when unset, and the timer is started by ReadDevFinished. Its Elapsed
        /// handler runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer VUTm = new System.Timers.Timer(Convert.ToDouble(ConfigurationManager.AppSettings["VUInterval"] ?? "800"));
        /// <summary>
        /// Fires every second from construction to queue online-test frames; its handler moves the
        /// work onto the UI thread.
        /// </summary>
        private System.Timers.Timer OnlineTestTm = new System.Timers.Timer(1000);
        /// <summary>
        /// The single main window instance for static callers, set near the end of the constructor.
        /// </summary>
        public static MainWindow Form { get; private set; }
        /// <summary>
        /// 值:VU检测 引用此属性不能直接赋值true，须判断是否有进行中的频闪无关通道
        /// true-每间隔一段时间发送频谱命令
        /// </summary>
        public static bool ReadVU { get { return _readVU; }
            // Every assignment raises ReadVUChanged, so listeners can react when VU polling is
            // paused or resumed.
            set { _readVU = value; if (ReadVUChanged != null) ReadVUChanged(); } }
        /// <summary>
        /// Tiles keyed by device guid, the same key used for ProjectDt rows and the per-device send
        /// queues.
        /// </summary>
        private Dictionary<string, DeviceItem> _deviceMap = new Dictionary<string, DeviceItem>();

        /// <summary>
        /// Shared singleton for reading and refreshing devices; it raises Refrshed and
        /// ReadDevFinished.
        /// </summary>
        private DevDataOpr DevDataHelper
        {
            get { return DevDataOpr.Inst; }
        }

        private static FrmProgress _frmProgress = null;
        /// <summary>
        /// Creates the progress window on demand and drops the cached one when it closes, so the
        /// next access builds a fresh window. Any read of this property creates a window if none
        /// exists.
        /// </summary>
        public static FrmProgress FrmProgress
        {
            get
            {
                if (_frmProgress == null) _frmProgress = new FrmProgress();
                _frmProgress.Closed += (s, e) => _frmProgress = null;
                return _frmProgress;
            }
        }

        /// <summary>
        /// Returns the tile for a guid, or null when none is registered.
        /// </summary>
        public DeviceItem GetDevItem(string key)
        {
            if (_deviceMap.ContainsKey(key))
            {
                return _deviceMap[key];
            }
            else
                return null;
        }

        DeviceItem _selectedItem;

        /// <summary>
        /// Moves the IsSelected highlight from the old tile to the new one. Setting null also
        /// clears CSysMess.CurDevRow and hides both device layouts and their button bars.
        /// </summary>
        public DeviceItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != null) _selectedItem.IsSelected = false;
                _selectedItem = value;
                if (_selectedItem != null) _selectedItem.IsSelected = true;
                else
                {
                    //主界面切换到空
                    CSysMess.CurDevRow = null;
                    mainGrid_DIF440.Visibility = mainGrid.Visibility = bgBtn_DIF440.Visibility = bgBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Private backing delegates for these static events, so UpdateDevice and UpdateGainControl
        /// can invoke them from static code.
        /// </summary>
        private static Action<String, DataRow, DevMess> updateDeviceInfo = null;
        public static event Action<String, DataRow, DevMess> UpdateDeviceInfo
        {
            add { updateDeviceInfo += value; }
            remove { updateDeviceInfo -= value; }
        }
        private static Action<String, DataRow, DevMess> updateGainUI = null;
        public static event Action<String, DataRow, DevMess> UpdateGainUI
        {
            add { updateGainUI += value; }
            remove { updateGainUI -= value; }
        }
        /// <summary>
        /// Raised by UpdateMix with the channel and the current device.
        /// </summary>
        public static event Action<String, DataRow, DevMess> UpdateAutoMix;

        /// <summary>
        /// Sixteen gain strips: inputs 0 to 7, then outputs 0 to 7. The map finds a strip by its
        /// Channel string.
        /// </summary>
        private List<GainControl> _gainControlList = new List<GainControl>();
        private Dictionary<String, GainControl> _gainControlMap = new Dictionary<String, GainControl>();

        /// <summary>
        /// False while the Home button handlers change menu selections, which stops
        /// btn_IsSelectedChanged and frmIsVisibleChanged from reacting to those changes.
        /// </summary>
        private bool useEffect = true;
        /// <summary>
        /// Scroll animation state written by MoveToFrm and read by ScrollTimer_Tick.
        /// </summary>
        private double startPos = 0;//起始量
        private double endPos = 0;//结束量
        private int timerCnt = 0;//定时器执行次数
        private DispatcherTimer scrollTimer = new DispatcherTimer();//滚动计时器

        /// <summary>
        /// Static DispatcherTimer that ticks every 3 seconds on the UI thread to refresh the host
        /// IP label.
        /// </summary>
        private static DispatcherTimer GetHostIPTimer = new DispatcherTimer(); //获取设备IP定时器

        /// <summary>
        /// Folder of PDF help files; InitHelpFile lists them and btnOpenFile_Click opens them.
        /// </summary>
        private String readmedir = App.StartupPath + @"\ReadMe\";

        /// <summary>
        /// Sets the icon and size limits, starts all send threads, wires the gain strips and
        /// subscribes to device-layer events. It then starts the online-test and IP timers. Form is
        /// assigned only after those subscriptions are made.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // A branded icon under img\<config name> overrides the default img\main.ico when that
            // file exists.
            Uri iconUri = new Uri(App.StartupPath + @"img\main.ico", UriKind.RelativeOrAbsolute);
            string imgDir = App.StartupPath + @"\img";
            if (AppCfg.CurrentAppConfig != null && File.Exists(imgDir + @"\" + AppCfg.CurrentAppConfig.Name + @"\main.ico"))
                iconUri = new Uri(imgDir + @"\" + AppCfg.CurrentAppConfig.Name + @"\main.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;  //不能写死   为了 资源管理器显示
            this.MaxWidth = System.Windows.SystemParameters.WorkArea.Width;
            // Captures the XAML design size before any resize; OnRenderSizeChanged and WidthScale
            // scale against these values.
            this.OriHeight = this.Height;
            this.OriWidth = this.Width;
            Title = AppCfg.CurrentAppConfig.Programname + " " + AppCfg.CurrentAppConfig.Ver;
            // -1 starts the serial, USB, UDP and TCP send threads and hooks their offline and
            // reconnect events.
            StartThread(-1);

            //界面子项与事件绑定
            _gainControlList = new List<GainControl> { gainIn0, gainIn1, gainIn2, gainIn3, gainIn4, gainIn5, gainIn6, gainIn7,
            gainOut0,gainOut1,gainOut2,gainOut3,gainOut4,gainOut5,gainOut6,gainOut7};
            // Each strip's Channel should be unique; a repeated one would overwrite the earlier
            // map entry.
            _gainControlList.ForEach(d => _gainControlMap[d.Channel] = d);
            _gainControlList.ForEach(d => d.GainUpdated += Gain_GainUpdated);

            // Online-state changes come from the receive layer, so the handler re-enters the UI
            // thread before touching tiles.
            DevOperate.DataReceive.OnLineState += (key) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_deviceMap.ContainsKey(key))
                    {
                        DataRow dr = _deviceMap[key].Row;
                        NetDev dev = dr["NetDev"] as NetDev;
                        // Refreshes the tile's network endpoint from the row before redrawing its
                        // state.
                        if (dev != null) _deviceMap[key].NetDevics = dev;
                        _deviceMap[key].SetState();
                    }

                    // An online-state change of the selected device pauses VU polling. It resumes
                    // in ReadDevFinished once the re-read completes.
                    if (SelectedItem != null && key == SelectedItem.Guid) ReadVU = false;
                    // Only the selected device is re-read, and only when it is online and no
                    // progress window is showing; reading FrmProgress here creates that window if
                    // none exists. Setting read to F marks the row as not yet read.
                    if (SelectedItem != null && key == SelectedItem.Guid && SelectedItem.Mess.Online && FrmProgress.Visibility != Visibility.Visible)
                    {
                        SelectedItem.Row["read"] = "F";
                        DevDataHelper.BeginRead(SelectedItem.Row, 0);
                    }
                }));
            };

            // Fires when the current device changes. It resizes the button bar for the device's
            // optional features, repacks the gain strips, and enables menu items for the device's
            // interface.
            DevOperate.CSysMess.CurDeviceChanged += (guid, dr, dm) =>
            {
                if (dm != null)
                {
                    // Feature flags: the feedback list, the extend list and the auto-mix output
                    // each own a pair of button columns.
                    bool bool1 = dm.FeedBackList != null && dm.FeedBackList.Count > 0;
                    bool bool2 = dm.ExtendList != null && dm.ExtendList.Count > 0;
                    bool bool3 = dm.AutoMixOut != null;
                    // Spacer width: each hidden feature frees 62 + 25 = 87 pixels, which column 27
                    // takes up so the bar keeps its total width. With only the extend list
                    // missing, the spacer gets -54 + 87 = 33.
                    double dou = -54;
                    this.bgBtn.ColumnDefinitions[4].Width = new GridLength(bool1 ? 62 : 0, GridUnitType.Pixel);
                    this.bgBtn.ColumnDefinitions[5].Width = new GridLength(bool1 ? 25 : 0, GridUnitType.Pixel);
                    dou += bool1 ? 0 : 87;
                    this.bgBtn.ColumnDefinitions[12].Width = new GridLength(bool2 ? 62 : 0, GridUnitType.Pixel);
                    this.bgBtn.ColumnDefinitions[13].Width = new GridLength(bool2 ? 25 : 0, GridUnitType.Pixel);
                    dou += bool2 ? 0 : 87;
                    this.bgBtn.ColumnDefinitions[14].Width = new GridLength(bool3 ? 62 : 0, GridUnitType.Pixel);
                    this.bgBtn.ColumnDefinitions[15].Width = new GridLength(bool3 ? 25 : 0, GridUnitType.Pixel);
                    dou += bool3 ? 0 : 87;
                    this.bgBtn.ColumnDefinitions[27].Width = new GridLength(dou, GridUnitType.Pixel);

                    // A hidden feature's button is deselected so its form does not stay selected.
                    if (!bool1) btnAFC.IsSelected = false;
                    if (!bool2) btnExtend.IsSelected = false;
                    if (!bool3) btnAutoMix.IsSelected = false;

                    // Strips whose channel is in dm.GainList are packed toward the centre: inputs
                    // right to left from column 7, outputs left to right from column 9. With
                    // inputs 0 to 3 only, gainIn3 lands on column 7 and gainIn0 on column 4.
                    // Strips for absent channels are not moved.
                    List<GainControl> left = new List<GainControl> { gainIn0, gainIn1, gainIn2, gainIn3, gainIn4, gainIn5, gainIn6, gainIn7 };
                    List<GainControl> right = new List<GainControl> { gainOut0, gainOut1, gainOut2, gainOut3, gainOut4, gainOut5, gainOut6, gainOut7 };
                    int lCnt = 7;
                    int rCnt = 9;
                    for (int i = 7; i >= 0; i--)
                    {
                        if (dm.GainList.ContainsKey(left[i].Channel))
                        {
                            Grid.SetColumn(left[i], lCnt); lCnt--;
                        }
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        if (dm.GainList.ContainsKey(right[i].Channel))
                        {
                            Grid.SetColumn(right[i], rCnt); rCnt++;
                        }
                    }
                }

                // Enables menu items and picks the layout for the current interface; dr is null
                // when no device is current.
                switch (CSysMess.CurInterface)
                {
                    // DF45120 behaves like DF45, except that the camera button stays disabled.
                    case DevInterface.DF45120:
                        btnCamera.IsEnabled = false;//290 当设备列表为空，或DF设备，禁用
                        btnChannelCopy.IsEnabled = btnChannelManage.IsEnabled = btnDeviceManage.IsEnabled = btnSaveFile.IsEnabled = dr != null;
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Hidden;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Visible;
                        grdHomepage.Visibility = btnHome.IsSelected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        homePage.ResetChannelName();
                        break;

                    case DevInterface.DF45:
                        btnCamera.IsEnabled = btnChannelCopy.IsEnabled = btnChannelManage.IsEnabled = btnDeviceManage.IsEnabled = btnSaveFile.IsEnabled = dr != null;
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Hidden;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Visible;
                        grdHomepage.Visibility = btnHome.IsSelected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        homePage.ResetChannelName();
                        break;

                    // DIF440 uses its own grid, disables camera and channel copy, and starts the
                    // selected tile's signal timer, so SelectedItem is expected to be set here.
                    case DevInterface.DIF440:
                        btnCamera.IsEnabled = false; btnChannelCopy.IsEnabled = false;
                        btnChannelManage.IsEnabled = btnDeviceManage.IsEnabled = btnSaveFile.IsEnabled = dr != null;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Hidden;
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = dr != null ? Visibility.Visible : Visibility.Hidden;
                        grdHomepage.Visibility = Visibility.Collapsed;
                        SelectedItem.StartSignalTimer();
                        break;
                    // No known interface: every device-related button is disabled and every layout
                    // hidden.
                    default:
                        btnCamera.IsEnabled = btnChannelCopy.IsEnabled = btnChannelManage.IsEnabled = btnDeviceManage.IsEnabled = btnSaveFile.IsEnabled = false;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Hidden;
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Hidden;
                        grdHomepage.Visibility = Visibility.Collapsed;
                        break;
                }
            };

            // After a full refresh, pauses VU polling and re-reads the selected device;
            // ReadDevFinished resumes polling.
            DevDataHelper.Refrshed += () =>
            {
                if (SelectedItem != null)
                {
                    ReadVU = false;
                    DevDataHelper.BeginRead(SelectedItem.Row, 0);//Refrshed后不再刷新
                }
            };
            // Runs when a device read completes. It shows the grid for the current interface,
            // resumes VU polling and redraws the tile of the row just read. DF45120 matches no
            // case here and keeps the visibility it already has.
            DevDataHelper.ReadDevFinished += (dr) =>
            {
                switch ((int)CSysMess.CurInterface)
                {
                    case (int)DevInterface.DF45:
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Visible;
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Hidden;
                        break;
                    case (int)DevInterface.DIF440:
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Visible;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Hidden;
                        break;
                    case (int)DevInterface.None:
                        mainGrid_DIF440.Visibility = bgBtn_DIF440.Visibility = Visibility.Hidden;
                        mainGrid.Visibility = bgBtn.Visibility = Visibility.Hidden;
                        break;
                }
                ReadVU = true;
                VUTm.Start();
                if (_deviceMap.ContainsKey(dr["guid"].ToString()))
                {
                    _deviceMap[dr["guid"].ToString()].SetState();
                }
            };

            VUTm.Elapsed += VUTm_Elapsed;
            OnlineTestTm.Elapsed += OnlineTestTm_Elapsed;
            // OnlineTestTm starts right away, while VUTm waits for the first completed read.
            OnlineTestTm.Start();

            Form = this;
            this.Closing += MainWindow_Closing;
            Loaded += MainWindow_Loaded;

            // Home starts selected, which shows the home page once the button bar is visible.
            btnHome.IsSelected = true;

            // Texts are reapplied whenever the global language changes.
            DevOperate.CSysMess.CurLanguageChanged += () => SetLanguage();
            // SourceInitialized must fire before any resize drag, because ResizeWindow uses
            // HwndSource.
            SourceInitialized += PelrorexWindowBehindCode_SourceInitialized;
            MouseMove += PelrorexWindowBehindCode_MouseMove;
            RegResize();

            GetHostIPTimer.Tick += GetHostIPTimer_Tick; //获取设备状态定时器
            GetHostIPTimer.Interval = TimeSpan.FromSeconds(3);
            GetHostIPTimer.Start();
        }

        /// <summary>
        /// Animates svMain toward endPos in ten equal steps, one per tick. With start 0 and end
        /// 500, each tick adds 50. It stops after ten counted steps, or when the offset has covered
        /// the distance (snapping to endPos), or at once if grdMain is not visible.
        /// </summary>
        void ScrollTimer_Tick(object sender, EventArgs e)
        {
            if (grdMain.Visibility != System.Windows.Visibility.Visible)
            {
                scrollTimer.Stop();
                return;
            }
            double dis = (endPos - startPos) / 10;  //计数器每次的移动量 
            if (timerCnt == 10)
                scrollTimer.Stop();
            else if (Math.Abs(svMain.HorizontalOffset - startPos) >= Math.Abs(endPos - startPos)) //已到达结束量后停止定时器
            {
                timerCnt++;
                svMain.ScrollToHorizontalOffset(endPos);
                scrollTimer.Stop();
            }
            else
            {
                timerCnt++;
                svMain.ScrollToHorizontalOffset(svMain.HorizontalOffset + dis);
            }
        }

        /// <summary>
        /// Applies the language, wires the scroll animation, and shows the IP at once instead of
        /// waiting 3 seconds. It then loads the logo, preferring the branded img\&lt;config
        /// name&gt;\logo.png over img\logo.png.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetLanguage();
            scrollTimer.Tick += new EventHandler(ScrollTimer_Tick);
            GetHostIPTimer_Tick(null, null); //更新IP地址
            string imgDir = App.StartupPath + @"\img";
            if (AppCfg.CurrentAppConfig != null && File.Exists(imgDir + @"\" + AppCfg.CurrentAppConfig.Name + @"\logo.png"))
            {
                BitmapImage bimg = new BitmapImage(new Uri(imgDir + @"\" + AppCfg.CurrentAppConfig.Name + @"\logo.png", UriKind.RelativeOrAbsolute));
                imgLogo.ImageSource = bimg;
            }
            else if (File.Exists(imgDir + @"\logo.png"))
            {
                BitmapImage bimg = new BitmapImage(new Uri(imgDir + @"\logo.png", UriKind.RelativeOrAbsolute));
                imgLogo.ImageSource = bimg;
            }
        }

        /// <summary>
        /// Clears the level meters of every GainControl in gainGrid2; the work is queued to the UI
        /// thread, so this can be called from any thread.
        /// </summary>
        public void ClearVU()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (object ctl in gainGrid2.Children)
                {
                    GainControl gc = ctl as GainControl;
                    if (gc != null)
                    {
                        gc.ClearVU();
                    }
                }
            }));
        }

        /// <summary>
        /// Runs on the UI thread as a DispatcherTimer tick, and also directly from Loaded with null
        /// arguments.
        /// </summary>
        private void GetHostIPTimer_Tick(object sender, EventArgs e)
        {
            String ips = DevOperate.UdpSend.GetHostIP();
            txtIP.Text = @"IP: " + ips;
            ttIP.Content = txtIP.Text;
        }

        /// <summary>
        /// 关闭线程
        /// </summary>
        /// <param name="type">-1:关闭所有线程</param>
        private void StopThread(int type)
        {
            // Type codes match PortType: 0 serial, 2 USB, 3 UDP, 5 TCP. Each case closes the
            // channel, clears IsBackground, stops the send thread and detaches the state handlers.
            // Other codes do nothing.
            switch (type)
            {
                //关闭串口
                case 0:
                    DevOperate.PortHelper.CloseComPort();
                    DevOperate.DataSend.SendThd.IsBackground = false;
                    DevOperate.DataSend.SendThreadClose();
                    DevOperate.DataSend.DevOffLine -= Dev_ConnectStateChanged;
                    DevOperate.DataSend.DevReconnect -= Dev_ConnectStateChanged;
                    break;

                //关闭USB
                case 2:
                    DevOperate.UsbDataSend.CloseUSB();
                    DevOperate.UsbDataSend.SendThd.IsBackground = false;
                    DevOperate.UsbDataSend.SendThreadClose();
                    DevOperate.UsbDataSend.DevOffLine -= Dev_ConnectStateChanged;
                    DevOperate.UsbDataSend.DevReconnect -= Dev_ConnectStateChanged;
                    break;

                //关闭UDP
                case 3:
                    DevOperate.UdpSend.SendThd.IsBackground = false;
                    DevOperate.UdpSend.SendThreadClose();
                    DevOperate.UdpSend.DevOffLine -= Dev_ConnectStateChanged;
                    DevOperate.UdpSend.DevReconnect -= Dev_ConnectStateChanged;
                    // For UDP, every project row's queued frames are emptied, but only rows with
                    // PortType 3 and a non-empty ip have their socket closed.
                    if (DevOperate.CSysMess.ProjectDt != null)
                    {
                        foreach (DataRow dr in DevOperate.CSysMess.ProjectDt.Rows)
                        {
                            //清空设备指令集合
                            if (DevOperate.UdpSend.DevFrameList.ContainsKey(dr["guid"].ToString()))
                                DevOperate.UdpSend.DevFrameList[dr["guid"].ToString()].Clear();
                            //关闭UDP（IP不为空时）
                            if (dr["PortType"].ToString().Equals("3") && dr["ip"].ToString().Length > 0)
                                DevOperate.UdpSend.CloseUDP(dr["ip"].ToString());
                        }
                    }
                    onlineTestKeys.Clear();
                    broadcastKeys.Clear();
                    break;

                //关闭TCP
                case 5:
                    DevOperate.TcpSend.SendThd.IsBackground = false;
                    DevOperate.TcpSend.SendThreadClose();
                    DevOperate.TcpSend.DevOffLine -= Dev_ConnectStateChanged;
                    DevOperate.TcpSend.DevReconnect -= Dev_ConnectStateChanged;
                    // Same per-row cleanup for TCP, closing connections only for rows with
                    // PortType 5 and a non-empty ip.
                    if (DevOperate.CSysMess.ProjectDt != null)
                    {
                        foreach (DataRow dr in DevOperate.CSysMess.ProjectDt.Rows)
                        {
                            //清空设备指令集合
                            if (DevOperate.TcpSend.DevFrameList.ContainsKey(dr["guid"].ToString()))
                                DevOperate.TcpSend.DevFrameList[dr["guid"].ToString()].Clear();
                            //关闭TCP（IP不为空时）
                            if (dr["PortType"].ToString().Equals("5") && dr["ip"].ToString().Length > 0)
                                DevOperate.TcpSend.CloseTCP(dr["ip"].ToString());
                        }
                    }
                    onlineTestKeys.Clear();
                    broadcastKeys.Clear();
                    break;
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        /// <param name="type">-1:初始化所有线程</param>
        private void StartThread(int type)
        {
            // -1 starts all four senders; any other code starts only the sender for that PortType.
            // Each start adds the handlers again, so starting the same type twice needs a
            // StopThread in between.
            if (type == -1)
            {
                //启动RS232
                DevOperate.DataSend.SendThreadStart();
                DevOperate.DataSend.SendThd.IsBackground = true;
                DevOperate.DataSend.DevOffLine += Dev_ConnectStateChanged;
                DevOperate.DataSend.DevReconnect += Dev_ConnectStateChanged;

                //启动USB
                DevOperate.UsbDataSend.SendThreadStart();
                DevOperate.UsbDataSend.SendThd.IsBackground = true;
                DevOperate.UsbDataSend.DevOffLine += Dev_ConnectStateChanged;
                DevOperate.UsbDataSend.DevReconnect += Dev_ConnectStateChanged;

                //启动UDP
                DevOperate.UdpSend.SendThreadStart();
                DevOperate.UdpSend.SendThd.IsBackground = true;
                DevOperate.UdpSend.DevOffLine += Dev_ConnectStateChanged;
                DevOperate.UdpSend.DevReconnect += Dev_ConnectStateChanged;

                //启动TCP
                DevOperate.TcpSend.SendThreadStart();
                DevOperate.TcpSend.SendThd.IsBackground = true;
                DevOperate.TcpSend.DevOffLine += Dev_ConnectStateChanged;
                DevOperate.TcpSend.DevReconnect += Dev_ConnectStateChanged;
            }
            else
            {
                switch (type)
                {
                    //启动RS232
                    case 0:
                        DevOperate.DataSend.SendThreadStart();
                        DevOperate.DataSend.SendThd.IsBackground = true;
                        DevOperate.DataSend.DevOffLine += Dev_ConnectStateChanged;
                        DevOperate.DataSend.DevReconnect += Dev_ConnectStateChanged;
                        break;

                    //启动USB
                    case 2:
                        DevOperate.UsbDataSend.SendThreadStart();
                        DevOperate.UsbDataSend.SendThd.IsBackground = true;
                        DevOperate.UsbDataSend.DevOffLine += Dev_ConnectStateChanged;
                        DevOperate.UsbDataSend.DevReconnect += Dev_ConnectStateChanged;
                        break;

                    //启动UDP
                    case 3:
                        DevOperate.UdpSend.SendThreadStart();
                        DevOperate.UdpSend.SendThd.IsBackground = true;
                        DevOperate.UdpSend.DevOffLine += Dev_ConnectStateChanged;
                        DevOperate.UdpSend.DevReconnect += Dev_ConnectStateChanged;
                        break;

                    //启动TCP
                    case 5:
                        DevOperate.TcpSend.SendThreadStart();
                        DevOperate.TcpSend.SendThd.IsBackground = true;
                        DevOperate.TcpSend.DevOffLine += Dev_ConnectStateChanged;
                        DevOperate.TcpSend.DevReconnect += Dev_ConnectStateChanged;
                        break;
                }
            }
        }

        /// <summary>
        /// 离线单个或所有设备
        /// </summary>
        /// <param name="devguid">为空判定为所有设备都离线</param>
        private void OfflineDevice(string devguid = "")
        {
            // An empty devguid matches every row, and deleted rows or rows without a DevMess are
            // skipped. A DIF440 device that is online and already read goes through its tile's
            // OnOffLine. Any other device is marked offline, has its read flag reset to F and its
            // tile redrawn. Each matching row must have a tile in _deviceMap.
            if (DevOperate.CSysMess.ProjectDt == null) return;
            foreach (DataRow dr in DevOperate.CSysMess.ProjectDt.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    var mess = dr["mess"] as DevOperate.DevMess;
                    if (mess == null)
                    {
                        continue;
                    }
                    var guid = dr["guid"].ToString();
                    if (guid == devguid || devguid == "")
                    {
                        if (CSysMess.ProInterface[dr["proid"].ToString()] == DevInterface.DIF440 && mess.Online && dr["read"].ToString() == "T")
                        {
                            _deviceMap[guid].OnOffLine();
                        }
                        else
                        {
                            mess.Online = false;
                            dr["read"] = "F";
                            _deviceMap[guid].SetState();
                        }
                    }
                }
            }
        }

        public void RemoveDevice(String key)
        {
            // Looks the tile up by guid; unknown keys do nothing.
            if (_deviceMap.ContainsKey(key))
            {
                RemoveDevice(_deviceMap[key]);
            }
        }
        /// <summary>
        /// 移除一个设备
        /// </summary>
        public void RemoveDevice(DeviceItem item)
        {
            // Stops VU polling first if the selected device is being removed. The row is deleted
            // from ProjectDt by guid before the selection is cleared. The tile leaves the panel
            // and the map even when no row matched, but not when ProjectDt is null, since the
            // method returns before that.
            if (SelectedItem != null && item.Guid == SelectedItem.Guid)
            {
                ReadVU = false;
            }
            string guid = item.Guid;
            if (DevOperate.CSysMess.ProjectDt == null) return;
            DataRow[] drs = DevOperate.CSysMess.ProjectDt.Select(string.Format("guid='{0}'", guid));
            if (drs.Length != 0)
                DevOperate.CSysMess.ProjectDt.Rows.Remove(drs[0]);
            if (SelectedItem == item)
                SelectedItem = null;
            devicePanel.Children.Remove(item);
            _deviceMap.Remove(guid);
        }

        //未连接的设备，点击设备加入选择按钮
        public void AddDevice(DevMess dm, string name, string guid, DataRow dr)
        {
            // A new guid gets a tile, with a NetDev attached only when it has a non-blank IP.
            // Tiles raise Click instead of selecting themselves. For an existing UDP or TCP device
            // (PortType 3 or 5), only the shown name and state are refreshed; other existing
            // devices are left alone.
            if (!_deviceMap.ContainsKey(guid))
            {
                DeviceItem newItem = new DeviceItem();
                newItem.Text = DevHelper.GetDeviceShowName(dr);
                newItem.Guid = guid;
                newItem.Row = dr;
                if (dr["NetDev"] != null)
                {
                    NetDev dev = dr["NetDev"] as NetDev;
                    if (dev != null && !string.IsNullOrEmpty(dev.IP) && dev.IP.Trim().Length > 0)
                        newItem.NetDevics = dev;
                }
                newItem.KeyDown += Item_KeyDown;
                newItem.ClickToSelect = false;
                newItem.Click += Item_Click;
                _deviceMap[guid] = newItem;
                newItem.SetState();
                devicePanel.Children.Add(newItem);
            }
            else if (dr["PortType"].ToString().Equals("3") || dr["PortType"].ToString().Equals("5"))
            {
                DeviceItem item = _deviceMap[guid];
                item.Text = DevHelper.GetDeviceShowName(dr);
                item.ClickToSelect = false;
                item.SetState();
            }
        }
        //已连接的设备：界面连线按钮按下
        public void AddDevice(string name, string guid, DataRow dr, NetDev netDev)
        {
            // Adds a tile carrying the given NetDev; an already registered guid is left untouched.
            if (!_deviceMap.ContainsKey(guid))
            {
                DeviceItem newItem = new DeviceItem();
                newItem.Text = DevHelper.GetDeviceShowName(dr);
                newItem.Guid = guid;
                newItem.Row = dr;
                newItem.NetDevics = netDev;
                newItem.KeyDown += Item_KeyDown;
                newItem.ClickToSelect = false;
                newItem.Click += Item_Click;
                _deviceMap[guid] = newItem;
                newItem.SetState();
                devicePanel.Children.Add(newItem);
            }
        }

        public static void UpdateDevice()
        {
            // Sends the current device's guid, row and DevMess to UpdateDeviceInfo subscribers;
            // guid is null when no device is current.
            if (updateDeviceInfo != null)
            {
                updateDeviceInfo(CSysMess.CurDevRow == null ? null : CSysMess.CurDevRow["guid"].ToString(), CSysMess.CurDevRow, CSysMess.CurMess);
            }
        }

        public static void UpdateGainControl()
        {
            // Same broadcast for UpdateGainUI subscribers.
            if (updateGainUI != null) updateGainUI(CSysMess.CurDevRow == null ? null : CSysMess.CurDevRow["guid"].ToString(), CSysMess.CurDevRow, CSysMess.CurMess);
        }

        /// <summary>
        /// 保存设备
        /// </summary>
        /// <returns>成功返回true;否则返回false</returns>
        private bool PcSave(ref bool IsUserCancel)
        {
            // Saves to CSysMess.SavePath, asking for a .NetPro file when no path is set. No
            // project, or a cancelled dialog, returns false with IsUserCancel true. An empty
            // chosen name returns false with IsUserCancel false. Otherwise the method returns
            // AppCommon.PcSave's result with IsUserCancel false.
            if (CSysMess.ProjectDt == null)
            {
                IsUserCancel = true;
                return false;
            }
            else
            {
                String pathTemp = CSysMess.SavePath;
                if (pathTemp == null || pathTemp == "")//另存为
                {
                    bool isbreak = true;
                    string docPath = App.StartupPath;
                    using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
                    {
                        dialog.Filter = "Pro files(*.NetPro)|*.NetPro";
                        dialog.FilterIndex = 2;
                        dialog.RestoreDirectory = true;
                        dialog.InitialDirectory = docPath;
                        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        {
                            IsUserCancel = true;
                            isbreak = false;
                        }
                        else
                        {
                            if (dialog.FileName == "")
                            {
                                AppCommon.ShowTips("M0038");
                                IsUserCancel = false;
                                isbreak = false;
                            }
                            else
                            {
                                pathTemp = dialog.FileName;

                                #region 不需要输入保存产品名
                                string[] strs = pathTemp.Split('\\');
                                string pro = strs[strs.Length - 1].Split('.')[0];
                                #endregion
                            }
                        }
                    }
                    // Leaves when the dialog gave no usable path; isbreak is false in both of
                    // those cases.
                    if (!isbreak) return isbreak;
                }
                var result = AppCommon.PcSave(pathTemp);
                IsUserCancel = false;
                return result;
            }
        }

        public static void UpdateMix(string channel)
        {
            // Passes the channel along with the current row and DevMess.
            if (UpdateAutoMix != null) UpdateAutoMix(channel, CSysMess.CurDevRow, CSysMess.CurMess);
        }

        /// <summary>
        /// 清除工程信息
        /// </summary>
        private bool ClearPro()
        {
            //工程未保存清空前询问是否保存工程
            if (DevOperate.CSysMess.ProjectDt != null)
            {
                #region 先判断是否有未保存的修改
                // A project counts as unsaved if any row is added, modified or deleted, or if
                // Saved is false; an empty table never prompts.
                bool nochange = true;
                foreach (DataRow dr in DevOperate.CSysMess.ProjectDt.Rows)
                {
                    if (dr.RowState != DataRowState.Unchanged)
                    {
                        nochange = false; break;
                    }
                }
                #endregion
                if ((!nochange || !CSysMess.Saved) && DevOperate.CSysMess.ProjectDt.Rows.Count != 0)
                {
                    // Yes saves first, and the clear is abandoned if saving is cancelled or fails;
                    // Cancel abandons it; No clears without saving.
                    System.Windows.Forms.DialogResult result = AppCommon.ShowYesNoCancelAndQuestion("M0050");
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        var IsCancelled = false;
                        var tipsResult = PcSave(ref IsCancelled);//保存工程
                        if (IsCancelled) return false;                      
                        if (!tipsResult)
                        {
                            AppCommon.ShowTips("M0008");
                            return false;
                        }
                    }
                    else if (System.Windows.Forms.DialogResult.Cancel == result)
                    {
                        return false;
                    }
                }

                // Clearing SelectedItem first hides the device layouts. Then the tiles, all four
                // send queues and the project and group tables are emptied, and Saved and SavePath
                // are reset. The method also returns true when there is no project table.
                SelectedItem = null;
                devicePanel.Children.Clear();
                _deviceMap.Clear();
                DevOperate.DataSend.DevFrameList.Clear();
                DevOperate.UsbDataSend.DevFrameList.Clear();
                DevOperate.TcpSend.DevFrameList.Clear();
                DevOperate.UdpSend.DevFrameList.Clear();
                DevOperate.CSysMess.Saved = false;
                DevOperate.CSysMess.SavePath = "";//工程名清空
                DevOperate.CSysMess.ProjectDt.Rows.Clear();//清空工程信息
                DevOperate.CSysMess.GroupDt.Rows.Clear();//清空组分信息
            }          
            return true;
        }
        /// <summary>
        /// 读取工程文件，并下载设备
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool OpenProSave(string path)
        {
            // Returns false when the file is missing, or when any step throws (after showing a tip
            // and logging the exception); otherwise returns true.
            bool result = true;
            if (!File.Exists(path)) return false;
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Reads the whole file and deserializes it; the result must be a SysPreset, or
                    // the cast throws into the catch.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, (int)fileStream.Length);
                    fileStream.Close();
                    object obj = ObjHelper.DeserializeObject(buffer);//反序列化工程文件
                    SysPreset prePro = (SysPreset)obj;

                    // ResolvePcSave fills CSysMess.ProjectDt, and the loop below turns those rows
                    // into tiles.
                    AppCommon.ResolvePcSave(prePro);//解析工程

                    #region 加载设备
                    // Rows carrying a NetDev are TCP-connected to its IP and port and get a tile
                    // with that endpoint; other rows use the DevMess overload.
                    foreach (DataRow dr in DevOperate.CSysMess.ProjectDt.Rows)
                    {
                        DevMess newDev = dr["mess"] as DevMess;
                        string devname = DataOpr.ToString(dr["devname"], "{0}", ""), guid = DataOpr.ToString(dr["guid"], "{0}", "");
                        NetDev dev = dr["NetDev"] as NetDev;
                        if(dev!=null) 
                        { 
                            DevOperate.TcpSend.ConnectTCP(dev.IP, (int)(dev.PortNo));
                            AddDevice(devname, guid, dr, dev);
                        }
                        else
                            AddDevice(newDev, devname, guid, dr);
                    }
                    #endregion

                    //文件读取成功
                    DevOperate.CSysMess.Saved = true;
                    // Records the path both as the current save path and in the stored system
                    // settings, then persists the settings, so later plain saves write back to
                    // this file.
                    DevOperate.CSysMess.SavePath = path;
                    DevOperate.CSysMess.SystemSet.NetSavePath = path;
                    DevOperate.CCommon.SaveSystemSet();
                    string[] pathTemp = path.Split('\\');
                    string pro = pathTemp[pathTemp.Length - 1].Split('.')[0];
                }
            }
            catch (Exception e)
            {
                AppCommon.ShowTips("M0013");
                LogHelper.WriteLog(DevOperate.CSysMess.DBConnecting, e);
                return false;
            }
            return result;
        }

        #region 事件
        /// <summary>
        /// 设备面板按下键盘
        /// </summary>
        private void Item_KeyDown(object sender, KeyEventArgs e)
        {
            DeviceItem item = sender as DeviceItem;
            if (e.Key == Key.Delete)
            {
            }
        }

        /// <summary>
        /// Refreshes every listed channel except the strip that raised the change, then the input
        /// and output total buttons. When gainControl is null, all listed channels refresh. Each
        /// channel must be one of the sixteen mapped strips.
        /// </summary>
        public void Gain_GainUpdated(GainControl gainControl, string[] channels)
        {
            foreach (String channel in channels)
            {
                if (gainControl == null || channel != gainControl.Channel)
                {
                    _gainControlMap[channel].UpdateGain(CSysMess.CurMess);
                }
            }
            totalIn.UpdateButton(CSysMess.CurMess);
            totalOut.UpdateButton(CSysMess.CurMess);
        }

        /// <summary>
        /// Offline and reconnect callback from the senders; the argument is the device key used in
        /// _deviceMap.
        /// </summary>
        private void Dev_ConnectStateChanged(string proId)
        {
            if (_deviceMap.ContainsKey(proId))
            {
                _deviceMap[proId].SetState();
            }
        }

        /// <summary>
        /// Runs on a timer thread. It builds a VU frame only when polling is on, a project and a
        /// current device exist, and that device's queue on its channel is empty, so VU requests
        /// never pile up behind pending commands.
        /// </summary>
        private void VUTm_Elapsed(object sender, ElapsedEventArgs e)
        {
            //只会在等待指令反馈成功后再发送读取VU
            if (!ReadVU || CSysMess.ProjectDt == null || CSysMess.ProjectDt.Rows.Count == 0 || CSysMess.CurDevRow == null || CSysMess.CurMess == null) return;
            string guid = CSysMess.CurDevRow["guid"].ToString();
            // ContainsKeyForDevFrame returns the channel code whose queue holds this guid, or -1
            // when none does; any other code skips the queue check.
            switch (FrameBuild.ContainsKeyForDevFrame(guid))
            {
                case -1: return;
                case 0:
                    if (DataSend.DevFrameList[guid].Count > 0) return;
                    break;
                case 2:
                    if (UsbDataSend.DevFrameList[guid].Count > 0) return;
                    break;
                case 3:
                    if (DevOperate.UdpSend.DevFrameList[guid].Count > 0) return;
                    break;
                case 5:
                    if (DevOperate.TcpSend.DevFrameList[guid].Count > 0) return;
                    break;
            }
            FrameBuild.BuildVuFrame(CSysMess.CurDevRow);
        }

        /// <summary>
        /// Clicking the current device does nothing. Otherwise the tile is selected, VU is paused
        /// and the meters cleared, and the row is read. A tile without DevMess resumes VU at once.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            DeviceItem item = sender as DeviceItem;
            if (item.Row == CSysMess.CurDevRow) return;
            SelectedItem = item;//点击设备：切换按钮图片后开始读取数据
            ReadVU = false;
            ClearVU();
            btnUpgrade.IsEnabled = item.Row!=null;
            DevDataHelper.BeginRead(item.Row, 0);
            if (item.Mess == null) ReadVU = true;
            if (item.Mess != null && item.Mess.Online)
            {
                item.SetState();//设备标题对应的读取状态
            }
        }
        #endregion

        #region 主窗口
        /// <summary>
        /// Drags the window on a left press, unless the event source is a FrmBase; the event is
        /// marked handled either way.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is FrmBase) return;//是EQ的话不能移动主窗口
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears each sender's isAppRunning flag before Close, so the senders are told the app is
        /// ending before Closing runs.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DevOperate.DataSend.isAppRunning = false;
            DevOperate.UsbDataSend.isAppRunning = false;
            DevOperate.TcpSend.isAppRunning = false;
            DevOperate.UdpSend.isAppRunning = false;
            this.Close();
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles the maximized state and centres the window in the work area using MaxWidth and
        /// MaxHeight. MoveMode is cleared so the size change is not forced to the design ratio.
        /// </summary>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            MoveMode = "";
            this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            this.Left = (this.MaxWidth - this.Width) / 2;
            this.Top = (this.MaxHeight - this.Height) / 2;
        }

        /// <summary>
        /// 扫描设备
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            //网络扫描前，检查网卡配置数据
            if (CSysMess.SystemSet.PortType == 3)
            {
                // Before a UDP scan, the Dante network config is loaded; an interface index of 0
                // stops the scan with a tip.
                DanteOpr.LoadConfig();
                if (DanteOpr.NetworkInterfaceIndex0 == 0)
                {
                    AppCommon.ShowTips("M0094"); return;
                }
            }
            //防止下位机重复上传设备信息
            DevOperate.DataReceive.ReadNameEvent -= ReadNameEvent;
            DevOperate.DataReceive.AddDeviceEvents -= AddDeviceEvents;
            // The name and add-device handlers are detached before the scan and reattached after
            // it, so repeated scans keep exactly one subscription each.
            BiultNet bn = new BiultNet(this);
            bn.Finished += Bn_Finished;
            bn.Refresh();
            DevOperate.DataReceive.ReadNameEvent += ReadNameEvent;
            DevOperate.DataReceive.AddDeviceEvents += AddDeviceEvents;
        }
        /// <summary>
        /// Unhooks itself from this BiultNet, then forces a refresh so every found device is read.
        /// </summary>
        void Bn_Finished(BiultNet bn)
        {
            bn.Finished -= Bn_Finished;
            DevDataHelper.ForceRefresh(); //搜索到所有设备发送读取指令                
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Two behaviours. After a MyComboBox popup closes, the next move over a MyComboBox placed
        /// directly in stackMenu simulates a left click. While a MyGrid press is active and the big
        /// EQ is closed, horizontal mouse motion scrolls svMain the opposite way: dragging right by
        /// 30 pixels lowers the offset by 30.
        /// </summary>
        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (MyComboBox.IsPopupClosed)
            {
                MyComboBox.IsPopupClosed = false;
                MyComboBox btn = e.Source as MyComboBox;
                if (btn != null && btn.Parent == stackMenu)
                {
                    MouseOpr.Click(MouseButton.Left);
                }
            }
            if (MyGrid.IsMouseDown)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (grdBigEQ.Visibility != System.Windows.Visibility.Visible)//未打开Big EQ时，拖动滚动主界面
                    {
                        var movePoint = MouseOpr.GetCursorWpfPos();

                        var moveDis = movePoint - MyGrid.MouseDownPoint;
                        svMain.ScrollToHorizontalOffset(svMain.HorizontalOffset - moveDis.X);

                        // Resets the reference point so each move applies only its own delta.
                        MyGrid.MouseDownPoint = movePoint;
                        e.Handled = true;
                    }
                }
                else
                {
                    // Once the left button is up, drag-scroll mode ends.
                    MyGrid.IsMouseDown = false;
                }
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion

        #region 菜单条按钮事件
        /// <summary>
        /// 通讯方式设置
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same connection dialog as the port button.
            btnPort_Click(sender, e);
        }

        /// <summary>
        /// 设备文件读写功能
        /// </summary>
        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            FrmPCPresent frmPC = new FrmPCPresent();
            frmPC.ShowDialog();
        }

        /// <summary>
        /// 设置通讯方式
        /// </summary>
        private void btnPort_Click(object sender, RoutedEventArgs e)
        {
            FrmConnection frmConnection = new FrmConnection();
            frmConnection.ShowDialog();
        }

        /// <summary>
        /// 摄像头
        /// </summary>
        private void btnCamera_Click(object sender, RoutedEventArgs e)
        {
            FrmCamera frmCamera = new FrmCamera();
            frmCamera.ShowDialog();
        }

        /// <summary>
        /// 通道名称管理
        /// </summary>
        private void btnChannelManage_Click(object sender, RoutedEventArgs e)
        {
            FrmChannelNames frmChannelNames = new FrmChannelNames();
            frmChannelNames.ShowDialog();
        }
        /// <summary>
        /// 通道调音复制
        /// </summary>
        private void btnChannelCopy_Click(object sender, RoutedEventArgs e)
        {
            FrmChannelCopy frmChannelCopy = new FrmChannelCopy();
            frmChannelCopy.ShowDialog();
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //保存工程文件
            bool isbreak = false;
            // isbreak receives PcSave's cancel flag; a cancelled save shows no tip.
            bool result = PcSave(ref isbreak);
            if (isbreak) return;
            if (result)
            {
                AppCommon.ShowTips("M0024");
            }
            else
            {
                AppCommon.ShowTips("M0008");
            }
        }

        /// <summary>
        /// 另存为
        /// </summary>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            //保存工程文件
            String fileName = CSysMess.SavePath;
            // Always asks for a path and saves there; CSysMess.SavePath is not assigned here. The
            // outcome is reported by a tip.
            string docPath = App.StartupPath;
            using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Filter = "Pro files(*.NetPro)|*.NetPro";
                dialog.FilterIndex = 2;
                dialog.RestoreDirectory = true;
                dialog.InitialDirectory = docPath;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (dialog.FileName == "")
                    {
                        AppCommon.ShowTips("M0038");
                    }
                    else
                    {
                        fileName = dialog.FileName;
                        bool result = AppCommon.PcSave(fileName);
                        if (result)
                        {
                            AppCommon.ShowTips("M0024");
                        }
                        else
                        {
                            AppCommon.ShowTips("M0008");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 打开
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            //当设备都断开时并且判断之前的数据是否需要保存
            if (DevOperate.CSysMess.Connected)
            {
                // Opening a project is refused while CSysMess.Connected is true.
                AppCommon.ShowTips("M0011");
            }
            else
            {
                //从指定路径打开工程文件
                string docPath = App.StartupPath;
                using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Filter = "Pro files(*.NetPro)|*.NetPro";
                    dialog.FilterIndex = 2;
                    dialog.RestoreDirectory = true;
                    dialog.InitialDirectory = docPath;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // ClearPro may prompt to save, and a false result leaves the current
                        // project open. After a clear, Offline is reset and all send queues are
                        // emptied before loading.
                        bool clear = ClearPro();
                        if (clear)
                        {
                            DevOperate.CSysMess.Offline = false;
                            DevOperate.DataSend.DevFrameList.Clear();
                            DevOperate.UsbDataSend.DevFrameList.Clear();
                            DevOperate.UdpSend.DevFrameList.Clear();
                            DevOperate.TcpSend.DevFrameList.Clear();
                            string fileName = dialog.FileName;
                            //读取工程
                            OpenProSave(fileName);
                        }
                    }
                }
            }
        }

        public void UpdateGain()
        {
            // Re-reads every gain strip from the current DevMess, then updates the total buttons
            // and the selected tile's state.
            _gainControlList.ForEach(d => d.UpdateGain(CSysMess.CurMess));

            totalIn.UpdateButton(CSysMess.CurMess);
            totalOut.UpdateButton(CSysMess.CurMess);
            if (SelectedItem != null)
                SelectedItem.SetState();
        }

        /// <summary>
        /// 获取音量及设备参数
        /// </summary>
        private void btnLink_Click(object sender, RoutedEventArgs e)
        {
            // Reads all device data before showing the link dialog; on OK only subscribers for the
            // current device are notified.
            DevDataHelper.ReadAllDevData();

            FrmNetLink frmNetLink = new FrmNetLink();
            bool? b = frmNetLink.ShowDialog();
            if (b == true && CSysMess.CurDevRow != null)
                UpdateDevice();//只刷新当前设备
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Offers a boot save for each online, read DIF440 device, then either auto-saves or
            // runs ClearPro; a false ClearPro cancels the close. Any exception is swallowed, so
            // the window still closes.
            try
            {
                foreach (KeyValuePair<string, DeviceItem> map in _deviceMap)
                {
                    DataRow dr = map.Value.Row;
                    DevMess dm = map.Value.Mess;
                    // Each tile's row must have a proid known to ProInterface; AskSave runs only
                    // when the earlier conditions hold.
                    if (CSysMess.ProInterface[dr["proid"].ToString()] == DevInterface.DIF440 && dm.Online && dr["read"].ToString() == "T" && map.Value.AskSave())
                    {
                        FrmPCPresent.SaveToBoot(dr, dm);
                    }
                }
                if (DevOperate.CSysMess.SystemSet.AutoSave)
                {
                    bool isbreak = false;
                    bool result = PcSave(ref isbreak);//自动保存工程文件
                }
                else
                {
                    bool clear = ClearPro();
                    if (!clear)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // Empties the project table, then closes the serial port and the serial send
                // thread on the way out.
                CSysMess.ProjectDt.Rows.Clear();
                PortHelper.CloseComPort();
                DevOperate.DataSend.SendThreadClose();
            }
            catch
            {

            }
        }

        private void btnDisConnect_Click(object sender, RoutedEventArgs e)
        {
            // Takes only the current device offline, stopping VU and setting CSysMess.Offline
            // first.
            if (CSysMess.CurDevRow != null)
            {
                ReadVU = false;
                CSysMess.Offline = true;
                OfflineDevice(CSysMess.CurDevRow["guid"].ToString());
            }
        }
        #endregion
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the current device using the selected tile's network endpoint, so
            // SelectedItem is expected to match CurDevRow.
            if (CSysMess.CurDevRow != null)
            {
                DataRow dr = CSysMess.CurDevRow;
                DevDataHelper.RefreshSingle(dr, SelectedItem.NetDevics);
            }
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            FrmAbout frmAbout = new FrmAbout();
            frmAbout.ShowDialog();
        }

        #region 菜单区按钮，底图，Scrollviewer

        /// <summary>
        /// Home菜单按钮在外部选中，菜单区全部不选中
        /// </summary>
        private void btnHome_DIF440_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // useEffect is off so clearing the DIF440 menu buttons does not feed back into
            // btn_IsSelectedChanged. The null check lets this run before those buttons are
            // assigned.
            useEffect = false;
            if (btnHome_DIF440.IsSelected)
            {
                //快捷菜单状态修改
                if (btnInput_DIF440 != null && btnOutput_DIF440 != null)
                {
                    btnInput_DIF440.IsSelected = btnOutput_DIF440.IsSelected = false;
                    
                }
            }
            useEffect = true;
        }
        /// <summary>
        /// Home菜单按钮在外部选中，菜单区全部不选中
        /// </summary>
        private void btnHome_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Selecting Home deselects every side menu button without triggering
            // btn_IsSelectedChanged. The home page shows only while Home is selected and the DF45
            // button bar is visible.
            useEffect = false;
            if (btnHome.IsSelected)//该菜单选中时，将其他所有菜单全部取消选中
            {
                //快捷菜单状态修改
                btnExtend.IsSelected = btnInput.IsSelected = btnPeq_In.IsSelected = btnNoiseGate.IsSelected = btnLimit.IsSelected = btnAFC.IsSelected =
                btnDelay_In.IsSelected = btnAutoMix.IsSelected = btnAutoMix.IsSelected = btnOutput.IsSelected = btnMatrixMix.IsSelected = btnPeq_Out.IsSelected =
                btnDelay_Out.IsSelected = btnComp_Out.IsSelected = false;
            }
            if (btnHome.IsSelected && bgBtn.Visibility == Visibility.Visible) grdHomepage.Visibility = Visibility.Visible;
            else grdHomepage.Visibility = Visibility.Collapsed;

            useEffect = true;
        }
        /// <summary>
        /// 菜单按钮联动set Home菜单按钮对应的IsSelected属性
        /// </summary>
        private void btn_IsSelectedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Home is selected exactly when no side menu button is selected. AFC, Extend and
            // AutoMix count only if the current device has that feature, since their buttons can
            // be selected while hidden. This needs CSysMess.CurMess to be set.
            if (useEffect)
            {
                bool hasFbProcess = CSysMess.CurMess.FeedBackList != null && CSysMess.CurMess.FeedBackList.Count > 0 && btnAFC.IsSelected;
                bool hasExtProcess = CSysMess.CurMess.ExtendList != null && CSysMess.CurMess.ExtendList.Count > 0 && btnExtend.IsSelected;
                bool hasMixer = CSysMess.CurMess.AutoMixOut != null && btnAutoMix.IsSelected;
                btnHome.IsSelected = !(hasFbProcess || hasExtProcess || hasMixer) && !btnInput.IsSelected && !btnPeq_In.IsSelected && !btnNoiseGate.IsSelected
                    && !btnLimit.IsSelected && !btnDelay_In.IsSelected && !btnMatrixMix.IsSelected && !btnOutput.IsSelected
                    && !btnMatrixMix.IsSelected && !btnPeq_Out.IsSelected && !btnDelay_Out.IsSelected && !btnComp_Out.IsSelected;
            }
        }
        #endregion

        /// <summary>
        /// Receive-layer callback for a discovered device, moved onto the UI thread. A device whose
        /// ProId has no module or default-value table is ignored. The unit name comes from the
        /// first DevListDt row with that proid, or stays empty.
        /// </summary>
        private void AddDeviceEvents(string key, BaseMode bm, ProDevInf inf)
        {
            //主线程执行
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                //接收到设备信息，生成新设备面板
                string newKey = key;
                if (!CSysMess.ModuleDt.ContainsKey(inf.ProId) || !CSysMess.DefValueDt.ContainsKey(inf.ProId))
                {
                    return;
                }
                string cpuid = "";
                DataRow[] drs = CSysMess.DevListDt.Select("proid=" + inf.ProId);
                if (drs.Length != 0)
                {
                    cpuid = drs[0]["devname"].ToString();//设备名称=设备类型
                }
                AddNewDevice(newKey, inf.ProId, cpuid, inf, bm);
            }));
        }
        //新设备对应的数据表
        private DataRow AddNewDevice(string newKey, uint devId, string devUint, ProDevInf inf, BaseMode bm)
        {
            // Builds or reuses the ProjectDt row for a found device and queues its first reads,
            // returning the row. It returns null without changes when a row with this guid already
            // has a proid, or when a non-zero ProId's CpuId already appears in the table.
            DataRow[] drs = null;
            if (CSysMess.ProjectDt != null)
            {
                drs = CSysMess.ProjectDt.Select("guid='" + newKey + "'");
                if (drs.Length != 0)
                {
                    if (drs[0]["proid"] != null && !string.IsNullOrEmpty(drs[0]["proid"].ToString())) return null;//认为已连接过的设备
                }
                //新搜索到的设备如果已存在列表中也不添加
                if (inf.ProId != 0)
                {
                    //判断是否已经添加过此设备，如果添加过不再赋值
                    DataRow[] dd = CSysMess.ProjectDt.Select("cpuid='" + inf.CpuId + "'");
                    if (dd.Length != 0)
                    {
                        return null;
                    }
                }
            }
            // Creates the project table on first use.
            if (CSysMess.ProjectDt == null)
            {
                DevHelper.InlitTable();
            }
            CSysMess.IsAddNew = true;
            DataRow dr = null;
            // A row with this guid but no proid is filled in place; otherwise a new row is created
            // and added only after its fields are set.
            if (drs == null || drs.Length == 0) dr = CSysMess.ProjectDt.NewRow(); else dr = drs[0];

            dr["guid"] = newKey;//连接的IP和端口组成key
            dr["proid"] = devId;//设备列表采用的ID
            dr["read"] = "F";
            // xh is the next automatic sequence number in ProjectDt.
            dr["xh"] = CCommon.AutoId("", 0, "xh", CSysMess.ProjectDt);
            dr["addr1"] = inf.DevAddr1;
            dr["addr"] = inf.DevAddr;
            // cpuid starts at 0 and is replaced below only when ProId is not 0.
            dr["cpuid"] = 0;//cpuid
            dr["unit"] = devUint;//显示出来的设备型号
            dr["dt"] = CSysMess.ModuleDt[devId];//设备/模块对应的数据
            dr["defdt"] = CSysMess.DefValueDt[devId];//设备对应的默认值
            dr["defobj"] = CSysMess.ParamsDefMap[devId];
            dr["PortType"] = CSysMess.SystemSet.PortType;//端口类型
            if (drs == null || drs.Length == 0) CSysMess.ProjectDt.Rows.Add(dr);

            // The DevMess is built from the module and default tables for this proid and from its
            // interface.
            DevMess newDev = DevHelper.InlitDevMess(CSysMess.ModuleDt[devId], CSysMess.DefValueDt[devId], dr, CSysMess.ProInterface[dr["proid"].ToString()]);
            // A ProId of 0 leaves the DevMess offline, with no BaseMode or DevInf.
            if (inf.ProId != 0)
            {
                newDev.Online = true;
                newDev.BaseMode = bm;
                newDev.DevInf = inf;
                dr["cpuid"] = inf.CpuId.ToString();//cpuid
            }
            dr["mess"] = newDev;
            // Slot 1 holds the default archive: it is flagged in PresetFlag, which has 32 slots,
            // and named Default.
            DevArchive archive = AppCommon.BuildArchive(dr);
            newDev.Aarhive[1] = archive;
            newDev.PresetFlag = new byte[32];
            newDev.PresetFlag[1] = 1;
            newDev.ArchiveNames[1] = "Default";
            //初始化Route
            DevHelper.InitlRoute(dr);
            //初始化EQ
            List<int> listNum = new List<int>();
            // Each input with a PEQ list records its band count in eqshownum and gets empty preset
            // slots, EqPresetCount by InPeqCount, plus a name array. Inputs without a PEQ list get
            // neither. Outputs always get EQ, high-pass and low-pass preset arrays and a name
            // array.
            foreach (string key1 in newDev.InputNames.Keys)
            {
                if (!(newDev.PeqList.ContainsKey(key1))) continue;
                listNum.Add(newDev.PeqList[key1].Length);
                ProPeq[,] peqs = new ProPeq[CSysMess.EqPresetCount, newDev.InPeqCount];
                newDev.EqPreset.Add(key1, peqs);
                string[] presetNames = new string[CSysMess.EqPresetCount];
                newDev.EqPresetNames.Add(key1, presetNames);
            }
            dr["eqshownum"] = listNum;
            foreach (string key1 in newDev.OutputNames.Keys)
            {
                ProPeq[,] peqs = new ProPeq[CSysMess.EqPresetCount, newDev.OutPeqCount];
                newDev.EqPreset.Add(key1, peqs);
                ProHlpf[] hpf = new ProHlpf[CSysMess.EqPresetCount];
                newDev.HpfPreset.Add(key1, hpf);
                ProHlpf[] lpf = new ProHlpf[CSysMess.EqPresetCount];
                newDev.LpfPreset.Add(key1, lpf);
                string[] presetNames = new string[CSysMess.EqPresetCount];
                newDev.EqPresetNames.Add(key1, presetNames);
            }

            // Logs the key and the row's ip column. Three requests then go onto this device's
            // queue in order: the hardware version, then the device name under two function
            // indexes.
            Console.WriteLine("InitDev Key:" + newKey + "   IP :  " + dr["ip"].ToString());
            //硬件版本号
            DataFrame df = FrameBuild.BuildFrame(dr, newDev.HardwareVer, CFunIndex.CF45120HARDVER);
            FrameBuild.EnqueueDevFrame(newKey, df);
            //设备名称
            DataFrame df2 = FrameBuild.BuildFrame(dr, newDev.DevName, CFunIndex.CF45120NAME);
            FrameBuild.EnqueueDevFrame(newKey, df2);
            //设备名称
            DataFrame df3 = FrameBuild.BuildFrame(dr, newDev.DevName, CFunIndex.CF45DF515APPNAME);
            FrameBuild.EnqueueDevFrame(newKey, df3);

            return dr;
        }

        /// <summary>
        /// Name reply from a device, handled on the UI thread. The name is joined and trimmed of
        /// NUL padding and spaces, and an empty result keeps the old devname. Serial devices
        /// (PortType 0) also get an algorithm frame with SystemActive 0. The tile is then added or,
        /// for UDP and TCP, refreshed.
        /// </summary>
        private void ReadNameEvent(string key, ProDevName devName)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                DataRow[] drs = CSysMess.ProjectDt.Select(string.Format("guid='{0}'", key));//当设备列表中不存在文件中存在的设备
                if (drs.Length == 0)
                {
                    return;
                }
                DataRow dr = drs[0];
                string devname = string.Join("", devName.DevName).Trim('\0').Trim();
                if (devname != "") dr["devname"] = devname;
                if (dr["PortType"].ToString() == "0")
                {
                    ProDormancy time = new ProDormancy();
                    time.SystemActive = 0;
                    FrameBuild.BuildFrame(dr, time, CFunIndex.CF45120ALGORITHM, false);
                }
                AddDevice(dr["mess"] as DevMess, devname, key, dr);
            }));
        }
        private void btnDeviceManage_Click(object sender, RoutedEventArgs e)
        {
            //传IP地址和对应的设备
            Dictionary<string, NetDev> Ips = new Dictionary<string, NetDev>();
            // Collects IP-to-NetDev pairs for tiles with an endpoint and a non-empty IP, and
            // redraws every tile after the modal dialog closes.
            foreach (DeviceItem i in devicePanel.Children)
            {
                if (i.NetDevics!=null && i.NetDevics.IP.Length > 0)
                    Ips.Add(i.NetDevics.IP, i.NetDevics);
            }
            FrmDeviceManage frm = new FrmDeviceManage(Ips);
            frm.ShowDialog();
            foreach (KeyValuePair<string, DeviceItem> map in _deviceMap) map.Value.SetState();
        }

        #region 多语言切换
        public void SetLanguage()
        {
            // Applies the current language texts to this window; it is called from Loaded and on
            // every CurLanguageChanged.
            AppCommon.SetLanguage(this);
        }

        public virtual string GetText(string key)
        {
            // Looks up a text key for this window through AppCommon.
            return AppCommon.GetText(this, key);
        }

        // 鼠标滚轮
        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // When a NumberTextBox or Slider has keyboard focus, each wheel turn becomes an Up or
            // Down key press so the focused control steps its value. A zero Delta does nothing,
            // and the wheel event is not marked handled.
            IInputElement focus = System.Windows.Input.Keyboard.FocusedElement;
            if (focus is WpfApp.Control.NumberTextBox || focus is Slider)
            {
                // Delta:表示鼠标滚轮的滚动量，正数代表向上滚动，负数代表向下滚动。
                if (e.Delta > 0)

                {
                    KeyboardOpr.Press(Key.Up);
                    KeyboardOpr.Release(Key.Up);

                }
                else if (e.Delta < 0)
                {


                    KeyboardOpr.Press(Key.Down);
                    KeyboardOpr.Release(Key.Down);

                }



            }
        }
        #endregion

        private void btnConnectAll_Click(object sender, RoutedEventArgs e)
        {
            // Starts a refresh with both arguments null.
            DevDataHelper.Refresh(null, null);
        }

        private void btnDisConnectAll_Click(object sender, RoutedEventArgs e)
        {
            // Takes every device offline by calling OfflineDevice without a guid, after stopping
            // VU and setting CSysMess.Offline.
            ReadVU = false;
            CSysMess.Offline = true;
            OfflineDevice();
        }

        /// <summary>
        /// 菜单按钮：新建工程
        /// </summary>
        private void btnNewProject_Click(object sender, RoutedEventArgs e)
        {
            //删除所有设备
            if (CSysMess.ProjectDt != null)
            {
                // ClearPro may prompt to save; its result is not checked here.
                ClearPro();
            }
        }

        private void frmIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Scrolls to a form when its visibility changes, except while the Home handlers are
            // changing selections.
            if (useEffect)
            {
                FrmBase frm = sender as FrmBase;
                MoveToFrm(frm);
            }
        }
        private void MoveToFrm(FrmBase frm)
        {
            // Centres a visible form in the viewport. dis sums the rendered widths of the forms
            // before it in its StackPanel, adds half its own width and subtracts half of
            // mainGrid's width. With forms of 300 and 400 before a 500 wide target and a 1200 wide
            // grid, dis = 700 + 250 - 600 = 350. If mainGrid is wider than staMain, the target
            // offset is 0.
            if (frm != null && frm.Visibility == Visibility.Visible)
            {
                // The form's parent must be a StackPanel whose children are all FrmBase.
                StackPanel p = frm.Parent as StackPanel;
                int index = p.Children.IndexOf(frm);
                double dis = 0;
                double total = 0;
                for (int i = 0; i < p.Children.Count; i++)
                {
                    FrmBase f = p.Children[i] as FrmBase;
                    total += f.Width;
                    if (i < index) dis += f.RenderSize.Width;
                }
                dis += frm.Width / 2;
                dis -= mainGrid.ActualWidth / 2;
                double dis2 = dis;
                if (mainGrid.ActualWidth > staMain.ActualWidth)
                {
                    dis = 0;
                }

                double onceDis = svMain.HorizontalOffset;
                this.startPos = onceDis;
                this.endPos = dis;
                this.timerCnt = 0;
                scrollTimer.Start();
                scrollTimer.Interval = TimeSpan.FromMilliseconds(10);
            }
        }

        /// <summary>
        /// Every second, if the project is not empty, queues an online-test frame on the UI thread
        /// for each online tile; the whole tick is skipped while DevDataHelper is reading. When a
        /// current device exists, it and USB devices (PortType 2) are skipped. If the current row
        /// is detached or deleted, every device is skipped for that tick.
        /// </summary>
        private void OnlineTestTm_Elapsed(object sender, ElapsedEventArgs e)
        {
            //只有界面显示设备列表后才按照周期发送
            if (DevOperate.CSysMess.ProjectDt == null || DevOperate.CSysMess.ProjectDt.Rows.Count == 0) return;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (DevDataHelper.IsRead) return;//判断进度条状态
                foreach (KeyValuePair<string, DeviceItem> map in _deviceMap)
                {
                    if (map.Value.Mess == null || !map.Value.Mess.Online) continue;
                    if (DevOperate.CSysMess.CurDevRow != null)
                    {
                        if (DevOperate.CSysMess.CurDevRow.RowState == DataRowState.Detached || DevOperate.CSysMess.CurDevRow.RowState == DataRowState.Deleted) continue;
                        if (map.Key.Equals(DevOperate.CSysMess.CurDevRow["guid"].ToString())) continue;
                        if (DevOperate.DataOpr.ToString(map.Value.Row["PortType"], "{0}", "").Equals("2")) continue;
                    }
                    DataFrame df = FrameBuild.OnlineTest(map.Value.Row);
                    FrameBuild.EnqueueDevFrame(map.Key, df);
                }
            }));
        }

        #region 侧边菜单点击事件
        private void OpenFrm(object sender, FrmBase frm)
        {
            // Scrolls to the form only when the clicked button ended up selected; sender must be a
            // SelectableButton.
            SelectableButton btn = sender as SelectableButton;
            if (!btn.IsSelected) return;
            MoveToFrm(frm);
        }

        private void btnInput_Click(object sender, RoutedEventArgs e)
        {
            // Each side menu click handler below passes its matching processing form to OpenFrm.
            OpenFrm(sender, frmInput);
        }

        private void btnPeq_In_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmEQ_In);
        }

        private void btnExp_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnNoiseGate_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmNoiseGate);
        }

        private void btnAFC_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmAFC);
        }

        private void btnDelay_In_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmDelay_In);
        }

        private void btnExtend_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmExtend);
        }

        private void btnAutoMix_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmAutoMix);
        }

        private void btnMatrixMix_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmMatrixMix);
        }

        private void btnPeq_Out_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmEQ_Out);
        }

        private void btnDelay_Out_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmDelay_Out);
        }

        private void btnComp_Out_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmComp_Out);
        }

        private void btnLimit_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmLimit);
        }

        private void btnOutput_Click(object sender, RoutedEventArgs e)
        {
            OpenFrm(sender, frmOutput);
        }
        #endregion

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // For a USB or TCP current device, the tile is shown offline first. USB stops the
            // whole USB sender during the modal firmware dialog and restarts it afterwards. TCP
            // closes only this device's connection and reconnects to its NetDev afterwards.
            // SelectedItem must be set.
            if(CSysMess.CurMess != null && (CSysMess.CurDevRow["PortType"].ToString() == "2" || CSysMess.CurDevRow["PortType"].ToString() == "5"))
            { 
                CSysMess.CurMess.Online = false;
                SelectedItem.SetState();
            }
            if (SelectedItem.Row["PortType"].ToString() == "2") StopThread(2);
            else if (SelectedItem.Row["PortType"].ToString() == "5") TcpSend.CloseTCP(SelectedItem.Row["ip"].ToString());
            FrmFirmwareUpdate frm = new FrmFirmwareUpdate(SelectedItem.Row);
            frm.ShowDialog();
            if (SelectedItem.Row["PortType"].ToString() == "2") StartThread(2);
            else if (SelectedItem.Row["PortType"].ToString() == "5")
            {
                var dev = SelectedItem.Row["NetDev"] as NetDev;
                if (dev != null) TcpSend.ConnectTCP(dev.IP, (int)(dev.PortNo));
            }
        }

        #region 图形均衡调整器
        private void frmEQ_PopWindow(FrmEQ frm)
        {
            // Shows the big EQ whose ChannelType matches the small form, copying its visibility,
            // phase and current EQ index, and hides the menu and main areas. Nothing happens if
            // the big EQ grid is already visible.
            if (grdBigEQ.Visibility != System.Windows.Visibility.Visible)
            {
                //画图形均衡调整器的页
                foreach (FrmEQ f in grdBigEQ.Children)
                {
                    if (frm.ChannelType == f.ChannelType)
                    {
                        f.UpdateEQ(frm.Eq.AllVisible, frm.Eq.ShowPhase, frm.Eq.CurrEqIndex);
                        f.Visibility = System.Windows.Visibility.Visible;
                        f.ResetChannelButton();
                    }
                    else
                        f.Visibility = System.Windows.Visibility.Collapsed;
                }
                grdBigEQ.Visibility = System.Windows.Visibility.Visible;
                grdMenu.Visibility = System.Windows.Visibility.Hidden;
                grdMain.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 大EQ隐藏后，对应的单EQ出现
        /// </summary>
        private void frmBigEQ_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When a big EQ hides, its settings are copied back to the small EQ of the same
            // ChannelType in staMain, the main areas return, and the view scrolls to that form. If
            // none matches, matchEQ stays the collapsed big EQ and MoveToFrm does nothing.
            FrmEQ bigEQ = sender as FrmEQ;
            FrmEQ matchEQ = sender as FrmEQ;
            if (bigEQ.Visibility != System.Windows.Visibility.Visible)
            {
                foreach (FrmBase f in staMain.Children)
                {
                    FrmEQ s = f as FrmEQ;
                    if (s != null)
                    {
                        if (bigEQ.ChannelType == s.ChannelType)
                        {
                            s.UpdateEQ(bigEQ.Eq.AllVisible, bigEQ.Eq.ShowPhase,bigEQ.Eq.CurrEqIndex);
                            s.ResetChannelButton();
                            matchEQ = s;
                        }

                    }
                }
                bigEQ.Visibility = System.Windows.Visibility.Collapsed;
                grdBigEQ.Visibility = System.Windows.Visibility.Collapsed;
                grdMenu.Visibility = System.Windows.Visibility.Visible;
                grdMain.Visibility = System.Windows.Visibility.Visible;

                MoveToFrm(matchEQ);
            }
        }

        #endregion

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every modifier named in ShortKey must be held and the last part must equal the
            // pressed key. Modifiers not named are not checked, so with Ctrl+F11, pressing
            // Ctrl+Shift+F11 also opens FrmNGSetting. Parsing ignores case and throws if the last
            // part is not a Key name.
            bool shift = false, ctrl = false, alt = false;
            string[] keys = ShortKey.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            //判断是否是组合键
            ctrl= e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control);
            alt = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt);
            shift = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift);
            bool b = true;
            b = b && (!keys.Contains("Ctrl") || ctrl);
            b = b && (!keys.Contains("Alt") || alt);
            b = b && (!keys.Contains("Shift") || shift);
            Key key = (Key)Enum.Parse(typeof(Key), keys[keys.Length - 1],true);
            // The configured key (MicDefaultNGKey, default Ctrl+F11) opens the dialog.
            if (key == e.Key)
            {
                b = b && key == e.Key;
                if (b) 
                {
                    FrmNGSetting frm = new FrmNGSetting();
                    frm.ShowDialog();
                }
            } 
        }

        private void btnHome_DIF440_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking an unselected DIF440 Home selects both DIF440 menu buttons, with
            // feedback suppressed.
            this.useEffect = false;
            if (!this.btnHome_DIF440.IsSelected)
            {
                //快捷菜单状态修改
                this.btnInput_DIF440.IsSelected = (this.btnOutput_DIF440.IsSelected = !this.btnHome_DIF440.IsSelected);
            }
            this.useEffect = true;
        }

        private void btnHome_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking while Home is unselected selects every side menu button; the chained
            // assignment yields true because Home is unselected. AutoMix, AFC and Extend are then
            // selected only if the current device has that feature. This needs CurMess to be set.
            this.useEffect = false;
            if (!this.btnHome.IsSelected)
            {
                //快捷菜单状态修改
                this.btnInput.IsSelected = (this.btnPeq_In.IsSelected = (this.btnNoiseGate.IsSelected = (this.btnLimit.IsSelected = (this.btnDelay_In.IsSelected = (this.btnAutoMix.IsSelected = (this.btnOutput.IsSelected = (this.btnMatrixMix.IsSelected = (this.btnPeq_Out.IsSelected = (this.btnDelay_Out.IsSelected = (this.btnComp_Out.IsSelected = !this.btnHome.IsSelected))))))))));
                bool feedback_visible = CSysMess.CurMess.FeedBackList != null && CSysMess.CurMess.FeedBackList.Count > 0;
                bool extend_visible = CSysMess.CurMess.ExtendList != null && CSysMess.CurMess.ExtendList.Count > 0;
                bool automix_visible = CSysMess.CurMess.AutoMixOut != null;
                this.btnAutoMix.IsSelected = (!this.btnHome.IsSelected && automix_visible);
                this.btnAFC.IsSelected = (!this.btnHome.IsSelected && feedback_visible);
                this.btnExtend.IsSelected = (!this.btnHome.IsSelected && extend_visible);
            }
            this.useEffect = true;

        }

        private void frm_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the help-file, new-device and language popup menus once the form has loaded.
            InitHelpFile();//帮助文件
            InitNewDevices();
            InitLanguage();//语言
        }

        private void InitLanguage()
        {
            // Rebuilds the three language items, tagged L001 to L003 in list order, and the active
            // one gets tabs and a check mark. The tab count depends on encoded byte length:
            // English is 7 bytes, 7 % 8 > 0, so it gets two tabs.
            popLanguage.Items.Children.Clear();
            List<string> strs = new List<string>() { "简体中文", "繁體中文", "English" };
            for (int i = 0; i < strs.Count; i++)
            {
                IconComboBoxItem it = new IconComboBoxItem();
                it.Tag = "L00" + (i + 1);
                int cnt=System.Text.Encoding.Default.GetByteCount(strs[i]);
                int tabcnt = cnt % 8 > 0 ? 2 : 1;
                if (CSysMess.SysLang == it.Tag.ToString()) it.Text = strs[i] + new string('\t', tabcnt) + "√";
                else it.Text = strs[i];
                it.Icon = null;
                it.Click += btnLanguage_Click;
                popLanguage.Items.Children.Add(it);
            }
            if(popLanguage.Items.Children.Count>0) btnLanguage.ShowArrow = Visibility.Visible;
        }
        /// <summary>
        /// 切换语言
        /// </summary>
        private void btnLanguage_Click(object sender, RoutedEventArgs e)
        {
            // Stores the chosen tag as SysLang, recomputes all three texts to move the check mark,
            // and closes the popup. It relies on the popup's first three children being the items
            // InitLanguage added.
            IconComboBoxItem it = sender as IconComboBoxItem;
            CSysMess.SysLang = it.Tag.ToString();
            List<string> strs = new List<string>() { "简体中文", "繁體中文", "English" };
            #region 重新计算文本
            for (int i = 0; i < strs.Count; i++)
            {
                IconComboBoxItem it2 = popLanguage.Items.Children[i] as IconComboBoxItem;
                int cnt = System.Text.Encoding.Default.GetByteCount(strs[i]);
                int tabcnt = cnt % 8 > 0 ? 2 : 1;
                if (it2.Tag.ToString() == CSysMess.SysLang) it2.Text = strs[i] + new string('\t', tabcnt) + "√";
                else it2.Text = strs[i];
            }
            #endregion
            popLanguage.RootButton.AutoClose = true;
            popLanguage.RootButton.IsOpen = false;
            popLanguage.IsOpen = false;
        }

        private void InitHelpFile()
        {
            // Lists each PDF in the ReadMe folder by file name; the arrow shows only when at least
            // one file exists.
            popFile.Items.Children.Clear();
            if (Directory.Exists(readmedir))
            {
                string[] fs = System.IO.Directory.GetFiles(readmedir, "*.pdf");
                for (int i = 0; i < fs.Length; i++)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(fs[i]);
                    IconComboBoxItem it = new IconComboBoxItem();
                    it.Text = info.Name;
                    it.Icon = null;
                    it.Click += btnOpenFile_Click;
                    popFile.Items.Children.Add(it);
                }
            }
            if (popFile.Items.Children.Count > 0) btnHelpFile.ShowArrow = Visibility.Visible;
        }

        /// <summary>
        /// 通过设备ID，显示新设备类型
        /// </summary>
        private void InitNewDevices()
        {
            // Groups DevListDt rows by devname, keeping the largest proId for each name. It then
            // adds one item per name in ascending id order, with the id boxed as uint in Tag. Two
            // rows named X with ids 5 and 9 give one item X tagged 9.
            Dictionary<string, uint> devicePro = new Dictionary<string, uint>();
            for (int i = 0; i < CSysMess.DevListDt.Rows.Count; i++)
            {
                DataRow row = CSysMess.DevListDt.Rows[i];
                uint id = DataOpr.ToUint32(row["proId"], 0);
                string name = DataOpr.ToString(row["devname"], "{0}", "");
                if (!devicePro.ContainsKey(name)) devicePro[name] = id;
                else devicePro[name] = Math.Max(id, devicePro[name]);
            }
            var list = devicePro.OrderBy(d => d.Value);
            foreach (KeyValuePair<string, uint> map in list)
            {
                uint id = map.Value;
                string name = map.Key;
                IconComboBoxItem it = new IconComboBoxItem();
                it.Text = name;
                it.Tag = id;
                it.Icon = null;
                it.Click += btnNewDevice_Click;
                popNewDevice.Items.Children.Add(it);
            }
            if (popNewDevice.Items.Children.Count > 0) btnAddDevice.ShowArrow = Visibility.Visible;
        }

        /// <summary>
        /// 选择设备类型新建设备
        /// </summary>
        private void btnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            popNewDevice.IsOpen = false;
            FrmNewDevice frm = new FrmNewDevice();
            // On OK, the dialog's SelectedID seeds a new device through BiultNet.
            if (frm.ShowDialog() == true) new BiultNet(this).InitiDevice(frm.SelectedID);
        }

        /// <summary>
        /// 语言设置
        /// </summary>
        private void btnLanguageSetting_Click(object sender, RoutedEventArgs e)
        {
            popLanguage.IsOpen = false;
            FrmLanguageSetting frm = new FrmLanguageSetting();
            // Rebuilds the language list only when the settings dialog returns true.
            if (frm.ShowDialog() == true) InitLanguage();
        }

        /// <summary>
        /// 模拟创建新设备数据
        /// </summary>
        private void btnNewDevice_Click(object sender, RoutedEventArgs e)
        {
            IconComboBoxItem it = sender as IconComboBoxItem;
            // Tag holds the uint id set in InitNewDevices, and the unboxing cast needs exactly
            // that type.
            uint id = (uint)it.Tag;
            BiultNet bn = new BiultNet(this);
            bn.InitiDevice(id);
            popNewDevice.RootButton.AutoClose = true;
            popNewDevice.RootButton.IsOpen = false;
            popNewDevice.IsOpen = false;
        }

        /// <summary>
        /// 打开帮助文件
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            IconComboBoxItem it = sender as IconComboBoxItem;
            popFile.RootButton.AutoClose = true;
            popFile.RootButton.IsOpen = false;
            popFile.IsOpen = false;
            // Opens the help PDF through the shell; the path is quoted so spaces in it survive.
            System.Diagnostics.Process.Start(String.Format("\"{0}\"", readmedir + it.Text));
        }

        #region 用于窗体拉伸的相关函数
        /// <summary>
        /// Current width relative to the design width, for example 1200 / 1600 = 0.75.
        /// </summary>
        public double WidthScale { get { return this.Width / OriWidth; } }//界面拉伸

        public double OriWidth { get; set; } //拉伸界面使用

        public double OriHeight { get; set; } //拉伸界面使用

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // After a drag on a side edge, the height follows the width; after a top or bottom
            // drag, the width follows the height, both at the design ratio. With a 1600×900
            // design, dragging a side to 1200 sets the height to 1200 × 900 / 1600 = 675. Corner
            // names contain Left or Right, so they take the first branch. An empty MoveMode
            // adjusts nothing.
            if (MoveMode.Contains("Left") || MoveMode.Contains("Right"))
            {
                this.Height = this.Width * OriHeight / OriWidth;
            }
            else if (MoveMode.Contains("Bottom") || MoveMode.Contains("Top"))
            {
                this.Width = this.Height * OriWidth / OriHeight;
            }
            else
            {
            }
        }
        #endregion

        /// <summary>
        /// 捕获拖拽事件，当鼠标在指定的控件上按下并且移动的时候开始发生拉伸事件
        /// </summary>
        public void ResizePressed(object sender, MouseEventArgs e)
        {
            // Called on both mouse move and press over a Resize element. It records the direction
            // in MoveMode and sets the cursor; with the left button held, it also starts the
            // native resize and marks the event handled.
            FrameworkElement element = sender as FrameworkElement;
            MoveMode = element.Name.Replace("Resize", "");
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), MoveMode);
            this.Cursor = cursors[direction];
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(direction);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 以下函数用于实现拖拽放大的效果
        /// </summary>
        /// <param name="direction">窗口的拉伸方向</param>
        public void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is the Win32 SC_SIZE system command. Adding the sizing-edge code (8 for
            // BottomRight, giving 61448) makes Windows run its own resize loop from that edge.
            // HwndSource must already be set.
            SendMessage(HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
    }
}

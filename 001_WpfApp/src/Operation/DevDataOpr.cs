/*
 * Runs multi-step exchanges with connected devices: reading one device's parameters, exporting its
 * presets to a factory file, importing such a file, writing a parameter set, copying linked
 * channel settings across a group, reading every unread device, and reconnecting. Each queued
 * operation fills a frame queue, or one queue per device guid, sets _readMark and IsRead, and
 * sends a first frame or a preset-info request. After that, RecAckEvents sends one queued frame
 * per acknowledgement until the queue is empty, then ends the operation according to the mark.
 * lastTime is reset as steps go out, and a one-second timer aborts the run after five silent
 * seconds while the progress form is showing. The progress form is shown modally by the starting
 * method or by the first acknowledgement, and each ending path closes it and clears IsRead.
 */
using AppHelper;
using DevOperate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using WpfApp.Form.SubForm;
using Timer = System.Timers.Timer;
using DevOperate.ExternDev;

namespace WpfApp.Operation
{
    /// <summary>
    /// 设备数据读写操作
    /// </summary>
    public class DevDataOpr
    {
        /// <summary>
        /// 读取标记
        /// </summary>
        private enum ReadMark : int
        {
            /// <summary>
            /// 重新读取所有
            /// </summary>
            Read = 0,

            /// <summary>
            /// 加载出厂设置
            /// </summary>
            LoadFact,

            /// <summary>
            /// 保存出厂设置
            /// </summary>
            SaveFact,

            /// <summary>
            /// 加载文件
            /// </summary>
            LoadFile,

            /// <summary>
            /// 复制
            /// </summary>
            Copy,

            /// <summary>
            /// 读取所有
            /// </summary>
            ReadAll,

            /// <summary>
            /// 刷新
            /// </summary>
            Refresh,
        }

        /// <summary>
        /// 实例
        /// </summary>
        private static DevDataOpr _inst = new DevDataOpr();

        /// <summary>
        /// 实例
        /// </summary>
        public static DevDataOpr Inst
        {
            get
            {
                return _inst;
            }
        }

        #region 数据成员

        /// <summary>
        /// 当前读取预设状态 0读取所有 1加载出厂参数
        /// </summary>
        private ReadMark _readMark = ReadMark.Read;
        /// <summary>
        /// 参数集合，按顺序选去当前帧进行设置
        /// </summary>
        private Queue<DataFrame> _tempDic = new Queue<DataFrame>();
        /// <summary>
        /// 是否正在读取
        /// </summary>
        private bool _isRead = false;

        /// <summary>
        /// 读取超时缓存计时器
        /// </summary>
        private Timer tmTimeOut = new Timer();
        /// <summary>
        /// Time of the latest step. TmTimeOut_Elapsed measures the silence from here, so most paths
        /// that send a frame or start an operation reset it first.
        /// </summary>
        private DateTime lastTime = DateTime.Now;
        /// <summary>
        /// 是否已经进行首次分析
        /// </summary>
        private bool _isAddFrame = false;

        /// <summary>
        /// 是否断开通道
        /// </summary>
        private bool _isDisConect = false;
        /// <summary>
        /// 保存文件路径
        /// </summary>
        private string _savePath = "";
        /// <summary>
        /// 出厂设置
        /// </summary>
        private DevFactory _fac = null;

        /// <summary>
        /// 出厂预设
        /// </summary>
        private byte _presentNo;
        #endregion

        /// <summary>
        /// 读取状态
        /// </summary>
        public bool IsRead
        {
            get
            {
                return _isRead;
            }
            set
            {
                _isRead = value;
                // Every change of the read state also sets MainWindow.ReadVU to the opposite
                // value, so ReadVU stays off for as long as an operation is running.
                MainWindow.ReadVU = !_isRead;
            }
        }

        /// <summary>
        /// 数检程序
        /// </summary>
        public DevDataOpr()
        {
            // Every acknowledgement raised by DataReceive is routed to RecAckEvents. That handler
            // ignores acknowledgements that arrive while IsRead is false.
            DataReceive.RecAckEvents += new DataReceive.AckEvents(RecAckEvents);
            tmTimeOut.Elapsed += new System.Timers.ElapsedEventHandler(TmTimeOut_Elapsed);
            // The timer ticks once a second after an operation starts it. Because the five-second
            // check runs only on these ticks, the abort actually happens between five and six
            // seconds after the last step.
            tmTimeOut.Interval = 1000;
            tmTimeOut.Stop();

        }

        /// <summary>
        /// 进度条
        /// </summary>
        private FrmProgress FrmProgress
        {
            get
            {
                return MainWindow.FrmProgress;
            }
        }

        /// <summary>
        /// 计时器
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// 超时检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TmTimeOut_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the check is
            // marshalled to the main window's dispatcher. RecAckEvents touches the same queues and
            // forms on that dispatcher.
            MainWindow.Form.Dispatcher.BeginInvoke(new Action(() =>
            {
                var timeSpan = DateTime.Now - lastTime;
                // A timeout is acted on only while both the main window and the progress form are
                // visible. With the progress form closed, the tick does nothing even if the timer
                // is still running.
                if (MainWindow.Form.Visibility == System.Windows.Visibility.Visible && MainWindow.FrmProgress.Visibility == Visibility.Visible)
                {
                    if (timeSpan.TotalSeconds >= 5)
                    {
                        //出现超时：结束读取，丢弃未发送的帧
                        tmTimeOut.Stop();
                        // Both the single-device queue and the per-device queues are dropped, so
                        // no further frame can be sent. Clearing IsRead also makes RecAckEvents
                        // ignore any late acknowledgement.
                        _tempDic.Clear();
                        _tempDicList.Clear();
                        IsRead = false;
                        MainWindow.FrmProgress.Close();
                        FrmMessageBox.Show("超时", "", MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                }
            }));
        }
        /// <summary>
        /// Raised by ReadFinished with the device row when a single-device read, a factory import
        /// or a file load completes. It is also raised when BeginRead passes over a row that needs
        /// no reading.
        /// </summary>
        public event Action<DataRow> ReadDevFinished = null;
        /// <summary>
        /// Frame queues keyed by device guid, used by Copy and ReadAllDevData. In those modes the
        /// acknowledgement handler serves the first non-empty queue in the dictionary's enumeration
        /// order.
        /// </summary>
        private Dictionary<string, Queue<DataFrame>> _tempDicList = new Dictionary<string, Queue<DataFrame>>();
        /// <summary>
        /// Raised by ForceRefresh at the end of RefreshSingle and when the Refresh polling worker
        /// finishes.
        /// </summary>
        public event Action Refrshed = null;
        /// <summary>
        /// 缓存读取完毕
        /// </summary>
        /// <param name="key"></param>
        private void RecAckEvents(string key, uint err)
        {
            // The err code is never examined. Any acknowledgement received while reading counts as
            // permission to send the next frame.
            if (!IsRead) return;//非读取状态下屏蔽该事件
            MainWindow.Form.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The acknowledging device is looked up by guid in the project table. An unknown
                // guid ends the handling without sending anything and without resetting lastTime.
                var rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
                if (rows.Length == 0) return;
                var row = rows[0];
                // mess is the acknowledging device's DevMess. The branches below update its preset
                // bookkeeping in memory alongside the frames they send.
                var mess = row["mess"] as DevMess;
                switch (_readMark)
                {
                    // Single-device read started by BeginRead. The first acknowledgement answers
                    // the preset-info request and builds the queue, each later one sends the next
                    // frame, and the one after the last frame completes the read.
                    case ReadMark.Read:
                        bool isFactest = false;
                        // _isAddFrame is true only for the first acknowledgement after BeginRead.
                        // As a result the parameter queue is built once per read, and the
                        // stopwatch times the whole exchange from this point.
                        if (_isAddFrame)
                        {
                            _isAddFrame = false;
                            stopwatch.Restart();
                            // The queue holds the parameter frames for the preset passed to
                            // BeginRead. When that preset is not 0, a frame telling the device to
                            // load it is appended last, after all parameters have been requested.
                            _tempDic = AppCommon.GetDevParam(row, CFunIndex.PresetTotalInfo, _presentNo, true);
                            //如果是当前预设，需要切换预设
                            if (_presentNo != 0)
                            {
                                var presetLoad = new ProPresetLoad();
                                presetLoad.LoadNo = _presentNo;
                                var frame = FrameBuild.BuildFrame(row, presetLoad, CFunIndex.LoadCurrPreset);
                                _tempDic.Enqueue(frame);
                            }
                            //重置缓存参数
                            FrmProgress.Text = AppCommon.GetText("Progress", "pgsLoading");
                            // Example: 10 parameter frames plus the load frame give Total 11. This
                            // acknowledgement and the next ten each send one frame and add 1 to
                            // Value, which reaches 11; the twelfth acknowledgement finds the queue
                            // empty and finishes.
                            FrmProgress.Total = _tempDic.Count;
                            FrmProgress.Cancelable = false;
                            FrmProgress.Value = 0;
                            isFactest = true;
                        }
                        if (_tempDic.Count == 0)
                        {
                            //首例添加设备名称和厂家名称
                            var devName = string.Concat<char>(mess.DevName.DevName).Trim('\0').Trim();
                            if (devName != "") row["devname"] = devName;
                            var factiryName = string.Concat<char>(mess.FactoryName.FactoryName).Trim('\0').Trim();
                            if (factiryName != "") row["factoryname"] = factiryName;
                            if (_presentNo != 0)
                            {
                                //刷新当前预设参数
                                mess.PresetIndex = 0;
                                mess.CurrentPreset = _presentNo;
                                var arch = AppCommon.BuildArchive(row);
                                mess.Aarhive[_presentNo] = arch;
                            }

                            // IsRead is cleared before ReadFinished raises ReadDevFinished. Any
                            // acknowledgement that arrives during or after those handlers is
                            // ignored unless a handler starts a new operation.
                            IsRead = false;
                            stopwatch.Stop();
                            Console.WriteLine("读取总用时:{0}ms", stopwatch.ElapsedMilliseconds);
                            FrmProgress.Close();
                            tmTimeOut.Stop();
                            ReadFinished(row); //读取设备数据完毕
                        }
                        else
                        {
                            // Resetting lastTime before each frame makes the timeout measure
                            // silence since the latest frame, not since the read began.
                            lastTime = DateTime.Now;
                            FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue());
                            FrmProgress.Value += 1;
                        }
                        // The modal progress form opens only after the first frame has gone out,
                        // because ShowDialog does not return until the form is closed. While it is
                        // open, later acknowledgements are still dispatched to this handler, and
                        // the last one closes it.
                        if (isFactest)
                        {
                            lastTime = DateTime.Now;
                            tmTimeOut.Start();
                            FrmProgress.ShowDialog();
                        }
                        break;
                    // Export started by SaveFactory. Each acknowledgement sends the next frame of
                    // the current preset. When a preset's queue runs dry, its read-back state is
                    // archived and the next preset flagged 1 is started; when none remain, the
                    // file is written.
                    case ReadMark.SaveFact:
                        if (_tempDic.Count == 0)
                        {
                            //保存当前所有预设
                            _fac.Presets[_presentNo] = AppCommon.BuildArchive(CSysMess.CurDevRow);
                            bool isFind = false;
                            // The search resumes after the preset just saved. Example: with flags
                            // set on presets 2, 5 and 9, finishing 2 starts 5, finishing 5 starts
                            // 9, and finishing 9 finds nothing and saves the file.
                            for (int i = _presentNo + 1; i < _fac.Presets.Length; i++)
                            {
                                if (mess.PresetFlag[i] != 1) continue;
                                _presentNo = (byte)i;
                                _tempDic = AppCommon.GetDevParam(CSysMess.CurDevRow, CFunIndex.PresetTotalInfo, _presentNo, false);
                                FrmProgress.Total = _tempDic.Count;
                                FrmProgress.Value = 0;
                                FrmProgress.Cancelable = false;
                                FrmProgress.Text = string.Format(AppCommon.GetText("Progress", "pgsExporting"), i);
                                // The first frame of the next preset is sent right here, so this
                                // one acknowledgement closes one preset and opens the next. Total
                                // counts the whole new queue, including this frame.
                                FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue());
                                isFind = true;
                                break;
                            }
                            if (!isFind)
                            {
                                tmTimeOut.Stop();
                                //还原设置
                                _readMark = ReadMark.Read;
                                _presentNo = 2;
                                AppCommon.TbCurrPreset(mess, _fac.Presets[0]);
                                //结束保存文件
                                AppCommon.SaveFac(_fac, _savePath);
                                FrmProgress.Close();
                                IsRead = false;
                            }
                        }
                        else
                        {
                            lastTime = DateTime.Now;
                            FrmProgress.Value += 1;
                            FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue());
                        }
                        break;
                    // Import started by LoadFactory. For each filled preset slot, the following
                    // are queued and sent one per acknowledgement: the full parameter set, the
                    // preset name, a store command, and a boot command for the boot preset. Then
                    // the next slot follows.
                    case ReadMark.LoadFact:
                        if (_tempDic.Count == 0)
                        {
                            // Value is set to Total so the bar shows the finished preset as
                            // complete before the next preset resets it.
                            FrmProgress.Value = FrmProgress.Total;
                            bool isFind = false;
                            // Presets are taken in ascending slot order after the one just
                            // written, skipping empty slots. Example: if slots 2, 4 and 7 are
                            // filled, LoadFactory starts 2, and this branch moves on to 4 and then
                            // to 7.
                            for (int i = _presentNo + 1; i < _fac.Presets.Length; i++)
                            {
                                if (_fac.Presets[i] == null) continue;
                                _presentNo = (byte)i;
                                mess.PresetFlag[_presentNo] = 1;
                                mess.ArchiveNames[_presentNo] = _fac.PresetNames[_presentNo];
                                mess.Aarhive[_presentNo] = _fac.Presets[_presentNo];
                                // The preset's archive is passed to TbCurrPreset before
                                // GetDevParam builds the PropertyTotal queue from the current row,
                                // and this order is kept in LoadFactory as well.
                                AppCommon.TbCurrPreset(mess, _fac.Presets[_presentNo]);
                                //载入第一个
                                _tempDic = AppCommon.GetDevParam(CSysMess.CurDevRow, CFunIndex.PropertyTotal, 0, false);
                                //名称替换
                                ProPresetSave presetInfo = new ProPresetSave();
                                presetInfo.PresetNo = _presentNo;
                                // The name is right-padded with spaces to at least 20 characters
                                // before it becomes a char array. Example: "Hall" becomes "Hall"
                                // followed by 16 spaces.
                                presetInfo.PresetName = DataOpr.ToString(_fac.PresetNames[i], "{0}", "").PadRight(20, ' ').ToCharArray();
                                DataFrame frame = FrameBuild.BuildFrame(CSysMess.CurDevRow, presetInfo, CFunIndex.PresetName);
                                _tempDic.Enqueue(frame);
                                //发送保存命令
                                ProPresetCopy presetCopy = new ProPresetCopy();
                                presetCopy.PresetNo = _presentNo;
                                // The store command is queued with SaveFlag 2, behind the
                                // parameters and the name. SaveFlag is changed to 1 further down
                                // for a separate BuildFrame call whose result is not kept.
                                presetCopy.SaveFlag = 2;
                                DataFrame preFrame = FrameBuild.BuildFrame(CSysMess.CurDevRow, presetCopy, CFunIndex.ExportPreset);
                                _tempDic.Enqueue(preFrame);
                                //如果为启动预设名称，则加载
                                if (_fac.BootPreset == _presentNo)
                                {
                                    mess.BootPreset = _presentNo;
                                    ProPresetLoad presetLoad = new ProPresetLoad();
                                    presetLoad.LoadNo = mess.BootPreset;
                                    DataFrame presetLoadFrame = FrameBuild.BuildFrame(CSysMess.CurDevRow, presetLoad, CFunIndex.BootPreset);
                                    _tempDic.Enqueue(presetLoadFrame);
                                }
                                // No queued frame is sent from this branch; the next
                                // acknowledgement to arrive dequeues the first one. Example: 40
                                // queued frames give Total 41 and Value 1, and each later
                                // acknowledgement adds 1 until Value reaches 41 with the queue
                                // empty.
                                FrmProgress.Value = 1;
                                FrmProgress.Total = _tempDic.Count + 1;
                                FrmProgress.Cancelable = false;
                                FrmProgress.Text = string.Format(AppCommon.GetText("Progress", "pgsImporting"), i);
                                presetCopy.SaveFlag = 1;
                                FrameBuild.BuildFrame(CSysMess.CurDevRow, presetCopy, CFunIndex.ExportPreset, false);
                                lastTime = DateTime.Now;
                                isFind = true;
                                break;
                            }
                           
                            if (!isFind)
                            {
                                //需要加载的当前预设
                                if (_fac.CurrentPreset > 1 && _fac.CurrentPreset < 32)
                                {
                                    AppCommon.TbCurrPreset(mess, _fac.Presets[(int)_fac.CurrentPreset]);
                                    mess.CurrentPreset = _fac.CurrentPreset;
                                    var load = new ProPresetLoad();
                                    load.LoadNo = (uint)mess.CurrentPreset;
                                    FrameBuild.BuildFrame(CSysMess.CurDevRow, load, CFunIndex.LoadCurrPreset, false);
                                }
                                else
                                {
                                    AppCommon.TbCurrPreset(mess, mess.Aarhive[0]);
                                }
                                tmTimeOut.Stop();
                                FrmProgress.Value = FrmProgress.Total;
                                // The import ends like a read: the mark returns to Read, the form
                                // closes, and ReadFinished marks the row read and raises
                                // ReadDevFinished. IsRead is cleared only after that event's
                                // handlers return.
                                _readMark = ReadMark.Read;
                                _presentNo = 2;
                                FrmProgress.Close();
                                ReadFinished(row);
                                IsRead = false;
                            }
                        }
                        else
                        {
                            lastTime = DateTime.Now;
                            FrmProgress.Value += 1;
                            FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue());
                        }
                        break;
                    // File load started by LoadFile. Every acknowledgement sends the next
                    // parameter frame. Once none remain, DevHelper.InitlRoute runs on the current
                    // row and the load completes through ReadFinished.
                    case ReadMark.LoadFile:
                        if (_tempDic.Count == 0)
                        {
                            DevHelper.InitlRoute(CSysMess.CurDevRow);
                            tmTimeOut.Stop();
                            _readMark = ReadMark.Read;
                            FrmProgress.Close();
                            IsRead = false;
                            ReadFinished(row); //读取设备数据完毕
                        }
                        else
                        {
                            lastTime = DateTime.Now;
                            // Value is derived from what is left instead of being incremented.
                            // Example: 50 frames give Total 49, with 49 left after LoadFile's
                            // first send; this acknowledgement then shows 0 and sends one, and the
                            // acknowledgement that sends the last frame shows 48.
                            FrmProgress.Value = FrmProgress.Total - _tempDic.Count;
                            FrameBuild.EnqueueDevFrame(key, _tempDic.Dequeue());
                        }
                        break;
                    // Copy started by Copy. The first non-empty per-device queue supplies the next
                    // frame, and key is replaced with that queue's guid. The frame therefore goes
                    // to the device that owns the queue, which need not be the device that
                    // acknowledged.
                    case ReadMark.Copy:
                        string[] keyList = _tempDicList.Keys.ToArray();
                        var dicFrame = new Queue<DataFrame>();
                        foreach (string guid in keyList)
                        {
                            if (_tempDicList[guid].Count > 0)
                            {
                                dicFrame = _tempDicList[guid];
                                key = guid;
                                break;
                            }
                        }
                        // Once every queue is empty the copy just closes. Unlike the single-device
                        // modes, no row is marked read and ReadDevFinished is not raised.
                        if (dicFrame.Count == 0)
                        {
                            tmTimeOut.Stop();
                            IsRead = false;
                            FrmProgress.Close();
                        }
                        else
                        {
                            lastTime = DateTime.Now;
                            FrmProgress.Value += 1;
                            FrameBuild.EnqueueDevFrame(key, dicFrame.Dequeue());
                        }
                        break;
                    // Bulk read started by ReadAllDevData. Devices are served one after another in
                    // key order. As the scan passes a device whose queue has emptied, that
                    // device's row gets read set to "T" in the project table.
                    case ReadMark.ReadAll:
                        keyList = _tempDicList.Keys.ToArray();
                        dicFrame = new Queue<DataFrame>();
                        foreach (string guid in keyList)
                        {
                            // Every acknowledgement that passes an empty queue writes "T" again,
                            // so devices finished earlier get the same value rewritten. The scan
                            // stops at the first device that still has frames.
                            if (_tempDicList[guid].Count == 0)
                            {
                                foreach (DataRow dr in CSysMess.ProjectDt.Rows)
                                {
                                    if (dr["guid"].ToString() == guid)
                                    {
                                        dr["read"] = "T";
                                        break;
                                    }
                                }
                            }
                            if (_tempDicList[guid].Count > 0)
                            {
                                dicFrame = _tempDicList[guid];
                                key = guid;
                                break;
                            }
                        }
                        // When no frames remain anywhere, the bulk read ends without raising
                        // ReadDevFinished. Per-device completion is recorded only through the read
                        // column above.
                        if (dicFrame.Count == 0)
                        {
                            IsRead = false;
                            tmTimeOut.Stop();
                            FrmProgress.Close();
                        }
                        else
                        {
                            lastTime = DateTime.Now;
                            FrmProgress.Value += 1;
                            FrameBuild.EnqueueDevFrame(key, dicFrame.Dequeue());
                        }
                        break;

                }
            }));
        }

        /// <summary>
        /// 加载出厂预设
        /// </summary>
        public void LoadFactory(DevMess dm, string path)
        {
            // The whole file is read into memory and deserialised as a DevFactory. A failure while
            // opening, reading, deserialising or casting is caught below, shown as tip M0013 and
            // logged.
            try
            {
                byte[] op = null;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    op = new byte[fs.Length];
                    fs.Read(op, 0, (int)fs.Length);
                }
                var obj = ObjHelper.DeserializeObject(op);
                _fac = (DevFactory)obj;
                // The file is applied only when its ProId equals the device's. Otherwise tip M0022
                // is shown, nothing is sent, and the device data is left untouched.
                if (dm.DevInf.ProId == _fac.ProId) //判断是否是同系列
                {
                    //预设清空
                    for (int i = 2; i < dm.PresetFlag.Length; i++)
                    {
                        if (dm.PresetFlag[i] == 0) continue;
                        dm.Aarhive[i] = null;
                        dm.ArchiveNames[i] = "";
                        dm.PresetFlag[i] = 0;
                    }
                    //清空所有预设
                    var clear = new ProDelPreset();
                    // The delete request carries this mask as it stands. The frame BuildFrame
                    // returns is not kept.
                    clear.Valid = 0xfffffffc;
                    FrameBuild.BuildFrame(CSysMess.CurDevRow, clear, CFunIndex.DelPreset, false);
                    // Loop state is set before the first preset is prepared. _presentNo starts at
                    // 2 so that the scan begins at slot 2.
                    _readMark = ReadMark.LoadFact;
                    _presentNo = 2;
                    IsRead = true;
                    // Only the first filled slot is prepared here. RecAckEvents continues from the
                    // slot after _presentNo for the rest.
                    for (int i = _presentNo; i < _fac.Presets.Length; i++)
                    {
                        if (_fac.Presets[i] == null) continue;
                        _presentNo = (byte)i;
                        dm.PresetFlag[_presentNo] = 1;
                        dm.ArchiveNames[_presentNo] = _fac.PresetNames[_presentNo];
                        dm.Aarhive[_presentNo] = _fac.Presets[_presentNo];
                        AppCommon.TbCurrPreset(dm, _fac.Presets[_presentNo]);
                        //载入第一个
                        _tempDic = AppCommon.GetDevParam(CSysMess.CurDevRow, CFunIndex.PropertyTotal, 0, false);
                        //名称替换
                        ProPresetSave presetInfo = new ProPresetSave();
                        presetInfo.PresetNo = _presentNo;
                        presetInfo.PresetName = DataOpr.ToString(_fac.PresetNames[i], "{0}", "").PadRight(20, ' ').ToCharArray();
                        DataFrame frame = FrameBuild.BuildFrame(CSysMess.CurDevRow, presetInfo, CFunIndex.PresetName);
                        _tempDic.Enqueue(frame);
                        //发送保存命令
                        ProPresetCopy presetCopy = new ProPresetCopy();
                        presetCopy.PresetNo = _presentNo;
                        presetCopy.SaveFlag = 2;
                        DataFrame preFrame = FrameBuild.BuildFrame(CSysMess.CurDevRow, presetCopy, CFunIndex.ExportPreset);
                        _tempDic.Enqueue(preFrame);
                        //如果为启动预设名称，则加载
                        if (_fac.BootPreset == _presentNo)
                        {
                            dm.BootPreset = _presentNo;
                            ProPresetLoad presetLoad = new ProPresetLoad();
                            presetLoad.LoadNo = dm.BootPreset;
                            _tempDic.Enqueue(FrameBuild.BuildFrame(CSysMess.CurDevRow, presetLoad, CFunIndex.BootPreset));
                        }

                        FrmProgress.Cancelable = false;
                        FrmProgress.Text = string.Format(AppCommon.GetText("Progress", "pgsImporting"), i);
                        FrmProgress.Total = _tempDic.Count;
                        FrmProgress.Value = 0;
                        presetCopy.SaveFlag = 1;
                        // SaveFlag changes to 1 only after the store frame with flag 2 has been
                        // built and queued. This call's result is not kept, and the queued frames
                        // are sent only by RecAckEvents.
                        FrameBuild.BuildFrame(CSysMess.CurDevRow, presetCopy, CFunIndex.ExportPreset, false);

                        break;
                    }
                    // The timer and the modal form start after the requests above whether or not a
                    // filled slot was found. The form stays open until the acknowledgement loop or
                    // the timeout closes it.
                    lastTime = DateTime.Now;
                    tmTimeOut.Start();
                    FrmProgress.ShowDialog();
                }
                else
                {
                    AppCommon.ShowTips("M0022");
                }

            }
            catch (Exception ex)
            {
                AppCommon.ShowTips("M0013");
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
            }

        }

        /// <summary>
        /// 加载文件
        /// </summary>
        public void LoadFile(DevMess dm, DevFactory fac)
        {
            //载入第一个
            _tempDic = AppCommon.GetDevParam(CSysMess.CurDevRow, CFunIndex.PropertyTotal, 0, false);
            // Sends the current row's full PropertyTotal parameter set to the device, one frame
            // per acknowledgement. The dm and fac arguments are not read by this method.
            _readMark = ReadMark.LoadFile;
            // Total is the full count minus one, which equals the frames left after the send
            // below. GetDevParam must return at least one frame, because Dequeue on an empty Queue
            // throws.
            FrmProgress.Total = _tempDic.Count - 1;
            FrmProgress.Cancelable = false;
            IsRead = true;
            FrameBuild.EnqueueDevFrame(CSysMess.CurDevRow["guid"].ToString(), _tempDic.Dequeue());
            lastTime = DateTime.Now;
            tmTimeOut.Start();
            FrmProgress.ShowDialog();
        }

        /// <summary>
        /// 保存出厂预设
        /// </summary>
        public void SaveFactory(DevMess dm, string fileName)
        {
            // Builds a 32-slot factory object from the current device. Slot 0 is a fresh archive
            // of the current row and slot 1 is copied from the device's archives; slots 2 and up
            // are filled by the SaveFact branch of RecAckEvents as each flagged preset is read
            // back.
            _savePath = fileName;
            _fac = new DevFactory();
            _fac.DevUint = CSysMess.CurDevRow["unit"].ToString();
            _fac.PresetNames = new string[32];
            _fac.Presets = new DevArchive[32];
            _fac.ProId = Convert.ToUInt32(CSysMess.CurDevRow["proid"].ToString());
            //保存默认预设
            _fac.Presets[0] = AppCommon.BuildArchive(CSysMess.CurDevRow);
            _fac.Presets[1] = dm.Aarhive[1];
            //拷贝预设名称
            for (int i = 0; i < _fac.Presets.Length; i++)
            {
                // Names are copied for all 32 slots, so dm.ArchiveNames must hold at least 32
                // entries.
                _fac.PresetNames[i] = dm.ArchiveNames[i];
            }
            _fac.CurrentPreset = dm.CurrentPreset;
            _fac.BootPreset = dm.BootPreset;

            bool hasServ = false;
            byte startPre = 2;
            _presentNo = 2;
            // Only the first slot flagged 1 is started here. Example: with flags on 3 and 6, slot
            // 3 starts now and RecAckEvents continues with 6. If no slot from 2 to 31 is flagged,
            // tip M0020 is shown, IsRead stays false and no dialog opens.
            for (int i = startPre; i < _fac.Presets.Length; i++)
            {
                if (dm.PresetFlag[i] == 1)
                {
                    hasServ = true;
                    _readMark = ReadMark.SaveFact;
                    IsRead = true;
                    _presentNo = startPre = (byte)i;
                    dm.PresetIndex = startPre;
                    _tempDic = AppCommon.GetDevParam(CSysMess.CurDevRow, CFunIndex.PresetTotalInfo, startPre, false);
                    // The first frame is sent before Total is set, so Total counts only the frames
                    // still queued.
                    FrameBuild.EnqueueDevFrame(CSysMess.CurDevRow["guid"].ToString(), _tempDic.Dequeue());
                    FrmProgress.Total = _tempDic.Count;
                    FrmProgress.Value = 0;
                    FrmProgress.Text = string.Format(AppCommon.GetText("Progress", "pgsExporting"), startPre);
                    FrmProgress.Cancelable = false;
                    break;
                }
            }
            if (!hasServ)
            {
                AppCommon.ShowTips("M0020");
            }
            else
            {
                lastTime = DateTime.Now;
                tmTimeOut.Start();
                FrmProgress.ShowDialog();
            }
        }

        /// <summary>
        /// 读取设备结束
        /// </summary>
        /// <param name="dr"></param>
        private void ReadFinished(DataRow dr)
        {
            // Makes the finished row current and marks it read, so BeginRead and ReadAllDevData
            // will not read it again. Subscribers receive the row through ReadDevFinished.
            CSysMess.CurDevRow = dr;
            dr["read"] = "T";
            if (ReadDevFinished != null)
            {
                ReadDevFinished(dr);
            }
        }

        /// <summary>
        /// 开始读取设备
        /// </summary>
        public void BeginRead(DataRow dr, byte presentNum = 0)
        {
            // A row whose mess value is not a DevMess returns without raising anything.
            DevMess mess = dr["mess"] as DevMess;
            if (mess == null) return;
            // A read runs only for an online device that is not yet marked read and has a
            // non-empty cpuid other than "0". Any other row, including one already read, goes
            // straight to ReadFinished.
            if (dr["read"].ToString() != "T" && mess != null && mess.Online && dr["cpuid"].ToString().Trim().Length > 0 && DataOpr.ToString(dr["cpuid"], "{0}", "") != "0")
            {
                // Only the preset-info request is sent here; the parameter queue is built when its
                // acknowledgement arrives, as _isAddFrame signals. presentNum chooses which preset
                // that queue reads, and 0 adds no load command and stores no archive at the end.
                _readMark = ReadMark.Read;
                _isAddFrame = true;
                IsRead = true;
                _presentNo = presentNum;
                ProPresetInfoGet get = new ProPresetInfoGet();
                var frame = FrameBuild.BuildFrame(dr, get, CFunIndex.Presetnfo,false);
            }
            else
            {
                ReadFinished(dr);
            }
        }

        /// <summary>
        /// 数据拷贝
        /// </summary>
        public void Copy(DataRow[] groupRows, string target)
        {
            // Builds one queue per linked device by copying selected channel settings from each
            // group's main device into the other members, then sends them one frame per
            // acknowledgement. target restricts the copy to the member with that guid; an empty
            // string copies to every member.
            _tempDicList.Clear();
            int totalCmdCount = 0;
            foreach (DataRow dr in groupRows)
            {
                #region
                string proids = DataOpr.ToString(dr["devProids"], "{0}", ""); //分组设备
                string mainDev = DataOpr.ToString(dr["mainDev"], "{0}", "");   //主设备
                LinkMode mode = (LinkMode)dr["linkmode"];  //连接模式
                bool asyn = (bool)dr["asynMainDev"];    //是否异步
                string inlink = DataOpr.ToString(dr["inlinkparas"], "{0}", "");    //输入通道
                string outlink = DataOpr.ToString(dr["outlinkparas"], "{0}", "");  //输出通道
                Dictionary<string, string[]> oprList = new Dictionary<string, string[]>();

                // Groups in Sate mode, or without asynMainDev set, are skipped entirely.
                if (mode == LinkMode.Sate || !asyn)
                {
                    continue;
                }

                // devProids is a comma-separated list of member guids. Guids missing from the
                // project table are ignored, and the main device is found only if its guid appears
                // in the list.
                var proidList = proids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string linkMainKey = "";
                DevMess linkMainMess = null;
                Dictionary<string, DataRow> linkDrRow = new Dictionary<string, DataRow>();
                Dictionary<string, DevMess> linkMess = new Dictionary<string, DevMess>();
                for (int i = 0; i < proidList.Length; i++)
                {
                    var rows = CSysMess.ProjectDt.Select("guid='" + proidList[i] + "'");
                    if (rows.Length == 0) continue;
                    if(target == "" || target == proidList[i])
                    {
                        linkDrRow[proidList[i]] = rows[0];
                        linkMess[proidList[i]] = rows[0]["mess"] as DevMess;
                    }
                    if (proidList[i] == mainDev)
                    {
                        linkMainKey = proidList[i];
                        linkMainMess = rows[0]["mess"] as DevMess;
                    }
                }

                #region 将参数信息加入队列
                //input 列表
                string[] tempList, inList, outList;
                // inlinkparas and outlinkparas hold '.'-separated entries of the form NAME=value,
                // and only each NAME is kept. Example: "GAIN=1.PEQ=0" yields GAIN and PEQ. An
                // empty string leaves a one-element array holding null, which matches no case
                // below.
                var iios = inlink.Split(new char[] { '.' });
                inList = new string[iios.Count()];
                if (inlink != "")
                {
                    for (int i = 0; i < iios.Count(); i++)
                    {
                        inList[i] = iios[i].Split(new char[] { '=' })[0];
                    }
                }
                iios = outlink.Split(new char[] { '.' });
                outList = new string[iios.Count()];
                if (outlink != "")
                {
                    for (int i = 0; i < iios.Count(); i++)
                    {
                        outList[i] = iios[i].Split(new char[] { '=' })[0];
                    }
                }
                // The keys In and Out also act as filters: a main-device parameter is copied only
                // when its list key contains the text of the side being processed.
                oprList["In"] = inList;
                oprList["Out"] = outList;
                //循环所有成员

                foreach (var item in linkDrRow)
                {
                    string key = item.Key;
                    // The main device is the source of the copy and is never written to.
                    if (key == linkMainKey) continue;
                    foreach (var opr in oprList)
                    {
                        //处理输入输出通道
                        foreach (var cmd in opr.Value)
                        {
                            var linkRow = item.Value;
                            var linkDevMess = linkRow["mess"] as DevMess;
                            // A queue is created for each non-main member reached here, even when
                            // no frame ends up queued for it.
                            if (!_tempDicList.ContainsKey(key)) _tempDicList[key] = new Queue<DataFrame>();
                            switch (cmd)
                            {
                                case "GAIN":
                                    foreach (var gain in linkMainMess.GainList)
                                    {
                                        if (gain.Key.Contains(opr.Key))
                                        {
                                            // The main device's value is cloned into the member's
                                            // entry under the same key, so that key must exist in
                                            // the member's list. A PropertyTotal frame built from
                                            // the member's row and entry is then queued for the
                                            // member.
                                            linkDevMess.GainList[gain.Key].Gain = gain.Value.Gain.Clone() as Gain;
                                            //发送当前改变的参数信息
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.GainList[gain.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "PEQ":
                                    foreach (var peq in linkMainMess.PeqList)
                                    {
                                        if (peq.Key.Contains(opr.Key))
                                        {
                                            for (int i = 0; i < peq.Value.Length; i++)
                                            {
                                                // PEQ entries are arrays of bands. Each band is
                                                // copied and queued separately, so one PEQ key adds
                                                // as many frames as it has bands.
                                                linkDevMess.PeqList[peq.Key][i].Peq = peq.Value[i].Peq.Clone() as Peq;

                                                //发送当前改变的参数信息
                                                _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.PeqList[peq.Key][i], CFunIndex.PropertyTotal));
                                                totalCmdCount += 1;
                                            }
                                        }
                                    }
                                    break;
                                case "HPF":
                                    foreach (var hpf in linkMainMess.HpfList)
                                    {
                                        if (hpf.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.HpfList[hpf.Key].Hlpf = hpf.Value.Hlpf.Clone() as Hlpf;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.HpfList[hpf.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "LPF":
                                    foreach (var lpf in linkMainMess.LpfList)
                                    {
                                        if (lpf.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.LpfList[lpf.Key].Hlpf = lpf.Value.Hlpf.Clone() as Hlpf;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.LpfList[lpf.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "COMPRESSOR":
                                    foreach (var comp in linkMainMess.CompList)
                                    {
                                        if (comp.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.CompList[comp.Key].RmsDrc = comp.Value.RmsDrc.Clone() as RmsDrc;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.CompList[comp.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;

                                case "COMP_BPS":
                                    foreach (var comp in linkMainMess.CompBypassList)
                                    {
                                        if (comp.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.CompBypassList[comp.Key].Bypass = comp.Value.Bypass.Clone() as Bypass;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.CompBypassList[comp.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "EXTENDER":
                                    foreach (var ext in linkMainMess.ExtendList)
                                    {
                                        if (ext.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.ExtendList[ext.Key].RmsDrc = ext.Value.RmsDrc.Clone() as RmsDrc;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.ExtendList[ext.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "EXT_BPS":
                                    foreach (var ext in linkMainMess.ExtendBypassList)
                                    {
                                        if (ext.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.ExtendBypassList[ext.Key].Bypass = ext.Value.Bypass.Clone() as Bypass;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.ExtendBypassList[ext.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                // LIMIT copies both the clip settings and their bypass states,
                                // each as its own frame. NG below does the same for the noise
                                // gate.
                                case "LIMIT":
                                    foreach (var drc in linkMainMess.ClipList)
                                    {
                                        if (drc.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.ClipList[drc.Key].PeakDrc = drc.Value.PeakDrc.Clone() as PeakDrc;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.ClipList[drc.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    foreach (var drc in linkMainMess.ClipBypassList)
                                    {
                                        if (drc.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.ClipBypassList[drc.Key].Bypass = drc.Value.Bypass.Clone() as Bypass;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.ClipBypassList[drc.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "DELAY":
                                    foreach (var delay in linkMainMess.DelayList)
                                    {
                                        if (delay.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.DelayList[delay.Key].Delay = delay.Value.Delay.Clone() as Delay;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.DelayList[delay.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                case "NG":
                                    foreach (var ng in linkMainMess.NoiseGateList)
                                    {
                                        if (ng.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.NoiseGateList[ng.Key].RmsDrc = ng.Value.RmsDrc.Clone() as RmsDrc;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.NoiseGateList[ng.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    foreach (var ng in linkMainMess.NgBypassList)
                                    {
                                        if (ng.Key.Contains(opr.Key))
                                        {
                                            linkDevMess.NgBypassList[ng.Key].Bypass = ng.Value.Bypass.Clone() as Bypass;
                                            _tempDicList[key].Enqueue(FrameBuild.BuildFrame(linkRow, linkDevMess.NgBypassList[ng.Key], CFunIndex.PropertyTotal));
                                            totalCmdCount += 1;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Queues for offline members are discarded and their frames removed from the
                    // total, so only online devices receive the copy. The in-memory DevMess values
                    // were already changed above in either case.
                    if (!linkMess[key].Online)
                    {
                        totalCmdCount -= _tempDicList[key].Count;
                        _tempDicList.Remove(key);
                    }
                }
                #endregion
                #endregion
            }
            //开始发送
            if (totalCmdCount > 0)
            {
                _readMark = ReadMark.Copy;
                //进度条
                FrmProgress.Total = totalCmdCount - 1;
                FrmProgress.Cancelable = false;
                IsRead = true;
                var linkQuearr = _tempDicList.First(d => d.Value.Count > 0);
                FrameBuild.EnqueueDevFrame(linkQuearr.Key, linkQuearr.Value.Dequeue());
                lastTime = DateTime.Now;
                tmTimeOut.Start();
                FrmProgress.ShowDialog();
                IsRead = true;
            }

        }
        /// <summary>
        /// 读取所有设备数据
        /// </summary>
        public void ReadAllDevData()
        {
            // Queues a full preset-0 parameter read for every online row not yet marked read,
            // keyed by guid. It then sends a preset-info request to the first such row, whose
            // acknowledgement drives the ReadAll branch.
            if (CSysMess.ProjectDt == null) return;
            //循环读取所有设备
            DataRow ifrow = null;
            int totalCmdCount = 0;
            for (int i = 0; i < CSysMess.ProjectDt.Rows.Count; i++)
            {
                var row = CSysMess.ProjectDt.Rows[i];
                var mess = row["mess"] as DevMess;
                if (mess == null) continue;
                if (row["read"].ToString() != "T" && mess.Online)
                {
                    if (ifrow == null) ifrow = row;
                    string key = row["guid"].ToString();
                    var queFrame = new Queue<DataFrame>();
                    queFrame = AppCommon.GetDevParam(row, CFunIndex.PresetTotalInfo, 0, true);
                    totalCmdCount += queFrame.Count;
                    _tempDicList[key] = queFrame;
                }
            }
            if (ifrow != null)
            {
                _readMark = ReadMark.ReadAll;
                FrmProgress.Value = 0;
                // Total is the sum of the queued frames across all devices. Example: three devices
                // with 120 frames each give 360.
                FrmProgress.Total = totalCmdCount;
                FrmProgress.Cancelable = false;
                IsRead = true;
                //先载对一个进行载入
                ProPresetInfoGet get = new ProPresetInfoGet();
                FrameBuild.BuildFrame(ifrow, get, CFunIndex.Presetnfo, false);
                lastTime = DateTime.Now;
                tmTimeOut.Start();
                FrmProgress.ShowDialog();
                IsRead = true;
            }
        }

        /// <summary>
        /// 单个刷新，只处理当前选中设备，其余全部离线
        /// </summary>
        /// <param name="row"></param>
        /// <param name="netDev"></param>
        public void RefreshSingle(DataRow row, NetDev netDev = null)
        {
            // Reconnects the transport for one device row and broadcasts to it if offline, without
            // waiting for any reply. Nothing happens when no project is loaded or a connection
            // already exists.
            if (CSysMess.ProjectDt == null) return;
            if (CSysMess.Connected)
            {
                return; //已经连接不需重连
            }
            //暂停状态显示
            CSysMess.IsConnecting = true;
            MainWindow.ReadVU = false;
            DevMess curMess;
            CSysMess.Offline = false;
            // Pending outgoing frames of all four transports are discarded, and a 100 ms pause
            // follows before the port is reopened.
            DataSend.DevFrameList.Clear();
            UsbDataSend.DevFrameList.Clear();
            UdpSend.DevFrameList.Clear();
            TcpSend.DevFrameList.Clear();
            Thread.Sleep(100);
            //连接
            if (row != null)
            {
                // PortType picks the transport: "0" reopens the serial port with CSysMess.Port and
                // BaudRate, "2" connects USB, "3" connects UDP and "5" connects TCP to netDev's
                // address. A UDP or TCP row without netDev skips connecting, and any other value
                // connects nothing. A failed connect shows a tip and clears IsConnecting.
                if (row["PortType"].ToString() == "0")
                {
                    PortHelper.CloseComPort();
                    bool con = PortHelper.OpenComPort(CSysMess.Port, CSysMess.BaudRate, 8);
                    if (!con)
                    {
                        AppCommon.ShowTips("M0004");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "2")
                {
                    if (!UsbDataSend.USBConect())
                    {
                        AppCommon.ShowTips("M0004");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "3")
                {
                    if (netDev != null && !UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                    {
                        AppCommon.ShowTips("M0080");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "5")
                {
                    if (netDev != null && !TcpSend.ConnectTCP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                    {
                        AppCommon.ShowTips("M0080");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
            }
            FrameBuild.Dormancy(CCommon.BuiltNewKey());
            //超时
            BackgroundWorker bworker = new BackgroundWorker();
            bworker.WorkerReportsProgress = true;
            bworker.WorkerSupportsCancellation = true;
            curMess = row["mess"] as DevMess;
            if (!curMess.Online)//如果已经离线
            {
                if (row.RowState == System.Data.DataRowState.Deleted) return;//若该行已删除
                if (curMess.Online) return; //已经连接不需重连
                // addr1 and addr are parsed from the row as the device number and address for the
                // broadcast. Non-numeric text makes the parse throw.
                uint devNo = uint.Parse(row["addr1"].ToString());
                ushort addr = ushort.Parse(row["addr"].ToString());
                FrameBuild.Broadcast(row, devNo, addr);
            }
            // Refrshed subscribers are notified immediately, without waiting for the device to
            // answer the broadcast.
            ForceRefresh();
            //恢复
            CSysMess.IsConnecting = false;
        }

        /// <summary>
        /// 强制刷新
        /// </summary>
        public void ForceRefresh()
        {
            if(Refrshed != null)
            {
                Refrshed();
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="row"></param>

        public void Refresh(DataRow row, NetDev netDev = null)
        {
            // Reconnects the same way as RefreshSingle, then polls in the background for up to 10
            // seconds. Every 100 ms it broadcasts to offline devices, while a cancelable progress
            // form is shown.
            if (CSysMess.ProjectDt == null) return;
            if (CSysMess.Connected)
            {
                return; //已经连接不需重连
            }
            //暂停状态显示
            CSysMess.IsConnecting = true;
            MainWindow.ReadVU = false;
            CSysMess.Offline = false;
            DataSend.DevFrameList.Clear();
            UsbDataSend.DevFrameList.Clear();
            UdpSend.DevFrameList.Clear();
            TcpSend.DevFrameList.Clear();
            Thread.Sleep(100);
            //连接
            if (row != null)
            {
                if (row["PortType"].ToString() == "0")
                {
                    PortHelper.CloseComPort();
                    bool con = PortHelper.OpenComPort(CSysMess.Port, CSysMess.BaudRate, 8);
                    if (!con)
                    {
                        AppCommon.ShowTips("M0004");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "2")
                {
                    if (!UsbDataSend.USBConect())
                    {
                        AppCommon.ShowTips("M0004");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "3")
                {
                    if (netDev != null && !UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                    {
                        AppCommon.ShowTips("M0080");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
                else if (row["PortType"].ToString() == "5")
                {
                    if (netDev != null && !TcpSend.ConnectTCP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                    {
                        AppCommon.ShowTips("M0080");
                        CSysMess.IsConnecting = false;
                        return;
                    }
                }
            }
            #region
            {
                //超时
                int totalms = 10000;
                FrameBuild.Dormancy(CCommon.BuiltNewKey());
                BackgroundWorker bworker = new BackgroundWorker();
                bworker.WorkerReportsProgress = true;
                bworker.WorkerSupportsCancellation = true;
                bworker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    // interval counts elapsed milliseconds in 100 ms steps. With totalms at 10000,
                    // the loop makes at most 100 passes before it stops on its own.
                    int interval = 0;
                    while (true)
                    {
                        bool stop = false;
                        if (bworker.CancellationPending)
                        {
                            break;
                        }
                        if (interval >= totalms)
                        {
                            break;
                        }
                        //检测所有设备是否在线
                        foreach (DataRow dr in CSysMess.ProjectDt.Rows)
                        {
                            // A row without a DevMess is broadcast by guid alone, unless the row
                            // is deleted.
                            DevMess curMess = dr["mess"] as DevMess;
                            if (curMess == null)
                            {
                                if (dr.RowState == System.Data.DataRowState.Deleted) continue;
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                                continue;
                            }
                            //如果刷新单个则屏蔽其他设备
                            if (row != null && curMess.Online)
                            {
                                // With a target row, polling ends as soon as the scan meets any
                                // row whose DevMess is online, whichever device that is. Other
                                // guids are skipped only after this check.
                                stop = true;
                                break;
                            }
                            if (row != null && dr["guid"].ToString() != row["guid"].ToString()) continue;
                            if (!curMess.Online)//如果已经离线
                            {
                                if (dr.RowState == System.Data.DataRowState.Deleted) continue;//若该行已删除
                                if (curMess.Online) continue; //已经连接不需重连
                                uint devNo = uint.Parse(dr["addr1"].ToString());
                                ushort addr = ushort.Parse(dr["addr"].ToString());
                                FrameBuild.Broadcast(dr, devNo, addr);
                            }
                        }
                        if (stop)
                        {
                            break;
                        }
                        //发布进度条
                        bworker.ReportProgress(interval);
                        // ReportProgress passes interval, but the handler ignores it and adds 100
                        // per report. So 100 reports fill the bar up to Total 10000.
                        Thread.Sleep(100);
                        interval += 100;
                    }
                    e.Result = interval;
                };
                //报告进度条
                bworker.ProgressChanged += (object sender, ProgressChangedEventArgs e) =>
                {
                    FrmProgress.Value += 100;
                };
                //工作结束
                bworker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    // Runs after the loop ends by timeout, by cancellation or by a device coming
                    // online. It closes the modal form that Refresh is waiting on and then raises
                    // Refrshed.
                    FrmProgress.Close();
                    //工作结束
                    ForceRefresh();
                    //恢复
                    CSysMess.IsConnecting = false;
                };
                // The worker starts before the form is configured. Its progress and completion
                // events are raised through the synchronization context captured when
                // RunWorkerAsync is called.
                bworker.RunWorkerAsync();
                FrmProgress.Title = "Refreshing...";
                FrmProgress.Total = totalms;
                FrmProgress.Value = 0;
                FrmProgress.Cancelable = true;
                // Cancelling the form asks the worker to stop, and the loop sees
                // CancellationPending at its next pass, within about 100 ms.
                FrmProgress.Canceled += new Action(() => { bworker.CancelAsync(); });
            }
            #endregion
            // Blocks until RunWorkerCompleted closes the form.
            FrmProgress.ShowDialog();
        }
    }
}

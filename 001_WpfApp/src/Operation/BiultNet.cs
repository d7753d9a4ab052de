/*
 * Runs one device-discovery pass on the selected port type and turns each device that answers into
 * a row of CSysMess.ProjectDt carrying an initialised DevMess. The constructor subscribes to
 * static DataReceive and ScanNetWorkDev events. Refresh sends a first broadcast, starts a
 * BackgroundWorker that re-broadcasts every _scanInterval seconds until _scanTotalTime runs out,
 * then shows the progress dialog. Replies come in through AddDeviceEvents, ReadNameEvent,
 * FoundNetDevice and AddNetDevice, which do their table work on the window's dispatcher. Finish
 * runs on worker completion, at the end of InitiDevice, or when Refresh sees IsInit false; it
 * unsubscribes the handlers, commits the table, closes the dialog and raises Finished, so an
 * instance only receives device events until then.
 */
using DevOperate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace WpfApp.Operation
{
    public class BiultNet
    {
        /// <summary>
        /// Native entry points. The caller splits the BrowseDevices result on ';'. InitRouting
        /// returns a handle that GetAddress reads and CleanUpRouting releases.
        /// </summary>
        [DllImport("Dante_API.dll")]
        public static extern string BrowseDevices(uint nic0, uint nic1);

        [DllImport("Dante_API.dll")]
        public static extern IntPtr InitRouting(string deviceName);

        [DllImport("Dante_API.dll")]
        public static extern void CleanUpRouting(IntPtr ptr);

        [DllImport("Dante_API.dll")]
        public static extern string GetDeviceName(IntPtr ptr);

        [DllImport("Dante_API.dll")]
        public static extern int SetDeviceName(IntPtr ptr, string name);

        [DllImport("Dante_API.dll")]
        public  static extern string GetAddress(IntPtr ptr);
     

        /// <summary>
        /// Cleared by every broadcast and by AddNetDevice; while it is true, the worker loop resets
        /// its progress counter to 1.
        /// </summary>
        private bool _isFind;


        /// <summary>
        /// Raised as the last step of Finish, with this instance as the argument.
        /// </summary>
        public event Action<BiultNet> Finished = null;
        BackgroundWorker bRefreshWorker = new BackgroundWorker();


        public ScanNetWorkDev scan;

        private bool IsInit;


        /// <summary>
        /// One key per instance. It is the target of the Dormancy and Broadcast frames and becomes
        /// the guid of the row that InitiDevice creates.
        /// </summary>
        string _newKey = CCommon.BuiltNewKey();
        /// <summary>
        /// Start time of the current scan; all elapsed-time checks in the worker measure from here.
        /// </summary>
        DateTime _datetime = new DateTime();
        /// <summary>
        /// Seconds between re-broadcasts and total scan length. The constructor lowers both to 2
        /// for PortType 3 or 5, and Refresh sets the total to 2 for PortType 2 and to 1 for
        /// PortType 3.
        /// </summary>
        public int _scanInterval = 5;
        public int _scanTotalTime = 10;
        MainWindow _win = null;


        /// <summary>
        /// Number of timed re-broadcasts already sent in this scan; Refresh resets it to 0 so a
        /// repeated scan starts again from the first interval.
        /// </summary>
        int round = 0;

        /// <summary>
        /// The static event subscriptions made here keep this instance reachable and receiving
        /// events until Finish removes them, so two live instances would both handle the same
        /// replies.
        /// </summary>
        public BiultNet(MainWindow win)
        {
            _win = win;
            IsInit = true;
            _datetime = DateTime.Now;
            DataReceive.ReadNameEvent += new DataReceive.ReadNameEvents(ReadNameEvent);
            DataReceive.AddDeviceEvents += new DataReceive.NewEvents(AddDeviceEvents);
            bRefreshWorker.WorkerReportsProgress = true;
            bRefreshWorker.WorkerSupportsCancellation = true;
            bRefreshWorker.DoWork += new DoWorkEventHandler(bRefreshWorker_DoWork);
            bRefreshWorker.ProgressChanged += new ProgressChangedEventHandler(bRefreshWorker_ProgressChanged);
            bRefreshWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bRefreshWorker_RunWorkerCompleted);
            ScanNetWorkDev.FoundNetDeviceEvents += new ScanNetWorkDev.NetDeviceEvents(FoundNetDevice);
            ScanNetWorkDev.GetNetDeviceParaEvents += new ScanNetWorkDev.NetDeviceEvents(AddNetDevice);
            if (CSysMess.SystemSet.PortType == 3|| CSysMess.SystemSet.PortType == 5)
            {
                _scanInterval = 2;
                _scanTotalTime = 2;
            }
        }

        /// <summary>
        /// Polls every 50 ms. For example, with _scanInterval 5 and _scanTotalTime 10, it
        /// re-broadcasts when elapsed/5 first reaches 1 and again at 2. The broadcast check runs
        /// before the timeout check, so the 10-second tick still sends one more broadcast before
        /// the loop exits. PortType 2 never re-broadcasts.
        /// </summary>
        private void bRefreshWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (CSysMess.SystemSet.PortType == 5)
                {
                    if (scan == null)
                        scan = new ScanNetWorkDev();
                    // Empties the shared static list before this scan starts, so only devices
                    // found now are collected.
                    ScanNetWorkDev.netDevList.Clear();
                    scan.ScanStart();
                }
                _datetime = DateTime.Now;

                int progress = 0;
                while (true)
                {
                    if (CSysMess.SystemSet.PortType != 2 && ((int)(DateTime.Now - _datetime).TotalSeconds / _scanInterval) > round)
                    {
                        round++;
                        SendRefreshBroadcast(false);
                    }

                    DateTime tempDate = DateTime.Now;
                    if ((tempDate - _datetime).TotalSeconds >= _scanTotalTime)
                    {
                        // The completed handler does not inspect Cancelled or Result, so a
                        // timeout, a user cancel and an exception all end in Finish.
                        e.Cancel = true;
                        break;
                    }

                    if (_isFind)
                    {
                        progress = 1;
                    }

                    if (bRefreshWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    progress++;
                    // Reports elapsed milliseconds, not a percentage; this matches
                    // FrmProgress.Total set by Refresh to _scanTotalTime*1000. For example, at 2.5
                    // s of a 10 s scan the bar shows 2500 of 10000.
                    bRefreshWorker.ReportProgress((int)(tempDate - _datetime).TotalMilliseconds);
                    Thread.Sleep(50);
                }
                e.Result = progress;
            }
            catch (Exception err)
            {
                // After an exception is logged, the worker still completes, so Finish still closes
                // the dialog.
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }
        /// <summary>
        /// Raised through the context captured by RunWorkerAsync, so when Refresh is called on the
        /// UI thread it can touch the dialog directly.
        /// </summary>
        private void bRefreshWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            MainWindow.FrmProgress.Value = e.ProgressPercentage;
        }

        private void bRefreshWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("Finished");
            Finish();
        }

        private void FrmProgress_Canceled()
        {
            if (bRefreshWorker.IsBusy)
            {
                bRefreshWorker.CancelAsync();
            }
        }

        /// <summary>
        /// The IsBusy guard drops a second Refresh while a scan is running. The worker is started
        /// before ShowDialog, because the dialog blocks this call until Finish closes it from the
        /// completed handler.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (IsInit)
                {
                    if (bRefreshWorker.IsBusy)
                        return;
                    round = 0;
                    CSysMess.IsAddNew = true;
                    CSysMess.IsEditAddr = true;
                    // These overrides come after the constructor's values and are not restored, so
                    // for PortType 3 the 1-second total stays in effect for later scans.
                    if (CSysMess.SystemSet.PortType == 2)
                        _scanTotalTime = 2;
                    else
                    if (CSysMess.SystemSet.PortType == 3)
                        _scanTotalTime = 1;
                    // Sent to _newKey before the first broadcast; Finish sends the same call again
                    // when the scan ends.
                    FrameBuild.Dormancy(_newKey);
                    SendRefreshBroadcast(false);

                    MainWindow.FrmProgress.Text = AppCommon.GetText("Progress", "pgsScan");
                    MainWindow.FrmProgress.Total = (int)_scanTotalTime * 1000;
                    MainWindow.FrmProgress.Cancelable = true;
                    MainWindow.FrmProgress.Canceled += FrmProgress_Canceled;
                    bRefreshWorker.RunWorkerAsync();
                    MainWindow.FrmProgress.ShowDialog();
                }
                else
                    Finish();
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }




        /// <summary>
        /// Prepares the link for the current PortType, then clears _isFind and broadcasts to
        /// _newKey. A COM port or USB link that fails to open returns early, so no broadcast is
        /// sent on that round. For PortType 3 each device the native library reports is registered
        /// directly through AddNetDevice before the broadcast. Every caller shown passes wait as
        /// false.
        /// </summary>
        private void SendRefreshBroadcast(bool wait)
        {
            // When PortType is 0 and the port is already open, none of the branches apply and the
            // code goes straight to the broadcast.
            if (CSysMess.SystemSet.PortType == 0 && !PortHelper.ComPort.IsOpen)
            {
                bool done = PortHelper.OpenComPort(CSysMess.Port, CSysMess.BaudRate, 8);
                if (!done)
                {
                    return;
                }
            }
            else if (CSysMess.SystemSet.PortType == 2)
            {
                bool done = UsbDataSend.USBConect();
                if (!done)
                    return;
            }
            else if (CSysMess.SystemSet.PortType == 3)
            {
                DanteOpr.LoadConfig();
                string name = BrowseDevices(DanteOpr.NetworkInterfaceIndex0, DanteOpr.NetworkInterfaceIndex1);
                if (!string.IsNullOrEmpty(name)&& name.Trim().Length>0)
                {

                    var names = name.Split(';');//多个网卡
                    foreach(string namesub in names)
                    {
                        // Splitting can leave empty entries, for example after a trailing ';';
                        // these are skipped.
                        if (namesub.Trim().Length == 0)
                        {
                            continue;
                        }
                        IntPtr atr = InitRouting(namesub);
                        string atr2 = GetAddress(atr);
                        // Names whose handle yields an empty address are skipped.
                        if (atr2.Length == 0)
                            continue;
                        CleanUpRouting(atr);
                        string macstr = UdpSend.GetMacAddress(atr2.Substring(0, atr2.LastIndexOf(":")));//ip
                        NetDev NetInfo = new NetDev(atr2.Substring(0, atr2.LastIndexOf(":")), macstr);
                        NetInfo.BaudRate = 460800;
                        NetInfo.DevName = namesub;
                        NetInfo.ipType = NetDev.IPType.STATIC;
                        NetInfo.PortNo = (ushort)8081;
                        NetInfo.workType = NetDev.NetWorkType.Dante;

                        // AddNetDevice runs its table changes on the UI thread itself, so this
                        // call also works from the worker thread during timed re-broadcasts.
                        AddNetDevice(NetInfo);
                    }
                }
            }

            if (wait)
            {
                Thread.Sleep(_scanInterval * 1000);
            }
            _isFind = false;
            DataTable dt = CSysMess.ProjectDt;
            FrameBuild.Broadcast(_newKey,false);
        }


        /// <summary>
        /// Chooses the row key for a device that reported in. By default the key is the 6-byte
        /// buffer holding DevAddr1 followed by DevAddr, as written by BinaryWriter and turned into
        /// a string by ByteArrToStr. PortType 3 or 5 uses the event's key instead, and PortType 2
        /// uses the CPU id. The work is queued to the dispatcher because ProjectDt and the window
        /// are touched from the UI thread.
        /// </summary>
        private void AddDeviceEvents(string key, BaseMode bm, ProDevInf inf)
        {
            _win.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                byte[] buff = new byte[6];
                using (MemoryStream ms1 = new MemoryStream(buff))
                {
                    using (BinaryWriter br1 = new BinaryWriter(ms1))
                    {
                        br1.Write(inf.DevAddr1);
                        br1.Write(inf.DevAddr);
                    }
                }
                var addrstrObj = CCommon.ByteArrToStr(buff, 6);

                if (CSysMess.SystemSet.PortType == 3 || CSysMess.SystemSet.PortType == 5) //dante
                    addrstrObj = key;
                else if (CSysMess.SystemSet.PortType == 2)
                    addrstrObj = inf.CpuId.ToString();
                // Devices whose ProId has no module table or default-value table are ignored,
                // since AddNewDevice indexes both without checking.
                if (!CSysMess.ModuleDt.ContainsKey(inf.ProId) || !CSysMess.DefValueDt.ContainsKey(inf.ProId))
                    return;
                string devunit = "";
                var sels0 = CSysMess.DevListDt.Select("proid=" + inf.ProId);
                if (sels0.Length != 0)
                {
                    devunit = sels0[0]["devname"].ToString();
                }
                AddNewDevice(addrstrObj, inf.ProId, devunit,inf, bm);
            }));
        }


        /// <summary>
        /// Returns null without changes when a row with this guid already has a proid, or when a
        /// non-zero ProId matches a row with the same cpuid. A row with this guid but an empty
        /// proid, such as one AddNetDevice created with only guid, ip and NetDev, is completed in
        /// place instead of duplicated.
        /// </summary>
        private DataRow AddNewDevice(string newKey, uint devId, string devUint, ProDevInf inf, BaseMode bm)
        {
            //检测是否添加过
            DataRow[] sels1 = null;
            if (CSysMess.ProjectDt != null)
            {
                sels1 = CSysMess.ProjectDt.Select(("guid='" + newKey + "'"));
                if (sels1.Length != 0)
                {
                    if (sels1[0]["proid"] != null && !string.IsNullOrEmpty(sels1[0]["proid"].ToString()))
                        return null;
                }
                if (inf.ProId != 0)
                {
                    DataRow[] sels = CSysMess.ProjectDt.Select(("cpuid='" + inf.CpuId.ToString() + "'"));
                    if (sels.Length != 0)
                    {
                        return null; //检测是否已经在工程中的设备
                    }
                }
            }
            if (CSysMess.ProjectDt == null)
            {
                DevHelper.InlitTable();
            }
            CSysMess.IsAddNew = true;
            DataRow dr = null;
            if (sels1 == null || sels1.Length == 0)
                dr = CSysMess.ProjectDt.NewRow();
            else
                dr = sels1[0];
            dr["guid"] = newKey;
            dr["proid"] = devId;
            dr["read"] = "F";
            dr["xh"] = CCommon.AutoId("", 0, "xh",CSysMess.ProjectDt);
            dr["addr1"] = inf.DevAddr1;
            dr["addr"] = inf.DevAddr;
            // Reset to 0 here and set to the real CPU id further down, but only for a non-zero
            // ProId; that keeps the cpuid duplicate check above meaningful.
            dr["cpuid"] = 0;
            dr["unit"] = devUint;
            dr["dt"] = CSysMess.ModuleDt[devId];
            dr["defdt"] = CSysMess.DefValueDt[devId];
            dr["defobj"] = CSysMess.ParamsDefMap[devId];
            dr["PortType"] = CSysMess.SystemSet.PortType;
            // A reused row is already in the table, so only a new row is added.
            if (sels1 == null || sels1.Length == 0)
                CSysMess.ProjectDt.Rows.Add(dr);
            // ProInterface is keyed by the proid as a string, unlike the other maps, which use the
            // uint.
            DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[devId], CSysMess.DefValueDt[devId], dr, CSysMess.ProInterface[devId.ToString()]); //初始化默认值
            if (inf.ProId != 0)
            {
                mess.Online = true;
                mess.BaseMode = bm;
                mess.DevInf = inf;
                dr["cpuid"] = inf.CpuId.ToString();
            }
            dr["mess"] = mess;
            //save build default archive
            DevArchive da = AppCommon.BuildArchive(dr);
            // Slot 1 holds the default archive built from the row's current values; PresetFlag has
            // 32 slots and marks only slot 1 as used.
            mess.Aarhive[1] = da; //build default
            mess.PresetFlag = new byte[32];
            mess.PresetFlag[1] = 1;
            mess.ArchiveNames[1] = "Default";

            #region 初始化路由
            DevHelper.InitlRoute(dr);
            #endregion

            #region init EQPresetName
            // For each input that has a PEQ list, creates an EqPresetCount by InPeqCount preset
            // grid and a name array. Each such input's band count goes into eqshownum in
            // InputNames order. Outputs with a PEQ list also get HPF and LPF preset arrays.
            List<int> peqlists = new List<int>();
            foreach (string name in mess.InputNames.Keys)
            {
                if (mess.PeqList.ContainsKey(name))
                {
                    peqlists.Add(mess.PeqList[name].Length);
                    ProPeq[,] pro = new ProPeq[CSysMess.EqPresetCount, mess.InPeqCount];
                    mess.EqPreset.Add(name, pro);
                    var eqpresetNames = new string[CSysMess.EqPresetCount];
                    mess.EqPresetNames.Add(name, eqpresetNames);
                }
            }
            dr["eqshownum"] = peqlists;
            foreach (string name in mess.OutputNames.Keys)
            {
                if (mess.PeqList.ContainsKey(name))
                {
                    ProPeq[,] pro = new ProPeq[CSysMess.EqPresetCount, mess.OutPeqCount];
                    mess.EqPreset.Add(name, pro);
                    var hppre = new ProHlpf[CSysMess.EqPresetCount];
                    mess.HpfPreset.Add(name, hppre);
                    var lpfp = new ProHlpf[CSysMess.EqPresetCount];
                    mess.LpfPreset.Add(name, lpfp);
                    var eqpresetNames = new string[CSysMess.EqPresetCount];
                    mess.EqPresetNames.Add(name, eqpresetNames);
                }
            }
            #endregion
            Console.WriteLine("InitDev Key:" + newKey + "   IP :  " + dr["ip"].ToString());
            // Queues three requests to the device under newKey: hardware version, factory name and
            // device name.
            DataFrame hardVer = FrameBuild.BuildFrame(dr, mess.HardwareVer, CFunIndex.CMD_VD_GETVERSION);
            FrameBuild.EnqueueDevFrame(newKey, hardVer, false);
            DataFrame factoryName = FrameBuild.BuildFrame(dr, mess.FactoryName, CFunIndex.CMD_VD_GETFACTORYNAME);
            FrameBuild.EnqueueDevFrame(newKey, factoryName, false);
            DataFrame devName = FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.CMD_VD_GETDEVNAME);
            FrameBuild.EnqueueDevFrame(newKey, devName, false);
            return dr;
        }


        /// <summary>
        /// Looks up the row by guid on the UI thread; an unknown key is ignored. The name's
        /// characters are joined and trailing NULs trimmed, so 'A','B','\0','\0' becomes "AB". An
        /// empty name leaves devname unchanged, but the device is still passed to the window with
        /// that empty name.
        /// </summary>
        private void ReadNameEvent(string key, ProDevName devName)
        {
            if (this._win != null)
                _win.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    DataRow[] rows = CSysMess.ProjectDt.Select(string.Format("guid='{0}'", key));
                    if (rows.Length == 0)
                        return;
                    DataRow dr = rows[0];
                    string name = string.Concat(devName.DevName).Trim((char)0).Trim(); ;
                    if (name != "")
                        dr["devname"] = name;
                    if (CSysMess.SystemSet.PortType == 0)//去掉网口的休眠;
                    {
                        ProDormancy dm = new ProDormancy();
                        dm.SystemActive = (uint)0;
                        FrameBuild.BuildFrame(dr, dm, CFunIndex.SET_VD_DORMANCY, false);
                    }
                    if (this._win != null)
                        _win.AddDevice(dr["mess"] as DevMess, name, key, dr);
                }));
        }

        /// <summary>
        /// Tears down in this order: network scan handlers, a commit of ProjectDt with
        /// AcceptChanges, closing the dialog, clearing the add and edit flags, DataReceive
        /// handlers, Dormancy to _newKey, then Finished. Removing with new delegate objects works
        /// because delegates with the same target and method compare equal.
        /// </summary>
        private void Finish()
        {
            try
            {
                ScanNetWorkDev.FoundNetDeviceEvents -= new ScanNetWorkDev.NetDeviceEvents(FoundNetDevice);
                ScanNetWorkDev.GetNetDeviceParaEvents -= new ScanNetWorkDev.NetDeviceEvents(AddNetDevice);

                if (CSysMess.ProjectDt != null)
                    CSysMess.ProjectDt.AcceptChanges();
                MainWindow.FrmProgress.Close();
                CSysMess.IsAddNew = false;
                CSysMess.IsEditAddr = false;
                DataReceive.ReadNameEvent -= new DataReceive.ReadNameEvents(ReadNameEvent);
                DataReceive.AddDeviceEvents -= new DataReceive.NewEvents(AddDeviceEvents);
                FrameBuild.Dormancy(_newKey);

             
                if (Finished != null)
                    Finished(this);
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }

        /// <summary>
        /// Sends the found device's parameter-request frame through the scanner that DoWork creates
        /// for PortType 5.
        /// </summary>
        private void FoundNetDevice(NetDev netDev)
        {
            try
            {
                byte[] netDataFrame = netDev.GetParaPackageFrame();
                scan.ScanStart(netDataFrame);
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }

        /// <summary>
        /// Finds or creates the row for a network device. A row whose stored NetDev has the same
        /// MAC is used first, so a known device at a new IP is updated instead of added. Otherwise
        /// a row with the same ip is used, and otherwise a new row with a fresh guid is created.
        /// Dispatcher.Invoke blocks until this finishes, so dr is set before the connection code
        /// below uses it.
        /// </summary>
        private void AddNetDevice(NetDev netDev)
        {
            try
            {//检测是否添加过
                Console.WriteLine("");
                Console.WriteLine("Broadcase IP:" + netDev.IP);
                DataRow dr = null;
                this._win.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (CSysMess.ProjectDt == null)
                    {
                        DevHelper.InlitTable();
                    }

                    DataRow[] dr1 = CSysMess.ProjectDt.Select("ip='" + netDev.IP + "'");

                    var srs = CSysMess.ProjectDt.Select("ip is not null");
                    foreach (var sr in srs)
                    {
                        if (sr["NetDev"] is NetDev && (sr["NetDev"] as NetDev).MAC.Equals(netDev.MAC))
                        {
                            dr = sr;
                            dr["NetDev"] = netDev;
                            dr["ip"] = netDev.IP;
                        }
                    }

                    // Rows.Count being 0 implies dr1 is empty, so a new row is created exactly
                    // when neither the MAC nor the IP matched.
                    if ((CSysMess.ProjectDt.Rows.Count == 0 || dr1.Length == 0) && dr == null)//不存在记录，创建一条新纪录
                    {
                        dr = CSysMess.ProjectDt.NewRow();
                        dr["guid"] = CCommon.BuiltNewKey();
                        dr["ip"] = netDev.IP;
                        dr["NetDev"] = netDev;
                        dr["PortType"] = CSysMess.SystemSet.PortType;
                        CSysMess.ProjectDt.Rows.Add(dr);
                    }
                    else if (dr == null)//已存在记录
                    {
                        dr = dr1[0];
                        dr["NetDev"] = netDev;
                        dr["ip"] = netDev.IP;
                    }
                }));
                _isFind = false;
                // Devices of every other work type are handed to the window straight away.
                if (netDev.workType != NetDev.NetWorkType.Dante && netDev.workType != NetDev.NetWorkType.UDP)
                    this._win.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        _win.AddDevice("", dr["guid"].ToString(), dr, netDev);
                    }));
                // On a successful connection, a broadcast goes to this row's own guid, not to
                // _newKey; a failed connection is only written to the console.
                switch (netDev.workType)
                {
                    case NetDev.NetWorkType.TCP://Tcp
                        {
                            if (TcpSend.ConnectTCP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(),false);
                            }
                            else
                                Console.WriteLine("Can't not connection IP {0} with TCP;", netDev.IP);
                        }
                        break;
                    case NetDev.NetWorkType.UDP://UDP
                        {
                            if (UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                            }
                            else
                                Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                        }
                        break;
                    case NetDev.NetWorkType.Dante://dante
                        {

                            if (UdpSend.ConnectUDP(netDev.IP, Convert.ToInt32(netDev.PortNo)))
                            {
                                FrameBuild.Broadcast(dr["guid"].ToString(), false);
                            }
                            else
                                Console.WriteLine("Can't not connection IP {0} with UDP;", netDev.IP);
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                AppHelper.LogHelper.WriteLog(CSysMess.DBConnecting, err);
            }
        }

        /// <summary>
        /// Adds one offline device of type proid without scanning, using _newKey as its guid and
        /// "Device" plus its xh as its name. If DevListDt has no row for proid, the proid of the
        /// first DevListDt row is used instead; for example, an unknown proid 99 becomes whatever
        /// proid Rows[0] holds, and that value then indexes ModuleDt and the other maps.
        /// </summary>
        public void InitiDevice(uint proid)
        {
            string key = _newKey;
            if (CSysMess.ProjectDt == null)
            {
                DevHelper.InlitTable();
            }
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = key;

            string unit = "";
            {
                dr["proid"] = proid;
                dr["xh"] = CCommon.AutoId("", 0, "xh", CSysMess.ProjectDt);
                dr["addr"] = 0;
                dr["addr1"] = 0;
                dr["cpuid"] = 0;
                dr["devname"] = "Device" + dr["xh"];
                dr["read"] = "F";
                dr["unit"] = unit;
                dr["PortType"] = CSysMess.SystemSet.PortType;
                string filstr = "proid=" + proid;
                string filstr1 = "";
                var sels = CSysMess.DevListDt.Select(filstr + filstr1);
                if (sels.Length == 0)
                {
                    sels = CSysMess.DevListDt.Select(filstr);
                    if (sels.Length == 0)
                    {
                        proid = Convert.ToUInt32(CSysMess.DevListDt.Rows[0]["proid"]);
                        sels = CSysMess.DevListDt.Select("proid=" + proid);//同级型号替换
                    }
                }
                unit = sels[0]["devname"].ToString();
                dr["unit"] = unit;
                dr["dt"] = CSysMess.ModuleDt[proid];
                dr["defdt"] = CSysMess.DefValueDt[proid];
                dr["defobj"] = CSysMess.ParamsDefMap[proid];
                DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[proid], CSysMess.DefValueDt[proid], dr, (DevInterface)sels[0]["interface"]); //初始化默认值
                dr["mess"] = mess;

                List<int> peqlists = new List<int>();
                foreach (string name in mess.InputNames.Keys)
                {
                    if (mess.PeqList.ContainsKey(name))
                    {
                        peqlists.Add(mess.PeqList[name].Length);
                        ProPeq[,] pro = new ProPeq[CSysMess.EqPresetCount, mess.InPeqCount];
                        mess.EqPreset.Add(name, pro);
                        var eqpresetNames = new string[CSysMess.EqPresetCount];
                        mess.EqPresetNames.Add(name, eqpresetNames);
                    }
                }
                dr["eqshownum"] = peqlists;
                // Unlike AddNewDevice, every output gets EQ, HPF and LPF preset storage here,
                // whether or not it has a PEQ list.
                foreach (string name in mess.OutputNames.Keys)
                {
                    {
                        ProPeq[,] pro = new ProPeq[CSysMess.EqPresetCount, mess.OutPeqCount];
                        mess.EqPreset.Add(name, pro);
                        var hppre = new ProHlpf[CSysMess.EqPresetCount];
                        mess.HpfPreset.Add(name, hppre);
                        var lpfp = new ProHlpf[CSysMess.EqPresetCount];
                        mess.LpfPreset.Add(name, lpfp);
                        var eqpresetNames = new string[CSysMess.EqPresetCount];
                        mess.EqPresetNames.Add(name, eqpresetNames);
                    }
                }
                // For PortType 3 or 5 the row takes the IP address from the system settings, since
                // no device reply supplied one.
                if (CSysMess.SystemSet.PortType == 3 || CSysMess.SystemSet.PortType == 5)
                {
                    dr["ip"] = CSysMess.SystemSet.IPAddress;
                }
                dr["PortType"] = CSysMess.SystemSet.PortType;
                CSysMess.ProjectDt.Rows.Add(dr);

                //save build default archive
                DevArchive da = AppCommon.BuildArchive(dr);
                mess.Aarhive[1] = da; //build default
                mess.PresetFlag = new byte[32];
                mess.PresetFlag[1] = 1;
                mess.ArchiveNames[1] = "Default";

                // The window receives the device before Finish raises Finished.
                if (_win != null)
                    _win.AddDevice(dr["mess"] as DevMess, unit, key, dr);

            }
            // Finish also unsubscribes this instance's scan handlers, so after InitiDevice the
            // instance no longer handles device replies.
            Finish();
        }

    }    
}

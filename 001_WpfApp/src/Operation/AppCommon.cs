/*
 * Moves a device's settings between the live state object held in a DataRow's "mess" column and
 * the forms used for filter copy and paste, project files, preset archives and device
 * communication. Filter copy and paste share the static CopyDic. The key is a caller prefix plus
 * the proid of CSysMess.CurDevRow, so a paste only finds data copied while a device with the same
 * proid was current. BuildDevSet and ResolveRow are the two directions of the project format:
 * PcSave writes one DevPreset per row of CSysMess.ProjectDt, and ResolvePcSave rebuilds that table
 * from a SysPreset. BuildArchive lays a device's state out as position-indexed arrays,
 * TbCurrPreset writes such an archive back by the same positions, and GetDevParam turns the state
 * into an ordered queue of frames. Localized text comes from CSysMess.TextDt, matched by class
 * name, control name and CSysMess.SysLang.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using AppHelper;
using DevOperate;
using WpfApp.Form.SubForm;

namespace WpfApp.Operation
{
    /// <summary>
    /// Every member is static, so all callers share CopyDic and the CSysMess state this class reads
    /// and writes.
    /// </summary>
    internal class AppCommon
    {
        /// <summary>
        /// Read from the application configuration's appSettings when the class is first used; it
        /// is null if no Name key is configured.
        /// </summary>
        public static string ProName = ConfigurationManager.AppSettings["Name"];
        /// <summary>
        /// Filter clipboard shared by CopyFilter and PrasteFilter. Each value is a
        /// List&lt;object&gt; with exactly three entries: the high-pass ProHlpf at index 0, the
        /// low-pass ProHlpf at index 1 and a ProPeq[] of bands at index 2. PrasteFilter casts by
        /// these positions, so the layout must not change. Keys join the caller's prefix to the
        /// current device's proid, so each prefix and proid pair holds at most one snapshot.
        /// </summary>
        public static Dictionary<string, object> CopyDic = new Dictionary<string, object>();

        /// <summary>
        /// Stores a snapshot of channel chn's high-pass, low-pass and PEQ settings under the
        /// current device's key. A null row returns at once. A channel with no HPF or LPF entry
        /// gets a freshly constructed ProHlpf in that slot, so the list keeps its three-entry
        /// layout. The channel must have an entry in PeqList, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public static void CopyFilter(string Ex, DataRow dr, string chn)
        {
            if (dr == null) return;
            var mess = dr["mess"] as DevMess;
            // The key uses the proid of CSysMess.CurDevRow, not of dr. For example, Ex "X" with a
            // current proid of 17 gives the key "X17".
            var curRow = Ex + CSysMess.CurDevRow["proid"];
            var objArr = new List<object>();
            var hpfCopy = new ProHlpf();
            if (mess.HpfList.ContainsKey(chn))
            {
                hpfCopy = mess.HpfList[chn].Clone() as ProHlpf;
            }
            var lpfCopy = new ProHlpf();
            if (mess.LpfList.ContainsKey(chn))
            {
                lpfCopy = mess.LpfList[chn].Clone() as ProHlpf;
            }
            var eqlist = new List<ProPeq>();
            // Each band is passed through Clone as it is collected, so the stored array is not the
            // channel's own array.
            mess.PeqList[chn].ToList().ForEach(d => eqlist.Add(d.Clone() as ProPeq));
            // The filters are cloned a second time as they are put into the list.
            objArr.Add(hpfCopy.Clone());
            objArr.Add(lpfCopy.Clone());
            objArr.Add(eqlist.ToArray());

            // A later copy under the same key overwrites the earlier snapshot instead of throwing
            // on a duplicate key.
            if (CopyDic.ContainsKey(curRow))
            {
                CopyDic[curRow] = objArr;
            }
            else
            {
                CopyDic.Add(curRow, objArr);
            }
        }
        /// <summary>
        /// Applies the snapshot stored for Ex and the current device's proid to channel chn of dr.
        /// It returns false, changing nothing, when nothing was copied under that key. Only
        /// selected values are written into the target's existing objects: bypass, cutoff and type
        /// for each filter, and bypass, cutoff, gain, Q and type for each PEQ band. The target's
        /// filter and band objects therefore keep their identity. After each object is updated, a
        /// frame is built for it through FrameBuild.BuildFrame with false as the last argument.
        /// </summary>
        public static bool PrasteFilter(string Ex, DataRow dr, string chn)
        {
            var curRow = Ex + CSysMess.CurDevRow["proid"];
            if (!CopyDic.ContainsKey(curRow)) return false;
            var dt = CopyDic[curRow];
            List<object> objArr = (List<object>)dt;
            // Unlike CopyFilter, there is no null check on dr here.
            var mess = dr["mess"] as DevMess;
            // Each filter is pasted only if the target channel has one. A placeholder stored for a
            // filter the source lacked is then ignored.
            if (mess.HpfList.ContainsKey(chn))
            {
                var hpfCopy = (ProHlpf)objArr[0];
                mess.HpfList[chn].Hlpf.Bypass = hpfCopy.Hlpf.Bypass;
                mess.HpfList[chn].Hlpf.Fc = hpfCopy.Hlpf.Fc;
                mess.HpfList[chn].Hlpf.Type = hpfCopy.Hlpf.Type;
                FrameBuild.BuildFrame(dr, mess.HpfList[chn], CFunIndex.HPF, false);
            }
            if (mess.LpfList.ContainsKey(chn))
            {
                var lpfCopy = (ProHlpf)objArr[1];
                mess.LpfList[chn].Hlpf.Bypass = lpfCopy.Hlpf.Bypass;
                mess.LpfList[chn].Hlpf.Fc = lpfCopy.Hlpf.Fc;
                mess.LpfList[chn].Hlpf.Type = lpfCopy.Hlpf.Type;
                FrameBuild.BuildFrame(dr, mess.LpfList[chn], CFunIndex.HPF, false);
            }
            // Bands are matched by index over the length of the copied array. The target channel's
            // PEQ array must hold at least that many bands; for example, 10 copied bands need
            // indexes 0 to 9 in the target.
            var eqlist = (ProPeq[])objArr[2];
            for (int i = 0; i < eqlist.Length; i++)
            {
                mess.PeqList[chn][i].Peq.Bypass = eqlist[i].Peq.Bypass;
                mess.PeqList[chn][i].Peq.Fc = eqlist[i].Peq.Fc;
                mess.PeqList[chn][i].Peq.Gain = eqlist[i].Peq.Gain;
                mess.PeqList[chn][i].Peq.Q = eqlist[i].Peq.Q;
                mess.PeqList[chn][i].Peq.Type = eqlist[i].Peq.Type;
                // One frame is built per pasted band, so pasting 10 bands builds 10 band frames in
                // addition to any filter frames.
                FrameBuild.BuildFrame(dr, mess.PeqList[chn][i], CFunIndex.HPF, false);
            }
            return true;
        }
        //初始化图
        public static void InilitiEqForm(DataRow dr)
        {
            DevMess mess = dr["mess"] as DevMess;
            mess.ShowPhaseList.Clear();
            mess.VisiblePointList.Clear();
            foreach (string chn in mess.PeqList.Keys)
            {
                mess.ShowPhaseList.Add(chn, false);
                mess.VisiblePointList.Add(chn, true);
            }
        }

        /// <summary>
        ///  初始化系统设置 
        /// </summary>
        /// <param name="path"></param>
        public static void InitiSystemSet(string path)
        {
            try
            {
                // A backslash is appended, so path should name a folder without a trailing
                // separator; folder X gives X\SystemSet.dat.
                path += "\\SystemSet.dat";
                if (File.Exists(path))
                {
                    var bg = new byte[] { };
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        bg = new byte[fs.Length];
                        // The whole file is read with a single Read call into a buffer sized from
                        // the stream length.
                        fs.Read(bg, 0, (int)fs.Length);
                    }
                    var obj = ObjHelper.DeserializeObject(bg);
                    CSysMess.SystemSet = obj as SystemSet;
                    // An AppLanguage of 0 selects English; any other value selects Chinese.
                    if (CSysMess.SystemSet.AppLanguage == 0) LanguageHelper.AppLanguage = LanguageHelper.Language.English;
                    else LanguageHelper.AppLanguage = LanguageHelper.Language.Chinese;
                    CSysMess.Port = CSysMess.SystemSet.Port;
                    CSysMess.BaudRate = CSysMess.SystemSet.BaudRate;
                    CSysMess.SysLang = CSysMess.SystemSet.SysLang;
                }
                else
                {
                    // Defaults written here match the values described in the comments below and
                    // are saved immediately, so the next start takes the file branch.
                    CSysMess.SystemSet = new SystemSet();
                    //默认采用自动寻找端口
                    CSysMess.SystemSet.AutoScanDevice = true;
                    //默认采用手动保存
                    CSysMess.SystemSet.AutoSave = false;
                    //自动打开最后一次保存文件
                    CSysMess.SystemSet.OpenLastFile = false;
                    //默认波特率为：115200
                    CSysMess.SystemSet.BaudRate = 115200;
                    //默认为空
                    CSysMess.SystemSet.Port = "";
                    //默认语言为：英文
                    CSysMess.SystemSet.AppLanguage = 0;
                    //默认为：纯灰色
                    CSysMess.SystemSet.PersonalColor = 12;
                    //网页颜色 0=原始；1=改变
                    CSysMess.SystemSet.NetWorkColor = 0;
                    CSysMess.SystemSet.SysLang = "L001";
                    //网络类型
                    CSysMess.SystemSet.PortType = 0;
                    // In this branch only SysLang is mirrored into CSysMess; CSysMess.Port and
                    // CSysMess.BaudRate keep whatever values they already had.
                    CSysMess.SysLang = CSysMess.SystemSet.SysLang;
                    CCommon.SaveSystemSet();
                }
            }
            catch (Exception ex)
            {
                // The log call receives CSysMess.DBConnecting with the exception; nothing is
                // rethrown, so callers cannot tell that loading failed.
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
            }
        }
        /// <summary>
        /// 构建设备存储档
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static DevArchive BuildArchive(DataRow dr)
        {
            var mess = dr["mess"] as DevMess;
            var arc = new DevArchive();
            arc.DevSineWave = (ProSineWave)mess.DevSineWave.Clone();
            arc.DevPinkNoise = (ProPinkNoise)mess.DevPinkNoise.Clone();
            arc.DevWhiteNoise = (ProWhiteNoise)mess.DevWhiteNoise.Clone();
            arc.RouteMode = (ProRouteMode)mess.RouteMode.Clone();
            arc.InputModeNameList = mess.InputModeList.Keys.ToArray().Clone() as string[];
            arc.MixerNameList = mess.MixerList.Keys.ToArray().Clone() as string[];
            arc.PresetIndex = mess.PresetIndex;
            arc.InChannelNameList = new ProChanel_Name_Set[mess.InputNum];
            arc.OutChannelNameList = new ProChanel_Name_Set[mess.OutputNum];
            // Input delays get an array only when the device has a delay keyed "In0". Without one,
            // InDelayList stays null.
            if (mess.DelayList.ContainsKey("In0"))
            {
                arc.InDelayList = new ProDelay[mess.InputNum];
            }
            arc.OutDelayList = new ProDelay[mess.OutputNum];
            arc.InGainList = new ProGain[mess.InputNum];
            arc.OutGainList = new ProGain[mess.OutputNum];
            arc.InPeqCount = mess.InPeqCount;
            // PEQ arrays are indexed channel by band; for example, 4 inputs with InPeqCount 10
            // give a 4 by 10 array.
            arc.InPeqList = new ProPeq[mess.InputNum, mess.InPeqCount];
            arc.OutPeqList = new ProPeq[mess.OutputNum, mess.OutPeqCount];
            arc.NgBypassList = new ProBypass[mess.InputNum];
            arc.AudioNoiseList = new ProInputMode[mess.InputNum];
            arc.NoiseGateList = new ProRmsDrc[mess.InputNum];
            arc.ClipList = new ProPeakDrc[mess.OutputNum];
            arc.ClipBypassList = new ProBypass[mess.OutputNum];
            arc.Powerlist = new ProPhantomPower[mess.InputNum];
            arc.FeedBacklist = new ProFeedBack[mess.InputNum];
            arc.ExtendBypassList = new ProBypass[mess.InputNum];
            arc.ExtendList = new ProRmsDrc[mess.InputNum];
            arc.FeedBackLevelList = new ProFeedBackLevel[mess.InputNum];
            arc.AutoMixInList = new ProAutoMix_In_Set[mess.InputNum];
            arc.CameraChannelSetList = new ProCameraChannelSet[mess.InputNum];
            if (mess.G_Gain != null) arc.G_Gain = (ProGain)mess.G_Gain.Clone();
            if (mess.NoiseMux != null) arc.NoiseMux = (ProInputMode)mess.NoiseMux.Clone();
            if (mess.AutoMixOut != null) arc.AutoMixOut = (ProAutoMix_Out_Set)mess.AutoMixOut.Clone();
            if (mess.CameraStatusRead != null) arc.CameraStatusRead = (ProCameraStatusRead)mess.CameraStatusRead.Clone();
            if (mess.CameraFunctionSet != null) arc.CameraFunctionSet = (ProCameraFunctionSet)mess.CameraFunctionSet.Clone();
            // Compressor arrays are created only when the device has at least one entry; otherwise
            // they stay null, and the ContainsKey checks in the output loop skip them.
            if (mess.CompList.Keys.Count > 0) arc.CompList = new ProRmsDrc[mess.OutputNum];
            if (mess.CompBypassList.Keys.Count > 0) arc.CompBypassList = new ProBypass[mess.OutputNum];
            arc.OutHpfList = new ProHlpf[mess.OutputNum];
            arc.OutLpfList = new ProHlpf[mess.OutputNum];
            arc.InHpfList = new ProHlpf[mess.InputNum];
            arc.InLpfList = new ProHlpf[mess.InputNum];
            // Mixer slots follow the order of MixerNameList, which was taken from the MixerList
            // keys above.
            arc.MixerList = new ProMixer[arc.MixerNameList.Length];
            // InputModeNameList is assigned again from the same keys just before use, so each name
            // and its cloned mode share an index.
            if (mess.InputModeList.Keys.Count > 0)
            {
                arc.InputModeList = new ProInputMode[mess.InputModeList.Keys.Count];
                arc.InputModeNameList = mess.InputModeList.Keys.ToArray().Clone() as string[];
                for (int i = 0; i < arc.InputModeNameList.Length; i++)
                {
                    arc.InputModeList[i] = (ProInputMode)mess.InputModeList[arc.InputModeNameList[i]].Clone();
                }
            }
            // The position i of an input channel in InputNames is its slot in every input array. A
            // channel absent from a dictionary gets a null slot, either explicitly or by keeping
            // the array default.
            for (int i = 0; i < mess.InputNames.Keys.Count; i++)
            {
                // Keys.ToArray() is rebuilt on each pass; the channel at index i follows the
                // dictionary's enumeration order.
                var chn = mess.InputNames.Keys.ToArray()[i];
                if (mess.GainList == null || !mess.GainList.ContainsKey(chn) || mess.GainList[chn] == null) arc.InGainList[i] = null;
                else arc.InGainList[i] = (ProGain)mess.GainList[chn].Clone();
                if (mess.NgBypassList == null || !mess.NgBypassList.ContainsKey(chn) || mess.NgBypassList[chn] == null) arc.NgBypassList[i] = null;
                else arc.NgBypassList[i] = (ProBypass)mess.NgBypassList[chn].Clone();
                if (mess.NoiseGateList == null || !mess.NoiseGateList.ContainsKey(chn) || mess.NoiseGateList[chn] == null) arc.NoiseGateList[i] = null;
                else arc.NoiseGateList[i] = (ProRmsDrc)mess.NoiseGateList[chn].Clone();
                if (mess.ChannelNames == null || !mess.ChannelNames.ContainsKey(chn) || mess.ChannelNames[chn] == null) arc.InChannelNameList[i] = null;
                else arc.InChannelNameList[i] = (ProChanel_Name_Set)mess.ChannelNames[chn].Clone();
                if (mess.PowerList == null || !mess.PowerList.ContainsKey(chn) || mess.PowerList[chn] == null) arc.Powerlist[i] = null;
                else arc.Powerlist[i] = (ProPhantomPower)mess.PowerList[chn].Clone();
                if (mess.AudioNoiseList == null || !mess.AudioNoiseList.ContainsKey(chn) || mess.AudioNoiseList[chn] == null) arc.AudioNoiseList[i] = null;
                else arc.AudioNoiseList[i] = (ProInputMode)mess.AudioNoiseList[chn].Clone();
                if (mess.FeedBackList == null || !mess.FeedBackList.ContainsKey(chn) || mess.FeedBackList[chn] == null) arc.FeedBacklist[i] = null;
                else arc.FeedBacklist[i] = (ProFeedBack)mess.FeedBackList[chn].Clone();
                if (mess.FeedBackLevelList == null || !mess.FeedBackLevelList.ContainsKey(chn) || mess.FeedBackLevelList[chn] == null) arc.FeedBackLevelList[i] = null;
                else arc.FeedBackLevelList[i] = (ProFeedBackLevel)mess.FeedBackLevelList[chn].Clone();
                if (mess.AutoMixInList == null || !mess.AutoMixInList.ContainsKey(chn) || mess.AutoMixInList[chn] == null) arc.AutoMixInList[i] = null;
                else arc.AutoMixInList[i] = (ProAutoMix_In_Set)mess.AutoMixInList[chn].Clone();
                if (mess.CameraChannelSet == null || !mess.CameraChannelSet.ContainsKey(chn) || mess.CameraChannelSet[chn] == null) arc.CameraChannelSetList[i] = null;
                else arc.CameraChannelSetList[i] = (ProCameraChannelSet)mess.CameraChannelSet[chn].Clone();
                if (mess.HpfList == null || !mess.HpfList.ContainsKey(chn) || mess.HpfList[chn] == null) arc.InHpfList[i] = null;
                else arc.InHpfList[i] = (ProHlpf)mess.HpfList[chn].Clone();
                if (mess.LpfList == null || !mess.LpfList.ContainsKey(chn) || mess.LpfList[chn] == null) arc.InLpfList[i] = null;
                else arc.InLpfList[i] = (ProHlpf)mess.LpfList[chn].Clone();
                // Extend, extend-bypass and delay entries are filled only when the channel has
                // them; other slots keep the default null.
                if (mess.ExtendList.ContainsKey(chn)) arc.ExtendList[i] = (ProRmsDrc)mess.ExtendList[chn].Clone();
                if (mess.ExtendBypassList.ContainsKey(chn)) arc.ExtendBypassList[i] = (ProBypass)mess.ExtendBypassList[chn].Clone();
                if (mess.DelayList.ContainsKey(chn))
                {
                    arc.InDelayList[i] = (ProDelay)mess.DelayList[chn].Clone();
                }
                // Bands 0 to InPeqCount-1 are copied, so each input channel's PEQ array must hold
                // at least InPeqCount bands.
                if (mess.PeqList != null && mess.PeqList.ContainsKey(chn))
                {
                    for (int j = 0; j < mess.InPeqCount; j++)
                    {
                        arc.InPeqList[i, j] = (ProPeq)mess.PeqList[chn][j].Clone();
                    }
                }
            }
            // Outputs use their own positions in OutputNames, starting again at 0, so input and
            // output arrays are indexed independently.
            for (int i = 0; i < mess.OutputNames.Keys.Count; i++)
            {
                var chn = mess.OutputNames.Keys.ToArray()[i];
                if (mess.DelayList != null && mess.DelayList.ContainsKey(chn)) arc.OutDelayList[i] = (ProDelay)mess.DelayList[chn].Clone();
                if (mess.GainList != null && mess.GainList.ContainsKey(chn)) arc.OutGainList[i] = (ProGain)mess.GainList[chn].Clone();
                if (mess.ChannelNames == null || !mess.ChannelNames.ContainsKey(chn) || mess.ChannelNames[chn] == null) arc.OutChannelNameList[i] = null;
                else arc.OutChannelNameList[i] = (ProChanel_Name_Set)mess.ChannelNames[chn].Clone();
                if (mess.ClipList.ContainsKey(chn)) arc.ClipList[i] = (ProPeakDrc)mess.ClipList[chn].Clone();
                if (mess.ClipBypassList.ContainsKey(chn)) arc.ClipBypassList[i] = (ProBypass)mess.ClipBypassList[chn].Clone();
                // These lookups reach the compressor arrays only when CompList or CompBypassList
                // has entries, which is exactly when those arrays were created above.
                if (mess.CompList.ContainsKey(chn)) arc.CompList[i] = (ProRmsDrc)mess.CompList[chn].Clone();
                if (mess.CompBypassList.ContainsKey(chn)) arc.CompBypassList[i] = (ProBypass)mess.CompBypassList[chn].Clone();
                if (mess.HpfList != null && mess.HpfList.ContainsKey(chn)) arc.OutHpfList[i] = (ProHlpf)mess.HpfList[chn].Clone();
                if (mess.LpfList != null && mess.LpfList.ContainsKey(chn)) arc.OutLpfList[i] = (ProHlpf)mess.LpfList[chn].Clone();
                if (mess.PeqList != null && mess.PeqList.ContainsKey(chn))
                {
                    // Each output channel present in PeqList must hold at least OutPeqCount bands.
                    for (int j = 0; j < mess.OutPeqCount; j++)
                    {
                        arc.OutPeqList[i, j] = (ProPeq)mess.PeqList[chn][j].Clone();
                    }
                }
            }
            // Every name in MixerNameList is looked up in MixerList with the indexer, which
            // matches because the names were taken from its keys.
            for (int i = 0; i < arc.MixerNameList.Length; i++)
            {
                arc.MixerList[i] = (ProMixer)mess.MixerList[arc.MixerNameList[i]].Clone();
            }
            // The four input switches and RemOut are cloned without null checks, so the device
            // state must have all of them.
            arc.In_SwitchIN1_6 = (ProSwitch)mess.In_SwitchIN1_6.Clone();
            arc.In_SwitchIN7_8 = (ProSwitch)mess.In_SwitchIN7_8.Clone();
            arc.In_SwitchAux = (ProSwitch)mess.In_SwitchAux.Clone();
            arc.In_SwitchOptix_Coax = (ProSwitch)mess.In_SwitchOptix_Coax.Clone();
            arc.RemOut = (ProRemOut)mess.RemOut.Clone();
            return arc;
        }
        /// <summary>
        /// 构建设备配置
        /// </summary>
        /// <returns></returns>
        public static DevPreset BuildDevSet(DataRow dr)
        {
            var mess = dr["mess"] as DevMess;
            var se = new DevPreset();
            // The ip and PortType columns go through DataOpr conversion helpers, while most later
            // columns use direct casts.
            se.IP = DataOpr.ToString(dr["ip"]);//IP
            se.PortType = DataOpr.ToInt32(dr["PortType"]);//网络类型
            se.NetDev = dr["NetDev"] as NetDev;//网络连接
            se.BootPreset = mess.BootPreset;
            se.PresetFlag = mess.PresetFlag;
            se.CurrentPreset = mess.CurrentPreset;
            se.DevSineWave = (ProSineWave)mess.DevSineWave.Clone();
            se.DevPinkNoise = (ProPinkNoise)mess.DevPinkNoise.Clone();
            se.DevWhiteNoise = (ProWhiteNoise)mess.DevWhiteNoise.Clone();
            se.RouteMode = (ProRouteMode)mess.RouteMode.Clone();
            // Channel keys and display names are taken from the same dictionary at the same
            // positions, so InChannelList[i] is the key for InNameList[i]. The array lengths set
            // InputNum and OutputNum.
            se.InChannelList = mess.InputNames.Keys.ToArray();
            se.InNameList = mess.InputNames.Values.ToArray();
            se.OutChannelList = mess.OutputNames.Keys.ToArray();
            se.OutNameList = mess.OutputNames.Values.ToArray();
            se.InputNum = se.InChannelList.Length;
            se.OutputNum = se.OutChannelList.Length;
            se.BaseMode = mess.BaseMode;
            // These lists keep only the dictionary values, in enumeration order, without their
            // keys. ResolveRow pairs each list back to the channel at the same position in the
            // input or output channel list, so its order must match InputNames or OutputNames.
            se.ClipBypassList = mess.ClipBypassList.Values.ToArray();
            se.ClipList = mess.ClipList.Values.ToArray();
            se.CompBypassList = mess.CompBypassList.Values.ToArray();
            se.CompList = mess.CompList.Values.ToArray();
            se.ExtendBypassList = mess.ExtendBypassList.Values.ToArray();
            se.ExtendList = mess.ExtendList.Values.ToArray();
            se.DevInf = mess.DevInf;
            se.InputModeList = mess.InputModeList.Values.ToArray();
            //增加音频。For U15
            se.AudioNoiseList = mess.AudioNoiseList.Values.ToArray();
            se.NoiseMux = mess.NoiseMux == null ? null : (ProInputMode)mess.NoiseMux.Clone();
            se.InputModeNameList = mess.InputModeList.Keys.ToArray();
            se.MixerNameList = mess.MixerList.Keys.ToArray();
            se.MixerList = mess.MixerList.Values.ToArray();
            se.ModuleList = mess.ModuleList.ToArray();
            se.NgBypassList = mess.NgBypassList.Values.ToArray();
            se.NoiseGateList = mess.NoiseGateList.Values.ToArray();
            se.PresetIndex = mess.PresetIndex;
            se.Aarhive = mess.Aarhive;
            se.AarhiveNames = mess.ArchiveNames;
            // These are direct unboxing casts. The row must hold a ushort in addr, a uint in addr1
            // and proid, and an int in xh, or an InvalidCastException results.
            se.Addr = (ushort)dr["addr"];
            se.Addr1 = (uint)dr["addr1"];
            se.DevName = dr["devname"].ToString();
            se.FactName = dr["factoryname"].ToString();
            se.Guid = dr["guid"].ToString();
            se.InGains = dr["ingains"].ToString();
            se.OutGains = dr["outgains"].ToString();
            se.Proid = (uint)dr["proid"];
            se.Unit = dr["unit"].ToString();
            se.Xh = (int)dr["xh"];
            // The eqshownum column must hold a List<int>; any other content makes the as-cast
            // yield null, and ToArray then fails.
            se.EqShowNum = (dr["eqshownum"] as List<int>).ToArray();
            se.CpuId = dr["cpuid"].ToString();
            // EQ preset arrays are indexed channel by preset slot by band. For example, 2 inputs,
            // 5 preset slots and 10 bands give a 2 by 5 by 10 array.
            se.InEqPreset = new ProPeq[mess.InputNames.Keys.Count, CSysMess.EqPresetCount, mess.InPeqCount];
            se.OutEqPreset = new ProPeq[mess.OutputNames.Keys.Count, CSysMess.EqPresetCount, mess.OutPeqCount];
            se.HpfPreset = new ProHlpf[mess.OutputNames.Keys.Count, CSysMess.EqPresetCount];
            se.LpfPreset = new ProHlpf[mess.OutputNames.Keys.Count, CSysMess.EqPresetCount];
            // Preset-name and PEQ rows are counted from PeqList keys containing "In" or "Out",
            // which need not equal the InputNames and OutputNames counts. The loops below check
            // GetLength(0) before copying presets.
            se.InEqPresetNames = new string[mess.PeqList.Keys.Where(d => d.Contains("In")).Count(), CSysMess.EqPresetCount];
            se.OutEqPresetNames = new string[mess.PeqList.Keys.Where(d => d.Contains("Out")).Count(), CSysMess.EqPresetCount];
            // Input delays are gathered only for channels that have one, so InDelayList is packed.
            // It is shorter than InputNum when some inputs have no delay, and ResolveRow reads it
            // by position only while the index is below its length.
            var cds = new List<ProDelay>();
            se.OutChannelNameList = new ProChanel_Name_Set[se.OutputNum];
            se.InChannelNameList = new ProChanel_Name_Set[se.InputNum];
            se.OutDelayList = new ProDelay[se.OutputNum];
            se.InGainList = new ProGain[se.InputNum];
            se.OutGainList = new ProGain[se.OutputNum];
            se.InHpfList = new ProHlpf[se.InputNum];
            se.OutHpfList = new ProHlpf[se.OutputNum];
            se.InLpfList = new ProHlpf[se.InputNum];
            se.OutLpfList = new ProHlpf[se.OutputNum];
            se.IEqCountList = new bool[se.InputNum];
            se.OEqCountList = new bool[se.OutputNum];
            se.IShowPhaseList = new bool[se.InputNum];
            se.OShowPhaseList = new bool[se.OutputNum];
            se.InPeqCount = mess.InPeqCount;
            se.InPeqList = new ProPeq[mess.PeqList.Keys.Where(d => d.Contains("In")).Count(), se.InPeqCount];
            se.OutPeqCount = mess.OutPeqCount;
            se.OutPeqList = new ProPeq[mess.PeqList.Keys.Where(d => d.Contains("Out")).Count(), se.OutPeqCount];
            // InVuList is sized by the total number of VU entries, inputs and outputs together,
            // and is filled by input position only while that position is inside the array.
            se.InVuList = new ProDspVu[mess.DspVuList.Count];
            se.FeedBacklist = new ProFeedBack[se.InputNum];
            se.FeedBackLevelList = new ProFeedBackLevel[se.InputNum];
            se.Powerlist = new ProPhantomPower[se.InputNum];
            se.AutoMixInList = new ProAutoMix_In_Set[se.InputNum];
            se.CameraChannelSetList = new ProCameraChannelSet[se.InputNum];
            se.AutoMixOut = mess.AutoMixOut != null ? (ProAutoMix_Out_Set)mess.AutoMixOut.Clone() : null;
            se.G_Gain = mess.G_Gain != null ? (ProGain)mess.G_Gain.Clone() : null;
            se.CameraFunctionSet = mess.CameraFunctionSet != null ? (ProCameraFunctionSet)mess.CameraFunctionSet.Clone() : null;
            se.CameraStatusRead = mess.CameraStatusRead != null ? (ProCameraStatusRead)mess.CameraStatusRead.Clone() : null;
            // Output VU entries are collected into a packed list like the input delays, so
            // OutVuList holds only the outputs that have a VU entry.
            var cds1 = new List<ProDspVu>();
            for (int i = 0; i < se.InChannelList.Length; i++)
            {
                string chn = se.InChannelList[i];
                if (mess.DelayList.ContainsKey(chn))
                {
                    cds.Add(mess.DelayList[chn]);
                }
                if (mess.GainList.ContainsKey(chn))
                {
                    se.InGainList[i] = mess.GainList[chn];
                }
                if (mess.ChannelNames == null || !mess.ChannelNames.ContainsKey(chn) || mess.ChannelNames[chn] == null) se.InChannelNameList[i] = null;
                else se.InChannelNameList[i] = (ProChanel_Name_Set)mess.ChannelNames[chn].Clone();
                if (mess.PowerList != null && mess.PowerList.Count > 0 && mess.PowerList.ContainsKey(chn)) se.Powerlist[i] = mess.PowerList[chn];
                if (mess.FeedBackList != null && mess.FeedBackList.Count > 0 && mess.FeedBackList.ContainsKey(chn)) se.FeedBacklist[i] = mess.FeedBackList[chn];
                if (mess.FeedBackLevelList != null && mess.FeedBackLevelList.Count > 0 && mess.FeedBackLevelList.ContainsKey(chn)) se.FeedBackLevelList[i] = mess.FeedBackLevelList[chn];
                if (mess.AutoMixInList != null && mess.AutoMixInList.Count > 0 && mess.AutoMixInList.ContainsKey(chn)) se.AutoMixInList[i] = mess.AutoMixInList[chn];
                if (mess.CameraChannelSet != null && mess.CameraChannelSet.Count > 0 && mess.CameraChannelSet.ContainsKey(chn)) se.CameraChannelSetList[i] = mess.CameraChannelSet[chn];
                // The VU lookup uses the indexer, so every input inside this range must have a
                // DspVuList entry.
                if (i < se.InVuList.Length)
                {
                    se.InVuList[i] = mess.DspVuList[chn];
                }
                // Every input channel must have a PeqList entry with at least InPeqCount bands;
                // the live band objects are stored.
                for (int j = 0; j < se.InPeqCount; j++)
                {
                    se.InPeqList[i, j] = mess.PeqList[chn][j];
                }
                if (i < se.InEqPresetNames.GetLength(0))
                {
                    for (int j = 0; j < CSysMess.EqPresetCount; j++)
                    {
                        for (int k = 0; k < mess.InPeqCount; k++)
                        {
                            // Preset bands that are null stay null in the array. Names are copied
                            // for every slot, so EqPreset and EqPresetNames must both have an
                            // entry for this channel.
                            if (mess.EqPreset[chn][j, k] != null)
                            {
                                se.InEqPreset[i, j, k] = (ProPeq)mess.EqPreset[chn][j, k].Clone();
                            }
                        }
                        se.InEqPresetNames[i, j] = mess.EqPresetNames[chn][j];
                    }
                }
                if (mess.VisiblePointList.ContainsKey(chn)) se.IEqCountList[i] = mess.VisiblePointList[chn];
                if (mess.ShowPhaseList.ContainsKey(chn)) se.IShowPhaseList[i] = mess.ShowPhaseList[chn];
                if (mess.LpfList.ContainsKey(chn)) se.InLpfList[i] = mess.LpfList[chn];
                if (mess.HpfList.ContainsKey(chn)) se.InHpfList[i] = mess.HpfList[chn];
            }
            for (int i = 0; i < se.OutChannelList.Length; i++)
            {
                string chn = se.OutChannelList[i];
                if (mess.DelayList.ContainsKey(chn)) se.OutDelayList[i] = mess.DelayList[chn];
                if (mess.GainList.ContainsKey(chn)) se.OutGainList[i] = mess.GainList[chn];
                if (mess.VisiblePointList.ContainsKey(chn)) se.OEqCountList[i] = mess.VisiblePointList[chn];
                if (mess.ShowPhaseList.ContainsKey(chn)) se.OShowPhaseList[i] = mess.ShowPhaseList[chn];
                if (mess.ChannelNames == null || !mess.ChannelNames.ContainsKey(chn) || mess.ChannelNames[chn] == null) se.OutChannelNameList[i] = null;
                else se.OutChannelNameList[i] = (ProChanel_Name_Set)mess.ChannelNames[chn].Clone();
                if (mess.DspVuList.ContainsKey(chn))
                {
                    cds1.Add(mess.DspVuList[chn]);
                }
                // Every output channel must have a PeqList entry with at least OutPeqCount bands.
                for (int j = 0; j < se.OutPeqCount; j++)
                {
                    se.OutPeqList[i, j] = mess.PeqList[chn][j];
                }
                if (i < se.OutEqPresetNames.GetLength(0))
                {
                    for (int j = 0; j < CSysMess.EqPresetCount; j++)
                    {
                        for (int k = 0; k < mess.OutPeqCount; k++)
                        {
                            if (mess.EqPreset[chn][j, k] != null)
                            {
                                se.OutEqPreset[i, j, k] = (ProPeq)mess.EqPreset[chn][j, k].Clone();
                            }
                        }
                        // Only outputs save per-slot HPF and LPF presets, so HpfPreset and
                        // LpfPreset must have entries for each output within the preset row range.
                        se.HpfPreset[i, j] = mess.HpfPreset[chn][j];
                        se.LpfPreset[i, j] = mess.LpfPreset[chn][j];
                        se.OutEqPresetNames[i, j] = mess.EqPresetNames[chn][j];
                    }
                }
                if (mess.LpfList.ContainsKey(chn)) se.OutLpfList[i] = mess.LpfList[chn];
                if (mess.HpfList.ContainsKey(chn)) se.OutHpfList[i] = mess.HpfList[chn];
            }
            // The packed output VU and input delay lists are turned into arrays after both loops.
            se.OutVuList = cds1.ToArray();
            se.InDelayList = cds.ToArray();
            return se;
        }
        /// <summary>
        /// 导出pc工程save格式
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool PcSave(string path)
        {
            var d = false;
            try
            {
                // Pending edits are committed first, so rows marked deleted are removed before the
                // loop and their values are never read.
                CSysMess.ProjectDt.AcceptChanges();
                var sets = new DevPreset[CSysMess.ProjectDt.Rows.Count];
                for (int i = 0; i < CSysMess.ProjectDt.Rows.Count; i++)
                {
                    DevMess mess = CSysMess.ProjectDt.Rows[i]["mess"] as DevMess;
                    sets[i] = BuildDevSet(CSysMess.ProjectDt.Rows[i]);
                }
                var preset = new SysPreset();
                preset.ProMode = CSysMess.ProMode;
                preset.sPreset = sets;
                // The group table is included only when one exists; otherwise NetGroup stays at
                // the SysPreset default.
                if (CSysMess.GroupDt != null)
                {
                    preset.NetGroup = CSysMess.GroupDt;
                }
                var bs = ObjHelper.SerializeObject(preset);
                var fs = new FileStream(path, FileMode.Create);
                fs.Write(bs, 0, bs.Length);
                fs.Flush();
                fs.Close();
                // The saved flag and path are set only after the bytes have been written and the
                // stream closed.
                CSysMess.Saved = true;
                CSysMess.SavePath = path;
                d = true;
            }
            catch (Exception ex)
            {
                d = false;
                LogHelper.WriteLog(CSysMess.DBConnecting, ex);
            }
            return d;
        }

        /// <summary>
        /// 导入PC项目 save格式
        /// </summary>
        /// <param name="pcset"></param>
        public static void ResolvePcSave(SysPreset pcset)
        {
            DevHelper.InlitTable();
            CSysMess.ProMode = pcset.ProMode;
            foreach (DevPreset ps in pcset.sPreset)
            {
                var dr = ResolveRow(ps);
                CSysMess.ProjectDt.Rows.Add(dr);
            }
            // Added rows are committed, so the freshly loaded project starts with no pending
            // changes.
            CSysMess.ProjectDt.AcceptChanges();
            if (pcset.NetGroup != null)
            {
                CSysMess.GroupDt = pcset.NetGroup;
                if (!CSysMess.GroupDt.Columns.Contains("linkmode"))
                {
                    CSysMess.GroupDt.Columns.Add("linkmode", typeof(LinkMode));
                    for (int i = 0; i < CSysMess.GroupDt.Rows.Count; i++)
                    {
                        CSysMess.GroupDt.Rows[i]["linkmode"] = LinkMode.Ambiguity;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a DevPreset back into a new row of CSysMess.ProjectDt, which the caller adds, and
        /// a fresh DevMess. It is the inverse of BuildDevSet. Module, default-value and parameter
        /// tables come from the CSysMess maps by proid, so the proid must be known to them.
        /// Per-channel arrays are keyed again by the names in InChannelList and OutChannelList. The
        /// preset's objects are stored directly, except the generators and route mode, which are
        /// cloned. A non-zero BootPreset applies that archive through TbCurrPreset before the state
        /// is attached to the row.
        /// </summary>
        public static DataRow ResolveRow(DevPreset ps)
        {
            var dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = ps.Guid;
            dr["proid"] = ps.Proid;
            dr["addr"] = ps.Addr;
            dr["addr1"] = ps.Addr1;
            dr["xh"] = ps.Xh;
            dr["devname"] = ps.DevName;
            dr["factoryname"] = ps.FactName;
            dr["unit"] = ps.Unit;
            dr["inputnum"] = ps.InputNum;
            dr["outputnum"] = ps.OutputNum;
            dr["ingains"] = ps.InGains;
            dr["outgains"] = ps.OutGains;
            dr["ip"] = ps.IP;//IP
            dr["NetDev"] = ps.NetDev;//网络连接
            dr["PortType"] = ps.PortType;//网络类型
            dr["dt"] = CSysMess.ModuleDt[ps.Proid];
            dr["defdt"] = CSysMess.DefValueDt[ps.Proid];
            dr["defobj"] = CSysMess.ParamsDefMap[ps.Proid];
            dr["eqshownum"] = ps.EqShowNum.ToList();
            dr["cpuid"] = ps.CpuId;
            dr["read"] = "F";
            var mess = new DevMess();
            mess.BootPreset = ps.BootPreset;
            mess.CurrentPreset = ps.CurrentPreset;
            mess.PresetFlag = ps.PresetFlag;
            mess.DevPinkNoise = (ProPinkNoise)ps.DevPinkNoise.Clone();
            mess.DevSineWave = (ProSineWave)ps.DevSineWave.Clone();
            mess.DevWhiteNoise = (ProWhiteNoise)ps.DevWhiteNoise.Clone();
            mess.RouteMode = (ProRouteMode)ps.RouteMode.Clone();
            mess.BaseMode = ps.BaseMode;
            mess.DevInf = ps.DevInf;
            mess.InPeqCount = ps.InPeqCount;
            mess.InputNum = ps.InputNum;
            mess.ModuleList = ps.ModuleList.ToList();
            mess.Online = false;
            mess.OutPeqCount = ps.OutPeqCount;
            mess.OutputNum = ps.OutputNum;
            mess.PresetIndex = ps.PresetIndex;
            mess.Aarhive = ps.Aarhive;
            mess.ArchiveNames = ps.AarhiveNames;
            mess.CameraFunctionSet = ps.CameraFunctionSet;
            mess.CameraStatusRead = ps.CameraStatusRead;
            mess.AutoMixOut = ps.AutoMixOut;
            mess.G_Gain = ps.G_Gain;
            mess.NoiseMux = ps.NoiseMux;
            // The signal-presence state is not read from the file; it is rebuilt from the module
            // and default-value tables for this proid.
            mess.SignalPresence = DevHelper.InitSignalPresence(CSysMess.ModuleDt[ps.Proid], CSysMess.DefValueDt[ps.Proid]);
            // Input modes and mixers are paired with their names by index, so each name array must
            // be at least as long as its value array.
            for (int i = 0; i < ps.InputModeList.Length; i++)
            {
                mess.InputModeList.Add(ps.InputModeNameList[i], ps.InputModeList[i]);
            }
            for (int i = 0; i < ps.MixerNameList.Length; i++)
            {
                mess.MixerList.Add(ps.MixerNameList[i], ps.MixerList[i]);
            }
            for (int i = 0; i < ps.InputNum; i++)
            {
                var chn = ps.InChannelList[i];
                // InDelayList is packed, as BuildDevSet only stored existing delays, so delays are
                // attached by position only while i is below its length. With 4 inputs and 2
                // stored delays, only the first two input channels get delays.
                if (i < ps.InDelayList.Length)
                {
                    mess.DelayList.Add(chn, ps.InDelayList[i]);
                }
                mess.GainList.Add(chn, ps.InGainList[i]);
                mess.InputNames.Add(chn, ps.InNameList[i]);
                mess.NgBypassList.Add(chn, ps.NgBypassList[i]);
                mess.NoiseGateList.Add(chn, ps.NoiseGateList[i]);
                // When a file has no phase flags, both phase display and visible points default to
                // false, while InilitiEqForm sets visible points to true.
                if (ps.IShowPhaseList == null)
                {
                    mess.ShowPhaseList.Add(chn, false);
                    mess.VisiblePointList.Add(chn, false);
                }
                else
                {
                    mess.ShowPhaseList.Add(chn, ps.IShowPhaseList[i]);
                    mess.VisiblePointList.Add(chn, ps.IEqCountList[i]);
                }
                // InVuList is also matched by position, so VU entries attach to the first inputs
                // only.
                if (i < ps.InVuList.Length)
                {
                    mess.DspVuList.Add(chn, ps.InVuList[i]);
                }
                var arr = new ProPeq[ps.InPeqCount];
                for (int j = 0; j < ps.InPeqCount; j++)
                {
                    arr[j] = ps.InPeqList[i, j];
                }
                mess.PeqList.Add(chn, arr);
                // Preset arrays are sized from InPeqCount and EqPresetCount; null bands and null
                // names in the file leave their slots null.
                var ypreset = new ProPeq[CSysMess.EqPresetCount, mess.InPeqCount];
                var yname = new string[CSysMess.EqPresetCount];
                for (int j = 0; j < CSysMess.EqPresetCount; j++)
                {
                    for (int k = 0; k < mess.InPeqCount; k++)
                    {
                        if (ps.InEqPreset[i, j, k] != null)
                        {
                            ypreset[j, k] = ps.InEqPreset[i, j, k];
                        }
                    }
                    if (ps.InEqPresetNames[i, j] != null)
                    {
                        yname[j] = ps.InEqPresetNames[i, j];
                    }
                }
                mess.EqPreset.Add(chn, ypreset);
                mess.EqPresetNames.Add(chn, yname);
                // Optional lists are read only when present and non-empty, and a null slot leaves
                // the channel out of that dictionary. Indexer assignment replaces any existing
                // entry rather than throwing.
                if (ps.InChannelNameList != null && ps.InChannelNameList.Length > 0 && ps.InChannelNameList[i] != null) mess.ChannelNames[chn] = ps.InChannelNameList[i];
                if (ps.Powerlist != null && ps.Powerlist.Length > 0 && ps.Powerlist[i] != null) mess.PowerList[chn] = ps.Powerlist[i];
                if (ps.FeedBacklist != null && ps.FeedBacklist.Length > 0 && ps.FeedBacklist[i] != null) mess.FeedBackList[chn] = ps.FeedBacklist[i];
                if (ps.FeedBackLevelList != null && ps.FeedBackLevelList.Length > 0 && ps.FeedBackLevelList[i] != null) mess.FeedBackLevelList[chn] = ps.FeedBackLevelList[i];
                if (ps.AutoMixInList != null && ps.AutoMixInList.Length > 0 && ps.AutoMixInList[i] != null) mess.AutoMixInList[chn] = ps.AutoMixInList[i];
                if (ps.CameraChannelSetList != null && ps.CameraChannelSetList.Length > 0 && ps.CameraChannelSetList[i] != null) mess.CameraChannelSet[chn] = ps.CameraChannelSetList[i];
                if (ps.ExtendList != null && ps.ExtendList.Length > 0 && ps.ExtendList[i] != null) mess.ExtendList[chn] = ps.ExtendList[i];
                if (ps.ExtendBypassList != null && ps.ExtendBypassList.Length > 0 && ps.ExtendBypassList[i] != null) mess.ExtendBypassList[chn] = ps.ExtendBypassList[i];
                if (ps.AudioNoiseList != null && ps.AudioNoiseList.Length > 0 && ps.AudioNoiseList[i] != null) mess.AudioNoiseList[chn] = ps.AudioNoiseList[i];
                // Every input gets an LPF and HPF entry, even when the stored slot is null.
                mess.LpfList.Add(ps.InChannelList[i], ps.InLpfList[i]);
                mess.HpfList.Add(ps.InChannelList[i], ps.InHpfList[i]);
            }
            for (int i = 0; i < ps.OutputNum; i++)
            {
                // Outputs use Add, which throws ArgumentException if a key is already present, for
                // example when an output key equals an input key added above. OutDelayList,
                // OutGainList, ClipBypassList and ClipList must each hold at least OutputNum
                // entries.
                mess.DelayList.Add(ps.OutChannelList[i], ps.OutDelayList[i]);
                mess.GainList.Add(ps.OutChannelList[i], ps.OutGainList[i]);
                mess.OutputNames.Add(ps.OutChannelList[i], ps.OutNameList[i]);
                mess.ClipBypassList.Add(ps.OutChannelList[i], ps.ClipBypassList[i]);
                mess.ClipList.Add(ps.OutChannelList[i], ps.ClipList[i]);
                if (ps.OShowPhaseList == null)
                {
                    mess.ShowPhaseList.Add(ps.OutChannelList[i], false);
                    mess.VisiblePointList.Add(ps.OutChannelList[i], false);
                }
                else
                {
                    mess.ShowPhaseList.Add(ps.OutChannelList[i], ps.OShowPhaseList[i]);
                    mess.VisiblePointList.Add(ps.OutChannelList[i], ps.OEqCountList[i]);
                }
                if (ps.OutChannelNameList != null && ps.OutChannelNameList.Length > 0 && ps.OutChannelNameList[i] != null) mess.ChannelNames[ps.OutChannelList[i]] = ps.OutChannelNameList[i];
                // Compressor lists can be shorter than OutputNum, so only the first outputs get
                // compressor entries.
                if (i < ps.CompList.Length)
                {
                    mess.CompList.Add(ps.OutChannelList[i], ps.CompList[i]);
                }
                if (i < ps.CompBypassList.Length)
                {
                    mess.CompBypassList.Add(ps.OutChannelList[i], ps.CompBypassList[i]);
                }
                mess.LpfList.Add(ps.OutChannelList[i], ps.OutLpfList[i]);
                mess.HpfList.Add(ps.OutChannelList[i], ps.OutHpfList[i]);
                if (i < ps.OutVuList.Length)
                {
                    mess.DspVuList.Add(ps.OutChannelList[i], ps.OutVuList[i]);
                }
                var arr = new ProPeq[ps.OutPeqCount];
                for (int j = 0; j < ps.OutPeqCount; j++)
                {
                    arr[j] = ps.OutPeqList[i, j];
                }
                mess.PeqList.Add(ps.OutChannelList[i], arr);
                var ypreset = new ProPeq[CSysMess.EqPresetCount, mess.OutPeqCount];
                var hpf = new ProHlpf[CSysMess.EqPresetCount];
                var lpf = new ProHlpf[CSysMess.EqPresetCount];
                var yname = new string[CSysMess.EqPresetCount];
                for (int j = 0; j < CSysMess.EqPresetCount; j++)
                {
                    for (int k = 0; k < mess.OutPeqCount; k++)
                    {
                        if (ps.OutEqPreset[i, j, k] != null)
                        {
                            ypreset[j, k] = ps.OutEqPreset[i, j, k];
                        }
                    }
                    // A file without HPF or LPF presets leaves every slot null instead of failing.
                    if (ps.HpfPreset != null && ps.HpfPreset[i, j] != null)
                    {
                        hpf[j] = ps.HpfPreset[i, j];
                    }
                    if (ps.LpfPreset != null && ps.LpfPreset[i, j] != null)
                    {
                        lpf[j] = ps.LpfPreset[i, j];
                    }
                    if (ps.OutEqPresetNames[i, j] != null)
                    {
                        yname[j] = ps.OutEqPresetNames[i, j];
                    }
                }
                mess.EqPreset.Add(ps.OutChannelList[i], ypreset);
                mess.EqPresetNames.Add(ps.OutChannelList[i], yname);
                mess.HpfPreset.Add(ps.OutChannelList[i], hpf);
                mess.LpfPreset.Add(ps.OutChannelList[i], lpf);
            }
            // A BootPreset of 0 leaves the loaded state as is. For example, a BootPreset of 2
            // applies Aarhive[2], and a null archive there is ignored by TbCurrPreset.
            if (mess.BootPreset != 0)
            {
                TbCurrPreset(mess, mess.Aarhive[mess.BootPreset]);
            }
            dr["mess"] = mess;
            return dr;

        }

        /// <summary>
        /// 设置界面显示的语言
        /// </summary>
        /// <param name="frm"></param>
        internal static void SetLanguage(object frm)
        {
            if (CSysMess.TextDt == null) return;
            var type = frm.GetType();
            var className = type.Name;//窗口类名
            // The filter uses DataTable.Select expression syntax, with the class name and language
            // id quoted as string literals.
            var rows = CSysMess.TextDt.Select("class = '" + className + "' and langid='" + CSysMess.SysLang + "'");
            for (int i = 0; i < rows.Length; i++)
            {
                var ctrlName = DataOpr.ToString(rows[i]["ctrl"]);
                var prop = DataOpr.ToString(rows[i]["prop"]);
                var val = DataOpr.ToString(rows[i]["val"]);
                //首先尝试找出控件的属性
                var ctrlPropertyInfo = type.GetProperty(ctrlName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                object ctrlObj = null;
                //找控件
                if (ctrlPropertyInfo != null)
                {
                    ctrlObj = ctrlPropertyInfo.GetValue(frm, null);
                }
                else
                {
                    //若控件名不是属性，则为字段
                    var feildInfo = type.GetField(ctrlName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                    if (feildInfo != null)
                    {
                        ctrlObj = feildInfo.GetValue(frm);
                    }
                    else
                    {
                        var ctrl = frm as System.Windows.Controls.Control;
                        if (ctrl != null)
                        {
                            //都不是，则从头部模版查找
                            ctrlObj = ctrl.Template.FindName(ctrlName, ctrl);
                        }
                    }
                }

                if (ctrlObj == null)
                {
                    continue;
                }
                //设置控件属性
                var objProperty = ctrlObj.GetType().GetProperty(prop, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (objProperty != null)
                {
                    // The text is assigned as a string, so the target property must accept a
                    // string value or SetValue throws.
                    objProperty.SetValue(ctrlObj, val, null);
                }

            }
        }
        /// <summary>
        /// Looks up the text for control key under class type in the current language. The first
        /// matching row is used, and an empty string is returned when none matches. TextDt must be
        /// loaded before this overload is called.
        /// </summary>
        public static string GetText(string type, string key)
        {
            var dr = CSysMess.TextDt.Select(string.Format("class = '{0}' and langid='{1}' and ctrl='{2}'", type, CSysMess.SysLang, key));
            if (dr.Length != 0)
            {
                string txt = DataOpr.ToString(dr[0]["val"]);
                return txt;
            }
            return "";
        }
        /// <summary>
        /// Uses the runtime type's short name as the class, and returns an empty string when TextDt
        /// is not loaded.
        /// </summary>
        public static string GetText(object frm, string key)
        {
            if (CSysMess.TextDt == null) return "";
            var type = frm.GetType();
            string className = type.Name;
            return GetText(className, key);

        }
        /// <summary>
        /// 显示提示框
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static System.Windows.Forms.DialogResult ShowTips(string key)
        {
            return FrmMessageBox.Show(AppCommon.GetText("FrmMessageBox", key), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
        }

        //提示信息。是否
        internal static System.Windows.Forms.DialogResult ShowYesNoQuestion(string key)
        {
            // Shows the text for key with Yes and No buttons and returns the button the user
            // chose.
            return FrmMessageBox.Show(AppCommon.GetText("FrmMessageBox", key), "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
        }
        internal static System.Windows.Forms.DialogResult ShowYesNoCancelAndQuestion(string key)
        {
            // Same as ShowYesNoQuestion, but adds a Cancel button.
            return FrmMessageBox.Show(AppCommon.GetText("FrmMessageBox", key), "", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
        }

        //导出设备档案
        public static void SaveFac(DevFactory fac, string path)
        {
            try
            {
                var bytes = ObjHelper.SerializeObject(fac);
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                }
                ShowTips("M0018");
            }
            catch (Exception)
            {
            }
        }

        //将预设存储档读到设备上
        public static void TbCurrPreset(DevMess dm, DevArchive arc)
        {
            if (arc == null) return;
            int index = 0;
            // Output positions restart at 0 and follow OutputNames order, matching how
            // BuildArchive filled the output arrays.
            foreach (string s in dm.OutputNames.Keys)
            {
                if (dm.ClipBypassList.ContainsKey(s)) dm.ClipBypassList[s].Bypass = (Bypass)arc.ClipBypassList[index].Bypass.Clone();
                if (dm.ClipList.ContainsKey(s)) dm.ClipList[s].PeakDrc = (PeakDrc)arc.ClipList[index].PeakDrc.Clone();
                if (dm.CompList.ContainsKey(s)) dm.CompList[s].RmsDrc = (RmsDrc)arc.CompList[index].RmsDrc.Clone();
                if (dm.CompBypassList.ContainsKey(s)) dm.CompBypassList[s].Bypass = (Bypass)arc.CompBypassList[index].Bypass.Clone();
                if (dm.ChannelNames != null && dm.ChannelNames.ContainsKey(s) && arc.OutChannelNameList[index] != null) dm.ChannelNames[s].Chanel_Name_Set = (Chanel_Name_Set)arc.OutChannelNameList[index].Chanel_Name_Set.Clone();
                if (dm.DelayList.ContainsKey(s)) dm.DelayList[s].Delay = (Delay)arc.OutDelayList[index].Delay.Clone();
                if (dm.GainList.ContainsKey(s)) dm.GainList[s].Gain = (Gain)arc.OutGainList[index].Gain.Clone();
                if (dm.HpfList.ContainsKey(s)) dm.HpfList[s].Hlpf = (Hlpf)arc.OutHpfList[index].Hlpf.Clone();
                if (dm.LpfList.ContainsKey(s)) dm.LpfList[s].Hlpf = (Hlpf)arc.OutLpfList[index].Hlpf.Clone();
                if (dm.PeqList.ContainsKey(s))
                {
                    // Each output band k takes the archive's band at index k, so the archive must
                    // hold OutPeqCount bands for this channel.
                    for (int k = 0; k < dm.OutPeqCount; k++)
                    {
                        dm.PeqList[s][k].Peq = (Peq)arc.OutPeqList[index, k].Peq.Clone();
                    }
                }
                index++;
            }
            // The index is reset before each loop, because input, mixer and input-mode arrays each
            // start at position 0.
            index = 0;
            foreach (string s in dm.InputNames.Keys)
            {
                if (dm.DelayList.ContainsKey(s)) dm.DelayList[s].Delay = (Delay)arc.InDelayList[index].Delay.Clone();
                if (dm.GainList.ContainsKey(s)) dm.GainList[s].Gain = (Gain)arc.InGainList[index].Gain.Clone();
                if (dm.NgBypassList.ContainsKey(s)) dm.NgBypassList[s].Bypass = (Bypass)arc.NgBypassList[index].Bypass.Clone();
                if (dm.NoiseGateList.ContainsKey(s)) dm.NoiseGateList[s].RmsDrc = (RmsDrc)arc.NoiseGateList[index].RmsDrc.Clone();
                if (dm.HpfList.ContainsKey(s)) dm.HpfList[s].Hlpf = (Hlpf)arc.InHpfList[index].Hlpf.Clone();
                if (dm.LpfList.ContainsKey(s)) dm.LpfList[s].Hlpf = (Hlpf)arc.InLpfList[index].Hlpf.Clone();
                if (dm.ChannelNames != null && dm.ChannelNames.ContainsKey(s) && arc.InChannelNameList[index] != null) dm.ChannelNames[s].Chanel_Name_Set = (Chanel_Name_Set)arc.InChannelNameList[index].Chanel_Name_Set.Clone();
                if (dm.PowerList != null && dm.PowerList.ContainsKey(s) && arc.Powerlist[index] != null) dm.PowerList[s].PhantomPower = (PhantomPower)arc.Powerlist[index].PhantomPower.Clone();
                if (dm.FeedBackList != null && dm.FeedBackList.ContainsKey(s) && arc.FeedBacklist[index] != null) dm.FeedBackList[s].FeedBack = (FeedBack)arc.FeedBacklist[index].FeedBack.Clone();
                if (dm.FeedBackLevelList != null && dm.FeedBackLevelList.ContainsKey(s) && arc.FeedBackLevelList[index] != null) dm.FeedBackLevelList[s].FeedBackLevel = (FeedBackLevel)arc.FeedBackLevelList[index].FeedBackLevel.Clone();
                if (dm.AutoMixInList != null && dm.AutoMixInList.ContainsKey(s) && arc.AutoMixInList[index] != null) dm.AutoMixInList[s].Mixer = (AutoMix_In_Set)arc.AutoMixInList[index].Mixer.Clone();
                if (dm.CameraChannelSet != null && dm.CameraChannelSet.ContainsKey(s) && arc.CameraChannelSetList[index] != null) dm.CameraChannelSet[s].CameraChannelSet = (CameraChannelSet)arc.CameraChannelSetList[index].CameraChannelSet.Clone();
                if (dm.ExtendList.ContainsKey(s)) dm.ExtendList[s].RmsDrc = (RmsDrc)arc.ExtendList[index].RmsDrc.Clone();
                if (dm.ExtendBypassList.ContainsKey(s)) dm.ExtendBypassList[s].Bypass = (Bypass)arc.ExtendBypassList[index].Bypass.Clone();
                // The input-mode setting's Clone result is assigned without a cast, unlike the
                // other settings.
                if (dm.AudioNoiseList.ContainsKey(s)) dm.AudioNoiseList[s].InputMode = arc.AudioNoiseList[index].InputMode.Clone();
                if (dm.PeqList.ContainsKey(s))
                {
                    for (int k = 0; k < dm.InPeqCount; k++)
                    {
                        dm.PeqList[s][k].Peq = (Peq)arc.InPeqList[index, k].Peq.Clone();
                    }
                }
                index++;
            }
            index = 0;
            foreach (string s in dm.MixerList.Keys)
            {
                // Mixers take their values by the position of their key in MixerList, which
                // matches the name order BuildArchive used.
                dm.MixerList[s].Mixer = (Mixer)arc.MixerList[index].Mixer.Clone();
                index++;
            }
            index = 0;
            foreach (string s in dm.InputModeList.Keys)
            {
                // For input modes only the Mode value is copied, not the whole setting.
                dm.InputModeList[s].InputMode.Mode = arc.InputModeList[index].InputMode.Mode;
                index++;
            }
            // Whole-device settings are applied only when the archive has them, and the device
            // must then already hold the matching object.
            if (arc.DevPinkNoise != null)
            {
                dm.DevPinkNoise.PinkNoise = (PinkNoise)arc.DevPinkNoise.PinkNoise.Clone();
            }
            if (arc.NoiseMux != null)
            {
                dm.NoiseMux.InputMode = arc.NoiseMux.InputMode.Clone();
            }
            if (arc.DevSineWave != null)
            {
                dm.DevSineWave.SineWave = (SineWave)arc.DevSineWave.SineWave.Clone();
            }
            if (arc.DevWhiteNoise != null)
            {
                dm.DevWhiteNoise.WhiteNoise = (WhiteNoise)arc.DevWhiteNoise.WhiteNoise.Clone();
            }
            if (arc.G_Gain != null)
            {
                dm.G_Gain.Gain = (Gain)arc.G_Gain.Gain.Clone();
            }
            // The whole auto-mix output object is cloned and only its Mixer is taken.
            if (arc.AutoMixOut != null) dm.AutoMixOut.Mixer = ((ProAutoMix_Out_Set)arc.AutoMixOut.Clone()).Mixer;
            if (arc.RouteMode != null)
            {
                dm.RouteMode.DevRoute = (RouteMode)arc.RouteMode.DevRoute.Clone();
            }
            if (arc.CameraStatusRead != null)
            {
                dm.CameraStatusRead.CameraStatusRead = (CameraStatusRead)arc.CameraStatusRead.CameraStatusRead.Clone();
            }
            if (arc.CameraFunctionSet != null)
            {
                dm.CameraFunctionSet.CameraFuncSet = (CameraFunctionSet)arc.CameraFunctionSet.CameraFuncSet.Clone();
            }
            if (arc.RemOut != null) dm.RemOut.RemOut = (RemOut)arc.RemOut.RemOut.Clone();
            if (arc.In_SwitchIN1_6 != null) dm.In_SwitchIN1_6.Switch = (DevOperate.Switch)arc.In_SwitchIN1_6.Switch.Clone();
            if (arc.In_SwitchIN7_8 != null) dm.In_SwitchIN7_8.Switch = (DevOperate.Switch)arc.In_SwitchIN7_8.Switch.Clone();
            if (arc.In_SwitchAux != null) dm.In_SwitchAux.Switch = (DevOperate.Switch)arc.In_SwitchAux.Switch.Clone();
            if (arc.In_SwitchOptix_Coax != null) dm.In_SwitchOptix_Coax.Switch = (DevOperate.Switch)arc.In_SwitchOptix_Coax.Switch.Clone();

        }

        /// <summary>
        /// 获取通讯帧队列
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="funIndex"></param>
        /// <param name="presetIndex"></param>
        /// <param name="getPresetNames"></param>
        /// <returns></returns>
        public static Queue<DataFrame> GetDevParam(DataRow dr, CFunIndex funIndex, byte presetIndex, bool getPresetNames)
        {
            var mess = dr["mess"] as DevMess;
            var queue = new Queue<DataFrame>();
            mess.PresetIndex = presetIndex;
            if (getPresetNames)
            {
                var pn = new ProPresetSave();
                // One preset-name request is built for each PresetFlag entry. The same
                // ProPresetSave is reused, with PresetNo changed before each build; a PresetFlag
                // of length 8 queues requests for presets 0 to 7.
                for (int i = 0; i < mess.PresetFlag.Length; i++)
                {
                    pn.PresetNo = Convert.ToUInt32(i);
                    DataFrame df = FrameBuild.BuildFrame(dr, pn, CFunIndex.GetPresetName);
                    queue.Enqueue(df);
                }
            }
            if (mess.ChannelNames != null)
            {
                foreach (string key in mess.ChannelNames.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.ChannelNames[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.CompBypassList != null)
            {
                foreach (string key in mess.CompBypassList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.CompBypassList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.ClipBypassList != null)
            {
                foreach (string key in mess.ClipBypassList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.ClipBypassList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.ClipList != null)
            {
                foreach (string key in mess.ClipList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.ClipList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.CompList != null)
            {
                foreach (string key in mess.CompList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.CompList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.ExtendList != null)
            {
                foreach (string key in mess.ExtendList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.ExtendList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.ExtendBypassList != null)
            {
                foreach (string key in mess.ExtendBypassList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.ExtendBypassList[key], funIndex);
                    queue.Enqueue(df);
                }
            }
            // Delay, gain, filter, mixer and noise-gate dictionaries are enumerated without a null
            // check, so they must exist.
            foreach (string key in mess.DelayList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.DelayList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.GainList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.GainList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.HpfList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.HpfList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.LpfList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.LpfList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.MixerList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.MixerList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.NgBypassList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.NgBypassList[key], funIndex);
                queue.Enqueue(df);
            }
            foreach (string key in mess.NoiseGateList.Keys)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.NoiseGateList[key], funIndex);
                queue.Enqueue(df);
            }
            // Every PEQ band gets its own frame; for example, 4 channels with 10 bands each queue
            // 40 frames.
            foreach (string key in mess.PeqList.Keys)
            {
                ProPeq[] pps = mess.PeqList[key];
                for (int i = 0; i < pps.Length; i++)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, pps[i], funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.PowerList != null)
            {
                foreach (KeyValuePair<string, ProPhantomPower> kv in mess.PowerList)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, kv.Value, funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.FeedBackLevelList != null)
            {
                foreach (KeyValuePair<string, ProFeedBackLevel> kv in mess.FeedBackLevelList)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, kv.Value, funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.FeedBackList != null)
            {
                foreach (KeyValuePair<string, ProFeedBack> kv in mess.FeedBackList)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, kv.Value, funIndex);
                    queue.Enqueue(df);
                }
            }
            //音频需要发。
            if (mess.InputModeList.Keys.Count > 0)
            {
                foreach (string key in mess.InputModeList.Keys)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, mess.InputModeList[key], funIndex);
                    queue.Enqueue(df);
                }
                DataFrame df1 = FrameBuild.BuildFrame(dr, mess.DevSineWave, funIndex);
                queue.Enqueue(df1);
                DataFrame df2 = FrameBuild.BuildFrame(dr, mess.DevWhiteNoise, funIndex);
                queue.Enqueue(df2);
                DataFrame df3 = FrameBuild.BuildFrame(dr, mess.DevPinkNoise, funIndex);
                queue.Enqueue(df3);
            }
            //自动混音
            if (mess.AutoMixOut != null)
            {

                DataFrame df5 = FrameBuild.BuildFrame(dr, mess.AutoMixOut, funIndex);
                queue.Enqueue(df5);
            }
            // Auto-mix input and camera channel entries are queued per channel when their
            // dictionaries exist; the camera function set and global gain are single frames.
            if (mess.AutoMixInList != null)
            {
                foreach (KeyValuePair<string, ProAutoMix_In_Set> kv in mess.AutoMixInList)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, kv.Value, funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.CameraChannelSet != null)
            {
                foreach (KeyValuePair<string, ProCameraChannelSet> kv in mess.CameraChannelSet)
                {
                    DataFrame df = FrameBuild.BuildFrame(dr, kv.Value, funIndex);
                    queue.Enqueue(df);
                }
            }
            if (mess.CameraFunctionSet != null)
            {
                DataFrame df6 = FrameBuild.BuildFrame(dr, mess.CameraFunctionSet, funIndex);
                queue.Enqueue(df6);
            }
            if (mess.G_Gain != null)
            {
                DataFrame df = FrameBuild.BuildFrame(dr, mess.G_Gain, funIndex);
                queue.Enqueue(df);
            }
            // These frames are always queued last with their own function indexes, whatever
            // funIndex is. Both the DEVNAME and DEVINFO frames are built from DevName.
            var df23 = FrameBuild.BuildFrame(dr, mess.RemOut, CFunIndex.RemOut);
            queue.Enqueue(df23);
            var df17 = FrameBuild.BuildFrame(dr, mess.In_SwitchIN1_6, CFunIndex.SWITCH);
            queue.Enqueue(df17);
            var df18 = FrameBuild.BuildFrame(dr, mess.In_SwitchIN7_8, CFunIndex.SWITCH78);
            queue.Enqueue(df18);
            var df19 = FrameBuild.BuildFrame(dr, mess.In_SwitchAux, CFunIndex.SWITCH1);
            queue.Enqueue(df19);
            var df20 = FrameBuild.BuildFrame(dr, mess.In_SwitchOptix_Coax, CFunIndex.SWITCH2);
            queue.Enqueue(df20);
            DataFrame df11 = FrameBuild.BuildFrame(dr, mess.HardwareVer, CFunIndex.HARDWARE);
            queue.Enqueue(df11);
            DataFrame df13 = FrameBuild.BuildFrame(dr, mess.FactoryName, CFunIndex.FACTORYNAME);
            queue.Enqueue(df13);
            DataFrame df9 = FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.DEVNAME);
            queue.Enqueue(df9);
            DataFrame df10 = FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.DEVINFO);
            queue.Enqueue(df10);
            DataFrame df22 = FrameBuild.BuildFrame(dr, mess.Baudrate, CFunIndex.BAUDRATE);
            queue.Enqueue(df22);
            // PresetIndex is set back to 0 after all frames are built, whatever presetIndex was.
            mess.PresetIndex = 0;
            return queue;
        }
    }
}

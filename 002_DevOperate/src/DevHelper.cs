/*
 * Builds the in-memory model of the audio processors a project holds. InlitTable installs empty
 * schemas for the project device table and the link-group table into CSysMess. LoadModuleDt and
 * LoadDefValueDt parse per-model XML strings into module tables and default-value tables, both
 * keyed by the same ten model names. InlitDevMess takes one model's module table and default table
 * and finds the distinct module names. It hands each name to a private builder that selects that
 * module's rows, reads its defaults by module, channel type and parameter name, and stores the
 * result in a DevMess. It also writes channel counts into the device row, which therefore needs
 * InlitTable's columns, and InitlRoute later reads the stored DevMess's mixer entries to fill that
 * row's route lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Media;
using AppControl;
using AppHelper;
using DevOperate;


namespace DevOperate
{
    /// <summary>
    /// 设备操作
    /// </summary>
    public static class DevHelper
    {
        /// <summary>
        /// 点击控件日志记录时间
        /// </summary>
        public static DateTime clickControlDate;

        /// <summary>
        /// 组帧用时日志记录时间
        /// </summary>
        public static DateTime frameBuildDate;
        /// <summary>
        /// 写数据日志记录时间
        /// </summary>
        public static DateTime writeDataDate;
        /// <summary>
        /// 接收完数据日志记录时间
        /// </summary>
        public static DateTime receiveDataDate;
        /// <summary>
        /// 写数据完成日志记录时间
        /// </summary>
        public static DateTime writeDataAfterDate;

        /// <summary>
        /// 初始化表结构
        /// </summary>
        public static void InlitTable()
        {
            #region 初始化设备表结构
            // Schema of the project device table, one row per device. Several columns hold live
            // objects rather than text or numbers: the module and default DataTables, the parsed
            // default list, the DevMess and the NetDev. A row therefore carries references to
            // those objects directly.
            DataTable pdt = new DataTable();
            pdt.Columns.Add("guid", typeof(System.String)); //设备guid
            pdt.Columns.Add("proid", typeof(uint));
            pdt.Columns.Add("cpuid", typeof(System.String));  //cpuid
            pdt.Columns.Add("addr1", typeof(uint));
            pdt.Columns.Add("addr", typeof(ushort));          //485地址
            pdt.Columns.Add("xh", typeof(int));               //序号
            pdt.Columns.Add("devname", typeof(System.String));//设备名称
            pdt.Columns.Add("unit", typeof(System.String));   //制造商
            pdt.Columns.Add("dt", typeof(DataTable));         //设备模块表结构
            pdt.Columns.Add("defdt", typeof(DataTable));      //默认值表结构
            pdt.Columns.Add("defobj", typeof(List<ParamsDefine>)); //默认值解析对象
            pdt.Columns.Add("mess", typeof(DevMess));         //处理设备信息的对象
            // inputnum and outputnum are written by InlitDevMess while it builds the DevMess. The
            // values come from the GAIN module or the CHANNEL_NAME_SET module, depending on the
            // device interface.
            pdt.Columns.Add("inputnum", typeof(int));         //输入通道数
            pdt.Columns.Add("outputnum", typeof(int));        //输出通道数
            pdt.Columns.Add("ingains", typeof(System.String));  //输入通道增益值
            pdt.Columns.Add("outgains", typeof(System.String)); //输出通道增益值
            // inputlist, outputlist and routelist are replaced by InitlRoute with the inputs,
            // outputs and crosspoints that have unmuted mixer entries.
            pdt.Columns.Add("inputlist", typeof(List<System.String>)); //路由开启的输入通道名称
            pdt.Columns.Add("outputlist", typeof(List<System.String>));//路由开启的输出通道名称
            pdt.Columns.Add("routelist", typeof(List<System.String>)); //路由矩阵极点
            pdt.Columns.Add("eqshownum", typeof(List<int>)); //EQ显示个数
            pdt.Columns.Add("read", typeof(System.String)); //读取设备的说明，前修   针对444
            pdt.Columns.Add("factoryname", typeof(System.String)); //厂商名称
            pdt.Columns.Add("ip", typeof(System.String));
            pdt.Columns.Add("NetDev", typeof(NetDev));
            pdt.Columns.Add("PortType", typeof(int)); //com为0， CanPro为1
            
            // Assigns a new empty table, so calling InlitTable again replaces the shared
            // reference. Rows held by the previous table are then no longer reached through
            // CSysMess.ProjectDt.
            CSysMess.ProjectDt = pdt;
            #endregion

            #region 初始化联动组表结构
            // Schema of the link-group table, one row per group. It names the controlling device,
            // the product numbers of the controlled devices and which input and output route
            // parameters are linked, all stored as strings.
            DataTable gdt = new DataTable();
            gdt.Columns.Add("titleName", typeof(System.String)); //组的标题名称
            gdt.Columns.Add("unit", typeof(System.String)); //厂商
            gdt.Columns.Add("mainDev", typeof(System.String)); //主控设备名称
            gdt.Columns.Add("devProids", typeof(System.String)); //被控设备的产品编号
            gdt.Columns.Add("inlinkparas", typeof(System.String)); //输入路由参数联动
            gdt.Columns.Add("outlinkparas", typeof(System.String)); //输出路由参数联动
            gdt.Columns.Add("linkmode", typeof(LinkMode)); //联动模式
            gdt.Columns.Add("asynMainDev", typeof(bool)); //联动组里面的控制器联动场景
            // Like the device table, the group table is published only through this static
            // assignment, which replaces whatever table was there before.
            CSysMess.GroupDt = gdt;
            #endregion
        }

        /// <summary>
        /// 获取设备显示名称
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string GetDeviceShowName(DataRow dr)
        {
            // Rows whose state is Detached (not part of any table, for example after removal)
            // return an empty string without any of their columns being read.
            if (dr.RowState == DataRowState.Detached)
                return "";

            string deviceName = DataOpr.ToString(dr["devname"], "{0}", "");
            string fatoryName = DataOpr.ToString(dr["factoryname"], "{0}", "");
            string unit = DataOpr.ToString(dr["unit"], "{0}", "");

            // Only the number and the device name are used: a row with xh 3 and devname "DA3044"
            // yields "<3>DA3044". xh is read with plain ToString, so a DBNull xh gives "<>"
            // followed by the name.
            return String.Format("<{0}>{1}",
                                 dr["xh"].ToString(), deviceName);
        }

        /// <summary>
        /// 获取设备的设备名称名称
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string GetDeviceDevName(this DataRow dr)
        {
            if (dr.RowState == DataRowState.Detached)
                return "";

            // Returns the devname value as formatted by DataOpr.ToString, with no number prefix.
            // It is written as an extension method so it can be called directly on device rows.
            return DataOpr.ToString(dr["devname"], "{0}", "");

        }

        /// <summary>
        /// 获取设备的制造商名称
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string GetDeviceFactName(this DataRow dr)
        {
            if (dr.RowState == DataRowState.Detached)
                return "";

            string fatoryName = DataOpr.ToString(dr["factoryname"], "{0}", "");
            string unit = DataOpr.ToString(dr["unit"], "{0}", "");

            // The factoryname value wins. Only when it formats to an empty string does the unit
            // column fill in, so a row with an empty factoryname and unit "X" returns "X".
            return String.Format("{0}",fatoryName == "" ? unit : fatoryName);
        }

        /// <summary>
        /// 加载模块信息表
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, DataTable> LoadModuleDt()
        {
            // Builds a new dictionary on each call and parses every XML string again, so callers
            // that need the tables repeatedly should keep the result. Keys are model names, and
            // Add throws if a key is repeated.
            Dictionary<string, DataTable> mdDic = new Dictionary<string, DataTable>();

            //加载DP3013A模块
            DataTable mdDt13A = CCommon.XmlStrToDt(ModuleTable.DA3013A);
            mdDic.Add("DA3013A", mdDt13A);

            //加载DP3022A模块
            DataTable mdDt22A = CCommon.XmlStrToDt(ModuleTable.DA3022A);
            mdDic.Add("DA3022A", mdDt22A);

            //加载DP3024A模块
            DataTable mdDt24A = CCommon.XmlStrToDt(ModuleTable.DA3024A);
            mdDic.Add("DA3024A", mdDt24A);

            //加载DP3013B模块
            DataTable mdDt13B = CCommon.XmlStrToDt(ModuleTable.DA3013B);
            mdDic.Add("DA3013B", mdDt13B);

            //加载DP3022B模块
            DataTable mdDt22B = CCommon.XmlStrToDt(ModuleTable.DA3022B);
            mdDic.Add("DA3022B", mdDt22B);

            //加载DP3024B模块
            DataTable mdDt24B = CCommon.XmlStrToDt(ModuleTable.DA3024B);
            mdDic.Add("DA3024B", mdDt24B);

            //加载DA3044模块
            DataTable mdDt3044 = CCommon.XmlStrToDt(ModuleTable.DA3044);
            mdDic.Add("DA3044", mdDt3044);

            //加载DA3046模块
            DataTable mdDt3046 = CCommon.XmlStrToDt(ModuleTable.DA3046);
            mdDic.Add("DA3046", mdDt3046);

            //加载DA3048模块
            DataTable mdDt3048 = CCommon.XmlStrToDt(ModuleTable.DA3048);
            mdDic.Add("DA3048", mdDt3048);

            //加载DA3088模块
            DataTable mdDt3088 = CCommon.XmlStrToDt(ModuleTable.DA3088);
            mdDic.Add("DA3088", mdDt3088);

            // Ten entries result, one per model. LoadDefValueDt uses the same ten keys, so one
            // model name reaches both tables.
            return mdDic;
        }

        /// <summary>
        /// 加载模块默认值表
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, DataTable> LoadDefValueDt()
        {
            // Parallel to LoadModuleDt: the same model keys map to default-value tables parsed
            // from DevDefParmTable. The builders below look up rows in these tables by module,
            // chntype and parmname.
            Dictionary<string, DataTable> defDic = new Dictionary<string, DataTable>();

            //加载3013A默认值表
            DataTable defDt13A = CCommon.XmlStrToDt(DevDefParmTable.DA3013A);
            defDic.Add("DA3013A", defDt13A);

            //加载3013B默认值表
            DataTable defDt13B = CCommon.XmlStrToDt(DevDefParmTable.DA3013B);
            defDic.Add("DA3013B", defDt13B);

            //加载3022A默认值表
            DataTable defDt22A = CCommon.XmlStrToDt(DevDefParmTable.DA3022A);
            defDic.Add("DA3022A", defDt22A);

            //加载3022B默认值表
            DataTable defDt22B = CCommon.XmlStrToDt(DevDefParmTable.DA3022B);
            defDic.Add("DA3022B", defDt22B);

            //加载3024A默认值表
            DataTable defDt24A = CCommon.XmlStrToDt(DevDefParmTable.DA3024A);
            defDic.Add("DA3024A", defDt24A);

            //加载3024B默认值表
            DataTable defDt24B = CCommon.XmlStrToDt(DevDefParmTable.DA3024B);
            defDic.Add("DA3024B", defDt24B);

            //加载DA3044默认值表
            DataTable defDt3044 = CCommon.XmlStrToDt(DevDefParmTable.DA3044);
            defDic.Add("DA3044", defDt3044);

            //加载DA3046默认值表
            DataTable defDt3046 = CCommon.XmlStrToDt(DevDefParmTable.DA3046);
            defDic.Add("DA3046", defDt3046);

            //加载DA3048默认值表
            DataTable defDt3048 = CCommon.XmlStrToDt(DevDefParmTable.DA3048);
            defDic.Add("DA3048", defDt3048);

            //加载DA3088默认值表
            DataTable defDt3088 = CCommon.XmlStrToDt(DevDefParmTable.DA3088);
            defDic.Add("DA3088", defDt3088);

            // The insertion order differs from LoadModuleDt. This matters only to code that
            // enumerates the dictionary rather than looking up by key.
            return defDic;
        }



        public static bool isWriteDB = false;
        /// <summary>
        /// 初始化设备模块对象
        /// </summary>
        public static DevMess InlitDevMess(DataTable mdDt, DataTable defVarDt, DataRow curRow, DevInterface itfc)
        {
            // Created outside the try block so the caller gets an object even when a builder
            // throws. In that case only the modules handled before the failure are filled in.
            DevMess devMess = new DevMess();

            // Each builder indexes [0] into its default rows and parses strings. A missing default
            // row, a value that does not parse, or two module rows with the same channel all raise
            // an exception that ends the whole loop here.
            try
            {
                //通道记录
                List<string> chnlist = new List<string>();

                #region 读取设备模块参数并设置 DevMess对象属性
                // Collects distinct module names in the order they first appear. Each builder
                // selects all rows of its module by itself, so a module is built once no matter
                // how many channel rows it has.
                foreach (DataRow row in mdDt.Rows)
                {
                    if (!chnlist.Contains(row["module"].ToString()))
                    {
                        chnlist.Add(row["module"].ToString());
                    }                                                         
                }

                foreach (string module in chnlist)//记录所有下载的信息包括下载模块的数量，以及下载模块的类型
                {
                    // Module names with no case here are ignored, so an unknown module in the
                    // table adds nothing to the DevMess. Matching is exact and case-sensitive.
                    switch (module)
                    {                       
                        #region G_GAIN
                        case "G_GAIN":
                            {
                                devMess.G_Gain = InlitGGain(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        case "SIGNAL_PRESENCE":
                            
                            {
                                devMess.SignalPresence = InitSignalPresence(mdDt, defVarDt);
                                break;
                            }



                        #region 增益
                        // Counts start at zero and come back through ref. For interfaces other
                        // than DIF440, InlitGain also numbers the channels into devMess.InputNames
                        // and OutputNames. For DIF440 it leaves the counts at zero, and the
                        // CHANNEL_NAME_SET case does that work instead.
                        case "GAIN":
                            {
                                int inputnum = 0;
                                int outputnum = 0;
                                devMess.GainList = InlitGain(mdDt, defVarDt, ref inputnum, ref outputnum,
                                                             devMess.InputNames, devMess.OutputNames,itfc);


                                if (itfc != DevInterface.DIF440)  //在这里需要去掉输入输出路数，因为设备已经通过 CInLine_Num CIN_Num 这样的参数给出了
                                {
                                    devMess.InputNum = inputnum;
                                    devMess.OutputNum = outputnum;
                                    // curRow must carry the inputnum and outputnum columns that
                                    // InlitTable defines; otherwise these writes throw.
                                    curRow["inputnum"] = inputnum;
                                    curRow["outputnum"] = outputnum; //添加输入输出通道数

                                }
                                break;

                            }
                        #endregion

                        #region 参量均衡
                        case "PEQ":
                            {
                                int inputPeqCount = 0;
                                int outputPeqCount = 0;
                                // InlitPeq reports one band count per direction, taken from the
                                // last input channel and the last output channel it processes.
                                devMess.PeqList = InlitPeq(mdDt, defVarDt, ref inputPeqCount, ref outputPeqCount);
                                devMess.InPeqCount = inputPeqCount;
                                devMess.OutPeqCount = outputPeqCount;
                                break;
                            }
                        #endregion

                        #region 高通滤波器
                        // HPF and LPF both produce ProHlpf dictionaries, kept in separate lists on
                        // the DevMess.
                        case "HPF":
                            {
                                devMess.HpfList = InlitHPF(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 低通滤波器
                        case "LPF":
                            {
                                devMess.LpfList = InlitLPF(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 压缩器
                        case "COMPRESSOR":
                            {
                                devMess.CompList = InlitComp(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 压缩器旁路
                        // Bypass flags are built from their own module name, separately from the
                        // processor settings. A model can therefore list COMP_BPS without
                        // COMPRESSOR, or the other way round.
                        case "COMP_BPS":
                            {
                                devMess.CompBypassList = InlitCompBp(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 扩展器
                        case "EXTENDER":
                            {
                                devMess.ExtendList = InlitExtender(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 扩展器旁路
                        case "EXT_BPS":
                            {
                                devMess.ExtendBypassList = InlitExtBp(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 峰值抑制器
                        case "LIMIT":
                            {
                                devMess.ClipList = InlitClip(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 峰值抑制器旁路
                        case "LIMIT_BPS":
                            {
                                devMess.ClipBypassList = InlitClipBp(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 噪声门
                        case "NG":
                            {
                                devMess.NoiseGateList = InlitNg(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 噪声门旁路
                        case "NG_BPS":
                            {
                                devMess.NgBypassList = InlitNgBp(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 音频混音器
                        // InitlRoute later filters the mixer crosspoints built here by their Mute
                        // flag to derive the device row's route lists.
                        case "MIXER":
                            {
                                devMess.MixerList = InlitMixer(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 通道重命名
                        case "CHANNEL_NAME_SET":
                            {
                                int inputnum = 0;
                                int outputnum = 0;
                                // InlitChannelNames resets both counts to zero itself. It adds
                                // names only for DIF440, the mirror of InlitGain's test, so for
                                // any one interface only one of the two builders fills the name
                                // dictionaries.
                                devMess.ChannelNames = InlitChannelNames(mdDt, defVarDt, ref inputnum, ref outputnum,
                                                                         devMess.InputNames, devMess.OutputNames,itfc);
                                if (itfc == DevInterface.DIF440) //DP系列在这里获取输入输出路数
                                {
                                    devMess.InputNum = inputnum;
                                    devMess.OutputNum = outputnum;
                                    curRow["inputnum"] = inputnum;
                                    curRow["outputnum"] = outputnum; //添加输入输出通道数
                                }
                                break;
                            }
                        #endregion

                        #region 延时
                        case "DELAY":
                            {
                                devMess.DelayList = InlitDelay(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 输入模式切换
                        case "IN_MODE":
                            {
                                devMess.InputModeList = InlitInMode(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region Vu固定通道
                        // VU meters take no default values; see InlitVu.
                        case "VU":
                            {
                                devMess.DspVuList = InlitVu(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 正弦波音频
                        // The three signal generators are single objects, not per-channel
                        // dictionaries.
                        case "SINE_WAVE":
                            {
                                devMess.DevSineWave = InlitSineWave(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 粉红噪声音频
                        case "PINK_NOISE":
                            {
                                devMess.DevPinkNoise = InlitPinkNoise(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 白噪声音频
                        case "WHITE_NOISE":
                            {
                                devMess.DevWhiteNoise = InlitWhiteNoise(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 矩阵
                        // InitlRoute reads the routing mode built here through devMess.RouteMode.
                        case "MODE":
                            {
                                devMess.RouteMode = InlitRouteMode(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 输入源选择
                        case "SOURCE_SELECT":
                            {
                                devMess.InSrcMode = InlitInSrc(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 噪声信号源选择
                        case "NOISE_MUX":
                            {
                                devMess.NoiseMux = InlitNoiseMux(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 噪声信号源选择
                        // AUDIO_NOISE reuses the input-mode type ProInputMode but is stored in a
                        // list separate from IN_MODE.
                        case "AUDIO_NOISE":
                            {
                                devMess.AudioNoiseList = InitAudioNoise(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region ＳＰＤＩＦ模式选择
                        case "HIMODE":
                            {
                                devMess.HiLevelMode = InlitHiLevel(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region ＡＵＸＭＯＤＥ模式选择
                        case "AUXMODE":
                            {
                                devMess.AuxMode = InlitAuxMode(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 输出模式
                        case "OUTMODE":
                            {
                                devMess.OutModeList = InlitOutMode(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 输入源混音
                        case "MIX":
                            {
                                devMess.InSrcMix = InlitSrcMix(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region ＳＰＤＩＦ模式选择
                        case "SPDIFMODE":
                            {
                                devMess.SPDIFMd = InlitSpdifMd(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region 混合输入
                        case "INPUT_MIX":
                            {
                                devMess.InAndMix = InlitInAndMix(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region ＥＱ模式选择
                        case "EQMODE":
                            {
                                devMess.EqModeList = InlitEqModeList(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region MAIN_GAIN
                        // MAIN_GAIN and G_GAIN are both single ProGain objects. Their builders use
                        // different default filters: MAIN_GAIN filters by chntype 'In', while
                        // G_GAIN uses the module alone.
                        case "MAIN_GAIN":
                            {
                                devMess.MainGain = InlitMainGain(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region INPUTMODE
                        case "INPUTMODE":
                            {
                                devMess.InputMode_460 = InlitInputMode(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region InputPower
                        case "InputPower":
                            {
                                devMess.PowerList = InitInputPower(mdDt, defVarDt);
                                break;
                            }
                        #endregion
                        #region FeedBackList

                        // The FEBPS default named Bypass is stored into the feedback object's
                        // On_Off field; see InitFeedBack.
                        case "FEBPS":

                            {
                                devMess.FeedBackList = InitFeedBack(mdDt, defVarDt);
                                break;
                            }


                        #endregion
                        #region FeedBackLevelList

                        case "FE_Level":

                            {
                                devMess.FeedBackLevelList = InitFeedBackLevel(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                        #region

                        // IN_SWITCH has four fixed channel names. InitInSwitch needs a module row
                        // for each of them, and a missing one throws and stops the rest of the
                        // build.
                        case "IN_SWITCH":
                            {
                                devMess.In_SwitchIN1_6 = InitInSwitch(mdDt, defVarDt, "IN1-IN6");
                                devMess.In_SwitchIN7_8 = InitInSwitch(mdDt, defVarDt, "IN7-IN8");
                                devMess.In_SwitchAux = InitInSwitch(mdDt, defVarDt, "AUX");
                                devMess.In_SwitchOptix_Coax = InitInSwitch(mdDt, defVarDt, "OPTIX_COAX");
                                break;
                            }
                        #endregion
                        #region REMOUTDELAY

                        case "REM_OUT":

                            {
                                devMess.RemOut = InitREMOUT(mdDt, defVarDt);
                                break;
                            }


                        #endregion

                        #region 噪声源选择
                        case "NOISE_SOURCE_SELECT":
                            {
                                devMess.NoiseSource = InlitNoiseSource(mdDt, defVarDt);
                                break;
                            }
                        #endregion

                         #region 噪声开关
                        case "NOISE_SWITC":
                            {
                                devMess.NoiseSwitchList = InlitNoiseSwitc(mdDt,defVarDt);
                                break;
                            }
                        #endregion
                        #region AutoMix_Out_Set
                        // AutoMix_Out_Set is a single object built from the first matching row.
                        // AutoMix_In_Set below is instead a dictionary keyed by channel.
                        case "AutoMix_Out_Set":

                            {
                                devMess.AutoMixOut = InlitAutoMixOut(mdDt, defVarDt);
                                break;
                            }


                        #endregion

                        #region AutoMix_In_Set
                        case "AutoMix_In_Set":

                            {
                                devMess.AutoMixInList = InlitAutoMixIn(mdDt, defVarDt);
                                break;
                            }


                        #endregion
                        #region CAMERA_FUN_SET

                        case "CAMERA_FUN_SET":

                            {
                                devMess.CameraFunctionSet = InlitCameraFunctionSet(mdDt, defVarDt);
                                break;
                            }


                        #endregion
                        #region CAMERA_READ

                        case "CAMERA_READ":

                            {
                                devMess.CameraStatusRead = InlitCameraStatusRead(mdDt, defVarDt);
                                break;
                            }


                        #endregion
                        #region 

                        case "CAMERA_CH_SET":

                            {
                                devMess.CameraChannelSet = InlitCameraChannelSet(mdDt, defVarDt);
                                break;
                            }


                        #endregion
                    }
                }

                // Runs after the loop because it looks at InputModeList, which only the IN_MODE
                // case sets. The order of module rows in the table therefore does not affect the
                // result.
                devMess.ModuleList = InitiMdList(devMess);

                //初始化两个存储档案的数组
                DevArchive[] devArchs = new DevArchive[32];
                string[] archivesNames = new string[devArchs.Length];
                devMess.Aarhive = devArchs;
                devMess.ArchiveNames = archivesNames;

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is only written to the console, and the caller still receives the
                // DevMess. When the failure happened inside the loop, ModuleList, Aarhive and
                // ArchiveNames keep whatever a new DevMess starts with.
                System.Console.WriteLine(ex.ToString());
            }

            return devMess;
        }

        #region
        /// <summary>
        /// Every AutoMix_In_Set channel gets the same four defaults. The default rows are looked up
        /// once before the loop, but [0] is indexed only inside it, so missing defaults throw only
        /// when the module has at least one channel row.
        /// </summary>
        private static Dictionary<string, ProAutoMix_In_Set> InlitAutoMixIn(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProAutoMix_In_Set> autMixInList = new Dictionary<string, ProAutoMix_In_Set>();
            DataRow[] mdDr = mdDt.Select("module='AutoMix_In_Set'");

            DataRow[] autoDr = defVarDt.Select("module='AutoMix_In_Set' and parmname='Auto'");
            DataRow[] muteDr = defVarDt.Select("module='AutoMix_In_Set' and parmname='Mute'");
            DataRow[] preGainDr = defVarDt.Select("module='AutoMix_In_Set' and parmname='Pre_Gain'");
            DataRow[] priDr = defVarDt.Select("module='AutoMix_In_Set' and parmname='Priority'");

            int i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProAutoMix_In_Set proAutMixInSet = new ProAutoMix_In_Set();

                proAutMixInSet.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                proAutMixInSet.Mixer.Mute = Convert.ToByte(muteDr[0]["defvalue"].ToString());
                proAutMixInSet.Mixer.Auto = Convert.ToByte(autoDr[0]["defvalue"].ToString());
                proAutMixInSet.Mixer.Priority = Convert.ToUInt16(priDr[0]["defvalue"].ToString());
                // Convert.ToDecimal is called without a culture here, so the current thread
                // culture decides the decimal separator. The gain builders, by contrast, pass
                // InvariantCulture.
                proAutMixInSet.Mixer.Pre_Gain = (float)Convert.ToDecimal(preGainDr[0]["defvalue"].ToString());

                // Keyed by channel; a repeated channel value makes Add throw.
                autMixInList.Add(dr["channel"].ToString(), proAutMixInSet);
                i++;
            }
            return autMixInList;
        }

        /// <summary>
        /// Same pattern as InlitAutoMixIn: one ProCameraChannelSet per CAMERA_CH_SET row, all with
        /// the same Protocol, Priority, Preset_Position and Camera_Address defaults. Each value is
        /// parsed as a byte, so values above 255 overflow.
        /// </summary>
        private static Dictionary<string, ProCameraChannelSet> InlitCameraChannelSet(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProCameraChannelSet> cameraChannelSet = new Dictionary<string, ProCameraChannelSet>();
            DataRow[] mdDr = mdDt.Select("module='CAMERA_CH_SET'");


            DataRow[] proDr = defVarDt.Select("module='CAMERA_CH_SET' and parmname='Protocol'");
            DataRow[] priDr = defVarDt.Select("module='CAMERA_CH_SET' and parmname='Priority'");
            DataRow[] preDr = defVarDt.Select("module='CAMERA_CH_SET' and parmname='Preset_Position'");
            DataRow[] camDr = defVarDt.Select("module='CAMERA_CH_SET' and parmname='Camera_Address'");

            int i = 0;
            foreach (DataRow dr in mdDr)
            {

                ProCameraChannelSet proCamChlSet = new ProCameraChannelSet();
                proCamChlSet.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                proCamChlSet.CameraChannelSet.Priority = Convert.ToByte(priDr[0]["defvalue"].ToString());
                proCamChlSet.CameraChannelSet.Protocol = Convert.ToByte(proDr[0]["defvalue"].ToString());
                proCamChlSet.CameraChannelSet.Preset_Position = Convert.ToByte(preDr[0]["defvalue"].ToString());
                proCamChlSet.CameraChannelSet.Camera_Address = Convert.ToByte(camDr[0]["defvalue"].ToString());

                cameraChannelSet.Add(dr["channel"].ToString(), proCamChlSet);
                i++;

            }
            return cameraChannelSet;
        }

        /// <summary>
        /// Returns null when no CAMERA_FUN_SET row exists. InlitDevMess calls it only after that
        /// module name has been seen, so on that path an object is returned. The module index comes
        /// from the first row only.
        /// </summary>
        private static ProCameraFunctionSet InlitCameraFunctionSet(DataTable mdDt, DataTable defVarDt)
        {
            DataRow[] mdDr = mdDt.Select("module='CAMERA_FUN_SET'");
            if (mdDr.Length == 0)
                return null;
            ProCameraFunctionSet proCamFunSet = new ProCameraFunctionSet();
            proCamFunSet.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

            DataRow[] thrdDr = defVarDt.Select("module='CAMERA_FUN_SET' AND parmname='Thrd'");
            // Thrd is parsed without an explicit culture. Attack and Release are unsigned
            // integers, and OnOff and Valid_Channel are bytes.
            proCamFunSet.CameraFuncSet.Thrd = (float)Convert.ToDecimal(thrdDr[0]["defvalue"].ToString());

            DataRow[] attDr = defVarDt.Select("module='CAMERA_FUN_SET' AND parmname='Attack'");
            proCamFunSet.CameraFuncSet.Attack = Convert.ToUInt32(attDr[0]["defvalue"].ToString());

            DataRow[] relDr = defVarDt.Select("module='CAMERA_FUN_SET' AND parmname='Release'");
            proCamFunSet.CameraFuncSet.Release = Convert.ToUInt32(relDr[0]["defvalue"].ToString());

            DataRow[] onOffDr = defVarDt.Select("module='CAMERA_FUN_SET' AND parmname='OnOff'");
            proCamFunSet.CameraFuncSet.OnOff = Convert.ToByte(onOffDr[0]["defvalue"].ToString());

            DataRow[] validDr = defVarDt.Select("module='CAMERA_FUN_SET' AND parmname='Valid_Channel'");
            proCamFunSet.CameraFuncSet.Valid_Channel = Convert.ToByte(validDr[0]["defvalue"].ToString());

            return proCamFunSet;
        }


        /// <summary>
        /// Works like InlitCameraFunctionSet: null with no module row, otherwise one object. Its
        /// index comes from the first CAMERA_READ row, and its two fields are byte defaults.
        /// </summary>
        private static ProCameraStatusRead InlitCameraStatusRead(DataTable mdDt, DataTable defVarDt)
        {
            DataRow[] mdDr = mdDt.Select("module='CAMERA_READ'");
            if (mdDr.Length == 0)
                return null;

            ProCameraStatusRead proCamStaRead = new ProCameraStatusRead();
            proCamStaRead.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

            DataRow[] actDr = defVarDt.Select("module='CAMERA_READ' AND parmname='Act_Channel'");
            proCamStaRead.CameraStatusRead.Act_Channel = Convert.ToByte(actDr[0]["defvalue"].ToString());

            DataRow[] priDr = defVarDt.Select("module='CAMERA_READ' AND parmname='Camera_Position'");
            proCamStaRead.CameraStatusRead.Camera_Position = Convert.ToByte(priDr[0]["defvalue"].ToString());

            return proCamStaRead;
        }
        /// <summary>
        /// There is no empty check here, so with no AutoMix_Out_Set row mdDr[0] throws. The three
        /// defaults are each read once, and the two float fields are parsed without an explicit
        /// culture.
        /// </summary>
        private static ProAutoMix_Out_Set InlitAutoMixOut(DataTable mdDt, DataTable defVarDt)
        {
            DataRow[] mdDr = mdDt.Select("module='AutoMix_Out_Set'");
            ProAutoMix_Out_Set proAutoMixOut = new ProAutoMix_Out_Set();
            proAutoMixOut.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

            DataRow[] timeDr = defVarDt.Select("module='AutoMix_Out_Set' AND parmname='Response_Time'");
            proAutoMixOut.Mixer.ResponseTime = Convert.ToUInt16(timeDr[0]["defvalue"].ToString());

            DataRow[] gainDr = defVarDt.Select("module='AutoMix_Out_Set' AND parmname='Out_Gain'");
            proAutoMixOut.Mixer.Out_Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString());

            DataRow[] slopeDr = defVarDt.Select("module='AutoMix_Out_Set' AND parmname='Slope'");
            proAutoMixOut.Mixer.Slope = (float)Convert.ToDecimal(slopeDr[0]["defvalue"].ToString());

            return proAutoMixOut;
        }
        #endregion

        /// <summary>
        /// Derives the device row's route lists from the DevMess stored in its mess column.
        /// InlitDevMess must have filled MixerList for that device, and every mixer key must
        /// contain a '-' separating input from output.
        /// </summary>
        public static void InitlRoute(DataRow dr)
        {
            List<string> inputList = new List<string>();
            List<string> outputList = new List<string>();
            List<string> routeList = new List<string>();
            inputList.Clear();
            outputList.Clear();
            routeList.Clear();
            DevMess dev = dr["mess"] as DevMess;
            uint numMixer = dev.RouteMode.DevRoute.Mode;

            foreach (string s in dev.MixerList.Keys)
            {
                // Crosspoints with Mute equal to 1 are left out of all three lists. Entries with
                // any other Mute value count as routed.
                if (dev.MixerList[s].Mixer.Mute == 1) //静音路由不过滤
                {
                }
                else
                {
                    // A key such as "In1-Out2" gives input "In1" and output "Out2". Inputs and
                    // outputs are kept distinct, while every unmuted key goes into routeList.
                    // Example: unmuted In0-Out0 and In1-Out0 plus muted In0-Out1 yield inputs
                    // [In0, In1], outputs [Out0] and routes [In0-Out0, In1-Out0].
                    string[] channSplit = s.Split('-');

                    if (!inputList.Contains(channSplit[0]))
                    {
                        inputList.Add(channSplit[0]);
                    }

                    if (!outputList.Contains(channSplit[1]))
                    {
                        outputList.Add(channSplit[1]);
                    }

                    routeList.Add(s);
                } 
            }
            
            #region 输入输出列表进行排序
            // List.Sort uses the default string comparer, so names compare as text: "In10" sorts
            // before "In2". routeList is not sorted and keeps the mixer dictionary's enumeration
            // order.
            inputList.Sort();
            outputList.Sort();
            // New list objects replace the previous ones in the row, so any earlier list
            // references held elsewhere are not updated.
            dr["inputlist"] = inputList;
            dr["outputlist"] = outputList;
            dr["routelist"] = routeList;
            #endregion
        }


        #region Start增益
        /// <summary>
        /// 初始化增益对象
        /// </summary>
        /// <param name="mdDt"></param>
        /// <param name="defVarDt"></param>
        /// <returns></returns>
        private static Dictionary<string, ProGain> InlitGain(DataTable mdDt, DataTable defVarDt, ref int inputNum, ref int outputNum,
                                                             Dictionary<string, string> inputNames,
                                                             Dictionary<string, string> outputNames, DevInterface itfc)
        {
            // Gains for all channels of one device. The channel name alone decides direction, and
            // defaults depend only on that direction. Every input therefore shares one set of
            // Mute, Phase and Gain defaults, and every output shares another.
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProGain> gainList = new Dictionary<string, ProGain>();
            DataRow[] mdDr = mdDt.Select("module='GAIN'");
            // Letters for input labels. There are 26 entries, so a 27th counted input would make
            // listChar[inputNum] throw.
            List<string> listChar = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                                                    "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                                                    "U", "V", "W", "X", "Y", "Z" };

            foreach (DataRow dr in mdDr)
            {
                ProGain devGain = new ProGain();//增益对象

                devGain.Gain = new Gain();
                //增益名称
                string gname = "In";
                // A channel containing "In" is an input; otherwise, one containing "Out" is an
                // output. A name with neither keeps gname "In" for the default lookup but adds no
                // label and is not counted.
                if (dr["channel"].ToString().Contains("In"))
                {
                    gname = "In";
                    if (itfc != DevInterface.DIF440)  //DP编码在这里获取输入输出名称
                    {
                        // Names are numbered by order of appearance, not from the channel text.
                        // The third input row gets key "In2" and label "In C"; the second output
                        // gets key "Out1" and label "Out 2". Add throws if the key is already
                        // present.
                        inputNames.Add(String.Format("In{0}", inputNum), "In " + listChar[inputNum]);
                        inputNum++;
                    }
                }
                else if (dr["channel"].ToString().Contains("Out"))
                {
                    gname = "Out";
                    if (itfc != DevInterface.DIF440) //DP编码在这里获取输入输出名称
                    {
                        outputNames.Add(String.Format("Out{0}", outputNum),"Out " + (outputNum + 1));
                        outputNum++;
                    }
                }
                devGain.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                // chntype filters the default table by direction. The combined expression becomes,
                // for example, module='GAIN' and chntype='Out' and parmname='Mute'.
                string str = "module='GAIN' and chntype='" + gname + "'";
                //增益
                DataRow[] muteDr = defVarDt.Select(str + " and parmname='Mute'");

                devGain.Gain.Mute = Convert.ToByte(muteDr[0]["defvalue"].ToString());

                DataRow[] phaseDr = defVarDt.Select(str + " and parmname='Phase'");
                devGain.Gain.Phase = Convert.ToByte(phaseDr[0]["defvalue"].ToString());

                DataRow[] gainDr = defVarDt.Select(str + " and parmname='Gain'");
                // InvariantCulture makes '.' the decimal separator regardless of the machine's
                // locale; the decimal is then narrowed to float.
                devGain.Gain.Value = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), cultureInfo);

                gainList.Add(dr["channel"].ToString(), devGain);
            }
            return gainList;
        }
        #endregion End增益

        #region 主输出增益
        /// <summary>
        /// Builds a single master gain. Every G_GAIN row overwrites the same object, so the last
        /// row's index wins. With no rows, the object keeps only what its constructor and the new
        /// Gain give it.
        /// </summary>
        private static ProGain InlitGGain(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

            DataRow[] mdDr = mdDt.Select("module='G_GAIN'");
            ProGain proDa3Gain = new ProGain();//增益对象
            proDa3Gain.Gain = new Gain();
            List<string> listChar = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                                                       "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                                                       "U", "V", "W", "X", "Y", "Z" };

            foreach (DataRow dr in mdDr)
            {
                proDa3Gain.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                string str = "module='G_GAIN'";
                //增益
                DataRow[] muteDr = defVarDt.Select(str + " and parmname='Mute'");

                proDa3Gain.Gain.Mute = Convert.ToByte(muteDr[0]["defvalue"].ToString());

                DataRow[] phaseDr = defVarDt.Select(str + " and parmname='Phase'");
                proDa3Gain.Gain.Phase = Convert.ToByte(phaseDr[0]["defvalue"].ToString());

                DataRow[] gainDr = defVarDt.Select(str + " and parmname='Gain'");
                proDa3Gain.Gain.Value = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), cultureInfo);
            }
            return proDa3Gain;
        }


        #endregion

        #region 参量均衡
        /// <summary>
        /// Builds one array of PEQ bands per channel, with bands placed by their xh number. Each
        /// band's center frequency comes from a comma list in the default table indexed by that
        /// same number. Bypass, Gain, Q and Type are shared per direction.
        /// </summary>
        private static Dictionary<string, ProPeq[]> InlitPeq(DataTable mdDt, DataTable defVarDt, ref int inPeqCount, ref int outPeqCount)
        {
            Dictionary<string, ProPeq[]> eqList = new Dictionary<string, ProPeq[]>();


            DataRow[] mdDr = mdDt.Select("module='PEQ'");

            // Distinct channels in first-seen order; each becomes one key of the result.
            List<string> channels = new List<string>();

            foreach (DataRow dr in mdDr)
            {
                if (!channels.Contains(dr["channel"].ToString()))
                {
                    channels.Add(dr["channel"].ToString());
                }
            }
            DataRow[] fcInDefValRow = defVarDt.Select("module='PEQ' and chntype='In' and parmname='Fc'");
            string[] fcInDefVal=null;
            // An input Fc default is optional at this point. When it is absent, fcInDefVal stays
            // null and any input channel reaching the Fc lookup throws.
            if (fcInDefValRow.Length != 0)
            {
                // defvalue is a comma list of frequencies, one per band. With "100,1000,10000",
                // the band whose xh is 1 gets Fc 1000.
                fcInDefVal = fcInDefValRow[0]["defvalue"].ToString().Split(',');
            }
                
            DataRow[] fcOutDefValRow = defVarDt.Select("module='PEQ' and chntype='Out' and parmname='Fc'");
            // The output Fc default is read with no length check. A PEQ default table must
            // therefore contain it even when the device has only input PEQ channels.
            string[] fcOutDefVal = fcOutDefValRow[0]["defvalue"].ToString().Split(',');


            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            foreach (string chnl in channels)
            {
                string cName = "In";

                // Direction comes from the channel name containing "In"; anything else is treated
                // as an output.
                if (chnl.Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }


                DataRow[] peqRows = mdDt.Select("module='PEQ' and channel='" + chnl + "'");
                // The array length equals this channel's band row count. Each xh must lie in
                // 0..length-1 and be unique, or the assignment below throws or leaves a null slot.
                ProPeq[] proPeq = new ProPeq[peqRows.Length];


                if (cName == "In")
                {
                    // The count is overwritten for each channel, so it ends as the band count of
                    // the last channel of that direction. It describes all channels of a direction
                    // only when they have the same number of bands.
                    inPeqCount = proPeq.Length;
                }
                else
                {
                    outPeqCount = proPeq.Length;
                }

                string peqStr = "module='PEQ' and chntype='" + cName + "'";

                Int32 peqIndex = 0;
                foreach (DataRow peqRow in peqRows)
                {
                    ProPeq peq = new ProPeq();
                    peq.DevModule.Index = Convert.ToUInt16(peqRow["mdindex"].ToString());

                    // The per-direction defaults are queried again for every band, though their
                    // values do not change between bands.
                    DataRow[] bypassDr = defVarDt.Select(peqStr + " and parmname='Bypass'");
                    peq.Peq.Bypass = Convert.ToByte(bypassDr[0]["defvalue"].ToString());

                    if (cName == "In")
                    {
                        peq.Peq.Fc = UInt32.Parse(fcInDefVal[Convert.ToInt32(peqRow["xh"].ToString())]);
                    }
                    else
                    {
                        peq.Peq.Fc = UInt32.Parse(fcOutDefVal[Convert.ToInt32(peqRow["xh"].ToString())]);
                    }

                    DataRow[] gainDr = defVarDt.Select(peqStr + " and parmname='Gain'");
                    peq.Peq.Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), culture);

                    DataRow[] qDr = defVarDt.Select(peqStr + " and parmname='Q'");
                    peq.Peq.Q = (float)Convert.ToDecimal(qDr[0]["defvalue"].ToString(), culture);

                    DataRow[] typeDr = defVarDt.Select(peqStr + " and parmname='Type'");
                    peq.Peq.Type = Convert.ToByte(typeDr[0]["defvalue"].ToString());

                    // Placement follows xh, not row order, so band rows may appear in any order in
                    // the module table.
                    proPeq[Convert.ToInt32(peqRow["xh"].ToString())] = peq;
                    peqIndex++;
                }
                eqList.Add(chnl, proPeq);
            }

            return eqList;
        }
        #endregion

        #region 高通滤波器
        /// <summary>
        /// Every HPF channel, input or output, takes its defaults from the chntype 'Out' rows. All
        /// high-pass filters therefore start identical apart from their module index.
        /// </summary>
        private static Dictionary<string, ProHlpf> InlitHPF(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProHlpf> hlpfList = new Dictionary<string, ProHlpf>();
            DataRow[] mdDr = mdDt.Select("module='HPF'");

            string proStr = "module='HPF' and chntype='Out'";
            foreach (DataRow dr in mdDr)
            {
                ProHlpf hpf = new ProHlpf();

                hpf.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] bypassDr = defVarDt.Select(proStr + " and parmname='Bypass'");
                hpf.Hlpf.Bypass = Convert.ToByte(bypassDr[0]["defvalue"].ToString());

                DataRow[] fcDr = defVarDt.Select(proStr + " and parmname='Fc'");
                hpf.Hlpf.Fc = Convert.ToUInt32(fcDr[0]["defvalue"].ToString());

                DataRow[] typeDr = defVarDt.Select(proStr + " and parmname='Type'");
                hpf.Hlpf.Type = Convert.ToByte(typeDr[0]["defvalue"].ToString());

                hlpfList.Add(dr["channel"].ToString(), hpf);
            }

            return hlpfList;
        }
        #endregion

        #region 低通滤波器
        /// <summary>
        /// Mirror of InlitHPF for the LPF module: it reuses ProHlpf and also reads only the chntype
        /// 'Out' defaults.
        /// </summary>
        private static Dictionary<string, ProHlpf> InlitLPF(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProHlpf> hlpfList = new Dictionary<string, ProHlpf>();
            DataRow[] mdDr = mdDt.Select("module='LPF'");

            string proStr = "module='LPF' and chntype='Out'";
            foreach (DataRow dr in mdDr)
            {
                ProHlpf hpf = new ProHlpf();

                hpf.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] bypassDr = defVarDt.Select(proStr + " and parmname='Bypass'");
                hpf.Hlpf.Bypass = Convert.ToByte(bypassDr[0]["defvalue"].ToString());

                DataRow[] fcDr = defVarDt.Select(proStr + " and parmname='Fc'");
                hpf.Hlpf.Fc = Convert.ToUInt32(fcDr[0]["defvalue"].ToString());

                DataRow[] typeDr = defVarDt.Select(proStr + " and parmname='Type'");
                hpf.Hlpf.Type = Convert.ToByte(typeDr[0]["defvalue"].ToString());

                hlpfList.Add(dr["channel"].ToString(), hpf);
            }

            return hlpfList;
        }
        #endregion

        #region 压缩器
        /// <summary>
        /// Compressor settings per channel. Each of the six parameters is optional: when its
        /// default row is absent, the field keeps ProRmsDrc's initial value instead of throwing.
        /// This differs from InlitNg, where every parameter is required.
        /// </summary>
        private static Dictionary<string, ProRmsDrc> InlitComp(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProRmsDrc> compList = new Dictionary<string, ProRmsDrc>();
            DataRow[] mdDr = mdDt.Select("module='COMPRESSOR'");

            foreach (DataRow dr in mdDr)
            {
                ProRmsDrc comp = new ProRmsDrc();

                string cName = "In";
                // Direction test shared by the dynamics builders: a channel name containing "In"
                // uses the 'In' defaults, and anything else uses the 'Out' ones.
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                string compStr = "module='COMPRESSOR' and chntype='" + cName + "'";

                comp.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] attackDr = defVarDt.Select(compStr + " and parmname='Attack'");
                if (attackDr.Length != 0) 
                {
                    comp.RmsDrc.Attack = Convert.ToUInt32(attackDr[0]["defvalue"].ToString());
                }                

                DataRow[] holdDr = defVarDt.Select(compStr + " and parmname='Hold'");
                if(holdDr.Length != 0)
                {
                     comp.RmsDrc.Hold = Convert.ToUInt32(holdDr[0]["defvalue"].ToString());
                }
               
                DataRow[] kneeDr = defVarDt.Select(compStr + " and parmname='Knee'");
                 if (kneeDr.Length != 0)
                {
                     comp.RmsDrc.Knee = Convert.ToUInt32(kneeDr[0]["defvalue"].ToString());
                }
                
                DataRow[] ratioDr = defVarDt.Select(compStr + " and parmname='Ratio'");
                if (ratioDr.Length != 0)
                {
                     // Ratio and Thrd are fractional and parsed with InvariantCulture. Attack,
                     // Hold, Knee and Release are unsigned integers, which Convert.ToUInt32
                     // rejects if the text is negative or fractional.
                     comp.RmsDrc.Ratio = (float)Convert.ToDecimal(ratioDr[0]["defvalue"].ToString(), culture);
                }

                DataRow[] releaseDr = defVarDt.Select(compStr + " and parmname='Release'");
                if (releaseDr.Length != 0)
                {
                     comp.RmsDrc.Release = Convert.ToUInt32(releaseDr[0]["defvalue"].ToString());
                }
                
                DataRow[] thrdDr = defVarDt.Select(compStr + " and parmname='Thrd'");
                if (thrdDr.Length != 0)
                {
                     comp.RmsDrc.Thrd = (float)Convert.ToDecimal(thrdDr[0]["defvalue"].ToString(), culture);
                }               

                compList.Add(dr["channel"].ToString(), comp);
            }

            return compList;
        }
        #endregion

        #region 扩展器
        /// <summary>
        /// Same structure and optional-parameter handling as InlitComp, applied to the EXTENDER
        /// module and its defaults.
        /// </summary>
        private static Dictionary<string, ProRmsDrc> InlitExtender(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProRmsDrc> extList = new Dictionary<string, ProRmsDrc>();
            DataRow[] mdDr = mdDt.Select("module='EXTENDER'");

            foreach (DataRow dr in mdDr)
            {
                ProRmsDrc extend = new ProRmsDrc();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                string extStr = "module='EXTENDER' and chntype='" + cName + "'";

                extend.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] attackDr = defVarDt.Select(extStr + " and parmname='Attack'");
                if (attackDr.Length != 0)
                {

                    extend.RmsDrc.Attack = Convert.ToUInt32(attackDr[0]["defvalue"].ToString());
                }

                DataRow[] holdDr = defVarDt.Select(extStr + " and parmname='Hold'");
                if(holdDr.Length != 0)
                {
                      extend.RmsDrc.Hold = Convert.ToUInt32(holdDr[0]["defvalue"].ToString());
                }
              
                DataRow[] kneeDr = defVarDt.Select(extStr + " and parmname='Knee'");
                if(kneeDr.Length != 0)
                {
                     extend.RmsDrc.Knee = Convert.ToUInt32(kneeDr[0]["defvalue"].ToString());
                }
               
                DataRow[] ratioDr = defVarDt.Select(extStr + " and parmname='Ratio'");
                if (ratioDr.Length != 0)
                {
                     extend.RmsDrc.Ratio = (float)Convert.ToDecimal(ratioDr[0]["defvalue"].ToString(), culture);
                }
               

                DataRow[] releaseDr = defVarDt.Select(extStr + " and parmname='Release'");
                if (releaseDr.Length != 0)
                {

                    extend.RmsDrc.Release = Convert.ToUInt32(releaseDr[0]["defvalue"].ToString());
                }
              
                DataRow[] thrdDr = defVarDt.Select(extStr + " and parmname='Thrd'");
                if (thrdDr.Length != 0)
                {

                    extend.RmsDrc.Thrd = (float)Convert.ToDecimal(thrdDr[0]["defvalue"].ToString(), culture);
                }
              

                extList.Add(dr["channel"].ToString(), extend);
            }

            return extList;
        }
        #endregion

        #region 峰值抑制器
        /// <summary>
        /// Peak limiter settings per channel, with the same optional handling as InlitComp but five
        /// parameters: this module has no Attack.
        /// </summary>
        private static Dictionary<string, ProPeakDrc> InlitClip(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProPeakDrc> clipList = new Dictionary<string, ProPeakDrc>();
            DataRow[] mdDr = mdDt.Select("module='LIMIT'");

            foreach (DataRow dr in mdDr)
            {
                ProPeakDrc prodClip = new ProPeakDrc();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                string clipStr = "module='LIMIT' and chntype='" + cName + "'";

                prodClip.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] holdDr = defVarDt.Select(clipStr + " and parmname='Hold'");
                if (holdDr.Length != 0)
                {

                    prodClip.PeakDrc.Hold = Convert.ToUInt32(holdDr[0]["defvalue"].ToString());
                }
               
                DataRow[] kneeDr = defVarDt.Select(clipStr + " and parmname='Knee'");
                if (kneeDr.Length != 0)
                {

                    prodClip.PeakDrc.Knee = Convert.ToUInt32(kneeDr[0]["defvalue"].ToString());
                }

                
                DataRow[] ratioDr = defVarDt.Select(clipStr + " and parmname='Ratio'");
                if (ratioDr.Length != 0)
                {

                    prodClip.PeakDrc.Ratio = (float)Convert.ToDecimal(ratioDr[0]["defvalue"].ToString(), culture);
                }
                
                DataRow[] releaseDr = defVarDt.Select(clipStr + " and parmname='Release'");
                if (releaseDr.Length != 0)
                {

                    prodClip.PeakDrc.Release = Convert.ToUInt32(releaseDr[0]["defvalue"].ToString());
                }
               

                DataRow[] thrdDr = defVarDt.Select(clipStr + " and parmname='Thrd'");
                if (thrdDr.Length != 0)
                {

                    prodClip.PeakDrc.Thrd = (float)Convert.ToDecimal(thrdDr[0]["defvalue"].ToString(), culture);
                }
               

                clipList.Add(dr["channel"].ToString(), prodClip);
            }
            return clipList;
        }
        #endregion

        #region 峰值抑制器旁路
        /// <summary>
        /// Limiter bypass flags, one per channel, from the single 'Bypass' default of the channel's
        /// direction. That default row is required as soon as any LIMIT_BPS row exists.
        /// </summary>
        private static Dictionary<string, ProBypass> InlitClipBp(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProBypass> clipBypassList = new Dictionary<string, ProBypass>();
            DataRow[] mdDr = mdDt.Select("module='LIMIT_BPS'");
            foreach (DataRow dr in mdDr)
            {
                ProBypass bp = new ProBypass();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                bp.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                string clipStr = "module='LIMIT_BPS' and chntype='"  + cName + "'";
                DataRow[] bypassDr = defVarDt.Select(clipStr + "and parmname='Bypass'");
                bp.Bypass.BpValue = Convert.ToUInt32(bypassDr[0]["defvalue"].ToString());

                clipBypassList.Add(dr["channel"].ToString(), bp);
            }
            return clipBypassList;
        }
        #endregion

        #region 压缩器旁路
        /// <summary>
        /// Same as InlitClipBp for the compressor bypass module COMP_BPS.
        /// </summary>
        private static Dictionary<string, ProBypass> InlitCompBp(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProBypass> compBypassList = new Dictionary<string, ProBypass>();
            DataRow[] mdDr = mdDt.Select("module='COMP_BPS'");
            foreach (DataRow dr in mdDr)
            {
                ProBypass bp = new ProBypass();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                bp.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                string compStr = "module='COMP_BPS' and chntype='" + cName + "'";
                DataRow[] bypassDr = defVarDt.Select(compStr + "and parmname='Bypass'");
                bp.Bypass.BpValue = Convert.ToUInt32(bypassDr[0]["defvalue"].ToString());

                compBypassList.Add(dr["channel"].ToString(), bp);
            }
            return compBypassList;
        }
        #endregion

        #region 扩展器旁路
        /// <summary>
        /// Same as InlitClipBp for the expander bypass module EXT_BPS.
        /// </summary>
        private static Dictionary<string, ProBypass> InlitExtBp(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProBypass> extBypassList = new Dictionary<string, ProBypass>();
            DataRow[] mdDr = mdDt.Select("module='EXT_BPS'");
            foreach (DataRow dr in mdDr)
            {
                ProBypass bp = new ProBypass();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                bp.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                string extStr = "module='EXT_BPS' and chntype='" + cName + "'";
                DataRow[] bypassDr = defVarDt.Select(extStr + "and parmname='Bypass'");
                bp.Bypass.BpValue = Convert.ToUInt32(bypassDr[0]["defvalue"].ToString());

                extBypassList.Add(dr["channel"].ToString(), bp);
            }
            return extBypassList;
        }
        #endregion

        #region 噪声门
        /// <summary>
        /// Noise-gate settings per channel. Unlike InlitComp, all six defaults are required: a
        /// missing one makes the [0] index throw and aborts InlitDevMess's build.
        /// </summary>
        private static Dictionary<string, ProRmsDrc> InlitNg(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProRmsDrc> ngList = new Dictionary<string, ProRmsDrc>();
            DataRow[] mdDr = mdDt.Select("module='NG'");

            foreach (DataRow dr in mdDr)
            {
                ProRmsDrc ng = new ProRmsDrc();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                string nrStr = "module='NG' and chntype='" + cName + "'";

                ng.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                DataRow[] attackDr = defVarDt.Select(nrStr + " and parmname='Attack'");
                ng.RmsDrc.Attack = Convert.ToUInt32(attackDr[0]["defvalue"].ToString());

                DataRow[] holdDr = defVarDt.Select(nrStr + " and parmname='Hold'");
                ng.RmsDrc.Hold = Convert.ToUInt32(holdDr[0]["defvalue"].ToString());

                DataRow[] kneeDr = defVarDt.Select(nrStr + " and parmname='Knee'");
                ng.RmsDrc.Knee = Convert.ToUInt32(kneeDr[0]["defvalue"].ToString());

                DataRow[] ratioDr = defVarDt.Select(nrStr + " and parmname='Ratio'");
                ng.RmsDrc.Ratio = (float)Convert.ToDecimal(ratioDr[0]["defvalue"].ToString(), culture);

                DataRow[] releaseDr = defVarDt.Select(nrStr + " and parmname='Release'");
                ng.RmsDrc.Release = Convert.ToUInt32(releaseDr[0]["defvalue"].ToString());

                DataRow[] thrdDr = defVarDt.Select(nrStr + " and parmname='Thrd'");
                ng.RmsDrc.Thrd = (float)Convert.ToDecimal(thrdDr[0]["defvalue"].ToString(), culture);



                ngList.Add(dr["channel"].ToString(), ng);
            }

            return ngList;
        }
        #endregion

        #region 噪声门旁路
        /// <summary>
        /// Same as InlitClipBp for the noise-gate bypass module NG_BPS.
        /// </summary>
        private static Dictionary<string, ProBypass> InlitNgBp(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProBypass> ngBypassList = new Dictionary<string, ProBypass>();
            DataRow[] mdDr = mdDt.Select("module='NG_BPS'");
            foreach (DataRow dr in mdDr)
            {
                ProBypass bp = new ProBypass();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }
                bp.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                string ngStr = "module='NG_BPS' and chntype='" + cName + "'";
                DataRow[] bypassDr = defVarDt.Select(ngStr + "and parmname='Bypass'");
                bp.Bypass.BpValue = Convert.ToUInt32(bypassDr[0]["defvalue"].ToString());

                ngBypassList.Add(dr["channel"].ToString(), bp);
            }
            return ngBypassList;
        }
        #endregion

        #region 音频混音器
        /// <summary>
        /// Builds one mixer crosspoint per MIXER row, keyed by its channel, such as "In0-Out1". All
        /// crosspoints share the Gain and Phase defaults, while the Mute default is a list that
        /// decides per crosspoint.
        /// </summary>
        private static Dictionary<string, ProMixer> InlitMixer(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            Dictionary<string, ProMixer> mixerList = new Dictionary<string, ProMixer>();
            DataRow[] mdDr = mdDt.Select("module='MIXER'");

            string mixStr = "module='MIXER' and chntype='In-Out'";
            DataRow[] gainDr = defVarDt.Select(mixStr + "and parmname='Gain'");

            DataRow[] muteDr = defVarDt.Select(mixStr + "and parmname='Mute'");

            DataRow[] phaseDr = defVarDt.Select(mixStr + "and parmname='Phase'");
           
            foreach (DataRow dr in mdDr)
            {
                ProMixer mix = new ProMixer();

                mix.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                //筛选出mix作为关参数
                mix.Mixer.Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), culture);
                // The Mute default lists the crosspoints that start open: a listed channel gets
                // Mute 0 and every other one gets Mute 1. With "In0-Out0,In1-Out1", those two pass
                // and In0-Out1 is muted. Matching is exact, so spaces around commas prevent a
                // match.
                string[] muteArray = muteDr[0]["defvalue"].ToString().Split(',');
                if (Array.IndexOf(muteArray, dr["channel"].ToString()) >= 0)
                {
                    mix.Mixer.Mute = 0;
                }
                else
                {
                    mix.Mixer.Mute = 1;
                }

                // Byte.Parse limits Phase to 0..255.
                mix.Mixer.Phase = Byte.Parse(phaseDr[0]["defvalue"].ToString());

                mixerList.Add(dr["channel"].ToString(), mix);
            }
            return mixerList;
        }
        #endregion

        #region 通道重命名信号
        /// <summary>
        /// Builds the 8-character name for each channel. For DIF440 only, it also fills the label
        /// dictionaries and counts inputs and outputs, the role InlitGain takes for other
        /// interfaces.
        /// </summary>
        private static Dictionary<string, ProChanel_Name_Set> InlitChannelNames(DataTable mdDt, DataTable defVarDt, ref int inputnum, ref int outputnum,
                                                                                Dictionary<string, string> inputNames,
                                                                                Dictionary<string, string> outputNames, DevInterface itfc)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            Dictionary<string, ProChanel_Name_Set> channelNamesList = new Dictionary<string, ProChanel_Name_Set>();
            DataRow[] mdDr = mdDt.Select("module='CHANNEL_NAME_SET'");
            inputnum = outputnum = 0;

            List<string> listChar = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
                                                       "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
                                                       "U", "V", "W", "X", "Y", "Z" };
           
            foreach (DataRow dr in mdDr)
            {
                string channel = dr["channel"].ToString();
                ProChanel_Name_Set channelNames = new ProChanel_Name_Set();
                string cName = "In";
                // The last character of the channel must be a digit, and only that digit is used.
                // "In12" gives idx 2, and a channel ending in a letter makes Int32.Parse throw.
                int idx = Int32.Parse(channel[channel.Length - 1].ToString());

                if (dr["channel"].ToString().Contains("In"))
                {
                    // 65 is 'A', so channel "In2" gets "IN C". The text is padded with null
                    // characters to 8 characters; PadRight never truncates, so a longer text would
                    // keep its length.
                    channelNames.Chanel_Name_Set.Name = ("IN " + ((char)(idx + 65))).PadRight(8, '\0').ToCharArray();
                    if (itfc == DevInterface.DIF440)
                    {
                        // The label key and text use the running count, not idx. They can
                        // therefore differ from Name when channels are not numbered 0, 1, 2 in row
                        // order.
                        inputNames.Add(String.Format("In{0}", inputnum), "In " + listChar[inputnum]);
                        inputnum++;
                    }
                }
                else
                {
                    // 49 is '1', so output names are one-based: "Out0" becomes "OUT 1" and "Out3"
                    // becomes "OUT 4".
                    channelNames.Chanel_Name_Set.Name = ("OUT " + ((char)(idx + 49))).PadRight(8, '\0').ToCharArray();
                    if (itfc == DevInterface.DIF440)
                    {
                        outputNames.Add(String.Format("Out{0}", outputnum), "Out " + (outputnum + 1));
                        outputnum++;
                    }
                }

                channelNames.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                channelNamesList.Add(channel, channelNames);
            }

            return channelNamesList;
        }
        #endregion

        #region 延时
        /// <summary>
        /// Delay per channel, with Bypass and Time defaults chosen by direction. Time is fractional
        /// and parsed with InvariantCulture.
        /// </summary>
        private static Dictionary<string, ProDelay> InlitDelay(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            Dictionary<string, ProDelay> delayList = new Dictionary<string, ProDelay>();
            DataRow[] mdDr = mdDt.Select("module='DELAY'");

            foreach (DataRow dr in mdDr)
            {
                ProDelay delay = new ProDelay();

                string cName = "In";
                if (dr["channel"].ToString().Contains("In"))
                {
                    cName = "In";
                }
                else
                {
                    cName = "Out";
                }


                delay.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                string delayStr = "module='DELAY' and chntype='" + cName + "'";
                DataRow[] bypassDr = defVarDt.Select(delayStr + "and parmname='Bypass'");
                delay.Delay.Bypass = Convert.ToByte(bypassDr[0]["defvalue"].ToString());

                DataRow[] timeDr = defVarDt.Select(delayStr + "and parmname='Time'");
                delay.Delay.Time = (float)Convert.ToDecimal(timeDr[0]["defvalue"].ToString(), culture);

                delayList.Add(dr["channel"].ToString(), delay);
            }

            return delayList;
        }
        #endregion

        #region 输入模式切换
        /// <summary>
        /// Input mode per channel. Channels listed in the DANTE_CHAN default get the number that
        /// the IN_MODE Mode row assigns to the label "Dante"; all other channels get the Mode
        /// default.
        /// </summary>
        private static Dictionary<string, ProInputMode> InlitInMode(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProInputMode> inModeList = new Dictionary<string, ProInputMode>();

            DataRow[] mdDr = mdDt.Select("module='IN_MODE'");
            DataRow[] danteDr = defVarDt.Select("module='DANTE_CHAN'");
            DataRow[] inModeDr = defVarDt.Select("module='IN_MODE' and parmname='Mode'");

            string[] danteModeStr = new string[0]; //存储支持Dante模式的通道
            int danteModeValue = -1;  //Dante模式的值

            // fixedval here is a comma list of channel names with empty entries dropped. With no
            // DANTE_CHAN row, the list stays empty and no channel is treated as Dante.
            if (danteDr.Length != 0)
            {
                danteModeStr = danteDr[0]["fixedval"].ToString()
                                                 .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }

            if (inModeDr.Length != 0)
            {
                // fixedval has the form labels|values, each a comma list in matching positions:
                // "Analog,Dante|0,2" maps Dante to 2. Without a '|' part, danteModeValue stays -1
                // and the Dante branch is never taken. If "Dante" appears twice, the later value
                // wins.
                string[] tmpStr = inModeDr[0]["fixedval"].ToString()
                                                    .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (tmpStr.Length > 1)
                {
                    string[] channStr = tmpStr[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] numStr = tmpStr[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < channStr.Length; i++)
                    {
                        if (channStr[i] == "Dante")
                        {
                            // numStr must have an entry at the Dante label's position, or
                            // numStr[i] throws.
                            danteModeValue = Convert.ToInt32(numStr[i]);
                        }
                    }
                }
            }
           
            foreach (DataRow dr in mdDr)
            {
                string channel = dr["channel"].ToString();
                ProInputMode inputMode = new ProInputMode();

                // Both Dante conditions below must hold: a listed channel still falls back to the
                // default when no Dante value was found. The fallback indexes inModeDr[0] without
                // a length check, so the Mode row is required for any channel that is not Dante.
                inputMode.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                //是否为Dante模式
                if (danteModeStr.Contains(channel) && danteModeValue != -1)
                    inputMode.InputMode.Mode = (uint)danteModeValue;
                else                
                    inputMode.InputMode.Mode = Convert.ToUInt32(inModeDr[0]["defvalue"].ToString());


                inModeList.Add(channel, inputMode);
            }



            return inModeList;
        }

        /// <summary>
        /// Mode per AUDIO_NOISE channel, reusing ProInputMode. The Mode default is optional;
        /// without it, each entry keeps its initial mode.
        /// </summary>
        private static Dictionary<string, ProInputMode> InitAudioNoise(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProInputMode> inModeList = new Dictionary<string, ProInputMode>();

            DataRow[] mdDr = mdDt.Select("module='AUDIO_NOISE'");

            DataRow[] inModeDr = defVarDt.Select("module='AUDIO_NOISE' and parmname='Mode'");
            foreach (DataRow dr in mdDr)
            {
                ProInputMode inputMode = new ProInputMode();

                inputMode.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                if (inModeDr.Length != 0)
                {
                    inputMode.InputMode.Mode = Convert.ToUInt32(inModeDr[0]["defvalue"].ToString());
                }

                inModeList.Add(dr["channel"].ToString(), inputMode);
            }



            return inModeList;
        }


        #endregion

        #region Vu固定通道
        /// <summary>
        /// No default rows are read for meters. Each VU channel starts at level -500 and takes only
        /// its module index from the table.
        /// </summary>
        private static Dictionary<string, ProDspVu> InlitVu(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProDspVu> vuList = new Dictionary<string, ProDspVu>();
            DataRow[] mdDr = mdDt.Select("module='VU'");
            foreach (DataRow dr in mdDr)
            {
                ProDspVu vu = new ProDspVu();

                vu.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());


                vu.DspVu.Level = -500f; //将Vu电平初始化至-500

                vuList.Add(dr["channel"].ToString(), vu);
            }

            return vuList;
        }
        #endregion

        #region 正弦波音频设置
        /// <summary>
        /// Single sine generator from the first SINE_WAVE row. With no row it returns an object
        /// with nothing set rather than null. Once a row exists, the Freq, Gain and OnOff defaults
        /// are all required.
        /// </summary>
        private static ProSineWave InlitSineWave(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            ProSineWave prodSineWave = new ProSineWave();
            DataRow[] mdDr = mdDt.Select("module='SINE_WAVE'");

            if (mdDr.Length != 0)
            {
                prodSineWave.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());


                DataRow[] freqDr = defVarDt.Select("module='SINE_WAVE' and parmname='Freq'");
                prodSineWave.SineWave.Freq = Convert.ToUInt32(freqDr[0]["defvalue"].ToString());

                DataRow[] gainDr = defVarDt.Select("module='SINE_WAVE' and parmname='Gain'");
                prodSineWave.SineWave.Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), culture);

                DataRow[] onOffDr = defVarDt.Select("module='SINE_WAVE' and parmname='OnOff'");
                prodSineWave.SineWave.OnOff = Convert.ToByte(onOffDr[0]["defvalue"].ToString());
            }

            return prodSineWave;
        }
        #endregion

        #region 粉色噪声
        /// <summary>
        /// Same pattern as InlitSineWave for pink noise, without a frequency.
        /// </summary>
        private static ProPinkNoise InlitPinkNoise(DataTable mdDt, DataTable defVarDt)
        {

            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            ProPinkNoise prodPinkNoise = new ProPinkNoise();
            DataRow[] mdDr = mdDt.Select("module='PINK_NOISE'");

            if (mdDr.Length != 0)
            {
                prodPinkNoise.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] gainDr = defVarDt.Select("module='PINK_NOISE' and parmname='Gain'");
                prodPinkNoise.PinkNoise.Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), culture);

                DataRow[] onOffDr = defVarDt.Select("module='PINK_NOISE' and parmname='OnOff'");
                prodPinkNoise.PinkNoise.OnOff = Convert.ToByte(onOffDr[0]["defvalue"].ToString());
            }


            return prodPinkNoise;
        }
        #endregion

        #region 白色噪声
        /// <summary>
        /// Same pattern as InlitPinkNoise for white noise.
        /// </summary>
        private static ProWhiteNoise InlitWhiteNoise(DataTable mdDt, DataTable defVarDt)
        {

            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            ProWhiteNoise prodWhiteNoise = new ProWhiteNoise();
            DataRow[] mdDr = mdDt.Select("module='WHITE_NOISE'");

            if (mdDr.Length != 0)
            {
                prodWhiteNoise.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] gainDr = defVarDt.Select("module='WHITE_NOISE' and parmname='Gain'");
                prodWhiteNoise.WhiteNoise.Gain = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), culture);


                DataRow[] onOffDr = defVarDt.Select("module='WHITE_NOISE' and parmname='OnOff'");
                prodWhiteNoise.WhiteNoise.OnOff = Convert.ToByte(onOffDr[0]["defvalue"].ToString());
            }
            return prodWhiteNoise;
        }
        #endregion

        #region 矩阵
        /// <summary>
        /// Routing mode from the first MODE row. The Mode default is parsed as an unsigned integer,
        /// and InitlRoute reads it from devMess.RouteMode.
        /// </summary>
        private static ProRouteMode InlitRouteMode(DataTable mdDt, DataTable defVarDt)
        {
            ProRouteMode proRoute = new ProRouteMode();
            DataRow[] mdDr = mdDt.Select("module='MODE'");
            if (mdDr.Length != 0)
            {
                proRoute.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] inSrcDr = defVarDt.Select("module='MODE' and parmname='Mode'");
                proRoute.DevRoute.Mode = UInt32.Parse(inSrcDr[0]["defvalue"].ToString());
            }
            return proRoute;
        }
        #endregion

        #region 噪声源选择
        /// <summary>
        /// Input source from the first SOURCE_SELECT row; Byte.Parse rejects defaults outside
        /// 0..255.
        /// </summary>
        private static ProInSrc InlitInSrc(DataTable mdDt, DataTable defVarDt)
        {
            ProInSrc proInSrc = new ProInSrc();
            DataRow[] mdDr = mdDt.Select("module='SOURCE_SELECT'");
            if (mdDr.Length != 0)
            {
                proInSrc.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] inSrcDr = defVarDt.Select("module='SOURCE_SELECT' and parmname='Mode'");
                proInSrc.InSrcMode.Mode = Byte.Parse(inSrcDr[0]["defvalue"].ToString());
            }
            return proInSrc;
        }

        #region 噪声信号源
        /// <summary>
        /// Noise multiplexer mode, reusing ProInputMode. Both the module row and the Mode default
        /// are optional, and the value is parsed as a byte before being stored.
        /// </summary>
        private static ProInputMode InlitNoiseMux(DataTable mdDt, DataTable defVarDt)
        {
            ProInputMode proInSrcMode = new ProInputMode();
            DataRow[] mdDr = mdDt.Select("module='NOISE_MUX'");
            if (mdDr.Length != 0)
            {
                proInSrcMode.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] inSrcDr = defVarDt.Select("module='NOISE_MUX' and parmname='Mode'");

                if (inSrcDr.Length != 0)
                {

                    proInSrcMode.InputMode.Mode = Byte.Parse(inSrcDr[0]["defvalue"].ToString());
                }
            }

            return proInSrcMode;
        }
        #endregion
        #endregion

        #region SPDIF模式
        /// <summary>
        /// SPDIF mode from the first SPDIFMODE row, with its Mode default parsed as a byte.
        /// </summary>
        private static ProSpdifMd InlitSpdifMd(DataTable mdDt, DataTable defVarDt)
        {
            ProSpdifMd proSpdifMd = new ProSpdifMd();
            DataRow[] mdDr = mdDt.Select("module='SPDIFMODE'");
            if (mdDr.Length != 0)
            {
                proSpdifMd.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] spdifDr = defVarDt.Select("module='SPDIFMODE' and parmname='Mode'");
                proSpdifMd.SpdifMode.Mode = Byte.Parse(spdifDr[0]["defvalue"].ToString());
            }
            return proSpdifMd;
        }
        #endregion

        #region HI模式
        /// <summary>
        /// HI level mode from the first HIMODE row. Unlike the SPDIF mode, its default is parsed as
        /// UInt32.
        /// </summary>
        private static ProHiLevel InlitHiLevel(DataTable mdDt, DataTable defVarDt)
        {
            ProHiLevel proHiLevel = new ProHiLevel();
            DataRow[] mdDr = mdDt.Select("module='HIMODE'");
            if (mdDr.Length != 0)
            {
                proHiLevel.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] hiDr = defVarDt.Select("module='HIMODE' and parmname='Mode'");
                proHiLevel.HiLevelMode.Mode = UInt32.Parse(hiDr[0]["defvalue"].ToString());

            }
            return proHiLevel;
        }
        #endregion

        #region AUX模式
        /// <summary>
        /// Public, unlike most builders here, but it follows the same pattern: first AUXMODE row,
        /// Mode default parsed as UInt32, and nothing set when the module is absent.
        /// </summary>
        public static ProAuxMd InlitAuxMode(DataTable mdDt, DataTable defVarDt)
        {
            ProAuxMd AuxMode = new ProAuxMd();
            DataRow[] mdDr = mdDt.Select("module='AUXMODE'");
            if (mdDr.Length != 0)
            {
                AuxMode.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());


                DataRow[] auxDr = defVarDt.Select("module='AUXMODE' and parmname='Mode'");
                AuxMode.AuxMode.Mode = UInt32.Parse(auxDr[0]["defvalue"].ToString());
            }

            return AuxMode;
        }
        #endregion

        #region 输入源混音
        /// <summary>
        /// Source mix from the first MIX row: Mode as an unsigned integer plus three fractional
        /// values parsed with InvariantCulture. All four defaults are required once the row exists.
        /// </summary>
        private static ProInSrcMix InlitSrcMix(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            ProInSrcMix inSrcMix = new ProInSrcMix();
            DataRow[] mdDr = mdDt.Select("module='MIX'");
            if (mdDr.Length != 0)
            {
                inSrcMix.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] modeDr = defVarDt.Select("module='MIX' and parmname='Mode'");
                inSrcMix.Mix.Mode = Convert.ToUInt32(modeDr[0]["defvalue"].ToString());

                DataRow[] signalThdDr = defVarDt.Select("module='MIX' and parmname='SignalThreshold'");
                inSrcMix.Mix.SignalThreshold = (float)Convert.ToDecimal(signalThdDr[0]["defvalue"].ToString(), culture);

                DataRow[] masterGainDr = defVarDt.Select("module='MIX' and parmname='MasterDecayGain'");
                inSrcMix.Mix.MasterDecayGain = (float)Convert.ToDecimal(masterGainDr[0]["defvalue"].ToString(), culture);

                DataRow[] decayTimeDr = defVarDt.Select("module='MIX' and parmname='DecayTime'");
                inSrcMix.Mix.DecayTime = (float)Convert.ToDecimal(decayTimeDr[0]["defvalue"].ToString(), culture);
            }
            return inSrcMix;
        }
        #endregion

        #region 混合输入
        /// <summary>
        /// Input mix from the first INPUT_MIX row. Every default is optional here; each missing one
        /// leaves its field at ProInAndMix's initial value.
        /// </summary>
        private static ProInAndMix InlitInAndMix(DataTable mdDt, DataTable defVarDt)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            ProInAndMix inAndMix = new ProInAndMix();
            DataRow[] mdDr = mdDt.Select("module='INPUT_MIX'");
            if (mdDr.Length != 0)
            {
                inAndMix.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] slDr = defVarDt.Select("module='INPUT_MIX' and parmname='Mode'");
                if (slDr.Length != 0)
                {
                    inAndMix.InAndMix.Mode = Convert.ToByte(slDr[0]["defvalue"].ToString());
                }

                DataRow[] signalThdDr = defVarDt.Select("module='INPUT_MIX' and parmname='SignalThreshold'");
                if (signalThdDr.Length != 0)
                {
                    inAndMix.InAndMix.SignalThreshold =
                        (float)Convert.ToDecimal(signalThdDr[0]["defvalue"].ToString(), culture);
                }

                DataRow[] masterGainDr = defVarDt.Select("module='INPUT_MIX' and parmname='MasterDecayGain'");
                if (masterGainDr.Length != 0)
                {
                    inAndMix.InAndMix.MasterDecayGain =
                        (float)Convert.ToDecimal(masterGainDr[0]["defvalue"].ToString(), culture);
                }

                DataRow[] decayTimeDr = defVarDt.Select("module='INPUT_MIX' and parmname='DecayTime'");
                if (decayTimeDr.Length != 0)
                {
                    inAndMix.InAndMix.DecayTime =
                        (float)Convert.ToDecimal(decayTimeDr[0]["defvalue"].ToString(), culture);
                }

                DataRow[] mixAux1Dr = defVarDt.Select("module='INPUT_MIX' and parmname='MixAux1'");
                if (mixAux1Dr.Length != 0)
                {
                    inAndMix.InAndMix.MixAux1 = Convert.ToByte(mixAux1Dr[0]["defvalue"].ToString());
                }

                DataRow[] mixAux2Dr = defVarDt.Select("module='INPUT_MIX' and parmname='MixAux2'");
                if (mixAux2Dr.Length != 0)
                {
                    inAndMix.InAndMix.MixAux2 = Convert.ToByte(mixAux2Dr[0]["defvalue"].ToString());
                }

                DataRow[] mixAux3Dr = defVarDt.Select("module='INPUT_MIX' and parmname='MixAux3'");
                if (mixAux3Dr.Length != 0)
                {
                    inAndMix.InAndMix.MixAux3 = Convert.ToByte(mixAux3Dr[0]["defvalue"].ToString());
                }

                DataRow[] mixDigitalDr = defVarDt.Select("module='INPUT_MIX' and parmname='MixDigital'");
                if (mixDigitalDr.Length != 0)
                {
                    inAndMix.InAndMix.MixDigital = Convert.ToByte(mixDigitalDr[0]["defvalue"].ToString());
                }

                DataRow[] mixHiLevelDr = defVarDt.Select("module='INPUT_MIX' and parmname='MixHiLevel'");
                if (mixHiLevelDr.Length != 0)
                {
                    inAndMix.InAndMix.MixHiLevel = Convert.ToByte(mixHiLevelDr[0]["defvalue"].ToString());
                }

                DataRow[] mixPhoneDr = defVarDt.Select("module='INPUT_MIX' and parmname='MixPhone'");
                if (mixPhoneDr.Length != 0)
                {
                    inAndMix.InAndMix.MixPhone = Convert.ToByte(mixPhoneDr[0]["defvalue"].ToString());
                }
            }

            return inAndMix;
        }
        #endregion

        #region 输出模式
        /// <summary>
        /// Output mode per channel. Site, Side and Speaker come from comma lists indexed by the
        /// row's position among OUTMODE rows, so the first row takes the first entry of each list.
        /// </summary>
        private static Dictionary<string, ProOutMd> InlitOutMode(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProOutMd> outModeList = new Dictionary<string, ProOutMd>();

            DataRow[] mdDr = mdDt.Select("module='OUTMODE'");
            DataRow[] siteDr = defVarDt.Select("module='OUTMODE' and chntype='Out' and parmname='Site'");

            // Split keeps empty entries. Every list needs at least as many entries as there are
            // OUTMODE rows, and none may be blank: "0,,1" gives an empty string that
            // Convert.ToByte rejects.
            string[] siteArray = siteDr[0]["defvalue"].ToString().Split(new[] { ',' });

            DataRow[] sideDr = defVarDt.Select("module='OUTMODE' and chntype='Out' and parmname='Side'");

            string[] sideArray = sideDr[0]["defvalue"].ToString().Split(new[] { ',' });

            DataRow[] speakerDr = defVarDt.Select("module='OUTMODE' and chntype='Out' and parmname='Speaker'");

            string[] speakerArray = speakerDr[0]["defvalue"].ToString().Split(new[] { ',' });

            Int32 i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProOutMd outMd = new ProOutMd();
                outMd.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                // Chn is filtered by module and parameter only, not by chntype. It is queried
                // again on each pass, although the result is the same.
                DataRow[] outDr = defVarDt.Select("module='OUTMODE' and parmname='Chn'");
                outMd.OutMode.Chn = Convert.ToByte(outDr[0]["defvalue"].ToString());

                outMd.OutMode.Site = Convert.ToByte(siteArray[i]);
                outMd.OutMode.Side = Convert.ToByte(sideArray[i]);
                outMd.OutMode.Speaker = Convert.ToByte(speakerArray[i]);

                outModeList.Add(dr["channel"].ToString(), outMd);
                i++;
            }
            return outModeList;
        }
        #endregion

        /// <summary>
        /// Chooses the names of the processing stages listed for the device. There are eight, with
        /// "InputMode" first, when the device has input-mode entries; otherwise the remaining seven
        /// in the same order.
        /// </summary>
        private static List<String> InitiMdList(DevMess dm)
        {
            List<string> str = new List<string>();

            string[] mdArr = null;
            if (dm.InputModeList !=null && dm.InputModeList.Keys.Count >0)
            {
                mdArr = new[] { "InputMode", "InputGain", "NoiseGate", "InputPeq", "Delay", "X-Over", "OutputGain", "Limiter" };
            }
            else
            {
               mdArr = new[] { "InputGain", "NoiseGate",  "InputPeq",  "Delay", "X-Over", "OutputGain", "Limiter" };
            }
            
            str = mdArr.ToList();
            return str;
        }

        /// <summary>
        /// 获取转化后的有效值
        /// </summary>
        /// <param name="value">当前值</param>
        /// <param name="symbol">当前所点击的（+ 或 -）</param>
        /// <returns></returns>
        public static float GetValidValue(float value, string symbol)
        {
            // Rounds value onto what an integer coefficient can reproduce: coef = round(20000 /
            // (value · ln 10)), then back to round(20000 / (coef · ln 10)). For 100, coef is 87
            // and the result is 100, which is returned at once.
            float oldValue = value;
           
            while (true)
            {
                uint coef = (uint)Math.Round(20000 / (value * Math.Log(10)));
                float returnValue = Convert.ToSingle(Math.Round(20000 / (coef * Math.Log(10))));

                // When the round trip lands exactly one away from the original, value steps in the
                // clicked direction and is tried again; any other result is returned. Example with
                // "+" from 151: 151 gives 150, 152 and 153 give 152, and 154 gives 155, which is
                // returned.
                if (returnValue == oldValue - 1 || returnValue == oldValue + 1)
                {
                    // Any symbol other than "+" steps downward.
                    if (symbol == "+")
                    {
                        value++;
                    }
                    else
                    {
                        value--;
                        // Stepping below zero ends the search with the last round-trip result.
                        if (value < 0)
                        {
                            return returnValue;
                        }
                    }
                }
                else
                {
                    return returnValue;
                }
            }
        }

        #region EQ模式
        /// <summary>
        /// EQ mode per channel, all set to the single Mode default read from the 'Out' rows before
        /// the loop. That default row must exist, or the [0] index throws.
        /// </summary>
        private static Dictionary<string, ProEqMode> InlitEqModeList(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProEqMode> eqModeList = new Dictionary<string, ProEqMode>();
            DataRow[] mdDr = mdDt.Select("module='EQMODE'");

            DataRow[] eqModeDr = defVarDt.Select("module='EQMODE' and chntype='Out' and parmname='Mode'");
            uint defModeValue = Convert.ToUInt32(eqModeDr[0]["defvalue"].ToString());

            foreach (DataRow dr in mdDr)
            {
                ProEqMode proEqMode = new ProEqMode();
                proEqMode.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());

                proEqMode.EqMode.Mode = defModeValue;
              

                eqModeList.Add(dr["channel"].ToString(), proEqMode);
            }
            return eqModeList;
        }
        #endregion

        /// <summary>
        /// Signal presence per channel, with Limited and Presence converted through
        /// DataOpr.ToUint32 rather than Convert. Both defaults are read once and shared by all
        /// channels.
        /// </summary>
        public static Dictionary<string, ProSignal_Presence> InitSignalPresence(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProSignal_Presence> investigationList = new Dictionary<string, ProSignal_Presence>();

           

            DataRow[] mdDr = mdDt.Select("module='SIGNAL_PRESENCE'");
            DataRow[] proLimitedDr = defVarDt.Select("module='SIGNAL_PRESENCE' and parmname='Limited'");
            DataRow[] proPresenceDr = defVarDt.Select("module='SIGNAL_PRESENCE'  and parmname='Presence'");
            int i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProSignal_Presence proInvestigation = new ProSignal_Presence();
                proInvestigation.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                proInvestigation.Signal.Limited = DataOpr.ToUint32(proLimitedDr[0]["defvalue"], 0);
                proInvestigation.Signal.Presence = DataOpr.ToUint32(proPresenceDr[0]["defvalue"], 0);
                investigationList.Add(dr["channel"].ToString(), proInvestigation);
                i++;
            }

            return investigationList;
        }

        /// <summary>
        /// Phantom power per channel: Line comes from the InputSrc default, Power from the 48V
        /// default, and SensitivityLevel is set to 0 for every channel.
        /// </summary>
        private static Dictionary<string, ProPhantomPower> InitInputPower(DataTable mdDt, DataTable defVarDt)
        {
            Dictionary<string, ProPhantomPower> inputPowerList=new Dictionary<string, ProPhantomPower>();

           

            DataRow[] mdDr = mdDt.Select("module='InputPower'");
            DataRow[] proInputSrcDr = defVarDt.Select("module='InputPower' and parmname='InputSrc'");
            DataRow[] proPowerDr = defVarDt.Select("module='InputPower'  and parmname='48V'");
            int i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProPhantomPower proInputPower = new ProPhantomPower();
                proInputPower.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                proInputPower.PhantomPower.Line = Convert.ToByte(proInputSrcDr[0]["defvalue"].ToString());
                proInputPower.PhantomPower.SensitivityLevel =0;
                proInputPower.PhantomPower.Power = Convert.ToByte(proPowerDr[0]["defvalue"].ToString());
                inputPowerList.Add(dr["channel"].ToString(), proInputPower);
                i++;
            }

            return inputPowerList;
        }


        /// <summary>
        /// 初始化增益对象
        /// </summary>
        /// <param name="mdDt"></param>
        /// <param name="defVarDt"></param>
        /// <returns></returns>
        private static ProGain InlitMainGain(DataTable mdDt, DataTable defVarDt)
        {
            // Single main gain from the first MAIN_GAIN row, with no empty check. Its defaults
            // always come from the chntype 'In' rows.
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

           
            DataRow[] mdDr = mdDt.Select("module='MAIN_GAIN'");
            ProGain devGain = new ProGain();//增益对象
            //增益名称
            string gname = "In";
            devGain.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());
            string str = "module='MAIN_GAIN' and chntype='"+gname+"'";
            //增益
            DataRow[] muteDr = defVarDt.Select(str + " and parmname='Mute'");
            devGain.Gain.Mute = Convert.ToByte(muteDr[0]["defvalue"].ToString());
            DataRow[] phaseDr = defVarDt.Select(str + " and parmname='Phase'");
            devGain.Gain.Phase = Convert.ToByte(phaseDr[0]["defvalue"].ToString());
            DataRow[] gainDr = defVarDt.Select(str + " and parmname='Gain'");
            devGain.Gain.Value = (float)Convert.ToDecimal(gainDr[0]["defvalue"].ToString(), cultureInfo);

            return devGain;
        }

        /// <summary>
        /// Input mode from the first INPUTMODE row, parsed as UInt32; nothing is set when the
        /// module is absent.
        /// </summary>
        private static ProInputMode_460 InlitInputMode(DataTable mdDt, DataTable defVarDt)
        {
            ProInputMode_460 proInputModeDr = new ProInputMode_460();
            DataRow[] mdDr = mdDt.Select("module='INPUTMODE'");
            if (mdDr.Length != 0)
            {
                proInputModeDr.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] tmpDr = defVarDt.Select("module='INPUTMODE' and parmname='Mode'");
                proInputModeDr.InputMode_460.Mode = UInt32.Parse(tmpDr[0]["defvalue"].ToString());
            }
            return proInputModeDr;
        }
        /// <summary>
        /// 反馈抑制电平
        /// </summary>
        /// <param name="mdDt"></param>
        /// <param name="defVarDt"></param>
        /// <returns></returns>
        private static Dictionary<string, ProFeedBackLevel> InitFeedBackLevel(DataTable mdDt, DataTable defVarDt)
        {
            // Feedback level per channel from one shared Level default, parsed as a byte.
            Dictionary<string, ProFeedBackLevel> proFeedBackLevel = new Dictionary<string, ProFeedBackLevel>();

            DataRow[] mdDr = mdDt.Select("module='FE_Level'");

            DataRow[] Level = defVarDt.Select("module='FE_Level' and parmname='Level'");
            int i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProFeedBackLevel feedBackLevelPro = new ProFeedBackLevel();
                feedBackLevelPro.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());     //模块索引
                
                feedBackLevelPro.FeedBackLevel.Level = Convert.ToByte(Level[0]["defvalue"].ToString());

                proFeedBackLevel.Add(dr["channel"].ToString(), feedBackLevelPro);
                i++;
            }

            return proFeedBackLevel;
        }
        /// <summary>
        /// 反馈抑制器旁路
        /// </summary>
        /// <param name="mdDt"></param>
        /// <param name="defVarDt"></param>
        /// <returns></returns>
        private static Dictionary<string, ProFeedBack> InitFeedBack(DataTable mdDt, DataTable defVarDt)
        {

            // Feedback suppressor per channel: the FEBPS default named Bypass is stored in On_Off
            // for every channel.
            Dictionary<string, ProFeedBack> proFeedBack = new Dictionary<string, ProFeedBack>();

            DataRow[] mdDr = mdDt.Select("module='FEBPS'");
            DataRow[] proFedBackDr = defVarDt.Select("module='FEBPS' and parmname='Bypass'");
            int i = 0;
            foreach (DataRow dr in mdDr)
            {
                ProFeedBack feedBackPro = new ProFeedBack();//反馈抑制返回旁路对象
                feedBackPro.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());//模块索引
                feedBackPro.FeedBack.On_Off = Convert.ToByte(proFedBackDr[0]["defvalue"].ToString());//旁路参数
                proFeedBack.Add(dr["channel"].ToString(), feedBackPro);
                i++;
            }
            return proFeedBack;

        }

        private static ProSwitch InitInSwitch(DataTable mdDt, DataTable defVarDt,string paramName)
        {

            // Selects the one module row whose channel equals paramName; without it, mdDr[0]
            // throws. The switch default comes from the first IN_SWITCH default row whatever its
            // parmname, so all four switches start with the same value.
            DataRow[] mdDr = mdDt.Select("module='IN_SWITCH' AND channel = '" + paramName + "'");
            DataRow[] switchDr = defVarDt.Select("module='IN_SWITCH'");
            ProSwitch proSwitch = new ProSwitch();
            proSwitch.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());
            proSwitch.Switch.SwitchValue = Convert.ToByte(switchDr[0]["defvalue"].ToString());
            return proSwitch;

        }



        //远程输出时延模块
        private static ProRemOut InitREMOUT(DataTable mdDt, DataTable defVarDt)
        {
            // One REM_OUT object from the first module row. The first REM_OUT default row supplies
            // the same delay, parsed with InvariantCulture, to all six remote outputs.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            DataRow[] mdDr = mdDt.Select("module='REM_OUT'");
            ProRemOut proRemOut = new ProRemOut();
            proRemOut.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());    //模块索引
            DataRow[] switchDr = defVarDt.Select("module='REM_OUT'");
            proRemOut.RemOut.remout1DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            proRemOut.RemOut.remout2DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            proRemOut.RemOut.remout3DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            proRemOut.RemOut.remout4DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            proRemOut.RemOut.remout5DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            proRemOut.RemOut.remout6DelayValue = (float)Convert.ToDecimal(switchDr[0]["defvalue"].ToString(), culture); //远程输出时延
            return proRemOut;


        }
        #region 噪声选择
        /// <summary>
        /// Noise source selection from the first NOISE_SOURCE_SELECT row, with its SOURCE default
        /// parsed as UInt32.
        /// </summary>
        private static ProSelect InlitNoiseSource(DataTable mdDt, DataTable defVarDt)
        {
            ProSelect proInSrc = new ProSelect();
            DataRow[] mdDr = mdDt.Select("module='NOISE_SOURCE_SELECT'");
            if (mdDr.Length != 0)
            {
                proInSrc.DevModule.Index = Convert.ToUInt16(mdDr[0]["mdindex"].ToString());

                DataRow[] inSrcDr = defVarDt.Select("module='NOISE_SOURCE_SELECT' and parmname='SOURCE'");
                proInSrc.Select.SelectValue =  UInt32.Parse(inSrcDr[0]["defvalue"].ToString());
            }

            return proInSrc;
        }
        #endregion
       

        /// <summary>
        /// Noise switch per channel. The default is filtered by module only and queried again on
        /// each pass, so every channel gets the value of the first NOISE_SWITC default row.
        /// </summary>
        private static  Dictionary <string ,ProSwitch> InlitNoiseSwitc(DataTable mdDt, DataTable defVarDt)
        {
           Dictionary <string ,ProSwitch > proSwitch = new Dictionary<string, ProSwitch>();
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            DataRow[] mdDr = mdDt.Select("module='NOISE_SWITC'");
            foreach (DataRow dr in mdDr)
            {

                ProSwitch SwitchPro = new ProSwitch();
              
                SwitchPro.DevModule.Index = Convert.ToUInt16(dr["mdindex"].ToString());
                DataRow[] noiseSwitcDr = defVarDt.Select("module='NOISE_SWITC' ");
                SwitchPro.Switch.SwitchValue = Convert.ToUInt32(noiseSwitcDr[0]["defvalue"].ToString());
                proSwitch.Add(dr["channel"].ToString(), SwitchPro);
            }

            return proSwitch;

        }
    }
}

/*
 * Holds the live state of one device in memory. It is grouped into identity and status objects,
 * presets, channel layout, PC-side EQ presets, per-channel modules and whole-device modules.
 * Per-channel modules use one string-keyed dictionary per module kind, where DevPreset and
 * DevArchive keep separate In and Out arrays. Property initializers run before any constructor
 * code, so a new instance has empty collections rather than null ones. Each setter replaces the
 * reference outright, so code holding the old object or collection keeps the old one.
 */
using System.Collections.Generic;

namespace DevOperate
{
    /// <summary>
    /// 一台设备的全部状态（ProjectDt 的 mess 列）。
    /// 构造时建好所有集合和总是存在的对象；按机型才有的单个模块
    /// （G_Gain、MainGain、NoiseMux、AutoMixOut、CameraFunctionSet、CameraStatusRead）由 DevHelper 按模块表赋值，否则为 null。
    /// </summary>
    public class DevMess
    {
        /// <summary>
        /// Defaults to false. The other value-type properties without initializers, such as counts
        /// and preset numbers, likewise start at 0.
        /// </summary>
        public bool Online { get; set; }
        public BaseMode BaseMode { get; set; } = new BaseMode();
        public ProDevInf DevInf { get; set; } = new ProDevInf();
        public ProDevName DevName { get; set; } = new ProDevName();
        public ProFactoryName FactoryName { get; set; } = new ProFactoryName();
        public ProHardwareVer HardwareVer { get; set; } = new ProHardwareVer();
        public ProBaudrate Baudrate { get; set; } = new ProBaudrate();
        public ProTemperature Temperature { get; set; } = new ProTemperature();
        public ProTemperature0 Temperature0 { get; set; } = new ProTemperature0();
        public ProPower Power { get; set; } = new ProPower();
        public ProActiveFlag ActiveFlag { get; set; } = new ProActiveFlag();

        #region 预设
        public PresetInfo PresetInfo { get; set; } = new PresetInfo();
        /// <summary>
        /// Aarhive, ArchiveNames and PresetFlag are created with 32 entries each, so preset numbers
        /// must index 0 to 31. Aarhive entries are null until an archive is stored.
        /// </summary>
        public DevArchive[] Aarhive { get; set; } = new DevArchive[32];
        public string[] ArchiveNames { get; set; } = new string[32];
        public byte[] PresetFlag { get; set; } = new byte[32];
        public uint BootPreset { get; set; }
        public uint CurrentPreset { get; set; }
        /// <summary>
        /// 组帧时读写的预设号（0 = 当前参数）
        /// </summary>
        public byte PresetIndex { get; set; }
        #endregion

        #region 通道
        public int InputNum { get; set; }
        public int OutputNum { get; set; }
        public int InPeqCount { get; set; }
        public int OutPeqCount { get; set; }
        /// <summary>
        /// Starts empty; DevPreset stores the same list as a string array.
        /// </summary>
        public List<string> ModuleList { get; set; } = new List<string>();
        /// <summary>
        /// InputNames and OutputNames keep the two directions apart. ShowPhaseList is a single
        /// dictionary where DevPreset has IShowPhaseList and OShowPhaseList.
        /// </summary>
        public Dictionary<string, string> InputNames { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> OutputNames { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, bool> ShowPhaseList { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, bool> VisiblePointList { get; set; } = new Dictionary<string, bool>();
        #endregion

        #region EQ 预设（PC 端）
        /// <summary>
        /// Each EQ preset entry is a two-dimensional ProPeq array, whereas DevPreset flattens the
        /// input and output sets into ProPeq[,,] fields. EqPresetNames, HpfPreset and LpfPreset are
        /// also keyed by string.
        /// </summary>
        public Dictionary<string, ProPeq[,]> EqPreset { get; set; } = new Dictionary<string, ProPeq[,]>();
        public Dictionary<string, string[]> EqPresetNames { get; set; } = new Dictionary<string, string[]>();
        public Dictionary<string, ProHlpf[]> HpfPreset { get; set; } = new Dictionary<string, ProHlpf[]>();
        public Dictionary<string, ProHlpf[]> LpfPreset { get; set; } = new Dictionary<string, ProHlpf[]>();
        #endregion

        #region 按通道的模块
        /// <summary>
        /// Each per-channel module holds one object per key, except PeqList, which maps each key to
        /// an array of ProPeq.
        /// </summary>
        public Dictionary<string, ProGain> GainList { get; set; } = new Dictionary<string, ProGain>();
        public Dictionary<string, ProPeq[]> PeqList { get; set; } = new Dictionary<string, ProPeq[]>();
        public Dictionary<string, ProHlpf> HpfList { get; set; } = new Dictionary<string, ProHlpf>();
        public Dictionary<string, ProHlpf> LpfList { get; set; } = new Dictionary<string, ProHlpf>();
        public Dictionary<string, ProRmsDrc> CompList { get; set; } = new Dictionary<string, ProRmsDrc>();
        public Dictionary<string, ProRmsDrc> ExtendList { get; set; } = new Dictionary<string, ProRmsDrc>();
        public Dictionary<string, ProRmsDrc> NoiseGateList { get; set; } = new Dictionary<string, ProRmsDrc>();
        public Dictionary<string, ProPeakDrc> ClipList { get; set; } = new Dictionary<string, ProPeakDrc>();
        public Dictionary<string, ProBypass> CompBypassList { get; set; } = new Dictionary<string, ProBypass>();
        public Dictionary<string, ProBypass> ExtendBypassList { get; set; } = new Dictionary<string, ProBypass>();
        public Dictionary<string, ProBypass> ClipBypassList { get; set; } = new Dictionary<string, ProBypass>();
        public Dictionary<string, ProBypass> NgBypassList { get; set; } = new Dictionary<string, ProBypass>();
        public Dictionary<string, ProMixer> MixerList { get; set; } = new Dictionary<string, ProMixer>();
        /// <summary>
        /// Holds ProChanel_Name_Set objects, separate from the plain-string InputNames and
        /// OutputNames.
        /// </summary>
        public Dictionary<string, ProChanel_Name_Set> ChannelNames { get; set; } = new Dictionary<string, ProChanel_Name_Set>();
        public Dictionary<string, ProDelay> DelayList { get; set; } = new Dictionary<string, ProDelay>();
        public Dictionary<string, ProInputMode> InputModeList { get; set; } = new Dictionary<string, ProInputMode>();
        public Dictionary<string, ProInputMode> AudioNoiseList { get; set; } = new Dictionary<string, ProInputMode>();
        /// <summary>
        /// DspVuList, SignalPresence, OutModeList, EqModeList and NoiseSwitchList have no matching
        /// field in DevArchive. DevPreset keeps only the VU values, as InVuList and OutVuList.
        /// </summary>
        public Dictionary<string, ProDspVu> DspVuList { get; set; } = new Dictionary<string, ProDspVu>();
        public Dictionary<string, ProSignal_Presence> SignalPresence { get; set; } = new Dictionary<string, ProSignal_Presence>();
        public Dictionary<string, ProOutMd> OutModeList { get; set; } = new Dictionary<string, ProOutMd>();
        public Dictionary<string, ProEqMode> EqModeList { get; set; } = new Dictionary<string, ProEqMode>();
        public Dictionary<string, ProPhantomPower> PowerList { get; set; } = new Dictionary<string, ProPhantomPower>();
        public Dictionary<string, ProFeedBack> FeedBackList { get; set; } = new Dictionary<string, ProFeedBack>();
        public Dictionary<string, ProFeedBackLevel> FeedBackLevelList { get; set; } = new Dictionary<string, ProFeedBackLevel>();
        public Dictionary<string, ProSwitch> NoiseSwitchList { get; set; } = new Dictionary<string, ProSwitch>();
        public Dictionary<string, ProAutoMix_In_Set> AutoMixInList { get; set; } = new Dictionary<string, ProAutoMix_In_Set>();
        public Dictionary<string, ProCameraChannelSet> CameraChannelSet { get; set; } = new Dictionary<string, ProCameraChannelSet>();
        #endregion

        #region 整机模块
        /// <summary>
        /// G_Gain and MainGain share the type ProGain but are separate properties; DevArchive and
        /// DevPreset carry only G_Gain.
        /// </summary>
        public ProGain G_Gain { get; set; }
        public ProGain MainGain { get; set; }
        public ProInputMode NoiseMux { get; set; }
        /// <summary>
        /// Whole-device modules with initializers are never null on a new instance. InSrcMode
        /// through InputMode_460, and NoiseSource, have no field in DevArchive or DevPreset.
        /// </summary>
        public ProSineWave DevSineWave { get; set; } = new ProSineWave();
        public ProPinkNoise DevPinkNoise { get; set; } = new ProPinkNoise();
        public ProWhiteNoise DevWhiteNoise { get; set; } = new ProWhiteNoise();
        public ProRouteMode RouteMode { get; set; } = new ProRouteMode();
        public ProInSrc InSrcMode { get; set; } = new ProInSrc();
        public ProInSrcMix InSrcMix { get; set; } = new ProInSrcMix();
        public ProHiLevel HiLevelMode { get; set; } = new ProHiLevel();
        public ProAuxMd AuxMode { get; set; } = new ProAuxMd();
        public ProSpdifMd SPDIFMd { get; set; } = new ProSpdifMd();
        public ProInAndMix InAndMix { get; set; } = new ProInAndMix();
        public ProInputMode_460 InputMode_460 { get; set; } = new ProInputMode_460();
        /// <summary>
        /// The four input switches and RemOut also appear in DevArchive, but not in DevPreset.
        /// </summary>
        public ProSwitch In_SwitchIN1_6 { get; set; } = new ProSwitch();
        public ProSwitch In_SwitchIN7_8 { get; set; } = new ProSwitch();
        public ProSwitch In_SwitchAux { get; set; } = new ProSwitch();
        public ProSwitch In_SwitchOptix_Coax { get; set; } = new ProSwitch();
        public ProRemOut RemOut { get; set; } = new ProRemOut();
        public ProSelect NoiseSource { get; set; } = new ProSelect();
        public ProAutoMix_Out_Set AutoMixOut { get; set; }
        public ProCameraFunctionSet CameraFunctionSet { get; set; }
        public ProCameraStatusRead CameraStatusRead { get; set; }
        #endregion
    }
}

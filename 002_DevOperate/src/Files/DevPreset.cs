/*
 * Serializable form of one device inside a project file, in three parts: the values of its device
 * row (identity, address, connection), its state (presets, channel counts and name lists), and its
 * parameters with PC-side EQ presets. The parameter region matches DevArchive's lists, except that
 * it adds InVuList and OutVuList and lacks RemOut and the In_Switch selectors. DevMess keeps the
 * same kinds of data in dictionaries; here everything is held in arrays, split into In and Out.
 */
using System;

namespace DevOperate
{
    /// <summary>
    /// 工程文件中的一台设备
    /// </summary>
    [Serializable]
    public class DevPreset
    {
        #region 设备行
        public string Guid;
        public uint Proid;
        public string CpuId;
        public ushort Addr;
        public uint Addr1;
        public int Xh;
        public string DevName;
        public string FactName;
        public string Unit;
        public string InGains;
        public string OutGains;
        public int[] EqShowNum;
        public string IP;
        public NetDev NetDev;
        public int PortType;
        #endregion

        #region 设备状态
        public BaseMode BaseMode;
        public ProDevInf DevInf;
        public uint BootPreset;
        public uint CurrentPreset;
        /// <summary>
        /// Aarhive, AarhiveNames and PresetFlag correspond to DevMess.Aarhive, ArchiveNames and
        /// PresetFlag, which DevMess creates with 32 entries each.
        /// </summary>
        public byte[] PresetFlag;
        public byte PresetIndex;
        public DevArchive[] Aarhive;
        public string[] AarhiveNames;
        public string[] ModuleList;
        public int InputNum;
        public int OutputNum;
        public int InPeqCount;
        public int OutPeqCount;
        public string[] InChannelList;
        public string[] InNameList;
        public string[] OutChannelList;
        public string[] OutNameList;
        public string[] InputModeNameList;
        public string[] MixerNameList;
        public bool[] IEqCountList;
        public bool[] OEqCountList;
        public bool[] IShowPhaseList;
        public bool[] OShowPhaseList;
        #endregion

        #region 参数
        public ProChanel_Name_Set[] InChannelNameList;
        public ProChanel_Name_Set[] OutChannelNameList;
        public ProGain[] InGainList;
        public ProGain[] OutGainList;
        public ProDelay[] InDelayList;
        public ProDelay[] OutDelayList;
        public ProPeq[,] InPeqList;
        public ProPeq[,] OutPeqList;
        public ProHlpf[] InHpfList;
        public ProHlpf[] InLpfList;
        public ProHlpf[] OutHpfList;
        public ProHlpf[] OutLpfList;
        public ProRmsDrc[] NoiseGateList;
        public ProBypass[] NgBypassList;
        public ProRmsDrc[] ExtendList;
        public ProBypass[] ExtendBypassList;
        public ProRmsDrc[] CompList;
        public ProBypass[] CompBypassList;
        public ProPeakDrc[] ClipList;
        public ProBypass[] ClipBypassList;
        public ProInputMode[] InputModeList;
        public ProInputMode[] AudioNoiseList;
        public ProMixer[] MixerList;
        public ProPhantomPower[] Powerlist;
        public ProFeedBack[] FeedBacklist;
        public ProFeedBackLevel[] FeedBackLevelList;
        public ProAutoMix_In_Set[] AutoMixInList;
        public ProCameraChannelSet[] CameraChannelSetList;
        public ProDspVu[] InVuList;
        public ProDspVu[] OutVuList;
        public ProGain G_Gain;
        public ProInputMode NoiseMux;
        public ProSineWave DevSineWave;
        public ProPinkNoise DevPinkNoise;
        public ProWhiteNoise DevWhiteNoise;
        public ProRouteMode RouteMode;
        public ProAutoMix_Out_Set AutoMixOut;
        public ProCameraFunctionSet CameraFunctionSet;
        public ProCameraStatusRead CameraStatusRead;
        #endregion

        #region PC 端 EQ 预设
        /// <summary>
        /// EQ presets are three-dimensional arrays split into input and output, whereas DevMess
        /// keeps EqPreset as a dictionary of two-dimensional arrays. InEqPresetNames and
        /// OutEqPresetNames are the two-dimensional counterparts of DevMess.EqPresetNames.
        /// </summary>
        public ProPeq[,,] InEqPreset;
        public ProPeq[,,] OutEqPreset;
        /// <summary>
        /// Unlike the EQ arrays, HpfPreset and LpfPreset are not split by direction.
        /// </summary>
        public ProHlpf[,] HpfPreset;
        public ProHlpf[,] LpfPreset;
        public string[,] InEqPresetNames;
        public string[,] OutEqPresetNames;
        #endregion
    }
}

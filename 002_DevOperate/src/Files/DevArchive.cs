/*
 * Holds every parameter of one preset, with one array per module kind and separate input and
 * output lists, followed by single whole-device modules. PresetIndex records which preset the data
 * belongs to. Because the class is [Serializable], runtime serialization covers every field, so
 * each Pro* element type must be serializable too, and renaming or retyping a field changes the
 * stored form.
 */
using System;

namespace DevOperate
{
    /// <summary>
    /// 一个预设的全部参数（按通道顺序存放）
    /// </summary>
    [Serializable]
    public class DevArchive
    {
        public byte PresetIndex;
        public int InPeqCount;
        public string[] InputModeNameList;
        public string[] MixerNameList;

        public ProChanel_Name_Set[] InChannelNameList;
        public ProChanel_Name_Set[] OutChannelNameList;
        public ProGain[] InGainList;
        public ProGain[] OutGainList;
        public ProDelay[] InDelayList;
        public ProDelay[] OutDelayList;
        /// <summary>
        /// These are rectangular two-dimensional arrays, so every first-index entry has the same
        /// second-dimension length; InPeqCount is kept alongside them.
        /// </summary>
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
        public ProPhantomPower[] Powerlist;
        public ProFeedBack[] FeedBacklist;
        public ProFeedBackLevel[] FeedBackLevelList;
        public ProAutoMix_In_Set[] AutoMixInList;
        public ProCameraChannelSet[] CameraChannelSetList;
        public ProMixer[] MixerList;

        /// <summary>
        /// These are single whole-device objects. Unlike DevPreset, this class also carries RemOut
        /// and the four In_Switch selectors.
        /// </summary>
        public ProGain G_Gain;
        public ProInputMode NoiseMux;
        public ProSineWave DevSineWave;
        public ProPinkNoise DevPinkNoise;
        public ProWhiteNoise DevWhiteNoise;
        public ProRouteMode RouteMode;
        public ProAutoMix_Out_Set AutoMixOut;
        public ProCameraFunctionSet CameraFunctionSet;
        public ProCameraStatusRead CameraStatusRead;
        public ProRemOut RemOut;
        public ProSwitch In_SwitchIN1_6;
        public ProSwitch In_SwitchIN7_8;
        public ProSwitch In_SwitchAux;
        public ProSwitch In_SwitchOptix_Coax;
    }
}

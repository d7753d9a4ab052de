/*
 * Declares the audio-module parameter types and their frame wrappers. Each wrapper class puts a
 * DevModule header first and one parameter object after it, in property order. Many of the types
 * derive from ProParam, whose Clone makes an independent copy through ProHelper.DeepClone. Gain,
 * Peq, Hlpf, RmsDrc, PeakDrc, Bypass and Delay also expose CompareAndLinkObj, which passes this
 * object, an earlier copy of it and a linked object to ProHelper.CompareAndLink. That call shifts
 * float properties by their change and overwrites the others, so old must be a copy taken before
 * the edit; passing the same instance as this finds no change.
 */
using System;
using System.Runtime.InteropServices;

namespace DevOperate
{
    // 音频模块参数：属性顺序即帧内布局（数据域 = DevModule + 参数）

    /// <summary>
    /// 模块号（帧数据域：首字为预设号/回复状态，随后模块号）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class DevModule
    {
        /// <summary>
        /// In sequential layout the uint and the two ushorts pack into 8 bytes with no padding:
        /// PresetNo at offset 0, Index at 4 and Reserve at 6.
        /// </summary>
        public uint PresetNo { get; set; }
        public ushort Index { get; set; }
        public ushort Reserve { get; set; }
    }

    /// <summary>
    /// 增益
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Gain : ProParam
    {
        public byte Mute { get; set; }
        public byte Phase { get; set; }
        public float Value { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(Gain old, Gain target, string param)
        {
            // Pass "Value", "Mute" or "Phase" to link one property, or any other text to link all
            // three. Example: old.Value -10 and this.Value -6 turn a target.Value of 0 into 4,
            // while a Mute change from 0 to 1 sets target.Mute to 1 whatever it held.
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 参量均衡一段
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Peq : ProParam
    {
        public byte Bypass { get; set; }
        public uint Fc { get; set; }
        public float Gain { get; set; }
        public float Q { get; set; }
        public byte Type { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(Peq old, Peq target, string param)
        {
            // Gain and Q are floats and move by their change: Q going from 1.0 to 1.4 turns a
            // target Q of 2.0 into 2.4. Fc is a uint, so like Bypass and Type it is overwritten
            // rather than offset.
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 高/低通滤波器
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Hlpf : ProParam
    {
        public byte Bypass { get; set; }
        public uint Fc { get; set; }
        public byte Type { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(Hlpf old, Hlpf target, string param)
        {
            // No property here is a float, so every changed property, Fc included, is copied to
            // target as is.
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 压缩器/扩展器/噪声门
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class RmsDrc : ProParam
    {
        public uint Attack { get; set; }
        public uint Hold { get; set; }
        public uint Knee { get; set; }
        public uint Release { get; set; }
        public float Ratio { get; set; }
        public float Thrd { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(RmsDrc old, RmsDrc target, string param)
        {
            // Ratio and Thrd shift by their change, while Attack, Hold, Knee and Release are
            // copied. Example: Thrd going from -20 to -24 moves a target Thrd of -18 to -22.
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 峰值限幅器
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class PeakDrc : ProParam
    {
        public uint Hold { get; set; }
        public uint Knee { get; set; }
        public uint Release { get; set; }
        public float Ratio { get; set; }
        public float Thrd { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(PeakDrc old, PeakDrc target, string param)
        {
            // As with RmsDrc, Ratio and Thrd are offset and the three uint times are copied.
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 旁路
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Bypass : ProParam
    {
        public uint BpValue { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(Bypass old, Bypass target)
        {
            // The empty name makes CompareAndLink consider every property, so BpValue is copied
            // whenever it differs from old.
            ProHelper.CompareAndLink(this, old, target, "");
        }
    }

    /// <summary>
    /// 矩阵混音点
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Mixer : ProParam
    {
        /// <summary>
        /// Mixer inherits Clone from ProParam but has no link method.
        /// </summary>
        public float Gain { get; set; }
        public byte Mute { get; set; }
        public byte Phase { get; set; }
    }

    /// <summary>
    /// 自动混音输入
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class AutoMix_In_Set : ProParam
    {
        public byte Mute { get; set; }
        public byte Auto { get; set; }
        public ushort Priority { get; set; }
        public float Pre_Gain { get; set; }
    }

    /// <summary>
    /// 自动混音输出
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class AutoMix_Out_Set
    {
        /// <summary>
        /// AutoMix_Out_Set is not a ProParam and has no Clone, but cloning its ProAutoMix_Out_Set
        /// wrapper still copies it, because DeepClone walks fields of any type.
        /// </summary>
        public uint ResponseTime { get; set; }
        public float Out_Gain { get; set; }
        public float Slope { get; set; }
    }

    /// <summary>
    /// 延时
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Delay : ProParam
    {
        public byte Bypass { get; set; }
        /// <summary>
        /// Time is a float, so linking adds the change to target's own Time instead of copying it:
        /// 2.0 to 2.5 turns 10.0 into 10.5. Bypass is copied.
        /// </summary>
        public float Time { get; set; }

        /// <summary>
        /// 把本对象相对 old 的改变带到联动设备的 target
        /// </summary>
        public void CompareAndLinkObj(Delay old, Delay target, string param)
        {
            ProHelper.CompareAndLink(this, old, target, param);
        }
    }

    /// <summary>
    /// 电平表
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class DspVu
    {
        public float Level { get; set; }
        public uint Limited { get; set; }
    }

    /// <summary>
    /// 信号指示
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Signal
    {
        public uint Presence { get; set; }
        public uint Limited { get; set; }
    }

    /// <summary>
    /// 输入类型与幻象电源
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class PhantomPower : ProParam
    {
        public ushort Line { get; set; }
        public ushort SensitivityLevel { get; set; }
        public uint Power { get; set; }
    }

    /// <summary>
    /// 反馈抑制开关
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class FeedBack : ProParam
    {
        public uint On_Off { get; set; }
    }

    /// <summary>
    /// 反馈抑制等级
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class FeedBackLevel : ProParam
    {
        public uint Level { get; set; }
    }

    /// <summary>
    /// 扩展板开关
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Switch : ProParam
    {
        public uint SwitchValue { get; set; }
    }

    /// <summary>
    /// 远程输出延时
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class RemOut : ProParam
    {
        /// <summary>
        /// RemOut has Clone but no link method; all six delays are floats.
        /// </summary>
        public float remout1DelayValue { get; set; }
        public float remout2DelayValue { get; set; }
        public float remout3DelayValue { get; set; }
        public float remout4DelayValue { get; set; }
        public float remout5DelayValue { get; set; }
        public float remout6DelayValue { get; set; }
    }

    /// <summary>
    /// 噪声源选择
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Select
    {
        public uint SelectValue { get; set; }
    }

    /// <summary>
    /// 正弦波
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class SineWave : ProParam
    {
        public uint Freq { get; set; }
        public float Gain { get; set; }
        public byte OnOff { get; set; }
    }

    /// <summary>
    /// 粉红噪声
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class PinkNoise : ProParam
    {
        public float Gain { get; set; }
        public byte OnOff { get; set; }
    }

    /// <summary>
    /// 白噪声
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class WhiteNoise : ProParam
    {
        public float Gain { get; set; }
        public byte OnOff { get; set; }
    }

    /// <summary>
    /// 矩阵模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class RouteMode : ProParam
    {
        public uint Mode { get; set; }
    }

    /// <summary>
    /// 输入源选择
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class InSrcMode
    {
        public byte Mode { get; set; }
    }

    /// <summary>
    /// SPDIF 模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class SpdifMode
    {
        public byte Mode { get; set; }
    }

    /// <summary>
    /// 高电平模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class HiLevelMode
    {
        public uint Mode { get; set; }
    }

    /// <summary>
    /// AUX 模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class AuxMode
    {
        public uint Mode { get; set; }
    }

    /// <summary>
    /// EQ 模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class EqMode
    {
        public uint Mode { get; set; }
    }

    /// <summary>
    /// 输入模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class InputMode_460
    {
        public uint Mode { get; set; }
    }

    /// <summary>
    /// 输入源混音
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class Mix
    {
        public uint Mode { get; set; }
        public float SignalThreshold { get; set; }
        public float MasterDecayGain { get; set; }
        public float DecayTime { get; set; }
    }

    /// <summary>
    /// 混合输入
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class InAndMix
    {
        public byte Mode { get; set; }
        public byte MixAux1 { get; set; }
        public byte MixAux2 { get; set; }
        public byte MixAux3 { get; set; }
        public byte MixDigital { get; set; }
        public byte MixHiLevel { get; set; }
        public byte MixPhone { get; set; }
        public float SignalThreshold { get; set; }
        public float MasterDecayGain { get; set; }
        public float DecayTime { get; set; }
    }

    /// <summary>
    /// 输出模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class OutMode
    {
        public byte Chn { get; set; }
        public byte Site { get; set; }
        public byte Side { get; set; }
        public byte Speaker { get; set; }
    }

    /// <summary>
    /// 摄像跟踪通道
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class CameraChannelSet : ProParam
    {
        public byte Priority { get; set; }
        public byte Protocol { get; set; }
        public byte Preset_Position { get; set; }
        public byte Camera_Address { get; set; }
    }
    /// <summary>
    /// 输入模式
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class InputMode
    {
        public uint Mode { get; set; }

        /// <summary>
        /// InputMode is not a ProParam, so it has its own typed Clone. With only a uint field,
        /// DeepClone returns a plain memberwise copy.
        /// </summary>
        public InputMode Clone()
        {
            return (InputMode)ProHelper.DeepClone(this);
        }
    }

    /// <summary>
    /// 通道名称（8 字节，不足补 '\0'）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class Chanel_Name_Set : ProParam
    {
        /// <summary>
        /// With CharSet.Ansi the 8 chars marshal as 8 bytes; the field: target applies the size to
        /// the backing field.
        /// </summary>
        [field: MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] Name { get; set; } = new char[8];

        /// <summary>
        /// 显示用名称
        /// </summary>
        public string NameText
        {
            // Strips NUL padding, then whitespace, so "Mic 1" plus three NULs reads "Mic 1"; a
            // null array gives "".
            get { return Name == null ? "" : new string(Name).Trim('\0').Trim(); }
        }
    }

    /// <summary>
    /// 摄像跟踪功能，Valid_Channel 每位对应一个通道
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class CameraFunctionSet : ProParam
    {
        public float Thrd { get; set; }
        public uint Attack { get; set; }
        public uint Release { get; set; }
        public byte OnOff { get; set; }
        public byte Valid_Channel { get; set; }

        /// <summary>
        /// Shifts Valid_Channel right by index and keeps bit 0: with Valid_Channel 0b1010,
        /// GetBit(1) is 1 and GetBit(2) is 0. An index from 8 to 31 gives 0.
        /// </summary>
        public byte GetBit(int index)
        {
            return (byte)((Valid_Channel >> index) & 1);
        }

        /// <summary>
        /// 返回第 index 位置为 bit 后的 Valid_Channel
        /// </summary>
        public byte SetBit(int index, byte bit)
        {
            // The result is returned, not stored, so assign it back to Valid_Channel. Example:
            // from 0b1010, SetBit(0, 1) returns 0b1011 and SetBit(3, 0) returns 0b0010. Any
            // nonzero bit sets the bit.
            if (bit == 0) return (byte)(Valid_Channel & ~(1 << index));
            return (byte)(Valid_Channel | (1 << index));
        }
    }

    /// <summary>
    /// 摄像跟踪状态，Act_Channel 每位对应一个通道
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class CameraStatusRead : ProParam
    {
        public byte Act_Channel { get; set; }
        public byte Camera_Position { get; set; }

        public byte GetBit(int index)
        {
            // Same extraction as CameraFunctionSet.GetBit, applied to Act_Channel.
            return (byte)((Act_Channel >> index) & 1);
        }
    }

    // 模块参数包：DevModule + 参数

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProGain : ProParam
    {
        /// <summary>
        /// DevModule is declared first, so its header comes before the Gain values. Clone copies
        /// both nested objects, so editing the copy's Gain leaves this one untouched.
        /// </summary>
        public DevModule DevModule { get; set; } = new DevModule();
        public Gain Gain { get; set; } = new Gain();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPeq : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Peq Peq { get; set; } = new Peq();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProHlpf : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Hlpf Hlpf { get; set; } = new Hlpf();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProRmsDrc : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public RmsDrc RmsDrc { get; set; } = new RmsDrc();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPeakDrc : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public PeakDrc PeakDrc { get; set; } = new PeakDrc();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProBypass : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Bypass Bypass { get; set; } = new Bypass();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProMixer : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Mixer Mixer { get; set; } = new Mixer();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProAutoMix_In_Set : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// The property is named Mixer but holds an AutoMix_In_Set, so code that reaches it by name
        /// must use Mixer.
        /// </summary>
        public AutoMix_In_Set Mixer { get; set; } = new AutoMix_In_Set();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProAutoMix_Out_Set : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// The property is named Mixer here too, although its type is AutoMix_Out_Set.
        /// </summary>
        public AutoMix_Out_Set Mixer { get; set; } = new AutoMix_Out_Set();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProChanel_Name_Set : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Chanel_Name_Set Chanel_Name_Set { get; set; } = new Chanel_Name_Set();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProDelay : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Delay Delay { get; set; } = new Delay();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProInputMode : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// InputMode is not a ProParam, but ProInputMode.Clone still copies it, because DeepClone
        /// walks backing fields whatever their type.
        /// </summary>
        public InputMode InputMode { get; set; } = new InputMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProDspVu
    {
        /// <summary>
        /// ProDspVu does not derive from ProParam, so it has no Clone.
        /// </summary>
        public DevModule DevModule { get; set; } = new DevModule();
        public DspVu DspVu { get; set; } = new DspVu();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProSignal_Presence
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Signal Signal { get; set; } = new Signal();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPhantomPower : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public PhantomPower PhantomPower { get; set; } = new PhantomPower();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProFeedBack : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public FeedBack FeedBack { get; set; } = new FeedBack();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProFeedBackLevel : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public FeedBackLevel FeedBackLevel { get; set; } = new FeedBackLevel();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProSwitch : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Switch Switch { get; set; } = new Switch();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProRemOut : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public RemOut RemOut { get; set; } = new RemOut();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProSelect
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Select Select { get; set; } = new Select();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProSineWave : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public SineWave SineWave { get; set; } = new SineWave();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProPinkNoise : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public PinkNoise PinkNoise { get; set; } = new PinkNoise();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProWhiteNoise : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public WhiteNoise WhiteNoise { get; set; } = new WhiteNoise();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProRouteMode : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// The property is named DevRoute, not after its type RouteMode, so lookups by name must
        /// use DevRoute.
        /// </summary>
        public RouteMode DevRoute { get; set; } = new RouteMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProInSrc
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public InSrcMode InSrcMode { get; set; } = new InSrcMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProSpdifMd
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public SpdifMode SpdifMode { get; set; } = new SpdifMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProHiLevel
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public HiLevelMode HiLevelMode { get; set; } = new HiLevelMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProAuxMd
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public AuxMode AuxMode { get; set; } = new AuxMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProEqMode
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public EqMode EqMode { get; set; } = new EqMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProInputMode_460
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public InputMode_460 InputMode_460 { get; set; } = new InputMode_460();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProInSrcMix
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public Mix Mix { get; set; } = new Mix();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProInAndMix
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public InAndMix InAndMix { get; set; } = new InAndMix();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProOutMd
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public OutMode OutMode { get; set; } = new OutMode();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProCameraChannelSet : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        public CameraChannelSet CameraChannelSet { get; set; } = new CameraChannelSet();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProCameraFunctionSet : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// The property is named CameraFuncSet rather than after its type.
        /// </summary>
        public CameraFunctionSet CameraFuncSet { get; set; } = new CameraFunctionSet();
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public class ProCameraStatusRead : ProParam
    {
        public DevModule DevModule { get; set; } = new DevModule();
        /// <summary>
        /// Clone copies this nested object too, so a copy keeps its Act_Channel and Camera_Position
        /// when the original's values change.
        /// </summary>
        public CameraStatusRead CameraStatusRead { get; set; } = new CameraStatusRead();
    }
}

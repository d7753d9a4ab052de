using System;

namespace DevOperate
{
    /// <summary>
    /// 默认噪声门的输入类型。FrmNGSetting 存 Line / Mic0 / Mic2Beam 三行，
    /// FrmInput 按 Line / Mic1（灵敏度 0）/ Mic2（灵敏度 1）取用：Mic1 即 Mic0 行，Mic2 即 Mic2Beam 行。
    /// </summary>
    [Serializable]
    public enum MicNoiseGateMode
    {
        Line = 0,
        Mic0 = 1,
        Mic1 = Mic0,
        Mic2Beam = 2,
        Mic2 = Mic2Beam,
    }

    /// <summary>
    /// 按输入类型的默认噪声门设置（存于 SystemSet）
    /// </summary>
    [Serializable]
    public class MicNoiseGate
    {
        public MicNoiseGateMode MicMode { get; set; }
        public bool OnSwitch { get; set; }
        public float Thrd { get; set; }
        public uint Attack { get; set; }
    }
}

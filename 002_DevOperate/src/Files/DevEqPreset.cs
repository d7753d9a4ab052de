using System;

namespace DevOperate
{
    /// <summary>
    /// PC 端保存的一条 EQ 预设
    /// </summary>
    [Serializable]
    public class DevEqPreset
    {
        public int Index;
        public uint ProId;
        public string Unit;
        /// <summary>
        /// 1 = 输入，2 = 输出
        /// </summary>
        public int InOrOut;
        public ProPeq[] EqPreset;
        public ProHlpf HpfPreset;
        public ProHlpf LpfPreset;
    }
}

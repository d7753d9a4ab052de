/*
 * Groups DevArchive presets and their names with DevUint, ProId, and the current and boot preset
 * numbers.
 */
using System;

namespace DevOperate
{
    /// <summary>
    /// 出厂预设包（*.Fac）与参数文件（*.Parm）
    /// </summary>
    [Serializable]
    public class DevFactory
    {
        public string DevUint;
        public uint ProId;
        public string[] PresetNames;
        public DevArchive[] Presets;
        public uint CurrentPreset;
        public uint BootPreset;
    }
}

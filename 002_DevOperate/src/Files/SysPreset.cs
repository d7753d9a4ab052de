/*
 * Project file root: the mode, a DevPreset per device, and the NetGroup table.
 */
using System;
using System.Data;

namespace DevOperate
{
    /// <summary>
    /// 工程文件（*.NetPro）
    /// </summary>
    [Serializable]
    public class SysPreset
    {
        public int ProMode;
        public DevPreset[] sPreset;
        public DataTable NetGroup;
    }
}

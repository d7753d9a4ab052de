using System;

namespace DevOperate
{
    /// <summary>
    /// 联动组模式（与 FrmNetLink 模式下拉框的顺序一致：同步、异步）
    /// </summary>
    [Serializable]
    public enum LinkMode
    {
        Sate = 0,
        Ambiguity = 1,
    }
}

using System;

namespace DevOperate
{
    /// <summary>
    /// 联动组模式（与 FrmNetLink 模式下拉框的顺序一致：同步、异步）。
    /// 新建组取 default(LinkMode)、旧工程补 Ambiguity，建组时 DevDataOpr.Copy 只跳过 Sate，
    /// 且"异步主设备"勾选框只在第 0 项可用，故第 0 项（同步）为 Ambiguity。
    /// </summary>
    [Serializable]
    public enum LinkMode
    {
        Ambiguity = 0,
        Sate = 1,
    }
}

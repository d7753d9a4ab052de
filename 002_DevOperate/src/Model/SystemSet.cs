/*
 * User settings held as one serializable object. CSysMess.SystemSet keeps the live instance, and
 * assigning CSysMess.SysLang also writes SysLang here.
 */
using System;
using System.Collections.Generic;

namespace DevOperate
{
    /// <summary>
    /// 系统设置（SystemSet.dat）
    /// </summary>
    [Serializable]
    public class SystemSet
    {
        /// <summary>
        /// AppLanguage is an int kept beside the string SysLang; CSysMess writes only SysLang.
        /// </summary>
        public int AppLanguage { get; set; }
        public string SysLang { get; set; }
        public bool AutoSave { get; set; }
        public bool AutoScanDevice { get; set; }
        public bool OpenLastFile { get; set; }
        public string NetSavePath { get; set; }
        public int PersonalColor { get; set; }
        public int NetWorkColor { get; set; }
        /// <summary>
        /// 连接方式，取值见 CSysMess.Prototype
        /// </summary>
        public int PortType { get; set; }
        public string Port { get; set; }
        public int BaudRate { get; set; }
        public string IPAddress { get; set; }
        public int IPPortNo { get; set; }
        /// <summary>
        /// Has no initializer, so MicNG is null until a list is assigned.
        /// </summary>
        public List<MicNoiseGate> MicNG { get; set; }
    }
}

/*
 * Central static state shared across the application: the project and group tables, the live
 * SystemSet, connection and save flags, the UI language and the current device. Two setters keep
 * derived state in step and announce each change through an event. As a result, views subscribed
 * to CurLanguageChanged or CurDeviceChanged read the same values.
 */
using System;
using System.Data;

namespace DevOperate
{
    /// <summary>
    /// 全局状态：工程表、当前设备、设置和标志（机型数据表见 CSysMess 的另一部分）
    /// </summary>
    public static partial class CSysMess
    {
        /// <summary>
        /// 连接方式（SystemSet.PortType 与 ProjectDt 的 PortType 列）
        /// </summary>
        public static class Prototype
        {
            public const int COM = 0;
            public const int USB = 2;
            public const int UDP = 3;
            public const int TCP = 5;
        }

        /// <summary>
        /// 当前设备改变：guid、设备行、设备状态
        /// </summary>
        public static event Action<string, DataRow, DevMess> CurDeviceChanged;
        public static event Action CurLanguageChanged;

        /// <summary>
        /// 日志文件（LogHelper 的第一个参数）
        /// </summary>
        public static string DBConnecting = "";

        public static DataTable ProjectDt;
        public static DataTable GroupDt;
        public static SystemSet SystemSet = new SystemSet();

        public static bool IsNetEdition;
        public static bool Offline;
        public static bool IsEditAddr;
        public static bool IsAddNew;
        public static bool IsConnecting;
        public static bool Connected;
        public static bool Saved;

        public static int ProMode;
        public static string Port = "";
        public static int BaudRate = 115200;
        public static int EqPresetCount = 10;
        public static string SavePath = "";
        public static string Ver = "";
        public static string VerDate = "";

        private static string _sysLang = "L001";
        /// <summary>
        /// 界面语言（L001/L002/L003），同时记入 SystemSet，改变时通知各界面
        /// </summary>
        public static string SysLang
        {
            get { return _sysLang; }
            set
            {
                // The value is stored both here and in SystemSet so the saved settings follow the
                // language. The event fires on every assignment, even when the value is unchanged.
                _sysLang = value;
                SystemSet.SysLang = value;
                if (CurLanguageChanged != null) CurLanguageChanged();
            }
        }

        public static DevMess CurMess { get; private set; }
        public static DevInterface CurInterface { get; private set; }

        private static DataRow _curDevRow;
        /// <summary>
        /// 当前设备：同时更新 CurMess、CurInterface 并触发 CurDeviceChanged
        /// </summary>
        public static DataRow CurDevRow
        {
            get { return _curDevRow; }
            set
            {
                _curDevRow = value;
                // The mess column must hold a DevMess; any other value gives a null CurMess rather
                // than an exception.
                CurMess = value == null ? null : value["mess"] as DevMess;
                // The reset comes first, so a null row, or a row whose proid is not in
                // ProInterface, leaves None. For a row with proid 2, LoadTables has mapped the key
                // "2" to DF45120.
                CurInterface = DevInterface.None;
                if (value != null && ProInterface != null && ProInterface.ContainsKey(value["proid"].ToString()))
                    CurInterface = ProInterface[value["proid"].ToString()];
                // The event is raised only after CurMess and CurInterface are updated, so handlers
                // can read them. Clearing the row passes null for all three arguments.
                if (CurDeviceChanged != null)
                    CurDeviceChanged(value == null ? null : value["guid"].ToString(), value, CurMess);
            }
        }
    }
}

/*
 * Keeps two static settings, the primary and secondary network interface indexes. They are stored
 * as key=value lines in DanteConfig.ini in the program directory. LoadConfig and SaveConfig move
 * them between that file and the properties. GetNetworkInterface supplies the list those indexes
 * are chosen from, keyed the same way. Device calls are plain native declarations, and
 * StartListener is wrapped so the library always gets the delegate held in a static field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using AppHelper;
using DevOperate;

namespace WpfApp.Operation
{
    /// <summary>
    /// Dante 网络：搜索用的两块网卡（主/副，按 IPv4 接口号）及其保存，设备网络参数的读写。
    /// 设备调用经 Dante_API.dll（原生库，需在 Windows 上放在程序目录）：
    /// StartListener 登记回调，GetInformation 请求设备网络参数，收到后库回调 DanteCallbackEvnet，
    /// 再用 GetMAC/GetIP/... 取回。
    /// </summary>
    public static class DanteOpr
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void DanteCallback();

        /// <summary>
        /// The native declaration is private, and the public overload below supplies the static
        /// delegate.
        /// </summary>
        [DllImport("Dante_API.dll", EntryPoint = "StartListener")]
        private static extern void StartListener(string deviceName, DanteCallback callback);

        [DllImport("Dante_API.dll")]
        public static extern void StopListener();

        [DllImport("Dante_API.dll")]
        public static extern void GetInformation(string deviceName);

        [DllImport("Dante_API.dll")]
        public static extern void SetDHCP(string deviceName, bool dhcp);

        [DllImport("Dante_API.dll")]
        public static extern void SetInformation(string deviceName, string ip, string mask, string dns, string gateway);

        [DllImport("Dante_API.dll")]
        public static extern void SysReset(string deviceName);

        [DllImport("Dante_API.dll")]
        public static extern string GetMAC();

        [DllImport("Dante_API.dll")]
        public static extern string GetIP();

        [DllImport("Dante_API.dll")]
        public static extern string GetDNS();

        [DllImport("Dante_API.dll")]
        public static extern string GetGateway();

        [DllImport("Dante_API.dll")]
        public static extern string GetMask();

        [DllImport("Dante_API.dll")]
        public static extern bool GetStatic();

        /// <summary>
        /// 设备网络参数已收到
        /// </summary>
        public static event Action DanteCallbackEvnet;

        /// <summary>
        /// 主网卡（0 = 未选）
        /// </summary>
        public static uint NetworkInterfaceIndex0 { get; set; }
        /// <summary>
        /// 副网卡（0 = 无）
        /// </summary>
        public static uint NetworkInterfaceIndex1 { get; set; }

        /// <summary>
        /// 回调保存在静态字段里，原生库调用期间不被回收
        /// </summary>
        private static readonly DanteCallback callback = OnDanteCallback;

        private static string ConfigPath
        {
            // The path is built from the executable's directory, so the file sits next to the
            // program.
            get { return System.Windows.Forms.Application.StartupPath + @"\DanteConfig.ini"; }
        }

        /// <summary>
        /// 开始接收设备的回复
        /// </summary>
        public static void StartListener(string deviceName)
        {
            StartListener(deviceName, callback);
        }

        private static void OnDanteCallback()
        {
            // Handlers run on whatever thread the native library calls back on, because this
            // method does not switch threads.
            if (DanteCallbackEvnet != null) DanteCallbackEvnet();
        }

        /// <summary>
        /// 可选网卡：首项为 "无"（0, null），其后为本机支持 IPv4 的网卡（键为 IPv4 接口号）
        /// </summary>
        public static IEnumerable<KeyValuePair<uint, NetworkInterface>> GetNetworkInterface()
        {
            List<KeyValuePair<uint, NetworkInterface>> list = new List<KeyValuePair<uint, NetworkInterface>>();
            // The 0 entry lets a user choose "none", which matches the 0 meaning "not selected" in
            // the two index properties.
            list.Add(new KeyValuePair<uint, NetworkInterface>(0, null));
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback and tunnel adapters are left out of the list.
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;
                if (!ni.Supports(NetworkInterfaceComponent.IPv4)) continue;
                IPv4InterfaceProperties p = ni.GetIPProperties().GetIPv4Properties();
                if (p == null) continue;
                // The key is the IPv4 interface index, which is the value saved in the
                // configuration file.
                list.Add(new KeyValuePair<uint, NetworkInterface>((uint)p.Index, ni));
            }
            return list;
        }

        /// <summary>
        /// 读取保存的网卡（没有配置文件时为 0）
        /// </summary>
        public static void LoadConfig()
        {
            // Both indexes are reset first, so a missing file or missing keys leave them at 0.
            NetworkInterfaceIndex0 = 0;
            NetworkInterfaceIndex1 = 0;
            try
            {
                if (!File.Exists(ConfigPath)) return;
                foreach (string line in File.ReadAllLines(ConfigPath))
                {
                    // Splitting on '=' and requiring exactly two parts skips lines with no '=' or
                    // with more than one. If a key appears twice, the later line wins.
                    string[] kv = line.Split('=');
                    if (kv.Length != 2) continue;
                    // The value is parsed with 0 as the fallback.
                    if (kv[0].Trim() == "NetworkInterfaceIndex0") NetworkInterfaceIndex0 = DataOpr.ToUint32(kv[1].Trim(), 0);
                    if (kv[0].Trim() == "NetworkInterfaceIndex1") NetworkInterfaceIndex1 = DataOpr.ToUint32(kv[1].Trim(), 0);
                }
            }
            catch (Exception e)
            {
                // Read errors are logged and not thrown, and the indexes keep whatever values were
                // set before the error.
                LogHelper.WriteLog(CSysMess.DBConnecting, e);
            }
        }

        /// <summary>
        /// 保存选择的网卡
        /// </summary>
        public static void SaveConfig()
        {
            try
            {
                // The file is overwritten with both keys each time.
                File.WriteAllLines(ConfigPath, new string[] {
                    "NetworkInterfaceIndex0=" + NetworkInterfaceIndex0,
                    "NetworkInterfaceIndex1=" + NetworkInterfaceIndex1 });
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, e);
            }
        }
    }
}

/*
 * Turns project-table device rows and marshalled parameter objects into checksummed protocol
 * frames, then queues them per device guid in the send list of the transport the device uses.
 * BuildFrame serializes the object, patches the preset number into module requests and calls
 * Build. EnqueueDevFrame then picks the USB, UDP, TCP or serial dictionary through GetPortType and
 * GetFrameList. The link helpers parse channel and group settings to find which channels or
 * devices one parameter change should also reach.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace DevOperate
{
    /// <summary>
    /// 组帧并放入设备所用通讯方式的发送队列。
    /// 帧格式：帧头(4) 产品号(4) [网络版地址(4)] 485地址(2) 功能码(2) 数据字数(4) 数据(4*n) 校验(4)，小端。
    /// 校验 = -(数据字数 + 各数据字之和)。TCP 帧头 0x5A1AA1A5，其它 0x5A5AA5A5。
    /// 带 bool 参数的调用形式也入队；调用方传入的 bool 在现有代码中看不出含义，组帧和入队不受其影响。
    /// </summary>
    public static class FrameBuild
    {
        /// <summary>
        /// Build uses NetHead only when the port type is TCP; every other transport, including USB
        /// and UDP, gets ComHead.
        /// </summary>
        private const uint ComHead = 0x5A5AA5A5;
        private const uint NetHead = 0x5A1AA1A5;
        /// <summary>
        /// 广播地址
        /// </summary>
        private const ushort BroadcastAddr = 0xFFFF;

        #region 组帧
        /// <summary>
        /// 按设备行组帧（不入队）
        /// </summary>
        public static DataFrame BuildFrame(DataRow dr, object pro, CFunIndex funIndex)
        {
            // A row whose mess cell holds no DevMess skips the preset patch, so module data then
            // goes out with the object's own first word.
            DevMess mess = dr["mess"] as DevMess;
            byte[] data = RawSerialize(pro);
            //模块参数：首字为要读写的预设号
            if (mess != null && data.Length >= 4 && pro.GetType().GetProperty("DevModule") != null)
            {
                // Only the serialized copy is overwritten; the parameter object keeps its own
                // first field.
                Array.Copy(BitConverter.GetBytes((uint)mess.PresetIndex), 0, data, 0, 4);
            }
            // Missing or unparsable proid, addr1 or addr cells become 0. addr is narrowed to
            // ushort, keeping only the low 16 bits, so 65537 becomes 1.
            return Build(GetPortType(dr), DataOpr.ToUint32(dr["proid"], 0), DataOpr.ToUint32(dr["addr1"], 0),
                         (ushort)DataOpr.ToUint32(dr["addr"], 0), funIndex, data);
        }

        /// <summary>
        /// 组帧并放入发送队列
        /// </summary>
        public static DataFrame BuildFrame(DataRow dr, object pro, CFunIndex funIndex, bool flag)
        {
            DataFrame frame = BuildFrame(dr, pro, funIndex);
            // The row's guid is the queue key, the same key that GetPortType(string) looks up in
            // ProjectDt.
            EnqueueDevFrame(dr["guid"].ToString(), frame, flag);
            return frame;
        }

        /// <summary>
        /// 写一个模块的参数
        /// </summary>
        public static void UpdateAm(DataRow dr, object pro, bool flag = false)
        {
            BuildFrame(dr, pro, CFunIndex.PropertyTotal, flag);
        }

        /// <summary>
        /// 读电平表（回复按模块表 VU 行依次给出各通道电平）
        /// </summary>
        public static void BuildVuFrame(DataRow dr)
        {
            DevMess mess = dr["mess"] as DevMess;
            // Nothing is sent for a row without DevMess or without VU modules. Only the first
            // entry of DspVuList.Values is sent.
            if (mess == null || mess.DspVuList.Count == 0) return;
            BuildFrame(dr, mess.DspVuList.Values.First(), CFunIndex.PL_FUN_AM_GET, false);
        }

        /// <summary>
        /// 在线检测帧（由调用方入队）
        /// </summary>
        public static DataFrame OnlineTest(DataRow dr)
        {
            // A null object serializes to zero bytes, which Build pads to one zero word. The frame
            // is returned unqueued.
            return BuildFrame(dr, null, CFunIndex.PL_FUN_LINK_STATUS_GET);
        }

        /// <summary>
        /// 广播查询设备信息（搜索设备），放入 key 的队列
        /// </summary>
        public static void Broadcast(string key, bool flag = false)
        {
            // key may be a new guid with no project row; GetPortType then falls back to
            // SystemSet.PortType to pick the header and queue.
            DataFrame frame = Build(GetPortType(key), 0, 0, BroadcastAddr, CFunIndex.PL_FUN_DEV_INFO_GET, new byte[0]);
            EnqueueDevFrame(key, frame, flag);
        }

        /// <summary>
        /// 按地址查询一台离线设备的信息
        /// </summary>
        public static void Broadcast(DataRow dr, uint devNo, ushort addr)
        {
            // devNo fills the network address field, which Build writes only in the net edition;
            // otherwise only addr identifies the device.
            DataFrame frame = Build(GetPortType(dr), DataOpr.ToUint32(dr["proid"], 0), devNo, addr, CFunIndex.PL_FUN_DEV_INFO_GET, new byte[0]);
            EnqueueDevFrame(dr["guid"].ToString(), frame);
        }

        /// <summary>
        /// 广播唤醒所有设备（SystemActive = 1），搜索前后各发一次
        /// </summary>
        public static void Dormancy(string key)
        {
            ProDormancy dormancy = new ProDormancy();
            dormancy.SystemActive = 1;
            // Uses the same broadcast addressing as Broadcast(string) and is queued under key, so
            // it follows that key's transport.
            DataFrame frame = Build(GetPortType(key), 0, 0, BroadcastAddr, CFunIndex.SET_VD_DORMANCY, RawSerialize(dormancy));
            EnqueueDevFrame(key, frame);
        }

        /// <summary>
        /// ProEQBypass gets the preset patch only if its type has a DevModule property.
        /// </summary>
        public static void SetEQBypass(DataRow dr, ProEQBypass bypass)
        {
            BuildFrame(dr, bypass, CFunIndex.PL_FUN_EQ_BYPASS_SET, false);
        }

        public static void SetEQNotBypass(DataRow dr, ProEQBypass bypass)
        {
            BuildFrame(dr, bypass, CFunIndex.PL_FUN_EQ_NOT_BYPASS_SET, false);
        }

        private static DataFrame Build(int portType, uint proId, uint addr1, ushort addr, CFunIndex funIndex, byte[] data)
        {
            // The network address field exists only in the net edition and shifts every later
            // field by 4 bytes.
            int n = CSysMess.IsNetEdition ? 4 : 0;
            // Data is counted in 4-byte words, rounded up, with at least one word: 0 bytes gives 1
            // word, 5 bytes gives 2, 8 bytes gives 2.
            int len = Math.Max(1, (data.Length + 3) / 4);
            // Frame size is the 16 fixed header bytes, the optional 4, the data words and a 4-byte
            // checksum. 6 data bytes outside the net edition give 16 + 0 + 8 + 4 = 28.
            byte[] frame = new byte[16 + n + 4 * len + 4];
            // BitConverter writes in host byte order, so the fields come out little-endian on a
            // little-endian machine.
            Array.Copy(BitConverter.GetBytes(portType == CSysMess.Prototype.TCP ? NetHead : ComHead), 0, frame, 0, 4);
            Array.Copy(BitConverter.GetBytes(proId), 0, frame, 4, 4);
            if (n == 4)
            {
                Array.Copy(BitConverter.GetBytes(addr1), 0, frame, 8, 4);
            }
            Array.Copy(BitConverter.GetBytes(addr), 0, frame, 8 + n, 2);
            Array.Copy(BitConverter.GetBytes((ushort)funIndex), 0, frame, 10 + n, 2);
            Array.Copy(BitConverter.GetBytes((uint)len), 0, frame, 12 + n, 4);
            // Padding after the data stays zero from the array allocation, so it adds nothing to
            // the checksum.
            Array.Copy(data, 0, frame, 16 + n, data.Length);
            //校验和：数据字数加各数据字，取补码
            uint sum = (uint)len;
            // uint addition wraps modulo 2^32 in an unchecked context. With len 1 and a single
            // data word 5, sum is 6.
            for (int i = 0; i < len; i++)
            {
                sum += BitConverter.ToUInt32(frame, 16 + n + 4 * i);
            }
            // ~sum + 1 is the two's complement, so len plus the data words plus the checksum total
            // 0 mod 2^32. For sum 6 the checksum is 0xFFFFFFFA.
            Array.Copy(BitConverter.GetBytes(~sum + 1), 0, frame, 16 + n + 4 * len, 4);

            DataFrame df = new DataFrame();
            df.Data = frame;
            df.Offset = 0;
            df.Size = frame.Length;
            return df;
        }

        /// <summary>
        /// 参数对象按内存布局转为字节
        /// </summary>
        private static byte[] RawSerialize(object pro)
        {
            if (pro == null) return new byte[0];
            // Marshal.SizeOf needs a type with sequential or explicit layout. The frame body is
            // that marshalled layout, padding included.
            int size = Marshal.SizeOf(pro.GetType());
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Copying the zeroed array in first clears the unmanaged buffer, so bytes that
                // StructureToPtr leaves untouched are sent as 0.
                Marshal.Copy(bytes, 0, buffer, size);
                // fDeleteOld is false because the freshly allocated buffer holds no earlier
                // structure whose contents need freeing.
                Marshal.StructureToPtr(pro, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }
        #endregion

        #region 发送队列
        /// <summary>
        /// 放入设备所用通讯方式的发送队列
        /// </summary>
        public static void EnqueueDevFrame(string key, DataFrame frame, bool flag = false)
        {
            // The transport is looked up again from ProjectDt or the system setting, so the queue
            // matches the row's current PortType or NetDev.
            Dictionary<string, Queue<DataFrame>> list = GetFrameList(GetPortType(key));
            // The dictionary object is the lock, which serializes enqueues for every key of one
            // transport. A key's queue is created on first use.
            lock (list)
            {
                if (!list.ContainsKey(key))
                {
                    list[key] = new Queue<DataFrame>();
                }
                list[key].Enqueue(frame);
            }
        }

        /// <summary>
        /// 设备的发送队列所属的通讯方式（0 串口、2 USB、3 UDP、5 TCP），没有队列返回 -1
        /// </summary>
        public static int ContainsKeyForDevFrame(string key)
        {
            // Only the list of the key's current port type is checked. If the port type changed, a
            // queue left in another transport's list gives -1.
            int portType = GetPortType(key);
            if (GetFrameList(portType).ContainsKey(key)) return portType;
            return -1;
        }

        /// <summary>
        /// Any port type other than USB, UDP or TCP, including unknown values, maps to DataSend's
        /// list.
        /// </summary>
        private static Dictionary<string, Queue<DataFrame>> GetFrameList(int portType)
        {
            switch (portType)
            {
                case CSysMess.Prototype.USB:
                    return UsbDataSend.DevFrameList;
                case CSysMess.Prototype.UDP:
                    return UdpSend.DevFrameList;
                case CSysMess.Prototype.TCP:
                    return TcpSend.DevFrameList;
                default:
                    return DataSend.DevFrameList;
            }
        }

        /// <summary>
        /// 设备行的 PortType；没有设备行（搜索用的新 key）时用系统设置的连接方式
        /// </summary>
        private static int GetPortType(string key)
        {
            // With no project table or no matching row, the configured port type decides. That
            // value is 0 when no system settings are loaded.
            if (CSysMess.ProjectDt != null)
            {
                DataRow[] rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
                // Only the first row with this guid is used.
                if (rows.Length > 0) return GetPortType(rows[0]);
            }
            return CSysMess.SystemSet == null ? 0 : CSysMess.SystemSet.PortType;
        }

        private static int GetPortType(DataRow dr)
        {
            // 网络搜索到的 UDP / Dante 模块由 UdpSend 连接（BiultNet），帧走 UDP 队列
            NetDev netDev = dr.Table.Columns.Contains("NetDev") ? dr["NetDev"] as NetDev : null;
            // This check comes before PortType, so a UDP or Dante network module uses the UDP
            // queue whatever its row's PortType says.
            if (netDev != null && (netDev.workType == NetDev.NetWorkType.UDP || netDev.workType == NetDev.NetWorkType.Dante))
                return CSysMess.Prototype.UDP;
            // A blank or whitespace PortType cell falls through to the system setting. Non-numeric
            // text gives 0, which maps to DataSend's list.
            if (dr.Table.Columns.Contains("PortType") && dr["PortType"].ToString().Trim().Length > 0)
                return DataOpr.ToInt32(dr["PortType"]);
            return CSysMess.SystemSet == null ? 0 : CSysMess.SystemSet.PortType;
        }
        #endregion

        #region 联动
        /// <summary>
        /// 与 ch 同组且联动该参数的本机通道（含 ch）。分组在设备行 ingains/outgains：
        /// "通道,通道-组号-模块=参数+参数.模块=参数|..."
        /// </summary>
        public static string[] IsLink(DataRow dr, string ch, string chntype, string module, string param)
        {
            // Without a row, the channel is linked only to itself.
            if (dr == null) return new string[] { ch };
            // chntype "In" reads ingains; any other value reads outgains.
            string links = DataOpr.ToString(dr[chntype == "In" ? "ingains" : "outgains"], "{0}", "");
            foreach (string group in links.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splitting into at most 3 parts keeps later '-' in the parameter part, and the
                // group number in parts[1] is not used. Example: "1,2-0-EQ=Gain+Q" with ch "2",
                // module "EQ" and param "Q" returns {"1","2"}.
                string[] parts = group.Split(new char[] { '-' }, 3);
                if (parts.Length < 3) continue;
                string[] chans = parts[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Channels are compared as exact strings, so " 2" does not match "2". The first
                // matching group wins.
                if (chans.Contains(ch) && IsLinkParam(parts[2], module, param)) return chans;
            }
            return new string[] { ch };
        }

        /// <summary>
        /// 与 dr 同在联动组、且该组联动该参数的设备行（含 dr 本身）。
        /// 联动组在 GroupDt：devProids 为成员 guid，inlinkparas/outlinkparas 为 "模块=参数+参数.模块=参数"
        /// </summary>
        public static DataRow[] IsNetLink(DataRow dr, string chntype, string module, string param)
        {
            List<DataRow> rows = new List<DataRow>();
            // Missing input gives an empty array here, unlike IsLink, which still returns the
            // channel itself.
            if (dr == null || CSysMess.GroupDt == null || CSysMess.ProjectDt == null) return rows.ToArray();
            string guid = dr["guid"].ToString();
            foreach (DataRow grp in CSysMess.GroupDt.Rows)
            {
                // Deleted rows are skipped because reading their columns throws
                // DeletedRowInaccessibleException.
                if (grp.RowState == DataRowState.Deleted) continue;
                string[] guids = DataOpr.ToString(grp["devProids"], "{0}", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (!guids.Contains(guid)) continue;
                string paras = DataOpr.ToString(grp[chntype == "In" ? "inlinkparas" : "outlinkparas"], "{0}", "");
                if (!IsLinkParam(paras, module, param)) continue;
                foreach (string g in guids)
                {
                    // Member guids without a project row are left out. A row shared by several
                    // matching groups is added only once.
                    DataRow[] devs = CSysMess.ProjectDt.Select("guid='" + g + "'");
                    if (devs.Length > 0 && !rows.Contains(devs[0])) rows.Add(devs[0]);
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// 联动参数串中是否有该模块的该参数（param 为空时只看模块）
        /// </summary>
        private static bool IsLinkParam(string paras, string module, string param)
        {
            foreach (string item in paras.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Module and parameter names match case-insensitively. An item without '=' matches
                // only when param is empty.
                string[] kv = item.Split('=');
                if (!string.Equals(kv[0], module, StringComparison.OrdinalIgnoreCase)) continue;
                if (string.IsNullOrEmpty(param)) return true;
                if (kv.Length > 1 && kv[1].Split('+').Any(p => string.Equals(p, param, StringComparison.OrdinalIgnoreCase))) return true;
            }
            return false;
        }

        /// <summary>
        /// 限定在 [min, max] 内
        /// </summary>
        public static double LimitValue(double value, double min, double max)
        {
            // When min exceeds max the result is min, because Max is applied last: value 5 with
            // min 10 and max 0 gives 10.
            return Math.Max(min, Math.Min(max, value));
        }
        #endregion
    }
}

// Device stand-in (see Program.cs): the device itself, its parameters and its answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DevOperate;

namespace DeviceStandIn
{
    /// <summary>
    /// One device of a model: its module parameters (by module index, from the model's module and
    /// default tables, the same the program loads), 32 preset slots, names and version, and the
    /// answer to every request. Reads are answered with the request's function code, writes are
    /// stored and answered with PL_FUN_ACK (DevOperate.CFunIndex).
    /// </summary>
    public class Device
    {
        const float Floor = -70f;
        const float SourceLevel = -20f;

        public NetModule Module;

        readonly object sync = new object();
        readonly uint proId;
        readonly ushort addr;
        readonly ProDevInf inf;
        readonly DevMess mess;
        readonly DataTable md;
        readonly ushort vuIndex;
        readonly ushort presenceIndex;
        Dictionary<ushort, byte[]> current = new Dictionary<ushort, byte[]>();
        readonly Dictionary<ushort, byte[]>[] presets = new Dictionary<ushort, byte[]>[32];
        readonly string[] presetNames = new string[32];
        uint startUp = 1;
        uint currentNo = 1;
        bool dormant;

        public Device(string model, uint cpuId, ushort addr, string name)
        {
            CSysMess.LoadTables();
            DataRow[] rows = CSysMess.DevListDt.Select("devname='" + model + "'");
            if (rows.Length == 0)
                throw new ArgumentException("unknown model " + model);
            proId = (uint)rows[0]["proid"];
            this.addr = addr;
            md = CSysMess.ModuleDt[proId];
            DevHelper.InlitTable();
            DataRow row = CSysMess.ProjectDt.NewRow();
            mess = DevHelper.InlitDevMess(md, CSysMess.DefValueDt[proId], row, CSysMess.ProInterface[proId.ToString()]);
            vuIndex = IndexOf("VU");
            presenceIndex = IndexOf("SIGNAL_PRESENCE");
            foreach (object pro in ModuleObjects(mess))
            {
                ushort index = ((DevModule)pro.GetType().GetProperty("DevModule").GetValue(pro, null)).Index;
                if (index != vuIndex && index != presenceIndex)
                    current[index] = ToBytes(pro);
            }

            inf = new ProDevInf();
            inf.ProId = proId;
            inf.CpuId = cpuId;
            inf.DevAddr = addr;
            inf.DevAddr1 = addr;
            inf.DevVer.Rev1 = 1;
            inf.DevDate = 20261214;
            SetText(mess.DevName.DevName, name);
            SetText(mess.FactoryName.FactoryName, "StandIn");
            SetText(mess.HardwareVer.HardVer, "HW1.0 " + model);
            mess.Baudrate.BaudRate = 115200;
            presets[1] = Copy(current);
            presetNames[1] = "Default";
        }

        public string Name
        {
            get { return mess.DevName.ToString(); }
        }

        /// <summary>Answers one request frame; null when there is nothing to answer.</summary>
        public byte[] Handle(byte[] raw, uint magic)
        {
            Frame req = Frame.Parse(raw);
            if (req == null || (req.DevAddr != addr && req.DevAddr != 0xFFFF))
                return null;
            lock (sync)
            {
                Frame ans = new Frame();
                ans.ProductID = proId;
                ans.DevAddr1 = addr;
                ans.DevAddr = addr;
                ans.Fun = req.Fun;
                ans.Data = Answer(req, ref ans.Fun);
                return ans.Data == null ? null : ans.ToBytes(magic);
            }
        }

        byte[] Answer(Frame req, ref ushort fun)
        {
            byte[] d = req.Data;
            uint err = 0;
            switch ((CFunIndex)req.Fun)
            {
                case CFunIndex.PL_FUN_DEV_INFO_GET:
                    if (dormant && req.DevAddr == 0xFFFF)
                        return null;
                    List<byte> info = ToBytes(inf).ToList();
                    if (Frame.Shift == 0)
                        info.RemoveRange(4, 4);   // DevAddr1 is only sent by the net edition
                    return info.ToArray();
                case CFunIndex.PL_FUN_LINK_STATUS_GET:
                    return new byte[4];
                case CFunIndex.PL_FUN_AM_GET:
                    return ReadModule(d);
                case CFunIndex.PL_FUN_PRESET_INFO_GET:
                    uint valid = 0;
                    for (int i = 0; i < 32; i++)
                        if (presets[i] != null)
                            valid |= 1u << i;
                    return Words(startUp, valid, currentNo);
                case CFunIndex.PL_FUN_GET_PRESET_NAME:
                    ProPresetSave ps = new ProPresetSave();
                    ps.PresetNo = Word(d, 0) % 32;
                    SetText(ps.PresetName, (presetNames[ps.PresetNo] ?? "").PadRight(20));   // names are written space-padded
                    return ToBytes(ps);
                case CFunIndex.PL_FUN_DEVNAME_GET:
                    return ToBytes(mess.DevName);
                case CFunIndex.PL_FUN_FACTORY_NAME_GET:
                    return ToBytes(mess.FactoryName);
                case CFunIndex.PL_FUN_MCU_SET:
                    return ToBytes(mess.HardwareVer);
                case CFunIndex.PL_FUN_BUAD_GET:
                    return ToBytes(mess.Baudrate);
                case CFunIndex.PL_FUN_EXTRA_REMOUT_GET:
                    return ToBytes(mess.RemOut.RemOut);
                case CFunIndex.PL_FUN_EXTRA_CH1_6_GET:
                    return ToBytes(mess.In_SwitchIN1_6.Switch);
                case CFunIndex.PL_FUN_EXTRA_CH7_8_GET:
                    return ToBytes(mess.In_SwitchIN7_8.Switch);
                case CFunIndex.PL_FUN_EXTRA_AUX_GET:
                    return ToBytes(mess.In_SwitchAux.Switch);
                case CFunIndex.PL_FUN_EXTRA_OPTIX_COAX_GET:
                    return ToBytes(mess.In_SwitchOptix_Coax.Switch);

                // writes: stored, then acknowledged
                case CFunIndex.PropertyTotal:
                    err = WriteModule(d);
                    break;
                case CFunIndex.PL_FUN_EQ_BYPASS_SET:
                case CFunIndex.PL_FUN_EQ_NOT_BYPASS_SET:
                    SetEqBypass(d, (CFunIndex)req.Fun == CFunIndex.PL_FUN_EQ_BYPASS_SET ? (byte)1 : (byte)0);
                    break;
                case CFunIndex.SET_VD_DORMANCY:
                    dormant = Word(d, 0) == 0;
                    break;
                case CFunIndex.PresetName:
                    presetNames[Word(d, 0) % 32] = Text(d, 4, 20);
                    break;
                case CFunIndex.PL_FUN_PRESET_WR:
                    // ProPresetCopy (number, flag) or ProPresetSave (number, name): both store the
                    // current parameters in the slot
                    uint slot = Word(d, 0) % 32;
                    presets[slot] = Copy(current);
                    if (d.Length >= 24)
                        presetNames[slot] = Text(d, 4, 20);
                    break;
                case CFunIndex.PL_FUN_PRESET_LOAD:
                    uint load = Word(d, 0) % 32;
                    if (presets[load] == null)
                        err = 1;
                    else
                    {
                        current = Copy(presets[load]);
                        currentNo = load;
                    }
                    break;
                case CFunIndex.BootPreset:
                    startUp = Word(d, 0) % 32;
                    break;
                case CFunIndex.DelPreset:
                    uint mask = Word(d, 0);
                    for (int i = 0; i < 32; i++)
                        if ((mask & (1u << i)) != 0)
                        {
                            presets[i] = null;
                            presetNames[i] = null;
                        }
                    break;
                case CFunIndex.CSetDevName:
                    ObjHelper.RawDeserialize(d, mess.DevName);
                    if (Module != null)
                        Module.Para.DevName = Name;
                    break;
                case CFunIndex.CSetFactoryName:
                    ObjHelper.RawDeserialize(d, mess.FactoryName);
                    break;
                case CFunIndex.PL_FUN_FIRMWARE_START:
                case CFunIndex.PL_FUN_FIRMWARE_DATA:
                case CFunIndex.PL_FUN_FIRMWARE_END:
                    err = Firmware.Receive((CFunIndex)req.Fun, d);
                    break;
            }
            fun = (ushort)CFunIndex.PL_FUN_ACK;
            return Words(err);
        }

        /// <summary>
        /// Module read: [status][index][reserve][parameters] from the current parameters or the
        /// preset named in the request's first word; VU and signal presence are measured.
        /// </summary>
        byte[] ReadModule(byte[] d)
        {
            if (d.Length < 8)
                return null;
            ushort index = BitConverter.ToUInt16(d, 4);
            if (index == vuIndex || index == presenceIndex)
                return Meter(index);
            Dictionary<ushort, byte[]> set = Slot(Word(d, 0));
            byte[] state;
            if (!set.TryGetValue(index, out state))
                return null;
            byte[] ans = (byte[])state.Clone();
            Array.Clear(ans, 0, 4);
            return ans;
        }

        uint WriteModule(byte[] d)
        {
            if (d.Length < 8)
                return 1;
            ushort index = BitConverter.ToUInt16(d, 4);
            Dictionary<ushort, byte[]> set = Slot(Word(d, 0));
            if (!set.ContainsKey(index))
                return 1;
            byte[] state = (byte[])d.Clone();
            Array.Clear(state, 0, 4);
            set[index] = state;
            return 0;
        }

        /// <summary>
        /// EQ bypass (ProEQBypass): bit i of byte 0 / byte 1 sets the Bypass of every PEQ band of
        /// In&lt;i&gt; / Out&lt;i&gt;.
        /// </summary>
        void SetEqBypass(byte[] d, byte val)
        {
            foreach (DataRow r in md.Select("module='PEQ'"))
            {
                string ch = r["channel"].ToString();
                int side = ch.StartsWith("In") ? 0 : 1;
                int bit = int.Parse(ch.Substring(side == 0 ? 2 : 3));
                ProPeq p = Param<ProPeq>(r);
                if (d.Length <= side || (d[side] & (1 << bit)) == 0 || p == null)
                    continue;
                p.Peq.Bypass = val;
                current[Convert.ToUInt16(r["mdindex"])] = ToBytes(p);
            }
        }

        Dictionary<ushort, byte[]> Slot(uint preset)
        {
            return preset != 0 && preset < 32 && presets[preset] != null ? presets[preset] : current;
        }

        /// <summary>
        /// Levels of every VU / SIGNAL_PRESENCE row in table order, 8 bytes each: a source of
        /// SourceLevel dB on each input through its gain and mute, and each output fed by the
        /// loudest routed crosspoint through the mixer gain and the output gain.
        /// </summary>
        byte[] Meter(ushort index)
        {
            List<byte> ans = new List<byte>(new byte[8]);
            ans[4] = (byte)index;
            ans[5] = (byte)(index >> 8);
            foreach (DataRow r in md.Select("mdindex='" + index + "'"))
            {
                float level = Level(r["channel"].ToString());
                uint limited = level >= 0 ? 1u : 0u;
                if (index == vuIndex)
                    ans.AddRange(BitConverter.GetBytes(level));
                else
                    ans.AddRange(BitConverter.GetBytes(level > Floor + 10 ? 1u : 0u));
                ans.AddRange(BitConverter.GetBytes(limited));
            }
            return ans.ToArray();
        }

        float Level(string ch)
        {
            float level = Floor;
            if (ch.StartsWith("In"))
                level = SourceLevel;
            else
                foreach (DataRow r in md.Select("module='MIXER' and channel like '%-" + ch + "'"))
                {
                    ProMixer mix = Param<ProMixer>(r);
                    if (mix != null && mix.Mixer.Mute == 0)
                        level = Math.Max(level, Level(r["channel"].ToString().Split('-')[0]) + mix.Mixer.Gain);
                }
            DataRow[] gain = md.Select("module='GAIN' and channel='" + ch + "'");
            ProGain g = gain.Length == 0 ? null : Param<ProGain>(gain[0]);
            if (g != null)
                level = g.Gain.Mute == 1 ? Floor : level + g.Gain.Value;
            return Math.Max(Floor, Math.Min(20f, level));
        }

        T Param<T>(DataRow r) where T : new()
        {
            byte[] state;
            if (!current.TryGetValue(Convert.ToUInt16(r["mdindex"]), out state))
                return default(T);
            return (T)ObjHelper.RawDeserialize(state, new T());
        }

        ushort IndexOf(string module)
        {
            DataRow[] r = md.Select("module='" + module + "'");
            return r.Length == 0 ? (ushort)0 : Convert.ToUInt16(r[0]["mdindex"]);
        }

        /// <summary>Every module parameter object of a DevMess (those with a DevModule).</summary>
        static IEnumerable<object> ModuleObjects(DevMess dm)
        {
            foreach (PropertyInfo pi in typeof(DevMess).GetProperties())
            {
                object v = pi.GetIndexParameters().Length == 0 ? pi.GetValue(dm, null) : null;
                IDictionary dic = v as IDictionary;
                IEnumerable items = dic != null ? (IEnumerable)dic.Values : new object[] { v };
                foreach (object item in items)
                {
                    IEnumerable list = item is Array ? (IEnumerable)item : new object[] { item };
                    foreach (object o in list)
                        if (o != null && o.GetType().GetProperty("DevModule") != null)
                            yield return o;
                }
            }
        }

        static Dictionary<ushort, byte[]> Copy(Dictionary<ushort, byte[]> set)
        {
            return set.ToDictionary(kv => kv.Key, kv => (byte[])kv.Value.Clone());
        }

        static byte[] ToBytes(object obj)
        {
            int size = Marshal.SizeOf(obj.GetType());
            IntPtr buf = Marshal.AllocHGlobal(size);
            try
            {
                // zeroed first: character arrays are marshalled as C strings
                byte[] b = new byte[size];
                Marshal.Copy(b, 0, buf, size);
                Marshal.StructureToPtr(obj, buf, false);
                Marshal.Copy(buf, b, 0, size);
                return b;
            }
            finally
            {
                Marshal.FreeHGlobal(buf);
            }
        }

        static byte[] Words(params uint[] words)
        {
            return words.SelectMany(w => BitConverter.GetBytes(w)).ToArray();
        }

        static uint Word(byte[] d, int index)
        {
            return d.Length >= index + 4 ? BitConverter.ToUInt32(d, index) : 0;
        }

        static string Text(byte[] d, int index, int len)
        {
            len = Math.Max(0, Math.Min(len, d.Length - index));
            return new string(d.Skip(index).Take(len).Select(b => (char)b).ToArray()).TrimEnd('\0', ' ');
        }

        static void SetText(char[] dest, string text)
        {
            for (int i = 0; i < dest.Length; i++)
                dest[i] = i < text.Length ? text[i] : '\0';
        }
    }
}

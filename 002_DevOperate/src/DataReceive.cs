/*
 * Decodes reply frames from devices, copies their contents into the per-device state held in the
 * shared CSysMess tables, and tells listeners through static events. MReceiveData is the entry
 * point: GetBaseMode reads the header (product id, addresses, function index, module index) and
 * returns a payload offset, then the function index picks a branch. Device-info replies are
 * matched against CSysMess.ProjectDt by cpuid and product id to raise add, online and init events.
 * Every other reply needs a project row whose guid equals the key and is unpacked into that row's
 * DevMess; audio-module replies go through RestoreAudio by module index. When
 * CSysMess.IsNetEdition is set, the header fields after the product id sit 4 bytes later, and
 * MReceiveData, GetBaseMode and RestoreObject each read that flag for every frame.
 */
namespace DevOperate
{ 
    using CDevice;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    /// <summary>
    /// All members are static, so every caller shares the same events and flags.
    /// </summary>
    public class DataReceive
    {
       public static bool LogOperation = false;
    /// <summary>
    /// When true, MReceiveData prints each frame's function index and module index to the console.
    /// </summary>
    private static bool isTesting = false;

        /// <summary>
        /// Raised with the device key once every signal-presence entry in one frame has been read.
        /// </summary>
        public static event Action<string> ReadSignalPresenceEvent;
        public static event Action<string, ProCameraStatusRead> ReadCameraStatusEvent;
        public static event Action<string, ProCameraFunctionSet> ReadCameraSetEvent;
        /// <summary>
        /// Receives the device key, or, for device-info replies, the guid of the matched project
        /// row.
        /// </summary>
        public static event RecEvents OnLineState;
        public static event RecEvents ModAddrEvents;
        /// <summary>
        /// Raised when a device-info reply matches no project row, when there is no project table,
        /// or when a matched row's stored address differs from the reported one.
        /// </summary>
        public static event NewEvents AddDeviceEvents;
        public static event NewEvents InitiEvents;
        /// <summary>
        /// The uint passed to listeners is the ErrType of the ack deserialized from the same frame.
        /// </summary>
        public static event AckEvents RecAckEvents;
        public static event VuEvents DspVuEvents;
        public static event TemperatureEvent RefreshTemperatureEvent;
        public static event ReadNameEvents ReadNameEvent;
        public static event ReadFactoryNameEvents ReadFactoryNameEvent;
        public static event ReadPasswordEvents ReadPasswordEvent;

       /// <summary>
       /// Unlike RestoreObject, this ignores both the edition flag and offset and always takes
       /// bytes 20 to the end. For a 40-byte frame that is bytes 20..39.
       /// </summary>
       private static void RestoreObject0<T>(T obj, byte[] frame, int offset)
        {
            byte[] bytes = new byte[frame.Length - 20];
            Array.Copy(frame, 20, bytes, 0, frame.Length - 20);
            obj = (T)ObjHelper.RawDeserialize(bytes, obj);
        }
       /// <summary>
       /// key identifies the sending device and is matched against the guid column of
       /// CSysMess.ProjectDt. A device-info reply can arrive before the device is in the project,
       /// so it is handled before any project lookup.
       /// </summary>
       public static void MReceiveData(string key, byte[] frame)
        {
              
            ushort mdIndex = 0;
            BaseMode bas = new BaseMode();
            // bas is filled in place. The returned offset is SizeOf(BaseMode)+12, plus 4 in the
            // net edition, and most branches below pass offset - 8.
            int offset = GetBaseMode(bas, ref mdIndex, frame);

            if (isTesting) Console.WriteLine("MReceiveData  FunIndex:{0}  mdIndex:{1}", bas.FunIndex, mdIndex);
            
            if (bas.FunIndex == CFunIndex.PL_FUN_DEV_INFO_GET)
            {
                ProDevInf inf = new ProDevInf();
                // Outside the net edition, four zero bytes are inserted after byte 19.
                // RestoreObject then still slices from byte 16 and drops the last 4 bytes. For a
                // 30-byte frame the padded frame is 34 bytes, and the slice is bytes 16..29: the
                // original bytes 16..25 with zeros inserted at slice positions 4..7.
                if (!CSysMess.IsNetEdition)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ms.Write(frame, 0, 20);
                        ms.Write(new byte[4], 0, 4);
                        ms.Write(frame, 20, frame.Length - 20);

                        frame = ms.ToArray();
                    }
                }
                RestoreObject(inf, frame, offset - 8);
                Console.WriteLine("Receive DEV INFO for " + key);
                var proId = inf.ProId;
                // When the device list has a netProId column, a reported product id that appears
                // there is replaced by that row's proId before the project lookup.
                if (CSysMess.DevListDt.Columns.Contains("netProId"))
                {
                    var row = CSysMess.DevListDt.Select("netProId='" + inf.ProId + "'");
                    if (row.Length != 0)
                        inf.ProId = uint.Parse(row[0]["proId"].ToString());
                }
                if (CSysMess.ProjectDt != null)
                {
                    // Both ids are concatenated into the filter text, and only the first matching
                    // row is used.
                    var rows = CSysMess.ProjectDt.Select("cpuid='" + inf.CpuId.ToString() + "' and proid=" + inf.ProId);
                    if (rows.Length == 0)
                    {
                        if (AddDeviceEvents != null)
                        {
                            AddDeviceEvents(key, bas, inf);
                        }
                    }
                    else
                    {
                        var mess = rows[0]["mess"] as DevMess;
                        ushort addr = (ushort)rows[0]["addr"];
                        // An empty addr1 cell counts as address 0, so it matches devices that
                        // report DevAddr1 of 0.
                        uint addr1 = rows[0]["addr1"].ToString() == "" ? 0 : (uint)rows[0]["addr1"];
                        if (mess.DevInf.ProId == inf.ProId)
                        {
                            if (!CSysMess.Offline)
                            {
                                // A device counts as online only when both stored addresses equal
                                // the reported ones. The row was selected by this cpuid, so the
                                // comparison on the next line yields true.
                                if (addr == inf.DevAddr && addr1 == inf.DevAddr1)
                                {
                                    mess.Online = (rows[0]["cpuid"].ToString() == inf.CpuId.ToString()) ? true : false;
                                }
                                else
                                {
                                    if (AddDeviceEvents != null)
                                    {
                                        AddDeviceEvents(key, bas, inf);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A product id that differs from the stored DevInf marks the device
                            // offline but raises no add event.
                            mess.Online = false;
                        }
                        // Raised for every matched row, whether or not Online changed, with the
                        // row's guid rather than key.
                        if (OnLineState != null)
                        {
                            OnLineState(rows[0]["guid"].ToString());
                        }
                    }
                    // Runs after the add or online handling for every device-info reply while a
                    // project exists, including after AddDeviceEvents has fired.
                    if (InitiEvents != null && !CSysMess.Offline)
                    {
                        InitiEvents(key, bas, inf);
                    }
                }
                else
                {
                    // Without a project table, every device-info reply is treated as a new device.
                    if (AddDeviceEvents != null)
                    {
                        AddDeviceEvents(key, bas, inf);
                    }
                }
            }
            else if (bas.FunIndex == CFunIndex.PL_FUN_DEVNAME_GET && CSysMess.ProMode == 1)
            {
                ProDevName name = new ProDevName();
                RestoreObject(name, frame, offset - 8);
                if (ReadNameEvent != null)
                {
                    ReadNameEvent(key, name);
                }

                if (CSysMess.ProjectDt == null) return;
                var rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
                if (rows.Length == 0) return;
                var mess = rows[0]["mess"] as DevMess;
                ProAck ack = new ProAck();
                // RestoreObject ignores its offset argument, so ack and name are deserialized from
                // the same byte slice.
                RestoreObject(ack, frame, offset);
                mess.DevName = name;
                if (RecAckEvents != null)
                {
                    RecAckEvents(key, ack.Ack.ErrType);
                }
                return;
            }
            else
            {
                // Replies from keys with no project row are dropped without any event.
                if (CSysMess.ProjectDt == null) return;
                var rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
                if (rows.Length == 0) return;
                var mess = rows[0]["mess"] as DevMess;
                ProAck ack = new ProAck();
                // The ack is read once before the switch, so each case can report its ErrType.
                RestoreObject(ack, frame, offset);
                switch (bas.FunIndex)
                {
                    case CFunIndex.PL_FUN_AM_GET:
                        // RestoreAudio repeats the project lookup and uses mdIndex to find which
                        // module and channel the payload belongs to.
                        RestoreAudio(key, mdIndex, frame, offset);
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_ACK:
                        // While addresses are being edited, acks raise only ModAddrEvents, and
                        // only for devices already online. An offline device gets no event, and
                        // RecAckEvents is suppressed.
                        if (CSysMess.IsEditAddr)
                        {
                            if (mess.Online)
                            {
                                if (ModAddrEvents != null)
                                {
                                    ModAddrEvents(key);
                                }
                            }
                        }
                        else
                        {
                            if (RecAckEvents != null)
                            {
                                RecAckEvents(key, ack.Ack.ErrType);
                            }
                        }
                        break;
                    case CFunIndex.PL_FUN_LINK_STATUS_GET:
                        // In offline mode, link-status replies change nothing and raise nothing.
                        if (!CSysMess.Offline)
                        {
                            var oldOnline = mess.Online;
                            mess.Online = true;
                            // RecAckEvents is nested here, so it fires only when OnLineState has
                            // subscribers and the device was already online. For example, the
                            // first link reply after going offline raises OnLineState, and the
                            // next one raises RecAckEvents.
                            if (OnLineState != null)
                            {
                                if (oldOnline != mess.Online)
                                    OnLineState(key);
                                else
                                {
                                    if (RecAckEvents != null)
                                    {
                                        RecAckEvents(key, ack.Ack.ErrType);
                                    }
                                }
                            }
                            // Online was just set to true, so ModAddrEvents depends only on
                            // IsEditAddr and on having subscribers.
                            if (CSysMess.IsEditAddr)
                            {
                                if (mess.Online)
                                {
                                    if (ModAddrEvents != null)
                                    {
                                        ModAddrEvents(key);
                                    }
                                }
                            }
                        }
                        break;
                    case CFunIndex.PL_FUN_PRESET_INFO_GET:
                        // Sets preset start-up, valid and current values plus PresetFlag from the
                        // frame.
                        RestorePreset(mess, frame, offset - 8);
                        string frames = CCommon.ByteToString(frame, frame.Length);
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_GET_PRESET_NAME:

                        var presetSave = new ProPresetSave();
                        RestorePresetName(presetSave, frame, offset - 8);
                        // A preset number beyond the archive list is ignored, but the ack is still
                        // raised. With 8 names, PresetNo 8 is dropped.
                        if (presetSave.PresetNo < mess.ArchiveNames.Count())
                        {
                            // string.Trim removes whitespace only, so any '\0' padding read from
                            // the frame stays in the name.
                            mess.ArchiveNames[(int)presetSave.PresetNo] = new string(presetSave.PresetName).Trim();
                        }
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_TEMPERATURE_GET:
                        var temp = new ProTemperature();
                        var temp0 = new ProTemperature0();
                        // temp takes the slice from 16 (20 in the net edition) and temp0 the slice
                        // from 20. In a non-net 40-byte frame they read bytes 16..35 and 20..39.
                        // This case raises RefreshTemperatureEvent instead of RecAckEvents.
                        RestoreObject(temp, frame, offset - 8);
                        RestoreObject0(temp0, frame, offset - 8);
                        mess.Temperature.Temperature = temp.Temperature;
                        mess.Temperature0.Temperature = temp0.Temperature;
                        if (RefreshTemperatureEvent != null)
                        {
                            RefreshTemperatureEvent();
                        }
                        break;
                    case CFunIndex.PL_FUN_POWER_GET:
                        var power = new ProPower();
                        RestoreObject(power, frame, offset - 8);
                        mess.Power.Power = power.Power;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_DEVNAME_GET:
                        var dev = new ProDevName();
                        RestoreObject(dev, frame, offset - 8);
                        mess.DevName = dev;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        if (ReadNameEvent != null)
                        {
                            ReadNameEvent(key, dev);
                        }
                        break;
                    case CFunIndex.PL_FUN_PASSWORD_GET:
                        var pwdw = new ProPassword();
                        // The password comes from a fixed place near the end of the frame. Its
                        // event carries no key, and no ack is raised.
                        RestorePassword(pwdw, frame, offset - 8);
                        if (ReadPasswordEvent != null)
                        {
                            ReadPasswordEvent(pwdw);
                        }
                        break;
                    case CFunIndex.PL_FUN_PASSWORD_SET:
                        var pwdSet = frame;
                        break;
                    case CFunIndex.PL_FUN_EXTRA_MUTE_SET:
                        var muteSet = frame;
                        break;
                    case CFunIndex.PL_FUN_EXTRA_REMOUT_GET:
                        // Deserializes straight into the existing RemOut object instead of
                        // building a new one.
                        RestoreObject(mess.RemOut.RemOut, frame, offset - 8);
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_EXTRA_CH1_6_GET:
                        var sw = new ProSwitch();
                        // A new ProSwitch replaces the stored one, so references held elsewhere to
                        // the old object do not see the new value.
                        RestoreSwitch(sw, frame, offset - 8);
                        mess.In_SwitchIN1_6 = sw;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_EXTRA_CH7_8_GET:
                        var sw1 = new ProSwitch();
                        RestoreSwitch(sw1, frame, offset - 8);
                        mess.In_SwitchIN7_8 = sw1;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_EXTRA_AUX_GET:
                        var sw2 = new ProSwitch();
                        RestoreSwitch(sw2, frame, offset - 8);
                        mess.In_SwitchAux = sw2;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_EXTRA_OPTIX_COAX_GET:
                        var sw3 = new ProSwitch();
                        RestoreSwitch(sw3, frame, offset - 8);
                        mess.In_SwitchOptix_Coax = sw3;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_BOARDCAST_ACT_GET:
                        var ah = new ProActiveFlag();
                        RestoreObject(ah, frame, offset - 8);
                        mess.ActiveFlag.Active = ah.Active;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_BOARDCAST_ACT_SET:
                        break;
                    case CFunIndex.PL_FUN_FACTORY_NAME_GET:
                        var name = new ProFactoryName();
                        RestoreObject(name, frame, offset - 8);
                        mess.FactoryName = name;
                        // The row's factoryname cell also gets the name, first with '\0' stripped
                        // from both ends by Trim(new char[1]) and then with whitespace stripped.
                        rows[0]["factoryname"] = new string(name.FactoryName).Trim(new char[1]).Trim();
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        if (ReadFactoryNameEvent != null)
                        {
                            ReadFactoryNameEvent(key, name);
                        }
                        break;
                    case CFunIndex.PL_FUN_FACTORY_NAME_SET:

                        break;
                    case CFunIndex.PL_FUN_MCU_SET:
                        // The reply to MCU_SET carries the hardware version, which is stored on
                        // the device.
                        var ver = new ProHardwareVer();
                        RestoreObject(ver, frame, offset - 8);
                        mess.HardwareVer = ver;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_MCU_GET:

                        break;
                    case CFunIndex.PL_FUN_BUAD_GET:
                        var baud = new ProBaudrate();
                        RestoreObject(baud, frame, offset - 8);
                        mess.Baudrate = baud;
                        if (RecAckEvents != null)
                        {
                            RecAckEvents(key, ack.Ack.ErrType);
                        }
                        break;
                    case CFunIndex.PL_FUN_BUAD_SET:

                        break;
                    case CFunIndex.PL_FUN_EQ_NOT_BYPASS_SET:
                        break;
                    case CFunIndex.PL_FUN_EQ_BYPASS_SET:
                        break;
                }
            }
        }
        /// <summary>
        /// Non-net layout: ProductID at bytes 4..7, DevAddr 8..9, FunIndex 10..11, module index
        /// 20..21. Net edition: DevAddr1 at 8..11, and DevAddr, FunIndex and the module index move
        /// to 12..13, 14..15 and 24..25. Bytes 0..3 are not read.
        /// </summary>
        public static int GetBaseMode(BaseMode bas, ref ushort mdindex, byte[] frame)
        {
            int n = 0;
            if (CSysMess.IsNetEdition)
                n = 4;

            bas.ProductID = BitConverter.ToUInt32(frame, 4);
            if (CSysMess.IsNetEdition)
            {
                bas.DevAddr1 = BitConverter.ToUInt32(frame, 8);
            }
            bas.DevAddr = BitConverter.ToUInt16(frame, 8 + n);
            bas.FunIndex = (CFunIndex)BitConverter.ToUInt16(frame, 10 + n);
            // Frames with no bytes past the header give module index 0.
            if (frame.Length > 20 + n)
            {
                mdindex = BitConverter.ToUInt16(frame, 20 + n);
            }
            else
            {
                mdindex = 0;
            }
            // The offset depends on the marshalled size of BaseMode, so changing that type moves
            // every offset - 8 read in MReceiveData.
            return Marshal.SizeOf(bas) + 12 + n;
        }

        /// <summary>
        /// The offset argument is unused: the slice runs from byte 16 (20 in the net edition) and
        /// stops 4 bytes before the end. For a 40-byte frame that is bytes 16..35, or 20..35 in the
        /// net edition.
        /// </summary>
        private static void RestoreObject<T>(T obj, byte[] frame, int offset)
        {
            int n = 0;
            if (CSysMess.IsNetEdition)
            {
                n = 4;
            }
            byte[] bytes = new byte[(frame.Length - n) - 20];
            Array.Copy(frame, 16 + n, bytes, 0, bytes.Length);
            // Callers read the result from the object they passed in, because reassigning the obj
            // parameter is not visible to them.
            obj = (T)ObjHelper.RawDeserialize(bytes, obj);
        }
        /// <summary>
        /// Each entry is 8 bytes: Presence at m_offset and Limited at m_offset+4.
        /// </summary>
        private static void RestoreSignal(ProSignal_Presence signal, byte[] frame, int m_offset)
        {
            signal.Signal.Presence = BitConverter.ToUInt32(frame, m_offset);
            signal.Signal.Limited = BitConverter.ToUInt32(frame, m_offset + 4);
        }

        /// <summary>
        /// Each entry is 8 bytes: a float Level followed by a uint Limited.
        /// </summary>
        private static void RestoreDspVu(ProDspVu Vu, byte[] frame, int m_offset)
        {
            Vu.DspVu.Level = BitConverter.ToSingle(frame, m_offset);
            Vu.DspVu.Limited = BitConverter.ToUInt32(frame, m_offset + 4);
        }

        /// <summary>
        /// Reads three consecutive uints: StartUp, Valid and, when present, Current. With m_offset
        /// 20 they sit at 20..23, 24..27 and 28..31, which needs a 32-byte frame.
        /// </summary>
        private static void RestorePreset(DevMess dm, byte[] frame, int m_offset)
        {
            dm.PresetInfo.StartUp = BitConverter.ToUInt32(frame, m_offset);
            dm.BootPreset = dm.PresetInfo.StartUp;
            dm.PresetInfo.Valid = BitConverter.ToUInt32(frame, m_offset += 4);
            // The length check is fixed at 32 whatever m_offset is. A shorter frame gets Current
            // set to 100 instead of being read.
            if (frame.Count() < 32)
            {
                dm.PresetInfo.Current = 100;
            }
            else
            {
                dm.PresetInfo.Current = BitConverter.ToUInt32(frame, m_offset += 4);
            }
           
            // BootPreset and CurrentPreset mirror the PresetInfo values so both copies stay equal.
            dm.CurrentPreset = dm.PresetInfo.Current;
            JudgeBits(dm.PresetInfo.Valid, dm);
        }
        /// <summary>
        /// m_offset is unused. The four characters are the bytes starting 8 from the end, so a
        /// 40-byte frame gives bytes 32..35, each byte becoming one char. Pwd must hold at least 4
        /// entries.
        /// </summary>
        private static void RestorePassword(ProPassword pwd, byte[] frame, int m_offset)
        {
            for (int i = 0; i < 4; i++)
            {
                pwd.Pwd[i] = Convert.ToChar(frame[frame.Length - 8 + i]);
            }
        }
        /// <summary>
        /// Expands the 32-bit Valid mask into one 0/1 byte per preset, so PresetFlag needs at least
        /// 32 slots. For example, flagbit 5 (binary 101) sets PresetFlag[0] and [2] to 1 and the
        /// rest to 0.
        /// </summary>
        private static void JudgeBits(UInt32 flagbit, DevMess dm)
        {
            byte i;
            uint flagTmp, Temp;
            UInt32 iFlag = 1;//bit0,置1

            for (i = 0; i < 32; i++)
            {
                flagTmp = flagbit >> i; //从低位开始取bit
                Temp = flagTmp & iFlag;//跟1相与，取出bit0
                dm.PresetFlag[i] = Convert.ToByte(Temp);
            }
        }
        /// <summary>
        /// PresetNo is the uint at m_offset. Adding 3 and then pre-incrementing inside the loop
        /// makes the first name byte m_offset+4. With m_offset 24, PresetNo is bytes 24..27 and the
        /// name starts at 28.
        /// </summary>
        private static void RestorePresetName(ProPresetSave r_presetNameGet, byte[] frame, int m_offset)
        {
            r_presetNameGet.PresetNo = BitConverter.ToUInt32(frame, m_offset);
            m_offset += 3;
            // The loop stops at 20 characters, at the end of the PresetName buffer, or when the
            // next byte would pass the frame end. Unread slots keep their previous contents.
            for (int i = 0; i < 20 && i < r_presetNameGet.PresetName.Length && m_offset + 1 < frame.Length; i++)
            {
                r_presetNameGet.PresetName[i] = Convert.ToChar(frame[m_offset += 1]);
            }
        }
        /// <summary>
        /// Each project row carries a table "dt" that maps a module index to a module name, a
        /// channel key and an extra index xh. The module name decides which part of the DevMess the
        /// payload is written into.
        /// </summary>
        private static void RestoreAudio(string key, ushort mdindex, byte[] frame, int offset)
        {
            var rows = CSysMess.ProjectDt.Select("guid='" + key + "'");
            var mess = rows[0]["mess"] as DevMess;
            var dt = rows[0]["dt"] as DataTable;
            // An unknown module index drops the payload without raising any event.
            var mrow = dt.Select("mdindex='" + mdindex + "'");
            if (mrow.Length == 0) return;
            var md1 = mrow[0]["module"].ToString();
            var ch1 = mrow[0]["channel"].ToString();
            int xh = 0;
            // A missing or non-numeric xh leaves xh at 0, so PEQ payloads then go to band 0.
            int.TryParse(mrow[0]["xh"].ToString(), out xh);
            switch (md1)
            {
                case "CHANNEL_NAME_SET":
                    // Unknown channels are skipped. A channel key containing "In" updates
                    // InputNames, and any other key updates OutputNames.
                    if (mess.ChannelNames.ContainsKey(ch1))
                    {
                        RestoreObject(mess.ChannelNames[ch1], frame, offset);
                        if (ch1.Contains("In"))
                        {
                            mess.InputNames[ch1] = mess.ChannelNames[ch1].Chanel_Name_Set.NameText;
                        }
                        else
                        {
                            mess.OutputNames[ch1] = mess.ChannelNames[ch1].Chanel_Name_Set.NameText;
                        }
                    }
                    break;
                case "GAIN":
                    // Unlike the name case, this and most following cases index their collection
                    // by ch1 without a ContainsKey check.
                    RestoreObject(mess.GainList[ch1], frame, offset);
                    break;
                case "PEQ":
                    // xh chooses which PEQ entry of the channel receives the payload.
                    RestoreObject(mess.PeqList[ch1][xh], frame, offset);
                    break;
                case "HPF":
                    RestoreObject(mess.HpfList[ch1], frame, offset);
                    break;
                case "LPF":
                    RestoreObject(mess.LpfList[ch1], frame, offset);
                    break;
                case "COMPRESSOR":
                    RestoreObject(mess.CompList[ch1], frame, offset);
                    break;
                case "EXTENDER":
                    RestoreObject(mess.ExtendList[ch1], frame, offset);
                    break;
                case "LIMIT":
                    RestoreObject(mess.ClipList[ch1], frame, offset);
                    break;
                case "LIMIT_BPS":
                    RestoreObject(mess.ClipBypassList[ch1], frame, offset);
                    break;
                case "COMP_BPS":
                    RestoreObject(mess.CompBypassList[ch1], frame, offset);
                    break;
                case "EXT_BPS":
                    RestoreObject(mess.ExtendBypassList[ch1], frame, offset);
                    break;
                case "NG":
                    RestoreObject(mess.NoiseGateList[ch1], frame, offset);
                    break;
                case "NG_BPS":
                    RestoreObject(mess.NgBypassList[ch1], frame, offset);
                    break;
                case "MIXER":
                    RestoreObject(mess.MixerList[ch1], frame, offset);
                    break;
                case "DELAY":
                    RestoreObject(mess.DelayList[ch1], frame, offset);
                    break;
                case "IN_MODE":
                    RestoreObject(mess.InputModeList[ch1], frame, offset);
                    break;
                case "AUDIO_NOISE":
                    RestoreObject(mess.AudioNoiseList[ch1], frame, offset);
                    break;
                case "NOISE_MUX":
                    RestoreObject(mess.NoiseMux, frame, offset);
                    break;
                case "SINE_WAVE":
                    RestoreObject(mess.DevSineWave, frame, offset);
                    break;
                case "PINK_NOISE":
                    RestoreObject(mess.DevPinkNoise, frame, offset);
                    break;
                case "WHITE_NOISE":
                    RestoreObject(mess.DevWhiteNoise, frame, offset);
                    break;
                case "MODE":
                    RestoreObject(mess.RouteMode, frame, offset);
                    break;
                case "SOURCE_SELECT":
                    RestoreObject(mess.InSrcMode, frame, offset);
                    break;
                case "MIX":
                    RestoreObject(mess.InSrcMix, frame, offset);
                    break;
                case "HIMODE":
                    RestoreObject(mess.HiLevelMode, frame, offset);
                    break;
                case "AUXMODE":
                    RestoreObject(mess.AuxMode, frame, offset);
                    var a = CCommon.ByteToString(frame, frame.Length);
                    break;
                case "OUTMODE":
                    RestoreObject(mess.OutModeList[ch1], frame, offset);
                    break;
                case "EQMODE":
                    RestoreObject(mess.EqModeList[ch1], frame, offset);
                    break;
                case "SPDIFMODE":
                    RestoreObject(mess.SPDIFMd, frame, offset);
                    break;
                case "INPUT_MIX":
                    RestoreObject(mess.InAndMix, frame, offset);
                    break;
                case "VU":
                    // Entries are packed 8 bytes apart in the enumeration order of DspVuList's
                    // keys. With three keys they read from offset, offset+8 and offset+16, so that
                    // order decides which meter gets which bytes.
                    int i = 0;
                    foreach (var id in mess.DspVuList.Keys)
                    {
                        RestoreDspVu(mess.DspVuList[id], frame, offset + i * 8);
                        i++;
                    }
                    if (DspVuEvents != null)
                    {
                        DspVuEvents(key);
                    }
                    break;
                case "InputPower":
                    // These readers use the full offset from GetBaseMode, whereas RestoreObject
                    // ignores it.
                    RestoreInputPower(mess.PowerList[ch1], frame, offset);
                    break;
                case "MAIN_GAIN":
                    RestoreObject(mess.MainGain, frame, offset);
                    break;
                case "G_GAIN":
                    RestoreObject(mess.G_Gain, frame, offset);
                    break;
                case "INPUTMODE":
                    RestoreObject(mess.InputMode_460, frame, offset);
                    break;
                case "FEBPS":
                    RestoreFeedBack(mess.FeedBackList[ch1], frame, offset);
                    break;
                case "FE_Level":
                    RestoreFeedBackLevel(mess.FeedBackLevelList[ch1], frame, offset);
                    break;
                case "NOISE_SWITC":
                    RestoreObject(mess.NoiseSwitchList[ch1], frame, offset);
                    break;
                case "NOISE_SOURCE_SELECT":
                    RestoreObject(mess.NoiseSource, frame, offset);
                    break;
                case "AutoMix_Out_Set":
                    RestoreObject(mess.AutoMixOut, frame, offset);
                    break;
                case "AutoMix_In_Set":
                    // Channels missing from AutoMixInList are skipped instead of indexed.
                    if (mess.AutoMixInList.ContainsKey(ch1))
                        RestoreObject(mess.AutoMixInList[ch1], frame, offset);
                    break;
                case "CAMERA_FUN_SET":
                    RestoreObject(mess.CameraFunctionSet, frame, offset);
                    // The event is raised after the stored settings are updated, so listeners see
                    // the new values.
                    if (ReadCameraSetEvent != null)
                    {
                        ReadCameraSetEvent(key, mess.CameraFunctionSet);
                    }
                    break;
                case "CAMERA_READ":
                    RestoreObject(mess.CameraStatusRead, frame, offset);
                    if (ReadCameraStatusEvent != null)
                    {
                        ReadCameraStatusEvent(key, mess.CameraStatusRead);
                    }
                    break;
                case "CAMERA_CH_SET":
                    if (mess.CameraChannelSet.ContainsKey(ch1))
                        RestoreObject(mess.CameraChannelSet[ch1], frame, offset);
                    break;
                case "SIGNAL_PRESENCE":
                    // Entries are read the same way as the VU meters: 8 bytes each, in the
                    // enumeration order of SignalPresence's keys.
                    int m = 0;
                    foreach (var id in mess.SignalPresence.Keys)
                    {
                        RestoreSignal(mess.SignalPresence[id], frame, offset + m * 8);
                        m++;
                    }
                    if (ReadSignalPresenceEvent != null)
                    {
                        ReadSignalPresenceEvent(key);
                    }
                    break;
            }
        }
        /// <summary>
        /// Reads 8 bytes: a ushort Line, a ushort SensitivityLevel at +2, and a uint Power at +4.
        /// </summary>
        private static void RestoreInputPower(ProPhantomPower power, byte[] frame, int m_offset)
        {
            power.PhantomPower.Line = BitConverter.ToUInt16(frame, m_offset);
            power.PhantomPower.SensitivityLevel = BitConverter.ToUInt16(frame, m_offset + 2);
            power.PhantomPower.Power = BitConverter.ToUInt32(frame, m_offset + 4);
        }
        /// <summary>
        /// The level is a single uint at m_offset.
        /// </summary>
        private static void RestoreFeedBackLevel(ProFeedBackLevel feedback, byte[] frame, int m_offset)
        {
            feedback.FeedBackLevel.Level = BitConverter.ToUInt32(frame, m_offset);
        }
        /// <summary>
        /// The on/off state is a single uint at m_offset.
        /// </summary>
        private static void RestoreFeedBack(ProFeedBack feedback, byte[] frame, int m_offset)
        {
            feedback.FeedBack.On_Off = BitConverter.ToUInt32(frame, m_offset);
        }
        /// <summary>
        /// The switch value is a single uint at m_offset.
        /// </summary>
        private static void RestoreSwitch(ProSwitch Switch, byte[] frame, int m_offset)
        {
            Switch.Switch.SwitchValue = BitConverter.ToUInt32(frame, m_offset);
        }
        /// <summary>
        /// err carries the ErrType of the ack read from the reply frame.
        /// </summary>
        public delegate void AckEvents(string key, uint err);

        /// <summary>
        /// Shared by AddDeviceEvents and InitiEvents. It passes the decoded header and device info
        /// together with key.
        /// </summary>
        public delegate void NewEvents(string key, BaseMode bm, ProDevInf inf);

        public delegate void ReadFactoryNameEvents(string key, ProFactoryName name);

        public delegate void ReadNameEvents(string key, ProDevName name);

        /// <summary>
        /// There is no device key, so a listener cannot tell from the call which device sent the
        /// password.
        /// </summary>
        public delegate void ReadPasswordEvents(ProPassword pwd);

        /// <summary>
        /// Used by OnLineState and ModAddrEvents. The argument is the device key or the matched
        /// row's guid.
        /// </summary>
        public delegate void RecEvents(string key);

        /// <summary>
        /// There are no arguments, so listeners must read the new temperatures from the DevMess
        /// objects in CSysMess.ProjectDt.
        /// </summary>
        public delegate void TemperatureEvent();

        /// <summary>
        /// Raised with the device key once every VU entry of one frame has been read.
        /// </summary>
        public delegate void VuEvents(string key);

    }
}

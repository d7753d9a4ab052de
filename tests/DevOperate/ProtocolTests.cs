/*
 * Exercises the device protocol against shared static state. Each test puts a project row into
 * CSysMess.ProjectDt. It then either builds frames with FrameBuild and checks their bytes, or
 * feeds hand-made replies through DataReceive.MReceiveData and checks the DevMess and events they
 * update. Link strings, ObjHelper round trips of SystemSet and SysPreset, and
 * CCommon.binarysearchKey are also covered. The CSysMess collection keeps these tests apart from
 * others that change the same statics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DevOperate;
using Xunit;

namespace Tests.DevOperate
{
    /// <summary>
    /// Frames built by FrameBuild and replies parsed by DataReceive (the frame format the README
    /// describes, function codes of CFunIndex).
    /// </summary>
    [Collection("CSysMess")]
    public class ProtocolTests
    {
        /// <summary>
        /// Guid of the project row; MReceiveData and the frame queues look the device up by this
        /// key.
        /// </summary>
        private const string Key = "dev-1";

        static ProtocolTests()
        {
            // The start loads the model list that DataReceive consults for device info.
            if (CSysMess.DevListDt == null) CSysMess.LoadTables();
        }

        /// <summary>One project row as the program makes it (DevHelper.InlitTable schema).</summary>
        private static DataRow NewDevice(DevMess mess, DataTable moduleDt)
        {
            // The schema comes from InlitTable. GroupDt rows are cleared separately so group links
            // added by an earlier test cannot apply here.
            DevHelper.InlitTable();
            CSysMess.GroupDt.Rows.Clear();
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = Key;
            // proid, addr and addr1 get distinct values so each can be traced to its header field;
            // addr1 reads back only in net-edition frames.
            dr["proid"] = 5u;
            dr["addr"] = (ushort)3;
            dr["addr1"] = 9u;
            dr["cpuid"] = "1234";
            dr["mess"] = mess;
            dr["dt"] = moduleDt;
            dr["PortType"] = CSysMess.Prototype.COM;
            CSysMess.ProjectDt.Rows.Add(dr);
            return dr;
        }

        /// <summary>
        /// All columns are untyped, so rows give the module index and xh as strings, as the device
        /// tables store them.
        /// </summary>
        private static DataTable ModuleTable(params object[][] rows)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("module");
            dt.Columns.Add("channel");
            dt.Columns.Add("mdindex");
            dt.Columns.Add("xh");
            foreach (object[] r in rows) dt.Rows.Add(r);
            return dt;
        }

        /// <summary>A reply as a device sends it: serial magic, payload padded to words, checksum.</summary>
        private static byte[] Reply(CFunIndex fun, byte[] data)
        {
            // Net-edition frames carry one extra 4-byte header word, which shifts every later
            // field by 4.
            int n = CSysMess.IsNetEdition ? 4 : 0;
            // Payload length in 32-bit words, rounded up: 24 bytes give 6 words, 10 bytes give 3
            // words with 2 zero pad bytes.
            int len = (data.Length + 3) / 4;
            // 16-byte header, the optional extra word, the payload words, then a 4-byte checksum.
            byte[] f = new byte[16 + n + 4 * len + 4];
            BitConverter.GetBytes(0x5A5AA5A5u).CopyTo(f, 0);
            // Bytes 8 and 10 (plus n) hold the device address and the function code, and 12 holds
            // the word count; bytes 4 to 7 stay zero.
            BitConverter.GetBytes((ushort)3).CopyTo(f, 8 + n);
            BitConverter.GetBytes((ushort)fun).CopyTo(f, 10 + n);
            BitConverter.GetBytes((uint)len).CopyTo(f, 12 + n);
            data.CopyTo(f, 16 + n);
            // The checksum is the two's complement of the word count plus every payload word, so
            // the sum of all of them plus the checksum is zero modulo 2^32. For example, a count
            // of 1 and a payload word of 5 give sum 6 and checksum 0xFFFFFFFA.
            uint sum = (uint)len;
            for (int i = 0; i < len; i++) sum += BitConverter.ToUInt32(f, 16 + n + 4 * i);
            BitConverter.GetBytes(~sum + 1).CopyTo(f, 16 + n + 4 * len);
            return f;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BuiltFrameParsesBackAndPassesTheChecksum(bool netEdition)
        {
            // IsNetEdition is static and read while the frame is built, so it is set first and
            // restored in finally even when an assert fails.
            CSysMess.IsNetEdition = netEdition;
            try
            {
                DevMess mess = new DevMess();
                mess.PresetIndex = 4;
                DataRow dr = NewDevice(mess, ModuleTable());
                ProGain gain = new ProGain();
                gain.DevModule.Index = 21;
                gain.Gain.Value = -3.5f;

                // A module setter such as output gain goes out under the PropertyTotal function
                // code, and the module index travels in the data instead.
                DataFrame frame = FrameBuild.BuildFrame(dr, gain, CFunIndex.F0_SetOutputGain);

                BaseMode bas = new BaseMode();
                ushort mdIndex = 0;
                int offset = DataReceive.GetBaseMode(bas, ref mdIndex, frame.Data);
                int n = netEdition ? 4 : 0;
                Assert.Equal(5u, bas.ProductID);
                Assert.Equal((ushort)3, bas.DevAddr);
                Assert.Equal(netEdition ? 9u : 0u, bas.DevAddr1);
                Assert.Equal(CFunIndex.PropertyTotal, bas.FunIndex);
                Assert.Equal((ushort)21, mdIndex);
                // The offset covers the header plus two data words, the preset and the module
                // index, so the module payload starts 8 bytes into the data.
                Assert.Equal(16 + n + 8, offset);
                // The module request carries the preset it reads or writes in its first data word.
                Assert.Equal(4u, BitConverter.ToUInt32(frame.Data, 16 + n));
                Assert.Equal(-3.5f, BitConverter.ToSingle(frame.Data, offset + 4));
                uint len = BitConverter.ToUInt32(frame.Data, 12 + n);
                // The length field counts payload words only, so the frame length is header plus 4
                // × len plus checksum.
                Assert.Equal(frame.Data.Length, 16 + n + 4 * (int)len + 4);
                Assert.True(DataSend.IsFrameIntegrity(frame.Data, len));
                // Flipping the low bit of the word that carries the module index must make the
                // checksum fail.
                frame.Data[16 + n + 4] ^= 1;
                Assert.False(DataSend.IsFrameIntegrity(frame.Data, len));
            }
            finally
            {
                CSysMess.IsNetEdition = false;
            }
        }

        [Fact]
        public void FramesGoToTheQueueOfTheDevicesConnection()
        {
            DevMess mess = new DevMess();
            DataRow dr = NewDevice(mess, ModuleTable());
            // With PortType set to TCP, queued frames go to TcpSend.DevFrameList rather than to
            // DataSend's.
            dr["PortType"] = CSysMess.Prototype.TCP;
            // Both queues are emptied first so the counts below see only this test's frames.
            TcpSend.DevFrameList.Remove(Key);
            DataSend.DevFrameList.Remove(Key);

            // UpdateAm queues one frame. OnlineTest returns its frame, and the Single assert shows
            // that frame is not added to the queue.
            FrameBuild.UpdateAm(dr, new ProDelay());
            DataFrame test = FrameBuild.OnlineTest(dr);

            Assert.Equal(CSysMess.Prototype.TCP, FrameBuild.ContainsKeyForDevFrame(Key));
            Assert.Single(TcpSend.DevFrameList[Key]);
            Assert.False(DataSend.DevFrameList.ContainsKey(Key));
            // The queued TCP frame starts with a different first word from the one Reply writes
            // for serial replies.
            Assert.Equal(0x5A1AA1A5u, BitConverter.ToUInt32(TcpSend.DevFrameList[Key].Peek().Data, 0));
            // IsNetEdition is false here, so the test frame has no extra word and its function
            // code sits at byte 10.
            Assert.Equal(CFunIndex.PL_FUN_LINK_STATUS_GET, (CFunIndex)BitConverter.ToUInt16(test.Data, 10));
            // Removed so the shared static queue does not leak into other tests.
            TcpSend.DevFrameList.Remove(Key);
        }

        [Fact]
        public void ModuleReplyUpdatesTheChannelFoundByItsModuleIndex()
        {
            DevMess mess = new DevMess();
            ProGain in0 = new ProGain();
            // Only In0 carries module index 7, and the module table maps 7 to In0 and 8 to In1, so
            // a reply for index 7 must reach In0 and leave In1 untouched.
            in0.DevModule.Index = 7;
            mess.GainList.Add("In0", in0);
            mess.GainList.Add("In1", new ProGain());
            NewDevice(mess, ModuleTable(new object[] { "GAIN", "In0", "7", "0" }, new object[] { "GAIN", "In1", "8", "0" }));
            uint? ack = null;
            // Records the value passed with the ack; the reply's status word is 0, and so is the
            // expected value.
            DataReceive.AckEvents onAck = (k, err) => ack = err;
            DataReceive.RecAckEvents += onAck;
            try
            {
                // [status][module index][reserved] then Gain: Mute, Phase, 2 pad bytes, Value.
                byte[] data = Concat(BitConverter.GetBytes(0u), BitConverter.GetBytes((ushort)7), new byte[2],
                                     new byte[] { 1, 1, 0, 0 }, BitConverter.GetBytes(-12.5f));
                DataReceive.MReceiveData(Key, Reply(CFunIndex.PL_FUN_AM_GET, data));
            }
            finally
            {
                DataReceive.RecAckEvents -= onAck;
            }

            // The existing ProGain object is updated in place, not replaced.
            Assert.Same(in0, mess.GainList["In0"]);
            Assert.Equal(-12.5f, in0.Gain.Value);
            Assert.Equal(1, in0.Gain.Mute);
            Assert.Equal(1, in0.Gain.Phase);
            Assert.Equal(0f, mess.GainList["In1"].Gain.Value);
            Assert.Equal(0u, ack);
        }

        [Fact]
        public void DeviceLevelRepliesCarryTheirPayloadFromTheFirstDataByte()
        {
            DevMess mess = new DevMess();
            NewDevice(mess, ModuleTable());
            string named = null;
            DataReceive.ReadNameEvents onName = (k, name) => named = name.ToString();
            DataReceive.ReadNameEvent += onName;
            try
            {
                // The name travels in a zero-padded 24-byte field; the asserts compare against the
                // bare text, so the padding is not kept.
                byte[] name = new byte[24];
                System.Text.Encoding.ASCII.GetBytes("Hall DSP").CopyTo(name, 0);
                DataReceive.MReceiveData(Key, Reply(CFunIndex.PL_FUN_DEVNAME_GET, name));
                // Preset info: boot 2, valid presets 0, 1 and 5, current 5.
                DataReceive.MReceiveData(Key, Reply(CFunIndex.PL_FUN_PRESET_INFO_GET,
                    Concat(BitConverter.GetBytes(2u), BitConverter.GetBytes(0x23u), BitConverter.GetBytes(5u))));
            }
            finally
            {
                DataReceive.ReadNameEvent -= onName;
            }

            Assert.Equal("Hall DSP", mess.DevName.ToString());
            Assert.Equal("Hall DSP", named);
            Assert.Equal(2u, mess.BootPreset);
            Assert.Equal(5u, mess.CurrentPreset);
            // The mask 0x23 has bits 0, 1 and 5 set, giving one flag byte per preset in that
            // order.
            Assert.Equal(new byte[] { 1, 1, 0, 0, 0, 1, 0 }, mess.PresetFlag.Take(7).ToArray());

            // A device that sends only boot and valid has no current preset (100).
            DataReceive.MReceiveData(Key, Reply(CFunIndex.PL_FUN_PRESET_INFO_GET,
                Concat(BitConverter.GetBytes(0u), BitConverter.GetBytes(1u))));
            // With the third word missing, CurrentPreset becomes 100 instead of keeping 5 from the
            // previous reply.
            Assert.Equal(100u, mess.CurrentPreset);
        }

        [Fact]
        public void DeviceInfoOfANonNetDeviceIsReadWithoutItsNetAddress()
        {
            DevMess mess = new DevMess();
            NewDevice(mess, ModuleTable());
            ProDevInf found = null;
            DataReceive.NewEvents onAdd = (k, bm, inf) => found = inf;
            DataReceive.AddDeviceEvents += onAdd;
            try
            {
                // ProId, CpuId, DevAddr, version 1.2.3, date: no DevAddr1 word on a non-net device.
                byte[] data = Concat(BitConverter.GetBytes(6u), BitConverter.GetBytes(777u), BitConverter.GetBytes((ushort)4),
                                     new byte[] { 1, 2, 3, 0, 0, 0 }, BitConverter.GetBytes(20260101u));
                // The version bytes 1, 2, 3 map one per field, so Rev3 comes from the third byte.
                DataReceive.MReceiveData(Key, Reply(CFunIndex.PL_FUN_DEV_INFO_GET, data));
            }
            finally
            {
                DataReceive.AddDeviceEvents -= onAdd;
            }

            Assert.NotNull(found);
            Assert.Equal(6u, found.ProId);
            Assert.Equal(0u, found.DevAddr1);
            // CpuId is exposed as text built from the number, so 777 reads back as "777".
            Assert.Equal("777", found.CpuId.ToString());
            Assert.Equal((ushort)4, found.DevAddr);
            Assert.Equal(3, found.DevVer.Rev3);
            Assert.Equal(20260101u, found.DevDate);
        }

        [Fact]
        public void LinkedChannelsAndDevicesFollowTheLinkStrings()
        {
            DataRow dr = NewDevice(new DevMess(), ModuleTable());
            // Groups are split by '|'. Each holds a channel list, a number, and module=param lists
            // joined by '.', with '+' between params. A parameter links only when it is listed for
            // its module. So In1 with GAIN Mute returns In0 and In1, while Phase returns In1
            // alone.
            dr["ingains"] = "In0,In1-0-GAIN=Gain+Mute.PEQ=Gain|In2,In3-1-DELAY=Time";
            DataRow other = CSysMess.ProjectDt.NewRow();
            other["guid"] = "dev-2";
            CSysMess.ProjectDt.Rows.Add(other);
            // The fifth and sixth values are link strings for the input and output side; the
            // asserts below show NG Thrd and ByPass linking both devices on inputs, and GAIN Gain
            // on outputs.
            CSysMess.GroupDt.Rows.Add("g", "", Key, Key + ",dev-2", "NG=Thrd+ByPass", "GAIN=Gain", LinkMode.Sate, false);

            Assert.Equal(new[] { "In0", "In1" }, FrameBuild.IsLink(dr, "In1", "In", "GAIN", "Mute"));
            Assert.Equal(new[] { "In1" }, FrameBuild.IsLink(dr, "In1", "In", "GAIN", "Phase"));
            // In2's group links only DELAY Time, so GAIN Gain stays on In2 alone.
            Assert.Equal(new[] { "In2" }, FrameBuild.IsLink(dr, "In2", "In", "GAIN", "Gain"));
            // A channel in no group returns just itself.
            Assert.Equal(new[] { "In5" }, FrameBuild.IsLink(dr, "In5", "In", "DELAY", "Time"));
            Assert.Equal(new[] { Key, "dev-2" }, FrameBuild.IsNetLink(dr, "In", "NG", "ByPass").Select(r => r["guid"].ToString()));
            Assert.Empty(FrameBuild.IsNetLink(dr, "In", "GAIN", "Gain"));
            // GAIN Gain is in the output-side string, so both member devices come back.
            Assert.Equal(2, FrameBuild.IsNetLink(dr, "Out", "GAIN", "Gain").Length);
        }

        [Fact]
        public void ProjectAndSystemSetWriteAndReadBack()
        {
            SystemSet set = new SystemSet();
            set.PortType = CSysMess.Prototype.TCP;
            set.SysLang = "L003";
            set.MicNG = new List<MicNoiseGate> { new MicNoiseGate { MicMode = MicNoiseGateMode.Mic2Beam, Thrd = -40f, OnSwitch = true } };
            // The round trip through ObjHelper must carry each field it is checked on.
            SystemSet set2 = (SystemSet)ObjHelper.DeserializeObject(ObjHelper.SerializeObject(set));
            Assert.Equal(CSysMess.Prototype.TCP, set2.PortType);
            Assert.Equal("L003", set2.SysLang);
            // Mic2Beam comes back as Mic2 after the round trip.
            Assert.Equal(MicNoiseGateMode.Mic2, set2.MicNG[0].MicMode);
            Assert.Equal(-40f, set2.MicNG[0].Thrd);

            DevHelper.InlitTable();
            CSysMess.GroupDt.Rows.Add("g", "", "a", "a,b", "", "GAIN=Gain", LinkMode.Ambiguity, true);
            ProGain gain = new ProGain();
            gain.Gain.Value = 6f;
            DevArchive arc = new DevArchive();
            // A two-dimensional array, which the round trip must also carry.
            arc.InPeqList = new ProPeq[1, 1];
            arc.InPeqList[0, 0] = new ProPeq();
            arc.InPeqList[0, 0].Peq.Fc = 1000;
            DevPreset dp = new DevPreset();
            dp.Guid = "a";
            dp.InGainList = new[] { gain };
            dp.Aarhive = new[] { arc };
            SysPreset pro = new SysPreset();
            pro.ProMode = 1;
            pro.sPreset = new[] { dp };
            // The group DataTable itself is stored in the preset, so its linkmode and outlinkparas
            // columns come back too.
            pro.NetGroup = CSysMess.GroupDt;

            SysPreset pro2 = (SysPreset)ObjHelper.DeserializeObject(ObjHelper.SerializeObject(pro));

            Assert.Equal(1, pro2.ProMode);
            Assert.Equal("a", pro2.sPreset[0].Guid);
            Assert.Equal(6f, pro2.sPreset[0].InGainList[0].Gain.Value);
            Assert.Equal(1000u, pro2.sPreset[0].Aarhive[0].InPeqList[0, 0].Peq.Fc);
            Assert.Equal(LinkMode.Ambiguity, (LinkMode)pro2.NetGroup.Rows[0]["linkmode"]);
            Assert.Equal("GAIN=Gain", pro2.NetGroup.Rows[0]["outlinkparas"]);
        }

        [Fact]
        public void BinarySearchGivesAnIndexWhetherOrNotTheValueIsThere()
        {
            uint[] sorted = { 10, 20, 30, 40, 50 };
            // A value that is present gives its own index: 40 is at 3.
            Assert.Equal(3, CCommon.binarysearchKey(sorted, 40));
            // An absent value gives the position where it would be inserted: 29 falls before 30,
            // at index 2.
            Assert.Equal(2, CCommon.binarysearchKey(sorted, 29));
        }
    }
}

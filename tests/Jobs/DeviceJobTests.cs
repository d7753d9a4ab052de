using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DevOperate;
using Tests.Transport;
using WpfApp.Operation;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// A DA3024A (every standard module, AFC, auto-mixer, camera) played by the device stand-in on
    /// TCP, with the program's TCP send loop running (MainWindow.StartThread). The other loops
    /// stay as they are.
    /// </summary>
    public sealed class Da3024A : IDisposable
    {
        readonly StandIn dev;
        public readonly int Port = StandIn.FreeTcpPort();

        public Da3024A()
        {
            dev = new StandIn("DA3024A --name Room --tcp " + Port);
            // The send loop is started once here, so every test of the class shares it.
            TcpSend.SendThreadStart();
            // A background thread does not keep the process alive, so a loop that outlives the
            // fixture cannot hold the test run open.
            TcpSend.SendThd.IsBackground = true;
        }

        public void Dispose()
        {
            dev.Dispose();
            TcpSend.SendThd.IsBackground = false;
            TcpSend.SendThreadClose();
        }
    }

    /// <summary>
    /// The device jobs below the WPF dialogs: each test does what the dialog's handler does with
    /// the program's own calls (FrameBuild, AppCommon, CCommon) and checks the result on the
    /// device stand-in by reading it back through DataReceive. DevDataOpr paces its queues from
    /// the dialogs' progress window, so its queues are built and sent here the same way.
    /// </summary>
    [Collection("CSysMess")]
    public class DeviceJobTests : IClassFixture<Da3024A>, IDisposable
    {
        /// <summary>
        /// The device's row in the project table, used by every helper; its "guid" column addresses
        /// queued frames.
        /// </summary>
        readonly DataRow dr;
        /// <summary>
        /// The model kept in the row's "mess" column; Reload overwrites its properties in place, so
        /// this reference and the row stay in step.
        /// </summary>
        readonly DevMess mess;

        public DeviceJobTests(Da3024A device)
        {
            // the row is made before connecting: the send loop reads the project table meanwhile
            Rig.NewProject(CSysMess.Prototype.TCP);
            ProDevInf inf = new ProDevInf();
            inf.ProId = 5;   // DA3024A
            inf.CpuId = 20260001;
            inf.DevAddr = 1;
            dr = Rig.AddDevice(Rig.AddNetRow("127.0.0.1", CSysMess.Prototype.TCP)["guid"].ToString(), new BaseMode(), inf, CSysMess.Prototype.TCP);
            // The unit text is copied into the DevFactory packages the file tests build.
            dr["unit"] = "DA3024A";
            dr["read"] = "F";
            mess = (DevMess)dr["mess"];
            // Rig.Until retries ConnectTCP until it returns true, giving it up to 5000 ms.
            Rig.Until(() => TcpSend.ConnectTCP("127.0.0.1", device.Port), 5000);
        }

        public void Dispose()
        {
            TcpSend.CloseTCP("127.0.0.1");
        }

        /// <summary>The model back to the defaults, as before a read (the row itself unchanged).</summary>
        void Reload()
        {
            // Builds a default model for product 5 against a detached NewRow, which is never
            // added, so the project table is left untouched.
            DevMess fresh = DevHelper.InlitDevMess(CSysMess.ModuleDt[5], CSysMess.DefValueDt[5], CSysMess.ProjectDt.NewRow(), CSysMess.ProInterface["5"]);
            // Copies every writable property except Online and DevInf onto the existing model, so
            // the connection state and identity survive the reset.
            foreach (PropertyInfo p in typeof(DevMess).GetProperties())
                if (p.CanWrite && p.Name != "Online" && p.Name != "DevInf")
                    p.SetValue(mess, p.GetValue(fresh, null), null);
        }

        /// <summary>Runs send and waits for the device's answers to the frames it queued.</summary>
        void Await(int replies, Action send)
        {
            // Incremented on the receive side while this thread polls it, hence Interlocked for
            // the write and Volatile.Read for the read.
            int got = 0;
            DataReceive.AckEvents onAck = (k, e) => Interlocked.Increment(ref got);
            // Subscribed before send runs, so an answer that arrives during sending is still
            // counted.
            DataReceive.RecAckEvents += onAck;
            try
            {
                send();
                // ">=" lets extra acknowledgements pass; the wait allows up to 20000 ms.
                Rig.Until(() => Volatile.Read(ref got) >= replies, 20000);
            }
            finally
            {
                // Removed in finally, so a failed wait does not leave a handler counting answers
                // meant for later tests.
                DataReceive.RecAckEvents -= onAck;
            }
        }

        void Send(Queue<DataFrame> frames)
        {
            // Taken before the loop, which empties the queue; for example, 40 frames means 40
            // answers are awaited.
            int n = frames.Count;
            string guid = dr["guid"].ToString();
            Await(n, () =>
            {
                while (frames.Count > 0)
                    FrameBuild.EnqueueDevFrame(guid, frames.Dequeue());
            });
        }

        void Read(params object[] pros)
        {
            // One PresetTotalInfo read per object, and one answer awaited for each.
            Await(pros.Length, () => Array.ForEach(pros, p => FrameBuild.BuildFrame(dr, p, CFunIndex.PresetTotalInfo, false)));
        }

        void ReadPresetInfo(params uint[] names)
        {
            // One preset-info query plus one name query per number, so ReadPresetInfo(4) waits for
            // 2 answers and ReadPresetInfo() waits for 1.
            Await(1 + names.Length, () =>
            {
                FrameBuild.BuildFrame(dr, new ProPresetInfoGet(), CFunIndex.Presetnfo, false);
                foreach (uint n in names)
                {
                    ProPresetSave pn = new ProPresetSave();
                    pn.PresetNo = n;
                    FrameBuild.BuildFrame(dr, pn, CFunIndex.GetPresetName, false);
                }
            });
        }

        void StorePreset(uint no, string name)
        {
            // FrmPCPresent.btnSave_Click
            mess.Aarhive[no] = AppCommon.BuildArchive(dr);
            // The model is given the same slot, name and flag the device will hold, so later reads
            // can be compared with it.
            mess.ArchiveNames[no] = name;
            mess.PresetFlag[no] = 1;
            ProPresetSave fm = new ProPresetSave();
            fm.PresetNo = no;
            // Padded with spaces to 20 characters: "Speech" becomes 6 letters and 14 spaces.
            // PadRight does not shorten a longer name.
            fm.PresetName = name.PadRight(20, ' ').ToArray();
            Await(1, () => FrameBuild.BuildFrame(dr, fm, CFunIndex.FunPresetSave, true));
        }

        /// <summary>Job 19: store, set as boot, recall and delete an on-device preset.</summary>
        [Fact]
        public void J19_PresetIsStoredRecalledAndDeletedOnTheDevice()
        {
            // The live gain is set to -9 and written before storing, so preset 3 captures -9.
            mess.GainList["In0"].Gain.Value = -9f;
            Await(1, () => FrameBuild.UpdateAm(dr, mess.GainList["In0"]));
            StorePreset(3, "Speech");
            ProPresetLoad boot = new ProPresetLoad();
            boot.LoadNo = 3;
            // LoadNo 3 is sent with FunPreseLoad; the later assertion expects BootPreset to read
            // back as 3.
            Await(1, () => FrameBuild.BuildFrame(dr, boot, CFunIndex.FunPreseLoad, true));
            // The live value is moved to -1, so the recall below has to bring -9 back from the
            // preset rather than from the current settings.
            mess.GainList["In0"].Gain.Value = -1f;
            Await(1, () => FrameBuild.UpdateAm(dr, mess.GainList["In0"]));

            // btnUse_Click (online) → DevDataOpr.BeginRead(row, 3): preset info, then every
            // parameter of the preset with the preset names, then LoadCurrPreset
            Reload();
            ReadPresetInfo();
            // Builds the read queue for every parameter of preset 3; LoadCurrPreset is appended
            // last, so the recall follows the reads.
            Queue<DataFrame> q = AppCommon.GetDevParam(dr, CFunIndex.PresetTotalInfo, 3, true);
            ProPresetLoad load = new ProPresetLoad();
            load.LoadNo = 3;
            q.Enqueue(FrameBuild.BuildFrame(dr, load, CFunIndex.LoadCurrPreset));
            Send(q);
            // The preset was stored with flag 1 and name "Speech", set as boot, and its gain -9
            // comes from the preset's parameters.
            Assert.Equal(new object[] { (byte)1, "Speech", 3u, -9f },
                         new object[] { mess.PresetFlag[3], mess.ArchiveNames[3], mess.BootPreset, mess.GainList["In0"].Gain.Value });
            // The model is zeroed and the live value is read, so -9 here shows that the recall
            // changed the device's current settings.
            mess.GainList["In0"].Gain.Value = 0f;
            Read(mess.GainList["In0"]);
            ReadPresetInfo();
            Assert.Equal(new object[] { 3u, -9f }, new object[] { mess.CurrentPreset, mess.GainList["In0"].Gain.Value });

            // btnDelete_Click
            ProDelPreset del = new ProDelPreset();
            // 1u << 3 = 8 sets only bit 3, so only preset 3 is deleted.
            del.Valid = 1u << 3;
            Await(1, () => FrameBuild.BuildFrame(dr, del, CFunIndex.FunPresetDel, true));
            ReadPresetInfo();
            // Preset 1 is expected to stay flagged while preset 3 is cleared.
            Assert.Equal(new byte[] { 1, 0 }, new[] { mess.PresetFlag[1], mess.PresetFlag[3] });
        }

        /// <summary>
        /// Job 20: FrmPCPresent.btnExport_Click keeps the settings in a file (BuildArchive,
        /// AppCommon.SaveFac); btnImport_Click puts them into the model (TbCurrPreset) and
        /// DevDataOpr.LoadFile sends every module (GetDevParam PropertyTotal). Every panel's edit
        /// comes back from the device after the trip.
        /// </summary>
        [Fact]
        public void J20_ParmFileCarriesEverySettingToTheDevice()
        {
            // Applies every panel edit from the Edits table at once.
            foreach (var e in Edits.Values)
                e.Edit(mess);
            // A snapshot of the edited model's module frames, compared after the file round trip
            // and again after the device round trip.
            byte[][] edited = Modules();
            uint[] sources = { mess.AudioNoiseList["In1"].InputMode.Mode, mess.NoiseMux.InputMode.Mode };
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".Parm");
            try
            {
                DevFactory fac = new DevFactory();
                fac.DevUint = dr["unit"].ToString();
                // The package holds a single preset: the current settings as an archive, under the
                // unit's name.
                fac.PresetNames = new[] { fac.DevUint };
                fac.Presets = new[] { AppCommon.BuildArchive(dr) };
                fac.ProId = Convert.ToUInt32(dr["proid"].ToString());
                AppCommon.SaveFac(fac, path);

                // The model is reset before the file is read, so the values compared next can only
                // come from the file.
                Reload();
                DevFactory f = (DevFactory)ObjHelper.DeserializeObject(File.ReadAllBytes(path));
                Assert.Equal(dr["proid"].ToString(), f.ProId.ToString());
                // TbCurrPreset applies the stored archive to the model; equal module frames show
                // that every setting survived the file.
                AppCommon.TbCurrPreset(mess, f.Presets[0]);
                Assert.Equal(edited, Modules());
                // the test-signal sources, which the module queue leaves out
                Assert.Equal(sources, new[] { mess.AudioNoiseList["In1"].InputMode.Mode, mess.NoiseMux.InputMode.Mode });
                // Sends every module write, as loading the file does.
                Send(AppCommon.GetDevParam(dr, CFunIndex.PropertyTotal, 0, false));
            }
            finally
            {
                File.Delete(path);
            }

            // The model is reset again and read from the device, so equality here shows the device
            // now holds every edit.
            Reload();
            Send(AppCommon.GetDevParam(dr, CFunIndex.PresetTotalInfo, 0, false));
            Assert.Equal(edited, Modules());
        }

        /// <summary>The module writes of the model, as LoadFile sends them.</summary>
        byte[][] Modules()
        {
            // Reads a ushort at byte offset 10 of each frame's data and keeps only frames whose
            // value there equals PropertyTotal, dropping the queue's other frames.
            return AppCommon.GetDevParam(dr, CFunIndex.PropertyTotal, 0, false)
                .Where(f => BitConverter.ToUInt16(f.Data, 10) == (ushort)CFunIndex.PropertyTotal)
                .Select(f => f.Data).ToArray();
        }

        /// <summary>
        /// Job 21: DevDataOpr.SaveFactory reads each used preset from the device into the .Fac
        /// package; LoadFactory clears the device's presets and writes each one back with its name.
        /// </summary>
        [Fact]
        public void J21_FacPackageCarriesThePresetsToTheDevice()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".Fac");
            try
            {
                // Stores -5 as preset 4, then sets the live gain back to 0, so the preset and the
                // current settings differ.
                mess.GainList["In1"].Gain.Value = -5f;
                Await(1, () => FrameBuild.UpdateAm(dr, mess.GainList["In1"]));
                StorePreset(4, "Live");
                mess.GainList["In1"].Gain.Value = 0f;
                Await(1, () => FrameBuild.UpdateAm(dr, mess.GainList["In1"]));
                // Refreshes PresetFlag and the names from the device before the package is built
                // from them.
                ReadPresetInfo();

                // SaveFactory
                DevFactory fac = new DevFactory();
                fac.DevUint = dr["unit"].ToString();
                // Array.Clone gives the package its own array, so the Reload below cannot change
                // the saved names.
                fac.PresetNames = (string[])mess.ArchiveNames.Clone();
                // 32 slots: slot 0 holds the current settings, and the loop fills flagged presets
                // from 2 to 31.
                fac.Presets = new DevArchive[32];
                fac.ProId = Convert.ToUInt32(dr["proid"].ToString());
                fac.Presets[0] = AppCommon.BuildArchive(dr);
                fac.CurrentPreset = mess.CurrentPreset;
                fac.BootPreset = mess.BootPreset;
                for (byte i = 2; i < 32; i++)
                {
                    if (mess.PresetFlag[i] != 1) continue;
                    // Reading a preset overwrites the model, so each preset is archived
                    // immediately after its read.
                    Send(AppCommon.GetDevParam(dr, CFunIndex.PresetTotalInfo, i, false));
                    fac.Presets[i] = AppCommon.BuildArchive(dr);
                }
                // Puts the current settings back into the model after the preset reads replaced
                // them.
                AppCommon.TbCurrPreset(mess, fac.Presets[0]);
                AppCommon.SaveFac(fac, path);

                // LoadFactory
                Reload();
                DevFactory f = (DevFactory)ObjHelper.DeserializeObject(File.ReadAllBytes(path));
                ProDelPreset clear = new ProDelPreset();
                // 0xfffffffc has bits 2 to 31 set and bits 0 and 1 clear, so presets 2 to 31 are
                // cleared, matching the loop's range.
                clear.Valid = 0xfffffffc;
                Await(1, () => FrameBuild.BuildFrame(dr, clear, CFunIndex.DelPreset, false));
                for (uint i = 2; i < f.Presets.Length; i++)
                {
                    if (f.Presets[i] == null) continue;
                    // The preset is loaded into the model so GetDevParam queues its values.
                    AppCommon.TbCurrPreset(mess, f.Presets[i]);
                    ProPresetCopy copy = new ProPresetCopy();
                    copy.PresetNo = i;
                    // SaveFlag 1 is sent and answered before the module writes; SaveFlag 2 goes
                    // after them and the name, bracketing the preset's data.
                    copy.SaveFlag = 1;
                    Await(1, () => FrameBuild.BuildFrame(dr, copy, CFunIndex.ExportPreset, false));
                    Queue<DataFrame> q = AppCommon.GetDevParam(dr, CFunIndex.PropertyTotal, 0, false);
                    ProPresetSave name = new ProPresetSave();
                    name.PresetNo = i;
                    // The name is padded with spaces to the 20 characters the save frame carries.
                    name.PresetName = DataOpr.ToString(f.PresetNames[i], "{0}", "").PadRight(20, ' ').ToCharArray();
                    q.Enqueue(FrameBuild.BuildFrame(dr, name, CFunIndex.PresetName));
                    copy.SaveFlag = 2;
                    q.Enqueue(FrameBuild.BuildFrame(dr, copy, CFunIndex.ExportPreset));
                    Send(q);
                }
            }
            finally
            {
                File.Delete(path);
            }

            // After a reset, a name query and a read of preset 4 have to bring "Live" and -5 back
            // from the device.
            Reload();
            ReadPresetInfo(4);
            Send(AppCommon.GetDevParam(dr, CFunIndex.PresetTotalInfo, 4, false));
            Assert.Equal(new object[] { (byte)1, "Live", -5f },
                         new object[] { mess.PresetFlag[4], mess.ArchiveNames[4], mess.GainList["In1"].Gain.Value });
        }

        /// <summary>Job 12: FrmDeviceManage.btnUpdateName_Click, then the names and version read.</summary>
        [Fact]
        public void J12_DeviceAndFactoryNamesReachTheDeviceAndReadBack()
        {
            // Both names are padded with NUL characters to 24, and one answer is awaited for each
            // of the two set frames.
            mess.DevName.DevName = "Hall B".PadRight(24, '\0').ToCharArray();
            mess.FactoryName.FactoryName = "Acme".PadRight(24, '\0').ToCharArray();
            Await(2, () =>
            {
                FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.CSetDevName, false);
                FrameBuild.BuildFrame(dr, mess.FactoryName, CFunIndex.CSetFactoryName, false);
            });

            // The model is reset first, so the three reads must refill the version and both names
            // from the device.
            Reload();
            Await(3, () =>
            {
                FrameBuild.BuildFrame(dr, mess.HardwareVer, CFunIndex.CMD_VD_GETVERSION, false);
                FrameBuild.BuildFrame(dr, mess.FactoryName, CFunIndex.CMD_VD_GETFACTORYNAME, false);
                FrameBuild.BuildFrame(dr, mess.DevName, CFunIndex.CMD_VD_GETDEVNAME, false);
            });
            Assert.Equal("Hall B", mess.DevName.ToString());
            // The factory name is compared as raw characters with the NUL padding trimmed.
            Assert.Equal("Acme", new string(mess.FactoryName.FactoryName).TrimEnd('\0'));
            Assert.Contains("DA3024A", mess.HardwareVer.ToString());
        }

        /// <summary>
        /// Jobs 11 and 37: the tile of a DIF440 (DA3044) polls signal presence
        /// (DeviceItem.TimerUpdate_Elapsed); muting an input on its panel (DIF440_Channel
        /// btnMute_Click) puts that input's light out.
        /// </summary>
        [Fact]
        public void J11_J37_Dif440SignalLightsFollowAMutedInput()
        {
            int port = StandIn.FreeTcpPort();
            StandIn dif = new StandIn("DA3044 --ip 127.0.0.2 --tcp " + port);
            try
            {
                TcpSend.CloseTCP("127.0.0.1");
                // AddOnlineDevice builds the row for the device at 127.0.0.2.
                DataRow row = Rig.AddOnlineDevice("127.0.0.2", CSysMess.Prototype.TCP);
                DevMess m = (DevMess)row["mess"];
                Rig.Until(() => TcpSend.ConnectTCP("127.0.0.2", port), 5000);
                // Mutes In1 and writes it, so that input's signal light should go out.
                m.GainList["In1"].Gain.Mute = 1;
                Await(1, () => FrameBuild.UpdateAm(row, m.GainList["In1"]));
                // A single read is issued through In0, and the assertion expects it to fill both
                // In0 and In1 presence.
                Await(1, () => FrameBuild.BuildFrame(row, m.SignalPresence["In0"], CFunIndex.fSignalPresence_Read, false));
                Assert.Equal(new[] { 1u, 0u }, new[] { m.SignalPresence["In0"].Signal.Presence, m.SignalPresence["In1"].Signal.Presence });
            }
            finally
            {
                dif.Dispose();
                TcpSend.CloseTCP("127.0.0.2");
            }
        }

        /// <summary>
        /// What each panel's handler edits (jobs 14, 18, 24-36): the parameter objects, and the
        /// edit. All panels then send the same way, FrameBuild.UpdateAm(row, pro), so one test:
        /// the write reaches the device and a read through DataReceive brings the same values back.
        /// </summary>
        static readonly Dictionary<string, (Func<DevMess, object[]> Of, Action<DevMess> Edit)> Edits = new Dictionary<string, (Func<DevMess, object[]>, Action<DevMess>)>
        {
            // Of takes the model as an argument, so the same objects can be picked again from the
            // reset model; toggles (^= 1) and the (x + 1) % 3 cycles always change a value,
            // whatever its default.
            ["14 channel name"] = (m => new object[] { m.ChannelNames["Out1"] },
                m => m.ChannelNames["Out1"].Chanel_Name_Set.Name = "Stage".PadRight(8, '\0').ToCharArray()),
            ["18 camera tracking"] = (m => new object[] { m.CameraFunctionSet },
                m => { m.CameraFunctionSet.CameraFuncSet.OnOff ^= 1; m.CameraFunctionSet.CameraFuncSet.Thrd = -40f; }),
            ["24 strip mute, phase"] = (m => new object[] { m.GainList["In1"] },
                m => { m.GainList["In1"].Gain.Mute ^= 1; m.GainList["In1"].Gain.Phase ^= 1; }),
            ["25 input mode, 48 V"] = (m => new object[] { m.InputModeList["In0-In1"], m.PowerList["In1"] },
                m => { m.InputModeList["In0-In1"].InputMode.Mode = 2; m.PowerList["In1"].PhantomPower.Power ^= 1; m.PowerList["In1"].PhantomPower.SensitivityLevel = 1; }),
            ["26 test signal"] = (m => new object[] { m.DevSineWave, m.NoiseMux, m.AudioNoiseList["In1"] },
                m => { m.DevSineWave.SineWave.Freq = 2000; m.DevSineWave.SineWave.OnOff ^= 1; m.NoiseMux.InputMode.Mode = (m.NoiseMux.InputMode.Mode + 1) % 3; m.AudioNoiseList["In1"].InputMode.Mode = (m.AudioNoiseList["In1"].InputMode.Mode + 1) % 3; }),
            ["27 AFC"] = (m => new object[] { m.FeedBackList["In1"], m.FeedBackLevelList["In1"] },
                m => { m.FeedBackList["In1"].FeedBack.On_Off ^= 1; m.FeedBackLevelList["In1"].FeedBackLevel.Level = 2; }),
            ["28 noise gate"] = (m => new object[] { m.NoiseGateList["In1"], m.NgBypassList["In1"] },
                m => { m.NoiseGateList["In1"].RmsDrc.Thrd = -50f; m.NoiseGateList["In1"].RmsDrc.Attack = 20; m.NgBypassList["In1"].Bypass.BpValue ^= 1; }),
            ["29 PEQ, HPF, LPF"] = (m => new object[] { m.PeqList["Out2"][5], m.HpfList["In1"], m.LpfList["Out2"] },
                m => { m.PeqList["Out2"][5].Peq.Gain = 4.5f; m.PeqList["Out2"][5].Peq.Q = 2f; m.HpfList["In1"].Hlpf.Fc = 120; m.LpfList["Out2"].Hlpf.Bypass ^= 1; }),
            ["30 delay"] = (m => new object[] { m.DelayList["Out2"] },
                m => { m.DelayList["Out2"].Delay.Time = 12.5f; m.DelayList["Out2"].Delay.Bypass ^= 1; }),
            ["31 expander"] = (m => new object[] { m.ExtendList["In1"], m.ExtendBypassList["In1"] },
                m => { m.ExtendList["In1"].RmsDrc.Ratio = 3f; m.ExtendBypassList["In1"].Bypass.BpValue ^= 1; }),
            ["32 auto-mixer"] = (m => new object[] { m.AutoMixInList["In1"], m.AutoMixOut, m.MixerList["AutoMix-Out1"] },
                m => { m.AutoMixInList["In1"].Mixer.Pre_Gain = -3.5f; m.AutoMixOut.Mixer.Slope = 3f; m.AutoMixOut.Mixer.Out_Gain = -6f; m.MixerList["AutoMix-Out1"].Mixer.Mute ^= 1; }),
            ["33 matrix"] = (m => new object[] { m.MixerList["In1-Out2"] },
                m => { m.MixerList["In1-Out2"].Mixer.Gain = -6f; m.MixerList["In1-Out2"].Mixer.Mute ^= 1; }),
            ["34 compressor"] = (m => new object[] { m.CompList["Out2"], m.CompBypassList["Out2"] },
                m => { m.CompList["Out2"].RmsDrc.Thrd = -12f; m.CompList["Out2"].RmsDrc.Ratio = 4f; m.CompBypassList["Out2"].Bypass.BpValue ^= 1; }),
            ["35 limiter"] = (m => new object[] { m.ClipList["Out2"], m.ClipBypassList["Out2"] },
                m => { m.ClipList["Out2"].PeakDrc.Thrd = -3f; m.ClipBypassList["Out2"].Bypass.BpValue ^= 1; }),
            ["36 output, master"] = (m => new object[] { m.GainList["Out2"], m.G_Gain },
                m => { m.GainList["Out2"].Gain.Value = -4f; m.G_Gain.Gain.Value = -2f; }),
        };

        /// <summary>
        /// One theory row per key of Edits.
        /// </summary>
        public static IEnumerable<object[]> Panels()
        {
            return Edits.Keys.Select(k => new object[] { k });
        }

        /// <summary>
        /// The bytes a PropertyTotal write of the object would carry, used to compare values by
        /// their wire form.
        /// </summary>
        byte[] Wire(object pro)
        {
            return FrameBuild.BuildFrame(dr, pro, CFunIndex.PropertyTotal).Data;
        }

        [Theory]
        [MemberData(nameof(Panels))]
        public void PanelEditReachesTheDeviceAndReadsBack(string panel)
        {
            object[] pros = Edits[panel].Of(mess);
            // Captured before the edit, so the check below can prove the edit changed each
            // object's wire form.
            byte[][] before = pros.Select(Wire).ToArray();
            Edits[panel].Edit(mess);
            byte[][] sent = pros.Select(Wire).ToArray();
            for (int i = 0; i < pros.Length; i++)
                Assert.NotEqual(before[i], sent[i]);
            Await(pros.Length, () => Array.ForEach(pros, p => FrameBuild.UpdateAm(dr, p)));

            Reload();
            // The objects are picked again after Reload, because Reload replaced the model's
            // property values and the earlier references no longer belong to it.
            object[] back = Edits[panel].Of(mess);
            Read(back);
            Assert.Equal(sent, back.Select(Wire).ToArray());
        }
    }
}

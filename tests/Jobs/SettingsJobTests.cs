/*
 * Tests jobs whose results stay on the PC: opening a project with a boot preset, EQ preset files,
 * the language choice, and the mic noise-gate defaults. The tests share the static CSysMess tables
 * and settings with other classes in the same collection. Each test restores what it changes, such
 * as the language or the settings file, in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevOperate;
using WpfApp.Operation;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>The jobs that keep their result on the PC: EQ presets, language, mic NG defaults.</summary>
    [Collection("CSysMess")]
    public class SettingsJobTests
    {
        static SettingsJobTests()
        {
            // The tables are loaded only when DevListDt is still null, so tables already loaded in
            // the shared state are kept.
            if (CSysMess.DevListDt == null) CSysMess.LoadTables();
        }

        /// <summary>
        /// Jobs 2/3, the branch ProjectFileTests leaves out: a device that starts from a stored
        /// preset (a read device reports boot preset 1, BiultNet keeps slot 1 "Default") gets that
        /// preset applied when the project opens (ResolveRow → TbCurrPreset), test-signal sources
        /// included.
        /// </summary>
        [Fact]
        public void J02_ProjectWithABootPresetOpensWithItsTestSignalSources()
        {
            // Resets the project table, then fills a device row by hand with the columns that
            // project saving and opening use.
            DevHelper.InlitTable();
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = "dev-a";
            dr["proid"] = 5u;
            dr["xh"] = 1;
            dr["unit"] = "DA3024A";
            dr["read"] = "F";
            dr["addr1"] = 0u;
            dr["addr"] = (ushort)0;
            dr["cpuid"] = 0;
            dr["PortType"] = 0;
            dr["dt"] = CSysMess.ModuleDt[5];
            dr["defdt"] = CSysMess.DefValueDt[5];
            dr["defobj"] = CSysMess.ParamsDefMap[5];
            // The row is added to the project table before the model is built on it; PcSave saves
            // from this table.
            CSysMess.ProjectDt.Rows.Add(dr);
            DevMess m = DevHelper.InlitDevMess(CSysMess.ModuleDt[5], CSysMess.DefValueDt[5], dr, CSysMess.ProInterface["5"]);
            dr["mess"] = m;
            DevHelper.InitlRoute(dr);
            // the EQ preset slots BiultNet.AddNewDevice gives each channel
            dr["eqshownum"] = m.InputNames.Keys.Select(k => m.PeqList[k].Length).ToList();
            foreach (string ch in m.PeqList.Keys)
            {
                // Each channel gets EqPresetCount preset slots, each holding as many bands as that
                // channel's PEQ list.
                m.EqPreset.Add(ch, new ProPeq[CSysMess.EqPresetCount, m.PeqList[ch].Length]);
                m.EqPresetNames.Add(ch, new string[CSysMess.EqPresetCount]);
            }
            // HPF and LPF preset slots are made only for output channels.
            foreach (string ch in m.OutputNames.Keys)
            {
                m.HpfPreset.Add(ch, new ProHlpf[CSysMess.EqPresetCount]);
                m.LpfPreset.Add(ch, new ProHlpf[CSysMess.EqPresetCount]);
            }
            // The test-signal sources are moved off their defaults (1 and 2) before archiving, so
            // only the preset can carry these values.
            m.NoiseMux.InputMode.Mode = 1;
            m.AudioNoiseList["In1"].InputMode.Mode = 2;
            // Slot 1 holds the archive, is flagged, and is the boot preset, which is the branch
            // that applies a preset when the project opens.
            m.Aarhive[1] = AppCommon.BuildArchive(dr);
            m.PresetFlag[1] = 1;
            m.BootPreset = 1;
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".NetPro");
            try
            {
                Assert.True(AppCommon.PcSave(path));
                // The rows are cleared, so the row read below can only have come from the saved
                // file.
                CSysMess.ProjectDt.Rows.Clear();
                AppCommon.ResolvePcSave((SysPreset)ObjHelper.DeserializeObject(File.ReadAllBytes(path)));
            }
            finally
            {
                File.Delete(path);
            }

            DevMess back = (DevMess)CSysMess.ProjectDt.Rows[0]["mess"];
            // The sources match the archived 1 and 2, so opening the project applied the boot
            // preset.
            Assert.Equal(new[] { 1u, 2u }, new[] { back.NoiseMux.InputMode.Mode, back.AudioNoiseList["In1"].InputMode.Mode });
        }

        /// <summary>
        /// Job 22: FrmEQPresent.SavePresent keeps an output channel's PEQ bands and filters in a
        /// file (CCommon.SaveEqPreset); btnUse_Click reads it (CCommon.ReadEqPreset) into another
        /// channel.
        /// </summary>
        [Fact]
        public void J22_EqPresetFileCarriesAChannelsFilters()
        {
            DevHelper.InlitTable();
            DataRow dr = CSysMess.ProjectDt.NewRow();
            DevMess m = DevHelper.InlitDevMess(CSysMess.ModuleDt[5], CSysMess.DefValueDt[5], dr, CSysMess.ProInterface["5"]);
            // A band gain of 6 and an HPF cutoff of 80 mark values the preset file has to carry.
            m.PeqList["Out1"][2].Peq.Gain = 6f;
            m.HpfList["Out1"].Hlpf.Fc = 80;
            DevEqPreset model = new DevEqPreset();
            model.Index = 3;
            model.ProId = 5;
            model.Unit = "DA3024A";
            model.InOrOut = 2;
            // Each band and filter is cloned, so the saved model does not share objects with the
            // live model.
            model.EqPreset = m.PeqList["Out1"].Select(p => (ProPeq)p.Clone()).ToArray();
            model.HpfPreset = (ProHlpf)m.HpfList["Out1"].Clone();
            model.LpfPreset = (ProHlpf)m.LpfList["Out1"].Clone();
            // A fresh directory keeps the preset file apart and is deleted with its contents
            // afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "Vocal.EOut24A");
                Assert.True(CCommon.SaveEqPreset(model, path));
                DevEqPreset back = CCommon.ReadEqPreset(path);
                // Applies the file's bands and HPF to Out3, a channel other than the one saved, as
                // using a preset on another channel does.
                for (int i = 0; i < m.OutPeqCount; i++)
                    m.PeqList["Out3"][i].Peq = (Peq)back.EqPreset[i].Peq.Clone();
                m.HpfList["Out3"].Hlpf = (Hlpf)back.HpfPreset.Hlpf.Clone();
                Assert.Equal(new object[] { 3, 2, 6f, 80u },
                             new object[] { back.Index, back.InOrOut, m.PeqList["Out3"][2].Peq.Gain, m.HpfList["Out3"].Hlpf.Fc });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Job 38: choosing a language (MainWindow.btnLanguage_Click sets CSysMess.SysLang) tells
        /// every window, and the texts they look up come in that language; every text of the
        /// table is there in all three languages.
        /// </summary>
        [Fact]
        public void J38_LanguageChoiceReachesTheWindowsAndTheirTexts()
        {
            string lang = CSysMess.SysLang;
            int told = 0;
            Action onChanged = () => told++;
            // Counts the change notifications the windows would receive.
            CSysMess.CurLanguageChanged += onChanged;
            try
            {
                CSysMess.SysLang = "L003";
                // L003 gives English and L002 gives Chinese for the same message key.
                Assert.Equal("The serial port could not be opened.", AppCommon.GetText("FrmMessageBox", "M0004"));
                CSysMess.SysLang = "L002";
                Assert.Equal("串口打開失敗。", AppCommon.GetText("FrmMessageBox", "M0004"));
                // Two assignments give two notifications, and SystemSet.SysLang follows the last
                // choice.
                Assert.Equal(new object[] { 2, "L002" }, new object[] { told, CSysMess.SystemSet.SysLang });
            }
            finally
            {
                CSysMess.CurLanguageChanged -= onChanged;
                CSysMess.SysLang = lang;
            }
            // Groups text rows by class, control and property; any group whose distinct language
            // ids do not number three is reported.
            IEnumerable<string> partial = CSysMess.TextDt.Rows.Cast<DataRow>()
                .GroupBy(r => r["class"] + "." + r["ctrl"] + "." + r["prop"])
                .Where(g => g.Select(r => r["langid"].ToString()).Distinct().Count() != 3)
                .Select(g => g.Key);
            Assert.Empty(partial);
        }

        /// <summary>
        /// Job 42: FrmNGSetting.btnOK_Click stores the three mic noise-gate defaults in SystemSet
        /// and saves it (CCommon.SaveSystemSet); the next start reads them back
        /// (AppCommon.InitiSystemSet), with the language.
        /// </summary>
        [Fact]
        public void J42_MicNoiseGateDefaultsAreKeptForTheNextStart()
        {
            // The settings file lives next to the program; its bytes are kept, so the file can be
            // put back afterwards or deleted if none existed.
            string file = Path.Combine(Application.StartupPath, "SystemSet.dat");
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            SystemSet set = CSysMess.SystemSet;
            string lang = CSysMess.SysLang;
            try
            {
                // A fresh SystemSet with a known language and three gate entries, which is what
                // saving writes.
                CSysMess.SystemSet = new SystemSet();
                CSysMess.SystemSet.SysLang = "L003";
                CSysMess.SystemSet.MicNG = new List<MicNoiseGate>
                {
                    new MicNoiseGate { MicMode = MicNoiseGateMode.Line, OnSwitch = false, Thrd = -60f, Attack = 10 },
                    new MicNoiseGate { MicMode = MicNoiseGateMode.Mic0, OnSwitch = true, Thrd = -45f, Attack = 5 },
                    new MicNoiseGate { MicMode = MicNoiseGateMode.Mic2Beam, OnSwitch = true, Thrd = -38f, Attack = 3 },
                };
                Assert.True(CCommon.SaveSystemSet());

                // Clearing SystemSet means the values checked below must come from the file that
                // InitiSystemSet reads.
                CSysMess.SystemSet = null;
                AppCommon.InitiSystemSet(Application.StartupPath);

                List<MicNoiseGate> ng = CSysMess.SystemSet.MicNG;
                Assert.Equal(new object[] { "L003", "L003", 3 }, new object[] { CSysMess.SysLang, CSysMess.SystemSet.SysLang, ng.Count });
                // FrmInput.SetDefaultNG looks them up as Mic1 / Mic2
                MicNoiseGate mic2 = ng.First(g => g.MicMode == MicNoiseGateMode.Mic2);
                Assert.Equal(new object[] { true, -38f, 3u }, new object[] { mic2.OnSwitch, mic2.Thrd, mic2.Attack });
                Assert.Equal(-45f, ng.First(g => g.MicMode == MicNoiseGateMode.Mic1).Thrd);
            }
            finally
            {
                // Restores the shared settings object, the language, and the file, even when an
                // assertion fails.
                CSysMess.SystemSet = set;
                CSysMess.SysLang = lang;
                if (kept != null) File.WriteAllBytes(file, kept);
                else File.Delete(file);
            }
        }
    }
}

/*
 * Saves a project to a temporary file and opens it again through the program's save and load code,
 * checking rows, names and settings. `AddDevice` builds an offline row with its archive, routing
 * and EQ preset slots set up the way discovery builds them, since the save code reads them. A
 * second test checks that a failed save returns false and keeps the earlier save path. The class
 * shares the `CSysMess` collection because it resets static project tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using AppHelper;
using DevOperate;
using WpfApp.Operation;
using Xunit;

namespace Tests.WpfApp
{
    /// <summary>
    /// J3 save project (MainWindow.PcSave → AppCommon.PcSave) and J2 open project
    /// (MainWindow.OpenProSave → ObjHelper.DeserializeObject → AppCommon.ResolvePcSave).
    /// </summary>
    [Collection("CSysMess")]
    public class ProjectFileTests
    {
        static ProjectFileTests()
        {
            // Model tables are loaded once, before the first test in the class runs.
            CSysMess.LoadTables();
        }

        /// <summary>
        /// An offline device row as BiultNet.AddNewDevice builds it (that class holds the window,
        /// so it does not load without WPF).
        /// </summary>
        private static DataRow AddDevice(string guid, uint proid)
        {
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["guid"] = guid;
            dr["proid"] = proid;
            dr["read"] = "F";
            // `AutoId` picks the next value of the `xh` column in `ProjectDt`, so each added row
            // gets its own serial number.
            dr["xh"] = CCommon.AutoId("", 0, "xh", CSysMess.ProjectDt);
            dr["addr1"] = 0u;
            dr["addr"] = (ushort)0;
            dr["cpuid"] = 0;
            dr["unit"] = CSysMess.DevListDt.Select("proid=" + proid)[0]["devname"];
            dr["dt"] = CSysMess.ModuleDt[proid];
            dr["defdt"] = CSysMess.DefValueDt[proid];
            dr["defobj"] = CSysMess.ParamsDefMap[proid];
            dr["PortType"] = 0;
            CSysMess.ProjectDt.Rows.Add(dr);
            DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[proid], CSysMess.DefValueDt[proid], dr, CSysMess.ProInterface[proid.ToString()]);
            dr["mess"] = mess;
            // Archive slot 1 is filled from the row and marked in use by `PresetFlag[1]`, with the
            // name "Default".
            mess.Aarhive[1] = AppCommon.BuildArchive(dr);
            mess.PresetFlag = new byte[32];
            mess.PresetFlag[1] = 1;
            mess.ArchiveNames[1] = "Default";
            DevHelper.InitlRoute(dr);
            List<int> peqlists = new List<int>();
            foreach (string name in mess.InputNames.Keys)
            {
                peqlists.Add(mess.PeqList[name].Length);
                mess.EqPreset.Add(name, new ProPeq[CSysMess.EqPresetCount, mess.InPeqCount]);
                mess.EqPresetNames.Add(name, new string[CSysMess.EqPresetCount]);
            }
            // `eqshownum` holds one PEQ band count per input, in the order of `InputNames`' keys.
            dr["eqshownum"] = peqlists;
            foreach (string name in mess.OutputNames.Keys)
            {
                mess.EqPreset.Add(name, new ProPeq[CSysMess.EqPresetCount, mess.OutPeqCount]);
                mess.HpfPreset.Add(name, new ProHlpf[CSysMess.EqPresetCount]);
                mess.LpfPreset.Add(name, new ProHlpf[CSysMess.EqPresetCount]);
                mess.EqPresetNames.Add(name, new string[CSysMess.EqPresetCount]);
            }
            return dr;
        }

        [Fact]
        public void ASavedProjectOpensWithItsDevicesNamesAndSettings()
        {
            // Both tables are cleared so that `InlitTable` starts from nothing, leaving only the
            // two rows added below.
            CSysMess.ProjectDt = null;
            CSysMess.GroupDt = null;
            DevHelper.InlitTable();
            DataRow dr = AddDevice("dev-a", 5);
            AddDevice("dev-b", 7);
            dr["devname"] = "Stage";
            DevMess mess = (DevMess)dr["mess"];
            mess.GainList["In1"].Gain.Mute = 1;
            mess.GainList["Out3"].Gain.Value = -12.5f;
            mess.OutputNames["Out0"] = "Main";
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".NetPro");
            try
            {
                Assert.True(AppCommon.PcSave(path));
                Assert.Equal(path, CSysMess.SavePath);

                // Rows are cleared before loading, so every row checked afterwards must come from
                // the file.
                CSysMess.ProjectDt.Rows.Clear();
                AppCommon.ResolvePcSave((SysPreset)ObjHelper.DeserializeObject(File.ReadAllBytes(path)));
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Equal(new object[] { "dev-a", "dev-b" }, new object[] { CSysMess.ProjectDt.Rows[0]["guid"], CSysMess.ProjectDt.Rows[1]["guid"] });
            DataRow back = CSysMess.ProjectDt.Rows[0];
            DevMess m = (DevMess)back["mess"];
            Assert.Equal(new object[] { 5u, "Stage", "DA3024A", "F", false },
                         new object[] { back["proid"], back["devname"], back["unit"], back["read"], m.Online });
            Assert.Equal(new object[] { (byte)1, (byte)0, -12.5f, "Main" },
                         new object[] { m.GainList["In1"].Gain.Mute, m.GainList["In0"].Gain.Mute, m.GainList["Out3"].Gain.Value, m.OutputNames["Out0"] });
            // The second device's output count and signal entries come from its model, which shows
            // that an unchanged device is rebuilt correctly as well.
            Assert.Equal(4, ((DevMess)CSysMess.ProjectDt.Rows[1]["mess"]).OutputNum);
            // the DA3044's signal lights come from its model tables (the file holds none)
            Assert.Equal(new[] { "In0", "In1", "In2", "In3", "Out0", "Out1", "Out2", "Out3" }, ((DevMess)CSysMess.ProjectDt.Rows[1]["mess"]).SignalPresence.Keys);
        }

        [Fact]
        public void SavingToAnUnwritablePathFailsAndKeepsTheSavedPath()
        {
            CSysMess.ProjectDt = null;
            DevHelper.InlitTable();
            AddDevice("dev-a", 1);
            CSysMess.SavePath = "before";

            // The path lies inside a directory that does not exist, so writing must fail; unlike
            // the successful save above, `SavePath` keeps its old value.
            Assert.False(AppCommon.PcSave(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.NetPro")));
            Assert.Equal("before", CSysMess.SavePath);
        }
    }
}

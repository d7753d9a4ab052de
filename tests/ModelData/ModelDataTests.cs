/*
 * Checks that DevHelper.InlitDevMess builds, for every model row loaded by CSysMess.LoadTables,
 * channel lists whose counts match the two digits in the model name. It then checks the param
 * query and CCommon.AutoSql against the loaded database. The static constructor loads the tables
 * before the MemberData source enumerates DevListDt.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevOperate;
using Xunit;

namespace Tests.ModelData
{
    /// <summary>
    /// The start loads the model data (CSysMess.LoadTables); adding a device of a model builds its
    /// DevMess from that model's module and default tables (BiultNet.InitiDevice, MainWindow.AddNewDevice).
    /// </summary>
    [Collection("CSysMess")]
    public class ModelDataTests
    {
        static ModelDataTests()
        {
            CSysMess.LoadTables();
        }

        /// <summary>
        /// One theory case per model row, so models in the data are covered without editing this
        /// file.
        /// </summary>
        public static IEnumerable<object[]> Models()
        {
            foreach (DataRow dr in CSysMess.DevListDt.Rows)
                yield return new object[] { dr["devname"].ToString() };
        }

        [Theory]
        [MemberData(nameof(Models))]
        public void EachModelBuildsADevMessWithTheChannelsOfItsName(string model)
        {
            // DA30<inputs><outputs>
            int ins = model[4] - '0', outs = model[5] - '0';
            // Looks up the same row the name came from; for a name such as DA3048 the digits give
            // 4 inputs and 8 outputs.
            DataRow item = CSysMess.DevListDt.Select("devname='" + model + "'")[0];
            uint proid = (uint)item["proid"];
            DevHelper.InlitTable();
            DataRow dr = CSysMess.ProjectDt.NewRow();
            dr["proid"] = proid;

            DevMess mess = DevHelper.InlitDevMess(CSysMess.ModuleDt[proid], CSysMess.DefValueDt[proid], dr,
                                                  CSysMess.ProInterface[proid.ToString()]);

            // InlitDevMess swallows errors; ModuleList is set only when every module loaded
            Assert.NotNull(mess.ModuleList);
            // InlitDevMess also writes the counts into the row, so both places are checked, for
            // example 4 and 8 for a 4-in, 8-out model.
            Assert.Equal(new object[] { ins, outs, ins, outs }, new object[] { mess.InputNum, mess.OutputNum, dr["inputnum"], dr["outputnum"] });
            // One gain per input and per output.
            Assert.Equal(ins + outs, mess.GainList.Count);
            // DF45 models also carry AFC, camera and the auto-mixer, whose page is a fixed 8 x 8 block
            // (FrmAutoMix: eight "AutoMix-Out" buttons, eight AutoMixChannels)
            bool full = (DevInterface)item["interface"] == DevInterface.DF45;
            // One mixer crosspoint per input-output pair, for example 4 × 8 = 32, plus the 8
            // auto-mixer entries on DF45 models.
            Assert.Equal(ins * outs + (full ? 8 : 0), mess.MixerList.Count);
            Assert.Equal(full ? 8 : 0, mess.AutoMixInList.Count);
            Assert.Equal(new object[] { full, full ? ins : 0, full ? ins : 0 },
                         new object[] { mess.AutoMixOut != null, mess.FeedBackList.Count, mess.CameraChannelSet.Count });
            Assert.Equal("In A", mess.InputNames["In0"]);
            Assert.Equal("Out " + outs, mess.OutputNames["Out" + (outs - 1)]);
            Assert.Equal(new[] { "IN A", "OUT 1" }, new[] { mess.ChannelNames["In0"].Chanel_Name_Set.NameText, mess.ChannelNames["Out0"].Chanel_Name_Set.NameText });
            // Each output starts with these default PEQ bands in this frequency order.
            Assert.Equal(new uint[] { 31, 63, 125, 250, 1000, 2000, 4000, 16000 }, mess.PeqList["Out0"].Select(p => p.Peq.Fc));
            // the DIF440 panels show a signal light per channel
            bool dif = (DevInterface)item["interface"] == DevInterface.DIF440;
            Assert.Equal(dif ? ins + outs : 0, mess.SignalPresence.Count);

            // each output is routed from one input
            dr["mess"] = mess;
            // InitlRoute takes the DevMess from the row, so it must be stored there first.
            DevHelper.InitlRoute(dr);
            Assert.Equal(outs, ((List<string>)dr["routelist"]).Count);
        }

        [Fact]
        public void TheParamQueryOfLinkOprReturnsTheEnabledRowsOfOneModel()
        {
            // the statement LinkOpr.Reset runs
            DataTable dt = CSysMess.DB.ExecSql("select * from param where proid=" + 9u + " and enable = 'T'");

            // 9 is a model with enabled rows, and 99 one with none.
            Assert.NotEmpty(dt.Rows);
            // Values come back typed: proid as uint, enable as text.
            Assert.All(dt.Rows.Cast<DataRow>(), r => Assert.Equal(new object[] { 9u, "T" }, new object[] { r["proid"], r["enable"] }));
            Assert.Single(dt.Select("chntype ='IN' and module='NG' and parmname='Thrd'"));
            Assert.Single(dt.Select("chntype ='OUT' and module='COMPRESSOR' and parmname='Ratio'"));
            Assert.Empty(CSysMess.DB.ExecSql("select * from param where proid=" + 99u + " and enable = 'T'").Rows);
        }

        [Fact]
        public void AutoSqlReadsTheSchemaOfKnownTablesOnly()
        {
            // where 1=2 returns no rows but keeps the table's columns, giving an empty source
            // table with the param schema.
            DataTable src = CSysMess.DB.ExecSql("select * from param where 1=2");
            src.Rows.Add(3u, "IN", "GAIN", "Gain", "T");

            List<string> sql = CCommon.AutoSql("param", src, "proid");

            // Every value is quoted as text, the uint included, and column names are bracketed.
            Assert.Equal("insert into param([proid],[chntype],[module],[parmname],[enable]) values ('3','IN','GAIN','Gain','T')", sql.Single());
            // A table name that is not in the database gives null, not an empty list.
            Assert.Null(CCommon.AutoSql("nosuch", src, "proid"));
        }
    }
}

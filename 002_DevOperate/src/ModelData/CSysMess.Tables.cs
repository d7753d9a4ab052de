/*
 * Loads the static lookup data: the text table from the embedded database, the fixed list of ten
 * models, and, for each model, its module table, default-value table, parsed parameter definitions
 * and interface type. LoadTables builds everything in local variables and assigns the static
 * fields only at the end, so a failure midway leaves the previous tables in place. Lookups are
 * keyed by product number (uint), except ProInterface, which is keyed by the decimal text so a
 * DataRow's proid.ToString() can index it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace DevOperate
{
    /// <summary>
    /// 系统信息: 设备型号及其模块表、默认值表、语言文字表、数据库
    /// </summary>
    public static partial class CSysMess
    {
        /// <summary>
        /// 数据库 (param, text 表)
        /// </summary>
        public static DataBase DB;

        /// <summary>
        /// 设备型号列表: proid, devname, interface
        /// </summary>
        public static DataTable DevListDt;

        /// <summary>
        /// 语言文字表: class, langid, ctrl, prop, val
        /// </summary>
        public static DataTable TextDt;

        /// <summary>
        /// 模块表, 按产品编号
        /// </summary>
        public static Dictionary<uint, DataTable> ModuleDt = new Dictionary<uint, DataTable>();

        /// <summary>
        /// 默认值表, 按产品编号
        /// </summary>
        public static Dictionary<uint, DataTable> DefValueDt = new Dictionary<uint, DataTable>();

        /// <summary>
        /// 参数定义(默认值、范围、步长), 按产品编号
        /// </summary>
        public static Dictionary<uint, List<ParamsDefine>> ParamsDefMap = new Dictionary<uint, List<ParamsDefine>>();

        /// <summary>
        /// 设备接口类型, 按产品编号的文本
        /// </summary>
        public static Dictionary<string, DevInterface> ProInterface = new Dictionary<string, DevInterface>();

        /// <summary>
        /// 加载数据库、语言文字及各型号的表 (程序启动时调用)
        /// </summary>
        public static void LoadTables()
        {
            DataBase db = new DataBase();
            // Uses the default throwError, so a missing text table throws out of LoadTables.
            DataTable textDt = db.ExecSql("select * from text");

            //设备型号: 输入路数×输出路数见型号 DA30<输入><输出>
            DataTable devListDt = new DataTable();
            devListDt.Columns.Add("proid", typeof(uint));
            devListDt.Columns.Add("devname", typeof(string));
            // The interface column is typed as the DevInterface enum, so rows are read back with a
            // cast, as in the loop below.
            devListDt.Columns.Add("interface", typeof(DevInterface));
            devListDt.Rows.Add(1u, "DA3013A", DevInterface.DF45);
            devListDt.Rows.Add(2u, "DA3013B", DevInterface.DF45120);
            devListDt.Rows.Add(3u, "DA3022A", DevInterface.DF45);
            devListDt.Rows.Add(4u, "DA3022B", DevInterface.DF45120);
            devListDt.Rows.Add(5u, "DA3024A", DevInterface.DF45);
            devListDt.Rows.Add(6u, "DA3024B", DevInterface.DF45120);
            devListDt.Rows.Add(7u, "DA3044", DevInterface.DIF440);
            devListDt.Rows.Add(8u, "DA3046", DevInterface.DF45);
            devListDt.Rows.Add(9u, "DA3048", DevInterface.DF45);
            devListDt.Rows.Add(10u, "DA3088", DevInterface.DF45);

            //按型号名加载的表, 以产品编号登记
            Dictionary<string, DataTable> mdDic = DevHelper.LoadModuleDt();
            Dictionary<string, DataTable> defDic = DevHelper.LoadDefValueDt();
            Dictionary<uint, DataTable> moduleDt = new Dictionary<uint, DataTable>();
            Dictionary<uint, DataTable> defValueDt = new Dictionary<uint, DataTable>();
            Dictionary<uint, List<ParamsDefine>> paramsDefMap = new Dictionary<uint, List<ParamsDefine>>();
            Dictionary<string, DevInterface> proInterface = new Dictionary<string, DevInterface>();
            foreach (DataRow dr in devListDt.Rows)
            {
                uint proid = (uint)dr["proid"];
                string name = dr["devname"].ToString();
                moduleDt[proid] = mdDic[name];
                defValueDt[proid] = defDic[name];
                // The key is the number's decimal text; for example, proid 7u becomes "7", mapped
                // to DIF440.
                proInterface[proid.ToString()] = (DevInterface)dr["interface"];

                List<ParamsDefine> defs = new List<ParamsDefine>();
                foreach (DataRow def in defDic[name].Rows)
                {
                    defs.Add(new ParamsDefine
                    {
                        module = def["module"].ToString(),
                        chntype = def["chntype"].ToString(),
                        parmname = def["parmname"].ToString(),
                        defvalue = def["defvalue"].ToString(),
                        fixedval = def["fixedval"].ToString(),
                        minvalue = Convert.ToDouble(def["minvalue"], CultureInfo.InvariantCulture),
                        maxvalue = Convert.ToDouble(def["maxvalue"], CultureInfo.InvariantCulture),
                        step = Convert.ToDouble(def["step"], CultureInfo.InvariantCulture)
                    });
                }
                paramsDefMap[proid] = defs;
            }

            // All tables are published together, only after every model has loaded.
            DB = db;
            TextDt = textDt;
            DevListDt = devListDt;
            ModuleDt = moduleDt;
            DefValueDt = defValueDt;
            ParamsDefMap = paramsDefMap;
            ProInterface = proInterface;
        }
    }
}

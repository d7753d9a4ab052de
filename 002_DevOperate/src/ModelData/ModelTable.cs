/*
 * Exposes each model's embedded module table and default-value table as XML text, one property per
 * model. ModelData does the resource lookup and reading for both classes and for DataBase. The
 * property names match the devname values listed in CSysMess.LoadTables, and each file name is the
 * table kind, then the model name, then ".xml".
 */
using System.IO;
using System.Text;

namespace DevOperate
{
    /// <summary>
    /// 各型号的模块表 (ModelData\ModuleTable.型号.xml, 嵌入资源)
    /// 列: module, channel, mdindex, xh
    /// </summary>
    public static class ModuleTable
    {
        /// <summary>
        /// Each access reopens and re-decodes the resource, since nothing is cached. Read the
        /// string once and keep it when it is needed repeatedly.
        /// </summary>
        public static string DA3013A { get { return ModelData.Read("ModuleTable.DA3013A.xml"); } }
        public static string DA3013B { get { return ModelData.Read("ModuleTable.DA3013B.xml"); } }
        public static string DA3022A { get { return ModelData.Read("ModuleTable.DA3022A.xml"); } }
        public static string DA3022B { get { return ModelData.Read("ModuleTable.DA3022B.xml"); } }
        public static string DA3024A { get { return ModelData.Read("ModuleTable.DA3024A.xml"); } }
        public static string DA3024B { get { return ModelData.Read("ModuleTable.DA3024B.xml"); } }
        public static string DA3044 { get { return ModelData.Read("ModuleTable.DA3044.xml"); } }
        public static string DA3046 { get { return ModelData.Read("ModuleTable.DA3046.xml"); } }
        public static string DA3048 { get { return ModelData.Read("ModuleTable.DA3048.xml"); } }
        public static string DA3088 { get { return ModelData.Read("ModuleTable.DA3088.xml"); } }
    }

    /// <summary>
    /// 各型号的默认值表 (ModelData\DevDefParmTable.型号.xml, 嵌入资源)
    /// 列: module, chntype, parmname, defvalue, minvalue, maxvalue, step, fixedval
    /// </summary>
    public static class DevDefParmTable
    {
        /// <summary>
        /// Same pattern as ModuleTable, reading the DevDefParmTable files instead.
        /// </summary>
        public static string DA3013A { get { return ModelData.Read("DevDefParmTable.DA3013A.xml"); } }
        public static string DA3013B { get { return ModelData.Read("DevDefParmTable.DA3013B.xml"); } }
        public static string DA3022A { get { return ModelData.Read("DevDefParmTable.DA3022A.xml"); } }
        public static string DA3022B { get { return ModelData.Read("DevDefParmTable.DA3022B.xml"); } }
        public static string DA3024A { get { return ModelData.Read("DevDefParmTable.DA3024A.xml"); } }
        public static string DA3024B { get { return ModelData.Read("DevDefParmTable.DA3024B.xml"); } }
        public static string DA3044 { get { return ModelData.Read("DevDefParmTable.DA3044.xml"); } }
        public static string DA3046 { get { return ModelData.Read("DevDefParmTable.DA3046.xml"); } }
        public static string DA3048 { get { return ModelData.Read("DevDefParmTable.DA3048.xml"); } }
        public static string DA3088 { get { return ModelData.Read("DevDefParmTable.DA3088.xml"); } }
    }

    /// <summary>
    /// Shared helper that reads resources from the assembly holding these classes.
    /// </summary>
    internal static class ModelData
    {
        /// <summary>
        /// 读取嵌入的XML文件
        /// </summary>
        internal static Stream Open(string name)
        {
            // The name is passed unchanged, so it must equal the full manifest resource name. For
            // an unknown name, GetManifestResourceStream returns null.
            return typeof(ModelData).Assembly.GetManifestResourceStream(name);
        }

        internal static string Read(string name)
        {
            // A null stream makes the StreamReader constructor throw ArgumentNullException. UTF-8
            // is only the fallback, because this constructor still honours a byte order mark.
            using (StreamReader sr = new StreamReader(Open(name), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}

/*
 * Loads every embedded resource whose name starts with "DB." and ends with ".xml" into an
 * in-memory table map once, at construction. After that it answers a single query form by copying
 * the matching rows of a table into a new table with the same schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace DevOperate
{
    /// <summary>
    /// 数据库: 随程序发布的XML表 (ModelData\DB.表名.xml, 嵌入资源)。
    /// ExecSql 执行 "select * from 表 [where 条件]", 条件按 DataTable.Select 的表达式求值。
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Group 1 is the table name and group 3 the optional condition; Singleline lets the
        /// condition span lines.
        /// </summary>
        private static readonly Regex SelectSql = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(\s+where\s+(.*))?$",
                                                            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Case-insensitive, so "Text" and "text" find the same table.
        /// </summary>
        private Dictionary<string, DataTable> _tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        public DataBase()
        {
            foreach (string name in typeof(DataBase).Assembly.GetManifestResourceNames())
            {
                if (!name.StartsWith("DB.") || !name.EndsWith(".xml"))
                    continue;
                DataSet ds = new DataSet();
                using (Stream s = ModelData.Open(name))
                {
                    ds.ReadXml(s);
                }
                foreach (DataTable dt in ds.Tables)
                {
                    _tables[dt.TableName] = dt;
                }
            }
        }

        /// <summary>
        /// 查询, 返回结果表(与源表同结构)
        /// </summary>
        /// <param name="sql">select * from 表 where 条件</param>
        /// <param name="throwError">出错时抛出异常; 为false时返回null</param>
        public DataTable ExecSql(string sql, bool throwError = true)
        {
            try
            {
                Match m = SelectSql.Match(sql);
                if (!m.Success)
                    throw new NotSupportedException(sql);
                DataTable src = _tables[m.Groups[1].Value];
                DataTable dt = src.Clone();
                // Without a where clause, group 3 is empty and Select returns every row. For
                // "select * from text where langid='L002'", the filter passed is "langid='L002'".
                foreach (DataRow dr in src.Select(m.Groups[3].Value))
                {
                    dt.ImportRow(dr);
                }
                return dt;
            }
            catch (Exception)
            {
                // An unknown table, a bad filter or an unsupported statement all end up here.
                if (throwError)
                    throw;
                return null;
            }
        }
    }
}

/*
 * Static helpers for the device tool. They find USB serial ports through WMI, turn bytes into hex
 * or UTF-8 text, parse strings into byte and uint arrays, and load XML text into a DataTable. They
 * also pick free addresses, IDs and serial numbers from the project table, save and load settings
 * and EQ presets as serialized files, and build insert, update and delete SQL from DataRow states.
 * Many members read shared static state in CSysMess (ProjectDt, SystemSet, DB), so that state must
 * be loaded before they are called. The SQL builders first read the target table's schema with an
 * empty query, then turn each row into a statement according to its RowState.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;

using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Xml;
using AppHelper;
using AppControl;

namespace DevOperate
{
    /// <summary>
    /// Only static members and one static flag; there is no instance state, so every caller shares
    /// the same data through CSysMess.
    /// </summary>
    public class CCommon
    {
        public static bool presetUseCN = false;
        /****
         * 共通方法：查询USB串口号
         ****/
        public static List<string> FindUsbComPort()
        {
            List<string> ComData = new List<string>();
            try
            {
                // The WMI class MSSerial_PortName in root\WMI pairs each serial port's driver
                // instance name with its COM name. Only entries whose InstanceName contains "USB"
                // are kept, so other serial ports are left out.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM MSSerial_PortName");
                foreach (ManagementObject obj in searcher.Get())
                {
                    if (obj["InstanceName"].ToString().Contains("USB"))
                    {
                        ComData.Add(obj["PortName"].ToString());
                    }
                }
                // An empty list means the query ran but matched no USB port. Null, from the catch
                // below, means the WMI query failed, so callers must test for both.
                return ComData;
            }
            catch (ManagementException e)
            {
                // Only ManagementException is caught and logged; any other exception goes to the
                // caller.
                LogHelper.WriteLog(CSysMess.DBConnecting, e);
                return null;
            }
        }

        /// <summary>
        /// byte转换为字符串类型
        /// </summary>
        /// <param name="b">需要转换的byte数组</param>
        /// <param name="len">byte数组长度</param>
        /// <returns>转换后的字符串型</returns>
        public static string ByteToString(byte[] b, int len)
        {
            string s = "";
            // Reads exactly len bytes from the start, so len must not exceed b.Length. Each byte
            // becomes two uppercase hex digits plus a space, so {0x0A, 0xFF} gives "0A FF ",
            // trailing space included.
            for (int i = 0; i < len; i++)
            {
                s += b[i].ToString("X2") + " ";
            }

            return s;
        }
        /***
        * 共通方法：将Bytes数据信息转换为字符串并返回
        * 加入类方法为静态，通用
        **/
        public static string ByteArrToStr(byte[] b, int len)
        {
            string s = "";
            // Same walk as the spaced overload but with no separator, so {0x0A, 0xFF} gives
            // "0AFF"; len again must not exceed the array length.
            for (int i = 0; i < len; i++)
            {
                s += b[i].ToString("X2");
            }

            return s;
        }

        /// <summary>
        /// 将byte[]转换为字符串类型
        /// </summary>
        /// <param name="bytes">需要转换的byte[]数组</param>
        /// <returns>转换后的字符串型</returns>
        public static string ByteToString(byte[] bytes)
        {
            // Decodes the whole array as UTF-8 text rather than as hex, so it suits payloads that
            // carry characters.
            string s = Encoding.UTF8.GetString(bytes);
            return s;
        }

        /// <summary>
        /// 将字符串数组类型转化为byte类型
        /// </summary>
        /// <param name="arr">需要转换的字符串数组</param>
        /// <param name="isHex">当前值是否为十六进制</param>
        public static byte[] ArrStringToArrByte(string[] arr, bool isHex)
        {
            // A null array gives null, not an empty array, so callers must test for null.
            if (arr == null)
                return null;
            byte[] b = new byte[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                // With isHex each entry is read in base 16, so "1F" becomes 31; otherwise it is
                // read in decimal, so "31" becomes 31. Text above 255 or not a number makes
                // Convert.ToByte throw, and nothing here catches it.
                if (isHex)
                {
                    b[i] = Convert.ToByte(arr[i], 16);
                }
                else
                {
                    b[i] = Convert.ToByte(arr[i]);
                }
            }
            return b;
        }

        /// <summary>
        /// Loads XML text through DataSet.ReadXml, which infers tables from the elements, and
        /// returns only the first table. An empty string, or XML that yields no table, gives null.
        /// </summary>
        public static DataTable XmlStrToDt(string xmlString)
        {
            if (xmlString == "")
                return null;

            // The string is encoded with Encoding.Default into a memory stream, since the
            // XmlReader here reads from a stream.
            Stream stream = new MemoryStream(Encoding.Default.GetBytes(xmlString));
            DataSet ds = new DataSet();
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DTD processing prohibited and no resolver, a document carrying a DOCTYPE makes
            // the reader throw instead of fetching or expanding anything outside the text.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            ds.ReadXml(XmlReader.Create(stream, settings));
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }

            return null;
        }

        /// <summary>
        /// 自动生成ID
        /// </summary>
        /// <param name="headEx">头</param>
        /// <param name="len">ID长度</param>
        /// <param name="filedName">ID字段名称</param>
        /// <param name="dt">数据源</param>
        /// <returns>新的ID</returns>
        public static string AutoId(string headEx, int len, string filedName, DataTable dt)
        {
            string mID = "";
            int iBaseId = 1;
            // "0".PadLeft(len, '0') builds a format string of len zeros, so headEx "D" with len 3
            // gives "D001" when no table is given.
            if (dt == null)
                return headEx + iBaseId.ToString("0".PadLeft(len, '0'));

            iBaseId = 0;
            // Takes the highest value of filedName across all rows, read through DataOpr.ToInt32
            // with 0 as the second argument, and adds one. Rows holding 5 and 12 give "D013"; an
            // empty table gives 0 + 1, so "D001" again. A number with more digits than len is
            // printed in full.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int tem = DataOpr.ToInt32(dt.Rows[i][filedName], 0);
                if (tem > iBaseId)
                    iBaseId = tem;
            }
            iBaseId++;
            mID = headEx + iBaseId.ToString("0".PadLeft(len, '0'));
            return mID;
        }

        /// <summary>
        /// 查找最大的地址
        /// </summary>
        /// <returns></returns>
        public static UInt16 FindMaxAddr()
        {
            // Searches upward from 1 and returns the first addr with no row in ProjectDt, so
            // addresses 1, 2 and 4 in use give 3. When no project table is loaded it returns 0,
            // which is outside the searched range.
            UInt16 addr = 1;

            if (CSysMess.ProjectDt == null)
                return 0;

            while (true)
            {
                // One Select runs per candidate, with a 1 ms sleep before each next try, so the
                // time grows with the length of the run of used addresses starting at 1.
                DataRow[] drs = CSysMess.ProjectDt.Select("addr=" + addr);
                if (drs.Length == 0)
                    return addr;

                System.Threading.Thread.Sleep(1);
                addr++;
            }
        }

        /// <summary>
        /// 查找一个没有用过的序列号
        /// </summary>
        /// <returns></returns>
        public static int GetRandomNum()
        {
            // Seeded from the current tick count cast to int. Next(1, 65535) yields 1 to 65534
            // because the upper bound is exclusive.
            Random rd = new Random((int)DateTime.Now.Ticks);
            int iRd = 0;
            while (true)
            {

                iRd = rd.Next(1, 65535);
                DataRow[] drs;
                // The draw repeats until no ProjectDt row has that addr. With no project table
                // loaded, the first draw is returned without any check.
                if (CSysMess.ProjectDt != null)
                {
                    drs = CSysMess.ProjectDt.Select("addr=" + iRd);
                }
                else
                    break;

                if (drs.Length == 0)
                    break;
            }
            return iRd;
        }

        /// <summary>
        /// 将string型数组转换为uint型数组
        /// </summary>
        /// <param name="Content">源数组</param>
        /// <returns>返回的uint型数组</returns>
        public static uint[] ToUInt32Array(string[] Content)
        {
            // Each entry is parsed as a decimal unsigned number, so "42" gives 42u. A negative or
            // non-numeric entry throws, and the exception leaves the method.
            uint[] f = new uint[Content.Length];
            for (int i = 0; i < Content.Length; i++)
            {
                f[i] = Convert.ToUInt32(Content[i].ToString());
            }
            return f;
        }

        /// <summary>
        /// 有序数组二分查找
        /// </summary>
        /// <param name="array">源数组</param>
        /// <param name="targetNum">要查找的数</param>
        /// <returns>目标数的下标，无此数时为其所在区间一端的下标</returns>
        public static int binarysearchKey(uint[] array, int targetNum)
        {

            // Expects array sorted ascending. It narrows the window [beginSide, endSide] by moving
            // one end onto the middle, returns early on an exact hit, and otherwise stops once the
            // window spans two neighbours. A one-element array skips the loop and returns 0.
            int beginSide = 0;
            int endSide = 0;
            endSide = array.Length - 1;
            while (beginSide != endSide)
            {
                int middle = (endSide + beginSide) / 2;
                int tempSide = endSide - beginSide;
                int temp = (int)array[middle];
                if (targetNum == temp)
                {
                    return middle;
                }
                if (targetNum > temp)
                {
                    beginSide = middle;
                }
                else
                {
                    endSide = middle;
                }
                // Both ends move onto middle rather than past it, so the loop must stop once the
                // window was at most one wide before this step, or it would keep picking the same
                // middle.
                if (tempSide <= 1) { break; }
            }
            int endtemp = (int)array[endSide];
            int benttemp = (int)array[beginSide];
            // Picks the end nearer to the target, using integer half of the gap. With
            // [10,20,30,40] and target 27 the window ends at 20 and 30; 10 / 2 = 5 is greater than
            // |30 - 27| = 3, so index 2 is returned. Target 25 gives 5 > 5, which is false, so
            // index 1 is returned.
            int endSideIndex = Math.Abs((endtemp - benttemp) / 2) > Math.Abs(endtemp - targetNum) ? endSide : beginSide;
            return endSideIndex;
        }

        /// <summary>
        /// 保存系统设置
        /// </summary>
        /// <returns></returns>
        public static bool SaveSystemSet()
        {
            try
            {
                // Writes to SystemSet.dat next to the executable; FileMode.Create truncates any
                // existing file. Any exception, from serializing or from file access, is logged
                // and turned into false.
                string PathSet = Application.StartupPath + @"\SystemSet.dat";
                byte[] set = ObjHelper.SerializeObject(CSysMess.SystemSet);
                FileStream fs = new FileStream(PathSet, FileMode.Create);
                fs.Write(set, 0, set.Length);
                fs.Flush(); fs.Close();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(CSysMess.DBConnecting, e);
                return false;
            }
        }
        /// <summary>
        /// Copies each value of sourceRow into dr when both tables have a column of that name. dr's
        /// other columns keep their values and columns only in the source are ignored. These are
        /// ordinary edits, so an Unchanged dr becomes Modified.
        /// </summary>
        public static void MergeDataRow(ref DataRow dr, DataRow sourceRow)
        {
            foreach (DataColumn dc in dr.Table.Columns)
            {
                if (!sourceRow.Table.Columns.Contains(dc.ColumnName))
                    continue;
                dr[dc.ColumnName] = sourceRow[dc.ColumnName];
            }
        }

        /// <summary>
        /// 重新生成新的 GUID IP 设备号等
        /// </summary>
        /// <returns></returns>
        public static string BuiltNewKey()
        {
            // The new GUID has no link to the cleanup below. The cleanup drops entries from the
            // four channels' DevFrameList dictionaries whose keys match no guid in ProjectDt.
            string guid = Guid.NewGuid().ToString();
            // Keys are gathered first and removed after each loop, because removing from a
            // Dictionary while enumerating its Keys throws. The list is never cleared, so keys
            // gathered for one channel are also passed to Remove on each later channel's list.
            List<string> fotName = new List<string>();

            #region 检查485通道
            foreach (string key in DataSend.DevFrameList.Keys)
            {
                // With a project table loaded, the break stops the scan at the first key without a
                // matching row, so at most one key per channel is added per call. With no project
                // table, every key is added and that channel's list is emptied.
                if (CSysMess.ProjectDt != null)
                {
                    DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
                    if (drs.Length == 0)
                    {
                        fotName.Add(key);
                        break;
                    }
                }
                else
                {
                    fotName.Add(key);
                }
            }
            foreach (string str in fotName)
            {
                DataSend.DevFrameList.Remove(str);
            }
            #endregion

            #region 检查USB通道
            // Same check and removal for the USB channel's frames.
            foreach (string key in UsbDataSend.DevFrameList.Keys)
            {
                if (CSysMess.ProjectDt != null)
                {
                    DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
                    if (drs.Length == 0)
                    {
                        fotName.Add(key);
                        break;
                    }
                }
                else
                {
                    fotName.Add(key);
                }
            }
            foreach (string str in fotName)
            {
                UsbDataSend.DevFrameList.Remove(str);
            }
            #endregion

            #region 检查Udp通道
            // Same check and removal for the UDP channel's frames.
            foreach (string key in UdpSend.DevFrameList.Keys)
            {
                if (CSysMess.ProjectDt != null)
                {
                    DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
                    if (drs.Length == 0)
                    {
                        fotName.Add(key);
                        break;
                    }
                }
                else
                {
                    fotName.Add(key);
                }
            }
            foreach (string str in fotName)
            {
                UdpSend.DevFrameList.Remove(str);
            }
            #endregion

            #region 检查 Tcp 通道
            // Same check and removal for the TCP channel's frames.
            foreach (string key in TcpSend.DevFrameList.Keys)
            {
                if (CSysMess.ProjectDt != null)
                {
                    DataRow[] drs = CSysMess.ProjectDt.Select("guid='" + key + "'");
                    if (drs.Length == 0)
                    {
                        fotName.Add(key);
                        break;
                    }
                }
                else
                {
                    fotName.Add(key);
                }
            }
            foreach (string str in fotName)
            {
                TcpSend.DevFrameList.Remove(str);
            }
            #endregion
            return guid;
        }
        public static DevEqPreset ReadEqPreset(string path)
        {
            // Reads the whole file into memory and hands it to ObjHelper.DeserializeObject. The
            // cast throws InvalidCastException if the file holds another type. A missing file or a
            // read error is not caught here, so it reaches the caller.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                byte[] fileByte = new byte[fs.Length];
                fs.Read(fileByte, 0, (int)fs.Length);
                fs.Close();

                object obj = ObjHelper.DeserializeObject(fileByte);
                DevEqPreset eqp = (DevEqPreset)obj;
                return eqp;
            }
        }

        public static bool SaveEqPreset(DevEqPreset eqpreset, string path)
        {
            try
            {
                // Unlike ReadEqPreset, a failure here does not propagate. The exception text is
                // shown in a message box, in Chinese or English per LanguageHelper.AppLanguage,
                // and false is returned.
                byte[] set = ObjHelper.SerializeObject(eqpreset);
                FileStream fs = new FileStream(path, FileMode.Create);
                fs.Write(set, 0, set.Length);
                fs.Flush(); fs.Close();
                return true;
            }
            catch (Exception e)
            {
                string tips = LanguageHelper.AppLanguage == LanguageHelper.Language.Chinese ? "执行失败，原因：" + e.ToString() : "Failed, reason:" + e.ToString();
                MyMessageBox.Show(tips, "Tips", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;

            }
        }
        /// <summary>
        /// 生成Sql
        /// </summary>
        /// <param name="tbname"></param>
        /// <returns></returns>
        public static string ClearSql(string tbname)
        {
            string sql = "";
            // An empty name gives an empty string. Any other name gives a delete with no WHERE
            // clause, which removes every row of that table.
            if (tbname == "")
                return sql;

            return string.Format("delete from {0}", tbname);
        }

        private static string SqlText(object value)
        {
            // Doubles each single quote so the text can sit inside a '...' SQL literal, e.g. it's
            // becomes it''s. A DBNull value turns into an empty string.
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds one statement per row of dt according to RowState. Unchanged and detached rows
        /// add nothing. An empty tbname, or a failed schema read, gives null; otherwise a list is
        /// returned, possibly empty.
        /// </summary>
        public static List<string> AutoSql(string tbname, DataTable dt, string Pkey)
        {
            List<string> sqlList = new List<string>();
            if (tbname == "")
                return null;

            // "where 1=2" matches no row, so only the column names and types come back. This
            // schema decides which columns appear and whether values are quoted. Columns found
            // only in dt are ignored.
            DataTable tb = CSysMess.DB.ExecSql("select * from " + tbname + " where 1=2", false);
            if (tb == null)
                return null;

            foreach (DataRow dr in dt.Rows)
            {
                // Inserts list every shared column except "Id" in brackets. Numbers go in bare,
                // and an empty numeric value, such as DBNull, becomes 0. So a row with Name "A"
                // and addr empty gives insert into T([Name],[addr]) values ('A',0).
                if (dr.RowState == DataRowState.Added)
                {
                    string filedSql = "";
                    string valueSql = "";
                    for (int i = 0; i < tb.Columns.Count; i++)
                    {
                        if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                            continue;
                        if (tb.Columns[i].ColumnName == "Id")
                            continue;
                        filedSql += "[" + tb.Columns[i].ColumnName + "],";
                        if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                        {
                            if (dr[tb.Columns[i].ColumnName].ToString() == "")
                                valueSql += "0,";
                            else
                                valueSql += dr[tb.Columns[i].ColumnName].ToString() + ",";
                        }
                        else
                        {
                            valueSql += "'" + SqlText(dr[tb.Columns[i].ColumnName]) + "',";
                        }

                    }
                    sqlList.Add("insert into " + tbname + "(" + filedSql.Trim(',') + ") values (" + valueSql.Trim(',') + ")");
                }
                else if (dr.RowState == DataRowState.Modified)
                {
                    // Modified rows write every shared column into SET, changed or not. The WHERE
                    // part is built from the key columns' original values.
                    string Sql = "";
                    string whereSql = "";
                    int whi = 0;
                    for (int i = 0; i < tb.Columns.Count; i++)
                    {
                        if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                            continue;
                        // Pkey.Contains tests for a substring of the whole Pkey string, so a Pkey
                        // of "guid,addr" selects both the guid and addr columns. The first key
                        // match is written without a leading " and ".
                        if (Pkey.Contains(tb.Columns[i].ColumnName))
                        {
                            if (whi > 0)
                            {
                                // Original values are used, so a row whose key column was edited
                                // is still matched by its old key in the database.
                                if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                    whereSql += " and " + tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original];
                                else
                                    whereSql += " and " + tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                            }
                            else
                            {
                                if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                    whereSql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original];
                                else
                                    whereSql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                                whi++;
                            }
                        }

                        // In the SET list only short and int are written bare; double and all
                        // other types are quoted through SqlText.
                        if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int))
                        {
                            if (dr[tb.Columns[i].ColumnName].ToString() == "")
                            {
                                Sql += tb.Columns[i].ColumnName + "=0,";
                            }
                            else
                            {
                                Sql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName] + ",";
                            }
                        }
                        else
                        {
                            Sql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName]) + "',";
                        }
                    }
                    // Sql can only be empty when the row shares no column with the schema, and
                    // such a row is skipped.
                    if (Sql == "")
                        continue;
                    sqlList.Add("update " + tbname + " set " + Sql.Trim(',') + " where " + whereSql);
                }
                else if (dr.RowState == DataRowState.Deleted)
                {
                    // A deleted row's current values can't be read
                    // (DeletedRowInaccessibleException), so the delete uses only original values
                    // of the key columns.
                    string whereSql = "";
                    int whi = 0;
                    for (int i = 0; i < tb.Columns.Count; i++)
                    {
                        if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                            continue;

                        if (Pkey.Contains(tb.Columns[i].ColumnName))
                        {
                            if (whi > 0)
                            {
                                if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                    whereSql += " and " + tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString();
                                else
                                    whereSql += " and " + tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                            }
                            else
                            {
                                if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                    whereSql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString();
                                else
                                    whereSql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                                whi++;
                            }
                            continue;
                        }


                    }
                    sqlList.Add("delete from " + tbname + " where " + whereSql);
                }
            }
            return sqlList;
        }

        /// <summary>
        /// 单行数据源的数据生成Sql语句
        /// </summary>
        /// <param name="tbname">目标表名称</param>
        /// <param name="dr">数据源</param>
        /// <param name="Pkey">主键</param>
        /// <returns>Sql语句</returns>
        public static List<string> AutoSql(string tbname, DataRow dr, string Pkey)
        {
            // Handles a single row the way the table overload does, but with two differences.
            // Insert column names are not bracketed. An update writes only the columns whose value
            // changed.
            List<string> sqlList = new List<string>();
            if (tbname == "")
                return null;

            DataTable tb = CSysMess.DB.ExecSql("select * from " + tbname + " where 1=2", false);
            if (tb == null)
                return null;

            if (dr.RowState == DataRowState.Added)
            {
                string filedSql = "";
                string valueSql = "";
                for (int i = 0; i < tb.Columns.Count; i++)
                {
                    if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                        continue;
                    if (tb.Columns[i].ColumnName == "Id")
                        continue;
                    filedSql += tb.Columns[i].ColumnName + ",";
                    if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                    {
                        if (dr[tb.Columns[i].ColumnName].ToString() == "")
                            valueSql += "0,";
                        else
                            valueSql += dr[tb.Columns[i].ColumnName].ToString() + ",";
                    }
                    else
                    {
                        valueSql += "'" + SqlText(dr[tb.Columns[i].ColumnName]) + "',";
                    }

                }
                sqlList.Add("insert into " + tbname + "(" + filedSql.Trim(',') + ") values (" + valueSql.Trim(',') + ")");
            }
            else if (dr.RowState == DataRowState.Modified)
            {
                string Sql = "";
                string whereSql = "";
                int whi = 0;
                for (int i = 0; i < tb.Columns.Count; i++)
                {
                    if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                        continue;
                    // Key columns are matched by substring of Pkey and read from the original
                    // version, exactly as in the table overload.
                    if (Pkey.Contains(tb.Columns[i].ColumnName))
                    {
                        if (whi > 0)
                        {
                            if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                whereSql += " and " + tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original];
                            else
                                whereSql += " and " + tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                        }
                        else
                        {
                            if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                whereSql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original];
                            else
                                whereSql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                            whi++;
                        }
                    }

                    // Here double columns are written bare like short and int. An empty numeric
                    // value always writes 0, even if it did not change.
                    if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                    {
                        if (dr[tb.Columns[i].ColumnName].ToString() == "")
                        {
                            Sql += tb.Columns[i].ColumnName + "=0,";
                        }
                        else
                        {
                            // Numbers are compared after double.Parse, so "5" and "5.0" count as
                            // equal and are left out of SET.
                            if (double.Parse(dr[tb.Columns[i].ColumnName, DataRowVersion.Current].ToString()) != double.Parse(dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString()))
                                Sql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName] + ",";
                        }
                    }
                    else
                    {
                        // Other types are compared as strings. For example, Name changed from "A"
                        // to "B" with addr unchanged yields update T set Name='B' where
                        // guid='...'.
                        if (dr[tb.Columns[i].ColumnName, DataRowVersion.Current].ToString() != dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString())
                            Sql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName]) + "',";
                    }
                }
                // When no column changed, the method returns null rather than an empty list, so
                // callers must test for null.
                if (Sql == "")
                    return null;
                sqlList.Add("update " + tbname + " set " + Sql.Trim(',') + " where " + whereSql);
            }
            else if (dr.RowState == DataRowState.Deleted)
            {
                string whereSql = "";
                int whi = 0;
                for (int i = 0; i < tb.Columns.Count; i++)
                {
                    if (!dr.Table.Columns.Contains(tb.Columns[i].ColumnName))
                        continue;

                    // Deleted rows again read only original values of the columns whose names
                    // appear in Pkey.
                    if (Pkey.Contains(tb.Columns[i].ColumnName))
                    {
                        if (whi > 0)
                        {
                            if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                whereSql += " and " + tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString();
                            else
                                whereSql += " and " + tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                        }
                        else
                        {
                            if (tb.Columns[i].DataType == typeof(short) || tb.Columns[i].DataType == typeof(int) || tb.Columns[i].DataType == typeof(double))
                                whereSql += tb.Columns[i].ColumnName + "=" + dr[tb.Columns[i].ColumnName, DataRowVersion.Original].ToString();
                            else
                                whereSql += tb.Columns[i].ColumnName + "='" + SqlText(dr[tb.Columns[i].ColumnName, DataRowVersion.Original]) + "'";
                            whi++;
                        }
                    }


                }
                sqlList.Add("delete from " + tbname + " where " + whereSql);
            }
            return sqlList;
        }
    }
}

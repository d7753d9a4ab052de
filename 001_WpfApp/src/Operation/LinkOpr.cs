/*
 * Builds and reads a link string that lists module parameters. Reset loads the enabled rows of the
 * param table for one project ID. CreateNodes turns the rows of one channel type into styled check
 * boxes, each Tag holding module=param+param, and GetFullString folds such tags back into
 * module=p1+p2.module=p3. The constructor without an ID leaves the table null, so Reset must run
 * before CreateNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using DevOperate;

namespace WpfApp.Operation
{
    public class LinkOpr
    {
        #region 成员
        /// <summary>
        /// 当前chain下的设备
        /// </summary>
        private DataTable dt = null;
        private Window _win;
        private UInt32 _proid = 0;
        public UInt32 ProID
        {
            get { return _proid; }
        }
        #endregion

        #region 构造函数

        public LinkOpr(Window win)
        {
            _win = win;
        }

        public LinkOpr(Window win, UInt32 proid)
        {
            _win = win;
            _proid = proid;
            Reset(proid);
        }

        /// <summary>
        /// Reloads rows only; ProID keeps the value given to the constructor.
        /// </summary>
        public void Reset(UInt32 proid)
        {
            dt = CSysMess.DB.ExecSql("select * from param where proid=" + proid + " and enable = 'T'");
        }
        
        #endregion

        #region 方法

        /// <summary>
        /// Every entry is used whatever its checked state, and each Tag must contain '='. Tags of
        /// the same module merge, so EQ=Freq+Gain and EQ=Q give EQ=Freq+Gain+Q.
        /// </summary>
        public String GetFullString(Dictionary<string, CheckBox> paramsItemMap)
        {
            string strlink = "";

            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (KeyValuePair<string, CheckBox> pair in paramsItemMap)
            {
                CheckBox cb = pair.Value;            
                string nn = DataOpr.ToString(cb.Tag, "{0}", "").Split('=')[0];
                string mm = DataOpr.ToString(cb.Tag, "{0}", "").Split('=')[1];
                if (!dict.ContainsKey(nn)) dict[nn] = "";
                if (dict[nn] == "") dict[nn] = mm;
                else dict[nn] += "+" + mm;
            }

            // Modules are joined with '.', so EQ=Freq and GAIN=Level give EQ=Freq.GAIN=Level.
            foreach (KeyValuePair<string, string> pair in dict)
            {
                string str = pair.Key + "=" + pair.Value;
                if (strlink == "") strlink = str;
                else strlink += "." + str;
            }

            return strlink;
        }

        public Dictionary<string, CheckBox> CreateNodes(string linkpara,string type,string mainDevStates)
        {
            // An empty linkpara still splits into one empty entry, leaving arrays of length one
            // with null items. Then nothing below matches unless mainDevStates is Add.
            string[] linkmods = linkpara.Split('.');
            string[] parmmods = new string[linkmods.Count()];
            string[] parmparam = new string[linkmods.Count()];
            if (linkpara != "")
            {
                for (int i = 0; i < linkmods.Count(); i++)
                {
                    string[] tmp = linkmods[i].Split('=');
                    parmmods[i] = tmp[0];
                    // An entry without '=' keeps a null parameter.
                    if (tmp.Length > 1) parmparam[i] = tmp[1];
                }
            }


            DataRow[] rs = dt.Select("chntype ='" + type.ToUpper() + "'");
            Dictionary<string, CheckBox> dictmp = new Dictionary<string, CheckBox>();
            Dictionary<string, CheckBox> rs_dict = new Dictionary<string, CheckBox>();
            rs_dict.Clear();
            foreach (DataRow r in rs)
            {
                string QueChk = r["module"].ToString();
                string key = r["module"].ToString();
                var param = r["parmname"].ToString();
                if (r["parmname"].ToString() == "Phase" && QueChk == "GAIN")//增益的相位特殊处理，设置相位的对话框中的相位和波段增益内相位分开
                {
                    QueChk = "PHASE";
                }
                // Only the first row of each name creates a box; later rows go to the else branch.
                if (!dictmp.ContainsKey(QueChk))
                {
                    // 去除VU
                    if (key == "VU")
                    {
                        // VU, FE_Level and AutoMix rows never enter dictmp, so every one of their
                        // rows is skipped here.
                        continue;
                    }
                    // 去除AutoMix
                    if (key == "FE_Level" || key.Contains("AutoMix"))
                    {
                        continue;
                    }
                    CheckBox cb = new CheckBox();
                    cb.Tag = QueChk;
                    cb.Content = QueChk;
                    // FindResource throws if no styleCheckBox resource can be found.
                    cb.Style = _win.FindResource("styleCheckBox") as System.Windows.Style;
                    // xxx_bps 不显示
                    if (key != "NG_BPS" && key != "LIMIT_BPS" && key != "COMP_BPS" && key != "EXT_BPS") 
                        rs_dict.Add(QueChk, cb);

                    dictmp[QueChk] = cb;
                    // Content keeps the display name, while Tag is replaced by module=param for
                    // GetFullString.
                    cb.Tag = key + "=" + param;


                    // Checked when adding a device, when the parsed link lists this module, or for
                    // GAIN modules when any link parameter equals the text parmname.
                    if (mainDevStates == "Add" || (key.Contains("GAIN") && parmparam.Contains("parmname")) || parmmods.Contains(key))
                        cb.IsChecked = true;
                    else
                        cb.IsChecked = false;

                }
                else
                {

                    // Later rows append '+' and their parmname to the box stored under the row's
                    // module name. Rows Freq and Gain of EQ give EQ=Freq+Gain.
                    CheckBox cb = dictmp[r["module"].ToString()];
                    cb.Tag += "+" + r["parmname"].ToString();
                }
            }

            //对于开关板模块
            if (dictmp.ContainsKey("NG_BPS") && dictmp.ContainsKey("NG"))
            {
                // A main module with a matching bypass module gets +ByPass appended, so NG=Thresh
                // becomes NG=Thresh+ByPass.
                dictmp["NG"].Tag = string.Format("{0}+{1}", dictmp["NG"].Tag, "ByPass");
            }
            if (dictmp.ContainsKey("LIMIT_BPS") && dictmp.ContainsKey("LIMIT"))
            {
                dictmp["LIMIT"].Tag = string.Format("{0}+{1}", dictmp["LIMIT"].Tag, "ByPass");
            }
            if (dictmp.ContainsKey("COMP_BPS") && dictmp.ContainsKey("COMPRESSOR"))
            {
                dictmp["COMPRESSOR"].Tag = string.Format("{0}+{1}", dictmp["COMPRESSOR"].Tag, "ByPass");
            }
            if (dictmp.ContainsKey("EXT_BPS") && dictmp.ContainsKey("EXTENDER"))
            {

                dictmp["EXTENDER"].Tag = string.Format("{0}+{1}", dictmp["EXTENDER"].Tag, "ByPass");
            }
            // Holds only the shown boxes, keyed by display name.
            return rs_dict;
        }
        #endregion
    }
}

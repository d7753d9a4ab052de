/*
 * Parses the embedded Config resource once, in the static constructor, into a map of AppCfg
 * entries keyed by each Company element's name attribute, and lets callers look entries up by that
 * name. The root's optional MainVer attribute becomes MainVersion and is the fallback version for
 * any entry without its own ver attribute. GetAppConfig returns the matching entry and also stores
 * it in CurrentAppConfig, so readers of CurrentAppConfig see the last name that was found; a miss
 * returns null and leaves CurrentAppConfig as it was.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WpfApp.Operation
{
    public class AppCfg
    {
        public string Name { get; set; }
        public string DevName { get; set; }
        public uint ProID { get; set; }
        public string VerDate { get; set; }
        public string Ver { get; set; }
        public string Company { get; set; }
        public string Programname { get; set; }
        public string Connecttype { get; set; }
        public bool Networkedition { get; set; }
        public bool SetComPara { get; set; }

        public static AppCfg CurrentAppConfig { get; set; }

        public static string MainVersion = "";

        /// <summary>
        /// Keyed by the name attribute; a later Company element with the same name overwrites an
        /// earlier one, because the loop assigns through the indexer instead of calling Add.
        /// </summary>
        private static Dictionary<string, AppCfg> sAppConfigMap;

        public static AppCfg GetAppConfig(string name)
        {
            if (sAppConfigMap.ContainsKey(name))
            {
                CurrentAppConfig = sAppConfigMap[name];
                return CurrentAppConfig;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs once, before the first use of any static member. A Company element missing any
        /// required attribute (name, devname, proid, company, programname, verdate, connecttype,
        /// networkedition, setcompara) makes .Value throw, and a throwing static constructor leaves
        /// the whole type unusable through TypeInitializationException.
        /// </summary>
        static AppCfg()
        {
            sAppConfigMap = new Dictionary<string, AppCfg>();

            string xmlConfig = Properties.Resources.Config;

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(xmlConfig);

            XmlNode root = xDoc.SelectSingleNode("Config");
            XmlNodeList nodesEqtype = root.SelectNodes("Company");
            XmlAttribute xatr = root.Attributes["MainVer"];
            if (xatr != null)
            {
                MainVersion = xatr.Value;
            }
            for (int i = 0; i < nodesEqtype.Count; i++)
            {
                string devName = nodesEqtype[i].Attributes["name"].Value;
                string dev2 = nodesEqtype[i].Attributes["devname"].Value;
                string dev = nodesEqtype[i].Attributes["proid"].Value;
                string product = nodesEqtype[i].Attributes["company"].Value;
                string programname = nodesEqtype[i].Attributes["programname"].Value;
                string ver = "", ext = "";
                XmlAttribute attVer = nodesEqtype[i].Attributes["ver"];
                XmlAttribute attExt = nodesEqtype[i].Attributes["ext"];
                if (attVer != null)
                    ver = attVer.Value;
                if (attExt != null)
                    ext = attExt.Value;
                // Worked example: MainVer "2.0", no ver attribute and ext "B" gives "2.0_B"; ver
                // "3.1" with no ext stays "3.1"; an empty ext adds nothing.
                if (ver == "")
                    ver = MainVersion;
                if (ext != "")
                    ver += "_" + ext;
                string verdate = nodesEqtype[i].Attributes["verdate"].Value;
                string connecttype = nodesEqtype[i].Attributes["connecttype"].Value;
                // Convert.ToBoolean accepts only "True" or "False", in any letter case; any other
                // text throws FormatException and aborts the whole load.
                bool networkedition = Convert.ToBoolean(nodesEqtype[i].Attributes["networkedition"].Value);
                bool setComPara = Convert.ToBoolean(nodesEqtype[i].Attributes["setcompara"].Value);
                // Convert.ToUInt32 throws on proid text that is not a non-negative number within
                // uint range.
                AppCfg aconfig = new AppCfg() { Name = devName, DevName = dev2, ProID = Convert.ToUInt32(dev),
                    Ver = ver, Company = product,Programname=programname ,VerDate = verdate,
                    Connecttype = connecttype, Networkedition=networkedition, SetComPara =setComPara};
                sAppConfigMap[devName] = aconfig;
            }
        }
    }
}

/*
 * One row of a default-value table. LoadTables parses minvalue, maxvalue and step as doubles and
 * keeps the rest as text.
 */
namespace DevOperate
{
    /// <summary>
    /// 模块参数定义：默认值、范围、步长、固定取值
    /// </summary>
    public class ParamsDefine
    {
        public string module;
        public string chntype;
        public string parmname;
        public string defvalue;
        public double maxvalue;
        public double minvalue;
        public double step;
        public string fixedval;
    }
}

/*
 * Extends System.Timers.Timer with four settable values, Channel, EqIndex, HlpfType and Tag, that
 * travel with the timer; the class only stores them and adds no timing behavior.
 */
using System.Timers;
using System.ComponentModel;

namespace AppControl
{
    public class MyTimer : Timer
    {
        public MyTimer()
            : base()
        {
        }

        [Description("通道名称")]
        [Category("附加属性")]
        public string Channel
        {
            get;
            set;
        }

        [Description("Eq控点序号")]
        [Category("附加属性")]
        public int EqIndex
        {
            get;
            set;
        }

        [Description("高低通类型，H高通，L低通")]
        [Category("附加属性")]
        public string HlpfType
        {
            get;
            set;
        }

        [Description("与对象关联的用户定义数据")]
        [Category("附加属性")]
        public object Tag
        {
            get;
            set;
        }
    }
}

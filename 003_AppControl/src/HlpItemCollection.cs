/*
 * Keeps HlpItem entries in list order on behalf of the Control passed to the constructor.
 * GetIndexOfRange returns the position of one given item, or -1 when that instance is not in the
 * list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// HLP频段集合类
    /// </summary>
    [ListBindable(false)]
    public class HlpItemCollection : List<HlpItem>
    {
        /// <summary>
        /// The owning control is stored once at construction and not read by the code below.
        /// </summary>
        private Control _owner = null;

        public HlpItemCollection(Control owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// 获取集合中指定HlpItem的索引号
        /// </summary>
        /// <param name="item">指定的HlpItem</param>
        /// <returns>索引</returns>
        public int GetIndexOfRange(HlpItem item)
        {
            int index = -1;
            for (int i = 0; i < this.Count; i++)
            {
                // HlpItem does not overload ==, so this compares references. An equal-looking copy
                // is not matched, and the first matching instance wins.
                if (item == this[i])
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
    }
}

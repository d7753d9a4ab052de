/*
 * Holds EqItem entries for an owning control and finds an item's position in the list by
 * reference.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AppControl
{
    /// <summary>
    /// EqItem集合。
    /// </summary>
    [ListBindable(false)]
    public class EqItemCollection : List<EqItem>
    {
        #region Fields

        private Control _owner = null;

       

        #endregion
        #region Constructions

        public EqItemCollection(Control owner)
        {
            _owner = owner;
        }

        #endregion
        //获取指定项在集合中的索引
        public int GetIndexOfRange(EqItem item)
        {
            // Stays -1 when nothing matches. The == compares references because EqItem does not
            // overload it, so only the same instance is found, and the loop stops at the first
            // hit.
            int _index = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if ( item == this[i])
                {
                    _index = i;
                    break;
                }
            }
            return _index;
        }
    }
}

/*
 * Provides reflection-based deep copying and change propagation for the parameter classes.
 * ProParam.Clone and InputMode.Clone both call DeepClone, which copies arrays and nested objects
 * recursively. The CompareAndLinkObj methods call CompareAndLink, which compares an object with an
 * earlier copy of itself and applies the differences to a third object of the same type.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DevOperate
{
    /// <summary>
    /// 参数类的公共基类：Clone 深拷贝（不带字段，不改变报文布局）
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public abstract class ProParam
    {
        public object Clone()
        {
            return ProHelper.DeepClone(this);
        }
    }

    /// <summary>
    /// 参数类共用的深拷贝与联动
    /// </summary>
    internal static class ProHelper
    {
        /// <summary>
        /// MemberwiseClone is protected on object, so it is looked up once here and invoked to
        /// shallow-copy an instance of any type.
        /// </summary>
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// 深拷贝：嵌套参数对象和数组都复制一份
        /// </summary>
        public static object DeepClone(object obj)
        {
            // Strings are immutable and value types are copied on assignment, so both are returned
            // as is; null stays null.
            if (obj == null || obj is string || obj.GetType().IsValueType) return obj;
            Array arr = obj as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                // Array.Clone is shallow: value-type elements such as char are already copied, and
                // reference elements are cloned one by one.
                if (!arr.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        copy.SetValue(DeepClone(arr.GetValue(i)), i);
                    }
                }
                return copy;
            }
            object clone = memberwiseClone.Invoke(obj, null);
            // GetFields on the runtime type includes the private backing fields of
            // auto-properties, so a cloned ProGain gets its own DevModule and Gain.
            foreach (FieldInfo fi in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!fi.FieldType.IsValueType)
                {
                    fi.SetValue(clone, DeepClone(fi.GetValue(obj)));
                }
            }
            return clone;
        }

        /// <summary>
        /// 把 cur 相对 old 改变了的字段带到 target：浮点值加上变化量，其余取 cur 的值。
        /// param 为字段名时只处理该字段；为空或不是字段名时处理全部字段。
        /// </summary>
        public static void CompareAndLink(object cur, object old, object target, string param)
        {
            if (cur == null || old == null || target == null) return;
            PropertyInfo[] props = cur.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            bool byName = false;
            foreach (PropertyInfo pi in props)
            {
                // The first pass decides the mode: a case-insensitive name match (for example
                // "value") links that property alone, while null, "" or an unknown name links
                // every property.
                if (string.Equals(pi.Name, param, StringComparison.OrdinalIgnoreCase)) byName = true;
            }
            foreach (PropertyInfo pi in props)
            {
                if (!pi.CanWrite || !pi.CanRead) continue;
                if (byName && !string.Equals(pi.Name, param, StringComparison.OrdinalIgnoreCase)) continue;
                object newVal = pi.GetValue(cur, null);
                object oldVal = pi.GetValue(old, null);
                // Boxed numbers compare by value, but arrays and nested objects compare by
                // reference.
                if (Equals(newVal, oldVal)) continue;
                if (pi.PropertyType == typeof(float))
                {
                    // Floats move by the difference: old -10 and cur -7 turn a target of -20 into
                    // -17. Target must be of cur's type, because cur's PropertyInfo is applied to
                    // it.
                    pi.SetValue(target, (float)pi.GetValue(target, null) + ((float)newVal - (float)oldVal), null);
                }
                else
                {
                    pi.SetValue(target, DeepClone(newVal), null);
                }
            }
        }
    }
}

/*
 * Converts between objects and bytes in two ways: BinaryFormatter streams for whole-object files,
 * and raw marshalled memory layout for frame data. RawDeserialize fills an existing object in
 * place from reply bytes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevOperate
{
    /// <summary>
    /// 对象与字节的转换：文件用二进制序列化，通讯帧用结构体内存布局
    /// </summary>
    public static class ObjHelper
    {
        /// <summary>
        /// 对象序列化（工程、预设、系统设置文件）
        /// </summary>
        public static byte[] SerializeObject(object obj)
        {
            // A null object yields null, not an empty array, and DeserializeObject maps null or
            // empty input back to null.
            if (obj == null) return null;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static object DeserializeObject(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                BinaryFormatter bf = new BinaryFormatter();
                return bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// 用帧数据填充传入的对象（按字段顺序的内存布局），返回同一个对象。
        /// 数据比对象长时只取前面部分，短时其余字段为 0。
        /// </summary>
        public static object RawDeserialize(byte[] rawdatas, object obj)
        {
            // The object's type must have a marshalable fixed layout, and its size decides how
            // many reply bytes are used.
            int size = Marshal.SizeOf(obj.GetType());
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                //先清零：字符数组按 C 字符串转换，缓冲区里不能有残留
                Marshal.Copy(new byte[size], 0, buffer, size);
                Marshal.Copy(rawdatas, 0, buffer, Math.Min(size, rawdatas.Length));
                // This overload writes into the given class instance, so callers can keep using
                // their own reference.
                Marshal.PtrToStructure(buffer, obj);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return obj;
        }
    }
}

/*
 * Holds frame bytes together with the start offset and byte count to send.
 */
namespace DevOperate
{
    /// <summary>
    /// 待发送的一帧数据
    /// </summary>
    public class DataFrame
    {
        public byte[] Data;
        public int Offset;
        public int Size;
    }
}

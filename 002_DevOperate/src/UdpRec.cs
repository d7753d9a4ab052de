using System.Net;
using System.Net.Sockets;

using AppHelper;

namespace DevOperate
{
    /// <summary>
    /// 用于接收Udp数据流的类
    /// </summary>
    public class UdpRec
    {
        //BufferSize:发送和接收数据流的最大字节数
        public const int BufferSize = 1024;
        //udpClient:用IPv4和IPv6协议发送和接收UDP包的类
        public UdpClient udpClient = null;
        //IpEndPoint:IP终结点
        public IPEndPoint ipEndPoint = null;
        //缓冲区
        public byte[] buffer = new byte[BufferSize];
        //计数器
        public int counter = 0;
    }
}

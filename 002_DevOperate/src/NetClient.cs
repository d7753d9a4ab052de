/*
 * Holds the state of one device connection. TcpSend keys NetSocket objects by IP in its
 * SocketList. ConnectCallback sets Connected, checkSocketState reads Connecting and TheSocket, and
 * ReceiveCallback rebuilds reply frames in Buffer. DisConnect handles the separate TcpClient path
 * held in NetWork: it closes that client's stream and then the client, and shows any error in a
 * message box.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;

using System.IO;

namespace DevOperate
{
    public class NetSocket
    {
        public ConnectionType ConType { set; get; }
        public Socket TheSocket { set; get; }
        public bool Connecting { set; get; }
        public bool Connected { set; get; }
        public string SockErrorStr { set; get; }
        public string DevKey { set; get; }
        public string RemoteHost { set; get; }
        public int RemotePort { set; get; }
        public string DevUnit { set; get; } // 网关地址，网关中转有效
        public TcpClient NetWork { set; get; }
        /// <summary>
        /// Receive buffer for the Socket path. TcpSend clears exactly 4096 bytes of it before every
        /// send, so its size must stay at least 4096.
        /// </summary>
        public byte[] Buffer = new byte[4096];
        public byte[] ByteList = new byte[2048];
        public DataFrame LastData { set; get; }
        public int TimeOut { set; get; }
        public int TimeCount { set; get; }
        public int UnRecCount { set; get; }
        public bool RecSucc { set; get; }
        public bool IsBusyRec { set; get; }
        public DateTime SendTime { set; get; }
        public BinaryReader ByReader { set; get; }
        public BinaryWriter ByWriter { set; get; }

        #region NetWork Communication

        ///<summary>        
        ///断开服务器        
        ///<summary>        
        public void DisConnect()
        {
            // Nothing is done unless NetWork exists and reports Connected. An already-closed
            // client is left as it is.
            try
            {
                //如果连接处于打开状态
                if (NetWork != null && NetWork.Connected)
                {
                    // The stream is closed before the client so both are released in order. Any
                    // exception is shown to the user rather than thrown to the caller.
                    NetworkStream NetStream = NetWork.GetStream();
                    //关闭网络连接        
                    NetStream.Close();
                    NetWork.Close();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion
    }
}

/*
 * Wraps one socket with a receive buffer and its remote endpoint text; ClearBuffer allocates the
 * buffer, and Dispose shuts the socket down, closes it and releases both references.
 */
using System;
using System.Net.Sockets;

namespace NetworkSettings
{
    internal class APPConnectList
    {
        #region 变量
        public Socket socket;
        public byte[] Rcvbuffer;
        public System.String IPAndPort = "";
        #endregion
        #region 构造
        public APPConnectList(Socket s)
        {
            socket = s;
            // A null socket leaves IPAndPort as the empty string.
            if( s!=null) IPAndPort = socket.RemoteEndPoint.ToString();
        }
        public void ClearBuffer()
        {
            // Allocates a new zero-filled 1024-byte array rather than clearing the old one.
            Rcvbuffer = new byte[1024];
        }
        public void Dispose()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            finally
            {
                // This runs even when Shutdown throws a SocketException, so the socket is still
                // closed.
                socket.Close();
                socket=null;
                Rcvbuffer=null;
            }
        }
        #endregion
    }
}

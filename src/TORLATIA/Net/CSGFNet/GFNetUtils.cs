using System;
using System.Net.Sockets;

namespace TORLATIA.Net.CSGFNet
{
    public static class GFNetUtils
    {
        /// <summary>
        /// Connects the socket, giving up after the timeout; true when it is connected.
        /// </summary>
        public static bool ConnectTimeouted(Socket socket, String host, int port, int timeout)
        {
            try
            {
                return socket.ConnectAsync(host, port).Wait(timeout) && socket.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

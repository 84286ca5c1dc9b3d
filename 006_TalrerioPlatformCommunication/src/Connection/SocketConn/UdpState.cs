/*
 * Pairs a UdpClient with the endpoint used by its async receive callbacks.
 */
using System.Net;
using System.Net.Sockets;
namespace Talrerio.Platform.Communication.Connection.SocketConn
{
    public class UdpState
    {
        public IPEndPoint EndPoint;
        public UdpClient Client;
    }
}

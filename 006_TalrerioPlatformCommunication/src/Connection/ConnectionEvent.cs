/*
 * Connection event whose Type is one of the three codes below. It also carries the handler
 * concerned, so a receiver such as the socket listener knows which connection to drop.
 */
using System;
using Talrerio.Platform.Communication.Common;

namespace Talrerio.Platform.Communication.Connection
{
    public class ConnectionEvent : Event
    {
        public const int ConnectionEstablished = 0;
        public const int ConnectionClosed = 1;
        public const int ConnectionLost = 2;

        public ConnectionEvent(object source, int type, String description, IConnectionHandler connectionHandler) :
            base(source, type, description)
        {
            ConnectionHandler = connectionHandler;
        }

        public IConnectionHandler ConnectionHandler { get; }
    }
}

/*
 * Socket-specific ConnectionEvent subtype that adds no members and passes every argument to
 * ConnectionEvent.
 */
using System;

namespace Talrerio.Platform.Communication.Connection.SocketConn
{
    public class SocketConnectionEvent : ConnectionEvent
    {

        public SocketConnectionEvent(object source, int type, String description, IConnectionHandler connectionHandler) :
            base(source, type, description, connectionHandler)
        {
        }
    }
}

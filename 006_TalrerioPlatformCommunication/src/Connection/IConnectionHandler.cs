/*
 * Minimal contract for one open connection: close it, or ask whether it is closed.
 */
using System;

namespace Talrerio.Platform.Communication.Connection
{
    public interface IConnectionHandler
    {
        void CloseConnection();
        Boolean IsClosed();
    }
}

/*
 * Creates listeners and handlers; the socket listener calls the array overload with the accepted
 * socket and itself.
 */
using System;

namespace Talrerio.Platform.Communication.Connection
{
    public interface IConnectionFactory
    {
        IConnectionListener CreateConnectionListener();
        IConnectionHandler CreateConnectionHandler();
        IConnectionHandler CreateConnectionHandler(Object[] parameters);
    }
}

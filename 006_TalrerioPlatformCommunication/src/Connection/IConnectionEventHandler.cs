/*
 * Callback through which a connection handler reports events, such as a lost connection, to its
 * owner.
 */
namespace Talrerio.Platform.Communication.Connection
{
    public interface IConnectionEventHandler
    {
        void ConnectionEventOccurred(ConnectionEvent connectionEvent);
    }
}

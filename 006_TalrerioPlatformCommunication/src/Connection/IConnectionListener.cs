/*
 * A listener accepts connections and tells its delegate when handlers are added or removed. Being
 * an IConnectionEventHandler lets each handler report back to it.
 */
namespace Talrerio.Platform.Communication.Connection
{
    public interface IConnectionListenerDelegate
    {
        void ConnectionHandlerAdded(IConnectionHandler connectionHandler);
        void ConnectionHandlerRemoved(IConnectionHandler connectionHandler);
    }

    public interface IConnectionListener : IConnectionEventHandler
    {
        void StartListening();
        void StopListening();
        IConnectionListenerDelegate ConnectionListenerDelegate { set; }
    }
}

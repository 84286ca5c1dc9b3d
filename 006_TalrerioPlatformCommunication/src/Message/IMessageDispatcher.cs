/*
 * Routes incoming messages to handlers, and also publishes messages and handles message events.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageDispatcher : IMessagePublisher, IMessageEventHandler
    {
        void Dispatch(IMessage message);
    }
}

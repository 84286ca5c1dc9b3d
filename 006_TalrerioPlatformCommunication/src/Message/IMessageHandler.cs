/*
 * Receives dispatched messages and message events, and has a delegate for status reports.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageHandler : IMessageEventHandler
    {
        IMessageHandlerDelegate MessageHandlerDelegate{ set; get; }
        void MessageArrived(IMessage message);
    }
}

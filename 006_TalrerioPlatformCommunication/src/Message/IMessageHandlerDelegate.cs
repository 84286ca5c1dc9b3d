/*
 * Callback that a message handler uses to report status updates.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageHandlerDelegate
    {
        void MessageHandlerStatusUpdated(IMessageHandlerStatus status);
    }
}

/*
 * Receives message-level events, such as the channel-closed notice.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageEventHandler
    {
        void MessageEventOccurred(MessageEvent messageEvent);
    }
}

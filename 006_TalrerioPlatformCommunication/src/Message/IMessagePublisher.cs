/*
 * Anything that can send a message; socket handlers and dispatchers implement it.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessagePublisher
    {
        void Send(IMessage message);
    }
}

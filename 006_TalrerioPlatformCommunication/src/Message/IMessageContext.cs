/*
 * One object that combines framing, marshalling, unmarshalling, dispatching, publishing and event
 * handling; Process feeds raw received bytes in.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageContext : IMessageDispatcher, IMessagePublisher, IMessageEventHandler, IMessageUnmarshaller, IMessageMarshaller, IMessageFramer
    {
        void Process(byte[] rawBytes);

        void Process(byte[] rawBytes, int start, int length);
    }
}

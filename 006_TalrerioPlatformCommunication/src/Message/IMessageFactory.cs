/*
 * Creates a message context and each of its collaborators: dispatcher, framer, unmarshaller and
 * marshaller.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageFactory
    {
        IMessageContext CreateMessageContext();
        IMessageDispatcher CreateMessageDispatcher();
        IMessageFramer CreateMessageFramer();
        IMessageUnmarshaller CreateMessageUnmarshaller();
        IMessageMarshaller CreateMessageMarshaller();
    }
}

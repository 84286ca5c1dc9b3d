/*
 * Turns a message into the bytes that are written to the connection.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageMarshaller
    {
        byte[] Marshall(IMessage message);
    }
}

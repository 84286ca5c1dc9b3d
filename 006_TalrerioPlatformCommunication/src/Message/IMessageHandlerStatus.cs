/*
 * Declares an empty marker interface for message handler status types.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageHandlerStatus
    {
    }
}

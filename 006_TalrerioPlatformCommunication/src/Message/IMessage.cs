/*
 * Minimal message contract: a single settable MessageSource.
 */
namespace Talrerio.Platform.Communication.Message
{
    public interface IMessage
    {
        IMessageSource MessageSource { get; set; }
    }
}

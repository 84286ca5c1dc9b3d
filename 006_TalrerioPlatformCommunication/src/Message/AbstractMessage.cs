/*
 * Base message class; subclasses may override the virtual MessageSource property.
 */
namespace Talrerio.Platform.Communication.Message
{
    public abstract class AbstractMessage : IMessage
    {
        public virtual IMessageSource MessageSource { get; set; }
    }
}

/*
 * Message-level event. Its MessageChannelClosed code 0 equals ConnectionEstablished, so the event
 * class, not the number, tells the two apart. MessageSource is settable and is not set by the
 * constructor.
 */
using Talrerio.Platform.Communication.Common;

namespace Talrerio.Platform.Communication.Message
{
    public class MessageEvent : Event
    {
        public const int MessageChannelClosed = 0;

        public IMessageSource MessageSource { get; set; }
        public MessageEvent(object source, int type, string description) :
            base(source, type, description)
        {
        }
    }

}

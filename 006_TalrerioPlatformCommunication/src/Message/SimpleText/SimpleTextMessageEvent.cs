/*
 * Simple-text subtype of MessageEvent that adds nothing and forwards all arguments to it.
 */
namespace Talrerio.Platform.Communication.Message.SimpleText
{
    public class SimpleTextMessageEvent : MessageEvent
    {
        public SimpleTextMessageEvent(object source, int type, string description)
            : base(source, type, description)
        {

        }
    }
}

/*
 * Turns a SimpleCommandMessage into UTF-8 text of the form "type:command<EOF>". For example, type
 * 5 and command "Start" become "5:Start<EOF>". Any other IMessage passed in fails the cast and
 * throws.
 */
using System.Text;
using Talrerio.Platform.Communication.Message;

namespace Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand
{
    public class SimpleCommandMessageMarshaller : IMessageMarshaller
    {
        public byte[] Marshall(IMessage msg)
        {
            var simpleCommandMessage = (SimpleCommandMessage)msg;
            var formattedMessageText = "" + simpleCommandMessage.MessageType + ":" +
                                       simpleCommandMessage.CommandType;
            formattedMessageText = formattedMessageText + "<EOF>";
            return Encoding.UTF8.GetBytes(formattedMessageText);
        }
    }
}

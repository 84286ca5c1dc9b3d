/*
 * Reverses the marshaller. It decodes UTF-8, drops the "<EOF>" marker, splits on colons and builds
 * a SimpleCommandMessage from the first two parts. Subclasses can override Unmarshall to rewrap
 * the result.
 */
using System;
using System.Text;
using Talrerio.Platform.Communication.Message;

namespace Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand
{
    public class SimpleCommandMessageUnmarshaller : IMessageUnmarshaller
    {
        public virtual IMessage Unmarshall(byte[] rawBytes)
        {
            var formattedMessageText = Encoding.UTF8.GetString(rawBytes);
            // Every "<EOF>" in the text is removed, not only a trailing one. For example,
            // "5:Start<EOF>" becomes "5:Start", which splits into type 5 and command "Start".
            formattedMessageText = formattedMessageText.Replace("<EOF>", "");
            var splitString = formattedMessageText.Split(":".ToCharArray());
            var messageType = Int32.Parse(splitString[0]);
            var commandType = splitString[1];
            return new SimpleCommandMessage(messageType, commandType);
        }
    }
}

/*
 * Holds an integer message type and a command string, which SimpleCommandMessageMarshaller writes
 * as "type:command<EOF>" text and SimpleCommandMessageUnmarshaller reads back.
 */
using Talrerio.Platform.Communication.Message;

namespace Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand
{
    public class SimpleCommandMessage : AbstractMessage
    {
        public int MessageType { get; set; }
        public string CommandType { get; set; }

        public SimpleCommandMessage(int messageType, string commandType)
        {
            MessageType = messageType;
            CommandType = commandType;
        }
    }
}

/*
 * Uses the base parser to read "type:command<EOF>" bytes. It then keeps only the command text, so
 * the parsed type number is discarded and the result always has type 5.
 */
using Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand;
using Talrerio.Platform.Communication.Message;

namespace Talrerio.ConnectionService.Common.ScoutRadar
{
    public class ScoutRadarMessageUnmarshaller : SimpleCommandMessageUnmarshaller
    {
        public override IMessage Unmarshall(byte[] rawBytes)
        {
            SimpleCommandMessage simpleCommandMessage = (SimpleCommandMessage)base.Unmarshall(rawBytes);
            return new ScoutRadarSimpleCommandMessage(simpleCommandMessage.CommandType);
        }
    }
}

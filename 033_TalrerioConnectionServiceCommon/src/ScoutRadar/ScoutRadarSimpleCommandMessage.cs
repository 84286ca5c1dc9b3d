/*
 * A SimpleCommandMessage whose type is always set to ScoutRadarConstants.ScoutRadarMessageType, so
 * callers give only the command text.
 */
using Talrerio.ConnectionService.Common.Communication.Message.SimpleText.SimpleCommand;

namespace Talrerio.ConnectionService.Common.ScoutRadar
{
    public class ScoutRadarSimpleCommandMessage : SimpleCommandMessage
    {
        public ScoutRadarSimpleCommandMessage(string commandType)
            : base(ScoutRadarConstants.ScoutRadarMessageType, commandType)
        {
        }
    }
}

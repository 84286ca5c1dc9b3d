using Talrerio.ConnectionService.Common.ScoutRadar;

namespace ZalnoBex.MB.Services
{
    /// <summary>
    /// Type numbers written before the colon of the connection service's simple text commands.
    /// </summary>
    public static class CommandMessageType
    {
        public const int ScoutRadarCommand = ScoutRadarConstants.ScoutRadarMessageType;
    }
}

/*
 * Holds message type 5, which every ScoutRadarSimpleCommandMessage carries, and the fixed command
 * strings that can fill a message's CommandType.
 */
namespace Talrerio.ConnectionService.Common.ScoutRadar
{
    public static class ScoutRadarConstants
    {
        public const int ScoutRadarMessageType = 5;
        public const string Start = "Start";
        public const string GetStatus = "GetStatus";
        public const string Stop = "Stop";
        public const string Started = "Started";
        public const string Stopped = "Stopped";
        public const string FailedToStart = "FailedToStart";
        public const string FailedToStop = "FailedToStop";
    }
}

/*
 * Lists the results of starting and stopping the broadcast and of its connection, with a delegate
 * that reports one state at a time.
 */
namespace ZalnoBex.MB.Services
{
    public enum ScoutRadarBroadCastState
    {
        Started = 0,
        Stopped = 1,
        FailedToStart = 2,
        FailedToStop = 3,
        ConnectionSucceeded = 4,
        ConnectionClosed = 5,
        ConnectionFailed = 6,
    }

    public delegate void ScoutRadarBroadCastStateDelegate(ScoutRadarBroadCastState state);
}

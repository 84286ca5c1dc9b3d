/*
 * Implements ICallback: each incoming event's feature and parameter IDs are logged, the event is
 * passed to any CallbackHandler subscribers, then completion is logged after they return.
 */
using VellaZa;

namespace Talrerio.SBConnect2.AE9.Library
{
	internal class EventMonitor : ICallback
	{
		public event EventCallbackHandler CallbackHandler;

		public void EventCallback(_stEventInfo eventInfo)
		{
			Util.PrintDebug("EventMonitor Receive: " + eventInfo.eventData.callbackParam.featureId.ToString() + " + 0x" + eventInfo.eventData.callbackParam.paramId.ToString("X"));
			if (this.CallbackHandler != null)
			{
				this.CallbackHandler(eventInfo);
			}
			Util.PrintDebug("EventMonitor finish: " + eventInfo.eventData.callbackParam.featureId.ToString() + " + 0x" + eventInfo.eventData.callbackParam.paramId.ToString("X"));
		}
	}
}

namespace Talrerio.Platform.Analytics.AnalyticsLibrary
{
    /// <summary>
    /// Basic-mode state of the smart comms kit: on or off.
    /// </summary>
    public class Event_smartcomms_kit_basic : AnalyticsEvent
    {
        public Event_smartcomms_kit_basic(bool enabled, bool initial_record)
        {
            this.enabled = enabled;
            this.initial_record = initial_record;
        }

        public bool enabled { get; set; }
    }
}

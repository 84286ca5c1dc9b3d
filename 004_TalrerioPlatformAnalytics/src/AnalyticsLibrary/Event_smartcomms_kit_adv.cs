namespace Talrerio.Platform.Analytics.AnalyticsLibrary
{
    /// <summary>
    /// Advanced-mode settings of the smart comms kit, each field filled by the sub-feature that
    /// owns it.
    /// </summary>
    public class Event_smartcomms_kit_adv : AnalyticsEvent
    {
        public bool? noiseclean_in { get; set; }
        public bool? noiseclean_in_auto { get; set; }
        public float? noiseclean_in_level { get; set; }
        public bool? noiseclean_out { get; set; }
        public bool? noiseclean_out_auto { get; set; }
        public float? noiseclean_out_level { get; set; }
        public bool? voice_detect { get; set; }
        public bool? voice_detect_auto { get; set; }
        public string voice_level { get; set; }
        public string environmental_noise { get; set; }
        public string mic_type { get; set; }
        public float? mute_delay { get; set; }
    }
}

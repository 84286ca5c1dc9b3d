namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedDTSInteractiveFeature : IAggregatedFeature
    {
        /// <summary>
        /// Whether enable or disable DTSNeo:PC and DTS Virtual Speaker and SRS custom mode
        /// </summary>
        bool GetNeoPCEnable();
        /// <summary>
        /// Switches the combined virtual speaker features together.
        /// </summary>
        void SetNeoPCEnable(bool enable);

        /// <summary>
        /// Select between Neo:PC movie mode and Neo:PC music mode
        /// </summary>
        Features.NeoPCMode GetNeoPCMode();
        /// <summary>
        /// Music or cinema mode; NotAvailable is not a mode to set.
        /// </summary>
        void SetNeoPCMode(Features.NeoPCMode neoPCMode);

        /// <summary>
        /// From -12dB to 12dB with granularity of 2dB
        /// </summary>
        float GetNeoPCGain();
        /// <summary>
        /// Range -12 to 12 dB in 2 dB steps gives 13 valid values.
        /// </summary>
        void SetNeoPCGain(float gain);

        /// <summary>
        /// Puts the DTS settings back to their stored state.
        /// </summary>
        void Restore();
    }
}

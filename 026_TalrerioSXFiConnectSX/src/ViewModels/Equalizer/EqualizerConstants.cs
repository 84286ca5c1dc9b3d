namespace Talrerio.SXFiConnect.SX.ViewModels.Equalizer
{
    /// <summary>
    /// Enumeration of speaker config types
    /// </summary>
    public enum SpeakerConfigType
    {
        /// <summary>
        /// Speaker
        /// </summary>
        Speaker = 0,

        /// <summary>
        /// Headphone
        /// </summary>
        Headphone
    }

    /// <summary>
    /// Enumeration of EqBand Types
    /// </summary>
    public enum EqBandType
    {
        /// <summary>
        /// Normal band
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Bass band
        /// </summary>
        Bass,

        /// <summary>
        /// Treble band
        /// </summary>
        Treble
    }


    /// <summary>
    /// Enumerator that defines icon type
    /// </summary>
    public enum IconType
    {
        /// <summary>
        /// Eq with flat curve
        /// </summary>
        Flat = 0,

        /// <summary>
        /// Eq with curved shape
        /// </summary>
        Curve = 1
    }
}

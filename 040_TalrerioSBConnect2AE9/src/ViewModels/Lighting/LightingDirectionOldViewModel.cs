using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
    /// <summary>
    /// Plain data record pairing a lighting direction with its title resource id and its matching
    /// direction flag.
    /// </summary>
    public class LightingDirectionOldViewModel
    {
        /// <summary>
        /// Direction type
        /// </summary>
        public CTLED_PatternDirection DType { get; set; }

        /// <summary>
        /// Resource id of direction
        /// </summary>
        public string TitleResId { get; set; }

        /// <summary>
        /// CTLED_PatternDirectionFlag of DType
        /// </summary>
        public CTLED_PatternDirectionFlag DFlag { get; set; }
    }
}

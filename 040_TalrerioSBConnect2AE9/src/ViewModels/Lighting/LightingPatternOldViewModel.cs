using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
    /// <summary>
    /// Plain data record pairing a lighting pattern with its title resource id and capabilities; it
    /// raises no change notifications.
    /// </summary>
    public class LightingPatternOldViewModel
    {
        /// <summary>
        /// Pattern type
        /// </summary>
        public CTLED_Pattern Type { get; set; }

        /// <summary>
        /// Resource id of pattern
        /// </summary>
        public string TitleResId { get; set; }

        /// <summary>
        /// Flag to indicate it's global of zone pattern
        /// </summary>
        public bool GlobalPattern { get; set; }

        /// <summary>
        /// Color group support
        /// </summary>
        public uint ColorGroups { get; set; }
    }
}

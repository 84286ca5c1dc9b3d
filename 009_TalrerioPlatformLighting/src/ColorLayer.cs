using System.Windows.Media;

namespace Talrerio.Platform.Lighting
{
    /// <summary>
    /// Layer of color that can be combined with other layers to form a final color.
    /// </summary>
    public class ColorLayer
    {
        /// <summary>
        /// Only this colour is carried; GetCTColourLayerForMutlipleLedGroups packs it into an int
        /// through CTColour before it reaches the native side.
        /// </summary>
        public Color Color { get; set; }
    }
}

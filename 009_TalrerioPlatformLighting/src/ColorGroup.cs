using System.Collections.Generic;

namespace Talrerio.Platform.Lighting
{
    /// <summary>
    /// A group of colors.  This may combine with the number of leds to form a grid.
    /// </summary>
    public class ColorGroup
    {
        /// <summary>
        /// A list of layers.  Layers are combined to create the final color.
        /// </summary>
        public List<ColorLayer> ColorLayers { get; set; }
    }
}

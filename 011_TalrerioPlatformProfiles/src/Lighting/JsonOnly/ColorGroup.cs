/*
 * JSON shape for a color group: its list of color layers.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class ColorGroup
    {
        public List<ColorLayer> ColorLayers { get; set; }

        public ColorGroup() { }
    }
}

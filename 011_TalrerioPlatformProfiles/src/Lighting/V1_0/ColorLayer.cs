/*
 * Version 1.0 layer: a list of single-color groups.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.V1_0
{
    public class ColorLayer
    {
        public List<ColorGroup> ColorGroups { get; set; }

        public ColorLayer() { }
    }
}

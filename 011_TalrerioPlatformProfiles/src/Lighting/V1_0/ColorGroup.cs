/*
 * Version 1.0 color group holding a single WPF Color.
 */
using System.Windows.Media;

namespace Talrerio.Platform.Profiles.Lighting.V1_0
{
    public class ColorGroup
    {
        public Color Color { get; set; }

        public ColorGroup() { }
    }
}

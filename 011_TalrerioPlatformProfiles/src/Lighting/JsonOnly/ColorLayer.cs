/*
 * JSON shape for a single color layer holding one WPF Color.
 */
using System.Windows.Media;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class ColorLayer
    {
        public Color Color { get; set; }

        public ColorLayer() { }
    }
}

/*
 * Version 1.0 settings block: raw uint pattern, direction and speed, with colors stored as layers
 * of groups, which Profile.Upgrade transposes into groups of layers.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.V1_0
{
    public class ProfileSettings
    {
        public enum ProfileSettingsType
        {
            Internal,
            External
        }

        public ProfileSettingsType Type { get; set; }

        public bool GlobalPattern { get; set; }

        public uint Pattern { get; set; }

        public uint Direction { get; set; }

        public uint DirectionFlag { get; set; }

        public uint Speed { get; set; }

        public List<ColorLayer> ColorLayers { get; set; }

        public ProfileSettings() { }
    }
}

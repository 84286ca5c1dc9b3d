/*
 * Holds one profile's lighting settings for one type: global flag, pattern, direction, speed,
 * color groups and per-entity parameters, on top of LightingParams. Normal, Reserved and
 * CurrentSettings are aliases that all equal Internal.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class ProfileSettings : LightingParams
    {
        public enum ProfileSettingsType
        {
            Internal = 0,
            External = 1,
            Normal = Internal, Reserved = Internal, CurrentSettings = Internal
        }

        public ProfileSettingsType Type { get; set; }
        public bool GlobalPattern { get; set; }
        public uint Pattern { get; set; }
        public uint Direction { get; set; }
        public uint DirectionFlag { get; set; }
        public uint Speed { get; set; }
        public List< ColorGroup > ColorGroups { get; set; }
        public List< EntityParams > Entities {get; set;}

        public ProfileSettings() {}
    }
}

/*
 * Plain uint-typed JSON shapes for lighting parameters, with EntityParams adding an EntityId to
 * this namespace's LightingParams.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class EntityParams : LightingParams
    {
        public uint EntityId { get; set; }

        public EntityParams() { }
    }

    public class LightingParams
    {
        public uint Pattern { get; set; }

        public uint Direction { get; set; }

        public uint DirectionFlag { get; set; }

        public uint Speed { get; set; }

        public uint PulsateSpeed { get; set; }

        public List<ColorGroup> ColorGroups { get; set; }

        public LightingParams() { }
    }
}

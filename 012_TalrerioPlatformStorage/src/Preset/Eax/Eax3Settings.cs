/*
 * Holds one set of Eax3 parameters as plain get/set properties: unsigned and signed integers,
 * floats and two EaxVector pans. A parameterless constructor leaves them at their defaults, and a
 * copy constructor duplicates another instance property by property.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Storage.Preset.Eax
{
    /// <summary>
    /// Eax3 settings
    /// </summary>
    public class Eax3Settings
    {
        public ulong Environment { get; set; }
        public float Size { get; set; }
        public float Diffustion { get; set; }

        public long Room { get; set; }

        public long RoomHf { get; set; }

        public long RoomLf { get; set; }

        public float DecayTime { get; set; }

        public float DecayHfRatio { get; set; }

        public float DecayLfRatio { get; set; }

        public long Reflections { get; set; }

        public float ReflectionsDelay { get; set; }

        public EaxVector ReflectionsPan { get; set; }

        public long Reverb { get; set; }

        public float ReverbDelay { get; set; }

        public EaxVector ReverbPan { get; set; }

        public float EchoTime { get; set; }

        public float EchoDepth { get; set; }

        public float ModulationTime { get; set; }

        public float ModulationDepth { get; set; }

        public float AirAbsorption { get; set; }

        public float HfReference { get; set; }

        public float LfReference { get; set; }

        public float RoomRolloff { get; set; }

        public ulong Flags { get; set; }

        /// <summary>
        /// Leaves every property at its type's default value, such as 0 for the numbers.
        /// </summary>
        public Eax3Settings() {}

        /// <summary>
        /// obj must not be null, because each of its properties is read in turn; every property is
        /// copied, including Flags and Environment.
        /// </summary>
        public Eax3Settings(Eax3Settings obj) 
        {
            this.Environment = obj.Environment;
            this.Size = obj.Size;
            this.Diffustion = obj.Diffustion;
            this.Room = obj.Room;
            this.RoomHf = obj.RoomHf;
            this.RoomLf = obj.RoomLf;
            this.DecayTime = obj.DecayTime;
            this.DecayHfRatio = obj.DecayHfRatio;
            this.DecayLfRatio = obj.DecayLfRatio;
            this.Reflections = obj.Reflections;
            this.ReflectionsDelay = obj.ReflectionsDelay;
            // Builds a new EaxVector from X, Y and Z instead of assigning obj.ReflectionsPan, so
            // the copy gets its own pan value rather than the source's instance.
            this.ReflectionsPan = new EaxVector() { X = obj.ReflectionsPan.X, Y = obj.ReflectionsPan.Y, Z = obj.ReflectionsPan.Z };
            this.Reverb = obj.Reverb;
            this.ReverbDelay = obj.ReverbDelay;
            // ReverbPan is rebuilt the same way, component by component, for the same reason.
            this.ReverbPan = new EaxVector() { X = obj.ReverbPan.X, Y = obj.ReverbPan.Y, Z = obj.ReverbPan.Z };
            this.EchoTime = obj.EchoTime;
            this.EchoDepth = obj.EchoDepth;
            this.ModulationTime = obj.ModulationTime;
            this.ModulationDepth = obj.ModulationDepth;
            this.AirAbsorption = obj.AirAbsorption;
            this.HfReference = obj.HfReference;
            this.LfReference = obj.LfReference;
            this.RoomRolloff = obj.RoomRolloff;
            this.Flags = obj.Flags;
        }
    }
}

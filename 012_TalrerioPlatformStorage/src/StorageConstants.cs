/*
 * Holds shared preset values: the ids, the units, the preset file name and its path prefix, and an
 * error limit.
 */
namespace Talrerio.Platform.Storage
{
    public class StorageConstants
    {
        public StorageConstants()
        {
            //nothing needed here
        }

        /// <summary>
        /// These are static readonly rather than const, so other assemblies read each value at run
        /// time.
        /// </summary>
        public static readonly string DefaultCustomId = "custom";
        public static readonly string DefaultUnit = "dB";
        public static readonly string FreqUnit = "Hz";
        public static readonly double MaxPresetError = 0.5;
        public static readonly string DefaultPresetFileName = "PresetConfig.json";
        public static readonly string DefaultPresetFilePathPrefix = "Product";
        public static readonly string FlatPresetId = "Flat";
    }
}

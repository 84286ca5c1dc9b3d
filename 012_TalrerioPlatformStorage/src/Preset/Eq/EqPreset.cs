/*
 * Holds one EQ preset as read from a JSON file: its identity, type, sort order and a list of EQ
 * settings blocks. FromJson loads it through ConfigIO and records where it came from.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class EqPreset
    {
        public const string VERSION = "1.0.0.0";
        public string Version { get; set; }
        public string Product { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
        public PresetType Type { get; set; }
        public long Order { get; set; }
        public List<EqSettings> Settings { get; set; }

        public EqPreset()
        {
        }

        public static EqPreset FromJson(string filePath)
        {
            ConfigIO file = new ConfigIO(filePath);
            EqPreset config = file.Load<EqPreset>();
            // Returns null when Load returns null, so callers' null checks after FromJson see it.
            if (config == null)
                return null;
            // FilePath is set from the argument after loading and overrides any value in the JSON,
            // so later saves write to the file just read.
            config.FilePath = filePath;
            return config;
        }
    }
}

/*
 * Plain data holders for presets, plus two exception types for preset operations. PresetsConfig<T>
 * wraps a list of PresetConfig<T>, and IdNamePair carries the same Id, Name and Type without the
 * settings.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Storage.Preset
{
    public class IdNamePair
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PresetType Type { get; set; }
    }

    public class PresetConfig<T>
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PresetType Type { get; set; }

        /// <summary>
        /// Maps a setting name to its value of type T; it stays null unless a caller assigns it.
        /// </summary>
        public Dictionary<string, T> Settings { get; set; }
    }

    public class ReadOnlyPresetException : System.Exception
    {
        public ReadOnlyPresetException() { }
        public ReadOnlyPresetException(string message) : base(message) { }
        public ReadOnlyPresetException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class PresetExistsException : System.Exception
    {
        public PresetExistsException() { }
        public PresetExistsException(string message) : base(message) { }
        public PresetExistsException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class PresetsConfig<T>
    {
        public List<PresetConfig<T>> Presets { get; set; }
    }
}

/*
 * Declares a preset service. It lists presets by type with optional start index and size, adds and
 * removes custom presets, selects a preset by id and reverts factory ones. It loads factory
 * presets from a path, and it raises events when the current preset or the preset list changes.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Storage.Preset
{
    /// <summary>
    /// Subscribers get no arguments and must query the service again to learn the new list.
    /// </summary>
    public delegate void PresetListChangedEvent();

    public enum PresetType
    {
        Factory,
        Custom,
        CustomOverwriteFactory,
        Device,
        // Names the MB pages use: a factory preset saved again as the user's copy, and a factory preset.
        Duplicated = CustomOverwriteFactory,
        /// <summary>
        /// These aliases share values with other members. A switch over PresetType can therefore
        /// list only one name per value, and ToString on such a value may return any of its names.
        /// </summary>
        SystemPreset = Factory,
        PresetType_System = Factory
    }

    public interface IPresetService
    {
        string CurrentPresetId { get; }
        int TotalPresetCount { get; }

        void SetPreset(string presetId);

        List<IdNamePair> GetPresets(PresetType type, int startIndex = 0, int size = 0);

        void AddCustomPreset(string name);
        void RemoveCustomPreset(string presetId);
        List<IdNamePair> GetAllPresets(int startIndex = 0, int size = 0);
        void Save();
        int GetPresetCountOfCurrentConfigType(PresetType type);
        IAggregatedFeature Feature { get; set; }
        void LoadPresets(string factoryPresetPath);
        string ConfigType { get; set; }

        void SetEqBandFrequecies(int[] eqBandFreqs);

        void RevertFactoryPreset(string presetId);

        float[] GetBandRange();

        event System.EventHandler<PresetEventArgs> PresetChangedEventHandler;

        event PresetListChangedEvent PresetListChangedEventHandler;
    }
}

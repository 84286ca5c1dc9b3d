/*
 * Translates between VoicingEQPresets values and the numeric preset ids held by a
 * SoundCoreRepository, reading and writing the active preset through VoicingEQPresetPropKey.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class VoicingEQFeature : BasicFeature, IVoicingEQFeature
    {
        private SoundCoreRepository soundCoreRepository;

        public IDeviceRepositoryKey VoicingEQPresetPropKey { get; set; }

        private readonly Dictionary<VoicingEQPresets, uint> VoicingEQPresetsDict = new Dictionary<VoicingEQPresets, uint>
        {
            {VoicingEQPresets.Voicing_Neutral, 0},
            {VoicingEQPresets.Voicing_Warm, 1},
            {VoicingEQPresets.Voicing_Energetic, 2},
            {VoicingEQPresets.Voicing_SuperWide, 3},
            {VoicingEQPresets.Voicing_Undefined, 255}
        };

        public VoicingEQFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId)
            : base(deviceEndpoint, deviceRepository, featureId)
        {
            // The cast throws InvalidCastException unless the repository passed in is a
            // SoundCoreRepository.
            soundCoreRepository = (SoundCoreRepository)deviceRepository;
        }

        public virtual VoicingEQPresets GetActiveVoicingEQPresetId()
        {
            uint presetIdInt = soundCoreRepository.GetActivePreset(VoicingEQPresetPropKey,
                DeviceRepositoryLocation.Talrerio);
            // An id missing from the table yields the default pair's key, which is the enum's zero
            // value.
            return VoicingEQPresetsDict.FirstOrDefault(x => x.Value == presetIdInt).Key;
        }

        public virtual void SetActiveVoicingEQPresetId(VoicingEQPresets presetId)
        {
            // Presets not in the table throw KeyNotFoundException from the indexer.
            soundCoreRepository.SetActivePreset(VoicingEQPresetPropKey,
                VoicingEQPresetsDict[presetId], DeviceRepositoryLocation.Talrerio);
        }
    }
}

/*
 * Links positions in a caller-supplied list of preset files to positions in the speaker EQ list
 * reported by the SoundCore repository, always passing the HEADPHONE_MODE flag.
 * InitializePresetFiles must run first: until it fills the map, SetSpeakerEqPreset does nothing
 * and GetSpeakerEqPreset returns 0. Set and get translate between list position and repository
 * position through the map, and Restore applies the position recorded as default.
 */
using Talrerio.Platform.Devices.Features.SoundCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Utils;

namespace Talrerio.Platform.Devices.Features {
    public class SoundCoreSpeakerEqFeature : BasicToggleableFeature, ISpeakerEqFeature {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly uint HEADPHONE_MODE = 0x80000000;

        private static readonly string DEFAULT_EQ = "Stereo";
        private static readonly string HP_NONE = "HPNONE";

        private SoundCoreRepository soundCoreRepository;
        /// <summary>
        /// Stays 0 unless a file named "Stereo" or "HPNONE" matched. If several did, the last one
        /// wins.
        /// </summary>
        private int defaultEQ;

        private Dictionary<int, int> speakerEQMap = new Dictionary<int, int>();

        public SoundCoreSpeakerEqFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault) {
            // Throws InvalidCastException unless the repository is a SoundCoreRepository.
            this.soundCoreRepository = (SoundCoreRepository)deviceRepository;
        }

        public void SetSpeakerEqPreset(int idx) {
            if (speakerEQMap.Count == 0 || !speakerEQMap.ContainsKey(idx)) {
                return;
            }
            Logger.Debug($"SetSpeakerEqPreset {speakerEQMap[idx]}");
            soundCoreRepository.SetCurrentSpeakerEQ(HEADPHONE_MODE, speakerEQMap[idx]);
        }

        public int GetSpeakerEqPreset() {
            int curIdx = soundCoreRepository.GetCurrentSpeakerEQ(HEADPHONE_MODE);
            // A current preset missing from the map yields 0. If two files map to the same preset,
            // whichever the dictionary enumerates first is returned.
            return speakerEQMap.FirstOrDefault(x => x.Value == curIdx).Key;
        }

        public void InitializePresetFiles(List<string> presetFilesList) {
            // Null or empty input returns before Clear, leaving any earlier map in place.
            if (presetFilesList == null || presetFilesList.Count == 0) {
                return;
            }
            speakerEQMap.Clear();
            List<VellaZa._stEnumSpeakerEnhancementPresetV2> speakerEQPresets = soundCoreRepository.GetSpeakerEqList(HEADPHONE_MODE);
            for (int i = 0; i < presetFilesList.Count; i = i + 1) {
                bool found = false;
                string presetFile = presetFilesList[i];
                for (int j = 0; j < speakerEQPresets.Count; j = j + 1) {
                    VellaZa._stEnumSpeakerEnhancementPresetV2 eqPreset = speakerEQPresets[j];
                    string eqPresetFileName = Path.GetFileNameWithoutExtension(presetFile);
                    string mapKey = StringUtils.ConvertToString(eqPreset.imageFile).Split('.').First();
                    // A file matches the first repository preset whose image name, cut at its
                    // first dot, contains the file's name without extension. For example,
                    // "Stereo.xml" matches "SpkStereo.bin".
                    if (mapKey.Contains(eqPresetFileName)) {
                        found = true;
                        if (eqPresetFileName == DEFAULT_EQ || eqPresetFileName == HP_NONE) {
                            this.defaultEQ = i;
                        }
                        this.speakerEQMap.Add(i,j);
                        break;
                    }
                }
                if (!found) {
                    // Entries for earlier files stay in the map when this throws.
                    throw new ArgumentException("At least one SpeakerEQ is not supported!");
                }
            }
        }

        private void SetDefaultSpeakerEqPreset()
        {
            SetSpeakerEqPreset(this.defaultEQ);
        }

        /// <summary>
        /// Replaces the base Restore entirely, so the enable key is not reset here.
        /// </summary>
        public override void Restore()
        {
            this.SetDefaultSpeakerEqPreset();
        }
    }
}

/*
 * Lets a speaker EQ preset be chosen by index into a list of preset file names, storing the chosen
 * name under the preset-file repository key. InitializePresetFiles supplies the list once and
 * writes a default when the stored name is not in it. GetSpeakerEqPreset maps the stored name back
 * to an index, and Restore reapplies the default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Talrerio.Platform.Devices.Models;
using log4net;

namespace Talrerio.Platform.Devices.Features
{
    public class ApoSpeakerEqFeature : BasicToggleableFeature, ISpeakerEqFeature
    {
        /// <summary>
        /// Null until InitializePresetFiles receives a non-empty list. The caller's list object
        /// itself is kept, not a copy.
        /// </summary>
        private List<string> presetFiles;

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ApoSpeakerEqFeature
                       (DeviceEndpoint deviceEndpoint,
                                IDeviceRepository deviceRepository,
                                           string featureId,
                                IDeviceRepositoryKey enableKey,
                                  bool isEnabledDefault) :
                                       base(deviceEndpoint,
                                            deviceRepository,
                                            featureId,
                                            enableKey,
                                            isEnabledDefault)
        {
            // Adds the preset-file key to the inherited InterestedKeys.
            InterestedKeys.Add(DeviceRepository.GetKey(Constants.HpSpeakerEqPresetFileAttributeId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
        }

        public void SetSpeakerEqPreset(int idx)
        {
            // Does nothing before the list is set, or when idx is at or past its end.
            if (presetFiles != null && (idx < presetFiles.Count))
            {
                DeviceRepository.SetValue(DeviceRepository.GetKey(Constants.HpSpeakerEqPresetFileAttributeId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), presetFiles[idx],
                            DeviceRepositoryLocation.Talrerio);
            }
        }

        /// <summary>
        /// Returns -1 when no list is set or the stored name is not in it. Names match ignoring
        /// case, so a stored stereo.CFG finds Stereo.cfg.
        /// </summary>
        public int GetSpeakerEqPreset()
        {
            int presetnum = -1;

            string speakereqpresetfile = DeviceRepository.GetValue<string>
                                            (DeviceRepository.GetKey(Constants.HpSpeakerEqPresetFileAttributeId,
                                                DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                                                    DeviceRepositoryLocation.Talrerio);
            Logger.Debug("file name is " + speakereqpresetfile);
            if (presetFiles != null)
                presetnum = presetFiles.FindIndex(delegate (string file) { return file.Equals(speakereqpresetfile, StringComparison.InvariantCultureIgnoreCase); });

            return presetnum;
        }

        public void InitializePresetFiles(List<string> presetFilesList)
        {
            if (presetFilesList == null || presetFilesList.Count == 0)
            {
                return;
            }

            // Only the first non-empty list is adopted; later calls are ignored.
            if (presetFiles == null)
            {
                presetFiles = presetFilesList;
                if (GetSpeakerEqPreset() == -1)
                {
                    SetDefaultSpeakerEqPreset();
                }
            }
        }

        private void SetDefaultSpeakerEqPreset()
        {
            if (presetFiles == null || presetFiles.Count == 0)
            {
                return;
            }

            // Example: with [A.cfg, B_Stereo.cfg] the default is index 1; with no name ending in
            // Stereo.cfg it is index 0.
            int idx = presetFiles.FindIndex(f => f.EndsWith("Stereo.cfg", StringComparison.InvariantCultureIgnoreCase));
            if (idx != -1)
            {
                SetSpeakerEqPreset(idx);
            }
            else
            {
                SetSpeakerEqPreset(0);
            }
        }

        /// <summary>
        /// Restore here only reselects the default preset and does not call the base Restore.
        /// </summary>
        public override void Restore()
        {
            SetDefaultSpeakerEqPreset();
        }
    }
}

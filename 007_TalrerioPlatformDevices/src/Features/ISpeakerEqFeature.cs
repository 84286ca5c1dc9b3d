using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public interface ISpeakerEqFeature : IDevicePropertySupported
    {
        /// <summary>
        /// Loads the list of preset files that the preset indexes refer to.
        /// </summary>
        void InitializePresetFiles(List<string> presetFilesList);

        /// <summary>
        /// Gets the speaker equalizer preset.
        /// </summary>
        /// 
        /// <returns>
        /// int idx; 
        /// </returns> 
        int GetSpeakerEqPreset();

        /// <summary>
        /// Sets the speaker equalizer preset.
        /// </summary>
        void SetSpeakerEqPreset(int idx);
    }
}

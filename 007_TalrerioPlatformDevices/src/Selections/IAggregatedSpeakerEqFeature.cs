/*
 * Speaker EQ contract outside IAggregatedFeature: takes a list of preset file strings, gets or
 * sets the preset by int index, and offers Restore and a change event.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedSpeakerEqFeature
    {
        void InitializePresetFiles(List<string> presetFilesList);

        int GetSpeakerEqPreset();

        void SetSpeakerEqPreset(int idx);

        void Restore();

        event SpeakerEqChangedDelegate SpeakerEqChangedHandler;
    }
}

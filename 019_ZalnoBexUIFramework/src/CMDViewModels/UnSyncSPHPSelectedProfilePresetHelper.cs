/*
 * Chooses which audio profile and EQ preset become active when the device changes between speaker
 * and headphone mode, using IDs saved per product. The two methods follow the same steps: read the
 * un-sync flag and the saved speaker and headphone IDs, then activate a profile and save the
 * previous one under the other mode. When the flag is off, the active profile stays in use. When
 * it is on, each mode restores its own saved choice.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using System.Collections.Generic;
using Talrerio.Platform.Profiles.Audio;
using System.Linq;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    public class UnSyncSPHPSelectedProfilePresetHelper
    {
        internal AudioProfileManager audioProfileManager;
        private Device device;
        internal EqProfileManager eqProfileManager;
        /// <summary>
        /// Each manager may be null; the method that needs it then does nothing.
        /// </summary>
        public UnSyncSPHPSelectedProfilePresetHelper(Device device, AudioProfileManager audioProfileManager, EqProfileManager eqProfileManager)
        {
            this.audioProfileManager = audioProfileManager;
            this.device = device;
            this.eqProfileManager = eqProfileManager;
        }

        public void SetSelectedProfile(bool isSpeakerMode, bool isInit)
        {
            if (audioProfileManager == null)
            {
                return;
            }
            bool isUnSynSPHPProfile = UserManager.Instance.GetProductSettings(device.DeviceName).GetIsUnSynSPHPProfile();
            // Cast throws if any listed profile is not an AudioProfile.
            List<AudioProfile> audioProfiles = audioProfileManager.GetProfileList().Cast<AudioProfile>().ToList();
            string previousSPSelectedProfileId = UserManager.Instance.GetProductSettings(device.DeviceName).GetSPSelectedProfileId();
            string previousHPSelectedProfileId = UserManager.Instance.GetProductSettings(device.DeviceName).GetHPSelectedProfileId();

            // Both variables start as the same active profile and differ only after one is
            // replaced by a saved-ID lookup below.
            AudioProfile audioProfileSpeaker = (AudioProfile)audioProfileManager.GetActiveProfile();
            AudioProfile audioProfileHP = (AudioProfile)audioProfileManager.GetActiveProfile();

            // Without un-sync, the active profile is re-applied and its ID is saved as the other
            // mode's selection; speaker mode saves it as the headphone choice.
            if (!isUnSynSPHPProfile)
            {
                //Need to set the HP FeaturePreset with Off , Because HP FeaturePreset was set to ＡＣＴＩＶＥ in ＣＤＣ
                if (isSpeakerMode)
                {
                    audioProfileManager.SetActiveProfileId(audioProfileHP.Id, false);
                    //Save
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetHPSelectedProfileId(audioProfileHP.Id);
                }
                else
                {
                    audioProfileManager.SetActiveProfileId(audioProfileSpeaker.Id, false);
                    //Save
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSPSelectedProfileId(audioProfileSpeaker.Id);
                }
            }
            else
            {
                if (isSpeakerMode)
                {
                    if (string.IsNullOrEmpty(previousSPSelectedProfileId) == false)
                    {
                        // An ID missing from the list gives -1, so the currently active profile is
                        // kept.
                        int index1 = audioProfiles.FindIndex(p => p.Id == previousSPSelectedProfileId);
                        audioProfileSpeaker = index1 > -1 ? audioProfiles[index1] : audioProfileSpeaker;
                    }
                    audioProfileManager.SetActiveProfileId(audioProfileSpeaker.Id, false);
                    // On a real switch, audioProfileHP still holds the profile active before
                    // switching, so it is saved as the headphone choice. Example: headphone used
                    // profile B, saved speaker ID is A; switching to speaker activates A and saves
                    // B.
                    if (isInit == false)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName)?.SetHPSelectedProfileId(audioProfileHP.Id);
                    }
                }
                else
                {
                    // Mirror of the speaker branch: restore the saved headphone profile, or keep
                    // the active one.
                    if (string.IsNullOrEmpty(previousHPSelectedProfileId) == false)
                    {
                        int index1 = audioProfiles.FindIndex(p => p.Id == previousHPSelectedProfileId);
                        audioProfileHP = index1 > -1 ? audioProfiles[index1] : audioProfileHP;
                    }
                    audioProfileManager.SetActiveProfileId(audioProfileHP.Id, false);
                    // audioProfileSpeaker still holds the profile active before switching, saved
                    // here as the speaker choice.
                    if (isInit == false)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSPSelectedProfileId(audioProfileSpeaker.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as SetSelectedProfile, applied to EQ presets and their own un-sync flag and
        /// saved IDs.
        /// </summary>
        public void SetSelectedEQPreset(bool isSpeakerMode, bool isInit)
        {
            if (eqProfileManager == null)
            {
                return;
            }
            bool isUnSynSPHPEQPreset = UserManager.Instance.GetProductSettings(device.DeviceName).GetIsUnSynSPHPEQPreset();
            // Only IDs are searched here; the matching profile object is taken from GetProfileList
            // at the same index.
            List<IdNamePair> eqPresets = eqProfileManager.GetAllProfiles();
            string previousSPSelectedPresetId = UserManager.Instance.GetProductSettings(device.DeviceName).GetSPSelectedPresetId();
            string previousHPSelectedPresetId = UserManager.Instance.GetProductSettings(device.DeviceName).GetHPSelectedPresetId();

            EqProfile eqPresetSpeakerStartUpPreset = (EqProfile)eqProfileManager.GetActiveProfile();
            EqProfile eqPresetHPStartUpPreset = (EqProfile)eqProfileManager.GetActiveProfile();

            // Without un-sync, the active preset is re-applied and saved as the other mode's
            // selection.
            if (!isUnSynSPHPEQPreset)
            {
                //Need to set the HP FeaturePreset with Off , Because HP FeaturePreset was set to ＡＣＴＩＶＥ in ＣＤＣ
                if (isSpeakerMode)
                {
                    eqProfileManager.SetActiveProfileId(eqPresetHPStartUpPreset.Id, false);
                    //Save
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetHPSelectedPresetId(eqPresetHPStartUpPreset.Id);
                }
                else
                {
                    eqProfileManager.SetActiveProfileId(eqPresetSpeakerStartUpPreset.Id, false);
                    //Save
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedPresetId(eqPresetSpeakerStartUpPreset.Id);
                }
            }
            else
            {
                if (isSpeakerMode)
                {
                    if (string.IsNullOrEmpty(previousSPSelectedPresetId) == false)
                    {
                        int index1 = eqPresets.FindIndex(p => p.Id == previousSPSelectedPresetId);
                        // GetAllProfiles lists the profiles in the order of GetProfileList.
                        eqPresetSpeakerStartUpPreset = index1 > -1 ? (EqProfile)eqProfileManager.GetProfileList()[index1] : eqPresetSpeakerStartUpPreset;
                    }
                    eqProfileManager.SetActiveProfileId(eqPresetSpeakerStartUpPreset.Id, false);
                    if (isInit == false)
                    {
                        // eqPresetHPStartUpPreset still holds the preset that was active before
                        // switching.
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetHPSelectedPresetId(eqPresetHPStartUpPreset.Id);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(previousHPSelectedPresetId) == false)
                    {
                        int index1 = eqPresets.FindIndex(p => p.Id == previousHPSelectedPresetId);
                        // Mirror of the speaker branch: a saved headphone preset ID that is not
                        // found leaves the active preset in place.
                        eqPresetHPStartUpPreset = index1 > -1 ? (EqProfile)eqProfileManager.GetProfileList()[index1] : eqPresetHPStartUpPreset;
                    }
                    eqProfileManager.SetActiveProfileId(eqPresetHPStartUpPreset.Id, false);
                    if (isInit == false)
                    {
                        // eqPresetSpeakerStartUpPreset is still the preset active before
                        // switching, so it becomes the saved speaker choice.
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedPresetId(eqPresetSpeakerStartUpPreset.Id);
                    }
                }
            }
        }
    }
}

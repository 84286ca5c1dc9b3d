/*
 * Declares the per-user settings store. It holds global values such as language, skin, window
 * size, auto-run and tracking id, plus many values kept per product, endpoint or device. Each
 * value is written through an Update or Set method and read through a Get method. Product-scoped
 * members take a productId string first, and several add a feature, command, config type or
 * version key after it. Save and Reset cover the whole store, and a PropertyChanged event is
 * declared alongside.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Talrerio.Platform.Storage.Preset;
using System.Windows.Media;

namespace Talrerio.Platform.Storage
{
    public interface IUserSettingsIO
    {
        /// <summary>
        /// UserId has a setter as well as a getter, so a caller can change it on an existing
        /// instance.
        /// </summary>
        string UserId { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Presets are typed by T and addressed by both a product id and a section id. The string
        /// constants in SectionIds are of the form this sectionId parameter takes.
        /// </summary>
        PresetsConfig<T> GetCustomPresets<T>(string productId, string sectionId) where T : class;

        void UpdateCustomPresets<T>(string productId, string sectionId, PresetsConfig<T> value) where T : class;

        string GetSelectedLanguage();

        void UpdateSelectedLanguage(string language);

        /// <summary>
        /// The distance unit is exchanged as a plain int, not as an enum.
        /// </summary>
        int GetDistanceUnit();

        void UpdateDistanceUnit(int distanceUnit);

        string GetSkin();

        void UpdateSkin(string skin);

        bool GetScoutRadarBroadcastingPreference();

        void UpdateScoutRadarBroadcastingPreference(bool shouldBroadcast);

        double GetWindowHeight();

        void UpdateWindowHeight(double height);

        double GetWindowWidth();

        void UpdateWindowWidth(double width);

        bool GetVoiceAccessState();
        void UpdateVoiceAccessState(bool state);
        bool GetHotkeyAccessState();
        void UpdateHotkeyAccessState(bool state);

        /// <summary>
        /// GetHotkeys and UpdateHotkeys move a product's whole string-to-string map at once.
        /// UpdateHotkey and GetHotkey take a featureId to address a single feature.
        /// </summary>
        Dictionary<string, string> GetHotkeys(string productId);

        void UpdateHotkeys(string productId, Dictionary<string, string> value);

        void UpdateHotkey(string productId, string featureId, string value);

        string GetHotkey(string productId, string featureId);

        /// <summary>
        /// Voice commands are nested one level deeper than hotkeys: product, then feature, then
        /// commandId. The whole-map overloads work per feature rather than per product.
        /// </summary>
        void UpdateVoiceCommands(string productId, string featureId, Dictionary<string, string> value);

        Dictionary<string, string> GetVoiceCommands(string productId, string featureId);

        void UpdateVoiceCommand(string productId, string featureId, string commandId, string value);

        string GetVoiceCommand(string productId, string featureId, string commandId);

        string GetSelectedSpeakerType(string productId);

        void UpdateSelectedSpeakerType(string productId, string type);

        /// <summary>
        /// Writes in this interface use both the Update and the Set prefix, so the prefix alone
        /// does not show whether a member is global or product-scoped.
        /// </summary>
        string GetSelectedProfile(string productId);

        void SetSelectedProfile(string productId, string profileId);

        string GetSelectedEQPreset(string productId);

        void SetSelectedEQPreset(string productId, string profileId);

        bool GetLastScoutRadarEnabled(string productId);

        void SetLastScoutRadarEnabled(string productId, bool bScoutRadarEnabled);

        bool GetLastScoutModeEnabled(string productId);

        void SetLastScoutModeEnabled(string productId, bool bScoutModeEnabled);

        /// <summary>
        /// Lighting is stored per product as three separate values: a preset id, a sub-preset id
        /// and an enabled flag.
        /// </summary>
        string GetLightingPresetId(string productId);

        string GetLightingSubPresetId(string productId);

        bool GetLightingEnabled(string productId);

        void SetLightingEnabled(string productId, bool enabled);

        void SetLightingPresetId(string productId, string presetId);

        void SetLightingSubPresetId(string productId, string subPresetId);

        uint GetExternalLEDCount(string productId);

        void SetExternalLEDCount(string productId, uint count);

        /// <summary>
        /// The caller passes the System.Type it expects and must cast the returned object. The
        /// matching setter accepts any object.
        /// </summary>
        object GetAppDetectItemList(string productId, System.Type type);

        void SetAppDetectItemList(string productId, object appDetectItemList);

        bool GetLastNoiseReductionEnabled(string productId);
        void SetLastNoiseReductionEnabled(string productId, bool bNoiseReductionEnabled);

        bool GetLastEchoCancellationEnabled(string productId);
        void SetLastEchoCancellationEnabled(string productId, bool bEchoCancellationEnabled);

        bool GetLastSmartVolumeEnabled(string productId);
        void SetLastSmartVolumeEnabled(string productId, bool bSmartVolumeEnabled);

        bool GetLastMicEqEnabled(string productId);
        void SetLastMicEqEnabled(string productId, bool bMicEqEnabled);

        /// <summary>
        /// AutoRun takes no productId, so it is one value for the whole user.
        /// </summary>
        bool GetAutoRun();
        void SetAutoRun(bool autoRun);

        void Save();

        void Reset();

        /// <summary>
        /// The voicing EQ preset is a single global uint. Most other preset selections are strings
        /// kept per product.
        /// </summary>
        void SetSelectedVoicingEQPreset(uint presetId);
        uint GetSelectedVoicingEQPreset();

        void SetLastEqBandsValue(string productId, List<float> value);
        List<float> GetLastEqBandsValue(string productId);
        void SetDefaultProfile(string productId, string defaultProfileId);
        string GetDefaultProfile(string productId);

        /// <summary>
        /// Channel masks are uint values. Speaker, direct speaker and headphone each have their own
        /// mask per product.
        /// </summary>
        void SetSelectedSpeakerChannelMask(string productId, uint channelMask);
        uint GetSelectedSpeakerChannelMask(string productId);

        void SetSelectedDirectSpeakerChannelMask(string productId, uint channelMask);
        uint GetSelectedDirectSpeakerChannelMask(string productId);

        void SetSelectedHpEq(string productId, string speq);
        string GetSelectedHpEq(string productId);

        string GetSelectedMicEq(string productId);

        void SetSelectedMicEq(string productId, string value);

        bool GetAE9WorkAroundRequired();

        void SetAE9WorkAroundRequired(bool value);

        bool HasFinishedGetStartedGuide();

        void SetHasFinishedGetStartedGuide(bool value);
        List<Color> GetColorSwatches(string productId);

        void SetColorSwatches(string productId, List<Color> colors);
        string GetTrackingId();

        void SetTrackingId(string clientId);

        /// <summary>
        /// Monitoring is keyed by endpointId rather than by product.
        /// </summary>
        bool GetEndpointMonitoringEnabled(string endpointId);
        void SetEndpointMonitoringEnabled(string endpointId, bool isEnabled);

        /// <summary>
        /// GetLastAEStates returns a whole map for a deviceId. GetLastAEEnabled can only return
        /// true or false, so IsLastAEStateExist is the way to tell whether an entry for that
        /// product and feature is present.
        /// </summary>
        Dictionary<string, bool> GetLastAEStates(string deviceId);
        void SetLastAEEnabled(string productId, string featureId, bool value);
        bool GetLastAEEnabled(string productId, string featureId);
        bool IsLastAEStateExist(string productId, string featureId);

        /// <summary>
        /// A per-product flag is paired with separate HP and SP profile ids. The EQ preset group
        /// below follows the same three-part pattern.
        /// </summary>
        void SetIsUnSynSPHPProfile(string productId, bool value);
        bool GetIsUnSynSPHPProfile(string productId);

        void SetHPSelectedProfileId(string productId, string profileId);
        string GetHPSelectedProfileId(string productId);

        void SetSPSelectedProfileId(string productId, string profileId);
        string GetSPSelectedProfileId(string productId);

        void SetIsUnSynSPHPEQPreset(string productId, bool value);
        bool GetIsUnSynSPHPEQPreset(string productId);

        void SetHPSelectedPresetId(string productId, string profileId);
        string GetHPSelectedPresetId(string productId);

        void SetSPSelectedPresetId(string productId, string profileId);
        string GetSPSelectedPresetId(string productId);

        bool GetIsPopupTurnOffEQInfo(string productId);
        void SetIsPopupTurnOffEQInfo(string productId, bool value);

        /// <summary>
        /// Each of the four EQ slots, 0 to 3, has a map getter by deviceId and a single-value
        /// getter and setter keyed by productId plus configType. Slot 0 is declared after slots 1
        /// to 3.
        /// </summary>
        Dictionary<string, string> GetEQSlot1SelectedPresetIds(string deviceId);
        string GetEQSlot1SelectedPresetId(string productId, string configType);
        void SetEQSlot1SelectedPresetId(string productId, string configType, string presetId);

        Dictionary<string, string> GetEQSlot2SelectedPresetIds(string deviceId);
        string GetEQSlot2SelectedPresetId(string productId, string configType);
        void SetEQSlot2SelectedPresetId(string productId, string configType, string presetId);

        Dictionary<string, string> GetEQSlot3SelectedPresetIds(string deviceId);
        string GetEQSlot3SelectedPresetId(string productId, string configType);
        void SetEQSlot3SelectedPresetId(string productId, string configType, string presetId);

        Dictionary<string, string> GetEQSlot0SelectedPresetIds(string deviceId);
        string GetEQSlot0SelectedPresetId(string productId, string configType);
        void SetEQSlot0SelectedPresetId(string productId, string configType, string presetId);

        Dictionary<string, bool> GetIsNotShowNewFirmwareDialogs(string deviceId);
        /// <summary>
        /// The firmware dialog choice is kept per product and per firmware version string.
        /// </summary>
        bool GetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion);
        void SetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion, bool value);

        void SetSelectedHeadphoneChannelMask(string productId, uint channelMask);

        uint GetSelectedHeadphoneChannelMask(string productId);

        /// <summary>
        /// A product can hold a list of endpoint ids rather than one id.
        /// </summary>
        void SetEndpointAsDefaultDevice(string productId, List<string> endpointIds);

        List<string> GetEndpointAsDefaultDevice(string productId);
        /// <summary>
        /// The last check date is stored as a System.DateTime, not as a string.
        /// </summary>
        System.DateTime GetAppLastCheckDate();

        void SetAppLastCheckDate(System.DateTime date);

        /// <summary>
        /// The new-app dialog choice is keyed by app version only, not by product.
        /// </summary>
        bool GetIsNotShowNewAppDialog(string appVersion);

        void SetIsNotShowNewAppDialog(string appVersion, bool value);
    }
}

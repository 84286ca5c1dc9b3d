/*
 * Holds the string keys the program looks up elsewhere, gathered as constants in one static class
 * so that callers share one spelling for each key. Most values start with "res" and are grouped by
 * the screen or feature that uses them; the dashboard panel names instead start with "grid". The
 * class holds no state and no logic, so there is no call order to keep.
 */
using System;
using System.Windows;
using ZalnoBex.MB.ViewModels.Sound;

namespace ZalnoBex.MB.Utilities
{
    /// <summary>
    /// These are const fields, so each value is compiled into every assembly that uses it, and
    /// changing a value means rebuilding those assemblies as well.
    /// </summary>
    public static class ResourceIds
    {
        // Left Pane - Module Names
        public const String ScoutMode = "resScoutModeUpperCase";
        public const String Equalizer = "resEQUpperCase";
        /// <summary>
        /// The lowercase string keyword names the same type as String, so this constant behaves
        /// like its neighbours.
        /// </summary>
        public const string AcousticEngine = "resAcEngineUpperCase";
        public const String GeneralSetting = "resGeneralSettingTitle";
        public const String Recovery = "resRecoveryTitle";

        // Left Pane Group Names
        public const String Dashboard = "resDashboardTitle";
        public const String Sound = "resSound";
        public const String Settings = "resSettings";
        public const String Performance = "resStrPerformance";
        public const String Macros = "resStrMacros";
        public const String Setup = "resSetup";

        // For XML of Speaker Config
        public const String SpeakerConfigTitle = "resSpeakerConfigTitle";
        public const String CalibrationTitle = "resCalibrationTitle";
        public const String Scout2 = "resScout2Title";

        public const String Reality3D = "resReality3DTitle";

        // For XML of Setting
        public const String Access = "resAccessSettingTitle";

        // For XML of Speaker Calibration
        public const String SpeakerCalibration = "resSpeakerCalibrationTitle";

        // For Confirmation Dialog
        public const String ConfirmNewScoutModeOnCommand = "resConfirmActivateCommand";
        /// <summary>
        /// This pair forms an on and off set, and each value is a different key, so one
        /// confirmation text can be picked for each direction.
        /// </summary>
        public const String ConfirmNewScoutModeOffCommand = "resConfirmTerminateCommand";

        // For Scout Mode Number
        public const String HotKeyOccupied = "resHotKeyOccupied";

        // For Background only
        public const String BackgroundImage = "ImageBackground";

        // For Scout Mode Output preference
        public const String FollowWindowsDefault = "resStrFollowWindowsDefault";

        // For Scout Mode Input & Output preference
        public const String AllAudioEndpoints = "resDeviceChoiceAll";

        // For Voice System
        public const String VoiceRecognizing = "resVoiceRecognizing";
        public const String VoiceListening = "resVoiceListening";
        public const String NothingHeard = "resNothingHeard";
        public const String Voice = "resVoice";

        // For Dashboard Voice Widgets
        public const String VoiceClarity = "resClarityUpperCase";
        public const String VoiceMorph = "resVoiceMorphUpperCase";

        // For Lighting
        public const String Lighting = "resLighting";

        // For Fentetia Panel
        public const String Fentetia = "resStrFentetia";

        // For Scout Mode Setting 
        public const String DefaultScoutModeOnString = "resDefaultScoutOnCommand";
        /// <summary>
        /// These two keys hold the default commands for turning the mode on and off, kept apart
        /// from the confirmation keys above.
        /// </summary>
        public const String DefaultScoutModeOffString = "resDefaultScoutOffCommand";

        /// <summary>
        /// Each of these three keys is distinct, so a caller can pick one message for each of the
        /// three cases these keys cover.
        /// </summary>
        public const String ScoutRadarNotInstalled = "resScoutRadarWindowsNotInstalled";
        public const String ScoutRadarFirewallBlocked = "resScoutRadarFirewallProblem";
        public const String ScoutRadarNetworkNotConnected = "resScoutRadarConnectionProblem";        

        #region Dashboard PanelNames
        /// <summary>
        /// The values in this region start with "grid" rather than "res", so they form a naming set
        /// apart from the keys above.
        /// </summary>
        public const String DashBoardReality3DPanel = "gridReality3DPanel";
        public const String DashBoardEqPanel = "gridEQPanel";
        public const String DashBoardSBXPanel = "gridSBXPanel";
        public const String DashBoardScout2Panel = "gridScout2Panel";
        public const String DashBoardVoiceMorphPanel = "gridVoiceMorphPanel";
        public const String DashBoardVoiceClarityPanel = "gridVoiceClarityPanel";
        public const String DashBoardEnvironmentPanel = "gridEnvironmentPanel";
        public const String DashBoardLightingPanel = "gridLightingPanel";
        public const String DashBoardFentetiaPanel = "gridFentetiaPanel";

        #endregion

        /// <summary>
        /// These two values have no "res" prefix, unlike most keys in this class, so code that
        /// filters keys by that prefix would skip them.
        /// </summary>
        public const String EnvironmentTitle = "EAXEnvironmentFeatureTitle";
        public const String DACFilterTitle = "DACFilterTitle";
        public const String MixerTitle = "resMixerTitle";
        public const String AppDetectTitle = "resAppDetectTitle";

        public const String Login = "resLogin";
    }
}

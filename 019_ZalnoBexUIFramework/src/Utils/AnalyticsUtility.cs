/*
 * Holds analytics text and number constants, grouped by their comments into views, categories,
 * actions, labels and values, plus one method that reads the computer's model name through WMI.
 * GetSystemModel is the only member with logic. It keeps no state and builds a new query on each
 * call, so there is no call order to follow.
 */
using System.Management;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class AnalyticsUtility
    {

        /// <summary>
        /// Being const, every string and number in this class is copied into calling code when it
        /// compiles, so an edit here reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const string AnalyticsTrackingId = "GoogleAnalyticsTrackingId";

        //View
        public const string AnalyticsViewHeadphone = "Headphones View";
        /// <summary>
        /// Each view name is a distinct string, so no two views can be confused by value.
        /// </summary>
        public const string AnalyticsViewSpeaker = "Speaker View";
        public const string AnalyticsViewMusic = "Music View";                
        public const string AnalyticsViewMovie = "Movie View";                
        public const string AnalyticsViewGame = "Game View";                
        public const string AnalyticsViewVoice = "Voice View";                
        public const string AnalyticsViewCustom = "Custom View";
        public const string AnalyticsViewSettings = "Settings View";

        //Category
        public const string AnalyticsCategoryUser = "User";
        public const string AnalyticsCategoryUsage = "Usage";
        public const string AnalyticsCategoryProfileSelection = "Profile Selection";
        public const string AnalyticsCategoryBlasterXExperience = "BlasterX Experience";
        public const string AnalyticsCategoryReality3D = "Reality3D";
        public const string AnalyticsCategoryAcousticEngine = "Acoustic Engine";
        public const string AnalyticsCategoryEQ = "EQ";
        public const string AnalyticsCategoryScout = "Scout";
        public const string AnalyticsCategoryEAX = "EAX";
        public const string AnalyticsCategoryVoiceMorph = "Voice Morph";
        public const string AnalyticsCategorySpeaker = "Speaker";
        public const string AnalyticsCategoryHeadphones = "Headphones";
        public const string AnalyticsCategoryBassMgt = "BassMgt";
        public const string AnalyticsCategoryCalibration = "Calibration";
        public const string AnalyticsCategoryMicEQ = "MicEQ";
        /// <summary>
        /// This value ends with a space, so it does not equal the same word without the space in an
        /// ordinal comparison; the trailing character is part of the value.
        /// </summary>
        public const string AnalyticsCategorySpeakerChannelTest = "SpeakerChannelTest ";
        public const string AnalyticsCategoryDevicePackage = "Device Package";
        public const string AnalyticsCategorySuperXFi = "Super X-Fi";

        //Action
        public const string AnalyticsActionLogin = "Login";
        public const string AnalyticsActionSignup = "Signup";
        public const string AnalyticsActionSignupCancel = "Signup Cancel";
        public const string AnalyticsActionLoginCancel = "Login Cancel";
        public const string AnalyticsActionProfile = "Profile";
        public const string AnalyticsActionRegisterProducts = "Register Products";
        public const string AnalyticsActionRegisterProductsCancel = "Register Products Cancel";
        public const string AnalyticsActionResetPassword = "Reset Password";
        public const string AnalyticsActionOEMSystem = "OEM System";
        public const string AnalyticsActionApplicationLaunch = "Application Launch";
        public const string AnalyticsActionAudio = "Audio";
        public const string AnalyticsActionReality3D = "Reality 3D";
        public const string AnalyticsActionPresetSelection = "Preset Selection";
        public const string AnalyticsActionStateSelection = "State Selection";
        public const string AnalyticsActionState = "State";
        public const string AnalyticsActionScoutRadar = "Scout Radar";
        public const string AnalyticsActionScoutMode = "Scout Mode";
        public const string AnalyticsActionStart = "Start";
        public const string AnalyticsActionFBLogin = "Login with Facebook";
        public const string AnalyticsActionInstall = "Install";
        public const string AnalyticsActionError = "Error";
        public const string AnalyticsActionFirmwareUpdate = "Firmware Update";
        public const string AnalyticsActionFirmware = "Firmware";
        public const string AnalyticsActionHeadMapping = "Headmapping Selection";
        /// <summary>
        /// The three sign-in actions each have a matching Cancel action below, and the FB and G
        /// prefixes keep the two variants apart from the plain Sign In text.
        /// </summary>
        public const string AnalyticsActionSignIn = "Sign In";
        public const string AnalyticsActionSignInFb = "FB Sign In";
        public const string AnalyticsActionSignInG = "G Sign In";
        public const string AnalyticsActionSignInCancel = "Sign In Cancel";
        public const string AnalyticsActionSignInFBCancel = "FB Sign In Cancel";
        public const string AnalyticsActionSignInGCancel = "G Sign In Cancel";
        public const string AnalyticsActionHeadphoneSelection = "Headphone Selection";
        public const string AnalyticsActionDriverUpdate = "Driver Update";
        public const string AnalyticsActionDriver = "Driver";
        public const string AnalyticsActionOS = "OS Type";

        //Label
        public const string AnalyticsLabelEdit = "Edit";
        public const string AnalyticsLabelCinema3 = "Cinema3";
        /// <summary>
        /// Shares the text "Off" with AnalyticsLabelStateOff, so the two labels cannot be told
        /// apart by value; only the constant picked where it is used differs.
        /// </summary>
        public const string AnalyticsLabelReality3DOff = "Off";
        public const string AnalyticsLabelReality3DHeadphonesOn = "Reality 3D Headphones On";
        public const string AnalyticsLabelReality3DHeadphonesOff = "Reality 3D Headphones Off";
        public const string AnalyticsLabelReality3DSpeakersOn = "Reality 3D Speakers On";
        public const string AnalyticsLabelReality3DSpeakersOff = "Reality 3D Speakers Off";
        /// <summary>
        /// The headphone and speaker channel labels reuse the same text, "5.1" and "7.1", so the
        /// label value alone does not say which kind of device it refers to.
        /// </summary>
        public const string AnalyticsLabelHeadphones51 = "5.1";
        public const string AnalyticsLabelHeadphones71 = "7.1";
        public const string AnalyticsLabelSpeakerBuiltIn = "BuiltIn";
        public const string AnalyticsLabelSpeakerHeadphones = "Headphones";
        public const string AnalyticsLabelSpeakerStereo = "Stereo";
        public const string AnalyticsLabelSpeaker21 = "2.1";
        public const string AnalyticsLabelSpeaker41 = "4.1";
        public const string AnalyticsLabelSpeaker51 = "5.1";
        public const string AnalyticsLabelSpeaker71 = "7.1";

        public const string AnalyticsLabelStateOn = "On";
        public const string AnalyticsLabelStateOff = "Off";

        public const string AnalyticsLabelConfigError = "Config Error";
        public const string AnalyticsLabelFirewallError = "Firewall Error";
        public const string AnalyticsLabelNoInternetError = "No Internet Error";
        public const string AnalyticsLabelProxyError = "Proxy Error";

        /// <summary>
        /// Two owners (User or Device) combine with two states (No or Personal mapping), which
        /// gives four distinct label strings.
        /// </summary>
        public const string AnalyticsLabelUserNoMapping = "User No Mapping";
        public const string AnalyticsLabelUserPersonalMapping = "User Personal Mapping";
        public const string AnalyticsLabelDeviceNoMapping = "Device No Mapping";
        public const string AnalyticsLabelDevicePersonalMapping = "Device Personal Mapping";

        //Value
        public const long AnalyticsAResultSuccess = 0;
        /// <summary>
        /// Together with AnalyticsAResultSuccess, this long pair encodes success as 0 and failure
        /// as 1.
        /// </summary>
        public const long AnalyticsAResultFailed = 1;

        /// <summary>
        /// The int pair uses the opposite encoding and a different type: success is 1 and failure
        /// is 0. A result compared against the wrong pair reads as the inverse outcome.
        /// </summary>
        public const int AnalyticsResultSuccess = 1;
        public const int AnalyticsResultFailed = 0;

        public const int AnalyticsCancel = 1;

        /// <summary>
        /// Plain ints with no enum behind them, so nothing stops a caller from passing a value
        /// other than 0 or 1.
        /// </summary>
        public const int AnalyticsNormalSelection = 0;
        public const int AnalyticsLastSelection = 1;

        public const string AnalyticsPresetPersonal = "Personal";

        /// <summary>
        /// Returns the Model property of the first Win32_ComputerSystem instance that can be read,
        /// or "Unknown" when none can be read.
        /// </summary>
        public static string GetSystemModel()
        {
            // The query and the later call to searcher.Get() are outside the try, so a failure of
            // the WMI query itself is not caught here and reaches the caller.
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");

            // Results are tried in order, and the first readable one ends the loop through its
            // return, so later instances are never read.
            foreach (var result in searcher.Get())
            {
                var computerSystem = result as ManagementObject;
                // A throw while reading the property is swallowed and the loop moves on to the
                // next instance. This includes ToString on a Model value that comes back null.
                try
                {
                    if (computerSystem != null)
                    {
                        return computerSystem.GetPropertyValue("Model").ToString();
                    }
                }
                catch { }
            }
            // Reached when the query yields no instances, or when every instance either was not a
            // ManagementObject or threw while being read.
            return "Unknown";
        }

    }
}

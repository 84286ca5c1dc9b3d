/*
 * Holds the fixed strings, result codes and selection values used to label analytics events: view
 * names, event categories, actions and labels. It also reads the computer's model through WMI. The
 * constants are plain data for callers to pass on. The one method queries Win32_ComputerSystem and
 * returns the first Model it can read, or "Unknown".
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;

using Talrerio.Platform.Analytics;
using System.Management;

namespace ZalnoBex.MB.Utilities
{
    /// <summary>
    /// Stateless: every member is a compile-time constant or a self-contained query, so no setup or
    /// call order is needed.
    /// </summary>
    public static class AnalyticsUtility
    {

        // # View types
        public const string AnalyticsViewHeadphone = "Headphones View";
        public const string AnalyticsViewSpeaker = "Speaker View";
        public const string AnalyticsViewMusic = "Music View";
        public const string AnalyticsViewMovie = "Movie View";
        public const string AnalyticsViewGame = "Game View";
        public const string AnalyticsViewVoice = "Voice View";
        public const string AnalyticsViewCustom = "Custom View";
        public const string AnalyticsViewSettings = "Settings View";

        // Event categories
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

        // Event action
        public const string AnalyticsActionOEMSystem = "OEM System";
        public const string AnalyticsActionApplicationLaunch = "Application Launch";
        public const string AnalyticsActionAudio = "Audio";
        public const string AnalyticsActionReality3D = "Reality 3D";
        public const string AnalyticsActionPresetSelection = "Preset Selection";
        public const string AnalyticsActionStateSelection = "State Selection";         // Usage post category requirement
        public const string AnalyticsActionState = "State";
        public const string AnalyticsActionScoutRadar = "Scout Radar";
        public const string AnalyticsActionScoutMode = "Scout Mode";
        public const string AnalyticsActionStart = "Start";
        
        // Event Lable
        public const string AnalyticsLabelCinema3 = "Cinema3";
        /// <summary>
        /// Same text as AnalyticsLabelStateOff ("Off"), so a receiver can only tell the two apart
        /// by the category or action sent alongside.
        /// </summary>
        public const string AnalyticsLabelReality3DOff = "Off";
        public const string AnalyticsLabelReality3DHeadphonesOn = "Reality 3D Headphones On";
        public const string AnalyticsLabelReality3DHeadphonesOff = "Reality 3D Headphones Off";
        public const string AnalyticsLabelReality3DSpeakersOn = "Reality 3D Speakers On";
        public const string AnalyticsLabelReality3DSpeakersOff = "Reality 3D Speakers Off";
        /// <summary>
        /// "5.1" and "7.1" also appear as speaker labels below, so headphone and speaker layouts
        /// share label text and need the category to separate them.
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

        // result
        public const long AnalyticsAResultSuccess = 0L;
        public const long AnalyticsAResultFailed = 1L;

        // value
        public const int AnalyticsNormalSelection = 0;
        public const int AnalyticsLastSelection = 1;

        /// <summary>
        /// Runs a WMI query in the root\CIMV2 namespace and returns the Model of the first instance
        /// whose property can be read. Errors while reading a property are swallowed, but the query
        /// itself (m.Get()) sits outside the try.
        /// </summary>
        public static string GetSystemModel() {
            ManagementObjectSearcher m =
                new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");

            foreach (var mo in m.Get())
            {
                // The "as" cast gives null for a result that is not a ManagementObject, and the
                // null check then skips it instead of throwing.
                ManagementObject m_Object = mo as ManagementObject;
                try
                {
                    if (m_Object != null)
                    {
                        // If GetPropertyValue returns null, ToString throws, the empty catch
                        // absorbs it, and the loop moves to the next instance.
                        return m_Object.GetPropertyValue("Model").ToString();
                    }
                }
                catch
                {

                }
            }

            // Reached when the query returns no instances or none of them gave a readable Model.
            return "Unknown";
        }

    }
}

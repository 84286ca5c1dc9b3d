/*
 * Holds three setting names as static readonly strings, each equal to its field name.
 */
namespace ZalnoBex.UI.Framework.Utils
{
    public static class UserSettingsConstants
    {
        public static readonly string Language = "Language";
        public static readonly string DistanceUnit = "DistanceUnit";
        public static readonly string SelectedSpeakerType = "SelectedSpeakerType";
    }
}

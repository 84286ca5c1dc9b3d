/*
 * Holds shared string constants for section names, so each caller uses one spelling.
 */
namespace Talrerio.Platform.Storage
{
    public static class SectionIds
    {
        public const string SpeakerEq = "SpeakerEq";
        public const string SpeakerEq2 = "SpeakerEq2";
        public const string VoiceEq = "VoiceEq";
        public const string VoiceFx = "VoiceFx";
        public const string Eax3 = "Eax3";
    }
}

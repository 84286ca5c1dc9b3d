/*
 * Holds shared profile constants: the version, the custom profile name, a temporary profile file
 * name and the JSON extension, ten EQ band frequencies with a -12 to 12 band range, and a USB
 * device name list. It also holds the "Speaker" and "Headphone" strings matching Profile's
 * ConfigType values, and property names to ignore.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Talrerio.Platform.Devices;

namespace Talrerio.Platform.Profiles
{
    public class ProfileConstants
    {
        public const string VERSION = "1.0.0.0";
        public const string CUSTOM_PROFILE = "Personal";
        public static readonly string TempProfilName = "EC120FF2419E469DA481F76EED2396FD.json";
        public const string PROFILE_FILE_EXTENSION = ".json";
        public static int[] EqBandFrequecies = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };
        public static float MaxValue = 12.0f;
        public static float MinValue = -12.0f;
        /// <summary>
        /// Takes the values MinValue and MaxValue hold at type initialisation, so later changes to
        /// those fields do not alter this array.
        /// </summary>
        public static float[] BandRange = { MinValue, MaxValue };
        public static List<string> USBDeviceNames = new List<string>()
        {
            "X3","G3","G4","X4"
        };

        public  const string Speaker = "Speaker";
        public  const string Headphone = "Headphone";
        public static List<string> PropertyNamesIgnore = new List<string>() {"ImageSmall", "ImageLarge", "CreatorName", "CreatorProfession", "DescriptionShort", "DescriptionLong" };
    }
}

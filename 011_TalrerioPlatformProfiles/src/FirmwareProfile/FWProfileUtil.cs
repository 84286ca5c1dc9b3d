using System;
using System.IO;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// Maps device names to hardware ids and firmware profile names to profile ids, through the
    /// category tables of MalcolmFWSavedProfileUtil.
    /// </summary>
    public static class FWProfileUtil
    {
        public class ProfileInfo
        {
            public string SBConV2ProfileID;
            public uint LEDProfileIndex = (uint)etLEDProfileIDs.LEDProfileID_NotAssigned;
            public string txtCreatorName = "";
            public string txtCreatorProf = "";
            public string txtDec = "";
        }

        public static string GetHardWareID(string deviceName)
        {
            switch ((deviceName ?? "").Replace(" ", "").ToUpperInvariant())
            {
                case "KATANA": return HardWareIDs.MalHWIDAvenger;
                case "KRATOSS5": return HardWareIDs.MalHWIDKratos2;
                case "IROARGO": return HardWareIDs.MalHWIDiRoarGo;
                default: return "";
            }
        }

        /// <summary>
        /// A name that is no factory category keeps itself as its id.
        /// </summary>
        public static void GetSBConV2ProfileID(string deviceName, string profileName, ref ProfileInfo info)
        {
            string hwid = GetHardWareID(deviceName);
            info.SBConV2ProfileID = FindCategory((m, s) => MalcolmFWSavedProfileUtil.GetProfileNameByCategoryID(etProfileTypeID.PROFILETYPEID_Device, m, s, hwid), profileName, out uint main, out uint sub)
                ? MalcolmFWSavedProfileUtil.GetSBConV2ProfileIDByCategoryID(main, sub, hwid) : profileName;
        }

        /// <summary>
        /// Leaves the outputs unchanged when the id is no factory profile id.
        /// </summary>
        public static void GetEnglishProfileShortNameByProfileID(string id, ref string shortName, ref uint ledProfileIndex, ref uint mainId, ref uint subId)
        {
            string hwid = HardWareIDs.MalHWIDAvenger;
            if (FindCategory((m, s) => MalcolmFWSavedProfileUtil.GetSBConV2ProfileIDByCategoryID(m, s, hwid), id, out uint main, out uint sub))
            {
                shortName = MalcolmFWSavedProfileUtil.GetProfileNameByCategoryID(etProfileTypeID.PROFILETYPEID_Device, main, sub, hwid);
                mainId = main;
                subId = sub;
            }
        }

        /// <summary>
        /// Name of the built-in lighting preset of id: the LEDProfileID_ name without its prefix,
        /// e.g. "Gaming"; empty for a value that is no LEDProfileID_ entry.
        /// </summary>
        public static string GetLightingProfileString(etLEDProfileIDs id)
        {
            const string prefix = "LEDProfileID_";
            foreach (string name in Enum.GetNames(typeof(etLEDProfileIDs)))
            {
                if (name.StartsWith(prefix) && (etLEDProfileIDs)Enum.Parse(typeof(etLEDProfileIDs), name) == id)
                    return name.Substring(prefix.Length);
            }
            return "";
        }

        /// <summary>
        /// The name with invalid file name characters replaced and without a ".json" extension:
        /// the profile managers add it.
        /// </summary>
        public static string GenerateProperProfileFileName(this string name)
        {
            if (name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - ".json".Length);
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        private static bool FindCategory(Func<uint, uint, string> nameOf, string wantedName, out uint main, out uint sub)
        {
            for (main = 1; main < 127 && !string.IsNullOrEmpty(wantedName); main++)
            {
                for (sub = 0; sub < 128; sub++)
                {
                    if (string.Equals(nameOf(main, sub), wantedName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            main = sub = 0;
            return false;
        }
    }
}

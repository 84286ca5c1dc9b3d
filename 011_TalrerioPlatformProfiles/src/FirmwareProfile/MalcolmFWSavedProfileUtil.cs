/*
 * Static lookup tables that turn a saved profile's category numbers, a main index and a sub index,
 * into a display name, an ID string or an avatar enum value. A range test for factory profiles and
 * the hardware ID strings the tables are keyed on sit beside them. The name and ID tables answer
 * only for MalHWIDAvenger and MalHWIDKratos2 and return the empty string for anything else. Main
 * indices 4, 5, 7, 8 and 12 branch again on the sub index, where 0 names the general category and
 * higher values name more specific profiles. The avatar table keeps one mapping for device
 * profiles and a different one for every other profile type.
 */
using System;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// Holds only static methods and keeps no state.
    /// </summary>
    public class MalcolmFWSavedProfileUtil
    {
        /// <summary>
        /// Uses only the main index: 1 through 126 count as factory, so 0 and 127 and above do not,
        /// and ASubIndex is never read. Example: main 5 with sub 11 gives true, while main 127
        /// gives false.
        /// </summary>
        public static bool GetIsFacotryProfile(UInt32 AMainIndex, UInt32 ASubIndex)
        {
            bool IsFacotryProfile = false;

            // this is temp solution to idenify if a profile index is a factory profile
            if (AMainIndex > 0 && AMainIndex <= 126)
                IsFacotryProfile = true;

            return IsFacotryProfile;
        }

        /// <summary>
        /// Returns the empty string for every input outside the table: a profile type other than
        /// device, any other hardware ID, an unlisted main index or an unlisted sub index.
        /// GetProfileNameByEnumIndex treats that empty result as not found and falls back to the
        /// firmware name.
        /// </summary>
        public static string GetProfileNameByCategoryID(etProfileTypeID AProfileTypeID, UInt32 AMainIndex, UInt32 ASubIndex, string strHWID)
        {
            //these names should refer definition of CTHIDControl::GetSavedProfileNameByIndex() in RpA.
            string strName = "";

            // Only device profiles are looked up; any other type goes straight to the empty
            // result.
            if (AProfileTypeID == etProfileTypeID.PROFILETYPEID_Device)
            {
                // The two hardware IDs share one table, so a name changed here changes for both
                // devices.
                if (strHWID == HardWareIDs.MalHWIDAvenger || strHWID == HardWareIDs.MalHWIDKratos2)
                {
                    // Main indices 0, 126 and 127 map explicitly to empty, the same result as the
                    // default case.
                    switch (AMainIndex)
                    {
                        case 0:
                            return ("");                            
                        case 1:
                            return ("Concert");
                        case 2:
                            return ("Cinema");
                        case 3:
                            return ("Gaming");
                        case 4:
                            // Example: main 4 with sub 0 returns the general category name, sub 11
                            // to 13 return specific names, and sub 1 to 10 return empty.
                            switch (ASubIndex)
                            {
                                case 0:
                                    return ("Adventure And Action");
                                case 11:
                                    return ("Metal Gear Solid V The Phantom Pain");
                                case 12:
                                    return ("The Witcher 3 Wild Hunt");
                                case 13:
                                    return ("Final Fantasy");
                                default:
                                    return ("");
                            }
                        case 5:
                            // Main 5 knows only sub 0, 11 and 12. Example: sub 12 returns a
                            // specific name and sub 13 returns empty.
                            switch (ASubIndex)
                            {
                                case 0:
                                    return ("Driving Simulation");
                                case 11:
                                    return ("Project Cars");
                                case 12:
                                    return ("Rocket League");
                                default:
                                    return ("");
                            }
                        case 6:
                            return ("Fatal1ty");
                        case 7:
                            // Main 7 has the most entries, sub 11 to 15, beside the category name
                            // at sub 0.
                            switch (ASubIndex)
                            {
                                case 0:
                                    return ("First Person Shooter");
                                case 11:
                                    return ("Call of Duty Series");
                                case 12:
                                    return ("Counter-Strike: Global Offensive");
                                case 13:
                                    return ("Battlefield 1");
                                case 14:
                                    return ("Call of Duty: Infinite Warfare");
                                case 15:
                                    return ("Overwatch");
                                default:
                                    return ("");
                            }
                        case 8:
                            switch (ASubIndex)
                            {
                                case 0:
                                    return ("Real Time Strategy");
                                case 11:
                                    return ("Dota 2");
                                case 12:
                                    return ("League of Legends");
                                default:
                                    return ("");
                            }
                        case 9:
                            return ("Default");
                        case 10:
                            return ("Voice");
                        case 11:
                            return ("Neutral");
                        case 12:
                            // Main 12 does not follow the pattern: sub 1 is a second named variant
                            // rather than a specific name from 11 upward.
                            switch (ASubIndex)
                            {
                                case 0:
                                    return ("Sports");
                                case 1:
                                    return ("Stadium");
                                default:
                                    return ("");
                            }
                        case 13:
                            return ("Night");
                        case 14:
                            return ("PlayerUnknown's Battlegrounds");
                        case 126:
                            return ("");
                        case 127:
                            return ("");
                        // Matches only the full 32-bit maximum. MainIndex values decoded by
                        // GetFWSavedProfileInfo are at most 127 because of the 7-bit mask there.
                        case System.UInt32.MaxValue:
                            return ("Personal");
                        default:
                            return ("");
                    }
                }
            }

            // Reached only when the type check or the hardware check fails, and still empty then.
            return strName;
        }

        /// <summary>
        /// Keyed like GetProfileNameByCategoryID, but some results differ: main 1 gives "Music"
        /// instead of "Concert", several specific names drop spaces and punctuation, and main 3
        /// depends on the hardware ID. There is no profile-type parameter, so only the hardware
        /// check can produce an empty result up front.
        /// </summary>
        public static string GetSBConV2ProfileIDByCategoryID(UInt32 AMainIndex, UInt32 ASubIndex, string strHWID)
        {
            // Sound BlasterX Connect no longer use numbers to identify devive profile instead recall Profile via ID
            // Slot 33 and 64 onwards is still reserve for Software Profile
            string strName = "";
            if (strHWID == HardWareIDs.MalHWIDAvenger || strHWID == HardWareIDs.MalHWIDKratos2)
            {
                switch (AMainIndex)
                {
                    case 0:
                        return ("");
                    case 1:
                        return ("Music");
                    case 2:
                        return ("Cinema");
                    case 3:
                        // Inside the outer check strHWID is always one of the two listed IDs, so
                        // this picks a device-specific gaming ID. Example: the MalHWIDKratos2
                        // string returns "Kratos2Gaming".
                        switch (strHWID)
                        {
                            case HardWareIDs.MalHWIDKratos2:
                                return ("Kratos2Gaming");
                            case HardWareIDs.MalHWIDAvenger:
                                return ("AvengerGaming");
                            default:
                                return ("Gaming");
                        }
                    case 4:
                        switch (ASubIndex)
                        {
                            case 0:
                                return ("Adventure And Action");
                            case 11:
                                return ("Metal Gear Solid V The Phantom Pain");
                            case 12:
                                return ("The Witcher 3 Wild Hunt");
                            case 13:
                                return ("Final Fantasy");
                            default:
                                return ("");
                        }
                    case 5:
                        switch (ASubIndex)
                        {
                            case 0:
                                return ("Driving Simulation");
                            case 11:
                                return ("Project Cars");
                            case 12:
                                return ("Rocket League");
                            default:
                                return ("");
                        }
                    case 6:
                        return ("Fatal1ty");
                    case 7:
                        switch (ASubIndex)
                        {
                            case 0:
                                return ("First Person Shooter");
                            case 11:
                                return ("Call of Duty Series");
                            case 12:
                                // From sub 12 to 14 these IDs differ in spelling from the
                                // display-name table, so the two tables cannot be used in place of
                                // each other.
                                return ("CounterStrikeGlobalOffensive");
                            case 13:
                                return ("Battlefield1");
                            case 14:
                                return ("CallofDutyInfiniteWarfare");
                            case 15:
                                return ("Overwatch");
                            default:
                                return ("");
                        }
                    case 8:
                        switch (ASubIndex)
                        {
                            case 0:
                                return ("Real Time Strategy");
                            case 11:
                                return ("Dota2");
                            case 12:
                                return ("League of Legends");
                            default:
                                return ("");
                        }
                    case 9:
                        return ("Default");
                    case 10:
                        return ("Voice");
                    case 11:
                        return ("Neutral");
                    case 12:
                        switch (ASubIndex)
                        {
                            case 0:
                                return ("Sports");
                            case 1:
                                return ("Stadium");
                            default:
                                return ("");
                        }
                    case 13:
                        return ("Night");
                    case 14:
                        return ("PlayerUnknownBattlegrounds");
                    case 126:
                        return ("");
                    case 127:
                        return ("");
                    // Same full-maximum match as in the display-name table.
                    case System.UInt32.MaxValue:
                        return ("Personal");
                    default:
                        return ("");
                }
            }
            // Empty when the hardware ID is not one of the two listed.
            return strName;
        }

        /// <summary>
        /// Takes no hardware ID, unlike the two name tables, so every device shares one mapping.
        /// Device profiles use the first switch, and every other profile type uses the second,
        /// whose numbering differs. Combinations with no entry end as AvatarIDDeviceProfileUnknown
        /// in the device branch and AvatarIDUndefined in the other.
        /// </summary>
        public static etProfileAvatarID GetFWSavedProfileAvatarIDFromProfileIndex(etProfileTypeID AProfileTypeID, UInt32 AMainIndex, UInt32 ASubIndex)
        {
            etProfileAvatarID AvatarID = etProfileAvatarID.AvatarIDUndefined;

            if (AProfileTypeID == etProfileTypeID.PROFILETYPEID_Device)
            {
                // In the device branch, main 0 gives the device-undefined avatar, 1 the music
                // avatar, 2 the movie avatar and 3 the game avatar.
                switch (AMainIndex)
                {
                    case 0:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileUndefined;
                        break;
                    case 1:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileMusic;
                        break;
                    case 2:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileMovie;
                        break;
                    case 3:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileGame;
                        break;
                    case 4:
                        // Sub indices with no specific avatar, sub 0 included, fall back to the
                        // category's own avatar. Example: main 4 with sub 7 gives the
                        // action-and-adventure avatar rather than the unknown one.
                        switch (ASubIndex)
                        {
                            case 11:
                                AvatarID = etProfileAvatarID.AvatarSubID_ActionAndAdventure_MetalGearSolidVThePhantomPain;
                                break;
                            case 12:
                                AvatarID = etProfileAvatarID.AvatarSubID_ActionAndAdventure_TheWitcher3WildHunt;
                                break;
                            case 13:
                                AvatarID = etProfileAvatarID.AvatarSubID_ActionAndAdventure_FinalFantasyXIV;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure;
                                break;
                        }
                        break;
                    case 5:
                        // Main 5 example: sub 11 and 12 give specific avatars, and any other sub
                        // gives the driving-simulation avatar.
                        switch (ASubIndex)
                        {
                            case 11:
                                AvatarID = etProfileAvatarID.AvatarSubID_DrivingSimulation_ProjectCars;
                                break;
                            case 12:
                                AvatarID = etProfileAvatarID.AvatarSubID_DrivingSimulation_RocketLeague;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation;
                                break;
                        }
                        break;
                    case 6:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileFatal1ty;
                        break;
                    case 7:
                        // Main 7 covers sub 11 to 15, and every other sub falls back to the
                        // first-person-shooter category avatar.
                        switch (ASubIndex)
                        {
                            case 11:
                                AvatarID = etProfileAvatarID.AvatarSubID_FirstPersonShooter_CallOfDutySeries;
                                break;
                            case 12:
                                AvatarID = etProfileAvatarID.AvatarSubID_FirstPersonShooter_CounterStrikeGlobalOffensive;
                                break;
                            case 13:
                                AvatarID = etProfileAvatarID.AvatarSubID_FirstPersonShooter_Battlefield1;
                                break;
                            case 14:
                                AvatarID = etProfileAvatarID.AvatarSubID_FirstPersonShooter_CallOfDutyInfiniteWarfare;
                                break;
                            case 15:
                                AvatarID = etProfileAvatarID.AvatarSubID_FirstPersonShooter_Overwatch;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter;
                                break;
                        }
                        break;
                    case 8:
                        switch (ASubIndex)
                        {
                            case 11:
                                AvatarID = etProfileAvatarID.AvatarSubID_RealTimeStrategy_Dota2;
                                break;
                            case 12:
                                AvatarID = etProfileAvatarID.AvatarSubID_RealTimeStrategy_LeagueOfLegends;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy;
                                break;
                        }
                        break;
                    case 9:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileDefault;
                        break;
                    case 10:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileVoice;
                        break;
                    case 11:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileNeutral;
                        break;
                    case 12:
                        // Main 12 is not like the other sub-index branches: only sub 0 and 1 have
                        // avatars, and any other sub gives the unknown avatar instead of a
                        // category avatar.
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileSports;
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileStadium;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                                break;
                        }
                        break;
                    case 13:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileNight;
                        break;
                    case 14:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfilePlayerUnknownBattlegrounds;
                        break;                   
                    // Main 127, UInt32.MaxValue and every unlisted main index all map to the
                    // unknown avatar.
                    case 127:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                        break;
                    case System.UInt32.MaxValue /*0xFFFFFFFF*/:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                        break;
                    default:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileUnknown;
                        break;
                }
            }
            else
            {
                // Numbering for profile types other than device, where main 1 is movie and 2 is
                // music, the reverse of the device branch. Sub 0 and unlisted subs give
                // AvatarIDUndefined.
                switch (AMainIndex)
                {
                    case 3:
                        // Main 3 here is gaming: sub 1 to 4 map to four gaming avatars, and sub 0
                        // and the rest map to AvatarIDUndefined.
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDGamingScoutMode;
                                break;
                            case 2:
                                AvatarID = etProfileAvatarID.AvatarIDGamingCinematicAction;
                                break;
                            case 3:
                                AvatarID = etProfileAvatarID.AvatarIDGamingStadiumSurround;
                                break;
                            case 4:
                                AvatarID = etProfileAvatarID.AvatarIDGamingClearComms;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;
                    // Main 1 here maps sub 1 to 4 to the four movie avatars.
                    case 1:
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDMovieDynamicBoost;
                                break;
                            case 2:
                                AvatarID = etProfileAvatarID.AvatarIDMovieNightMode;
                                break;
                            case 3:
                                AvatarID = etProfileAvatarID.AvatarIDMovieLoudMode;
                                break;
                            case 4:
                                AvatarID = etProfileAvatarID.AvatarIDMovieClearDialog;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;
                    // Main 2 here maps sub 1 to 4 to the four music avatars.
                    case 2:
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDMusicWarmSound;
                                break;
                            case 2:
                                AvatarID = etProfileAvatarID.AvatarIDMusicVocalPurity;
                                break;
                            case 3:
                                AvatarID = etProfileAvatarID.AvatarIDMusicExplosiveBass;
                                break;
                            case 4:
                                AvatarID = etProfileAvatarID.AvatarIDMusicSmartVolume;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined;
                                break;
                        }
                        break;
                    // Main 65 holds the communication avatars for sub 1 to 4.
                    case 65:
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Undefined"
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDCommunicationGroupChat;
                                break;
                            case 2:
                                AvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceFocus;
                                break;
                            case 3:
                                AvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceRecognition;
                                break;
                            case 4:
                                AvatarID = etProfileAvatarID.AvatarIDCommunicationVoiceFX;
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Undefined"
                                break;
                        }
                        break;
                    // Every sub index of main 66 gives AvatarIDUndefined; the trailing comments
                    // only label the sub indices.
                    case 66:
                        switch (ASubIndex)
                        {
                            case 0:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"WinMedia"
                                break;
                            case 1:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Concert"
                                break;
                            case 2:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Cinema"
                                break;
                            case 3:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Gaming"
                                break;
                            case 4:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Communication"
                                break;
                            default:
                                AvatarID = etProfileAvatarID.AvatarIDUndefined; //"Undefined"
                                break;
                        }
                        break;
                    // Main 4 to 7 ignore the sub index here and reuse device-profile category
                    // avatars. Main 6 gives the real-time strategy avatar, which the device branch
                    // gives for main 8.
                    case 4:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileActionAndAdventure;
                        break;                    
                    case 5:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileDrivingSimulation;
                        break;
                    
                    case 7:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileFirstPersonShooter;
                        break;
                    case 6:
                        AvatarID = etProfileAvatarID.AvatarIDDeviceProfileRealTimeStrategy ;
                        break;
                    default:
                        AvatarID = etProfileAvatarID.AvatarIDUndefined;
                        break;
                }
            }

            return AvatarID;
        }
    }

    /// <summary>
    /// The hardware IDs are compared by exact string equality with the value
    /// FWProfileUtil.GetHardWareID returns in FWSavedProfileCtrl, so any difference in case or
    /// format means a device gets none of the table names.
    /// </summary>
    public class HardWareIDs
    {
        public const string MalHWIDAvenger = "USB_VID_041E_PID_3247";
        public const string MalHWIDKratos2 = "USB_VID_041E_PID_30CA";        
        public const string MalHWIDiRoarGo = "USB_VID_041E_PID_30E3";
    }
}

/*
 * Declares the fixed numeric identifiers that describe a firmware profile: profile types, lighting
 * presets, categories, per-category sub indexes and sub ids, and avatar ids. Delegates and a
 * status enum for change notifications sit alongside them. Most enums are backed by uint. Several
 * give one value two names, and several reserve high values such as 0xFFFFFFFF for unknown or
 * unassigned.
 */
namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// Shares its name with the delegate in Talrerio.Platform.Profiles, so code that imports both
    /// namespaces must qualify it.
    /// </summary>
    public delegate void ActiveProfileChangedDelegate(string Id);

#region DefineProfileId

    // -----------------
    // /!\ Don't change this value will break existing application
    // -----------------
    public enum etProfileTypeID : uint
    {
        /// <summary>
        /// Values skip 2 and 3; a cast from either gives a value with no name, which ToString
        /// prints as a number.
        /// </summary>
        PROFILETYPEID_Playback = 0x00000000,
        PROFILETYPEID_Record = 0x00000001,
        PROFILETYPEID_Device = 0x00000004,
        /// <summary>
        /// Category byte (low 7 bits) of a user saved profile; 126 is save-in-play.
        /// </summary>
        ProfileTypeID_Custom = 0x0000007F,

        /// <summary>
        /// 0xFFFFFFFF is uint.MaxValue; the same value marks unassigned in etLEDProfileIDs and
        /// unknown in etProfileCategory_Device.
        /// </summary>
        PROFILETYPEID_Unknown = 0xFFFFFFFF
    };

    public enum etLEDProfileIDs : uint
    {
        /// <summary>
        /// Presets run from 0 to 0x0A with no gaps, so values from 0x0B up to 0xFFFEFFFF name no
        /// preset.
        /// </summary>
        LEDProfileID_Gaming = 0x00000000,
        LEDProfileID_Concert = 0x00000001,
        LEDProfileID_Cinema = 0x00000002,
        LEDProfileID_Night = 0x00000003,
        LEDProfileID_Battlefield1 = 0x00000004,
        LEDProfileID_CallOfDutyInfiniteWarfare = 0x00000005,
        LEDProfileID_CounterStrikeGlobalOffensive = 0x00000006,
        LEDProfileID_Dota2 = 0x00000007,
        LEDProfileID_Overwatch = 0x00000008,
        LEDProfileID_PlayerUnknownBattlegrounds = 0x00000009,
        LEDProfileID_ArenaOfValor = 0x0000000A,

        /// <summary>
        /// Off and Neutral sit in their own block starting at 0xFFFF0000, apart from the preset
        /// range.
        /// </summary>
        LEDProfileID_Off = 0xFFFF0000,
        LEDProfileID_Neutral = 0xFFFF0001,

        LEDProfileID_NotAssigned = 0xFFFFFFFF,

        /// <summary>
        /// Each alias shares a value with an existing member, so Enum.ToString or GetName on that
        /// value may return either name; compare values, not names.
        /// </summary>
        TalrerioSoundBlasterConnectOff = LEDProfileID_Off,
        /// <summary>
        /// Custom lighting kept under the profile's own name, so no built-in preset is assigned.
        /// </summary>
        TalrerioSoundBlasterConnectUnsaved = LEDProfileID_NotAssigned
    };

    /// <summary>
    /// No member is 0, so default(etProfileCategory) holds a value with no name. Communication,
    /// Karaoke and Device start at 65 (0x41), apart from the content categories 1 to 7.
    /// </summary>
    public enum etProfileCategory : uint
    {
        Movie = 1,
        Music = 2,
        Gaming = 3,
        DeviceProfile_ActionAndAdventure = 4,
        DeviceProfile_DrivingSimulation = 5,
        DeviceProfile_RealTimeStrategy = 6,
        DeviceProfile_FirstPersonShooter = 7,
        Communication = 65,
        Karaoke = 66,
        Device = 67
    }

    // sub id
    public enum etProfileMovieIndex : uint
    {
        /// <summary>
        /// Each sub-category index enum uses 0 for undefined and 1 to 4 for its presets.
        /// </summary>
        MovieSubCategoryUndefined = 0,
        MovieSubCategoryDynamicBoost = 1,
        MovieSubCategoryNightMode = 2,
        MovieSubCategoryLoudMode = 3,
        MovieSubCategoryClearDialog = 4
    }

    public enum etProfileMusicIndex : uint
    {
        MusicSubCategoryUndefined = 0,
        MusicSubCategoryWarmSound = 1,
        MusicSubCategoryVocalPurity = 2,
        MusicSubCategoryExplosiveBass = 3,
        MusicSubCategorySmartVolume = 4
    }

    public enum etProfileGameIndex : uint
    {
        GamingSubCategoryUndefined = 0,
        GamingSubCategoryScoutMode = 1,
        GamingSubCategoryCinematicAction = 2,
        GamingSubCategoryStadiumSurround = 3,
        GamingSubCategoryClearComms = 4
    }

    public enum etProfileKaraokeIndex : uint
    {
        KaraokeSubCategoryUndefined = 0,
        KaraokeSubCategorySing = 1,
        KaraokeSubCategoryChat = 2,
        KaraokeSubCategoryBroadcast = 3,
        KaraokeSubCategoryRecording = 4
    }

    public enum etProfileCommIndex : uint
    {
        CommunicationSubCategoryUndefined = 0,
        CommunicationSubCategoryGroupChat = 1,
        CommunicationSubCategoryVoiceFocus = 2,
        CommunicationSubCategoryVoiceRecognition = 3,
        CommunicationSubCategoryVoiceFX = 4
    }

    public enum etProfileCategory_Device : uint
    {
        /// <summary>
        /// The same words carry other numbers than in etProfileCategory: Music is 1 here and 2
        /// there, Movie 2 and 1, and RealTimeStrategy 8 and 6. Map between the two by name, not by
        /// a cast.
        /// </summary>
        PROFILECATEGORYID_Device_Undefined = 0x00000000,

        PROFILECATEGORYID_Device_Music = 1,
        PROFILECATEGORYID_Device_Movie = 2,
        PROFILECATEGORYID_Device_Game = 3,
        PROFILECATEGORYID_Device_ActionAndAdventure = 4,
        PROFILECATEGORYID_Device_DrivingSimulation = 5,
        PROFILECATEGORYID_Device_Fatal1ty = 6,
        PROFILECATEGORYID_Device_FirstPersonShooter = 7,
        PROFILECATEGORYID_Device_RealTimeStrategy = 8,
        PROFILECATEGORYID_Device_Default = 9,
        PROFILECATEGORYID_Device_Voice = 10,
        PROFILECATEGORYID_Device_EffectsOff = 11,
        PROFILECATEGORYID_Device_Sports = 12,
        PROFILECATEGORYID_Device_Night = 13,
        PROFILECATEGORYID_Device_PlayerUnknownBattlegrounds = 14,
        PROFILECATEGORYID_Device_ArenaOfValor = 15,

        PROFILECATEGORYID_Device_LightingThroughAudio = 0x0000007d,
        PROFILECATEGORYID_Device_UndefinedFactoryProfile = 0x0000007E,
        /// <summary>
        /// 0x7F equals etProfileTypeID.ProfileTypeID_Custom.
        /// </summary>
        PROFILECATEGORYID_Device_UserSavedProfile = 0x0000007F,

        PROFILECATEGORYID_Device_Unknown = 0xffffffff
    };


    public enum etProfileCategory_SubIDs : uint
    {
        /// <summary>
        /// Sub ids restart for each game category: 10 is the category itself and its titles count
        /// up from 11. A sub id therefore means nothing without its category, and one value carries
        /// several names; SubID_ActionAndAdventure and SubID_FirstPersonShooter are both 10.
        /// </summary>
        SubID_ActionAndAdventure = 10,
        SubID_ActionAndAdventure_MetalGearSolidVThePhantomPain = 11,
        SubID_ActionAndAdventure_TheWitcher3WildHunt = 12,
        SubID_ActionAndAdventure_FinalFantasyXIV = 13,
        SubID_DrivingSimulation = 10,
        SubID_DrivingSimulation_ProjectCars = 11,
        SubID_DrivingSimulation_RocketLeague = 12,
        SubID_FirstPersonShooter = 10,
        SubID_FirstPersonShooter_CallOfDutySeries = 11,
        SubID_FirstPersonShooter_CounterStrikeGlobalOffensive = 12,
        SubID_FirstPersonShooter_Battlefield1 = 13,
        SubID_FirstPersonShooter_CallOfDutyInfiniteWarfare = 14,
        SubID_FirstPersonShooter_Overwatch = 15,
        SubID_RealTimeStrategy = 10,
        SubID_RealTimeStrategy_Dota2 = 11,
        SubID_RealTimeStrategy_LeagueOfLegends = 12,
        SubID_PlayerUnknownBattlegrounds = 10,
        SubID_ArenaOfValor = 10
    }

    public enum etProfileAvatarID : int
    {
        /// <summary>
        /// Backed by int, unlike the uint enums here. The byte above the low one groups entries:
        /// 0x00 for content presets, 0x01 for device profiles, 0x02 for game titles.
        /// </summary>
        AvatarIDUndefined = 0x0000,

        /// <summary>
        /// In the 0x00xx block, avatar equals category offset plus sub index, with offsets Movie 0,
        /// Music 4, Gaming 8 and Communication 12. For example, Music WarmSound (index 1) is 4 + 1
        /// = 0x0005, and Communication VoiceFX (index 4) is 12 + 4 = 0x0010.
        /// </summary>
        AvatarIDMovieDynamicBoost = 0x0001,
        AvatarIDMovieNightMode = 0x0002,
        AvatarIDMovieLoudMode = 0x0003,
        AvatarIDMovieClearDialog = 0x0004,
        AvatarIDMusicWarmSound = 0x0005,
        AvatarIDMusicVocalPurity = 0x0006,
        AvatarIDMusicExplosiveBass = 0x0007,
        AvatarIDMusicSmartVolume = 0x0008,
        AvatarIDGamingScoutMode = 0x0009,
        AvatarIDGamingCinematicAction = 0x000a,
        AvatarIDGamingStadiumSurround = 0x000b,
        AvatarIDGamingClearComms = 0x000c,
        AvatarIDCommunicationGroupChat = 0x000d,
        AvatarIDCommunicationVoiceFocus = 0x000e,
        AvatarIDCommunicationVoiceRecognition = 0x000f,
        AvatarIDCommunicationVoiceFX = 0x0010,

        AvatarIDDeviceProfileUndefined = 0x0100,
        /// <summary>
        /// From Undefined to Sports the low byte equals the etProfileCategory_Device value: Music 1
        /// gives 0x0101 and Sports 12 gives 0x010C. After that the two diverge, since Night is
        /// 0x010F here but 13 there, so 0x0100 plus the category is not a general rule.
        /// </summary>
        AvatarIDDeviceProfileMusic = 0x0101,
        AvatarIDDeviceProfileMovie = 0x0102,
        AvatarIDDeviceProfileGame = 0x0103,
        AvatarIDDeviceProfileActionAndAdventure = 0x0104,
        AvatarIDDeviceProfileDrivingSimulation = 0x0105,
        AvatarIDDeviceProfileFatal1ty = 0x0106,
        AvatarIDDeviceProfileFirstPersonShooter = 0x0107,
        AvatarIDDeviceProfileRealTimeStrategy = 0x0108,
        AvatarIDDeviceProfileDefault = 0x0109,
        AvatarIDDeviceProfileVoice = 0x010a,
        AvatarIDDeviceProfileEffectsOff = 0x010b,
        AvatarIDDeviceProfileSports = 0x10c,
        AvatarIDDeviceProfileStadium = 0x10d,
        AvatarIDDeviceProfileNeutral = 0x10e,
        AvatarIDDeviceProfileNight = 0x10f,
        AvatarIDDeviceProfilePlayerUnknownBattlegrounds = 0x110,
        AvatarIDDeviceProfileUnknown = 0x111,

        /// <summary>
        /// Game titles run from 0x0200 to 0x020B, one step per title, in the order of
        /// etProfileCategory_SubIDs. There is no entry for a category-level sub id of 10.
        /// </summary>
        AvatarSubID_ActionAndAdventure_MetalGearSolidVThePhantomPain = 0x0200,
        AvatarSubID_ActionAndAdventure_TheWitcher3WildHunt = 0x0201,
        AvatarSubID_ActionAndAdventure_FinalFantasyXIV = 0x0202,
        AvatarSubID_DrivingSimulation_ProjectCars = 0x0203,
        AvatarSubID_DrivingSimulation_RocketLeague = 0x0204,
        AvatarSubID_FirstPersonShooter_CallOfDutySeries = 0x0205,
        AvatarSubID_FirstPersonShooter_CounterStrikeGlobalOffensive = 0x0206,
        AvatarSubID_FirstPersonShooter_Battlefield1 = 0x0207,
        AvatarSubID_FirstPersonShooter_CallOfDutyInfiniteWarfare = 0x0208,
        AvatarSubID_FirstPersonShooter_Overwatch = 0x0209,
        AvatarSubID_RealTimeStrategy_Dota2 = 0x020A,
        AvatarSubID_RealTimeStrategy_LeagueOfLegends = 0x020B
    }
#endregion

    public delegate void FWSavedProfileStatusChangedEventHandler(object sender, FWSavedProfileStatusID AID, bool AUpdateProfileDetailNow);

    public enum FWSavedProfileStatusID
    {
        /// <summary>
        /// Members take implicit values 0 to 7 in declaration order, so ProfileNameChanged is the
        /// default value, and inserting a member renumbers every member after it.
        /// </summary>
        ProfileNameChanged,
        ProfileAvatarChanged,
        ProfileInfoChanged,
        ProfileDetailChanged,
        ProfileSelectedChanged,
        MalcolmFeatureChanged,
        ProfileLoadStarted,
        ProfileLoadCompleted,
    }

    /// <summary>
    /// Like ActiveProfileChangedDelegate, this repeats a name from the parent namespace. Code
    /// inside this namespace gets this one; code that imports both must qualify it.
    /// </summary>
    public delegate void ProfileListChangedDelegate();
}

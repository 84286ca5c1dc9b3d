/*
 * String keys that code and markup use to look up localized text, colors and images in the app's
 * resource dictionaries. They are grouped by feature: sign-in and registration, software update,
 * dashboard pages and panels, scout mode, voice, native control and the SXFi screens. Nothing here
 * checks that a key exists in any loaded dictionary, so a misspelt value shows up only when the
 * lookup runs. Every member is const, so its value is compiled into each calling assembly, and
 * changing a value means rebuilding those callers too.
 */
namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// All the resource ids defined here are used for markup extension referencing string, color, image, etc
    /// </summary>
    public static class ResourceIds
    {
        /// <summary>
        /// Most values are res-prefixed keys, and a value must match its dictionary key exactly for
        /// the lookup to find it.
        /// </summary>
        public const string LoginFacebook = "resLoginFacebook";
        public const string LoginGoogle = "resLoginGoogle";
        /// <summary>
        /// Login and Signin hold the same key, so both show the one resLogin entry and editing that
        /// entry changes both places. Giving one its own text needs a new key.
        /// </summary>
        public const string Login = "resLogin";
        public const string Signin = "resLogin";
        public const string SigninOption = "resSigInOptUpperCase";
        public const string Signup = "resSignUpButton";
        /// <summary>
        /// InfoPage and UserInfo share one key in the same way, as do SignInFailMsg and
        /// IncorrectEmailOrPassword further down.
        /// </summary>
        public const string InfoPage = "resInfoLowerCase";
        public const string UserInfo = "resInfoLowerCase";
        public const string ProductsInfo = "resProductsLowerCase";
        public const string ProductInfoDialog = "resProductInfoDialogTitle";
        public const string ProductRegistration = "resProductDialogTitle";
        public const string ProductDOPInfo = "resProductDOPInfo";
        public const string PasswordChanged = "resPasswordChanged";
        public const string WrongCurrentPassword = "resWrongCurrentPassword";
        public const string WrongPasswordFormat = "resWrongPasswordFormat";
        /// <summary>
        /// These two and several later keys, such as BackgroundImage, EnvironmentTitle and the
        /// DashBoard panel names, carry no res prefix, so a search for res-prefixed keys misses
        /// them.
        /// </summary>
        public const string DefaultProductLogo = "DefaultProductIcon";
        public const string DefaultProductImage = "DefaultProductImage";
        public const string WrongConfirmPassword = "resWrgCfmPwdMsg";
        public const string SignInFailMsg = "resIncorrectEmailOrPassword";
        public const string EmailDoesNotExist = "resEmailDoesNotExist";
        public const string InvOldPwdInfo = "resInvOldPwdInfo";
        public const string InvPwdInfo = "resInvPwdInfo";
        public const string IncorrectPwd = "resIncorrectPwd";
        public const string IncorrectEmailOrPassword = "resIncorrectEmailOrPassword";
        public const string SignUpFailMsg = "resSignUpFailMsg2";
        public const string InvEmailMsg = "resInvEmailMsg";
        public const string InvalidCode = "resInvalidCode";
        public const string ResetFailInfo = "resResetFailInfo";
        public const string ExistedUserInfo = "resExistedUser";
        /// <summary>
        /// Despite its name, this value is the key of the empty serial number message, the
        /// companion of InvalidSerialNo, and not an empty string.
        /// </summary>
        public const string EmptyString = "resEmptySerialNo";
        public const string InvalidSerialNo = "resInvalidSerialNo";
        public const string ServerDownInfo = "resServerDown";
        public const string InvPwdMessage = "resInvPwdMsg";
        public const string DateOfPurchaseTitle = "resProductTitleDOP";

        #region Login feature
        /// <summary>
        /// Field titles for the sign-in and password forms. ConfirmPwdTitle and CfmPwdTitle are not
        /// aliases: they point at two different entries, resConfirmPassword and resConfirmPwd.
        /// </summary>
        public const string SerialNoTitle = "resSerialNo";
        public const string OldPwdTitle = "resCurrentPassword";
        public const string NewPwdTitle = "resNewPassword";
        public const string ConfirmPwdTitle = "resConfirmPassword";
        public const string CodeTitle = "resCode";
        public const string CfmPwdTitle = "resConfirmPwd";
        public const string NoNetworkInfo = "resInternetDisconnected";
        public const string EmailTitle = "resEmail";
        #endregion

        #region SoftWareUpdate feature
        /// <summary>
        /// Message keys for the update flow, from a failed check and an up-to-date app to a product
        /// update that needs an app update or a restart.
        /// </summary>
        public const string StrMsgProductUpdateRequiresAppUpdate = "resStrMsgProductUpdateRequiresAppUpdate";
        public const string StrMsgFailToCheckUpdate = "resStrMsgFailToCheckUpdate";
        public const string StrMsgAppIsUpToDate = "resStrMsgAppIsUpToDate";
        public const string StrMsgProductUpdateRequiresRestart = "resStrMsgProductUpdateRequiresRestart";
        public const string SpecificNetworkError = "resNetworkError";
        public const string InternetError = "resInternetError";

        #endregion

        #region Common
        public const string NewLightingProfile = "resNewLightingProfile";
        public const string DevicePage = "resDeviceTitle";
        /// <summary>
        /// The speaker voicing EQ title and its four voicing names, Neutral, Warm, Energetic and
        /// Superwide, each with its own key.
        /// </summary>
        public const string EQSPKVoicing = "resEQSpeakerVoicing";
        public const string VoicingEQNeutral = "resStrEQVoicingNeutral";
        public const string VoicingEQWarm = "resStrEQVoicingWarm";
        public const string VoicingEQEnergetic = "resStrEQVoicingEnergetic";
        public const string VoicingEQSuperwide = "resStrEQVoicingSuperwide";
        /// <summary>
        /// Unlike its neighbours, this value is a model name rather than a res-prefixed key.
        /// </summary>
        public const string Cinema5Model = "SBCinema5";
        /// <summary>
        /// The GDPR and learn-more messages come in numbered halves, 1 and 2, and each half is a
        /// separate entry.
        /// </summary>
        public const string EUGDPRMsg1 = "resEUGDPRMsg1";
        public const string EUGDPRMsg2 = "resEUGDPRMsg2";
        public const string LearnMoreMsg1 = "resLearnMoreMsg1";
        public const string LearnMoreMsg2 = "resLearnMoreMsg2";
        public const string CountryTitle = "resCountry";
        public const string SuperXFiTitle = "resSuperXFiTitle";

        #region Social SignUp
        /// <summary>
        /// Titles for signing up through the two social accounts, plus the shared message shown
        /// during social sign-up.
        /// </summary>
        public const string TitleWFacebook = "resFBSignUpTitle";
        public const string TitleWGoogle = "resGGSignUpTitle";
        public const string DefaultSocialSignUpMsg = "resSocialSignUpMsg";

        #endregion

        #endregion

        #region Feature
        public const string TalrerioLogoColor = "resTalrerioLogoColor";
        /// <summary>
        /// Feature titles for scout mode, the equalizer and the acoustic engine, whose keys end in
        /// UpperCase.
        /// </summary>
        public const string ScoutMode = "resScoutModeUpperCase";
        public const string Equalizer = "resEQUpperCase";
        public const string AcousticEngine = "resAcEngineUpperCase";
        #endregion

        #region Dashboard Pages
        /// <summary>
        /// Dashboard page titles. Performance and Macros use resStr-prefixed keys while the others
        /// use plain res keys, so copying the pattern from a neighbour can give the wrong form.
        /// </summary>
        public const string GeneralSetting = "resGeneralSettingTitle";
        public const string Recovery = "resRecoveryTitle";
        public const string Dashboard = "resDashboardTitle";
        public const string Sound = "resSound";
        public const string Settings = "resSettings";
        public const string Performance = "resStrPerformance";
        public const string Macros = "resStrMacros";

        public const string Setup = "resSetup";
        public const string SpeakerConfigTitle = "resSpeakerConfigTitle";
        public const string HeadphonePageTitle = "resHeadphonePageTitle";
        public const string CalibrationTitle = "resCalibrationTitle";
        public const string Scout2 = "resScout2Title";
        public const string Reality3D = "resReality3DTitle";
        public const string Access = "resAccessSettingTitle";

        //Speaker Test
        public const string SpeakerCalibration = "resSpeakerCalibrationTitle";

        #endregion

        #region ScoutMode
        /// <summary>
        /// Confirmation prompts for activating and terminating scout mode by command. The default
        /// command texts are the separate DefaultScoutModeOnString and DefaultScoutModeOffString
        /// keys further down.
        /// </summary>
        public const string ConfirmNewScoutModeOnCommand = "resConfirmActivateCommand";
        public const string ConfirmNewScoutModeOffCommand = "resConfirmTerminateCommand";
        public const string HotKeyOccupied = "resHotKeyOccupied";
        #endregion

        /// <summary>
        /// BackgroundImage and SkinBackgroundImage are distinct keys, ImageBackground and
        /// resSkinBackgroundImage, so each must be defined separately.
        /// </summary>
        public const string BackgroundImage = "ImageBackground";

        /// <summary>
        /// Device choice entries for following the Windows default or for all audio endpoints. The
        /// speaker and headphone choices sit with the dialog buttons further down.
        /// </summary>
        public const string FollowWindowsDefault = "resStrFollowWindowsDefault";
        public const string AllAudioEndpoints = "resDeviceChoiceAll";

        #region Voice
        /// <summary>
        /// There is one key for each of the Listening, Recognizing and NothingHeard members of
        /// VoiceButtonState, and no key here for Normal.
        /// </summary>
        public const string VoiceRecognizing = "resVoiceRecognizing";
        public const string VoiceListening = "resVoiceListening";
        public const string NothingHeard = "resNothingHeard";

        #endregion

        public const string Voice = "resVoice";
        public const string VoiceClarity = "resClarityUpperCase";
        public const string VoiceMorph = "resVoiceMorphUpperCase";
        public const string Microphone = "resMicVolumeTitle";
        public const string Lighting = "resLighting";
        public const string Fentetia = "resStrFentetia";
        /// <summary>
        /// NewProfile and NewPreset are separate entries from NewLightingProfile above.
        /// </summary>
        public const string NewProfile = "resNewProfile";
        public const string NewPreset = "resNewPreset";
        public const string MusicCall = "resMusicCall";

        public const string DefaultScoutModeOnString = "resDefaultScoutOnCommand";
        public const string DefaultScoutModeOffString = "resDefaultScoutOffCommand";

        // Radar On / Off
        public const string ScoutRadarNotInstalled = "resScoutRadarWindowsNotInstalled";
        public const string ScoutRadarFirewallBlocked = "resScoutRadarFirewallProblem";
        public const string ScoutRadarNetworkNotConnected = "resScoutRadarConnectionProblem";

        /// <summary>
        /// These values begin with grid rather than res, which sets them apart from the text keys
        /// around them. Like the other keys, each must match its target exactly.
        /// </summary>
        public const string DashBoardReality3DPanel = "gridReality3DPanel";
        public const string DashBoardEqPanel = "gridEQPanel";
        public const string DashBoardSBXPanel = "gridSBXPanel";
        public const string DashBoardScout2Panel = "gridScout2Panel";
        public const string DashBoardScoutPanel = "gridScoutPanel";
        public const string DashBoardVoiceMorphPanel = "gridVoiceMorphPanel";
        public const string DashBoardVoiceClarityPanel = "gridVoiceClarityPanel";
        public const string DashBoardEnvironmentPanel = "gridEnvironmentPanel";
        public const string DashBoardLightingPanel = "gridLightingPanel";
        public const string DashBoardFentetiaPanel = "gridFentetiaPanel";
        public const string DashBoardDACFilterPanel = "gridDACFilterPanel";
        public const string DashBoardSXFiPanel = "gridSXFiPanel";
        /// <summary>
        /// Keys for the SXFi account, head mapping and headphone selection flow, covering loading,
        /// downloading and their failure messages.
        /// </summary>
        public const string SXFiInvalidEmail = "resSXFiInvalidEmail";
        public const string EmailNotRegisteredError = "resEmailNotRegisteredError";
        public const string SXFIRecentMeasurements = "resSXFIRecentMeasurements";
        public const string SXFIRecentHeadMap = "resSXFIRecentHeadMap";
        public const string LoadingSXFiProfile = "resLoadingSXFiProfile";
        public const string DownloadingHeadProfile = "resDownloadingHeadProfile";
        public const string SXFILoadingHeadMapping = "resSXFILoadingHeadMapping";
        public const string UpdateHeadphoneSelection = "resUpdateHeadphoneSelection";
        public const string UpdateHeadphoneSelectionDesc = "resUpdateHeadphoneSelectionDesc";
        public const string FailDownloadHeadMapping = "resFailDownloadHeadMapping";
        public const string FailUpdateHeadphoneSelection = "resFailUpdateHeadphoneSelection";
        public const string ResetFactoryDefault = "resResetFactoryDefault";

        /// <summary>
        /// Progress and failure messages for downloading the app, firmware and driver and for
        /// flashing firmware. FailToUpdateRetry points at resFailToUpdate, which is distinct from
        /// UpdateFailed.
        /// </summary>
        public const string LegalNotice = "resLegalNotice";
        public const string DownloadingApplication = "resStrDownloadingApplication";
        public const string DownloadingFirmware = "resStrDownloadingFirmware";
        public const string DownloadingDriver = "resStrDownloadingDriver";
        public const string FlashingFirmware = "resFlashingFirmware";
        public const string Download = "resStrDownload";
        public const string FailToUpdateRetry = "resFailToUpdate";

        /// <summary>
        /// Messages shown while the app reaches the device and reports download status.
        /// </summary>
        public const string ReachingDevice = "resReachingDevice";
        public const string ReachingDeviceDescription = "resReachingDeviceDescription";
        public const string DownloadStatus = "resDownloadStatus";

        /// <summary>
        /// Install, factory reset and update-failed messages. ResettingDefault points at
        /// resResettingFactoryDefault, not at the ResetFactoryDefault key above.
        /// </summary>
        public const string InstallingFirmware = "resInstallingFirmware";
        public const string ResettingDefault = "resResettingFactoryDefault";
        public const string UpdateFailed = "resUpdateFailed";

        // Feature
        public const string EnvironmentTitle = "EAXEnvironmentFeatureTitle";
        /// <summary>
        /// Neither this key nor EnvironmentTitle has a res prefix, and this key's text equals the
        /// constant's own name.
        /// </summary>
        public const string DACFilterTitle = "DACFilterTitle";

        //Mixer
        public const string MixerTitle = "resMixerTitle";

        // App detect
        public const string AppDetectTitle = "resAppDetectTitle";

        // Background
        public const string SkinBackgroundImage = "resSkinBackgroundImage";

        public const string ProfilePersonalAuthor = "resStrProfilePersonal";
        public const string SBX = "resSBXProfile";

        public const string AdvSettings = "resAdvancedSettings";
        public const string CinematicTitle = "resCinematicTitle";
        /// <summary>
        /// MixerTitleLowerCase and MixerTitle are separate entries.
        /// </summary>
        public const string MixerTitleLowerCase = "resMixerLowerCase";
        public const string FailedToContactDeviceError = "resFailedToContactDeviceError";

        // Dialog Buttons
        public const string AddNewTitle = "resStrAddNew";
        /// <summary>
        /// Dialog button captions, plus the speaker and headphone device choices that sit with
        /// them.
        /// </summary>
        public const string RenameTitle = "resStrRename";
        public const string Delete = "resStrDelete";
        public const string Revert = "resRevert";
        public const string Confirm = "resConfirm";
        public const string DeviceChoiceSpeakers = "resDeviceChoiceSpeakers";
        public const string DeviceChoiceHeadphones = "resDeviceChoiceHeadphones";

        #region Native Control        
        /// <summary>
        /// Audio points at the playback title entry. Names and keys in this group do not always
        /// match, so check the value before reusing a constant.
        /// </summary>
        public const string Audio = "resPlaybackTitle";
        /// <summary>
        /// This is a display name rather than a key. It has the same text as SBCommandSoftwareName
        /// in AppUpdateConstants, but the two are separate constants, so a change to one does not
        /// carry to the other.
        /// </summary>
        public const string SBCommandAppName = "Sound Blaster Command";
        public const string VoiceMore = "resOtherInput";

        public const string SpkHPTitle = "resSpkHpTitle";
        public const string DigitalTitle = "resDigitalTitle";
        public const string DevSettingsTitle = "resDeviceSettings";
        public const string MyDevices = "resMyDevices";
        public const string AudioEffectsTitle = "resAudioEffects";
        // Needs this for Caiman E1. Don't remove.
        public const string Recording = "resStrRecording";
        public const string ScoutModeTitle = "resScoutMode";

        /// <summary>
        /// The encoder and EQ titles, and the three audio format labels for bit, channel and kHz.
        /// </summary>
        public const string EncoderTitle = "resEncoder";
        public const string EQTitle = "resEQ";
        public const string AudioFormatbit = "resAudioFormatbit";
        public const string AudioFormatChannel = "resAudioFormatChannel";
        public const string AudioFormatkHz = "resAudioFormatkHz";
        /// <summary>
        /// The import and export keys follow different patterns, resStrImport and
        /// resStrExPortProfile, and must be spelled as shown.
        /// </summary>
        public const string ImPortProfile = "resStrImport";
        public const string ExPortProfile = "resStrExPortProfile";
        #endregion

        #region SXFI_GUI
        public const string SXFIBlockedByOtherApp = "resSXFIBlockedByOtherApp";
        public const string TurnOnDevice = "resTurnOnDevice";
        public const string NoSXFIDevice = "resNoSXFIDevice";
        public const string PreviousSignInSXFI = "resPreviousSignInSXFI";
        public const string Continue = "resContinue";
        public const string ContinueWithSXFI = "resContinueWithSXFI";
        public const string UseAnotherAccount = "resUseAnotherAccount";
        /// <summary>
        /// These two SXFi keys have no res prefix, and each equals its constant name.
        /// </summary>
        public const string SXFILinkingFailedTitle = "SXFILinkingFailedTitle";
        public const string SXFIAlreadyLinked = "SXFIAlreadyLinked";
        #endregion

        public const string LoginTitle = "resLoginTitle";
        public const string AppSettingsTitle = "resAppSettingPageTitle";
        public const string HeadsetTitle = "resHeadset";

        public const string DuplicateTitle = "resDuplicate";

        public const string GameVoiceTitle = "resGameVoiceTitle";
        public const string DecoderTitle = "resDecoder";
    }
}

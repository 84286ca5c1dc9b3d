/*
 * Mouse lighting page: the constructor sets default colors and sliders, registers device callbacks
 * on the HID control, and loads every stored profile into listLEDProfiles, sorted with
 * ProfileIDComparisonFunction. The conversion methods map between the storage model (Profile,
 * ProfileSettings, EntityParams with nested color groups and layers) and the flat LEDPresetInfo
 * and LEDIndividualKeyInfo objects, which keep colors in a [layer, group] array.
 * UpdateProfileSelection matches the device's current main and sub IDs against that list and uses
 * the list position as the list box index, so the list must be loaded and sorted first. The
 * bUpdateUI flag is shared state that marks changes made by code, not by the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows;
using System.Linq;

using CTHIDRpALibrary;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Devices.Models;

using Talrerio.Platform.Profiles.Lighting.JsonOnly;

using Talrerio.Platform.Storage;
using System.Collections.ObjectModel;
using ZalnoBex.UI.Framework.Defaults;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MouseLightingMenuPage.xaml
    /// </summary>
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        #region Members
        bool bFirstLaunch = true;
        private HIDControl hidCtrl;
        bool bUpdateUI;
        bool bPageReady;
        private ActivePatternIndex activePattern;
        /// <summary>
        /// The unchecked cast lets the constant -1 convert even if the enum's underlying type is
        /// unsigned, where it wraps to the all-ones value.
        /// </summary>
        private CTLED_PatternDirection activeDirection = unchecked((CTLED_PatternDirection)(-1));
        private CTLED_PatternDirectionFlag activeDirectionFlag = unchecked((CTLED_PatternDirectionFlag)(-1));
        public uint TimeSpeed;
        bool bReverseSpeed;
        /// <summary>
        /// Seven matches the seven ButtonIDGroup lists declared below.
        /// </summary>
        private uint NumColorGroup = 7;
        public List<LEDPresetInfo> listLEDProfiles;
        /// <summary>
        /// Same value as the starting point of nSmallestSubID, which LoadLightingProfiles only ever
        /// lowers.
        /// </summary>
        const uint nMaxSubID = 255;

        private ObservableCollection<Task> tasks;
        private Default df;
        private Task1 selectedProfile;

        private ObservableCollection<LEDZones> ledZones = new ObservableCollection<LEDZones>();

        bool bNeedToSavePersonal;

        public string FactoryPresetsPath = @"";
        public string UserPresetsPath = @"";
        /// <summary>
        /// After LoadLightingProfiles runs, this holds one less than the smallest sub ID among
        /// user-created profiles, or 255 if there are none.
        /// </summary>
        private int nSmallestSubID = 255;
        private string CurrentImageJPGName = @"";
        string CurrentPersonalImage;
        Task profileRows = new Task();
        Task1 tak1 = new Task1();

        Device device = null;
        ProfileManager profileManager = null;
        int LoadingCount = 0;

        private bool? dialogResult;
        bool bSetIndividualKeys;
        int nPeriodTimePulsateInMS;

        private List<CTMOUSE_LEDIndex> SelectedLEDList = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup0 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup1 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup2 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup3 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup4 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup5 = new List<CTMOUSE_LEDIndex>();
        private List<CTMOUSE_LEDIndex> ButtonIDGroup6 = new List<CTMOUSE_LEDIndex>();
        #endregion
        #region Members Profile Fields
        /// <summary>
        /// Element and attribute names for the profile's XML form, grouped by header, info and
        /// global settings.
        /// </summary>
        private string strXMLHeader = "profile";
        private string strXMLInfo = "info";
        private string strXMLAvatar = "avatar";
        private string strXMLDeviceID = "device_id";
        private string strXMLProfileID = "profile_id";
        private string strXMLSubProfileID = "subprofile_id";
        private string strXMLProfileName = "profile_name";
        private string strXMLVersion = "version";

        private string strXMLSettings = "settings";
        private string strXMLPattern = "pattern";
        private string strXMLOnOff = "enable";
        private string strXMLGlobalPattern = "global_pattern";
        private string strXMLDirection = "direction";
        private string strXMLDirectionFlag = "directionflag";
        private string strXMLSpeed = "speed";
        private string strXMLSpeedPulsate = "speed_pulsate";
        private string strXMLColorLayers = "ColorLayers";
        private string strXMLColorGroups = "ColorGroups";
        private string strXMLColor = "color";
        private string strXMLLayer = "layer";
        private string strXMLGroup = "group";
        private string strXMLColorA = "A";
        private string strXMLColorR = "R";
        private string strXMLColorG = "G";
        private string strXMLColorB = "B";

        /// <summary>
        /// Names for the per-key (individual) parts of the same XML form.
        /// </summary>
        private string strXMLIndivPattern = "individual_pattern";
        private string strXMLIndivColorLayers = "individual_ColorLayers";
        private string strXMLIndivColorGroups = "individual_ColorGroups";
        private string strXMLIndivColor = "individual_color";
        private string strXMLIndivKeyCount = "individual_key_count";
        private string strXMLIndivKey = "individual_key";
        private string strXMLIndivKeyID = "individual_key_id";
        private string strXMLIndivSpeed = "individual_speed";
        #endregion

        #region Properties
        public Task1 SelectedProfile
        {
            get { return selectedProfile; }
            set { selectedProfile = value; }
        }
        #endregion

        #region Constructor

        public MouseLightingMenuPage(Device deviceTemp, HIDControl hidCtrlTemp)
        {
            InitializeComponent();

            device = deviceTemp;

            // The static speed slider's marker starts with the disabled brush from the theme.
            SldStaticSpeed.EllipseMarker.Fill = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("CircularSliderDisableBrush");

            df = new Default();
            df.SoloColor = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor1 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor2 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor3 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor4 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor5 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor6 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            df.ChooseColor7 = (Color)ColorConverter.ConvertFromString("#FFE00000");
            
            SldStaticSpeed.ValueText = "";
            SldStaticSpeed.UnitText = "";
            SldAuroraSpeed.UnitText = MalcolmUtil.GetResourceString("resStrBPM");
             hidCtrl = hidCtrlTemp;

            // Setting ItemsSource before adding items is fine, because ObservableCollection
            // notifies the list box of each Add.
            listBoxLEDZone.ItemsSource = ledZones;
            ledZones.Add(new LEDZones(MalcolmUtil.GetResourceString("resStrCustom"), LEDZonesType.Custom));
            ledZones.Add(new LEDZones(MalcolmUtil.GetResourceString("resStrAll"), LEDZonesType.All));

            tasks = null;
            tasks = profileRows.CreateTasks();
            #region New LEDControl Changes
            if (hidCtrl != null)
            {
                // Registers this page's handlers with the HID control. UpdateProfileSelection is
                // the LED V2 profile parameter callback.
                hidCtrl.SetCBFnLEDV2ProfileParam(new HIDControl.PFNLEDV2ProfileParam(UpdateProfileSelection));
                hidCtrl.SetCBFnMousePerKeyInfo(new HIDControl.PFNMOUSE_PERKEYINFO(CBMOUSE_PERKEYINFO));
                hidCtrl.SetCBFnMouseXLogo(new HIDControl.PFNMOUSE_XLOGO(SimulateXLogoPulsate));

                GetSliderMinMaxStep(CTLED_Pattern.CTLED_Pattern_Solo);

                bool bIsOn = false;
                bool bIsLEDOn = false;
                // Any exception from the query is swallowed, so both flags stay false and the LED
                // on/off checkbox ends up collapsed and unchecked.
                try
                {
                    bIsLEDOn = hidCtrl.GetIsKeyboardLEDOn(ref bIsOn);
                }
                catch
                {

                }
                // The return value decides whether the checkbox is shown. The ref value only sets
                // its checked state.
                cbLEDONOFF.Visibility = (bIsLEDOn) ? Visibility.Visible : Visibility.Collapsed;
                cbLEDONOFF.IsChecked = bIsOn;
            }
            #endregion

            // Upper-cases whatever the XAML put in the label. This throws if Content is null.
            lblLightingTitle.Content = lblLightingTitle.Content.ToString().ToUpper();

            listLEDProfiles = new List<LEDPresetInfo>();
            LoadLightingProfiles();
            // The sorted order matters: UpdateProfileSelection uses a position in this list
            // directly as listBoxProfile.SelectedIndex.
            listLEDProfiles.Sort(ProfileIDComparisonFunction);

            // When firmware needs updating, the page opens disabled, with its cover rectangles
            // shown over the settings, profile list and mouse picture.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                EnableAllControls(false);
            }
        }

        /// <summary>
        /// Flattens one settings variant of a profile into an LEDPresetInfo. The group and layer
        /// counts come from the data, with the layer count taken from group 0. So there must be at
        /// least one color group, and every group must have at least as many layers as group 0.
        /// Example: 7 groups of 2 layers fill LEDColors[0..1, 0..6], 14 colors.
        /// </summary>
        LEDPresetInfo ProfileSettingsToLEDPresetInfo(Profile profile, ProfileSettings.ProfileSettingsType type)
        {
            ProfileSettings profileSettings = profile.GetProfileSettings(type);

            List<ColorGroup> groups = profileSettings.ColorGroups;

            LEDPresetInfo presetInfo = new LEDPresetInfo(1, 8);
            // Only Factory profiles map to the Factory preset type. Every other profile type
            // becomes Custom.
            presetInfo.PresetType = profile.Type == Profile.ProfileType.Factory ? LEDPresetType.Factory : LEDPresetType.Custom;
            presetInfo.FileName = profile.FilePath;
            presetInfo.AvatarFileName = profile.Avatar;
            presetInfo.DisplayName = profile.Name;
            presetInfo.PresetID = profile.Id;
            presetInfo.SubPresetID = profile.SubId;
            // Loaded presets are always marked on. The profile carries no on/off value here.
            presetInfo.OnOff = true;
            presetInfo.GlobalPattern = profileSettings.GlobalPattern;
            presetInfo.Pattern = profileSettings.Pattern;
            presetInfo.Direction = profileSettings.Direction;
            presetInfo.DirectionFlag = profileSettings.DirectionFlag;
            presetInfo.Speed = profileSettings.Speed;
            presetInfo.ColorGroups = (uint)groups.Count;
            presetInfo.ColorLayers = (uint)groups[0].ColorLayers.Count;

            for (int iGroup = 0; iGroup < presetInfo.ColorGroups; iGroup++)
            {
                for (int iLayer = 0; iLayer < presetInfo.ColorLayers; iLayer++)
                {
                    presetInfo.LEDColors[iLayer, iGroup] = groups[iGroup].ColorLayers[iLayer].Color;
                }
            }

            List<EntityParams> entities = profileSettings.Entities;
            // The per-key array is created only when there are entities. With none, the loop below
            // does nothing and individualKeyInfo stays as the LEDPresetInfo constructor left it.
            presetInfo.nNumIndividualKeys = Convert.ToUInt32(entities.Count);
            if (presetInfo.nNumIndividualKeys > 0)
            {
                presetInfo.CreateIndividualKeyInfo((uint)entities.Count);
            }

            for (int i = 0; i < entities.Count; i++)
            {
                presetInfo.individualKeyInfo[i] = ProfileEntityToLEDIndividualKeyInfo(entities[i]);
            }

            return presetInfo;
        }

        /// <summary>
        /// Same flattening for a single key or entity. Like the preset version, it reads the layer
        /// count from group 0, so an entity with no color groups throws.
        /// </summary>
        LEDIndividualKeyInfo ProfileEntityToLEDIndividualKeyInfo(EntityParams entityParams)
        {
            List<ColorGroup> groups = entityParams.ColorGroups;

            LEDIndividualKeyInfo keyInfo = new LEDIndividualKeyInfo((uint)groups[0].ColorLayers.Count, (uint)groups.Count);
            keyInfo.ButtonID = entityParams.EntityId;
            keyInfo.Pattern = entityParams.Pattern;
            keyInfo.Speed = entityParams.Speed;
            keyInfo.ColorGroups = (uint)groups.Count;
            keyInfo.ColorLayers = (uint)groups[0].ColorLayers.Count;

            for (int iGroup = 0; iGroup < keyInfo.ColorGroups; iGroup++)
            {
                for (int iLayer = 0; iLayer < keyInfo.ColorLayers; iLayer++)
                {
                    keyInfo.LEDColors[iLayer, iGroup] = groups[iGroup].ColorLayers[iLayer].Color;
                }
            }

            return keyInfo;
        }

        /// <summary>
        /// Reverse of ProfileSettingsToLEDPresetInfo. The profile type comes from the caller, not
        /// from PresetType, and FileName is not copied. The result holds exactly one
        /// ProfileSettings entry.
        /// </summary>
        Profile LEDPresetInfosToProfile(LEDPresetInfo internalInfo, Profile.ProfileType profileType)
        {
            Profile profile = new Profile();
            profile.Type = profileType;
            profile.Avatar = internalInfo.AvatarFileName;
            profile.Name = internalInfo.DisplayName;
            profile.Id = internalInfo.PresetID;
            profile.SubId = internalInfo.SubPresetID;
            profile.Settings = new List<ProfileSettings>();
            profile.Settings.Add(LEDPresetInfoToProfileSettings(internalInfo));

            return profile;
        }

        /// <summary>
        /// Rebuilds the nested group and layer lists from the flat [layer, group] array, sized by
        /// the ColorGroups and ColorLayers counts rather than by the array's own bounds.
        /// </summary>
        ProfileSettings LEDPresetInfoToProfileSettings(LEDPresetInfo info)
        {
            ProfileSettings settings = new ProfileSettings();
            settings.GlobalPattern = info.GlobalPattern;
            settings.Pattern = info.Pattern;
            settings.Direction = info.Direction;
            settings.DirectionFlag = info.DirectionFlag;
            settings.Speed = info.Speed;
            List<ColorGroup> groups = new List<ColorGroup>();
            for (int iGroup = 0; iGroup < info.ColorGroups; iGroup++)
            {
                ColorGroup group = new ColorGroup();

                List<ColorLayer> layers = new List<ColorLayer>();
                for (int iLayer = 0; iLayer < info.ColorLayers; iLayer++)
                {
                    ColorLayer layer = new ColorLayer();
                    layer.Color = info.LEDColors[iLayer, iGroup];
                    layers.Add(layer);
                }

                group.ColorLayers = layers;
                groups.Add(group);
            }

            settings.ColorGroups = groups;

            // Entities is always set to a list, which is empty when the preset has no per-key
            // info. It is never null.
            List<EntityParams> entities = new List<EntityParams>();
            if (info.individualKeyInfo != null)
            {
                for (int i = 0; i < info.individualKeyInfo.Length; i++)
                {
                    entities.Add(LEDPresetInfoToProfileEntitiesParams(info.individualKeyInfo[i]));
                }
            }
            settings.Entities = entities;

            return settings;
        }

        /// <summary>
        /// Per-key version of the nested rebuild, using the key's own group and layer counts.
        /// </summary>
        EntityParams LEDPresetInfoToProfileEntitiesParams(LEDIndividualKeyInfo info)
        {
            EntityParams entities = new EntityParams();
            entities.EntityId = info.ButtonID;
            entities.Pattern = info.Pattern;
            entities.Speed = info.Speed;

            List<ColorGroup> groups = new List<ColorGroup>();

            for (int iGroup = 0; iGroup < info.ColorGroups; iGroup++)
            {
                ColorGroup group = new ColorGroup();

                List<ColorLayer> layers = new List<ColorLayer>();
                for (int iLayer = 0; iLayer < info.ColorLayers; iLayer++)
                {
                    ColorLayer layer = new ColorLayer();
                    layer.Color = info.LEDColors[iLayer, iGroup];
                    layers.Add(layer);
                }
                group.ColorLayers = layers;
                groups.Add(group);
            }

            entities.ColorGroups = groups;

            return entities;
        }

        /// <summary>
        /// Gets the device's profile manager from the shared pool, keeps it in a field and converts
        /// each profile's current settings. It also tracks the smallest user sub ID along the way.
        /// </summary>
        private void LoadLightingProfiles()
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);

            foreach (Profile p in profileManager.GetProfileList())
            {
                listLEDProfiles.Add(ProfileSettingsToLEDPresetInfo(p, ProfileSettings.ProfileSettingsType.CurrentSettings));

                // Sub IDs are parsed as numbers, so a non-numeric one makes Convert throw.
                if (p.Id == MalcolmUtil.String_UserCreatedProfileID && !string.IsNullOrEmpty(p.SubId))
                {
                    uint sid = Convert.ToUInt32(p.SubId);
                    // Example: starting at 255, user sub IDs 255, 250 and 252 give 254, then 249,
                    // and then no change, because 249 is not at least 252. A sub ID of 0 gives -1.
                    if (nSmallestSubID >= sid)
                    {
                        nSmallestSubID = (int)sid - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the device whether the LED pattern mode is global and calls the matching Enable
        /// method with false. If the query fails or hidCtrl is null, nothing changes.
        /// </summary>
        private void DecideGlobalOrIndividual()
        {
            if (hidCtrl != null)
            {
                bool bGlobalPatternMode = false;
                if (hidCtrl.GetIsLEDPatternModeGlobal(ref bGlobalPatternMode))
                {
                    Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternMode.ToString());
                    if (bGlobalPatternMode)
                    {
                        EnableGlobalPatterns(false);
                    }
                    else
                    {
                        EnableIndividualPatterns(false);
                    }
                }
            }
        }

        /// <summary>
        /// One switch for the whole page. Disabling also shows the four cover rectangles that lie
        /// over the interactive areas, and enabling hides them.
        /// </summary>
        void EnableAllControls(bool bEnable)
        {
            cbLEDONOFF.IsEnabled = bEnable;
            btnAddProfile.IsEnabled = bEnable;
            SoloPattern.IsEnabled = bEnable;
            WavePattern.IsEnabled = bEnable;
            PulsatePattern.IsEnabled = bEnable;
            RadioButton_Clockwise.IsEnabled = bEnable;
            RadioButton_AntiClockwise.IsEnabled = bEnable;
            SldAuroraSpeed.IsEnabled = bEnable;

            rectCoverLEDSettings.Visibility = (bEnable) ? Visibility.Collapsed : Visibility.Visible;
            rectCoverAddNewSection.Visibility = (bEnable) ? Visibility.Collapsed : Visibility.Visible;
            rectCoverProfileList.Visibility = (bEnable) ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMousePic.Visibility = (bEnable) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void ShowUpdateOrErrorMessage()
        {
            bool bNeedFWUpdate = false;
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                bNeedFWUpdate = true;
            }
        }

        /// <summary>
        /// Selects the list entry whose preset and sub preset IDs equal the device's current main
        /// and sub IDs. If the device query fails or no entry matches, the personal profile JSON is
        /// saved instead.
        /// </summary>
        public void UpdateProfileSelection()
        {
            Util.PrintDebug("****** UpdateProfileSelection");
            // The previous flag is kept so it can be restored at the end. A call made while
            // bUpdateUI was already set then leaves it set.
            bool bTempUpdateUI = bUpdateUI;
            bUpdateUI = true;//no event callback

            if (hidCtrl != null)
            {
                bool bFoundSelection = false;
                UInt32 nMainID = 0;
                UInt32 nSubID = 0;
                if(hidCtrl.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID))
                {
                    Util.PrintDebug("UpdateProfileSelection, nMainID = " + nMainID.ToString() + ", nSubID = " + nSubID.ToString());
                    for (int i = 0; i < listLEDProfiles.Count; i++)
                    {
                        // Entries with a missing ID cannot match and are skipped. A non-numeric ID
                        // would make Convert throw.
                        if (!string.IsNullOrEmpty(listLEDProfiles[i].PresetID) && !string.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                        {
                            UInt32 p = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                            UInt32 sp = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);

                            // Example: the device reports 3/0 and the entry at position 2 has IDs
                            // "3"/"0". The list box then selects index 2, the title shows that
                            // entry's translated name in upper case, and the search stops at this
                            // first match.
                            if (p == nMainID && sp == nSubID)
                            {
                                listBoxProfile.SelectedIndex = i;
                                bFoundSelection = true;
                                if (i >= listLEDProfiles.Count)
                                {
                                    break;
                                }
                                lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                                break;
                                
                            }
                        }
                    }
                }

                if (bFoundSelection == false)
                {
                    #region Save Personal JSON
                    SavingPersonalJson();
                    #endregion
                }
            }

            // Restores the caller's flag so later user-driven selection changes are handled
            // normally again.
            bUpdateUI = bTempUpdateUI;
        }
        #endregion
    }
}

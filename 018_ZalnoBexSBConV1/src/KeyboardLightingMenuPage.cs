/*
 * Builds a WPF keyboard lighting page that sets up its UI only when a HID control object is
 * supplied, then configures itself from the device name, the stored lighting profiles and the
 * keyboard's LED state. The constructor first gives every field a default. It returns before
 * InitializeComponent when there is no HID control. Otherwise it picks a keyboard layout,
 * registers callbacks with the HID control, loads and sorts the profiles, and disables the
 * controls when a firmware update is needed. The conversion methods translate between the JSON
 * profile model (color groups holding color layers, plus per-key entities) and LEDPresetInfo or
 * LEDIndividualKeyInfo, whose LEDColors arrays are indexed [layer, group].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Talrerio.Platform.HIDMgr;
using ZalnoBex.UI.Framework.Defaults;
using System.Windows.Threading;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// True only when the constructor received a non-null HID control, and it decides whether
        /// the constructor goes on to build the UI.
        /// </summary>
        public bool IsPageAvailable
        {
            get
            {
                return isPageAvailable;
            }
            set
            {
                if (value != isPageAvailable)
                {
                    isPageAvailable = value;
                }
            }
        }

        /// <summary>
        /// All field defaults are assigned before the HID check, so they hold values even when the
        /// page returns early. Everything after InitializeComponent touches XAML controls and
        /// therefore runs only when hidCtrlTemp is non-null.
        /// </summary>
        public KeyboardLightingMenuPage(Talrerio.Platform.Devices.Models.Device deviceTemp, HIDControl hidCtrlTemp)
        {
            bFirstLaunch = true;
            // Starts with no pattern direction chosen (IGNORE) and the direction flag set to use
            // the first color.
            activeDirection = CTHIDRpALibrary.CTLED_PatternDirection.LED_DIRECTION__IGNORE;
            activeDirectionFlag = CTHIDRpALibrary.CTLED_PatternDirectionFlag.LED_DIRECTION_FLAG__USE_FIRST_COLOR;

            // Seven matches the number of AButtonID7Group lists created below.
            NumColorGroup = 7;

            // Empty strings rather than null, so string operations on these fields before any
            // later assignment do not throw.
            CurrentImageJPGName = "";

            imp = new Image();
            profileRows = new Task();
            tak1 = new Task1();

            FactoryPresetsPath = "";
            UserPresetsPath = "";
            // Starts at 0xFF and is only lowered in LoadLightingProfiles, where it becomes one
            // less than a user-created profile's sub ID; for example, sub IDs 200 then 150 leave
            // it at 149.
            nSmallestSubID = 0xFF;

            // Each image field starts as a relative pack URI to the "off" button graphic of its
            // pattern inside this assembly's resources.
            ImageSolo = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
            ImageAurora = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
            ImageWave = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
            ImagePulsate = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
            ImageMood = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
            ImageCycle = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_cycle_off.png";

            CurrentProfileImage = "";

            strHWID = "";
            strLangPrefix = "";

            // Tag names for the lighting profile XML, fixed here at construction.
            strXMLHeader = "profile";
            strXMLInfo = "info";
            strXMLAvatar = "avatar";
            strXMLDeviceID = "device_id";
            strXMLProfileID = "profile_id";
            strXMLSubProfileID = "subprofile_id";
            strXMLProfileName = "profile_name";
            strXMLVersion = "version";
            strXMLSettings = "settings";
            strXMLPattern = "pattern";
            strXMLOnOff = "enable";
            strXMLGlobalPattern = "global_pattern";
            strXMLDirection = "direction";
            strXMLDirectionFlag = "directionflag";
            strXMLSpeed = "speed";
            strXMLSpeedPulsate = "speed_pulsate";
            strXMLSpeedBlink = "speed_blink";
            strXMLColorLayers = "ColorLayers";
            strXMLColorGroups = "ColorGroups";
            strXMLColor = "color";
            strXMLLayer = "layer";
            strXMLGroup = "group";
            strXMLColorA = "A";
            strXMLColorR = "R";
            strXMLColorG = "G";
            strXMLColorB = "B";
            strXMLIndivPattern = "individual_pattern";
            strXMLIndivColorLayers = "individual_ColorLayers";
            strXMLIndivColorGroups = "individual_ColorGroups";
            strXMLIndivColor = "individual_color";
            strXMLIndivKeyCount = "individual_key_count";
            strXMLIndivKey = "individual_key";
            strXMLIndivKeyID = "individual_key_id";
            strXMLIndivSpeed = "individual_speed";


            SelectedButtonIDList = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();

            randomNum = new Random();

            storyBoard_Cosmic = new Storyboard();

            // Seven lists here and twenty-one below all start empty; the count of twenty-one
            // matches the length of the storyBoardsWLRB array allocated further down.
            AButtonID7Group0 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group1 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group2 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group3 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group4 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group5 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID7Group6 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();

            AButtonID21Group0 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group1 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group2 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group3 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group4 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group5 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group6 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group7 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group8 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group9 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group10 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group11 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group12 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group13 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group14 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group15 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group16 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group17 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group18 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group19 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
            AButtonID21Group20 = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();

            // Bouncing starts in the left-to-right direction.
            bBouncingLeftToRight = true;
            timingBouncing = 35; //35ms

            // All seven colors use alpha 255, so each is fully opaque.
            colorBouncing0 = Color.FromArgb(255, 255, 0, 0);
            colorBouncing1 = Color.FromArgb(255, 255, 128, 0);
            colorBouncing2 = Color.FromArgb(255, 255, 255, 0);
            colorBouncing3 = Color.FromArgb(255, 0, 255, 0);
            colorBouncing4 = Color.FromArgb(255, 0, 0, 255);
            colorBouncing5 = Color.FromArgb(255, 255, 0, 255);
            colorBouncing6 = Color.FromArgb(255, 255, 255, 255);

            // The 21 slots stay null until the loop at the end of the constructor fills them, so
            // they are still null if the constructor takes the early return below.
            storyBoardsWLRB = new Storyboard[21];

            // A PropertyPath to SolidColorBrush.Color is the form Storyboard.SetTargetProperty
            // takes to animate a brush's color; it is built once here for reuse.
            ppSolidColurBrushProp = new PropertyPath(SolidColorBrush.ColorProperty);

            hidCtrl = hidCtrlTemp;
            device = deviceTemp;

            // A missing HID control leaves IsPageAvailable false, and the return below then skips
            // InitializeComponent, so none of the named XAML controls exist on such an instance.
            if (hidCtrl != null)
            {
                IsPageAvailable = true;
            }

            if (!IsPageAvailable)
            {
                return;
            }

            InitializeComponent();

            // The device name selects the hardware ID string, the USB product ID and the language
            // prefix. A name that matches none of the cases leaves strHWID and strLangPrefix empty
            // and leaves uPID unchanged.
            string strDeviceId = device.DeviceName;

            switch (strDeviceId)
            {
                // Each uPID value is the same number that appears after PID_ in that case's
                // strHWID string, so the two stay in step.
                case "Appo":
                    {
                        strHWID = "USB_VID_041E_PID_3126";
                        uPID = 0x3126;
                        strLangPrefix = "";
                        break;
                    }
                case "AppoGer":
                    {
                        strHWID = "USB_VID_041E_PID_3128";
                        uPID = 0x3128;
                        strLangPrefix = "DE_";
                        break;
                    }
                case "AppoNor":
                    {
                        strHWID = "USB_VID_041E_PID_3129";
                        uPID = 0x3129;
                        strLangPrefix = "ND_";
                        break;
                    }
            }


            // Exactly one layout is shown when uPID is one of the three product IDs. For any other
            // value all three are Hidden, which still reserves their layout space, unlike
            // Collapsed.
            EN_Keyboard.Visibility = uPID == 0x3126 ? Visibility.Visible : Visibility.Hidden;
            DE_Keyboard.Visibility = uPID == 0x3128 ? Visibility.Visible : Visibility.Hidden;
            ND_Keyboard.Visibility = uPID == 0x3129 ? Visibility.Visible : Visibility.Hidden;
            // The static speed slider gets the disable brush on its marker and empty value and
            // unit text.
            Brush brush = MalcolmUtil.GetResourceSolidColorBrush("CircularSliderDisableBrush");
            SldStaticSpeed.EllipseMarker.Fill = brush;
            df = new Default();
            // The solo color and the eight choose colors all start as the same opaque color,
            // parsed from one hex string.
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
            tasks = null;
            // tasks and keyZoneListBox come from the two helper objects created at the top of the
            // constructor, so those objects must exist before this point.
            tasks = profileRows.CreateTasks();
            keyZoneListBox = tak1.CreateTasks();
            // Registers four callbacks so the HID layer can push into this page per-key info,
            // profile selection, settings changes and a request to stop the keyboard simulation
            // timer.
            if (hidCtrl != null)
            {
                hidCtrl.SetCBFnKeyboardPerKeyInfo(CBKEYBOARD_PERKEYINFO);
                hidCtrl.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
                hidCtrl.SetCBFnLEDV2SettingsParamChange(OnSettingsParamChange);
                hidCtrl.SetCBFnStopKeyboardSimulateTimer(StopKeyboardSimulateTimer);
            }
            // Upper-cases whatever text the XAML assigned to the title label.
            lblLightingTitle.Content = lblLightingTitle.Content.ToString().ToUpper();
            // Slider limits are first set up for the static color pattern.
            GetSliderMinMaxStep(CTHIDRpALibrary.CTLED_Pattern.LED_PATTERN__STATIC_COLOR);

            bool bVal;
            bool bHWON = false;
            bVal = false;
            if (hidCtrl != null)
            {
                // The return value controls the checkbox's visibility and the ref output controls
                // its checked state. If the query throws, bHWON stays false, so the on/off
                // checkbox is collapsed.
                try
                {
                    bHWON = hidCtrl.GetIsKeyboardLEDOn(ref bVal);

                }
                catch (Exception) { }
            }
            cbLEDONOFF.Visibility = bHWON ? Visibility.Visible : Visibility.Collapsed;
            cbLEDONOFF.IsChecked = bVal;

            // Profiles go into a fresh list and are then sorted with ProfileIDComparisonFunction,
            // so the final order comes from that comparison and not from the profile manager.
            listLEDProfiles = new List<LEDPresetInfo>();
            LoadLightingProfiles();
            listLEDProfiles.Sort(ProfileIDComparisonFunction);

            // When firmware needs updating, EnableAllControls(false) disables the controls and
            // shows the cover rectangles.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                EnableAllControls(false);
            }

            // Gives each of the 21 slots its own Storyboard instance.
            for (int nIndex = 0; nIndex < storyBoardsWLRB.Length; nIndex++)
            {
                storyBoardsWLRB[nIndex] = new Storyboard();
            }
        }

        bool bFirstLaunch;
        CTHIDRpALibrary.CTLED_PatternDirection activeDirection;
        CTHIDRpALibrary.CTLED_PatternDirectionFlag activeDirectionFlag;

        uint NumColorGroup;

        string CurrentImageJPGName;

        Image imp;
        Task profileRows;
        Task1 tak1;

        public string FactoryPresetsPath;
        public string UserPresetsPath;

        int nSmallestSubID;

        string ImageSolo;
        string ImageAurora;
        string ImageWave;
        string ImagePulsate;
        string ImageMood;
        string ImageCycle;
        string CurrentProfileImage;

        string strHWID;
        string strLangPrefix;

        string strXMLHeader;
        string strXMLInfo;
        string strXMLAvatar;
        string strXMLDeviceID;
        string strXMLProfileID;
        string strXMLSubProfileID;
        string strXMLProfileName;
        string strXMLVersion;
        string strXMLSettings;
        string strXMLPattern;
        string strXMLOnOff;
        string strXMLGlobalPattern;
        string strXMLDirection;
        string strXMLDirectionFlag;
        string strXMLSpeed;
        string strXMLSpeedPulsate;
        string strXMLSpeedBlink;
        string strXMLColorLayers;
        string strXMLColorGroups;
        string strXMLColor;
        string strXMLLayer;
        string strXMLGroup;
        string strXMLColorA;
        string strXMLColorR;
        string strXMLColorG;
        string strXMLColorB;
        string strXMLIndivPattern;
        string strXMLIndivColorLayers;
        string strXMLIndivColorGroups;
        string strXMLIndivColor;
        string strXMLIndivKeyCount;
        string strXMLIndivKey;
        string strXMLIndivKeyID;
        string strXMLIndivSpeed;

        /// <summary>
        /// Converts one settings block of a JSON profile into a LEDPresetInfo. The group count
        /// comes from the list length, but the layer count comes from group 0 alone. The profile
        /// therefore needs at least one color group, and every group needs at least as many layers
        /// as group 0. For example, 2 groups of 3 layers give ColorGroups 2 and ColorLayers 3, and
        /// fill LEDColors[0..2, 0..1].
        /// </summary>
        private LEDPresetInfo ProfileSettingsToLEDPresetInfo(Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile profile, Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings.ProfileSettingsType type)
        {
            Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings settings = profile.GetProfileSettings(type);
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = settings.ColorGroups;
            LEDPresetInfo result = new LEDPresetInfo(1, 8);
            // System profiles become factory presets, and every other profile type becomes a user
            // preset.
            result.PresetType = (profile.Type == Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType.System) ? LEDPresetType.FactoryPreset : LEDPresetType.UserPreset;
            result.FileName = profile.FilePath;
            result.AvatarFileName = profile.Avatar;
            result.DisplayName = profile.Name;
            result.PresetID = profile.Id;
            result.SubPresetID = profile.SubId;
            // OnOff is always set to true here, whatever the profile holds.
            result.OnOff = true;

            result.GlobalPattern = settings.GlobalPattern;
            result.Pattern = settings.Pattern;
            result.Direction = settings.Direction;
            result.DirectionFlag = settings.DirectionFlag;
            result.Speed = settings.Speed;

            result.ColorGroups = (uint)colorGroups.Count;
            result.ColorLayers = (uint)colorGroups[0].ColorLayers.Count;
            for (int g = 0; g < (int)result.ColorGroups; g++)
            {
                for (int l = 0; l < (int)result.ColorLayers; l++)
                {
                    // LEDColors is indexed [layer, group], the reverse of the loop nesting order.
                    result.LEDColors[l, g] = colorGroups[g].ColorLayers[l].Color;
                }
            }

            // When Entities is null, the individual key count and info keep whatever the
            // LEDPresetInfo constructor set. An empty list sets the count to 0 and skips both
            // CreateIndividualKeyInfo and the loop.
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams> entities = settings.Entities;
            if (settings.Entities != null)
            {
                result.nNumIndividualKeys = Convert.ToUInt32(entities.Count);
                if (result.nNumIndividualKeys > 0)
                {
                    result.CreateIndividualKeyInfo((uint)entities.Count);
                }
                for (int i = 0; i < entities.Count; i++)
                {
                    result.individualKeyInfo[i] = ProfileEntityToLEDIndividualKeyInfo(entities[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a LEDIndividualKeyInfo for one key entity and sizes its color storage from group
        /// 0's layer count and the group count. Like the preset conversion, it needs at least one
        /// color group.
        /// </summary>
        private LEDIndividualKeyInfo ProfileEntityToLEDIndividualKeyInfo(Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams entityParams)
        {
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = entityParams.ColorGroups;
            LEDIndividualKeyInfo result = new LEDIndividualKeyInfo((uint)colorGroups[0].ColorLayers.Count, (uint)colorGroups.Count);
            result.ButtonID = entityParams.EntityId;
            result.Pattern = entityParams.Pattern;
            result.Speed = entityParams.Speed;

            result.ColorGroups = (uint)colorGroups.Count;
            result.ColorLayers = (uint)colorGroups[0].ColorLayers.Count;
            for (int g = 0; g < (int)result.ColorGroups; g++)
            {
                for (int l = 0; l < (int)result.ColorLayers; l++)
                {
                    result.LEDColors[l, g] = colorGroups[g].ColorLayers[l].Color;
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps a preset in a new JSON profile with a single settings entry. FilePath is not
        /// assigned here, while the reverse conversion reads it into FileName.
        /// </summary>
        Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile LEDPresetInfosToProfile(LEDPresetInfo internalInfo, Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType profileType)
        {
            Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile profile = new Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile();
            profile.Type = profileType;
            profile.Avatar = internalInfo.AvatarFileName;
            profile.Name = internalInfo.DisplayName;
            profile.Id = internalInfo.PresetID;
            profile.SubId = internalInfo.SubPresetID;
            profile.Settings = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings>();
            profile.Settings.Add(LEDPresetInfoToProfileSettings(internalInfo));
            return profile;
        }

        /// <summary>
        /// Reverse of ProfileSettingsToLEDPresetInfo: it emits ColorGroups groups, each with
        /// exactly ColorLayers layers read from LEDColors[layer, group], so every group comes out
        /// with the same layer count.
        /// </summary>
        Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings LEDPresetInfoToProfileSettings(LEDPresetInfo info)
        {
            Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings settings = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings();
            settings.GlobalPattern = info.GlobalPattern;
            settings.Pattern = info.Pattern;
            settings.Direction = info.Direction;
            settings.DirectionFlag = info.DirectionFlag;
            settings.Speed = info.Speed;
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup>();
            for (int g = 0; g < (int)info.ColorGroups; g++)
            {
                Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup group = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup();
                group.ColorLayers = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer>();
                for (int l = 0; l < (int)info.ColorLayers; l++)
                {
                    Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer layer = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer();
                    layer.Color = info.LEDColors[l, g];
                    group.ColorLayers.Add(layer);
                }
                colorGroups.Add(group);
            }
            settings.ColorGroups = colorGroups;
            // Entities is always a list, and it is empty rather than null when the preset has no
            // individual key info.
            settings.Entities = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams>();
            if (info.individualKeyInfo != null)
            {
                for (int i = 0; i < info.individualKeyInfo.Length; i++)
                {
                    settings.Entities.Add(LEDPresetInfoToProfileEntitiesParams(info.individualKeyInfo[i]));
                }
            }
            return settings;
        }

        /// <summary>
        /// Uses the same group-by-layer layout as the preset conversion, applied to one key's
        /// colors, pattern and speed.
        /// </summary>
        Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams LEDPresetInfoToProfileEntitiesParams(LEDIndividualKeyInfo info)
        {
            Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams entityParams = new Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams();
            entityParams.EntityId = info.ButtonID;
            entityParams.Pattern = info.Pattern;
            entityParams.Speed = info.Speed;
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup>();
            for (int g = 0; g < (int)info.ColorGroups; g++)
            {
                Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup group = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup();
                group.ColorLayers = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer>();
                for (int l = 0; l < (int)info.ColorLayers; l++)
                {
                    Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer layer = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer();
                    layer.Color = info.LEDColors[l, g];
                    group.ColorLayers.Add(layer);
                }
                colorGroups.Add(group);
            }
            entityParams.ColorGroups = colorGroups;
            return entityParams;
        }

        /// <summary>
        /// Fetches this device's profile manager from the shared pool and keeps it in
        /// profileManager. It converts each profile's Normal settings into listLEDProfiles and
        /// lowers nSmallestSubID from the sub IDs of user-created profiles.
        /// </summary>
        private void LoadLightingProfiles()
        {
            profileManager = Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileManagerPool.Instance.GetProfileManager(device);
            List<Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile> profiles = profileManager.GetProfileList();
            foreach (var profile in profiles)
            {
                // Only the Normal settings type is read, and no other settings type of a profile
                // is converted here.
                listLEDProfiles.Add(ProfileSettingsToLEDPresetInfo(profile, Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings.ProfileSettingsType.Normal));
                if (profile.Id == MalcolmUtil.String_UserCreatedProfileID &&
                    !string.IsNullOrEmpty(profile.SubId))
                {
                    // A SubId that is not an unsigned base-10 number makes Convert.ToUInt32 throw,
                    // and nothing in this method catches it.
                    uint subID = Convert.ToUInt32(profile.SubId);
                    // The int and uint operands are compared as long. A sub ID of 0 therefore
                    // drives the field to -1, after which no sub ID passes this test. With the
                    // start value 255, a sub ID of 300 leaves the field unchanged.
                    if (nSmallestSubID >= subID)
                    {
                        nSmallestSubID = (int)subID - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the page's interactive controls on or off together. The cover rectangles go the
        /// opposite way: Visible when disabling and Collapsed when enabling.
        /// </summary>
        void EnableAllControls(bool bEnable)
        {
            cbLEDONOFF.IsEnabled = bEnable;
            btnAddProfile.IsEnabled = bEnable;
            IndivSoloPattern.IsEnabled = bEnable;
            IndivPulsatePattern.IsEnabled = bEnable;
            IndivFollowGlobalPattern.IsEnabled = bEnable;
            SoloPattern.IsEnabled = bEnable;
            WavePattern.IsEnabled = bEnable;
            PulsatePattern.IsEnabled = bEnable;
            CyclePattern.IsEnabled = bEnable;
            RadioButton_LoopLeft.IsEnabled = bEnable;
            RadioButton_LoopRight.IsEnabled = bEnable;
            RadioButton_LoopUp.IsEnabled = bEnable;
            RadioButton_LoopDown.IsEnabled = bEnable;
            RadioButton_Clockwise.IsEnabled = bEnable;
            RadioButton_AntiClockwise.IsEnabled = bEnable;
            SldAuroraSpeed.IsEnabled = bEnable;
            rectCoverMultiband.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandSL1.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverKBProfileList.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandSL3.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandSL4.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandkey1.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandkey2.Visibility = bEnable ? Visibility.Collapsed : Visibility.Visible;
        }

        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> SelectedButtonIDList;

        // Aurora
        Random randomNum;
        Storyboard storyBoard_Cosmic;
        #region AButtonID
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group0;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group1;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group2;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group3;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group4;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group5;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID7Group6;

        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group0;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group1;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group2;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group3;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group4;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group5;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group6;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group7;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group8;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group9;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group10;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group11;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group12;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group13;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group14;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group15;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group16;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group17;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group18;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group19;
        List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonID21Group20;
        #endregion
        // Wave Left To Right & Bouncing
        bool bBouncingLeftToRight;
        int timingBouncing;
        Color colorBouncing0;
        Color colorBouncing1;
        Color colorBouncing2;
        Color colorBouncing3;
        Color colorBouncing4;
        Color colorBouncing5;
        Color colorBouncing6;

        // Wave Left To Right & Bouncing & Loop Left Right Up Down
        Storyboard[] storyBoardsWLRB;

        public PropertyPath ppSolidColurBrushProp;
    }

}

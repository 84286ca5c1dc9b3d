/*
 * Drives a lighting page for a device with two LED zones, the card's own five LEDs and an external
 * strip whose length the user types in, each reached through its own HIDControl. The constructor
 * opens both controllers, loads saved profiles into two index-aligned lists (one internal and one
 * external preset per profile) and reads the live device state into bound properties; the
 * controllers also call UpdateProfileSelection back through a registered callback. User actions
 * arrive through EffectValueAction, the on/off methods and the SelectedLEDProfile setter. These
 * write to the controller picked by CurrentLEDDevice and then snapshot the device into the
 * Personal slot (main ID 126, sub ID 63). The bUpdateUI flag is raised around every state read,
 * and restored to its prior value afterwards, so that property changes echoed back through bound
 * commands are ignored.
 */
namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using CTHIDRpALibrary;
    using log4net;
    using GalaSoft.MvvmLight;

    using Talrerio.Platform.Devices;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Devices.Selections;
    using Talrerio.Platform.Devices.Units;
    using Talrerio.Platform.Profiles.Lighting.JsonOnly;
    using Talrerio.Platform.Storage;
    using Talrerio.Platform.Analytics;
    using ZalnoBex.UI.Framework.Utils;
    using ZalnoBex.UI.Framework.ViewModels;
    using ZalnoBex.UI.Framework.Utils.Lighting;
    using ZalnoBex.UI.Framework.UserControls;

    using Talrerio.SBConnect2.AE9.Library;

    using System.Threading.Tasks;

    /// <summary>
    /// Many members use hidCtrl_Internal and hidCtrl_External without a null check, so they may run
    /// only while both controllers are open. CloseLighting, DisconnectOpenedControllers and
    /// ChangeNumberofExternalLED are the places that set them back to null, and IsPageAvailable is
    /// cleared whenever opening fails.
    /// </summary>
    public class LEDLightingViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static char[] InvalidNameChars = { '<', '>' };
        public static int MaxGeneralProfileChars = 256;
        /// <summary>
        /// Set by each change that EffectValueAction or ChangeNumberofExternalLED pushes to the
        /// device. SavePersonalProfileIfNecessary saves only while it is true, and SavePersonal and
        /// the SelectedLEDProfile setter clear it again.
        /// </summary>
        private bool bNeedToSavePersonal = false;
        /// <summary>
        /// Guard that is true while code is loading device state into bound properties.
        /// EffectValueAction returns at once while it is set, so the command callbacks raised by
        /// those property changes do not write the same values straight back to the device. Methods
        /// save the old value and restore it instead of clearing it, so a nested call never drops
        /// an outer caller's guard.
        /// </summary>
        private bool bUpdateUI;
        protected bool bSavePersonal;

        /// <summary>
        /// Replaced with a new instance on every LoadLightingProfiles call, so it is null until the
        /// constructor's first load has run.
        /// </summary>
        protected ProfileManager LEDprofileManager;
        private LEDPresetInfo selectedLEDProfile;
        protected IAggregatedFeatureAsync lightingFeature;

        public delegate void LightingOnOffDelegate();
        public delegate void LightingProfileChangedDelegate();

        /// <summary>
        /// LightingProfileChangedHandler fires at the end of every UpdateProfileSelection run,
        /// including runs started by the controller callback; LightOnOffChangedHandler fires from
        /// GetLEDOnOFF_Draven after the on/off properties are refreshed.
        /// </summary>
        public event LightingProfileChangedDelegate LightingProfileChangedHandler;
        public event LightingOnOffDelegate LightOnOffChangedHandler;

        /// <summary>
        /// ProfileList is a new copy of listLEDProfiles made on each load. listLEDProfiles and
        /// listExternalLEDProfiles hold the internal and external halves of the same profile at the
        /// same index; DeleteProfile, SavePersonal, SaveLightingProfileDraven and
        /// UpdateProfileSelection all depend on that alignment.
        /// </summary>
        public ObservableCollection<LEDPresetInfo> ProfileList { get; set; }
        public List<LEDPresetInfo> listLEDProfiles { get; set; }
        public List<LEDPresetInfo> listExternalLEDProfiles { get; set; }
        public List<LEDPresetInfo> LEDComboProfiles { get; set; }

        /// <summary>
        /// Vendor ID written into the product info that Connect_HID hands to HIDControl.
        /// </summary>
        public const UInt32 VID_PCIE_TALRERIO = 0x1102;
        public const UInt32 Draven = 0x00000051;

        /// <summary>
        /// HIDControl
        /// </summary>
        HIDControl hidCtrl_Internal = null;
        /// <summary>
        /// Each field is null whenever its controller is closed or failed to open. CloseLighting
        /// and DisconnectOpenedControllers reset both to null, and OnSelectedEndpointsChanged
        /// treats both being null as the signal to reconnect.
        /// </summary>
        HIDControl hidCtrl_External = null;

        public Boolean IsSingleColor { get; set; }
        public Boolean IsColorAvailable { get; set; }
        public Boolean IsDirectionAvailable { get; set; }
        /// <summary>
        /// LedInfoFlag_Internal has no initializer or assignment, so the internal controller is
        /// opened with flag 0 while the external one uses 0x101. TotalNumLeds_External (10) is also
        /// the floor that CalculateNumberOfLEDsForExternal falls back to.
        /// </summary>
        uint LedInfoFlag_Internal;
        uint TotalNumLeds_Internal = 0x00000005;
        uint LedInfoFlag_External = 0x00000101;
        uint TotalNumLeds_External = 0x0000000A;

        // For Saving Profile, ID 127.0
        public string String_UserCreatedProfileID = "127";
        /// <summary>
        /// Main ID given to user-created profiles; String_UserCreatedProfileID is the same value as
        /// text, for comparing with the PresetID strings in the lists.
        /// </summary>
        public uint Uint_UserCreatedProfileID = 127;
        /// <summary>
        /// Sentinel returned by FindSuitableSubIDAfterAddingAndDeletingMax when no sub ID is free.
        /// It is above the highest sub ID (63), so it cannot be taken for a real one, and
        /// AddNewProfile skips saving when it sees it.
        /// </summary>
        public uint Insufficient_Storage = 0x00000101;
        uint NumColorGroup = 7;

        private CTLED_Pattern isChoosePattern;

        // To Check which Pattern is Active by the user
        public CTLED_Pattern IsChoosePattern
        {
            get
            {
                // Reading the pattern also rebuilds SelectedMotionColorName as the localized
                // colour label followed by the motion title in brackets, so every read raises a
                // change notification for that label.
                string strColor = GetResourceString("StrColor");
                string strLedColor = "";
                // Groups Pattern
                LightingPatternOldViewModel condition = AvailableMotions.FirstOrDefault(e => e.Type.Equals(isChoosePattern) && e.ColorGroups.Equals(IsColorGroups));
                // SOLO appears twice in AvailableMotions, so the lookup matches the colour group
                // count too. SOLO with IsColorGroups 1 gives the resStrSolo title, and with 9 it
                // gives resStrLEDMotionMood. When nothing matches, the title is empty and the
                // label ends in " ()".
                if (condition != null)
                {
                    strLedColor = GetResourceString(condition.TitleResId);
                }

                SelectedMotionColorName = strColor + " (" + strLedColor + ")";
                RaisePropertyChanged(() => SelectedMotionColorName);

                return isChoosePattern;
            }
            set
            {
                // The field is stored first because the lookup below reads it; the label is then
                // refreshed the same way as in the getter.
                isChoosePattern = value;

                string strLedColor = "";
                string strColor = GetResourceString("StrColor");
                // Groups Pattern
                LightingPatternOldViewModel condition = AvailableMotions.FirstOrDefault(e => e.Type.Equals(isChoosePattern) && e.ColorGroups.Equals(IsColorGroups));
                if (condition != null)
                {
                    strLedColor = GetResourceString(condition.TitleResId);
                }

                SelectedMotionColorName = strColor + " (" + strLedColor + ")";
                RaisePropertyChanged(() => SelectedMotionColorName);

                RaisePropertyChanged(() => IsChoosePattern);
            }
        }

        private bool isEnabledInternal;
        private bool isEnabledExternal;

        // To check which Internal check-box is Checked
        public bool IsEnabledInternal
        {
            get
            {
                return isEnabledInternal;
            }
            set
            {
                isEnabledInternal = value;
                RaisePropertyChanged(() => IsEnabledInternal);
            }
        }

        // To check which External check-box is Checked
        public bool IsEnabledExternal
        {
            get
            {
                return isEnabledExternal;
            }
            set
            {
                isEnabledExternal = value;
                RaisePropertyChanged(() => IsEnabledExternal);
            }
        }
        /// <summary>
        /// Highest sub ID a profile may use. The Personal slot sits on it under main ID 126, and
        /// new user profiles are given sub IDs below it.
        /// </summary>
        const uint nMaxSubID = 63;
        /// <summary>
        /// Lowest sub ID seen among user-created profiles (main ID 127), starting at 63.
        /// LoadLightingProfiles only lowers it and AddNewProfile decrements it before use, so new
        /// profiles are numbered downward: with no user profiles, the first one gets 62 and the
        /// next 61.
        /// </summary>
        uint nSmallestSubID = nMaxSubID;

        string _ProfileName;
        public string ProfileName
        {
            get
            {
                return _ProfileName;
            }
            set
            {
                _ProfileName = value;
                RaisePropertyChanged(() => ProfileName);
            }
        }


        /// <summary>
        /// The commands are created only in the constructor's device branch, so with a null device
        /// they all stay null.
        /// </summary>
        public RelayCommand AddColorSwatchCommand { get; set; }
        public RelayCommand RemoveColorSwatchCommand { get; set; }
        public RelayCommand FocusGridCommand { get; set; }
        public RelayCommand SelectProfileCommand { get; private set; }
        public RelayCommand LostFocusCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<KeyEventArgs> EnterKeyDown { get; set; }
        public RelayCommand ClickToToggleCommand { get; set; }
        public virtual RelayCommand EffectValueCommand { get; set; }
        public virtual RelayCommand AddNewProfileCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand ProfileMoreButtonCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<MouseButtonEventArgs> ColorCommand { get; set; }


        /// <summary>
        /// Master switch state, true while at least one side is on. The SelectedLEDProfile setter
        /// and EffectValueAction re-read it from the device and write nothing while it is false.
        /// </summary>
        bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        bool isColorPickerShow;
        public bool IsColorPickerShow
        {
            get { return isColorPickerShow; }
            set
            {
                isColorPickerShow = value;
                RaisePropertyChanged(() => IsColorPickerShow);
            }
        }

        protected bool isSpeedAvailable;
        public bool IsSpeedAvailable
        {
            get
            {
                return isSpeedAvailable;
            }
            set
            {
                isSpeedAvailable = value;
                RaisePropertyChanged(() => IsSpeedAvailable);
            }
        }
        /// <summary>
        /// Text of the external LED count box, and the only store of the strip length between
        /// saves. Many places parse it with UInt32.Parse, which throws on non-numeric text. For
        /// that reason TextEnterKeyDown and text_LostFocus put the saved count back when the typed
        /// text does not parse.
        /// </summary>
        string checkTextBox;

        // Count for External devices
        public string CheckTextBox
        {
            get
            {
                return checkTextBox;
            }
            set
            {
                if (checkTextBox != value)
                {
                    checkTextBox = value;
                    RaisePropertyChanged(() => CheckTextBox);
                }
            }
        }

        string selectedProfileName;
        public string SelectedProfileName
        {
            get { return selectedProfileName; }
            set
            {
                selectedProfileName = value;
                RaisePropertyChanged(() => SelectedProfileName);
            }
        }

        string selectedMotionColorName;
        public string SelectedMotionColorName
        {
            get { return selectedMotionColorName; }
            set
            {
                selectedMotionColorName = value;
                RaisePropertyChanged(() => SelectedMotionColorName);
            }
        }

        /// <summary>
        /// A value of -1 means no colour section is selected. Both accessors keep IsColorPickerShow
        /// in step with it: the picker shows for any index of 0 or more and hides for -1.
        /// </summary>
        public int SelectedLEDColor
        {
            get 
            {
                if (selectedLEDColor > -1)
                {
                    isColorPickerShow = true;
                    RaisePropertyChanged(() => IsColorPickerShow);
                }
                else
                {
                    isColorPickerShow = false;
                    RaisePropertyChanged(() => IsColorPickerShow);
                }
                return selectedLEDColor; 
            }
            set
            {
                // An unchanged index is ignored, so assigning the same value raises no
                // notifications.
                if (value != selectedLEDColor)
                {
                    selectedLEDColor = value;

                    if (selectedLEDColor > -1)
                    {
                        isColorPickerShow = true;
                        RaisePropertyChanged(() => IsColorPickerShow);
                    }
                    else
                    {
                        isColorPickerShow = false;
                        RaisePropertyChanged(() => IsColorPickerShow);
                    }
                    RaisePropertyChanged(() => SelectedLEDColor);
                }
            }
        }
        int selectedLEDColor;

        /// <summary>
        /// Chooses which controller is used by GetValueFromHID, EffectValueAction, the
        /// SelectedLEDProfile getter and the colour section code. It has no initializer, so it
        /// starts at the enum's default value.
        /// </summary>
        public LEDDevice CurrentLEDDevice { get; set; }
        public LEDSpeed CurrentLEDSpeed { get; set; }

        /// <summary>
        /// These are auto-properties without change notification, so every place that assigns them
        /// raises the changes itself.
        /// </summary>
        public CTLED_PatternDirection IsChooseDirection { get; set; }
        public CTLED_PatternDirectionFlag IsChooseDirectionFlag { get; set; }
        public bool IsGlobalPattern { get; set; }

        /// <summary>
        /// Only 1 or 9 are ever assigned here: 1 marks the single-colour SOLO motion and 9 marks
        /// every other case, matching the ColorGroups values in AvailableMotions.
        /// </summary>
        public uint IsColorGroups { get; set; }

        /// <summary>
        /// Each entry pairs a pattern with a colour group count, so SOLO appears twice: once with 1
        /// group and the solo title, and once with 9 groups and the mood title. Motion and the
        /// IsChoosePattern label look entries up by both fields together.
        /// </summary>
        public LightingPatternOldViewModel[] AvailableMotions { get; } = new LightingPatternOldViewModel[]
        {
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_SOLO, ColorGroups = 1, TitleResId = "resStrSolo"},
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_AURORA, ColorGroups = 9, TitleResId = "resStrLEDMotionAurora"},
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_SOLO, ColorGroups = 9, TitleResId = "resStrLEDMotionMood"},
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_CYCLE, ColorGroups = 9, TitleResId = "resStrCycle"},
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_WAVE, ColorGroups = 9, TitleResId = "resStrLEDMotionWave"},
                new LightingPatternOldViewModel() {Type = CTLED_Pattern.LED_PATTERN_PULSE, ColorGroups = 9, TitleResId = "resStrLEDMotionPulsate"}
        };

        /// <summary>
        /// Wave directions. EffectValueAction applies the first entry when a wave is chosen while
        /// no valid direction is set, and AE5Direction finds the entry that matches both the
        /// direction and its flag.
        /// </summary>
        public LightingDirectionOldViewModel[] AvailableDirections { get; } = new LightingDirectionOldViewModel[]
        {
                new LightingDirectionOldViewModel() {DType = CTLED_PatternDirection.RBOW_SHIFT_SPECTRUM, DFlag = CTLED_PatternDirectionFlag.RBOW_FLAG_SPECTRUM_NONE, TitleResId = "resStrRight"},
                new LightingDirectionOldViewModel() {DType = CTLED_PatternDirection.RBOW_SHIFT_NONE, DFlag = CTLED_PatternDirectionFlag.RBOW_FLAG_SPECTRUM_NONE, TitleResId = "resStrLeft"},
                new LightingDirectionOldViewModel() {DType = CTLED_PatternDirection.RBOW_SHIFT_NONE, DFlag = CTLED_PatternDirectionFlag.RBOW_FLAG_SPECTRUM_REVERSE, TitleResId = "resStrBounce"}
        };

        /// <summary>
        /// InitalizeColorSections uses the integer value of CurrentColorSectionCount as the number
        /// of sections it builds. The integer value of CurrentColorPredefinedCount is the cap on
        /// saved swatches, which the constructor lowers to Four for one device name.
        /// </summary>
        public EColorSectionCount CurrentColorSectionCount { get; set; } = EColorSectionCount.One;
        public EColorPredefinedCount CurrentColorPredefinedCount { get; set; } = EColorPredefinedCount.Seven;

        /// <summary>
        /// Starts from an application resource colour, or green when that resource is missing.
        /// </summary>
        Color selectedColor = Utility.GetResource<Color>("resTalrerioLogoColor", Colors.Green);

        public bool CanAddColor { get; set; } = true;

        /// <summary>
        /// Of these, only MIN_BPM is read in this class, as the count (10) the constructor writes
        /// when no external LED count was saved.
        /// </summary>
        private const uint MIN_BPM = 10;
        private const uint MID_BPM = 125;
        private const uint MAX_BPM = 240;

        protected List<LEDDevice> listLEDDevice;
        protected List<LEDSpeed> listSpeed;

        /// <summary>
        /// Makes EffectValueAction ignore the first Color it receives after construction, as the
        /// existing note in that branch describes.
        /// </summary>
        private bool bFirstLaunch = true;
        /// <summary>
        /// Set once UpdateProfileSelection first matches the internal profile. The Personal slot is
        /// therefore mirrored to the external controller in that method on the first match only.
        /// </summary>
        private bool setProfile = false;
        /// <summary>
        /// Last on/off state read from each controller; GetIsKeyboardLEDOn writes them by
        /// reference.
        /// </summary>
        private bool Onof_Internal;
        private bool Onof_External;
        protected bool isSpeedChanged;
        protected LEDSpeed speed = LEDSpeed.Slowest;

        /// <summary>
        /// CustomColors holds the user's saved swatches. ColorSections holds the colours shown for
        /// the current pattern and is rebuilt from the device by InitalizeColorSections.
        /// </summary>
        public ObservableCollection<ColorSwatch> CustomColors { get; set; }
        public ObservableCollection<ColorSectionViewModel> ColorSections { get; set; }

        /// <summary>
        /// Connects one controller for the card's own LEDs and one for the external strip. The page
        /// is marked unavailable, and setup stops, when either fails to open. Profiles are loaded before
        /// the first device read because UpdateProfileSelection matches against them.
        /// </summary>
        public LEDLightingViewModel(Device device) : base(device)
        {
            this.device = device;
            listLEDDevice = new List<LEDDevice>();
            listSpeed = new List<LEDSpeed>();

            // With a null device nothing else runs: no controllers, commands, collections or
            // profile lists are created.
            if (device != null)
            {
                // For this one device name the swatch cap drops to Four.
                if (device.DeviceName == "G6")
                {
                    CurrentColorPredefinedCount = EColorPredefinedCount.Four;
                }

                // Loads the external LED count saved for this device name. A saved 0 is replaced
                // by MIN_BPM (10) and written back, so the external controller is not opened with
                // zero LEDs here.
                CheckTextBox = LoadLastSavedExternalLEDCount(device.DeviceName).ToString();
                if (UInt32.Parse(CheckTextBox) == 0)
                {
                    CheckTextBox = MIN_BPM.ToString();
                    SaveExternalLEDCount(device.DeviceName, UInt32.Parse(CheckTextBox));
                }
                RaisePropertyChanged(() => CheckTextBox);

                if (hidCtrl_Internal == null)
                {
                    hidCtrl_Internal = Connect_HID(LedInfoFlag_Internal, TotalNumLeds_Internal);
                }
                if (hidCtrl_External == null)
                {
                    // The strip length is passed when the controller is opened, which is why
                    // ChangeNumberofExternalLED reopens the external controller whenever the count
                    // changes.
                    hidCtrl_External = Connect_HID(LedInfoFlag_External, UInt32.Parse(CheckTextBox));
                }

                if (hidCtrl_Internal != null && hidCtrl_External != null)
                {
                    IsPageAvailable = true;
                }
                else
                {
                    IsPageAvailable = false;
                    DisconnectOpenedControllers();
                    return;
                }

                if (hidCtrl_Internal != null)
                {
                    // UpdateProfileSelection is registered as a callback with each controller;
                    // CloseLighting and ChangeNumberofExternalLED unregister it before
                    // disconnecting.
                    hidCtrl_Internal.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
                    hidCtrl_External.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
                    listLEDDevice.Add(LEDDevice.Internal);
                    listLEDDevice.Add(LEDDevice.External);
                }

                listSpeed.Add(LEDSpeed.Slowest);
                listSpeed.Add(LEDSpeed.Slower);
                listSpeed.Add(LEDSpeed.Slow);
                listSpeed.Add(LEDSpeed.Normal);
                listSpeed.Add(LEDSpeed.Fast);
                listSpeed.Add(LEDSpeed.Faster);
                listSpeed.Add(LEDSpeed.Fastest);

                // Speed stays hidden until UpdateControlsVisibility sees a pattern other than
                // SOLO.
                IsSpeedAvailable = false;

                AddNewProfileCommand = new RelayCommand(AddNewProfile);
                FocusGridCommand = new RelayCommand(MouseDown);
                ClickToToggleCommand = new RelayCommand(ExecuteLEdOnOf);
                EffectValueCommand = new RelayCommand(EffectValueAction);
                LostFocusCommand = new RelayCommand(text_LostFocus);
                // These two use the MvvmLight command type with keepTargetAlive set to false, so
                // they keep only a weak reference to their target methods.
                ProfileMoreButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ProfileMoreButton, false);
                EnterKeyDown = new GalaSoft.MvvmLight.Command.RelayCommand<KeyEventArgs>(TextEnterKeyDown, false);
                AddColorSwatchCommand = new RelayCommand(AddColorSwatch);
                RemoveColorSwatchCommand = new RelayCommand(RemoveColorSwatch);

                // Both collections must exist before RestoreColorSwatches and the first device
                // read, because those add to them.
                CustomColors = new ObservableCollection<ColorSwatch>();
                ColorSections = new ObservableCollection<ColorSectionViewModel>();
                RestoreColorSwatches();

                listLEDProfiles = new List<LEDPresetInfo>();
                listExternalLEDProfiles = new List<LEDPresetInfo>();
                // LoadLightingProfiles also creates LEDprofileManager, so the event subscription
                // below must come after it.
                LoadLightingProfiles();

                // The guard is raised by hand around the first read so that bound commands fired
                // by the newly loaded values do nothing.
                bUpdateUI = true;
                InitializeHIDControls();
                bUpdateUI = false;

                LEDprofileManager.ProfileListChangedHandler += ProfileListChangedHandler;
                // Closing the application runs CloseLighting, which saves the LED count and
                // releases both controllers.
                Application.Current.Exit += (sender, args) => OnAppShuttingDown(sender, args);
            }
        }

        private void InitializeHIDControls()
        {
            // Runs profile matching, then on/off state, then pattern, speed and colours. All three
            // dereference both controllers, so callers open them first; the profile match may save
            // the current state as Personal before the rest is read.
            UpdateProfileSelection();
            CheckingOnOFFForBothLED();
            GetValueFromHID();
        }

        private void ProfileMoreButton()
        {
            // The menu is built fresh on each click. Only a custom profile gets a Delete item, so
            // a factory profile shows an empty menu.
            LEDPresetInfo selectedProfile = SelectedLEDProfile;
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu", null);

            if (selectedProfile.PresetType.Equals(LEDPresetType.PresetTypeCustom))
            {
                MenuItem deleteItem = new MenuItem();
                deleteItem.Header = Utility.GetLocalizedValue<string>("resStrDelete");
                deleteItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem", null);
                deleteItem.Click += (sender, e) => DeleteProfile(sender, e);
                contextMenu.Items.Add(deleteItem);
            }

            contextMenu.IsOpen = true;
        }

        private void DeleteProfile(object sender, RoutedEventArgs e)
        {
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resDeletProfileWarning"),
                Utility.GetLocalizedValue<string>("resStrDelete"), Utility.GetLocalizedValue<string>("resStrDelete"),
                MessageBoxButton.OKCancel, null, false) == MessageBoxResult.Cancel)
            {
                return;
            }

            // Confirmation has passed at this point. The profile is removed by name, using the IDs
            // of the first custom entry with that name, and the list is then reloaded from the
            // manager under the guard.
            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;
            string profileName = SelectedLEDProfile.DisplayName;
            DeleteProfile(profileName, UInt32.Parse(GetProfileMainID(profileName, LEDPresetType.PresetTypeCustom)),
                UInt32.Parse(GetProfileSubID(profileName, LEDPresetType.PresetTypeCustom)));
            RefreshProfileList();
            bUpdateUI = savedUpdateUI;
        }

        private string GetProfileMainID(string AProfileName, LEDPresetType APresetType)
        {
            // Returns the PresetID of the first entry whose name matches ignoring case and whose
            // type matches, or an empty string when none does. GetProfileSubID below does the same
            // for SubPresetID.
            string StrOut = "";
            for (int i = 0; i < listLEDProfiles.Count; i++)
            {
                if (string.Equals(listLEDProfiles[i].DisplayName, AProfileName, StringComparison.OrdinalIgnoreCase) &&
                    listLEDProfiles[i].PresetType == APresetType)
                {
                    StrOut = listLEDProfiles[i].PresetID;
                    break;
                }
            }
            return StrOut;
        }

        private string GetProfileSubID(string AProfileName, LEDPresetType APresetType)
        {
            string StrOut = "";
            for (int i = 0; i < listLEDProfiles.Count; i++)
            {
                if (string.Equals(listLEDProfiles[i].DisplayName, AProfileName, StringComparison.OrdinalIgnoreCase) &&
                    listLEDProfiles[i].PresetType == APresetType)
                {
                    StrOut = listLEDProfiles[i].SubPresetID;
                    break;
                }
            }
            return StrOut;
        }

        private void SetInternalLEDPattern(CTLED_Pattern pattern, uint IsColorgroup, CTLED_PatternDirection direction, CTLED_PatternDirectionFlag Flagdirection)
        {
            // The controller's global mode is set from the pattern before the pattern is written.
            // Aurora, Wave, Cycle and one-group SOLO are global; Pulse and multi-group SOLO are
            // per-group; any other pattern keeps the current mode.
            if (pattern == CTLED_Pattern.LED_PATTERN_AURORA)
            {
                hidCtrl_Internal.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_WAVE)
            {
                hidCtrl_Internal.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_PULSE)
            {
                hidCtrl_Internal.bGlobalPatternMode = false;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_CYCLE)
            {
                hidCtrl_Internal.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorgroup == 1)
            {
                hidCtrl_Internal.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorgroup > 1)
            {
                hidCtrl_Internal.bGlobalPatternMode = false;
            }

            bool mGroup = true;
            bool isGroup = true;
            bool valueFromUi = true;
            // Group flags are true here, while the direction path in EffectValueAction passes
            // false for both. The speed argument is 0, so this call changes the pattern but not
            // the chosen speed step.
            hidCtrl_Internal.SetPatternAllKey_Draven(false, pattern, isGroup, Flagdirection, mGroup, direction, true, 0, valueFromUi);
        }

        private void SetExternalLEDPattern(CTLED_Pattern pattern, uint IsColorgroup, CTLED_PatternDirection direction, CTLED_PatternDirectionFlag Flagdirection)
        {
            // Same mode rules as SetInternalLEDPattern, applied to the external controller.
            if (pattern == CTLED_Pattern.LED_PATTERN_AURORA)
            {
                hidCtrl_External.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_WAVE)
            {
                hidCtrl_External.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_PULSE)
            {
                hidCtrl_External.bGlobalPatternMode = false;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_CYCLE)
            {
                hidCtrl_External.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorgroup == 1)
            {
                hidCtrl_External.bGlobalPatternMode = true;
            }
            if (pattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorgroup > 1)
            {
                hidCtrl_External.bGlobalPatternMode = false;
            }

            bool mGroup = true;
            bool isGroup = true;
            bool valueFromUi = true;
            hidCtrl_External.SetPatternAllKey_Draven(false, pattern, isGroup, Flagdirection, mGroup, direction, true, 0, valueFromUi);
        }

        /// <summary>
        /// Releases the controllers once the device has no endpoints, and reopens them when
        /// endpoints return. Availability then follows whether endpoints remain and both
        /// controllers are open.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            if (deviceEvent.EventType == DeviceEventType.SelectedEndpointsChanged)
            {
                Logger.Debug("LEDLightingViewModel OnSelectedEndpointsChanged start");
                // With no endpoints, CloseLighting saves the LED count and releases both
                // controllers, leaving both fields null for a later reconnect.
                if (deviceEvent.Device.DeviceEndpoints.Count == 0)
                {
                    CloseLighting();
                }
                else if (hidCtrl_Internal == null && hidCtrl_External == null && ColorSections != null)
                {
                    // The first read rebuilds ColorSections, so it runs on the UI thread like the
                    // constructor's.
                    Application.Current.Dispatcher.Invoke(ReconnectLighting);
                }
                // Recomputed after either branch, so a failed reconnect or a close leaves the page
                // unavailable.
                IsPageAvailable = device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0
                    && hidCtrl_Internal != null && hidCtrl_External != null;
                Logger.Debug("LEDLightingViewModel OnSelectedEndpointsChanged done");
            }
        }

        private void ReconnectLighting()
        {
            // Uses the count currently in the text box for the strip. If either side fails, the
            // one that opened is closed again so that both fields are null, and the next endpoint
            // change tries again.
            hidCtrl_Internal = Connect_HID(LedInfoFlag_Internal, TotalNumLeds_Internal);
            hidCtrl_External = Connect_HID(LedInfoFlag_External, UInt32.Parse(CheckTextBox));
            if (hidCtrl_Internal == null || hidCtrl_External == null)
            {
                DisconnectOpenedControllers();
                return;
            }
            hidCtrl_Internal.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
            hidCtrl_External.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
            // The guard is raised around the read as in the constructor, but here it is restored
            // to its previous value afterwards.
            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;
            InitializeHIDControls();
            bUpdateUI = savedUpdateUI;
        }

        /// <summary>
        /// Closes whichever controller opened when the other one failed to.
        /// </summary>
        private void DisconnectOpenedControllers()
        {
            if (hidCtrl_Internal != null)
            {
                // Disconnect_HID returns null, so assigning its result clears the field.
                hidCtrl_Internal = Disconnect_HID(hidCtrl_Internal);
            }
            if (hidCtrl_External != null)
            {
                hidCtrl_External = Disconnect_HID(hidCtrl_External);
            }
        }

        public void CheckingOnOFFForBothLED()
        {
            // Reads each controller's on state into the Onof fields and passes the values on. Both
            // controllers must be open because they are used without a null check. The
            // SelectedLEDProfile setter and EffectValueAction call this first and stop when
            // neither side is on.
            hidCtrl_Internal.GetIsKeyboardLEDOn(ref Onof_Internal);
            bool onValueFromDevice = Onof_Internal;
            hidCtrl_External.GetIsKeyboardLEDOn(ref Onof_External);
            bool onValueFromDevice_Ext = Onof_External;
            GetLEDOnOFF_Draven(onValueFromDevice, onValueFromDevice_Ext);
        }

        public void GetLEDOnOFF_Draven(bool bOn_Internal, bool bOn_External)
        {
            // Only view state changes here. The two check boxes follow the device, and the master
            // switch is on when at least one side is on; for example, internal off and external on
            // gives IsEnabled true. Listeners are told afterwards.
            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                IsEnabledInternal = bOn_Internal;
                IsEnabledExternal = bOn_External;

                if (bOn_Internal || bOn_External)
                {
                    IsEnabled = true;
                }
                if (!bOn_Internal && !bOn_External)
                {
                    IsEnabled = false;
                }

                UpdateOnOFFMode();
                LightOnOffChangedHandler?.Invoke();
            }
        }

        // Update the profile selection from the device's current profile IDs
        public void UpdateProfileSelection()
        {
            // Also runs as the controllers' callback, so it can start outside the page's own
            // actions. The guard keeps the property changes below from reaching EffectValueAction.
            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;

            bool bFoundInternal = false;
            bool bFoundExternal = false;
            UInt32 nMainID = 0; UInt32 nSubID = 0;
            UInt32 nMainID_1 = 0; UInt32 nSubID_1 = 0;

            // Finds the profile whose numeric main and sub IDs equal the internal controller's
            // current ones, skipping entries with an empty ID. For example, a device reporting 7
            // and 13 matches the entry with PresetID "7" and SubPresetID "13", whose translated
            // name becomes ProfileName in upper case.
            if (hidCtrl_Internal != null && hidCtrl_Internal.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID))
            {
                Util.PrintDebug("UpdateProfileSelection, nMainID = " + nMainID.ToString() + ", nSubID = " + nSubID.ToString());

                for (int i = 0; i < listLEDProfiles.Count; i++)
                {
                    if (!string.IsNullOrEmpty(listLEDProfiles[i].PresetID) && !string.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                    {
                        UInt32 profileMainID = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                        UInt32 profileSubID = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);

                        if (profileMainID == nMainID && profileSubID == nSubID)
                        {
                            // The first time the internal side is found on the Personal slot (126,
                            // 63), the external controller is moved to that slot too, so both
                            // sides name the same profile.
                            if (nMainID == 126 && nSubID == nMaxSubID && !setProfile)
                            {
                                hidCtrl_External.SetKeyboardProfileIDs(nMainID, nSubID);
                            }
                            bFoundInternal = true;
                            setProfile = true;
                            ProfileName = GetTranslatedUIString(listLEDProfiles[i].DisplayName).ToUpper();
                            break;
                        }
                    }
                }
            }

            // The external controller is queried only when the internal main ID is not 126 and its
            // sub ID is not 63. If the internal read failed, both values are still 0, which passes
            // this test.
            if (hidCtrl_External != null && nMainID != 126 && nSubID != nMaxSubID &&
                hidCtrl_External.GetCurrentKeyboardProfileID(ref nMainID_1, ref nSubID_1))
            {
                Util.PrintDebug("UpdateProfileSelection, nMainID_1 = " + nMainID_1.ToString() + ", nSubID_1 = " + nSubID_1.ToString());

                // An external side found on the Personal slot pulls the internal controller onto
                // it as well.
                if (nMainID_1 == 126 && nSubID_1 == nMaxSubID)
                {
                    hidCtrl_Internal.SetKeyboardProfileIDs(nMainID_1, nSubID_1);
                }

                // IDs are matched in listLEDProfiles and the name is taken from
                // listExternalLEDProfiles at the same index, which relies on both lists being
                // aligned. A match here overwrites the name set by the internal match.
                for (int i = 0; i < listLEDProfiles.Count; i++)
                {
                    if (!string.IsNullOrEmpty(listLEDProfiles[i].PresetID) && !string.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                    {
                        UInt32 profileMainID = Convert.ToUInt32(listLEDProfiles[i].PresetID);
                        UInt32 profileSubID = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);

                        if (profileMainID == nMainID_1 && profileSubID == nSubID_1)
                        {
                            bFoundExternal = true;
                            ProfileName = GetTranslatedUIString(listExternalLEDProfiles[i].DisplayName).ToUpper();
                            break;
                        }
                    }
                }
            }

            RaisePropertyChanged(() => listLEDProfiles);
            RaisePropertyChanged(() => SelectedLEDProfile);

            // When neither side's IDs match a known profile, the current device state is saved as
            // Personal, which also points both controllers at 126, 63.
            if (!bFoundInternal && !bFoundExternal)
            {
                SavePersonal();
            }

            LightingProfileChangedHandler?.Invoke();
            bUpdateUI = savedUpdateUI;
        }

        private void ExecuteLEdOnOf(object parameter)
        {
            // The parameter is a ClickLEdOnOf value from the view, and a value of another type
            // fails the unboxing cast. The master switch applies its state to both sides. A side
            // switch turns the master on if either side is on, switches everything off through
            // SetLEDOnOFF when both are off, and then writes that side alone.
            switch ((ClickLEdOnOf)parameter)
            {
                case ClickLEdOnOf.cbLEDONOF:
                    SetLEDOnOFF(IsEnabled, IsEnabled);
                    break;
                case ClickLEdOnOf.cbLEDONOF_Internal:
                    if (IsEnabledInternal || IsEnabledExternal)
                    {
                        IsEnabled = true;
                    }
                    if (!IsEnabledInternal && !IsEnabledExternal)
                    {
                        SetLEDOnOFF(false, false);
                    }
                    SetLEDOnOFF_Internal(IsEnabledInternal);
                    break;
                case ClickLEdOnOf.cbLEDONOF_External:
                    if (IsEnabledInternal || IsEnabledExternal)
                    {
                        IsEnabled = true;
                    }
                    if (!IsEnabledInternal && !IsEnabledExternal)
                    {
                        SetLEDOnOFF(false, false);
                    }
                    SetLEDOnOFF_External(IsEnabledExternal);
                    break;
                default:
                    break;
            }
        }

        public string SelectedColorR
        {
            get { return SelectedColor.R.ToString(); }
            set
            {
                // Text that does not parse as a byte (0 to 255) is ignored and the channel keeps
                // its value; for example, "300" or an empty box leaves it unchanged. A valid value
                // builds an opaque colour through FromRgb, so any alpha is dropped. G and B below
                // work the same way.
                byte r = SelectedColor.R;
                if (byte.TryParse(value, out r))
                    SelectedColor = Color.FromRgb(r, SelectedColor.G, SelectedColor.B);
            }
        }

        public string SelectedColorG
        {
            get { return SelectedColor.G.ToString(); }
            set
            {
                byte g = SelectedColor.G;
                if (byte.TryParse(value, out g))
                    SelectedColor = Color.FromRgb(SelectedColor.R, g, SelectedColor.B);
            }
        }

        public string SelectedColorB
        {
            get { return SelectedColor.B.ToString(); }
            set
            {
                byte b = SelectedColor.B;
                if (byte.TryParse(value, out b))
                    SelectedColor = Color.FromRgb(SelectedColor.R, SelectedColor.G, b);
            }
        }

        public LEDSpeed Speed
        {
            get
            {
                return speed;
            }
            set
            {
                // Only a real change stores the value and sets isSpeedChanged. GetValueFromHID and
                // EffectValueAction write the backing field directly, so speeds read from the
                // device do not set that flag.
                if (speed != value)
                {
                    speed = value;
                    isSpeedChanged = true;
                    RaisePropertyChanged(() => Speed);
                }
            }
        }
        public Color SelectedColor
        {
            get
            {
                return selectedColor;
            }
            set
            {
                // The three channel properties are raised as well, since they are computed from
                // this colour.
                selectedColor = value;
                RaisePropertyChanged(() => SelectedColor);
                RaisePropertyChanged(() => SelectedColorR);
                RaisePropertyChanged(() => SelectedColorG);
                RaisePropertyChanged(() => SelectedColorB);
            }
        }
        public List<LEDDevice> ListLEDDevice
        {
            get { return listLEDDevice;  }
        }

        public List<LEDSpeed> ListSpeed
        {
            get { return listSpeed; }
        }
        public LightingPatternOldViewModel Motion
        {
            get
            {
                // Null when the pattern and group count pair is not in AvailableMotions. Reading
                // IsChoosePattern here also refreshes SelectedMotionColorName.
                if (AvailableMotions != null)
                {
                    return AvailableMotions.FirstOrDefault(e => e.Type.Equals(IsChoosePattern) && e.ColorGroups.Equals(IsColorGroups));
                }
                return null;
            }
        }

        public LightingDirectionOldViewModel AE5Direction
        {
            get
            {
                // Direction and flag are matched together, because two entries share
                // RBOW_SHIFT_NONE and differ only in their flag.
                if (AvailableDirections != null)
                {
                    return AvailableDirections.FirstOrDefault(e => e.DType.Equals(IsChooseDirection) && e.DFlag.Equals(IsChooseDirectionFlag));
                }
                return null;
            }
        }

        // In case if Lighiting section got closed, it must save the current configuration
        public void SavePersonal()
        {
            // Snapshots what both controllers show now into the Personal slot. The old Personal
            // entry is deleted, a new pair of presets is read from the device and saved through
            // the manager, the pair is appended to both lists at the same index, and both
            // controllers are pointed at 126, 63.
            string ANewName = "Personal";
            UInt32 nLightingMainID = 126;
            UInt32 nLightingSubID = nMaxSubID;

            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;
            DeleteProfile(ANewName, nLightingMainID, nLightingSubID);
            LEDPresetInfo presetInfoInternal = SetupPresetInfo(ANewName, nLightingMainID, nLightingSubID, true);
            LEDPresetInfo presetInfoExternal = SetupPresetInfo(ANewName, nLightingMainID, nLightingSubID, false);

            LEDprofileManager.SaveNewCustomProfile(LEDPresetInfosToProfile(presetInfoInternal, presetInfoExternal, Profile.ProfileType.User));

            int index = listLEDProfiles.Count;

            listLEDProfiles.Insert(index, presetInfoInternal);
            listExternalLEDProfiles.Insert(index, presetInfoExternal);

            hidCtrl_Internal.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID); 
            hidCtrl_External.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);

            RaisePropertyChanged(() => listLEDProfiles);

            // The refresh runs UpdateProfileSelection again with the controllers on 126, 63. As
            // long as the manager returns the profile just saved, that match succeeds and
            // SavePersonal is not entered a second time.
            RefreshProfileList();

            bUpdateUI = savedUpdateUI;
            // Clearing the flag means a later SavePersonalProfileIfNecessary does nothing until
            // another change sets it again.
            bNeedToSavePersonal = false;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries not yet visited. Every
        /// non-factory entry whose name matches ignoring case is removed from both lists at the
        /// same index, and the manager is asked to delete by the IDs passed in, not by each entry's
        /// own IDs. Factory entries with that name stay.
        /// </summary>
        public void DeleteProfile(string profileName, UInt32 Id, UInt32 subId)
        {
			bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;
            Util.PrintDebug("Try to delete " + profileName);
            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                if (string.Equals(listLEDProfiles[i].DisplayName, profileName, StringComparison.OrdinalIgnoreCase) &&
                    listLEDProfiles[i].PresetType != LEDPresetType.PresetTypeFactory)
                {
                    LEDprofileManager.DeleteProfile(Id.ToString(), subId.ToString());
                    listLEDProfiles.RemoveAt(i);
                    listExternalLEDProfiles.RemoveAt(i);
                }
            }
            bUpdateUI = savedUpdateUI;
        }

        // Identify the Selected LED Profile 
        public LEDPresetInfo SelectedLEDProfile
        {
            get
            {
                bool savedUpdateUI = bUpdateUI;
                bUpdateUI = true;
                // Reads the active IDs from the controller chosen by CurrentLEDDevice on every
                // access and looks them up as strings in listLEDProfiles, returning null when none
                // match. For example, 7 and 13 match PresetID "7" with SubPresetID "13", but not
                // an entry stored as "07".
                UInt32 nMainID = 0; UInt32 nSubID = 0;
                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    hidCtrl_Internal.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID);
                    LEDPresetInfo presetInfo = listLEDProfiles.FirstOrDefault(e => e.PresetID == nMainID.ToString()
                                                    && e.SubPresetID == nSubID.ToString());
                    bUpdateUI = savedUpdateUI;
                    return presetInfo;
                }
                else
                {
                    hidCtrl_External.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID);
                    LEDPresetInfo presetInfo = listLEDProfiles.FirstOrDefault(e => e.PresetID == nMainID.ToString()
                                                    && e.SubPresetID == nSubID.ToString());
                    bUpdateUI = savedUpdateUI;
                    return presetInfo;
                }
            }
            set
            {
                // Reads on/off from the device first and does nothing when both sides are off.
                // Otherwise both controllers switch to the chosen IDs and receive that profile's
                // internal and external settings, the external ones sized to the current strip
                // length, and the view is then re-read from the device.
                CheckingOnOFFForBothLED();
                if (!IsEnabled)
                {
                    return;
                }
                bool savedUpdateUI = bUpdateUI;
                bUpdateUI = true;

                // The internal and external halves are looked up separately by ID, and either can
                // be null when no entry matches.
                LEDPresetInfo presetInfoInternal = listLEDProfiles.FirstOrDefault(e => e.PresetID == value.PresetID
                                                                                        && e.SubPresetID == value.SubPresetID);

                LEDPresetInfo presetInfoExternal = listExternalLEDProfiles.FirstOrDefault(e => e.PresetID == value.PresetID
                                                                                        && e.SubPresetID == value.SubPresetID);
                hidCtrl_Internal.SetKeyboardProfileIDs(Convert.ToUInt32(value.PresetID), Convert.ToUInt32(value.SubPresetID)); 
                hidCtrl_External.SetKeyboardProfileIDs(Convert.ToUInt32(value.PresetID), Convert.ToUInt32(value.SubPresetID));

                hidCtrl_Internal.SetKeyboardUserProfile_Draven(presetInfoInternal);
                hidCtrl_External.SetKeyboardUserProfile_DravenExternal(presetInfoExternal, UInt32.Parse(CheckTextBox));

                // These two only mark the check boxes and the master switch as on in the view;
                // they do not write to the device.
                SetLedOnInternal();
                SetLedOnExternal();

                GetValueFromHID();

                bNeedToSavePersonal = false;
                bUpdateUI = savedUpdateUI;
            }
        }
        
        // Predefined LEDProfile names on Draven
        static string[] predefinedProfiles =
        {
                "Personal",
                "Lights Off",
                "Wave Ice Blue",
                "Wave Rainbow",
                "Solo Orange",
                "Aurora",
                "Wave Fire",
                "Wave Green",
                "Pulsate Red",
                "Wave Blue",
                "Mood Yellow"
        };

        /// <summary>
        /// Translating the LED Profiles with Localized language upon selection
        /// </summary>
        public static string GetTranslatedUIString(string AStringOri)
        {
            // Compares the name with the English predefined names, ignoring case, and returns the
            // localized text for the first match; any other name, such as a user profile's, comes
            // back unchanged. For example, "wave fire" becomes the resStrWaveFire text. A key that
            // fails to load yields an empty string.
            string StrOut = AStringOri;

            if (string.Equals(AStringOri, predefinedProfiles[0], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrProfilePersonal");
            else if (string.Equals(AStringOri, predefinedProfiles[1], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrLightsOff");
            else if (string.Equals(AStringOri, predefinedProfiles[2], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveIceBlue");
            else if (string.Equals(AStringOri, predefinedProfiles[3], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveRainbow");
            else if (string.Equals(AStringOri, predefinedProfiles[4], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrSoloOrange");
            else if (string.Equals(AStringOri, predefinedProfiles[5], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrLEDMotionAurora");
            else if (string.Equals(AStringOri, predefinedProfiles[6], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveFire");
            else if (string.Equals(AStringOri, predefinedProfiles[7], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveGreen");
            else if (string.Equals(AStringOri, predefinedProfiles[8], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrPulsateRed");
            else if (string.Equals(AStringOri, predefinedProfiles[9], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveBlue");
            else if (string.Equals(AStringOri, predefinedProfiles[10], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrMoodYellow");

            return StrOut;
        }

        // Translating the predefined LED Profiles saved in EEPROM
        public string GetTranslatedUIString(string ID, string SubID)
        {
            // The first two entries and Aurora are matched by name in ID, and the rest by an ID
            // and sub ID pair. For example, ID "7" with sub ID "13" gives the resStrWaveFire text,
            // and "7" with "12" gives resStrPulsateRed. Anything else returns ID unchanged.
            string StrOut = ID;

            if (string.Equals(ID, predefinedProfiles[0], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrProfilePersonal");
            else if (string.Equals(ID, predefinedProfiles[1], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrLightsOff");
            else if (string.Equals(ID, "3", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "0", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveIceBlue");
            else if (string.Equals(ID, "1", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "0", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveRainbow");
            else if (string.Equals(ID, "2", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "0", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrSoloOrange");
            else if (string.Equals(ID, predefinedProfiles[5], StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrLEDMotionAurora");
            else if (string.Equals(ID, "7", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "13", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveFire");
            else if (string.Equals(ID, "7", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "14", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveGreen");
            else if (string.Equals(ID, "7", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "12", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrPulsateRed");
            else if (string.Equals(ID, "8", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "11", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrWaveBlue");
            else if (string.Equals(ID, "15", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(SubID, "0", StringComparison.OrdinalIgnoreCase))
                StrOut = GetResourceString("resStrMoodYellow");

            return StrOut;
        }

        public static string GetResourceString(string ResName)
        {
            // Any exception from the lookup is swallowed, so callers get an empty string instead
            // of a failure when a key cannot be resolved.
            string localizedValue = "";
            try
            {
                localizedValue = Utility.GetLocalizedValue<String>(ResName);
            }
            catch (Exception)
            {
            }

            return localizedValue;
        }

        private void ProfileListChangedHandler()
        {
        }

        private void RefreshProfileList()
        {
            // Reloads the profiles, re-matches the device's current IDs (which can save Personal
            // when nothing matches), then re-raises the on/off properties.
            LoadLightingProfiles();
            UpdateProfileSelection();
            UpdateOnOFFMode();
        }

        protected override void OnUILanguageChanged()
        {
            // Factory names are translated at load time in ProfileSettingsToLEDPresetInfo, so a
            // language change reloads the whole list to translate them again.
            RefreshProfileList();
        }

        protected void LoadLightingProfiles()
        {

            // A new manager is created on each load and replaces the previous one.
            LEDprofileManager = new ProfileManager(device, ProductFolderLocatorFactory.GetFolderLocator());
            List<Profile> curProfileList = LEDprofileManager?.GetProfileList();

            listLEDProfiles.Clear();
            listExternalLEDProfiles.Clear();

            // Each profile yields one internal and one external preset, added together so that
            // both lists share indexes.
            foreach (var profile in curProfileList)
            {
                listLEDProfiles.Add(ProfileSettingsToLEDPresetInfo(profile, ProfileSettings.ProfileSettingsType.Internal));
                listExternalLEDProfiles.Add(ProfileSettingsToLEDPresetInfo(profile, ProfileSettings.ProfileSettingsType.External));

                // Tracks the lowest sub ID among user-created profiles. The value only ever goes
                // down, so a low ID freed by a deletion is not handed out again by the decrement
                // path in AddNewProfile.
                if (profile.Id == String_UserCreatedProfileID)
                {
                    if (!string.IsNullOrEmpty(profile.SubId))
                    {
                        uint profileSubID = Convert.ToUInt32(profile.SubId);
                        if (nSmallestSubID > profileSubID)
                        {
                            nSmallestSubID = profileSubID;
                        }
                    }
                }
            }

            // Both lists are sorted with the same comparison. The two halves of a profile carry
            // the same IDs, type and name, so each half ends up at the same index as its partner.
            listLEDProfiles.Sort(ProfileIDComparisonFunction);
            listExternalLEDProfiles.Sort(ProfileIDComparisonFunction);
            ProfileList = new ObservableCollection<LEDPresetInfo>(listLEDProfiles);

            RaisePropertyChanged(() => ProfileList);
            RaisePropertyChanged(() => listLEDProfiles);
        }

        private int ProfileIDComparisonFunction(LEDPresetInfo p1, LEDPresetInfo p2)
        {
            // An entry with main ID 126 (Personal) sorts last. Custom profiles come before factory
            // ones, and factory before any other type. Within a type, entries sort by numeric main
            // ID and then sub ID, with empty IDs last. For example, custom 127/62 sorts before
            // factory 3/0, and factory 7/12 before 7/13.
            if (p1.PresetID == "126")
            {
                return 1;
            }
            else if (p2.PresetID == "126")
            {
                return -1;
            }
            else if (p1.PresetType == p2.PresetType)
            {
                if (string.IsNullOrEmpty(p1.PresetID))
                {
                    return 1;
                }
                else if (string.IsNullOrEmpty(p2.PresetID))
                {
                    return -1;
                }
                else if (int.Parse(p1.PresetID.ToString()) > int.Parse(p2.PresetID.ToString()))
                {
                    return 1;
                }
                else if (int.Parse(p1.PresetID.ToString()) < int.Parse(p2.PresetID.ToString()))
                {
                    return -1;
                }
                else
                {
                    if (string.IsNullOrEmpty(p1.SubPresetID))
                    {
                        return 1;
                    }
                    else if (string.IsNullOrEmpty(p2.SubPresetID))
                    {
                        return -1;
                    }
                    else if (int.Parse(p1.SubPresetID.ToString()) > int.Parse(p2.SubPresetID.ToString()))
                    {
                        return 1;
                    }
                    else if (int.Parse(p1.SubPresetID.ToString()) < int.Parse(p2.SubPresetID.ToString()))
                    {
                        return -1;
                    }
                    else if (int.Parse(p1.SubPresetID.ToString()) == int.Parse(p2.SubPresetID.ToString()))
                    {
                        // Entries with duplicate IDs fall back to ordering by display name, so the
                        // result is still defined.
                        Util.PrintDebug("Error! Same LED preset ID found!");
                        return p1.DisplayName.CompareTo(p2.DisplayName);
                    }
                }
            }
            else
            {
                if (p1.PresetType == LEDPresetType.PresetTypeCustom)
                {
                    return -1;
                }
                else if (p2.PresetType == LEDPresetType.PresetTypeCustom)
                {
                    return 1;
                }
                else if (p1.PresetType == LEDPresetType.PresetTypeFactory)
                {
                    return -1;
                }
                else if (p2.PresetType == LEDPresetType.PresetTypeFactory)
                {
                    return 1;
                }
            }
            return -1;
        }

        private LEDPresetInfo ProfileSettingsToLEDPresetInfo(Profile profile, ProfileSettings.ProfileSettingsType type)
        {
            // Factory profiles get a translated display name; user profiles keep their stored
            // name. Colours are stored as LEDColors[layer, group], and the layer count comes from
            // the first group, so the profile needs at least one colour group. For example, 2
            // groups of 1 layer fill LEDColors[0, 0] and [0, 1].
            var profileSettings = profile.GetProfileSettings(type);
            var colorGroups = profileSettings.ColorGroups;

            var info = new LEDPresetInfo(1, 8);

            info.PresetType = profile.Type == Profile.ProfileType.Factory ? LEDPresetType.PresetTypeFactory : LEDPresetType.PresetTypeCustom;
            info.FileName = profile.FilePath;
            info.AvatarFileName = profile.Avatar;
            if (profile.Type == Profile.ProfileType.Factory)
            {
                info.DisplayName = GetTranslatedUIString(profile.Name);
            }
            else
            {
                info.DisplayName = profile.Name;
            }
            info.PresetID = profile.Id;
            info.SubPresetID = profile.SubId;
            // Every loaded preset is marked on, whatever the stored state was.
            info.OnOff = true;
            info.Pattern = profileSettings.Pattern;
            info.Direction = profileSettings.Direction;
            info.DirectionFlag = profileSettings.DirectionFlag;
            info.Speed = profileSettings.Speed;
            info.ColorGroups = (uint)colorGroups.Count;
            info.ColorLayers = (uint)colorGroups[0].ColorLayers.Count;

            for (int i = 0; i < info.ColorGroups; ++i)
            {
                for (int j = 0; j < info.ColorLayers; ++j)
                {
                    info.LEDColors[j, i] = colorGroups[i].ColorLayers[j].Color;
                }
            }

            return info;
        }

        private Profile LEDPresetInfosToProfile(LEDPresetInfo internalInfo, LEDPresetInfo externalInfo, Profile.ProfileType profileType)
        {
            // Name, avatar and IDs come from the internal preset. The settings list holds the
            // internal entry and then the external one, the same two types that
            // ProfileSettingsToLEDPresetInfo reads back.
            var profile = new Profile();
            profile.Type = profileType;
            profile.Avatar = internalInfo.AvatarFileName;
            profile.Name = internalInfo.DisplayName;
            profile.Id = internalInfo.PresetID;
            profile.SubId = internalInfo.SubPresetID;
            profile.Settings = new List<ProfileSettings>();
            profile.Settings.Add(LEDPresetInfoToProfileSettings(internalInfo, ProfileSettings.ProfileSettingsType.Internal));
            profile.Settings.Add(LEDPresetInfoToProfileSettings(externalInfo, ProfileSettings.ProfileSettingsType.External));
            return profile;
        }

        private ProfileSettings LEDPresetInfoToProfileSettings(LEDPresetInfo info, ProfileSettings.ProfileSettingsType type)
        {
            // Inverse of the colour copy in ProfileSettingsToLEDPresetInfo: group i receives
            // layers 0 to ColorLayers - 1 from LEDColors[j, i].
            var settings = new ProfileSettings();
            settings.Type = type;
            settings.GlobalPattern = info.GlobalPattern;
            settings.Pattern = info.Pattern;
            settings.Direction = info.Direction;
            settings.DirectionFlag = info.DirectionFlag;
            settings.Speed = info.Speed;

            var colorGroups = new List<ColorGroup>();
            for (int i = 0; i < info.ColorGroups; ++i)
            {
                var colorGroup = new ColorGroup();
                colorGroup.ColorLayers = new List<ColorLayer>();
                for (int j = 0; j < info.ColorLayers; ++j)
                {
                    var colorLayer = new ColorLayer();
                    colorLayer.Color = info.LEDColors[j, i];
                    colorGroup.ColorLayers.Add(colorLayer);
                }
                colorGroups.Add(colorGroup);
            }

            settings.ColorGroups = colorGroups;
            return settings;
        }

        private void GetValueFromHID()
        {
            // Reads the side chosen by CurrentLEDDevice under the guard: its on state, pattern,
            // global mode, direction and speed. Visibility flags and colour sections are then
            // rebuilt from those values. The other side's check box is left untouched.
            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;

            if (CurrentLEDDevice == LEDDevice.Internal)
            {
                Boolean onOff = false;
                hidCtrl_Internal.GetIsKeyboardLEDOn(ref onOff);

                IsEnabledInternal = onOff;

                Boolean bGlobalPatternModeInt_2 = false;

                // This global-mode read is only logged. The value kept later comes from the
                // controller's bGlobalPatternMode after the colour read below.
                if (hidCtrl_Internal.GetIsLEDPatternModeGlobal(ref bGlobalPatternModeInt_2))
                    Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternModeInt_2);

                Boolean bGlobalPatternModeInt_1 = true;

                // The colour read fills the controller's active pattern, direction and timing
                // fields used below. When it fails, those are not copied and IsGlobalPattern ends
                // up true.
                if (hidCtrl_Internal.GetGlobalLEDColorForDravenInternal(bGlobalPatternModeInt_1))
                {
                    IsChoosePattern = hidCtrl_Internal.activeKBPattern;

                    bGlobalPatternModeInt_1 = hidCtrl_Internal.bGlobalPatternMode;

                    // Only a global SOLO counts as the single-colour motion (1 group); everything
                    // else is treated as 9 groups, matching the two SOLO entries in
                    // AvailableMotions.
                    if (hidCtrl_Internal.bGlobalPatternMode == true && IsChoosePattern == CTLED_Pattern.LED_PATTERN_SOLO)
                    {
                        IsColorGroups = 1;
                    }
                    else
                    {
                        IsColorGroups = 9;
                    }
                    RaisePropertyChanged(() => IsColorGroups);

                    IsChooseDirection = hidCtrl_Internal.activeKBPatternDirection;
                    IsChooseDirectionFlag = hidCtrl_Internal.activeKBDirectionFlag;

                    RaisePropertyChanged(() => IsChooseDirection);
                    RaisePropertyChanged(() => IsChooseDirectionFlag);
                }

                RaisePropertyChanged(() => IsChoosePattern);
                // UpdateControlsVisibility runs before the speed check below, so IsSpeedAvailable
                // already reflects the pattern just read.
                UpdateControlsVisibility(IsChoosePattern);
                PatternChooseColorSectionFunction(IsChoosePattern);

                IsGlobalPattern = bGlobalPatternModeInt_1;
                RaisePropertyChanged(() => IsGlobalPattern);

                if (IsSpeedAvailable)
                {
                    // The backing field is written directly, so loading the device speed does not
                    // mark the speed as changed. For example, a timing of 100 shows as Normal.
                    speed = ConvertUnitToEnumCurrentSpeed(hidCtrl_Internal.activeKBTimingBPM);
                    RaisePropertyChanged(() => Speed);
                }

                RaisePropertyChanged(() => Motion);
                if (IsDirectionAvailable)
                {
                    RaisePropertyChanged(() => AE5Direction);
                }
            }
            else
            {
                // Same steps for the external controller, whose colour read also needs the current
                // strip length.
                Boolean onOffvalueExt = false;
                hidCtrl_External.GetIsKeyboardLEDOn(ref onOffvalueExt);

                IsEnabledExternal = onOffvalueExt;

                Boolean bGlobalPatternModeInt_2 = false;

                if (hidCtrl_External.GetIsLEDPatternModeGlobal(ref bGlobalPatternModeInt_2))
                    Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternModeInt_2);

                Boolean bGlobalPatternModeInt_1 = true;

                if (hidCtrl_External.GetGlobalLEDColorForDravenExternal(bGlobalPatternModeInt_1, UInt32.Parse(CheckTextBox)))
                {
                    IsChoosePattern = hidCtrl_External.activeKBPattern;

                    bGlobalPatternModeInt_1 = hidCtrl_External.bGlobalPatternMode;

                    if (hidCtrl_External.bGlobalPatternMode == true && IsChoosePattern == CTLED_Pattern.LED_PATTERN_SOLO)
                    {
                        IsColorGroups = 1;
                    }
                    else
                    {
                        IsColorGroups = 9;
                    }
                    RaisePropertyChanged(() => IsColorGroups);

                    IsChooseDirection = hidCtrl_External.activeKBPatternDirection;
                    IsChooseDirectionFlag = hidCtrl_External.activeKBDirectionFlag;

                    RaisePropertyChanged(() => IsChooseDirection);
                    RaisePropertyChanged(() => IsChooseDirectionFlag);
                }

                RaisePropertyChanged(() => IsChoosePattern);
                UpdateControlsVisibility(IsChoosePattern);
                PatternChooseColorSectionFunction(IsChoosePattern);

                IsGlobalPattern = bGlobalPatternModeInt_1;
                RaisePropertyChanged(() => IsGlobalPattern);

                if (IsSpeedAvailable)
                {
                    speed = ConvertUnitToEnumCurrentSpeed(hidCtrl_External.activeKBTimingBPM);
                    RaisePropertyChanged(() => Speed);
                }

                RaisePropertyChanged(() => Motion);
                if (IsDirectionAvailable)
                {
                    RaisePropertyChanged(() => AE5Direction);
                }
            }
            bUpdateUI = savedUpdateUI;
        }

        /// <summary>
        /// The type of the parameter picks the action. An LEDDevice switches which side is shown; a
        /// pattern, direction or speed is written to the selected side; a Color recolours the
        /// selected section; a ColorSectionViewModel loads that section's colour into the picker.
        /// Each write to the device is followed by saving Personal.
        /// </summary>
        protected async void EffectValueAction(object parameters)
        {
            // Calls made while state is being loaded into the view are echoes of that loading and
            // are dropped.
            if (bUpdateUI)
            {
                return;
            }
            if (null == hidCtrl_Internal || null == hidCtrl_External)
            {
                return;
            }

            // The on state is re-read from the device, and nothing is written while both sides are
            // off.
            CheckingOnOFFForBothLED();
            if (!IsEnabled)
            {
                return;
            }

            // After a side switch, the view shows that side's pattern, direction and speed as read
            // back from its controller; nothing is written to the device.
            if (parameters is LEDDevice)
            {
                bool savedUpdateUI = bUpdateUI;
                bUpdateUI = true;
                RaisePropertyChanged(() => CurrentLEDDevice);
                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    Boolean bGlobalPatternModeInt_2 = false;
                    Boolean bGlobalPatternModeInt_1 = true;

                    if (hidCtrl_Internal.GetIsLEDPatternModeGlobal(ref bGlobalPatternModeInt_2))
                        Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternModeInt_2);

                    if (hidCtrl_Internal.GetGlobalLEDColorForDravenInternal(bGlobalPatternModeInt_1))
                    {
                        IsChoosePattern = hidCtrl_Internal.activeKBPattern;
                        RaisePropertyChanged(() => IsChoosePattern);

                        IsGlobalPattern = hidCtrl_Internal.bGlobalPatternMode;
                        RaisePropertyChanged(() => IsGlobalPattern);

                        if (hidCtrl_Internal.bGlobalPatternMode == true && IsChoosePattern == CTLED_Pattern.LED_PATTERN_SOLO)
                        {
                            IsColorGroups = 1;
                        }
                        else
                        {
                            IsColorGroups = 9;
                        }
                        RaisePropertyChanged(() => IsColorGroups);

                        IsChooseDirection = hidCtrl_Internal.activeKBPatternDirection;
                        IsChooseDirectionFlag = hidCtrl_Internal.activeKBDirectionFlag;

                        RaisePropertyChanged(() => IsChooseDirection);
                        RaisePropertyChanged(() => IsChooseDirectionFlag);

                        speed = ConvertUnitToEnumCurrentSpeed(hidCtrl_Internal.activeKBTimingBPM);
                        RaisePropertyChanged(() => Speed);
                    }
                }
                else
                {
                    Boolean bGlobalPatternModeInt_3 = false;
                    Boolean bGlobalPatternModeInt_4 = true;

                    if (hidCtrl_External.GetIsLEDPatternModeGlobal(ref bGlobalPatternModeInt_3))
                        Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternModeInt_3);

                    if (hidCtrl_External.GetGlobalLEDColorForDravenExternal(bGlobalPatternModeInt_4, UInt32.Parse(CheckTextBox)))
                    {
                        IsChoosePattern = hidCtrl_External.activeKBPattern;
                        RaisePropertyChanged(() => IsChoosePattern);

                        IsGlobalPattern = hidCtrl_External.bGlobalPatternMode;
                        RaisePropertyChanged(() => IsGlobalPattern);

                        if (hidCtrl_External.bGlobalPatternMode == true && IsChoosePattern == CTLED_Pattern.LED_PATTERN_SOLO)
                        {
                            IsColorGroups = 1;
                        }
                        else
                        {
                            IsColorGroups = 9;
                        }
                        RaisePropertyChanged(() => IsColorGroups);

                        IsChooseDirection = hidCtrl_External.activeKBPatternDirection;
                        IsChooseDirectionFlag = hidCtrl_External.activeKBDirectionFlag;

                        RaisePropertyChanged(() => IsChooseDirection);
                        RaisePropertyChanged(() => IsChooseDirectionFlag);

                        speed = ConvertUnitToEnumCurrentSpeed(hidCtrl_External.activeKBTimingBPM);
                        RaisePropertyChanged(() => Speed);
                    }
                }

                UpdateControlsVisibility(IsChoosePattern);
                PatternChooseColorSectionFunction(IsChoosePattern);

                // The selected profile is re-read from the newly chosen side's controller.
                RaisePropertyChanged(() => SelectedLEDProfile); 

                RaisePropertyChanged(() => Motion);
                if (IsDirectionAvailable)
                {
                    RaisePropertyChanged(() => AE5Direction);
                }

                bUpdateUI = savedUpdateUI;
            }

            {
                LightingPatternOldViewModel pattern;
                // A motion is applied only when it differs from the current one in pattern or in
                // colour group count. Choosing mood after solo, both SOLO patterns, therefore
                // still takes effect.
                if ((pattern = parameters as LightingPatternOldViewModel) != null)
                {
                    bool savedUpdateUI = bUpdateUI;
                    bUpdateUI = true;
                    if (!IsChoosePattern.Equals(pattern.Type) ||
                        (IsChoosePattern.Equals(pattern.Type) && IsColorGroups != pattern.ColorGroups))
                    {
                        IsChoosePattern = pattern.Type;
                        RaisePropertyChanged(() => IsChoosePattern);

                        IsGlobalPattern = pattern.GlobalPattern;
                        RaisePropertyChanged(() => IsGlobalPattern);


                        // The group count is 1 only for the one-group SOLO entry; every other
                        // motion uses 9.
                        if (pattern.ColorGroups == 1 && IsChoosePattern == CTLED_Pattern.LED_PATTERN_SOLO)
                        {
                            IsColorGroups = 1;
                        }
                        else
                        {
                            IsColorGroups = 9;
                        }
                        RaisePropertyChanged(() => IsColorGroups);

                        if (CurrentLEDDevice == LEDDevice.Internal)
                        {
                            if (IsChoosePattern == CTLED_Pattern.LED_PATTERN_WAVE)
                            {
                                // A wave needs a direction. When none is set, the first
                                // AvailableDirections entry is used and stored so that the
                                // direction selector shows it.
                                if (IsChooseDirection == CTLED_PatternDirection.INVALID)
                                {
                                    CTLED_PatternDirection direction = CTLED_PatternDirection.RBOW_SHIFT_SPECTRUM;
                                    CTLED_PatternDirectionFlag directionFlag = CTLED_PatternDirectionFlag.RBOW_FLAG_SPECTRUM_NONE;
                                    SetInternalLEDPattern(IsChoosePattern, pattern.ColorGroups, direction, directionFlag);
                                    IsChooseDirection = direction;
                                    IsChooseDirectionFlag = directionFlag;
                                    RaisePropertyChanged(() => IsChooseDirection);
                                    RaisePropertyChanged(() => IsChooseDirectionFlag);
                                }
                                else
                                {
                                    SetInternalLEDPattern(IsChoosePattern, pattern.ColorGroups, IsChooseDirection, IsChooseDirectionFlag);
                                }
                            }
                            else
                            {
                                SetInternalLEDPattern(IsChoosePattern, pattern.ColorGroups, IsChooseDirection, IsChooseDirectionFlag);
                            }
                        }
                        else
                        {
                            if (IsChoosePattern == CTLED_Pattern.LED_PATTERN_WAVE)
                            {
                                if (IsChooseDirection == CTLED_PatternDirection.INVALID)
                                {
                                    CTLED_PatternDirection direction = CTLED_PatternDirection.RBOW_SHIFT_SPECTRUM;
                                    CTLED_PatternDirectionFlag directionFlag = CTLED_PatternDirectionFlag.RBOW_FLAG_SPECTRUM_NONE;
                                    SetExternalLEDPattern(IsChoosePattern, pattern.ColorGroups, direction, directionFlag);

                                    IsChooseDirection = direction;
                                    IsChooseDirectionFlag = directionFlag;

                                    RaisePropertyChanged(() => IsChooseDirection);
                                    RaisePropertyChanged(() => IsChooseDirectionFlag);
                                }
                                else
                                {
                                    SetExternalLEDPattern(IsChoosePattern, pattern.ColorGroups, IsChooseDirection, IsChooseDirectionFlag);
                                }
                            }
                            else
                            {
                                SetExternalLEDPattern(IsChoosePattern, pattern.ColorGroups, IsChooseDirection, IsChooseDirectionFlag);
                            }
                        }


                        // Every applied change marks Personal as stale and saves it right away.
                        bNeedToSavePersonal = true;
                        SavePersonalProfileIfNecessary();

                        // Visibility and colour sections are rebuilt from the device after the
                        // write, so the sections show the colours the new pattern reports.
                        UpdateControlsVisibility(IsChoosePattern);
                        PatternChooseColorSectionFunction(IsChoosePattern);

						if (IsDirectionAvailable)
                        {
                            RaisePropertyChanged(() => AE5Direction);
                        }
                    }
					
                    bUpdateUI = savedUpdateUI;
                }
            }

            LightingDirectionOldViewModel direval;
            // A direction change always writes a global wave with the group flags off, whatever
            // pattern is current.
            if ((direval = parameters as LightingDirectionOldViewModel) != null)
            {
                IsChooseDirection = direval.DType;
                IsChooseDirectionFlag = direval.DFlag;
                RaisePropertyChanged(() => IsChooseDirection);
                RaisePropertyChanged(() => IsChooseDirectionFlag);

                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    CTLED_Pattern pattern = CTLED_Pattern.LED_PATTERN_WAVE;
                    bool mGroup = false;
                    bool isGroup = false;
                    bool valueFromUi = true;
                    hidCtrl_Internal.bGlobalPatternMode = true;
                    hidCtrl_Internal.SetPatternAllKey_Draven(false, pattern, isGroup, 
                                     IsChooseDirectionFlag, mGroup, IsChooseDirection, true, 0, valueFromUi);
                }
                else
                {
                    CTLED_Pattern pattern = CTLED_Pattern.LED_PATTERN_WAVE;
                    bool mGroup = false;
                    bool isGroup = false;
                    bool valueFromUi = true;
                    hidCtrl_External.bGlobalPatternMode = true;
                    hidCtrl_External.SetPatternAllKey_Draven(false, pattern, isGroup,
                                        IsChooseDirectionFlag, mGroup, IsChooseDirection, true, 0, valueFromUi);
                }
                bNeedToSavePersonal = true;
                SavePersonalProfileIfNecessary();
            }

            if (parameters is LEDSpeed)
            {
                // The speed step is cast to uint and sent with the current pattern; direction and
                // flag are passed as INVALID.
                RaisePropertyChanged(() => Speed);
                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    CTLED_PatternDirection direction = CTLED_PatternDirection.INVALID;
                    CTLED_PatternDirectionFlag directionFlag = CTLED_PatternDirectionFlag.INVALID;
                    bool mGroup = true;
                    bool isGroup = true;
                    bool valueFromUi = true;
                    hidCtrl_Internal.SetPatternAllKey_Draven(false, IsChoosePattern, isGroup, directionFlag, mGroup, direction, false, (uint)Speed, valueFromUi);

                }
                else
                {
                    CTLED_PatternDirection direction = CTLED_PatternDirection.INVALID;
                    CTLED_PatternDirectionFlag directionFlag = CTLED_PatternDirectionFlag.INVALID;
                    bool mGroup = true;
                    bool isGroup = true;
                    bool valueFromUi = true;
                    hidCtrl_External.SetPatternAllKey_Draven(false, IsChoosePattern, isGroup, directionFlag, mGroup, direction, false, (uint)Speed, valueFromUi);

                }
                bNeedToSavePersonal = true;
                SavePersonalProfileIfNecessary();
            }

            if (parameters is Color)
            {
                // In order to Avoid [Input/output was Interrupted]
                if (bFirstLaunch == true)
                {
                    bFirstLaunch = false;
                }
                else
                {
                    Color colorObj = (Color)parameters;

                    // There is nothing to recolour when no sections exist (Aurora, Cycle) or none
                    // is selected (-1). Picking the colour the section already has is also
                    // ignored.
                    if (ColorSections.Count == 0 || SelectedLEDColor == -1)
                    {
                        return;
                    }
                    if (ColorSections[SelectedLEDColor].Color == colorObj)
                    {
                        return;
                    }

                    bool savedUpdateUI = bUpdateUI;
                    bUpdateUI = true;

                    // The colour's text form, such as #FF112233, is stored per device, and
                    // RetrieveFallbackColor parses it back.
                    UserManager.Instance.UserSettingsIO.SetLightingPresetId(device.DeviceName, colorObj.ToString());
                    SelectedColor = colorObj;
                    // The selected index is captured before the section is recoloured and assigned
                    // back afterwards, so the same section stays selected.
                    int g_SelectedLEDColor = SelectedLEDColor;
                    ColorSections[SelectedLEDColor].Color = SelectedColor;
                    SelectedLEDColor = g_SelectedLEDColor;
                    RaisePropertyChanged(() => SelectedLEDColor);

                    if (CurrentLEDDevice == LEDDevice.Internal)
                    {
                        // A single section is written as the solo colour. Otherwise the first five
                        // sections go to the internal group slots, or seven to the external slots
                        // below, so multi-colour patterns need at least that many sections.
                        // PatternChooseColorSectionFunction sets the count to Five or Seven for
                        // those patterns.
                        if (ColorSections.Count() == 1)
                        {
                            hidCtrl_Internal.KBSoloAlpha0 = ColorSections[0].Color.A;
                            hidCtrl_Internal.KBSoloRed0 = ColorSections[0].Color.R;
                            hidCtrl_Internal.KBSoloGreen0 = ColorSections[0].Color.G;
                            hidCtrl_Internal.KBSoloBlue0 = ColorSections[0].Color.B;
                            hidCtrl_Internal.LEDGrouping_SoloForKeyboard();
                        }
                        else
                        {
                            hidCtrl_Internal.KBGroup0Alpha0 = ColorSections[0].Color.A;
                            hidCtrl_Internal.KBGroup0Red0 = ColorSections[0].Color.R;
                            hidCtrl_Internal.KBGroup0Green0 = ColorSections[0].Color.G;
                            hidCtrl_Internal.KBGroup0Blue0 = ColorSections[0].Color.B;
                            hidCtrl_Internal.KBGroup0Alpha1 = ColorSections[1].Color.A;
                            hidCtrl_Internal.KBGroup0Red1 = ColorSections[1].Color.R;
                            hidCtrl_Internal.KBGroup0Green1 = ColorSections[1].Color.G;
                            hidCtrl_Internal.KBGroup0Blue1 = ColorSections[1].Color.B;
                            hidCtrl_Internal.KBGroup0Alpha2 = ColorSections[2].Color.A;
                            hidCtrl_Internal.KBGroup0Red2 = ColorSections[2].Color.R;
                            hidCtrl_Internal.KBGroup0Green2 = ColorSections[2].Color.G;
                            hidCtrl_Internal.KBGroup0Blue2 = ColorSections[2].Color.B;
                            hidCtrl_Internal.KBGroup0Alpha3 = ColorSections[3].Color.A;
                            hidCtrl_Internal.KBGroup0Red3 = ColorSections[3].Color.R;
                            hidCtrl_Internal.KBGroup0Green3 = ColorSections[3].Color.G;
                            hidCtrl_Internal.KBGroup0Blue3 = ColorSections[3].Color.B;
                            hidCtrl_Internal.KBGroup0Alpha4 = ColorSections[4].Color.A;
                            hidCtrl_Internal.KBGroup0Red4 = ColorSections[4].Color.R;
                            hidCtrl_Internal.KBGroup0Green4 = ColorSections[4].Color.G;
                            hidCtrl_Internal.KBGroup0Blue4 = ColorSections[4].Color.B;

                            bool global = true;

                            // SOLO and Pulse are sent as per-group patterns and all others as
                            // global; the timing comes from GetTimeFromUI.
                            if (hidCtrl_Internal.activeKBPattern == CTLED_Pattern.LED_PATTERN_SOLO || hidCtrl_Internal.activeKBPattern == CTLED_Pattern.LED_PATTERN_PULSE)
                            {
                                global = false;
                            }

                            hidCtrl_Internal.LEDGrouping_PatternForInternalDraven(global, hidCtrl_Internal.activeKBPattern,
                                                                          hidCtrl_Internal.activeKBPatternDirection,
                                                                          CTLED_PatternDirectionFlag.INVALID, GetTimeFromUI());
                        }
                    }
                    else
                    {
                        if (ColorSections.Count() == 1)
                        {
                            hidCtrl_External.KBSoloAlpha0 = ColorSections[0].Color.A;
                            hidCtrl_External.KBSoloRed0 = ColorSections[0].Color.R;
                            hidCtrl_External.KBSoloGreen0 = ColorSections[0].Color.G;
                            hidCtrl_External.KBSoloBlue0 = ColorSections[0].Color.B;
                            hidCtrl_External.LEDGrouping_SoloForKeyboard();
                        }
                        else
                        {
                            hidCtrl_External.KBGroup0Alpha0 = ColorSections[0].Color.A;
                            hidCtrl_External.KBGroup0Red0 = ColorSections[0].Color.R;
                            hidCtrl_External.KBGroup0Green0 = ColorSections[0].Color.G;
                            hidCtrl_External.KBGroup0Blue0 = ColorSections[0].Color.B;
                            hidCtrl_External.KBGroup0Alpha1 = ColorSections[1].Color.A;
                            hidCtrl_External.KBGroup0Red1 = ColorSections[1].Color.R;
                            hidCtrl_External.KBGroup0Green1 = ColorSections[1].Color.G;
                            hidCtrl_External.KBGroup0Blue1 = ColorSections[1].Color.B;
                            hidCtrl_External.KBGroup0Alpha2 = ColorSections[2].Color.A;
                            hidCtrl_External.KBGroup0Red2 = ColorSections[2].Color.R;
                            hidCtrl_External.KBGroup0Green2 = ColorSections[2].Color.G;
                            hidCtrl_External.KBGroup0Blue2 = ColorSections[2].Color.B;
                            hidCtrl_External.KBGroup0Alpha3 = ColorSections[3].Color.A;
                            hidCtrl_External.KBGroup0Red3 = ColorSections[3].Color.R;
                            hidCtrl_External.KBGroup0Green3 = ColorSections[3].Color.G;
                            hidCtrl_External.KBGroup0Blue3 = ColorSections[3].Color.B;
                            hidCtrl_External.KBGroup0Alpha4 = ColorSections[4].Color.A;
                            hidCtrl_External.KBGroup0Red4 = ColorSections[4].Color.R;
                            hidCtrl_External.KBGroup0Green4 = ColorSections[4].Color.G;
                            hidCtrl_External.KBGroup0Blue4 = ColorSections[4].Color.B;
                            hidCtrl_External.KBGroup0Alpha5 = ColorSections[5].Color.A;
                            hidCtrl_External.KBGroup0Red5 = ColorSections[5].Color.R;
                            hidCtrl_External.KBGroup0Green5 = ColorSections[5].Color.G;
                            hidCtrl_External.KBGroup0Blue5 = ColorSections[5].Color.B;
                            hidCtrl_External.KBGroup0Alpha6 = ColorSections[6].Color.A;
                            hidCtrl_External.KBGroup0Red6 = ColorSections[6].Color.R;
                            hidCtrl_External.KBGroup0Green6 = ColorSections[6].Color.G;
                            hidCtrl_External.KBGroup0Blue6 = ColorSections[6].Color.B;

                            bool global = true;

                            if (hidCtrl_External.activeKBPattern == CTLED_Pattern.LED_PATTERN_SOLO || hidCtrl_External.activeKBPattern == CTLED_Pattern.LED_PATTERN_PULSE)
                            {
                                global = false;
                            }

                            // The strip length is clamped to between 10 and 100 before it is sent.
                            CalculateNumberOfLEDsForExternal();
                            hidCtrl_External.LEDGrouping_PatternForExternalDraven(global, hidCtrl_External.activeKBPattern,
                                                                          UInt32.Parse(CheckTextBox),
                                                                          hidCtrl_External.activeKBPatternDirection,
                                                                          CTLED_PatternDirectionFlag.INVALID, GetTimeFromUI());
                        }
                    }
                    bNeedToSavePersonal = true;
                    SavePersonalProfileIfNecessary();

                    bUpdateUI = savedUpdateUI;
                }
            }

            if (parameters is ZalnoBex.UI.Framework.UserControls.ColorChooserEventArgs)
            {
                Color color = ((ZalnoBex.UI.Framework.UserControls.ColorChooserEventArgs)parameters).Color;
            }

            if (parameters is ColorSectionViewModel)
            {
                // Selecting a section only loads its colour into the picker; nothing is written to
                // the device.
                if (ColorSections.Count == 0 || SelectedLEDColor == -1)
                {
                    return;
                }
                SelectedColor = ColorSections[SelectedLEDColor].Color;
            }
        }

        // Save personal profile if necessary
        public void SavePersonalProfileIfNecessary()
        {
            Util.PrintDebug("SavePersonalProfileIfNecessary()");

            if (bNeedToSavePersonal)
            {
                SavePersonal();
            }
        }

        private LEDSpeed ConvertUnitToEnumCurrentSpeed(uint speed)
        {
            // Maps a device timing value to a speed step: up to 10 is Slowest, 11 to 50 Slower, 51
            // to 90 Slow, 91 to 125 Normal, 126 to 160 Fast, 161 to 200 Faster and 201 to 240
            // Fastest. Values above 240 fall through to Slowest. For example, 130 gives Fast.
            LEDSpeed result = LEDSpeed.Slowest;

            if (speed <= 10)
            {
                result = LEDSpeed.Slowest; return LEDSpeed.Slowest;
            }
            else if (speed >= 11 && speed <= 50)
            {
                result = LEDSpeed.Slower; return LEDSpeed.Slower;
            }
            else if (speed >= 51 && speed <= 90)
            {
                result = LEDSpeed.Slow; return LEDSpeed.Slow;
            }
            else if (speed >= 51 && speed <= 90)
            {
                result = LEDSpeed.Slow; return LEDSpeed.Slow;
            }
            else if (speed >= 91 && speed <= 125)
            {
                result = LEDSpeed.Normal; return LEDSpeed.Normal;
            }
            else if (speed >= 126 && speed <= 160)
            {
                result = LEDSpeed.Fast; return LEDSpeed.Fast;
            }
            else if (speed >= 161 && speed <= 200)
            {
                result = LEDSpeed.Faster; return LEDSpeed.Faster;
            }
            else if (speed >= 201 && speed <= 240)
            {
                result = LEDSpeed.Fastest; return LEDSpeed.Fastest;
            }
            return result;
        }

        // Fetching the Additional LEDSpeed value srcoll_value
        private uint GetTimeFromUI()
        {
            // Sends the speed step's integer value as the timing, and a value outside 10 to 240 is
            // replaced by 60. For example, a step whose value is 5 sends 60.
            uint time = (uint)Speed;

            // Check the boundary
            if (time < 10 || time > 240)
            {
                time = 60;
            }

            return time;
        }

        private void UpdateOnOFFMode()
        {
            RaisePropertyChanged(() => IsEnabledInternal);
            RaisePropertyChanged(() => IsEnabledExternal);
            RaisePropertyChanged(() => IsEnabled);
        }

        public void SetLEDOnOFF(bool bOn_Internal, bool bOn_External)
        {
            // A side is written when it is being turned off, or turned on while the device reports
            // it off. When either side ends up on, both are written again with their requested
            // states. The view follows the requested values, and only the internal state is stored
            // in user settings.
            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                hidCtrl_Internal.GetIsKeyboardLEDOn(ref Onof_Internal);
                bool onValueFromDevice = Onof_Internal;

                if (bOn_Internal && !onValueFromDevice || !bOn_Internal)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn_Internal);
                }

                hidCtrl_External.GetIsKeyboardLEDOn(ref Onof_External);
                bool onValueFromDevice_Ext = Onof_External;
                if (bOn_External && !onValueFromDevice_Ext || !bOn_External)
                {
                    hidCtrl_External.SetKeyboardOnOff(bOn_External);
                }

                if (bOn_Internal || bOn_External)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn_Internal);
                    hidCtrl_External.SetKeyboardOnOff(bOn_External);
                }

                IsEnabledInternal = bOn_Internal;
                IsEnabledExternal = bOn_External;

                bSavePersonal = true;

                if (bOn_Internal || bOn_External)
                {
                    IsEnabled = true;
                }
                if (!bOn_Internal && !bOn_External)
                {
                    // With both sides off, the section selection is also cleared, which hides the
                    // colour picker.
                    IsEnabled = false;

                    /* Remove the LED Color Section Square */
                    SelectedLEDColor = -1;
                    RaisePropertyChanged(() => SelectedLEDColor);
                }

                UpdateOnOFFMode();

                UserManager.Instance.UserSettingsIO.SetLightingEnabled(device.DeviceName, bOn_Internal);
            }
        }

        public void GetLEDOnOFF(bool bOn_Internal, bool bOn_External)
        {
            // Same device writes and view updates as SetLEDOnOFF, except that the colour section
            // selection is kept when both sides turn off.
            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                hidCtrl_Internal.GetIsKeyboardLEDOn(ref Onof_Internal);
                bool onValueFromDevice = Onof_Internal;

                if (bOn_Internal && onValueFromDevice == false || bOn_Internal == false)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn_Internal);
                }

                hidCtrl_External.GetIsKeyboardLEDOn(ref Onof_External);
                bool onValueFromDevice_Ext = Onof_External;
                if (bOn_External && onValueFromDevice_Ext == false || bOn_External == false)
                {
                    hidCtrl_External.SetKeyboardOnOff(bOn_External);
                }

                if (bOn_Internal || bOn_External)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn_Internal);
                    hidCtrl_External.SetKeyboardOnOff(bOn_External);
                }

                IsEnabledInternal = bOn_Internal;
                IsEnabledExternal = bOn_External;

                bSavePersonal = true;

                if (bOn_Internal || bOn_External)
                {
                    IsEnabled = true;
                }
                if (!bOn_Internal && !bOn_External)
                {
                    IsEnabled = false;
                }

                UpdateOnOFFMode();

                UserManager.Instance.UserSettingsIO.SetLightingEnabled(device.DeviceName, bOn_Internal);
            }
        }

        private void TextEnterKeyDown(KeyEventArgs e)
        {
            // Only Enter acts. Text that does not parse is replaced by the saved count; a number
            // different from the saved count is applied through ChangeNumberofExternalLED, which
            // clamps it.
            if (e.Key == Key.Return)
            {
                uint value = LoadLastSavedExternalLEDCount(device.DeviceName);
                uint typed;
                if (!UInt32.TryParse(CheckTextBox, out typed))
                {
                    CheckTextBox = value.ToString();
                }
                else if (typed != value)
                {
                    ChangeNumberofExternalLED();
                }
            }
        }

        /// <summary>
        /// Losing focus applies the count the same way as Enter; text that does not parse as an
        /// unsigned integer is replaced by the saved count.
        /// </summary>
        private void text_LostFocus(object parameter)
        {
            uint currentNum;
            uint savedNum = LoadLastSavedExternalLEDCount(device.DeviceName);
            if (!UInt32.TryParse(CheckTextBox, out currentNum))
            {
                CheckTextBox = savedNum.ToString();
                return;
            }

            if (currentNum != savedNum)
            {
                ChangeNumberofExternalLED();
            }
        }

        public void CalculateNumberOfLEDsForExternal()
        {
            // Clamps the strip length: below 10 becomes TotalNumLeds_External (10), and above 100
            // becomes 100. For example, "4" becomes "10", "250" becomes "100", and "42" stays. The
            // text must parse, since UInt32.Parse throws otherwise.
            uint nLedCount = UInt32.Parse(CheckTextBox);

            if (nLedCount == 0 || nLedCount < 10)
            {
                nLedCount = TotalNumLeds_External;
            }
            else if (nLedCount > 100)
            {
                nLedCount = 100;
            }

            CheckTextBox = nLedCount.ToString();
            RaisePropertyChanged(() => CheckTextBox);
        }

        // To set the View On at expand time if any one of external and internal is on.
        public void SetLedOnInternal()
        {
            // Only the view is updated; the device is not written.
            IsEnabled = true;
            IsEnabledInternal = true;
            UpdateOnOFFMode();
        }

        public void SetLedOnExternal()
        {
            IsEnabled = true;
            IsEnabledExternal = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode();
        }

        public void SetLEDOnOFF_Internal(bool bOn)
        {
            // Writes the internal side and its check box only; with no internal controller nothing
            // changes. The master switch is left to the caller, as ExecuteLEdOnOf does before
            // calling this.
            if (hidCtrl_Internal != null)
            {
                if (!bOn)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn);
                }

                if (bOn)
                {
                    hidCtrl_Internal.SetKeyboardOnOff(bOn);
                }

                IsEnabledInternal = bOn;
                bSavePersonal = true;
                UpdateOnOFFMode();
            }
        }

        public void SetLEDOnOFF_External(bool bOn)
        {
            // Same as SetLEDOnOFF_Internal, for the external strip.
            if (hidCtrl_External != null)
            {
                if (!bOn)
                {
                    hidCtrl_External.SetKeyboardOnOff(bOn);
                }

                if (bOn)
                {
                    hidCtrl_External.SetKeyboardOnOff(bOn);
                }

                IsEnabledExternal = bOn;
                 bSavePersonal = true;
                UpdateOnOFFMode();
            }
        }

        /// <summary>
        /// Scalability Features in Lighting Page
        /// </summary>

        public void PatternChooseColorSectionFunction(CTLED_Pattern ShowHideDependonPattern)
        {
            // Chooses how many colour sections the pattern shows and rebuilds them from the
            // device. Wave and Pulse get Five on the internal side and Seven on the external one;
            // Aurora and Cycle get none; one-group SOLO gets one; nine-group SOLO gets Five or
            // Seven by side.
            if (ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_WAVE || ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_PULSE)
            {
                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    CurrentColorSectionCount = EColorSectionCount.Five;
                    RaisePropertyChanged(() => CurrentColorSectionCount);
                    InitalizeColorSections();
                }
                else
                {
                    CurrentColorSectionCount = EColorSectionCount.Seven;
                    InitalizeColorSections();
                }
            }

            if (ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_AURORA || ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_CYCLE)
            {
                CurrentColorSectionCount = EColorSectionCount.Zero;
                RaisePropertyChanged(() => CurrentColorSectionCount);
                InitalizeColorSections();
            }

            else if (ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorGroups == 1)
            {
                CurrentColorSectionCount = EColorSectionCount.One;
                RaisePropertyChanged(() => CurrentColorSectionCount);
                InitalizeColorSections();
            }
            else if (ShowHideDependonPattern == CTLED_Pattern.LED_PATTERN_SOLO && IsColorGroups == 9)
            {
                if (CurrentLEDDevice == LEDDevice.Internal)
                {
                    CurrentColorSectionCount = EColorSectionCount.Five;
                    RaisePropertyChanged(() => CurrentColorSectionCount);
                    InitalizeColorSections();
                }
                else
                {
                    CurrentColorSectionCount = EColorSectionCount.Seven;
                    RaisePropertyChanged(() => CurrentColorSectionCount);
                    InitalizeColorSections();
                }
            }
            // Any non-empty result clears the selection, so the picker hides until a section is
            // picked again.
            if (ColorSections.Count == 0)
            {
                return;
            }
            SelectedLEDColor = -1;
            RaisePropertyChanged(() => SelectedLEDColor);
        }

        private void InitalizeColorSections()
        {
            // Rebuilds ColorSections from the selected side's controller. One section takes the
            // solo colour; several take the group colours. When the colour read fails,
            // placeholders are used instead. With a count of zero, the collection is left empty.
            bool pattrmodeInt = false;
            bool pattrmodeExt = false;

            // This global-mode read is only logged; it does not affect the sections built below.
            if (hidCtrl_Internal.GetIsLEDPatternModeGlobal(ref pattrmodeInt))
                Util.PrintDebug("bGlobalPatternMode =" + pattrmodeInt);

            Boolean LEDGroupColorUpdateValue = true;

            if (CurrentLEDDevice == LEDDevice.Internal)
            {

                if (CurrentColorSectionCount == EColorSectionCount.One)
                {
                    if (hidCtrl_Internal.GetGlobalLEDColorForDravenInternal(LEDGroupColorUpdateValue))
                    {
                        ColorSections.Clear();
                        byte local_Alpha = 0x00;
                        byte local_Red = 0x00;
                        byte local_Green = 0x00;
                        byte local_Blue = 0x00;
                        local_Alpha = hidCtrl_Internal.KBSoloAlpha0;
                        local_Red = hidCtrl_Internal.KBSoloRed0;
                        local_Green = hidCtrl_Internal.KBSoloGreen0;
                        local_Blue = hidCtrl_Internal.KBSoloBlue0;
                        Color colorObj = new Color();
                        colorObj = Color.FromArgb(local_Alpha, local_Red, local_Green, local_Blue);
                        var colorSection = new ColorSectionViewModel { Color = colorObj };

                        ColorSections.Add(colorSection);
                    }
                    else
                    {
                        ColorSections.Clear();
                        Color colorObj = new Color();
                        // The fallback single section is a dark grey with 0x24 in each channel.
                        colorObj = Color.FromRgb(0x24, 0x24, 0x24);
                        var colorSection = new ColorSectionViewModel { Color = colorObj };
                        ColorSections.Add(colorSection);
                    }
                }
                else
                {
                    if (hidCtrl_Internal.GetGlobalLEDColorForDravenInternal(LEDGroupColorUpdateValue))
                    {
                        ColorSections.Clear();

                        for (int i = 0; i < (int)CurrentColorSectionCount; ++i)
                        {
                            byte local_Alpha = 0x00;
                            byte local_Red = 0x00;
                            byte local_Green = 0x00;
                            byte local_Blue = 0x00;

                            // Reflection lets one loop read the numbered fields KBGroup0Alpha0,
                            // KBGroup0Red0 and so on. GetField returns null for a name that does
                            // not exist, so a section count above the fields HIDControl defines
                            // throws here.
                            local_Alpha = (byte)typeof(HIDControl).GetField("KBGroup0Alpha" + i).GetValue(hidCtrl_Internal);
                            local_Red = (byte)typeof(HIDControl).GetField("KBGroup0Red" + i).GetValue(hidCtrl_Internal);
                            local_Green = (byte)typeof(HIDControl).GetField("KBGroup0Green" + i).GetValue(hidCtrl_Internal);
                            local_Blue = (byte)typeof(HIDControl).GetField("KBGroup0Blue" + i).GetValue(hidCtrl_Internal);

                            Color colorObj = new Color();
                            colorObj = Color.FromArgb(local_Alpha, local_Red, local_Green, local_Blue);
                            var colorSection = new ColorSectionViewModel { Color = colorObj };

                            ColorSections.Add(colorSection);
                        }

                    }
                    else
                    {
                        ColorSections.Clear();
                        for (int i = 0; i < (int)CurrentColorSectionCount; ++i)
                        {
                            Color colorObj = new Color();
                            // The fallback is a ramp of greys from black in steps of 36. For
                            // example, a count of 5 gives 0, 36, 72, 108 and 144, and a count of 7
                            // reaches 216, still within a byte.
                            colorObj = Color.FromRgb((byte)(i * 36), (byte)(i * 36), (byte)(i * 36));
                            var colorSection = new ColorSectionViewModel { Color = colorObj };
                            ColorSections.Add(colorSection);
                        }

                    }
                }
            }

            else
            {
                if (hidCtrl_External.GetIsLEDPatternModeGlobal(ref pattrmodeExt))
                    Util.PrintDebug("bGlobalPatternModeEx =" + pattrmodeExt);

            if (CurrentColorSectionCount == EColorSectionCount.One)
            {
                    // The external colour read also takes the current strip length.
                    if (hidCtrl_External.GetGlobalLEDColorForDravenExternal(LEDGroupColorUpdateValue, UInt32.Parse(CheckTextBox)))
                    {
                        ColorSections.Clear();
                        byte local_Alpha = 0x00;
                        byte local_Red = 0x00;
                        byte local_Green = 0x00;
                        byte local_Blue = 0x00;
                        local_Alpha = hidCtrl_External.KBSoloAlpha0;
                        local_Red = hidCtrl_External.KBSoloRed0;
                        local_Green = hidCtrl_External.KBSoloGreen0;
                        local_Blue = hidCtrl_External.KBSoloBlue0;
                        Color colorObj = new Color();
                        colorObj = Color.FromArgb(local_Alpha, local_Red, local_Green, local_Blue);
                        var colorSection = new ColorSectionViewModel { Color = colorObj };

                        ColorSections.Add(colorSection);
                    }
                    else
                    {
                        ColorSections.Clear();
                        Color colorObj = new Color();
                        colorObj = Color.FromRgb(0x24, 0x24, 0x24);
                        var colorSection = new ColorSectionViewModel { Color = colorObj };
                        ColorSections.Add(colorSection);
                    }
                }
            else
                {
					if (hidCtrl_External.GetGlobalLEDColorForDravenExternal(LEDGroupColorUpdateValue, UInt32.Parse(CheckTextBox)))
                    {
                        ColorSections.Clear();
                        for (int i = 0; i < (int)CurrentColorSectionCount; ++i)
                        {
                            byte local_Alpha = 0x00;
                            byte local_Red = 0x00;
                            byte local_Green = 0x00;
                            byte local_Blue = 0x00;

                            local_Alpha = (byte)typeof(HIDControl).GetField("KBGroup0Alpha" + i).GetValue(hidCtrl_External);
                            local_Red = (byte)typeof(HIDControl).GetField("KBGroup0Red" + i).GetValue(hidCtrl_External);
                            local_Green = (byte)typeof(HIDControl).GetField("KBGroup0Green" + i).GetValue(hidCtrl_External);
                            local_Blue = (byte)typeof(HIDControl).GetField("KBGroup0Blue" + i).GetValue(hidCtrl_External);

                            Color colorObj = new Color();
                            colorObj = Color.FromArgb(local_Alpha, local_Red, local_Green, local_Blue);
                            var colorSection = new ColorSectionViewModel { Color = colorObj };

                            ColorSections.Add(colorSection);
                        }

                    }
					else
					{
						ColorSections.Clear();
						for (int i = 0; i < (int)CurrentColorSectionCount; ++i)
						{
							Color colorObj = new Color();
							colorObj = Color.FromRgb((byte)(i * 36), (byte)(i * 36), (byte)(i * 36));
							var colorSection = new ColorSectionViewModel { Color = colorObj };
							ColorSections.Add(colorSection);
						}
						
					}
				}
            }
           
        }

        private void MouseDown(object e)
        {
            // Moves keyboard focus to the clicked grid. Any other parameter is ignored, and errors
            // while focusing are swallowed.
            try
            {
                if (e is Grid)
                {
                    (e as Grid).Focus();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Color Swatch Handling
        /// </summary>

        private void RestoreColorSwatches()
        {
            // Loads the swatches saved for this device name, and a null result keeps the current
            // collection. Adding stays allowed while the count is below the integer value of
            // CurrentColorPredefinedCount.
            List<Color> colorSwatches = UserManager.Instance.UserSettingsIO.GetColorSwatches(device.DeviceName);
            if (colorSwatches != null)
            {
                CustomColors.Clear();
                colorSwatches
                    .Select(c => new ColorSwatch { Color = c })
                    .ToList()
                    .ForEach(e => CustomColors.Add(e));
            }

            CanAddColor = CustomColors.Count < (int)CurrentColorPredefinedCount;

            RaisePropertyChanged(() => CanAddColor);
        }
        private void RestoreEnabledState()
        {
            try
            {
                // Applies the stored on/off flag to both sides. Errors are logged instead of
                // thrown.
                bool isOn = UserManager.Instance.UserSettingsIO.GetLightingEnabled(device.DeviceName);
                SetLEDOnOFF(isOn, isOn);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to get led button state from device", ex);
            }
        }

        private async Task<bool> GetLightingEnabled()
        {
            return await lightingFeature.IsEnabled();
        }
        private void AddColorSwatch(object parameter)
        {
            // Appends the picker's colour while under the cap, then saves the whole swatch list
            // for this device name.
            if (CustomColors.Count < (int)CurrentColorPredefinedCount)
            {
                CustomColors.Add(new ColorSwatch { Color = SelectedColor });

                CanAddColor = CustomColors.Count < (int)CurrentColorPredefinedCount;

                RaisePropertyChanged(() => CanAddColor);

                UserManager.Instance.UserSettingsIO.SetColorSwatches(device.DeviceName, CustomColors.Select(c => c.Color).ToList());
            }
        }

        private void RemoveColorSwatch(object parameter)
        {
            // Parameters that are not swatches are ignored. A removal frees room, so CanAddColor
            // is recomputed and the list is saved again.
            if (parameter is ColorSwatch)
            {
                CustomColors.Remove((ColorSwatch)parameter);

                CanAddColor = CustomColors.Count < (int)CurrentColorPredefinedCount;

                RaisePropertyChanged(() => CanAddColor);

                UserManager.Instance.UserSettingsIO.SetColorSwatches(device.DeviceName, CustomColors.Select(c => c.Color).ToList());
            }
        }
        private void OnAppShuttingDown(object sender, EventArgs args)
        {
            CloseLighting();
        }

        private void OnLightingStateChanged(Object parameters)
        {
            try
            {
                RestoreLightingColor();
            }
            catch (Exception e)
            {
                Logger.Info("Failed retrieving enabled state of lighting feature", e);
            }
        }

        protected void RestoreLightingColor()
        {
            try
            {
            }
            catch (Exception e)
            {
                Logger.Error("Failed retrieving color from device", e);
                SelectedColor = RetrieveFallbackColor();
            }
        }

        private Color RetrieveFallbackColor()
        {
            // Parses the colour text that EffectValueAction saves. A missing or unparseable value
            // gives white.
            string presetIdString = UserManager.Instance.UserSettingsIO.GetLightingPresetId(device.DeviceName);
            if (!string.IsNullOrEmpty(presetIdString))
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(presetIdString);
                }
                catch
                {
                }
            }

            return Colors.White;
        }

        protected virtual void AddNewProfile(object parameters)
        {
            // When the manager has no profile list, nothing is added.
            if (null == LEDprofileManager?.GetProfileList())
            {
                return;
            }

            // Picks a default name that no non-factory profile uses, ignoring case, by appending
            // 1, 2 and so on to the localized base name. For example, with "X" and "X1" taken, the
            // name becomes "X2".
            String NewName = Utility.GetLocalizedValue<String>("resNewLightingProfile");

            bool bConflict = false;
            int i = 0;
            do
            {
                String TempNewName = NewName;
                if (i > 0)
                    TempNewName += i;

                bConflict = false;
                foreach (LEDPresetInfo item in listLEDProfiles)
                {
                    if (item.DisplayName.ToLower() == TempNewName.ToLower() && item.PresetType != LEDPresetType.PresetTypeFactory)
                    {
                        bConflict = true;
                        i++;
                        break;
                    }
                }
                if (!bConflict)
                    NewName = TempNewName;
            } while (bConflict == true);

            if (bConflict == true)
            {
                /**
                 * Confirm overwrite profile
                 **/
                if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrConfirmOverwriteProfile"), "Sound Blaster Connect", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            /**
             * Check duplicate name
             **/
            if (Utility.CreateRenameProfilePreset(true, "resStrAddNew", "resEnterProfileName", ref NewName,
                null, null, listLEDProfiles) == false)
                return;

            // A false result from the name dialog has already returned without saving. Sub IDs are
            // handed out downward from nSmallestSubID, and once it reaches 0,
            // GetSuitableUserSavedSubID looks for a free gap instead.
            UInt32 nLightingMainID = Uint_UserCreatedProfileID;
            UInt32 nLightingSubID = 0;

            if (nSmallestSubID == 0)
            {
                nLightingSubID = GetSuitableUserSavedSubID();
            }
            else if (nSmallestSubID > 0)
            {
                nSmallestSubID = nSmallestSubID - 1;
                nLightingSubID = nSmallestSubID;
            }

            // A sub ID equal to nMaxSubID is not used for a user profile; the search restarts one
            // below it. For example, when GetSuitableUserSavedSubID finds no user profile at 63
            // and returns 63, this drops to 62 and FindSuitableSubIDAfterAddingAndDeletingMax
            // walks down from there.
            if (nLightingSubID == nMaxSubID)
            {
                nLightingSubID--;
                nLightingSubID = FindSuitableSubIDAfterAddingAndDeletingMax(nLightingSubID);
            }

            // The sentinel means no free sub ID was found, and the user has already been shown the
            // limit message.
            if (nLightingSubID != Insufficient_Storage)
            {
                // Add the preset
                SaveLightingProfileDraven(NewName, nLightingMainID, nLightingSubID);
            }
        }

        // Common Function for Personal and Custom Profile
        public Boolean SaveLightingProfileDraven(string ANewName, UInt32 nLightingMainID, UInt32 nLightingSubID)
        {
            Boolean bRetval = false;

            // Replaces any non-factory profile with the same name, snapshots both controllers into
            // a new preset pair with the given IDs and saves it. It then points both controllers
            // at those IDs and reloads the lists. Returns true once both controllers have been
            // switched.
            DeleteProfile(ANewName, nLightingMainID, nLightingSubID);
            LEDPresetInfo presetInfoInternal = SetupPresetInfo(ANewName, nLightingMainID, nLightingSubID, true);
            LEDPresetInfo presetInfoExternal = SetupPresetInfo(ANewName, nLightingMainID, nLightingSubID, false);

            LEDprofileManager.SaveNewProfile(LEDPresetInfosToProfile(presetInfoInternal, presetInfoExternal, Profile.ProfileType.User), "");

            if (hidCtrl_Internal != null && hidCtrl_External != null)
            {
                // The pair is inserted at the front of both lists together, keeping them aligned;
                // RefreshProfileList then reloads and re-sorts them from the manager.
                listLEDProfiles.Insert(0, presetInfoInternal);
                listExternalLEDProfiles.Insert(0, presetInfoExternal);

                bool savedUpdateUI = bUpdateUI;
                bUpdateUI = true;

                Util.PrintDebug("SaveLightingProfile, after Set profile shortname: " + ANewName);

                hidCtrl_Internal.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID); hidCtrl_External.SetKeyboardProfileIDs(nLightingMainID, nLightingSubID);

                RaisePropertyChanged(() => listLEDProfiles); 
                RefreshProfileList();

                bRetval = true;
                bUpdateUI = savedUpdateUI;
            }

            return bRetval;
        }

        private UInt32 GetSuitableUserSavedSubID()
        {
            // Walks the sorted list backwards, so user profiles (main ID 127) are seen from the
            // highest sub ID down, against a candidate that starts at 63. A profile equal to the
            // candidate pushes it down by one; the first profile below the candidate shows a free
            // gap, and the candidate is returned. For example, user sub IDs 0, 61, 62 and 63 lower
            // the candidate to 60, which is greater than 0, so 60 is returned. With no gap found,
            // the result is 0.
            uint nLightingSubID = nMaxSubID;

            UInt32 nGivenID = nMaxSubID;
            bool isSubIDValid = false;

            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                if (listLEDProfiles[i].PresetID == String_UserCreatedProfileID)
                {
                    if (!string.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                    {
                        UInt32 profileSubID = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);

                        if (nGivenID == profileSubID)
                        {
                            nGivenID = nGivenID - 1;
                        }
                        else if (nGivenID > profileSubID)
                        {
                            isSubIDValid = true;
                            nLightingSubID = nGivenID;
                            break;
                        }
                    }
                }
            }
            if (isSubIDValid == false)
            {
                nLightingSubID = 0;
            }
            return nLightingSubID;
        }

        private UInt32 FindSuitableSubIDAfterAddingAndDeletingMax(UInt32 ID)
        {
            // Starts from the given candidate and walks user profiles from the highest sub ID
            // down, lowering the candidate on each match. The candidate is returned if any visited
            // profile differs from it. If every visited profile matched, or there were none,
            // Insufficient_Storage is returned and the limit message is shown. For example,
            // candidate 62 with profiles 62 and 10 gives 61, since 10 differs.
            uint nLightingSubID = ID;

            bool No_suitableSubIDFound = false;
            for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
            {
                if (listLEDProfiles[i].PresetID == String_UserCreatedProfileID)
                {
                    if (!string.IsNullOrEmpty(listLEDProfiles[i].SubPresetID))
                    {
                        UInt32 profileSubID = Convert.ToUInt32(listLEDProfiles[i].SubPresetID);

                        if (nLightingSubID == profileSubID)
                        {
                            nLightingSubID = nLightingSubID - 1;
                        }
                        else if (nLightingSubID != profileSubID)
                        {
                            No_suitableSubIDFound = true;
                        }
                    }
                }
            }
            if (No_suitableSubIDFound == false)
            {
                nLightingSubID = Insufficient_Storage;

                String alertText;
                alertText = GetResourceString("resStrProfileMax");
                Utility.ShowMessageBox(alertText, "Sound Blaster Connect", MessageBoxButton.OK);
            }
            return nLightingSubID;
        }

        // Common Function for presetinfo
        private LEDPresetInfo SetupPresetInfo(string name, UInt32 nMainID, UInt32 nSubID, Boolean bInternal)
        {
            // Builds a custom preset with the given name and IDs and fills it from the live
            // device: the internal side with 5 LEDs, matching TotalNumLeds_Internal, and the
            // external side with the current strip length.
            LEDPresetInfo presetInfo;

            presetInfo = new LEDPresetInfo(1, 8);
            presetInfo.DisplayName = name;
            presetInfo.PresetID = nMainID.ToString();
            presetInfo.SubPresetID = nSubID.ToString();
            presetInfo.PresetType = LEDPresetType.PresetTypeCustom;

            if (bInternal == true)
            { GetCurrentPresetInfo(ref presetInfo, 5, bInternal); }
            else
            { GetCurrentPresetInfo(ref presetInfo, UInt32.Parse(CheckTextBox), bInternal); }

            return presetInfo;
        }

        private void GetCurrentPresetInfo(ref LEDPresetInfo APresetInfo, uint NumberOfLEDs, Boolean isInternal)
        {
            HIDControl check_HidCtrl;
            uint Number_Of_LEDs = NumberOfLEDs;

            if (isInternal)
            { check_HidCtrl = hidCtrl_Internal; }
            else
            { check_HidCtrl = hidCtrl_External; }

            // The preset's global flag copies the controller's current mode, and the colour read
            // below uses that flag. Per-key data is cleared before returning.
            Boolean bInt = check_HidCtrl.bGlobalPatternMode;

            APresetInfo.GlobalPattern = bInt;

            if (isInternal)
            {
                check_HidCtrl.GetGlobalLEDColorForKeyboard(APresetInfo.GlobalPattern, ref APresetInfo);
            }
            else
            {
                check_HidCtrl.GetGlobalLEDColorForExternalDraven(APresetInfo.GlobalPattern, Number_Of_LEDs, ref APresetInfo);
            }

            APresetInfo.nNumIndividualKeys = 0;
            APresetInfo.individualKeyInfo = null;
        }

        private uint LoadLastSavedExternalLEDCount(string productId)
        {
            return UserManager.Instance.UserSettingsIO.GetExternalLEDCount(productId);
        }

        public void CloseLighting()
        {
            // Saving before closing the app
            SaveExternalLEDCount(device.DeviceName, UInt32.Parse(CheckTextBox));

            // Callbacks are unregistered before each controller is released, and the fields are
            // set to null, which OnSelectedEndpointsChanged takes as its cue to reconnect. A
            // second call only saves the count again, since both fields are then null.
            if (hidCtrl_Internal != null)
            {
                hidCtrl_Internal.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
                Disconnect_HID(hidCtrl_Internal);
                hidCtrl_Internal = null;
            }
            if (hidCtrl_External != null)
            {
                hidCtrl_External.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
                Disconnect_HID(hidCtrl_External);
                hidCtrl_External = null;
            }
        }

        public void ChangeNumberofExternalLED()
        {
            // The strip length is passed when a controller is opened, so a new count means closing
            // and reopening the external controller. The current profile IDs are read before
            // closing, and that profile's external settings are written to the new controller with
            // the new length. Both sides then move to the Personal slot, and the result is saved
            // as Personal.
            bool savedUpdateUI = bUpdateUI;
            bUpdateUI = true;
            CalculateNumberOfLEDsForExternal();
            SaveExternalLEDCount(device.DeviceName, UInt32.Parse(CheckTextBox));

            UInt32 nMainID = 0; UInt32 nSubID = 0;
            hidCtrl_External.GetCurrentKeyboardProfileID(ref nMainID, ref nSubID);

            hidCtrl_External.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
            Disconnect_HID(hidCtrl_External);
            hidCtrl_External = Connect_HID(LedInfoFlag_External, UInt32.Parse(CheckTextBox));
            // If reopening fails, the whole page is closed, including the internal controller, and
            // the guard is restored before returning.
            if (hidCtrl_External == null)
            {
                CloseLighting();
                IsPageAvailable = false;
                bUpdateUI = savedUpdateUI;
                return;
            }
            hidCtrl_External.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);

            // Looked up before the switch to Personal, using the old IDs; the result is null if
            // they match no external preset.
            LEDPresetInfo presetInfoExternal = listExternalLEDProfiles.FirstOrDefault(e => e.PresetID == nMainID.ToString()
                                                                        && e.SubPresetID == nSubID.ToString());
            nMainID = 126; nSubID = nMaxSubID;
            hidCtrl_External.SetKeyboardProfileIDs(nMainID, nSubID);
            hidCtrl_Internal.SetKeyboardProfileIDs(nMainID, nSubID);
            hidCtrl_External.SetKeyboardUserProfile_DravenExternal(presetInfoExternal, UInt32.Parse(CheckTextBox));

            GetValueFromHID();
            SetLEDOnOFF_External(true);

            bNeedToSavePersonal = true;
            SavePersonalProfileIfNecessary();
            RefreshProfileList();

            bUpdateUI = savedUpdateUI;
        }

        public HIDControl Connect_HID(uint LedInfoFlag_Internal, uint TotalNumLeds_Internal)
        {
            // The parameter names repeat the field names, but they take whatever flag and LED
            // count the caller passes. The product ID is the first two bytes of the first
            // endpoint's subsystem ID as BitConverter lays them out, which on a little-endian
            // machine are its low 16 bits; for example, 0x12345678 gives 0x5678. With no endpoints
            // it is 0.
            MalcolmLegacy.CTPRODUCTIDINFO tProdInfo = new MalcolmLegacy.CTPRODUCTIDINFO();

            string szDeviceID = "Malcolm";

            //TALRERIO DEVICE
            tProdInfo.infoProduct.infoProductUSB.dwVendorID = VID_PCIE_TALRERIO;
            // Getting the ProductID for the corresponding VendorID
            tProdInfo.infoProduct.infoProductUSB.dwProductID = (UInt32)(device.DeviceEndpoints?.Any() == true ? BitConverter.ToUInt16(BitConverter.GetBytes(device.DeviceEndpoints[0].HardwareInfo.SubsystemId), 0) : 0);

            HIDControl result_HIDCtrl = new HIDControl(tProdInfo, szDeviceID, LedInfoFlag_Internal, TotalNumLeds_Internal, false);

            // A controller whose inner handle is null did not open, and null is returned so
            // callers treat it as a failed connection.
            if (result_HIDCtrl.HIDCtrl == null)
            {
                return null;
            }

            return result_HIDCtrl;
        }

        public HIDControl Disconnect_HID(HIDControl hidCtrl)
        {
            // Uninitializes the controller and always returns null, so callers can clear their
            // field with the result.
            hidCtrl.Uninitialize();

            hidCtrl = null;
            return null;
        }

        private void OnDeviceUnitStateChanged(DeviceUnitState deviceUnitState)
        {
            Logger.Debug($"OnDeviceUnitStateChanged {deviceUnitState}");

            // Busy closes both controllers and hides the page. Ready only shows the page again and
            // does not reopen the controllers.
            switch (deviceUnitState)
            {
                case DeviceUnitState.Ready:
                    IsPageAvailable = true;
                    break;
                case DeviceUnitState.Busy:
                    IsPageAvailable = false;
                    CloseLighting();
                    break;
                default:
                    break;
            }
        }

        private void SaveExternalLEDCount(string productId, uint ledCount)
        {
            UserManager.Instance.UserSettingsIO.SetExternalLEDCount(productId, ledCount);
        }

        private List<ColorGroup> GetSingleColorGroup(Color color)
        {
            // One group holding a single layer of the given colour.
            List<ColorGroup> colorGroups = new List<ColorGroup>();

            ColorGroup colorGroup = new ColorGroup();
            colorGroup.ColorLayers = new List<ColorLayer>();
            ColorLayer colorLayer = new ColorLayer();
            colorLayer.Color = color;
            colorGroup.ColorLayers.Add(colorLayer);

            colorGroups.Add(colorGroup);
            return colorGroups;
        }

        private List<ColorGroup> GetMultiColorGroup(List<Color> colors)
        {
            // All colours go into layers of a single group, in list order, not one group per
            // colour.
            List<ColorGroup> colorGroups = new List<ColorGroup>();

            ColorGroup colorGroup = new ColorGroup();
            colorGroup.ColorLayers = new List<ColorLayer>();
            foreach(var color in colors)
            {
                ColorLayer colorLayer = new ColorLayer();
                colorLayer.Color = color;
                colorGroup.ColorLayers.Add(colorLayer);
            }

            colorGroups.Add(colorGroup);

            return colorGroups;
        }

        private void UpdateControlsVisibility(CTLED_Pattern motion)
        {
            // INVALID leaves every flag as it was. Otherwise speed is hidden only for SOLO,
            // colours are hidden for Cycle and Aurora, and direction is shown only for Wave.
            if (motion == CTLED_Pattern.INVALID)
            {
                return;
            }
            IsSingleColor = CheckIsSingleColor(motion);
            if (motion == CTLED_Pattern.LED_PATTERN_SOLO)
            {
                IsSpeedAvailable = false;
            }
            else
            {
                IsSpeedAvailable = true;
            }

            if (motion == CTLED_Pattern.LED_PATTERN_CYCLE ||
                motion == CTLED_Pattern.LED_PATTERN_AURORA)
            {
                IsColorAvailable = false;

            }
            else
            {
                IsColorAvailable = true;
            }

            if (motion == CTLED_Pattern.LED_PATTERN_WAVE)
            {
                IsDirectionAvailable = true;

            }
            else
            {
                IsDirectionAvailable = false;

            }

            RaisePropertyChanged(() => IsSingleColor);
            RaisePropertyChanged(() => IsSpeedAvailable);
            RaisePropertyChanged(() => IsColorAvailable);
            RaisePropertyChanged(() => IsDirectionAvailable);
        }

        private Boolean CheckIsSingleColor(CTLED_Pattern motion)
        {
            // Wave and Cycle are multi-colour; every other pattern, including Pulse and Aurora,
            // counts as single colour here.
            if (motion == CTLED_Pattern.LED_PATTERN_WAVE ||
                motion == CTLED_Pattern.LED_PATTERN_CYCLE)
            {
                return false;
            }

            return true;
        }
    }
}

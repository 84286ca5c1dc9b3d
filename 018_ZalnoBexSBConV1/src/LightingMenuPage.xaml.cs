/*
 * Drives the LED lighting of one HID device through hidCtrl. It mirrors the device's on/off state,
 * active slot, pattern, speed, wave direction and group colours into this WPF page, and writes
 * user edits back to the device. Lighting profiles come from a JSON profile manager into
 * listLEDProfiles, which is sorted and shown row by row in listBoxSW; firmware slots 1-4 appear in
 * listBox when the device has them. Most user edits go through InsertPersonalDatatoLastListBox,
 * which records the current device state as a "Personal" profile, or, with auto-save, only marks
 * the current profile dirty. While code changes controls itself it sets bUpdateUI, so the
 * selection and value handlers skip writing those changes back. Device callbacks registered in the
 * constructor have matching unregister calls in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Talrerio.Platform.HIDMgr;
using ZalnoBex.UI.Framework.UserControls;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.FirmwareProfile;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Defaults;

namespace ZalnoBex.SBConV1
{
  /// <summary>
  /// LightingMenuPage.xaml 的互動邏輯
  /// </summary>
  public partial class LightingMenuPage : UserControl, INotifyPropertyChanged
  {

    /// <summary>
    /// Set in the constructor from the device name and left empty for any other name.
    /// SaveLEDPresetXML refuses to write when it is empty, and every switch on it (picker layout,
    /// colour-group count, main picture, grouping calls) falls through to its default branch.
    /// </summary>
    private string HardwareID = "";    
    /// <summary>
    /// The constructor already synced the controls, so the first Loaded event only clears this
    /// flag; every later Loaded re-reads the device through UpdateControls.
    /// </summary>
    bool bFirstLaunch = true;
    /// <summary>
    /// Device access object from the constructor argument. Most methods call it without a null
    /// check, so the page expects a live controller for its whole lifetime.
    /// </summary>
    Talrerio.Platform.HIDMgr.HIDControl hidCtrl;

    // nProfileNameMaxLen is obtained by calling GetTalrerioLedSlotProfileNameMaxLength. Currently (27 DEC 2017), this value is 16.
    int nProfileNameMaxLen = 16;

    /// <summary>
    /// Raised from cbLEDONOFFMode after the device reports an on/off change, once the controls have
    /// been updated.
    /// </summary>
    public delegate void LightingOnOffDelegate();
    public event LightingOnOffDelegate LightOnOffChangedHandler;

    /// <summary>
    /// Raised when CurrentPresetName changes and again when the display name changes, so a single
    /// profile switch can raise it twice.
    /// </summary>
    public delegate void LightingProfileChangedDelegate();
    public event LightingProfileChangedDelegate LightingProfileChangedHandler;
    
    /// <summary>
    /// Guard flag set while the code itself changes controls, so the SelectionChanged and
    /// ValueChanged handlers do not treat those changes as user input. Helpers save the old value
    /// and restore it rather than clearing it, because they run nested inside other guarded calls.
    /// </summary>
    bool bUpdateUI = false;
    /// <summary>
    /// Set by the first Loaded event. Until then AuroraSpeed_ValueChanged only updates the slider
    /// text and sends no timing to the device.
    /// </summary>
    bool bPageReady = false;
    int bFirstClick = 0;
    /// <summary>
    /// Number of colour groups in the current pattern. 1 means solo static colour. It is re-read
    /// from the device for STATIC and taken from GetNonSoloColorGroup for other patterns, and it is
    /// written into saved presets as ColorGroups.
    /// </summary>
    uint NumColorGroup = 7;
    /// <summary>
    /// Avatar file name chosen by GetAvatarImageWithPatternForPersonal, for example "Wave.png". It
    /// is stored in every preset saved from the current device state.
    /// </summary>
    string CurrentImageJPGName = "";
    Image imp = new Image();
    /// <summary>
    /// Builds the item collection behind listBoxSW. Each AddMyItem/UpdatePersonalItem call returns
    /// the collection, which is kept in tasks and re-bound as ItemsSource.
    /// </summary>
    Task profileRows = new Task();
    /// <summary>
    /// Builds the item collection behind the firmware slot list (listBox), one row per slot 1-4 in
    /// slot order.
    /// </summary>
    Task1 tak1 = new Task1();

    /// <summary>
    /// Becomes true once a Personal row has been appended to listBoxSW; later edits then update
    /// that row's image instead of adding another row.
    /// </summary>
    bool PersonalProfileExit = false;
    /// <summary>
    /// True only for the 30CA hardware ID. It shows the firmware slot grid, enables the install
    /// menu and fills the slot list.
    /// </summary>
    private bool bHasFirmwareSlots;
    //For hardware implementation issue: Texts of some datagrid items disappear after power cycle if these texts are added before device is identified.
    private bool bAlwaysTranslate = false;
    /// <summary>
    /// Folder paths for presets. UserPresetsPath is where the XML save methods create their
    /// GUID-named files, and the folder is created on demand.
    /// </summary>
    public string FactoryPresetsPath = "";
    public string UserPresetsPath = "";

    /// <summary>
    /// Next sub-ID for a new user profile, counting down. Loading lowers it to one below the
    /// smallest user sub-ID seen; for example, sub-IDs 63 and 60 leave it at 59. Once it drops
    /// below zero, GetSuitableUserSavedSubID searches for a free value instead.
    /// </summary>
    int nSmallestSubID = 63; // Apr 12 2017, specs is for the range [0-63]

    int iSlot = 0;    // from 0 to 5

    /// <summary>
    /// Firmware slot names, filled by GetTalrerioLedSlotProfileName for slot IDs 0-4. Only slots
    /// 1-4 become rows in listBox.
    /// </summary>
    string SlotProfileName0 = "";
    uint SlodID0 = 0;
    string SlotProfileName1 = "";
    uint SlodID1 = 1;
    string SlotProfileName2 = "";
    uint SlodID2 = 2;
    string SlotProfileName3 = "";
    uint SlodID3 = 3;
    string SlotProfileName4 = "";
    uint SlodID4 = 4;

    /// <summary>
    /// Slot row images used by ChoosingImageForProfileDepfendOnPattern after a profile is installed
    /// into a firmware slot.
    /// </summary>
    string ImageSolo = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
    string ImageAurora = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
    string ImageWave = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
    string ImagePulsate = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
    string ImageMood = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
    string ImageCycle = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_cycle_off.png";

    string CurrentProfileImage = "";
    /// <summary>
    /// Last pattern read from the device or passed in by a callback. It is compared as a raw uint
    /// against CTLED_Pattern values.
    /// </summary>
    uint pattern = 0;
    int patternTiming = 0;
    uint DirectionFlag = 0;
    uint Direction = 0;
    /// <summary>
    /// Filled by reference by the GetTiming* methods; 0 is left in place when the device query
    /// fails.
    /// </summary>
    public uint TimeSpeed = 0;
    bool NotificationOn = false;
    /// <summary>
    /// When true, the slider shows Maximum1 minus the device timing, and AuroraSpeed_ValueChanged
    /// inverts it back the same way. With Maximum1 100 and a timing of 30 the slider sits at 70.
    /// </summary>
    bool bReverseSpeed = false;
    /// <summary>
    /// Wave loop/bounce and direction currently shown. The direction click handlers compare against
    /// them so that a Personal entry is only written when the direction really changes.
    /// </summary>
    DirectionFlagIndex Dflagindex;
    DirectionIndex Dindex;
    /// <summary>
    /// Pattern currently shown on the page. The pattern buttons compare against it so that clicking
    /// the active pattern again does not create another Personal save.
    /// </summary>
    ActivePatternIndex activePatternindex;
    ActiveSlotIndex activeSlotindex;

    /// <summary>
    /// Values captured for saving the current state: checkedPatternSlot and
    /// GetAvatarImageWithPatternForPersonal set the pattern, and the save methods copy these into
    /// the new preset.
    /// </summary>
    DirectionIndex DindexForPersonal;
    DirectionFlagIndex DflagindexForPersonal;
    ActivePatternIndex activePatternindexForPersonal;
    ActiveSlotColor activeColorForPersonal;

    /// <summary>
    /// Colour-group counts: 1 for solo static, 7 for the 3247 ID and 8 for the 30CA ID. The 8-group
    /// value is defined as the 7-group value plus one.
    /// </summary>
    const uint NUM_COLOR_GROUP_SOLO = 1;
    const uint NUM_COLOR_GROUP_AVENGER = 7;
    const uint NUM_COLOR_GROUP_KRATOS = NUM_COLOR_GROUP_AVENGER + 1;

    /// <summary>
    /// Current rows of listBoxSW and listBox. Both are replaced with whatever the row builders
    /// return.
    /// </summary>
    ObservableCollection<Task> tasks = null;
    ObservableCollection<Task1> tasksCurrentSlotListBox = null;

    /// <summary>
    /// Loaded profiles in sorted order. Rows in listBoxSW are built in the same order, so many
    /// handlers use one index for both the list and the rows.
    /// </summary>
    public List<LEDPresetInfo> listLEDProfiles;

    /// <summary>
    /// Element and attribute names of the XML preset format shared by LoadLEDPresetXML and
    /// SaveLEDPresetXML; changing one changes what both read and write.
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
    private string strXMLDirection = "direction";
    private string strXMLDirectionFlag = "directionflag";
    private string strXMLSpeed = "speed";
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
    /// Upper end of the user sub-ID range; GetSuitableUserSavedSubID searches downward from here.
    /// </summary>
    const uint nMaxSubID = 63;
    /// <summary>
    /// Last known colour per group. It is used as the starting colour when the colour picker opens
    /// and is refreshed whenever colours are read from the device.
    /// </summary>
    Default df;
    /// <summary>
    /// Backs FillColor; defaults to LightGray.
    /// </summary>
    public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(LightingMenuPage), new PropertyMetadata(Colors.LightGray));

    /// <summary>
    /// Result of the most recent colour dialog. Show_colorpicker reads it after all its branches to
    /// decide whether to record a Personal entry.
    /// </summary>
    bool? dialogResult;

    /// <summary>
    /// Counts presets added by LoadPresetList across calls; it is never reset here.
    /// </summary>
    private int LoadingCount;
    /// <summary>
    /// Scratch fields for CheckHighLighting's name comparison.
    /// </summary>
    private int cutlength;
    private string cutString;
    /// <summary>
    /// Row collection and its count captured after a Personal row is added or updated.
    /// </summary>
    private ObservableCollection<Task> MyList;
    private int PersonalCount;
    /// <summary>
    /// Wave flag, wave direction and speed captured for the Personal/save paths. They are refreshed
    /// by GetAvatarImageWithPatternForPersonal, and the speed also by
    /// DetermineIfCurrentProfileDirty.
    /// </summary>
    private uint dFlagePersonalU;
    private uint dDirectionPersonalU;
    private uint currentpersonalSpeed;
    private string CurrentPersonalImage;
    private uint Personalpattern;
    private string personalProfileName;
    private LightingProfileNameValue profileData = new LightingProfileNameValue();
    /// <summary>
    /// Name of the profile most recently chosen in listBoxSW or applied to a slot.
    /// </summary>
    private string profiletempName = "";

    /// <summary>
    /// Raw (untranslated when it comes from the device) name of the active lighting preset; it
    /// starts as the translated neutral name.
    /// </summary>
    private string _CurrentPresetName = MalcolmUtil.GetTranslatedUIString("Neutral");
    /// <summary>
    /// The setter acts only on a real change: it refreshes the display text and then raises
    /// LightingProfileChangedHandler.
    /// </summary>
    public string CurrentPresetName
    {
      get { return _CurrentPresetName; }
      set
      {
        if (_CurrentPresetName != value)
        {
          _CurrentPresetName = value;

          UpdateCurrentPresetNameForDisplay();
          if (LightingProfileChangedHandler != null)
          {
            LightingProfileChangedHandler();
          }
        }
      }
    }

    /// <summary>
    /// Starts as the translated "Lights Off" text until the first refresh against the device.
    /// </summary>
    private string _CurrentPresetNameForDisplay = MalcolmUtil.GetTranslatedUIString("Lights Off");
    public string CurrentPresetNameForDisplay
    {
      get { return _CurrentPresetNameForDisplay; }
    }
    /// <summary>
    /// Builds the shown preset name from the device on/off state: "Lights Off" when off, otherwise
    /// the translated preset name. The label and event are updated only when the text changes. When
    /// off, the label is cleared even though the property holds "Lights Off".
    /// </summary>
    public void UpdateCurrentPresetNameForDisplay()
    {
      string strPresetNameForDisplay = "";
      bool bLightingON = hidCtrl.GetCurrentLEDONMode();

      if (!bLightingON)
      {
        strPresetNameForDisplay = MalcolmUtil.GetTranslatedUIString("Lights Off");
      }
      else
      {
        strPresetNameForDisplay = MalcolmUtil.GetTranslatedUIString(_CurrentPresetName);
      }

      if (strPresetNameForDisplay != _CurrentPresetNameForDisplay)
      {
        _CurrentPresetNameForDisplay = strPresetNameForDisplay;

        if (bLightingON)
        {
          lblAudioTitle.Content = _CurrentPresetNameForDisplay.ToUpper();
        }
        else
        {
          lblAudioTitle.Content = "";
        }
        if (LightingProfileChangedHandler != null)
        {
          LightingProfileChangedHandler();
        }
      }
    }

    /// <summary>
    /// True for "Neutral" or its translation, compared case-insensitively, so both a device-stored
    /// name and a UI name match.
    /// </summary>
    private bool IsNeutralProfile(string strName)
    {
      if (string.Equals(strName, "Neutral", StringComparison.OrdinalIgnoreCase)
        || string.Equals(strName, MalcolmUtil.GetTranslatedUIString("Neutral"), StringComparison.OrdinalIgnoreCase))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Picks the large pattern icon. When a firmware slot row is selected, the pattern comes from
    /// the device; otherwise it comes from the selected preset, or from the first preset when none
    /// is selected. It returns empty when no profiles are loaded or the pattern has no icon.
    /// </summary>
    public string CurrentPresetImage
    {
      get
      {
        string strImagePath = "";
        CTHIDRpALibrary.CTLED_Pattern ledPattern;

        if ((listLEDProfiles != null) && (listLEDProfiles.Count > 0))
        {
          // A -1 sentinel cast unchecked into the enum; it maps to no image in
          // GetLightingPatternLargeImage if neither branch below replaces it.
          ledPattern = unchecked((CTHIDRpALibrary.CTLED_Pattern)(-1));
          if ((listBox.Items.Count > 0) && (listBox.SelectedIndex >= 0))
          {
            ledPattern = (CTHIDRpALibrary.CTLED_Pattern)hidCtrl.GetCurrentActiveLEDPattern();
          }
          else
          {
            // A SelectedIndex of -1 falls back to entry 0, so some preset's pattern is always
            // used.
            LEDPresetInfo ledPresetInfo = listLEDProfiles[(listBoxSW.SelectedIndex == -1 ? 0 : listBoxSW.SelectedIndex)];
            ledPattern = (CTHIDRpALibrary.CTLED_Pattern)ledPresetInfo.Pattern;
          }
          string strImageName = GetLightingPatternLargeImage((int)ledPattern);
          if (!string.IsNullOrEmpty(strImageName))
          {
            strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + strImageName;
          }
        }
        return strImagePath;
      }
    }

    /// <summary>
    /// Maps a pattern number to an on/off icon file name using the device's current on/off state.
    /// It returns empty without a device or for patterns not listed.
    /// </summary>
    private string GetLightingPatternLargeImage(int APattern)
    {
      string strImageName = "";

      if (hidCtrl == null)
      {
        return strImageName;
      }
      bool bLightingON = hidCtrl.GetCurrentLEDONMode();
      switch (APattern)
      {
        case (int)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
          strImageName = (bLightingON ? "icon_light_cycle_on.png" : "icon_light_cycle_off.png");
          break;
        case (int)CTHIDRpALibrary.CTLED_Pattern.STATIC:
          {
            uint nGroupNum = 7;
            // If the group-count query fails, the count is treated as 7, so STATIC shows the
            // multi-colour mood icon rather than the solo one.
            if (!hidCtrl.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.STATIC, ref nGroupNum))
            {
              nGroupNum = 7;
            }
            if (nGroupNum == 1)
            {
              strImageName = (bLightingON ? "icon_light_solo_on.png" : "icon_light_solo_off.png");
            }
            else
            {
              strImageName = (bLightingON ? "icon_light_mood_on.png" : "icon_light_mood_off.png");
            }
            break;
          }
        case (int)CTHIDRpALibrary.CTLED_Pattern.WAVE:
          strImageName = (bLightingON ? "icon_light_wave_on.png" : "icon_light_wave_off.png");
          break;
        case (int)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
          strImageName = (bLightingON ? "icon_light_pulsate_on.png" : "icon_light_pulsate_off.png");
          break;
        case (int)CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT:
          strImageName = (bLightingON ? "icon_light_mood_on.png" : "icon_light_mood_off.png");
          break;
        case (int)CTHIDRpALibrary.CTLED_Pattern.AURORA:
          strImageName = (bLightingON ? "icon_light_aurora_on.png" : "icon_light_aurora_off.png");
          break;

        default:
          break;
      }
      return strImageName;
    }

    /// <summary>
    /// Audio profile managers used only to show the active audio profile name. The firmware manager
    /// is set only for the single device name tested in InitAudioProfileManager and is null
    /// otherwise.
    /// </summary>
    protected ProfileManager audioProfileManager;
    protected AvengerFWProfileManager audioFWProfileManager;

    /// <summary>
    /// Subscribes to active-profile changes and shows the current name at once. device must already
    /// be assigned because RefreshCurrentProfileName reads it.
    /// </summary>
    protected void InitAudioProfileManager(Device device)
    {
      audioProfileManager = ProfileManagerPool.Instance.GetProfileManager(device);
      audioProfileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;

      if (device.DeviceName == "Avenger")
      {
        (audioProfileManager as AvengerSWProfileManager).ActiveSWProfileChangedHandler += ActiveProfileChangedHandler;
        audioFWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
        audioFWProfileManager.ActiveFWProfileChangedHandler += ActiveFWProfileChangedHandler;
      }
      else
      {
        audioFWProfileManager = null;
      }

      RefreshCurrentProfileName();
    }

    /// <summary>
    /// Resolves the profile name to show. For the firmware-manager device: the firmware profile
    /// ID's resource string, or the raw ID; but for the other-slot marker ID, the software profile
    /// ID's resource string. If that is still empty, index 0 shows the neutral resource and any
    /// other index shows the software profile's Name. Other devices: the software ID's resource
    /// string, else the profile Name.
    /// </summary>
    private void RefreshCurrentProfileName()
    {
      string strActiveProfileName = "";

      if (device.DeviceName == "Avenger")
      {
        string strProfileID = audioFWProfileManager?.GetActiveProfileId();
        if (strProfileID != "Talrerio_OtherSlotProfileName")
        {
          strActiveProfileName = Utility.GetResourceString(strProfileID, "");
          if (string.IsNullOrEmpty(strActiveProfileName))
          {
            strActiveProfileName = strProfileID;
          }
        }
        else
        {
          strActiveProfileName = Utility.GetResourceString(audioProfileManager?.GetActiveProfileId(), "");
        }

        if (string.IsNullOrEmpty(strActiveProfileName))
        {
          if (audioFWProfileManager.GetCurrentActiveProfileIndex() == 0)
          {
            strActiveProfileName = Utility.GetResourceString("Neutral", "");
          }
          else
          {
            var profile = audioProfileManager?.GetActiveProfile();
            if (profile != null)
            {
              strActiveProfileName = profile.Name;
            }
          }
        }
      }
      else
      {
        strActiveProfileName = Utility.GetResourceString(audioProfileManager?.GetActiveProfileId(), "");
        if (string.IsNullOrEmpty(strActiveProfileName))
        {
          var profile = audioProfileManager?.GetActiveProfile();
          if (profile != null)
          {
            strActiveProfileName = profile.Name;
          }
        }
      }
      lblProfileName.Text = strActiveProfileName;
    }
    /// <summary>
    /// Both change events just re-resolve the name; their arguments are not used.
    /// </summary>
    protected void ActiveProfileChangedHandler(string id)
    {
      RefreshCurrentProfileName();
    }

    protected void ActiveFWProfileChangedHandler(UInt32 AProfileIndex)
    {
      RefreshCurrentProfileName();
    }
    /// <summary>
    /// JSON lighting profile store. Its ProfileListChangedHandler reloads listLEDProfiles whenever
    /// profiles are added or removed.
    /// </summary>
    private Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileManager profileManager;

    /// <summary>
    /// Construction order matters: controls must exist before they are touched, device must be set
    /// before InitAudioProfileManager, callbacks and the name length must be set before profiles
    /// load, and profiles must load before InitializePage so highlighting can match the slot name
    /// against them.
    /// </summary>
    public LightingMenuPage(Talrerio.Platform.HIDMgr.HIDControl hidCtrlTemp, string strDeivceName, Device devicetemp)
    {
      InitializeComponent();
      device = devicetemp;
      InitAudioProfileManager(device);
      // With auto-save on, edits do not add a Personal row; the current profile is re-saved under
      // its own name when it is dirty.
      bProfileAutoSave = Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileManager.IsProfileAutoSave(device);

      if (strDeivceName == "Kratos2")
      {
        HardwareID = "USB_VID_041E_PID_30CA"; // 30CA = Kratos 2
      }
      else if (strDeivceName == "Avenger")
      {
        HardwareID = "USB_VID_041E_PID_3247";
      }

      // Paints the static-speed slider marker with the disabled brush, since the static pattern
      // has no speed.
      SldStaticSpeed.EllipseMarker.Fill = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("CircularSliderDisableBrush");

      // Every picker colour starts as opaque red (A 255, R 224, G 0, B 0) until the device colours
      // are read.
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
      SldStaticSpeed.UnitText = "";
      SldAuroraSpeed.UnitText = MalcolmUtil.GetResourceString("resStrBPM");
      hidCtrl = hidCtrlTemp;
      tasks = null;
      tasksCurrentSlotListBox = null;
      // Creates the empty row collections that later inserts fill.
      tasks = profileRows.CreateTasks();
      tasksCurrentSlotListBox = tak1.CreateTasks();

      if (hidCtrl != null)
      {
        // Device event callbacks. CleanUp unregisters the on/off, slot, pattern, timing,
        // direction, name, colour and colour-pattern callbacks.
        hidCtrl.SetCBFnLEDONOFMode(cbLEDONOFFMode);
        hidCtrl.SetCBFnLEDActiveSlotMode(ActiveSlotCtrl);
        hidCtrl.SetCBFnLEDActivePatternMode(ActivepatternCtrl);
        hidCtrl.SetCBFnLEDActivePatternTimingMode(ActivepatternTimingCtrl);
        hidCtrl.SetCBFnLEDActiveWavePatternDirectionMode(ActiveWavepatternDirectionCtrl);
        // Add callback
        hidCtrl.SetCBFnLEDSlotProfileName(CBLEDProfileName);
        hidCtrl.SetCBFnLEDSlotColor(CBLEDColor);
        hidCtrl.SetCBFnLEDSlotColorPattern(CBLEDColorPattern);
        hidCtrl.SetCBFnRestoreDefault(cbRestoreDefault);

        int nLen = 0;
        // The device limit replaces the default only when the query succeeds; otherwise names are
        // truncated to 16 characters.
        if (hidCtrl.GetTalrerioLedSlotProfileNameMaxLength(ref nLen))
        {
          nProfileNameMaxLen = nLen;
        }
      }

      // Only the 30CA ID has firmware slots and device-stored slot names that need translating
      // when shown.
      if (HardwareID == "USB_VID_041E_PID_30CA")
      {
        bHasFirmwareSlots = true;
        bAlwaysTranslate = true;
      }

      bool bLightingON = hidCtrl.GetCurrentLEDONMode();
      cbLEDONOFF.IsChecked = bLightingON;
      // The slot description grid follows the slot grid's visibility.
      gridFWSLots.Visibility = (bHasFirmwareSlots ? Visibility.Visible : Visibility.Collapsed);
      gridFWSLotsDesc.Visibility = gridFWSLots.Visibility;
      lblLightingTitle.Text = lblLightingTitle.Text.ToString().ToUpper();

      AdjustWrapPanel();
      UpdateCurrentProfileDisplayName();
      SldStaticSpeed.ValueText = "";

      listLEDProfiles = new List<LEDPresetInfo>();

      profileManager = Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileManagerPool.Instance.GetProfileManager(device);
      // Any profile add or delete in the store reloads the list and rows through
      // LoadLightingProfiles.
      profileManager.ProfileListChangedHandler += LoadLightingProfiles;

      LoadLightingProfiles();

      InitializePage();
      // With auto-save, decides at startup whether the device already differs from the selected
      // preset.
      if (bProfileAutoSave)
      {
        DetermineIfCurrentProfileDirty();
      }
    }

    /// <summary>
    /// True when the device state no longer matches the selected preset. Turning lights on/off and
    /// Personal inserts set it; saves, restore-default and reselection after a delete clear it.
    /// </summary>
    bool bCurrentProfileDirty = false;
    /// <summary>
    /// Sticky check: it only runs while not dirty, and nothing here clears the flag. The selected
    /// preset must match on on/off, pattern, wave direction and flag, speed for non-static
    /// patterns, and, except for Aurora and ColourCycle, all eight group colours with 1 layer and
    /// NumColorGroup groups. No selection or any mismatch marks it dirty.
    /// </summary>
    void DetermineIfCurrentProfileDirty()
    {
      if (!bCurrentProfileDirty)
      {
        bool bCurrentProfileMatched = false;
        int iItemIndex = listBoxSW.SelectedIndex;
        if ((iItemIndex >= 0) && (iItemIndex < listLEDProfiles.Count))
        {
          // Speed is taken from the slider first, so the comparison uses the value on screen
          // rather than an older capture.
          currentpersonalSpeed = (uint)SldAuroraSpeed.Value1;
          // The device pattern number is reused as an ActivePatternIndex and compared with the
          // preset's numeric Pattern, so both enums are treated as sharing the same numbers.
          ActivePatternIndex matchingPattern = (ActivePatternIndex)this.pattern;
          LEDPresetInfo ledPresetInfo = listLEDProfiles[iItemIndex];
          if ((hidCtrl != null) && (ledPresetInfo.OnOff != hidCtrl.GetCurrentLEDONMode()))
          {
            bCurrentProfileDirty = true;
          }
          else if (ledPresetInfo.Pattern == Convert.ToUInt32(matchingPattern))
          {
            bool bComparisonOK1 = true;
            if (ActivePatternIndex.Wave == matchingPattern)
            {
              bComparisonOK1 = false;
              // Wave presets also need the same direction and loop/bounce flag; these come from
              // the last Personal capture and are not re-read here.
              if ((ledPresetInfo.Direction == this.dDirectionPersonalU) && (ledPresetInfo.DirectionFlag == this.dFlagePersonalU))
              {
                bComparisonOK1 = true;
              }
            }

            bool bComparisonOK2 = true;
            if (ActivePatternIndex.Static != matchingPattern)
            {
              bComparisonOK2 = false;
              if (ledPresetInfo.Speed == this.currentpersonalSpeed)
              {
                bComparisonOK2 = true;
              }
            }

            if (bComparisonOK1 && bComparisonOK2)
            {
              if ((ActivePatternIndex.Aurora == matchingPattern) || (ActivePatternIndex.ColourCycle == matchingPattern))
              {
                bCurrentProfileMatched = true;
              }
              else if ((ledPresetInfo.ColorLayers == 1) && (ledPresetInfo.ColorGroups == NumColorGroup))
              {
                // Runs exactly once; break leaves it before the match flag is set, which acts as
                // an early exit on the first differing colour.
                for (bool block_3_continue = false; !block_3_continue; block_3_continue = true)
                {
                  // Compares indices 0-7 of layer 0 against the eight device group colours,
                  // including the eighth group even when NumColorGroup is 7.
                  if ((ledPresetInfo.LEDColors[0, 0].A != hidCtrl.GroupAlpha) || (ledPresetInfo.LEDColors[0, 0].R != hidCtrl.GroupRed) || (ledPresetInfo.LEDColors[0, 0].G != hidCtrl.GroupGreen) || (ledPresetInfo.LEDColors[0, 0].B != hidCtrl.GroupBlue) ||
                       (ledPresetInfo.LEDColors[0, 1].A != hidCtrl.GroupAlpha1) || (ledPresetInfo.LEDColors[0, 1].R != hidCtrl.GroupRed1) || (ledPresetInfo.LEDColors[0, 1].G != hidCtrl.GroupGreen1) || (ledPresetInfo.LEDColors[0, 1].B != hidCtrl.GroupBlue1) ||
                       (ledPresetInfo.LEDColors[0, 2].A != hidCtrl.GroupAlpha2) || (ledPresetInfo.LEDColors[0, 2].R != hidCtrl.GroupRed2) || (ledPresetInfo.LEDColors[0, 2].G != hidCtrl.GroupGreen2) || (ledPresetInfo.LEDColors[0, 2].B != hidCtrl.GroupBlue2) ||
                       (ledPresetInfo.LEDColors[0, 3].A != hidCtrl.GroupAlpha3) || (ledPresetInfo.LEDColors[0, 3].R != hidCtrl.GroupRed3) || (ledPresetInfo.LEDColors[0, 3].G != hidCtrl.GroupGreen3) || (ledPresetInfo.LEDColors[0, 3].B != hidCtrl.GroupBlue3) ||
                       (ledPresetInfo.LEDColors[0, 4].A != hidCtrl.GroupAlpha4) || (ledPresetInfo.LEDColors[0, 4].R != hidCtrl.GroupRed4) || (ledPresetInfo.LEDColors[0, 4].G != hidCtrl.GroupGreen4) || (ledPresetInfo.LEDColors[0, 4].B != hidCtrl.GroupBlue4) ||
                       (ledPresetInfo.LEDColors[0, 5].A != hidCtrl.GroupAlpha5) || (ledPresetInfo.LEDColors[0, 5].R != hidCtrl.GroupRed5) || (ledPresetInfo.LEDColors[0, 5].G != hidCtrl.GroupGreen5) || (ledPresetInfo.LEDColors[0, 5].B != hidCtrl.GroupBlue5) ||
                       (ledPresetInfo.LEDColors[0, 6].A != hidCtrl.GroupAlpha6) || (ledPresetInfo.LEDColors[0, 6].R != hidCtrl.GroupRed6) || (ledPresetInfo.LEDColors[0, 6].G != hidCtrl.GroupGreen6) || (ledPresetInfo.LEDColors[0, 6].B != hidCtrl.GroupBlue6) ||
                       (ledPresetInfo.LEDColors[0, 7].A != hidCtrl.GroupAlpha7) || (ledPresetInfo.LEDColors[0, 7].R != hidCtrl.GroupRed7) || (ledPresetInfo.LEDColors[0, 7].G != hidCtrl.GroupGreen7) || (ledPresetInfo.LEDColors[0, 7].B != hidCtrl.GroupBlue7))
                  {
                    break;
                  }
                  bCurrentProfileMatched = true;
                }
              }
            }
          }
        }
        // Any path that did not prove a full match leaves the profile dirty.
        bCurrentProfileDirty = !bCurrentProfileMatched;
      }
    }

    /// <summary>
    /// Converts a stored JSON profile into the LEDPresetInfo shape used across this page, taking
    /// one settings block by type. OnOff is always set to true. Colours are copied only for
    /// patterns other than Aurora and ColourCycle, and those profiles need at least one colour
    /// group because the layer count comes from group 0.
    /// </summary>
    private LEDPresetInfo ProfileSettingsToLEDPresetInfo(Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile profile, Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings.ProfileSettingsType type)
    {
      Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings settings = profile.GetProfileSettings(type);

      LEDPresetInfo ledPresetInfo = new LEDPresetInfo(1, 8);

      ledPresetInfo.PresetType = (profile.Type == Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType.Factory) ?
        LEDPresetType.LED_PRESET_TYPE_FACTORY : LEDPresetType.LED_PRESET_TYPE_USER;
      ledPresetInfo.FileName = profile.FilePath;
      ledPresetInfo.AvatarFileName = profile.Avatar;
      ledPresetInfo.DisplayName = profile.Name;
      ledPresetInfo.PresetID = profile.Id;
      ledPresetInfo.SubPresetID = profile.SubId;
      ledPresetInfo.OnOff = true;

      ledPresetInfo.GlobalPattern = settings.GlobalPattern;
      ledPresetInfo.Pattern = settings.Pattern;
      ledPresetInfo.Direction = settings.Direction;
      ledPresetInfo.DirectionFlag = settings.DirectionFlag;
      ledPresetInfo.Speed = settings.Speed;

      if (ledPresetInfo.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.AURORA
        && ledPresetInfo.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE)
      {
        var colorGroups = settings.ColorGroups;

        ledPresetInfo.ColorGroups = (uint)colorGroups.Count;
        ledPresetInfo.ColorLayers = (uint)colorGroups[0].ColorLayers.Count;

        for (int i = 0; i < ledPresetInfo.ColorGroups; i++)
        {
          for (int j = 0; j < ledPresetInfo.ColorLayers; j++)
          {
            // LEDColors is indexed [layer, group], the reverse of the JSON nesting of groups
            // holding layers.
            ledPresetInfo.LEDColors[j, i] = colorGroups[i].ColorLayers[j].Color;
          }
        }
      }

      return ledPresetInfo;
    }

    /// <summary>
    /// Same conversion for a single entity. Both the array size and the counts come from the group
    /// list, so an empty ColorGroups list throws.
    /// </summary>
    private LEDIndividualKeyInfo ProfileEntityToLEDIndividualKeyInfo(Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams entityParams)
    {
      var colorGroups = entityParams.ColorGroups;
      LEDIndividualKeyInfo ledPresetInfo = new LEDIndividualKeyInfo((uint)colorGroups[0].ColorLayers.Count, (uint)colorGroups.Count);

      ledPresetInfo.ButtonID = entityParams.EntityId;
      ledPresetInfo.Pattern = entityParams.Pattern;
      ledPresetInfo.Speed = entityParams.Speed;

      ledPresetInfo.ColorGroups = (uint)colorGroups.Count;
      ledPresetInfo.ColorLayers = (uint)colorGroups[0].ColorLayers.Count;

      for (int i = 0; i < ledPresetInfo.ColorGroups; i++)
      {
        for (int j = 0; j < ledPresetInfo.ColorLayers; j++)
        {
          ledPresetInfo.LEDColors[j, i] = colorGroups[i].ColorLayers[j].Color;
        }
      }
      return ledPresetInfo;
    }

    /// <summary>
    /// Wraps one preset as a JSON profile with a single settings entry; the file path is not
    /// carried over.
    /// </summary>
    private Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile LEDPresetInfosToProfile(
      LEDPresetInfo internalInfo,
      Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType profileType)
    {
      var saveProfile = new Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile();

      saveProfile.Type = profileType;
      saveProfile.Avatar = internalInfo.AvatarFileName;
      saveProfile.Name = internalInfo.DisplayName;
      saveProfile.Id = internalInfo.PresetID;
      saveProfile.SubId = internalInfo.SubPresetID;
      saveProfile.Settings = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings>();
      saveProfile.Settings.Add(LEDPresetInfoToProfileSettings(internalInfo));

      return saveProfile;
    }

    /// <summary>
    /// Reverse of ProfileSettingsToLEDPresetInfo. For Aurora and ColourCycle, ColorGroups is left
    /// unset, matching the load side, which skips colours for those patterns.
    /// </summary>
    private Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings LEDPresetInfoToProfileSettings(LEDPresetInfo info)
    {
      var currentSettings = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings();

      currentSettings.GlobalPattern = info.GlobalPattern;
      currentSettings.Pattern = info.Pattern;
      currentSettings.Direction = info.Direction;
      currentSettings.DirectionFlag = info.DirectionFlag;
      currentSettings.Speed = info.Speed;

      if (info.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.AURORA
        && info.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE)
      {
        List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup>();

        for (int i = 0; i < info.ColorGroups; i++)
        {
          Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup colorGroup = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup();
          colorGroup.ColorLayers = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer>();
          for (int j = 0; j < info.ColorLayers; j++)
          {
            Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer colorLayer = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer();
            // Group i gets one ColorLayer per layer j, so a 1-layer, 8-group preset becomes 8
            // groups of 1 layer each.
            colorLayer.Color = info.LEDColors[j, i];
            colorGroup.ColorLayers.Add(colorLayer);
          }
          colorGroups.Add(colorGroup);
        }
        currentSettings.ColorGroups = colorGroups;
      }

      return currentSettings;
    }

    /// <summary>
    /// Builds entity parameters from per-key info with the same group/layer transposition as the
    /// settings conversion.
    /// </summary>
    private Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams LEDPresetInfoToProfileEntitiesParams(LEDIndividualKeyInfo info)
    {
      var entityParams = new Talrerio.Platform.Profiles.Lighting.JsonOnly.EntityParams();

      entityParams.EntityId = info.ButtonID;
      entityParams.Pattern = info.Pattern;
      entityParams.Speed = info.Speed;

      List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup> colorGroups = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup>();

      for (int i = 0; i < info.ColorGroups; i++)
      {
        Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup colorGroup = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorGroup();
        colorGroup.ColorLayers = new List<Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer>();
        for (int j = 0; j < info.ColorLayers; j++)
        {
          Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer colorLayer = new Talrerio.Platform.Profiles.Lighting.JsonOnly.ColorLayer();
          colorLayer.Color = info.LEDColors[j, i];
          colorGroup.ColorLayers.Add(colorLayer);
        }
        colorGroups.Add(colorGroup);
      }
      entityParams.ColorGroups = colorGroups;

      return entityParams;
    }

    /// <summary>
    /// Reloads listLEDProfiles from the store, lowers nSmallestSubID past every user sub-ID found,
    /// sorts, rebuilds the rows under bUpdateUI so the selection handler does not apply a profile,
    /// then reselects the row whose name matches the device slot name.
    /// </summary>
    private void LoadLightingProfiles()
    {
      listLEDProfiles.Clear();
      foreach (var profile in profileManager.GetProfileList())
      {
        listLEDProfiles.Add(ProfileSettingsToLEDPresetInfo(profile, Talrerio.Platform.Profiles.Lighting.JsonOnly.ProfileSettings.ProfileSettingsType.Reserved));
        // Example: starting at 63, sub-ID 63 sets it to 62 and then sub-ID 60 sets it to 59; a
        // later sub-ID 61 is above 59 and changes nothing. Only user profiles
        // (String_UserCreatedProfileID) with a sub-ID count.
        if (profile.Id == MalcolmUtil.String_UserCreatedProfileID && !string.IsNullOrEmpty(profile.SubId))
        {
          // A non-numeric sub-ID throws here and aborts the reload.
          uint nSubID = Convert.ToUInt32(profile.SubId);
          if (this.nSmallestSubID >= nSubID)
          {
            this.nSmallestSubID = (int)nSubID - 1;
          }
        }
      }

      // Sorts into the display order: user before factory, by ID then sub-ID, with ID "126" last.
      listLEDProfiles.Sort(ProfileIDComparisonFunction);
      Util.PrintDebug("LoadLightingProfiles(), PresetCount=" + listLEDProfiles.Count.ToString());
      for (int i = 0; i < listLEDProfiles.Count; i++)
      {
        Util.PrintDebug("LoadLightingProfiles(), listLEDProfiles[" + i.ToString() + "] = " + listLEDProfiles[i].DisplayName);
      }

      // Rebuilding the rows changes listBoxSW's items, which could raise SelectionChanged; the
      // guard keeps that from applying a profile.
      bool bOldUIUpdateStatus = bUpdateUI;
      bUpdateUI = true;
      RefreshListBoxSW();

      for (int i = 0; i < listBoxSW.Items.Count; i++)
      {
        Util.PrintDebug( "LoadLightingProfiles(), tasks[" + i.ToString() + "] = " + tasks[i].Name );
      }

      bUpdateUI = bOldUIUpdateStatus;

      // Restores the highlight after the rebuild, because the selection is lost when the rows are
      // rebuilt.
      CheckHighLighting();
    }

    /// <summary>
    /// A preset counts as Personal only with ID "126", sub-ID "63" and a name matching "Personal";
    /// all three must hold.
    /// </summary>
    bool IsPersonalProfile(LEDPresetInfo lpi)
    {
      bool bPersonalProfile = false;
      if ((lpi.PresetID == "126") && (lpi.SubPresetID == "63") && MalcolmUtil.IsProfileMatched(lpi.DisplayName, "Personal"))
      {
        bPersonalProfile = true;
      }
      return bPersonalProfile;
    }

    /// <summary>
    /// Reads every .xml preset in a folder into AList, skipping preset id "11". Only the first
    /// Personal preset found is kept; later duplicates are deleted from disk. With auto-save, even
    /// the first one is deleted and not added. Directory.GetFiles returns files in no set order, so
    /// which Personal preset survives depends on that order. A file that throws is skipped
    /// silently and the scan goes on.
    /// </summary>
    public void LoadPresetList(string APresetFolder, List<LEDPresetInfo> AList, Boolean IsFactory)
    {
      Util.PrintDebug((IsFactory ? "Factory Presets Folder=" : "User Presets Folder=") + APresetFolder);

      if (Directory.Exists(APresetFolder))
      {
        try
        {
          // A failure listing the folder is caught by the outer try, leaving AList unchanged.
          string[] fFileEntries = Directory.GetFiles(APresetFolder);
          bool bPersonalProfileFound = false;

          for (int i = 0; i < fFileEntries.Length; i++)
          {
            try
            {
            // Only .xml files are considered; the extension check ignores case.
            if (System.IO.Path.GetExtension(fFileEntries[i]).ToLower() == ".xml")
            {
              LEDPresetInfo info = new LEDPresetInfo(1, 8);
              // Preset ID "11" is never added, even when the file parses.
              if (LoadLEDPresetXML(fFileEntries[i], ref info) && (info.PresetID != "11"))
              {
                info.FileName = fFileEntries[i];
                if (IsFactory)
                {
                  info.PresetType = LEDPresetType.LED_PRESET_TYPE_FACTORY;
                }
                else
                {
                  info.PresetType = LEDPresetType.LED_PRESET_TYPE_USER;
                }
                // Lowers the next free user sub-ID the same way as LoadLightingProfiles.
                if (info.PresetID == MalcolmUtil.String_UserCreatedProfileID && !string.IsNullOrEmpty(info.SubPresetID))
                {
                  uint nSubID = Convert.ToUInt32(info.SubPresetID);
                  if (this.nSmallestSubID >= nSubID)
                  {
                    this.nSmallestSubID = (int)nSubID - 1;
                  }
                }

                bool bAddToList = true;
                if (IsPersonalProfile(info))
                {
                  if (bPersonalProfileFound)
                  {
                    bAddToList = false;
                    System.IO.File.Delete(info.FileName);
                  }
                  else
                  {
                    bPersonalProfileFound = true;
                  }
                  if (bProfileAutoSave && bAddToList)
                  {
                    bAddToList = false;
                    System.IO.File.Delete(info.FileName);
                  }
                }

                if (bAddToList)
                {
                  AList.Add(info);
                  // Counts only the presets actually added.
                  LoadingCount++;
                }
              }
            }
            }
            catch
            {
            }
          }
        }
        catch
        {
        }
      }
    }
    /// <summary>
    /// Fills APresetInfo from an XML preset, taking the first matching element anywhere in the
    /// document for each field. It returns true even when the file does not exist (nothing filled).
    /// A file without a profile_id is deleted and false is returned. Bad numbers or missing colour
    /// attributes throw to the caller.
    /// </summary>
    public bool LoadLEDPresetXML(string ProfileFilePath, ref LEDPresetInfo APresetInfo)
    {
      if (File.Exists(ProfileFilePath))
      {
        XmlDocument xmlPreset = new XmlDocument();
        // With no resolver, the document does not fetch external references while loading.
        xmlPreset.XmlResolver = null;

        xmlPreset.Load(ProfileFilePath);
        XmlNodeList nodeLst = null;

        nodeLst = xmlPreset.GetElementsByTagName(strXMLProfileName);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.DisplayName = nodeLst[0].InnerText;
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLProfileID);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.PresetID = nodeLst[0].InnerText;
        }
        else
        {
          // if profile ID is null, delete the XML from file list and not to load it to listLEDProfile
          System.IO.File.Delete(ProfileFilePath);
          return false;
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLSubProfileID);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.SubPresetID = nodeLst[0].InnerText;
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLAvatar);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.AvatarFileName = nodeLst[0].InnerText;
        }

        nodeLst = xmlPreset.GetElementsByTagName(strXMLOnOff);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          // Only the text "false", in any case, turns the preset off; any other text, including
          // empty, means on.
          if (string.Equals(nodeLst[0].InnerText, "false", StringComparison.OrdinalIgnoreCase))
          {
            APresetInfo.OnOff = false;
          }
          else
          {
            APresetInfo.OnOff = true;
          }
        }

        nodeLst = xmlPreset.GetElementsByTagName(strXMLPattern);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.Pattern = Convert.ToUInt32(nodeLst[0].InnerText);
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLDirection);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.Direction = Convert.ToUInt32(nodeLst[0].InnerText);
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLDirectionFlag);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.DirectionFlag = Convert.ToUInt32(nodeLst[0].InnerText);
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLSpeed);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.Speed = Convert.ToUInt32(nodeLst[0].InnerText);
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLColorLayers);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.ColorLayers = Convert.ToUInt32(nodeLst[0].InnerText);
        }
        nodeLst = xmlPreset.GetElementsByTagName(strXMLColorGroups);
        if ((nodeLst != null) && (nodeLst.Count > 0))
        {
          APresetInfo.ColorGroups = Convert.ToUInt32(nodeLst[0].InnerText);
        }

        nodeLst = xmlPreset.GetElementsByTagName(strXMLColor);
        // Only layer-0 colour entries are stored; the group attribute is the column in LEDColors,
        // so a group outside the array's range throws.
        foreach (XmlNode colorNode in nodeLst)
        {
          string nLayer = colorNode.Attributes[strXMLLayer].Value;
          if (nLayer == "0")
          {
            APresetInfo.LEDColors[0, Convert.ToUInt32(colorNode.Attributes[strXMLGroup].Value)] =
                  System.Windows.Media.Color.FromArgb(
                      Convert.ToByte(colorNode.Attributes[strXMLColorA].Value),
                      Convert.ToByte(colorNode.Attributes[strXMLColorR].Value),
                      Convert.ToByte(colorNode.Attributes[strXMLColorG].Value),
                      Convert.ToByte(colorNode.Attributes[strXMLColorB].Value));
          }
        }
      }


      return true;
    }
    /// <summary>
    /// Writes a preset as XML and returns whether it succeeded. It needs a HardwareID, creates the
    /// user folder, and writes a fresh file. WAVE gets direction and flag, non-STATIC patterns get
    /// speed, and colours are written only for STATIC, WAVE, PULSATE and COLOUR_CYCLE. Errors are
    /// logged and give false; success clears the dirty flag.
    /// </summary>
    public bool SaveLEDPresetXML(LEDPresetInfo APresetInfo, string AFilename)
    {
      if (string.IsNullOrEmpty(this.HardwareID))
      {
        return false;
      }

      bool bResult = false;
      try
      {
        if (!System.IO.Directory.Exists(UserPresetsPath))
        {
          System.IO.Directory.CreateDirectory(UserPresetsPath);
        }

        // Deleting first makes the Load below always hit FileNotFoundException, so each save
        // starts from an empty profile root instead of adding to old content.
        if (File.Exists(AFilename))
        {
          File.Delete(AFilename);
        }

        Util.PrintDebug("Writing " + AFilename);
        XmlDocument xmlPreset = new XmlDocument();
        try
        {
          xmlPreset.Load(AFilename);
        }
        catch (FileNotFoundException)
        {
          // Creates the file with an XML declaration and an empty profile root element, which the
          // Load right after reads back.
          XmlTextWriter fxw = new XmlTextWriter(AFilename, Encoding.UTF8);

          fxw.Formatting = Formatting.Indented;
          fxw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");

          fxw.WriteStartElement(strXMLHeader);
          fxw.Close();
          xmlPreset.Load(AFilename);
        }

        // profile
        XmlElement profileNode = xmlPreset.DocumentElement;

        // info
        XmlElement infoNode = xmlPreset.CreateElement(strXMLInfo);
        profileNode.AppendChild(infoNode);

        var existAvatar = APresetInfo.AvatarFileName;

        // <version>1.0</version>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLVersion, "1.0"));
        // <avatar>Demo.jpg</avatar>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLAvatar, System.IO.Path.GetFileName(existAvatar)));
        // <device_id>USB_VID_041E_PID_30CA</device_id>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLDeviceID, HardwareID));
        // <profile_name>Personal</profile_name>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLProfileName, APresetInfo.DisplayName));
        // <profile_id>137</profile_id>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLProfileID, APresetInfo.PresetID));
        // <subprofile_id>0</subprofile_id>
        infoNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLSubProfileID, APresetInfo.SubPresetID));

        // settings
        XmlElement settingsNode = xmlPreset.CreateElement(strXMLSettings);
        profileNode.AppendChild(settingsNode);

        settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLOnOff, APresetInfo.OnOff ? "true" : "false"));
        // <pattern>4</pattern>
        settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLPattern, APresetInfo.Pattern.ToString()));
        if (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.WAVE)
        {
          // <direction>2</direction>
          settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLDirection, APresetInfo.Direction.ToString()));
        }
        if (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.WAVE)
        {
          // <directionflag>1</directionflag>
          settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLDirectionFlag, APresetInfo.DirectionFlag.ToString()));
        }
        if (APresetInfo.Pattern != (uint)CTHIDRpALibrary.CTLED_Pattern.STATIC)
        {
          // <speed>0</speed>
          settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLSpeed, APresetInfo.Speed.ToString()));
        }

        // <ColorLayers>1</ColorLayers>
        // <ColorGroups>3</ColorGroups>
        if (APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.STATIC ||
            APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.WAVE ||
            APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.PULSATE ||
            APresetInfo.Pattern == (uint)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE)
        {
          settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLColorLayers, APresetInfo.ColorLayers.ToString()));
          settingsNode.AppendChild(CreateChildTextNode(xmlPreset, strXMLColorGroups, APresetInfo.ColorGroups.ToString()));

          // The number of colour entries written follows the hardware ID (7, 8, otherwise 1), not
          // the preset's ColorGroups value.
          int nColorGroups = 1;
          if (HardwareID == "USB_VID_041E_PID_3247")
          {
            nColorGroups = (int)NUM_COLOR_GROUP_AVENGER;
          }
          else if (HardwareID == "USB_VID_041E_PID_30CA")
          {
            nColorGroups = (int)NUM_COLOR_GROUP_KRATOS;
          }

          for (int i = 0; i < nColorGroups; i++)
          {
            XmlElement colorGroupNode = xmlPreset.CreateElement(strXMLColor);
            colorGroupNode.SetAttribute(strXMLLayer, "0");

            colorGroupNode.SetAttribute(strXMLGroup, i.ToString()); // <color layer="0" group="0" A="255" R="224" G="0" B="0" />
            colorGroupNode.SetAttribute(strXMLColorA, APresetInfo.LEDColors[0, i].A.ToString());
            colorGroupNode.SetAttribute(strXMLColorR, APresetInfo.LEDColors[0, i].R.ToString());
            colorGroupNode.SetAttribute(strXMLColorG, APresetInfo.LEDColors[0, i].G.ToString());
            colorGroupNode.SetAttribute(strXMLColorB, APresetInfo.LEDColors[0, i].B.ToString());
            settingsNode.AppendChild(colorGroupNode);
          }
        }

        xmlPreset.Save(AFilename);
        // A successful write means the device state now matches a stored profile.
        bCurrentProfileDirty = false;

        bResult = true;
      }
      catch (Exception e)
      {
        Util.PrintDebug("Error in saving profile name: " + AFilename + e.ToString());
      }
      return bResult;
    }

    /// <summary>
    /// Makes an element holding one text child. Setting Value stores the text as plain content, so
    /// characters such as '&lt;' are escaped on save.
    /// </summary>
    private static System.Xml.XmlElement CreateChildTextNode(System.Xml.XmlDocument AxmlDoc, string ATitle, string AValue)
    {
      XmlElement xnNode = AxmlDoc.CreateElement(ATitle);
      XmlText xtNode = AxmlDoc.CreateTextNode("");
      xtNode.Value = AValue;
      xnNode.AppendChild(xtNode);
      return xnNode;
    }


    /// <summary>
    /// Asks for a name (limited to nProfileNameMaxLen, invalid characters excluded), confirms an
    /// overwrite when a user profile already has that name, then saves the current state as a new
    /// user profile with main ID 127 and makes it the active slot name.
    /// </summary>
    private void AddNewPreset_Click(object sender, RoutedEventArgs e)
    {
      string strName = "";
      bool bCanProceedToSaveProfile = false;
      uint nLightingMainID = 127;

      if (MalcolmUtil.GetPresetSaveName((double)0.0f, (double)0.0f, nProfileNameMaxLen, MalcolmUtil.InvalidNameChars, ref strName))
      {
        bCanProceedToSaveProfile = CanProceedToSaveProfile(strName, nLightingMainID);
      }

      if (bCanProceedToSaveProfile)
      {
        // Must run before the new save: it re-saves the previous profile under CurrentPresetName,
        // which the new save's slot rename would otherwise change.
        SaveCurrentProfileIfDirty();
        SaveLightingProfile(strName, true);
      }
    }


    /// <summary>
    /// Chooses the sub-ID and saves with main ID 127. Example: with nSmallestSubID at 61 the new
    /// profile gets 61 and the next one gets 60; at -1 the free-slot search picks one.
    /// </summary>
    private bool SaveLightingProfile(string ANewName, bool bSetProfileActive)
    {
      uint nLighingMainID = 127;
      uint nLightingSubID = 0;

      if (nSmallestSubID < 0)
      {
        nLightingSubID = GetSuitableUserSavedSubID();
      }
      else
      {
        nLightingSubID = (uint)nSmallestSubID;
        nSmallestSubID--;
      }
      return SaveLightingProfile(ANewName, nLighingMainID, nLightingSubID, bSetProfileActive);
    }

    /// <summary>
    /// Returns true when no non-factory profile has the same name (compared lowercase), when
    /// bPromptAlready is set, or when the user answers Yes. Factory names never count as
    /// duplicates. Main ID 125 prefixes the prompt with the lighting title.
    /// </summary>
    public bool CanProceedToSaveProfile(string ANewName, uint nLighingMainID, bool bPromptAlready = false)
    {
      bool bCanProceedToSave = false;
      bool bDuplicateNames = false;
      for (int i = 0; i < listLEDProfiles.Count; ++i)
      {
        if ((listLEDProfiles[i].DisplayName.ToLower() == ANewName.ToLower()) && (listLEDProfiles[i].PresetType != LEDPresetType.LED_PRESET_TYPE_FACTORY))
        {
          bDuplicateNames = true;
        }
      }
      if (bDuplicateNames)
      {
        if (bPromptAlready)
        {
          bCanProceedToSave = true;
        }
        else
        {
          string strOverwriteMessage = "";
          if (nLighingMainID == 125)
          {
            strOverwriteMessage = MalcolmUtil.GetResourceString("resStrLighting").ToUpper()
             + "\n\n" + MalcolmUtil.GetResourceString("resStrConfirmOverwriteProfile");
          }
          else
          {
            strOverwriteMessage = MalcolmUtil.GetResourceString("resStrConfirmOverwriteProfile");
          }

          if (MalcolmUtil.ShowMessageBox(strOverwriteMessage, "Sound Blaster Connect 2", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
            bCanProceedToSave = true;
          }
        }
      }
      else
      {
        bCanProceedToSave = true;
      }

      return bCanProceedToSave;
    }

    /// <summary>
    /// XML-file variant of the save: it writes the current device state to a new GUID-named file
    /// and, on success, writes the truncated name into the active slot.
    /// </summary>
    public bool SaveLightingProfile1(string ANewName, uint nLighingMainID, uint nLightingSubID, bool bSetProfileActive)
    {
      DeleteProfile(ANewName);

      string strFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");
      LEDPresetInfo info = new LEDPresetInfo(1, 8);

      // GetAllCurrentValue must run first: it refreshes the pattern, direction, speed, avatar and
      // colour fields that the preset below copies.
      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      GetAllCurrentValue(iSlot);

      info.FileName = strFilename;
      info.DisplayName = ANewName;
      info.AvatarFileName = CurrentImageJPGName;
      info.PresetID = nLighingMainID.ToString();
      info.SubPresetID = nLightingSubID.ToString();
      info.PresetType = LEDPresetType.LED_PRESET_TYPE_USER;

      info.Pattern = Convert.ToUInt32(this.activePatternindexForPersonal);
      if (this.activePatternindexForPersonal == ActivePatternIndex.Wave)
      {
        info.Direction = this.dDirectionPersonalU;
        info.DirectionFlag = this.dFlagePersonalU;
      }

      if (this.activePatternindexForPersonal != ActivePatternIndex.Static)
      {
        info.Speed = this.currentpersonalSpeed;
      }

      info.OnOff = hidCtrl.GetCurrentLEDONMode();

      if ((activePatternindexForPersonal != ActivePatternIndex.Aurora)
        && (activePatternindexForPersonal != ActivePatternIndex.ColourCycle))                //   colorpicker 
      {
        info.ColorLayers = 1;
        info.ColorGroups = NumColorGroup;
        info.LEDColors[0, 0].A = hidCtrl.GroupAlpha;
        info.LEDColors[0, 0].R = hidCtrl.GroupRed;
        info.LEDColors[0, 0].G = hidCtrl.GroupGreen;
        info.LEDColors[0, 0].B = hidCtrl.GroupBlue;

        info.LEDColors[0, 1].A = hidCtrl.GroupAlpha1;
        info.LEDColors[0, 1].R = hidCtrl.GroupRed1;
        info.LEDColors[0, 1].G = hidCtrl.GroupGreen1;
        info.LEDColors[0, 1].B = hidCtrl.GroupBlue1;

        info.LEDColors[0, 2].A = hidCtrl.GroupAlpha2;
        info.LEDColors[0, 2].R = hidCtrl.GroupRed2;
        info.LEDColors[0, 2].G = hidCtrl.GroupGreen2;
        info.LEDColors[0, 2].B = hidCtrl.GroupBlue2;

        info.LEDColors[0, 3].A = hidCtrl.GroupAlpha3;
        info.LEDColors[0, 3].R = hidCtrl.GroupRed3;
        info.LEDColors[0, 3].G = hidCtrl.GroupGreen3;
        info.LEDColors[0, 3].B = hidCtrl.GroupBlue3;

        info.LEDColors[0, 4].A = hidCtrl.GroupAlpha4;
        info.LEDColors[0, 4].R = hidCtrl.GroupRed4;
        info.LEDColors[0, 4].G = hidCtrl.GroupGreen4;
        info.LEDColors[0, 4].B = hidCtrl.GroupBlue4;

        info.LEDColors[0, 5].A = hidCtrl.GroupAlpha5;
        info.LEDColors[0, 5].R = hidCtrl.GroupRed5;
        info.LEDColors[0, 5].G = hidCtrl.GroupGreen5;
        info.LEDColors[0, 5].B = hidCtrl.GroupBlue5;

        info.LEDColors[0, 6].A = hidCtrl.GroupAlpha6;
        info.LEDColors[0, 6].R = hidCtrl.GroupRed6;
        info.LEDColors[0, 6].G = hidCtrl.GroupGreen6;
        info.LEDColors[0, 6].B = hidCtrl.GroupBlue6;

        info.LEDColors[0, 7].A = hidCtrl.GroupAlpha7;
        info.LEDColors[0, 7].R = hidCtrl.GroupRed7;
        info.LEDColors[0, 7].G = hidCtrl.GroupGreen7;
        info.LEDColors[0, 7].B = hidCtrl.GroupBlue7;
      }

      bool bResult = SaveLEDPresetXML(info, strFilename);
      if (bResult && (hidCtrl != null))
      {
        // Make sure name does not exceed max length allowed
        if (ANewName.Length > this.nProfileNameMaxLen)
        {
          // The device stores at most nProfileNameMaxLen characters, so longer names are cut
          // before writing.
          ANewName = ANewName.Substring(0, this.nProfileNameMaxLen);
        }

        iSlot = hidCtrl.GetCurrentLEDActiveSlot();
        hidCtrl.SetTalrerioLedSlotProfileName((uint)iSlot, ANewName);
      }

      return bResult;
    }

    private bool bProfileAutoSave;
    private Device device;

    /// <summary>
    /// Saves the current device state as a Custom JSON profile, after removing any non-factory
    /// profile with the same name. It builds the preset from the device, clears the dirty flag, and
    /// always returns true once the store call returns. When bSetProfileActive is set, it writes
    /// the truncated name into the active slot.
    /// </summary>
    public bool SaveLightingProfile(string ANewName, uint nLighingMainID, uint nLightingSubID, bool bSetProfileActive)
    {
      bool bResult = false;
      DeleteProfile(ANewName);

      string strFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");
      LEDPresetInfo info = new LEDPresetInfo(1, 8);

      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      GetAllCurrentValue(iSlot);

      info.FileName = strFilename;
      info.DisplayName = ANewName;
      info.AvatarFileName = CurrentImageJPGName;
      info.PresetID = nLighingMainID.ToString();
      info.SubPresetID = nLightingSubID.ToString();
      info.PresetType = LEDPresetType.LED_PRESET_TYPE_USER;

      info.Pattern = Convert.ToUInt32(this.activePatternindexForPersonal);
      if (this.activePatternindexForPersonal == ActivePatternIndex.Wave)
      {
        info.Direction = this.dDirectionPersonalU;
        info.DirectionFlag = this.dFlagePersonalU;
      }

      if (this.activePatternindexForPersonal != ActivePatternIndex.Static)
      {
        info.Speed = this.currentpersonalSpeed;
      }

      info.OnOff = hidCtrl.GetCurrentLEDONMode();

      if ((activePatternindexForPersonal != ActivePatternIndex.Aurora)
        && (activePatternindexForPersonal != ActivePatternIndex.ColourCycle))                //   colorpicker 
      {
        info.ColorLayers = 1;
        info.ColorGroups = NumColorGroup;
        info.LEDColors[0, 0].A = hidCtrl.GroupAlpha;
        info.LEDColors[0, 0].R = hidCtrl.GroupRed;
        info.LEDColors[0, 0].G = hidCtrl.GroupGreen;
        info.LEDColors[0, 0].B = hidCtrl.GroupBlue;

        info.LEDColors[0, 1].A = hidCtrl.GroupAlpha1;
        info.LEDColors[0, 1].R = hidCtrl.GroupRed1;
        info.LEDColors[0, 1].G = hidCtrl.GroupGreen1;
        info.LEDColors[0, 1].B = hidCtrl.GroupBlue1;

        info.LEDColors[0, 2].A = hidCtrl.GroupAlpha2;
        info.LEDColors[0, 2].R = hidCtrl.GroupRed2;
        info.LEDColors[0, 2].G = hidCtrl.GroupGreen2;
        info.LEDColors[0, 2].B = hidCtrl.GroupBlue2;

        info.LEDColors[0, 3].A = hidCtrl.GroupAlpha3;
        info.LEDColors[0, 3].R = hidCtrl.GroupRed3;
        info.LEDColors[0, 3].G = hidCtrl.GroupGreen3;
        info.LEDColors[0, 3].B = hidCtrl.GroupBlue3;

        info.LEDColors[0, 4].A = hidCtrl.GroupAlpha4;
        info.LEDColors[0, 4].R = hidCtrl.GroupRed4;
        info.LEDColors[0, 4].G = hidCtrl.GroupGreen4;
        info.LEDColors[0, 4].B = hidCtrl.GroupBlue4;

        info.LEDColors[0, 5].A = hidCtrl.GroupAlpha5;
        info.LEDColors[0, 5].R = hidCtrl.GroupRed5;
        info.LEDColors[0, 5].G = hidCtrl.GroupGreen5;
        info.LEDColors[0, 5].B = hidCtrl.GroupBlue5;

        info.LEDColors[0, 6].A = hidCtrl.GroupAlpha6;
        info.LEDColors[0, 6].R = hidCtrl.GroupRed6;
        info.LEDColors[0, 6].G = hidCtrl.GroupGreen6;
        info.LEDColors[0, 6].B = hidCtrl.GroupBlue6;

        info.LEDColors[0, 7].A = hidCtrl.GroupAlpha7;
        info.LEDColors[0, 7].R = hidCtrl.GroupRed7;
        info.LEDColors[0, 7].G = hidCtrl.GroupGreen7;
        info.LEDColors[0, 7].B = hidCtrl.GroupBlue7;
      }

      var saveProfile = LEDPresetInfosToProfile(info, Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType.Custom);
      // The store's file name is derived from the profile name; the GUID path in info.FileName is
      // not what the store uses.
      var fileName = ANewName.GenerateProperProfileFileName();
      profileManager.SaveNewProfile(
        saveProfile,
        fileName);
      bCurrentProfileDirty = false;
      bResult = true;

      // With auto-save, the matching entry is replaced in place at the same index, so listBoxSW
      // rows still line up with listLEDProfiles.
      if (bProfileAutoSave)
      {
        for (int i = 0; i < listLEDProfiles.Count; ++i)
        {
          if (MalcolmUtil.IsProfileMatched(ANewName, listLEDProfiles[i].DisplayName))
          {
            listLEDProfiles.RemoveAt(i);
            listLEDProfiles.Insert(i, info);
            break;
          }
        }
      }

      if (hidCtrl != null && bSetProfileActive)
      {
        // Make sure name does not exceed max length allowed
        if (ANewName.Length > this.nProfileNameMaxLen)
        {
          ANewName = ANewName.Substring(0, this.nProfileNameMaxLen);
        }

        iSlot = hidCtrl.GetCurrentLEDActiveSlot();
        hidCtrl.SetTalrerioLedSlotProfileName((uint)iSlot, ANewName);
      }

      return bResult;
    }

    /// <summary>
    /// Linear search from the end; a null list means not found.
    /// </summary>
    bool IsItemFound(List<uint> CustomSubIDs, uint nValue)
    {
      bool bFound = false;
      if (CustomSubIDs != null)
      {
        for (int i = CustomSubIDs.Count - 1; i >= 0; --i)
        {
          if (nValue == CustomSubIDs[i])
          {
            bFound = true;
            break;
          }
        }
      }
      return bFound;
    }

    /// <summary>
    /// Returns the highest free user sub-ID from 63 down to 0, based on the user profiles in
    /// listLEDProfiles. An empty list gives 63. Example: used {63, 62, 60} gives 61. When all 0-63
    /// are taken it returns 256.
    /// </summary>
    uint GetSuitableUserSavedSubID()
    {
      uint nSuitableSubID = nMaxSubID;

      if (listLEDProfiles.Count == 0)
      {
        nSuitableSubID = nMaxSubID;
      }
      else
      {
        int nValue = 63;
        bool bAnomgFound = false;  // among
        List<uint> CustomSubIDs = new List<uint>();

        //! Load all user pattern sub-id into a list
        for (int i = listLEDProfiles.Count - 1; i >= 0; --i)
        {
          if (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID)
          {
            string strSubID = listLEDProfiles[i].SubPresetID;
            // Blank sub-IDs are skipped; a non-numeric one throws in the conversion below.
            if (!string.IsNullOrEmpty(strSubID) && !string.IsNullOrWhiteSpace(strSubID))
            {
              uint nSubID = Convert.ToUInt32(strSubID);
              if (!IsItemFound(CustomSubIDs, nSubID))
              {
                CustomSubIDs.Add(nSubID);
              }
            }
          }
        }

        while (nValue >= 0)
        {
          if (IsItemFound(CustomSubIDs, (uint)nValue))
          {
            nValue--;
            continue;
          }
          else
          {
            bAnomgFound = true;
            nSuitableSubID = (uint)nValue;
            break;
          }
        }
        CustomSubIDs.Clear();
        CustomSubIDs = null;

        if (!bAnomgFound)
        {
          nSuitableSubID = 256;     // Any value > 128 works fine
        }
      }

      return nSuitableSubID;
    }

    /// <summary>
    /// Replaces any non-factory profile named "Personal" (case-insensitive) with the current device
    /// state, written as XML with ID "126" and sub-ID "63" so IsPersonalProfile recognises it.
    /// </summary>
    public void SavingPersonalXMl()
    {
      string strName = "Personal";
      bool bCanProceedToSaveProfile = false;
      bool bDuplicateNames = false;

      for (int i = 0; i < listLEDProfiles.Count; ++i)
      {
        if (listLEDProfiles[i].DisplayName.ToLower() == strName.ToLower())
        {
          bDuplicateNames = true;
          break;
        }
      }
      if (bDuplicateNames)
      {
        DeleteProfile(strName);
        bCanProceedToSaveProfile = true;
      }
      else
      {
        bCanProceedToSaveProfile = true;
      }

      if (bCanProceedToSaveProfile)
      {
        string strFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml", "Personal");
        LEDPresetInfo info = new LEDPresetInfo(1, 8);

        iSlot = hidCtrl.GetCurrentLEDActiveSlot();
        GetAllCurrentValue(iSlot);

        info.FileName = strFilename;
        info.DisplayName = strName;
        info.PresetID = "126";
        info.SubPresetID = "63";
        info.AvatarFileName = CurrentImageJPGName;
        info.PresetType = LEDPresetType.LED_PRESET_TYPE_USER;

        info.Pattern = Convert.ToUInt32(this.activePatternindexForPersonal);
        if (this.activePatternindexForPersonal == ActivePatternIndex.Wave)
        {
          info.Direction = this.dDirectionPersonalU;
          info.DirectionFlag = this.dFlagePersonalU;
        }

        if (this.activePatternindexForPersonal != ActivePatternIndex.Static)
        {
          info.Speed = this.currentpersonalSpeed;
        }

        if ((activePatternindexForPersonal != ActivePatternIndex.Aurora)
          && (activePatternindexForPersonal != ActivePatternIndex.ColourCycle))                //   colorpicker 
        {
          info.ColorLayers = 1;
          info.ColorGroups = NumColorGroup;
          info.LEDColors[0, 0].A = hidCtrl.GroupAlpha;
          info.LEDColors[0, 0].R = hidCtrl.GroupRed;
          info.LEDColors[0, 0].G = hidCtrl.GroupGreen;
          info.LEDColors[0, 0].B = hidCtrl.GroupBlue;

          info.LEDColors[0, 1].A = hidCtrl.GroupAlpha1;
          info.LEDColors[0, 1].R = hidCtrl.GroupRed1;
          info.LEDColors[0, 1].G = hidCtrl.GroupGreen1;
          info.LEDColors[0, 1].B = hidCtrl.GroupBlue1;

          info.LEDColors[0, 2].A = hidCtrl.GroupAlpha2;
          info.LEDColors[0, 2].R = hidCtrl.GroupRed2;
          info.LEDColors[0, 2].G = hidCtrl.GroupGreen2;
          info.LEDColors[0, 2].B = hidCtrl.GroupBlue2;

          info.LEDColors[0, 3].A = hidCtrl.GroupAlpha3;
          info.LEDColors[0, 3].R = hidCtrl.GroupRed3;
          info.LEDColors[0, 3].G = hidCtrl.GroupGreen3;
          info.LEDColors[0, 3].B = hidCtrl.GroupBlue3;

          info.LEDColors[0, 4].A = hidCtrl.GroupAlpha4;
          info.LEDColors[0, 4].R = hidCtrl.GroupRed4;
          info.LEDColors[0, 4].G = hidCtrl.GroupGreen4;
          info.LEDColors[0, 4].B = hidCtrl.GroupBlue4;

          info.LEDColors[0, 5].A = hidCtrl.GroupAlpha5;
          info.LEDColors[0, 5].R = hidCtrl.GroupRed5;
          info.LEDColors[0, 5].G = hidCtrl.GroupGreen5;
          info.LEDColors[0, 5].B = hidCtrl.GroupBlue5;

          info.LEDColors[0, 6].A = hidCtrl.GroupAlpha6;
          info.LEDColors[0, 6].R = hidCtrl.GroupRed6;
          info.LEDColors[0, 6].G = hidCtrl.GroupGreen6;
          info.LEDColors[0, 6].B = hidCtrl.GroupBlue6;

          info.LEDColors[0, 7].A = hidCtrl.GroupAlpha7;
          info.LEDColors[0, 7].R = hidCtrl.GroupRed7;
          info.LEDColors[0, 7].G = hidCtrl.GroupGreen7;
          info.LEDColors[0, 7].B = hidCtrl.GroupBlue7;
        }

        SaveLEDPresetXML(info, strFilename);
      }
    }

    /// <summary>
    /// JSON form of the Personal save: it deletes any user "Personal" profile, captures the device
    /// state with ID "126"/"63", and hands it to the store as a new custom profile, then clears the
    /// dirty flag.
    /// </summary>
    public void SavingPersonalJson()
    {
      string strName = "Personal";
      bool bCanProceedToSaveProfile = false;
      bool bDuplicateNames = false;

      for (int i = 0; i < listLEDProfiles.Count; ++i)
      {
        if (listLEDProfiles[i].DisplayName.ToLower() == strName.ToLower())
        {
          bDuplicateNames = true;
          break;
        }
      }
      if (bDuplicateNames)
      {
        DeleteProfile(strName);
        bCanProceedToSaveProfile = true;
      }
      else
      {
        bCanProceedToSaveProfile = true;
      }

      if (bCanProceedToSaveProfile)
      {
        string strFilename = Util.GetSaveGuidFullName(UserPresetsPath, ".xml", "Personal");
        LEDPresetInfo info = new LEDPresetInfo(1, 8);

        iSlot = hidCtrl.GetCurrentLEDActiveSlot();
        // GetAllCurrentValue fills the captured pattern, direction, speed and colours that the
        // fields below read.
        GetAllCurrentValue(iSlot);

        info.DisplayName = strName;
        info.PresetID = "126";
        info.SubPresetID = "63";
        info.AvatarFileName = CurrentImageJPGName;
        info.PresetType = LEDPresetType.LED_PRESET_TYPE_USER;

        info.Pattern = Convert.ToUInt32(this.activePatternindexForPersonal);
        if (this.activePatternindexForPersonal == ActivePatternIndex.Wave)
        {
          info.Direction = this.dDirectionPersonalU;
          info.DirectionFlag = this.dFlagePersonalU;
        }

        if (this.activePatternindexForPersonal != ActivePatternIndex.Static)
        {
          info.Speed = this.currentpersonalSpeed;
        }

        if ((activePatternindexForPersonal != ActivePatternIndex.Aurora)
          && (activePatternindexForPersonal != ActivePatternIndex.ColourCycle))                //   colorpicker 
        {
          info.ColorLayers = 1;
          info.ColorGroups = NumColorGroup;
          info.LEDColors[0, 0].A = hidCtrl.GroupAlpha;
          info.LEDColors[0, 0].R = hidCtrl.GroupRed;
          info.LEDColors[0, 0].G = hidCtrl.GroupGreen;
          info.LEDColors[0, 0].B = hidCtrl.GroupBlue;

          info.LEDColors[0, 1].A = hidCtrl.GroupAlpha1;
          info.LEDColors[0, 1].R = hidCtrl.GroupRed1;
          info.LEDColors[0, 1].G = hidCtrl.GroupGreen1;
          info.LEDColors[0, 1].B = hidCtrl.GroupBlue1;

          info.LEDColors[0, 2].A = hidCtrl.GroupAlpha2;
          info.LEDColors[0, 2].R = hidCtrl.GroupRed2;
          info.LEDColors[0, 2].G = hidCtrl.GroupGreen2;
          info.LEDColors[0, 2].B = hidCtrl.GroupBlue2;

          info.LEDColors[0, 3].A = hidCtrl.GroupAlpha3;
          info.LEDColors[0, 3].R = hidCtrl.GroupRed3;
          info.LEDColors[0, 3].G = hidCtrl.GroupGreen3;
          info.LEDColors[0, 3].B = hidCtrl.GroupBlue3;

          info.LEDColors[0, 4].A = hidCtrl.GroupAlpha4;
          info.LEDColors[0, 4].R = hidCtrl.GroupRed4;
          info.LEDColors[0, 4].G = hidCtrl.GroupGreen4;
          info.LEDColors[0, 4].B = hidCtrl.GroupBlue4;

          info.LEDColors[0, 5].A = hidCtrl.GroupAlpha5;
          info.LEDColors[0, 5].R = hidCtrl.GroupRed5;
          info.LEDColors[0, 5].G = hidCtrl.GroupGreen5;
          info.LEDColors[0, 5].B = hidCtrl.GroupBlue5;

          info.LEDColors[0, 6].A = hidCtrl.GroupAlpha6;
          info.LEDColors[0, 6].R = hidCtrl.GroupRed6;
          info.LEDColors[0, 6].G = hidCtrl.GroupGreen6;
          info.LEDColors[0, 6].B = hidCtrl.GroupBlue6;

          info.LEDColors[0, 7].A = hidCtrl.GroupAlpha7;
          info.LEDColors[0, 7].R = hidCtrl.GroupRed7;
          info.LEDColors[0, 7].G = hidCtrl.GroupGreen7;
          info.LEDColors[0, 7].B = hidCtrl.GroupBlue7;
        }

        var saveProfile = LEDPresetInfosToProfile(info, Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile.ProfileType.Custom);
        profileManager.SaveNewCustomProfile(saveProfile);
        bCurrentProfileDirty = false;
      }
    }

    /// <summary>
    /// Deletes the user profile named in the clicked row's Tag after confirmation. When that
    /// profile is the active one, the entry after it in the pre-delete list is reapplied; for
    /// example, deleting the active B in [A, B, C] reapplies C. A last entry leaves nothing to
    /// reapply.
    /// </summary>
    private void btnProfileItemDelete_Click(object sender, RoutedEventArgs e)
    {
      string strProfileName = (string)((Button)sender).Tag;
      string strDeleteMessage = "";

      // Profiles created through the dashboard ID get a generic message; others get a message
      // naming the profile.
      if (GetProfileMainID(strProfileName, LEDPresetType.LED_PRESET_TYPE_USER) == MalcolmUtil.String_UserCreatedProfileIDThruDashboard)
      {
        strDeleteMessage = MalcolmUtil.GetResourceString("resStrDeleteThisAudioLightingPreset");
      }
      else
      {
        strDeleteMessage = string.Format(MalcolmUtil.GetResourceString("resStrDeleteThisPresetName"), strProfileName);
      }

      if (Utility.ShowMessageBox(strDeleteMessage, "Sound Blaster Connect 2", MessageBoxButton.OKCancel)
        == MessageBoxResult.OK)
      {
        string strCompareName = "";
        LEDPresetType comparePresetType = LEDPresetType.LED_PRESET_TYPE_FACTORY;
        if (MalcolmUtil.IsProfileMatched(CurrentPresetName, strProfileName))
        {
          int iNewSelectionIndex = -1;
          for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
          {
            if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, strProfileName)
              && (listLEDProfiles[i].PresetType != LEDPresetType.LED_PRESET_TYPE_FACTORY))
            {
              // The next index is computed on the list before the deletion, so it names the entry
              // that followed the deleted one.
              iNewSelectionIndex = (i + 1);
              break;
            }
          }
          if ((iNewSelectionIndex >= 0) && (iNewSelectionIndex < listLEDProfiles.Count))
          {
            strCompareName = listLEDProfiles[iNewSelectionIndex].DisplayName;
            comparePresetType = listLEDProfiles[iNewSelectionIndex].PresetType;
          }
        }

        bool bOldUIUpdateStatus = bUpdateUI;
        // Deletion triggers a reload that rebuilds the rows; the guard stops the selection change
        // from applying a profile.
        bUpdateUI = true;

        DeleteProfile(strProfileName);

        bUpdateUI = bOldUIUpdateStatus;

        if (!string.IsNullOrEmpty(strCompareName))
        {
          // Cleared first so SetLightingProfile's dirty save does not recreate the profile that
          // was just deleted.
          bCurrentProfileDirty = false;
          SetLightingProfile(strCompareName, comparePresetType);
        }
      }
    }
    
    /// <summary>
    /// Returns the PresetID of the first entry with a matching name and type, or empty. It loops
    /// over listBoxSW's row count and indexes listLEDProfiles, so it relies on the two counts
    /// matching.
    /// </summary>
    private string GetProfileMainID(string AProfileName, LEDPresetType APresetType)
    {
      string strMainID = "";

      for (int i = 0; i < listBoxSW.Items.Count; i++)
      {
        if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, AProfileName)
          && (listLEDProfiles[i].PresetType == APresetType))
        {
          strMainID = listLEDProfiles[i].PresetID;
          break;
        }
      }
      return strMainID;
    }
    /// <summary>
    /// Asks the store to delete every non-factory entry whose name matches, by ID and sub-ID.
    /// listLEDProfiles itself is not changed here; the store's change event reloads it.
    /// </summary>
    public void DeleteProfile(string profileName)
    {
      Util.PrintDebug("Try to delete " + profileName);
      for (int i = listLEDProfiles.Count - 1; i >= 0; --i)
      {
        if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, profileName)
          && (listLEDProfiles[i].PresetType != LEDPresetType.LED_PRESET_TYPE_FACTORY)
        )
        {
          profileManager.DeleteProfile(listLEDProfiles[i].PresetID, listLEDProfiles[i].SubPresetID);
        }
      }
    }
    /// <summary>
    /// An empty file name is skipped; any other name is deleted.
    /// </summary>
    private void DeleteLEDXMLFile(string profileFileName)
    {
      if (profileFileName != "")
      {
        File.Delete(profileFileName);
      }
    }
    /// <summary>
    /// Rebuilds both lists. With firmware slots, it reads the names of slots 0-4 and adds rows for
    /// slots 1-4, each with an image for that slot's pattern. It then adds one listBoxSW row per
    /// loaded profile.
    /// </summary>
    public void uploadingCurrentProfiletoListBox()
    {
      if (listLEDProfiles == null)
      {
        return;
      }
      tasksCurrentSlotListBox = null;
      tak1.DeleteAllMyItemDepentOnNumber();
      if (bHasFirmwareSlots)
      {
        hidCtrl.GetTalrerioLedSlotProfileName(SlodID0, ref SlotProfileName0);
        hidCtrl.GetTalrerioLedSlotProfileName(SlodID1, ref SlotProfileName1);
        hidCtrl.GetTalrerioLedSlotProfileName(SlodID2, ref SlotProfileName2);
        hidCtrl.GetTalrerioLedSlotProfileName(SlodID3, ref SlotProfileName3);
        hidCtrl.GetTalrerioLedSlotProfileName(SlodID4, ref SlotProfileName4);
        // Slot names are device-stored raw strings; translating shows, for example, the neutral
        // name in the UI language. Slot 0 is read but not shown.
        if (bAlwaysTranslate)
        {
          SlotProfileName1 = MalcolmUtil.GetTranslatedUIString(SlotProfileName1);
          SlotProfileName2 = MalcolmUtil.GetTranslatedUIString(SlotProfileName2);
          SlotProfileName3 = MalcolmUtil.GetTranslatedUIString(SlotProfileName3);
          SlotProfileName4 = MalcolmUtil.GetTranslatedUIString(SlotProfileName4);
        }
        string path = GetAvatarImageWithPattern(hidCtrl.GetLEDPatternBySlotIndex(1));
        InsertDatatoCurrentSlotListBox(SlotProfileName1, path);
        path = GetAvatarImageWithPattern(hidCtrl.GetLEDPatternBySlotIndex(2));
        InsertDatatoCurrentSlotListBox(SlotProfileName2, path);
        path = GetAvatarImageWithPattern(hidCtrl.GetLEDPatternBySlotIndex(3));
        InsertDatatoCurrentSlotListBox(SlotProfileName3, path);
        path = GetAvatarImageWithPattern(hidCtrl.GetLEDPatternBySlotIndex(4));
        InsertDatatoCurrentSlotListBox(SlotProfileName4, path);
      }
      tasks = null;
      profileRows.DeleteAllMyItemDepentOnNumber();
      for (int i = 0; i < listLEDProfiles.Count; i++)
      {
        if (listLEDProfiles[i].PresetType == LEDPresetType.LED_PRESET_TYPE_USER)
        {
          // Only profiles created by the user (through this page or the dashboard) get a visible
          // delete button; factory and other user entries do not.
          if ((listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID) || (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard))
          {
            profileRows.LightingDeleteButtonVisibility = Visibility.Visible;
          }
          else
          {
            profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
          }
        }
        else
        {
          profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
        }
        InsertDatatoListBox(listLEDProfiles[i].DisplayName,
                            "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[i].AvatarFileName,
                            profileRows.LightingDeleteButtonVisibility);
      }

      listBoxSW.ItemsSource = tasks;
    }

    /// <summary>
    /// Same profile-row rebuild as above without touching the firmware slot list; each inserted row
    /// re-binds ItemsSource.
    /// </summary>
    public void RefreshListBoxSW()
    {
      tasks = null;
      profileRows.DeleteAllMyItemDepentOnNumber();

      for (int i = 0; i < listLEDProfiles.Count; i++)
      {
        if (listLEDProfiles[i].PresetType == LEDPresetType.LED_PRESET_TYPE_USER)
        {
          if ((listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID) || (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard))
          {
            profileRows.LightingDeleteButtonVisibility = Visibility.Visible;
          }
          else
          {
            profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
          }
        }
        else
        {
          profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
        }
        InsertDatatoListBox(listLEDProfiles[i].DisplayName,
                            "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[i].AvatarFileName,
                            profileRows.LightingDeleteButtonVisibility);
      }
    }

    /// <summary>
    /// Detaches this page from the controller's callbacks so a discarded page is not called back.
    /// </summary>
    public void CleanUp()
    {
      hidCtrl.SetCBFnLEDONOFMode_UnRegister(cbLEDONOFFMode);
      hidCtrl.SetCBFnLEDActiveSlotMode_UnRegister(ActiveSlotCtrl);
      hidCtrl.SetCBFnLEDActivePatternMode_Unregister(ActivepatternCtrl);
      hidCtrl.SetCBFnLEDActivePatternTimingMode_Unregister(ActivepatternTimingCtrl);
      hidCtrl.SetCBFnLEDActiveWavePatternDirectionMode_Unregister(ActiveWavepatternDirectionCtrl);

      // Add callback -- unregister
      hidCtrl.SetCBFnLEDSlotProfileName_Unregister(CBLEDProfileName);
      hidCtrl.SetCBFnLEDSlotColor_Unregister(CBLEDColor);
      hidCtrl.SetCBFnLEDSlotColorPattern_Unregister(CBLEDColorPattern);

      Util.PrintDebug("Lighting UnloadPage!");
    }

    /// <summary>
    /// Only refreshes the device picture.
    /// </summary>
    public void AdjustWrapPanel()
    {
      CheckLightingMainPic();
    }
    public void UpdateCurrentProfileDisplayName()
    {
    }
    private void OnListViewDragEnter(object sender, DragEventArgs e)
    {
      e.Effects = DragDropEffects.Move;
    }
    private void OnListViewDrop(object sender, DragEventArgs e)
    {

    }

    /// <summary>
    /// Runs the first full sync with bUpdateUI set, so controls changed during setup do not write
    /// back. A failure is logged and the page still finishes building.
    /// </summary>
    private void InitializePage()
    {
      Util.PrintDebug("Lighting InitializePage start");
      bUpdateUI = true;

      try
      {
        InitializeHIDControls();
      }
      catch (Exception e)
      {
        Util.PrintDebug("InitializeHIDControls crash, error = " + e.Message);
      }

      bUpdateUI = false;
      Util.PrintDebug("Lighting InitializePage end");
    }
    /// <summary>
    /// Fills the rows first so that the slot and preset selections made afterward have rows to
    /// select. When nothing ends up selected, the current state is recorded as Personal.
    /// </summary>
    private void InitializeHIDControls()
    {
      uploadingCurrentProfiletoListBox();
      bool bLightingON = hidCtrl.GetCurrentLEDONMode();

      cbLEDONOFF.IsChecked = bLightingON;

      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      checkedActiveSlot(iSlot);

      pattern = hidCtrl.GetCurrentActiveLEDPattern();
      checkedPatternSlot(pattern);

      SldtestingSpeed.IsSnapToTickEnabled = (true);

      if ((listBox.SelectedIndex < 0) && (listBoxSW.SelectedIndex < 0))
      {
        InsertPersonalDatatoLastListBox("Personal");
      }

      UpdateOnOFFMode();
    }
    /// <summary>
    /// An unset (null) checkbox counts as off.
    /// </summary>
    public bool GetLEDOnOff()
    {
      return ((cbLEDONOFF.IsChecked == true) ? true : false);
    }

    /// <summary>
    /// Acts only when the requested state differs from the device. It marks the profile dirty, and
    /// when switching off it re-saves the dirty profile under auto-save.
    /// </summary>
    public void SetLEDOnOFF(bool bOn, bool bOnFake)
    {
      if ((hidCtrl != null) && (bOn != hidCtrl.GetCurrentLEDONMode()))
      {
        bCurrentProfileDirty = true;
        hidCtrl.SetCurrentLEDONMode(bOn);
        if (!bOn)
        {
          SaveCurrentProfileIfDirty();
        }
      }
    }

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

      }
    }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Static values shared by every instance of this page.
    /// </summary>
    public static uint SourceB
    {
      get { return _SourceB; }
      set { _SourceB = value; }
    }
    public static uint SourceA
    {
      get { return _SourceA; }
      set { _SourceA = value; }
    }
    private static uint _SourceB;
    private static uint _SourceA;


    #region LoadPatternData
    /// <summary>
    /// Re-syncs the on/off box, slot selection and on/off covers from the device under bUpdateUI;
    /// the pattern read here is not stored.
    /// </summary>
    private void UpdateControls()
    {
      bUpdateUI = true;
      bool bLightingON = hidCtrl.GetCurrentLEDONMode();
      cbLEDONOFF.IsChecked = bLightingON;

      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      checkedActiveSlot(iSlot);

      hidCtrl.GetCurrentActiveLEDPattern();


      SldtestingSpeed.IsSnapToTickEnabled = (true);

      UpdateOnOFFMode();
      bUpdateUI = false;
    }

    /// <summary>
    /// The first load only marks the page ready, because the constructor already synced everything.
    /// </summary>
    private void LightingPg_Loaded(object sender, RoutedEventArgs e)
    {
      if (bFirstLaunch)
      {
        bFirstLaunch = false;
      }
      else
      {
        UpdateControls();
      }

      bPageReady = true;
    }

    /// <summary>
    /// Sort comparer: ID "126" goes last. With equal types, empty IDs go last, then IDs ascend
    /// numerically, empty sub-IDs go last, sub-IDs ascend, and identical IDs fall back to name
    /// order. With different types, user comes before factory. Example: user 127/61, user 127/62,
    /// factory 3, Personal 126/63. int.Parse throws on non-numeric IDs.
    /// </summary>
    private int ProfileIDComparisonFunction(LEDPresetInfo p1, LEDPresetInfo p2)
    {
      if (p1.PresetID == "126")
      {
        //comes after p2
        return 1;
      }

      if (p2.PresetID == "126")
      {
        //comes after p1
        return -1;
      }

      if (p1.PresetType == p2.PresetType)
      {
        if (string.IsNullOrEmpty(p1.PresetID))
        {
          //comes after p2
          return 1;
        }

        if (string.IsNullOrEmpty(p2.PresetID))
        {
          //comes after p1
          return -1;
        }

        // Numeric, not text, order: ID 9 sorts before ID 10.
        if (int.Parse(p1.PresetID.ToString()) > int.Parse(p2.PresetID.ToString()))
        {
          //comes after p2
          return 1;
        }

        if (int.Parse(p1.PresetID.ToString()) < int.Parse(p2.PresetID.ToString()))
        {
          //comes before p2
          return -1;
        }

        if (string.IsNullOrEmpty(p1.SubPresetID))
        {
          //comes after p2
          return 1;
        }

        if (string.IsNullOrEmpty(p2.SubPresetID))
        {
          //comes after p1
          return -1;
        }

        //1] p1.PresetType == p2.PresetType
        //2] p1.PresetID = p2.PresetID
        if (int.Parse(p1.SubPresetID.ToString()) > int.Parse(p2.SubPresetID.ToString()))
        {
          //comes after p2
          return 1;
        }

        //1] p1.PresetType == p2.PresetType
        //2] p1.PresetID = p2.PresetID
        if (int.Parse(p1.SubPresetID.ToString()) < int.Parse(p2.SubPresetID.ToString()))
        {
          //comes before p2
          return -1;
        }

        //1] p1.PresetType == p2.PresetType
        //2] p1.PresetID = p2.PresetID
        if (int.Parse(p1.SubPresetID.ToString()) == int.Parse(p2.SubPresetID.ToString()))
        {
          //equal
          Util.PrintDebug("Error! Same LED preset ID found!");
          // Identical ID and sub-ID are logged and then ordered by display name.
          return p1.DisplayName.CompareTo(p2.DisplayName);
        }
      }
      else
      {
        // Mixed types: a user entry always sorts ahead of a factory one.
        if (p1.PresetType == LEDPresetType.LED_PRESET_TYPE_USER)
        {
          //comes before p2
          return -1;
        }

        if (p2.PresetType == LEDPresetType.LED_PRESET_TYPE_USER)
        {
          //comes after p2
          return 1;
        }


        if (p1.PresetType == LEDPresetType.LED_PRESET_TYPE_FACTORY)
        {
          //comes before p2
          return -1;
        }

        if (p2.PresetType == LEDPresetType.LED_PRESET_TYPE_FACTORY)
        {
          //comes after p2
          return 1;
        }
      }

      //comes before p2
      return -1;
    }
    #endregion
    #region HIDControl
    /// <summary>
    /// A device-side restore makes the device match the stored defaults again, so nothing is
    /// pending.
    /// </summary>
    public void cbRestoreDefault()
    {
      bCurrentProfileDirty = false;
    }
    /// <summary>
    /// Device callback for on/off: it updates the box and covers; UpdateControls clears bUpdateUI
    /// at its end, so it is cleared again here before listeners are notified.
    /// </summary>
    public void cbLEDONOFFMode(bool bLEDONOF)
    {
      bUpdateUI = true;
      cbLEDONOFF.IsChecked = bLEDONOF;

      UpdateControls();
      bUpdateUI = false;

      if (LightOnOffChangedHandler != null)
      {
        LightOnOffChangedHandler();
      }
    }
    /// <summary>
    /// Device callback for a slot change: it reselects the matching slot row under the guard.
    /// </summary>
    public void ActiveSlotCtrl(int ActiveSlotMode)
    {
      bUpdateUI = true;
      iSlot = ActiveSlotMode;
      checkedActiveSlot(iSlot);
      bUpdateUI = false;
      Util.PrintDebug("ActiveSlotCtrl, end, Mode = " + ActiveSlotMode.ToString() + ", bUpdateUI = " + bUpdateUI.ToString());
    }
    /// <summary>
    /// Device callback for a pattern change. The argument is ignored and the pattern is re-read
    /// from the device. For slots 1-4 the slot row image is refreshed at index slot-1; for example,
    /// slot 3 updates row 2.
    /// </summary>
    public void ActivepatternCtrl(uint ActivepatternMode)
    {
      bUpdateUI = true;
      pattern = hidCtrl.GetCurrentActiveLEDPattern();
      checkedPatternSlot(pattern);
      string strAvatarPath = GetAvatarImageWithPattern(pattern);
      if (bHasFirmwareSlots)
      {
        int nActiveSlotIndex = hidCtrl.GetCurrentLEDActiveSlot();
        if ((nActiveSlotIndex >= 1) && (nActiveSlotIndex <= 4))
        {
          UpdateSlotListAvatar(nActiveSlotIndex - 1, strAvatarPath);
        }
      }
      bUpdateUI = false;
      Util.PrintDebug("ActivepatternCtrl, end, bUpdateUI = " + bUpdateUI.ToString());
    }
    /// <summary>
    /// Device callback for a timing change: it moves the slider when the pattern matches the one
    /// shown.
    /// </summary>
    public void ActivepatternTimingCtrl(uint ActivepatternMode, int ActivePatternTiming)
    {
      bUpdateUI = true;
      pattern = ActivepatternMode;
      patternTiming = ActivePatternTiming;
      checkedPatternSlotTiming(pattern, patternTiming);
      bUpdateUI = false;
      Util.PrintDebug("ActivepatternTimingCtrl, end, bUpdateUI = " + bUpdateUI.ToString());
    }
    /// <summary>
    /// Device callback for a wave direction change: it updates the indices and radio buttons.
    /// </summary>
    public void ActiveWavepatternDirectionCtrl(uint ActivepatternMode, uint ActiveDirectionFlag, uint ActiveDirection)
    {
      bUpdateUI = true;
      pattern = ActivepatternMode;
      DirectionFlag = ActiveDirectionFlag;
      Direction = ActiveDirection;
      checkAliveDirectionFlag(DirectionFlag, Direction);
      bUpdateUI = false;
      Util.PrintDebug("ActiveWavepatternDirectionCtrl, end, bUpdateUI = " + bUpdateUI.ToString());
    }



    /// <summary>
    /// Only a name change in the active slot affects the highlighted preset.
    /// </summary>
    public void CBLEDProfileName(uint nSlotIndex)
    {
      bUpdateUI = true;
      if ((int)nSlotIndex == hidCtrl.GetCurrentLEDActiveSlot())
      {
        CheckHighLighting();
      }
      bUpdateUI = false;
    }
    /// <summary>
    /// Only colour changes in the active slot are shown. Aurora and ColourCycle have no group
    /// colours on this page, so they are skipped.
    /// </summary>
    public void CBLEDColor(uint nSlotIndex)
    {
      bUpdateUI = true;
      if ((int)nSlotIndex == hidCtrl.GetCurrentLEDActiveSlot())
      {
        CTHIDRpALibrary.CTLED_Pattern APattern = (CTHIDRpALibrary.CTLED_Pattern)hidCtrl.GetCurrentActiveLEDPattern();
        if (APattern == CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE
          || APattern == CTHIDRpALibrary.CTLED_Pattern.AURORA)
        {
          bUpdateUI = false;
          return;
        }
        GetcolorForPersonal((int)nSlotIndex);
      }
      bUpdateUI = false;
    }

    /// <summary>
    /// Refreshes the swatches from the device except for the two patterns that have no group
    /// colours.
    /// </summary>
    public void CBLEDColorPattern(uint LedPattern)
    {
      bUpdateUI = true;
      if ((CTHIDRpALibrary.CTLED_Pattern)LedPattern == CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE
        || (CTHIDRpALibrary.CTLED_Pattern)LedPattern == CTHIDRpALibrary.CTLED_Pattern.AURORA)
      {
        bUpdateUI = false;
        return;
      }
      GetColorFromHID();
      bUpdateUI = false;
    }

    /// <summary>
    /// Reads the wave loop/bounce flag and direction and shows them; a failed read leaves the
    /// buttons unchanged.
    /// </summary>
    public void GetLightingDirectonFlagandDirection()
    {
      UInt32 LightingDirectionFlag = 0;
      UInt32 LightingDirection = 0;
      if (hidCtrl.GetCurrentActiveLEDPatternDirectionFlag(CTHIDRpALibrary.CTLED_Pattern.WAVE, ref LightingDirectionFlag, ref LightingDirection))
      {
        UInt32 nDirectionFlag = LightingDirectionFlag;
        UInt32 nDirection = LightingDirection;
        checkAliveDirectionFlag(nDirectionFlag, nDirection);
      }
    }
    /// <summary>
    /// All animated patterns share one speed slider, so each of these sets its range for one
    /// pattern. When the query fails the slider keeps its previous range.
    /// </summary>
    public void GetSliderMinMaxStepCycle()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }
    /// <summary>
    /// Static has no speed, so there is nothing to read.
    /// </summary>
    public void GetSliderMinMaxStepStatic()
    {
    }
    public void GetSliderMinMaxStepWave()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.WAVE, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }
    public void GetSliderMinMaxStepPulsate()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.PULSATE, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }
    public void GetSliderMinMaxStepBlink()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.BLINK, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }
    public void GetSliderMinMaxStepMorph()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }
    public void GetSliderMinMaxStepAurora()
    {
      UInt32 nMinimum = 0;
      UInt32 nMaximum = 0;
      UInt32 nStep = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern.AURORA, ref nMinimum, ref nMaximum, ref nStep))
      {
        NotificationOn = true;
        this.SldAuroraSpeed.Maximum1 = (int)nMaximum;
        NotificationOn = true;
        this.SldAuroraSpeed.Minimum1 = (int)nMinimum;
        NotificationOn = true;
        this.SldAuroraSpeed.Step1 = (int)nStep;
      }
    }

    /// <summary>
    /// Moves the slider to the device timing under bUpdateUI, so the resulting ValueChanged is not
    /// sent back to the device. A failed read leaves the slider as is.
    /// </summary>
    public void GetTimingCycle()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;
      }
    }
    public void GetTimingStatic()
    {
    }
    public void GetTimingWave()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.WAVE, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;
      }
    }
    public void GetTimingPulsate()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.PULSATE, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;

      }
    }
    public void GetTimingBlink()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.BLINK, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;
      }
    }

    public void GetTimingMorph()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;
      }
    }

    public void GetTimingAurora()
    {
      TimeSpeed = 0;

      if (hidCtrl.GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.AURORA, ref TimeSpeed))
      {
        NotificationOn = true;
        bool bOldUIUpdateStatus = bUpdateUI;
        bUpdateUI = true;
        if (bReverseSpeed)
        {
          this.SldAuroraSpeed.Value1 = this.SldAuroraSpeed.Maximum1 - (int)TimeSpeed;
        }
        else
        {
          this.SldAuroraSpeed.Value1 = (int)TimeSpeed;
        }
        bUpdateUI = bOldUIUpdateStatus;
      }
    }

    /// <summary>
    /// Maps the device values to the UI: flag 0 is loop and 1 is bounce; direction 1 is
    /// left-to-right and 2 is right-to-left. Example: flag 1 with direction 2 checks BounceLeft.
    /// Other values keep the old indices and uncheck all four buttons.
    /// </summary>
    public void checkAliveDirectionFlag(UInt32 Dflag, UInt32 DDirection)
    {
      if (Dflag == 0)
      {
        Dflagindex = DirectionFlagIndex.Loop;

        if (DDirection == 1)
        {
          Dindex = DirectionIndex.LeftToRight;
        }
        else if (DDirection == 2)
        {
          Dindex = DirectionIndex.RightToLeft;
        }
      }
      if (Dflag == 1)
      {
        Dflagindex = DirectionFlagIndex.Bounce;

        if (DDirection == 1)
        {
          Dindex = DirectionIndex.LeftToRight;
        }
        else if (DDirection == 2)
        {
          Dindex = DirectionIndex.RightToLeft;
        }
      }

      RadioButton_LoopRight.IsChecked = ((Dflag == 0) && (DDirection == 1)) ? true : false;
      RadioButton_LoopLeft.IsChecked = ((Dflag == 0) && (DDirection == 2)) ? true : false;
      RadioButton_BounceRight.IsChecked = ((Dflag == 1) && (DDirection == 1)) ? true : false;
      RadioButton_BounceLeft.IsChecked = ((Dflag == 1) && (DDirection == 2)) ? true : false;
    }

    #endregion
    /// <summary>
    /// Only updates while the lighting grid is visible. When lights are off, the cover rectangles
    /// are shown over the controls, and the toggle text switches between on and off.
    /// </summary>
    private void UpdateOnOFFMode()
    {
      if (gridLighting.Visibility == Visibility.Visible)
      {
        CheckLightingMainPic();

        rectCoverMultiband.Visibility = ((cbLEDONOFF.IsChecked == true)) ? Visibility.Collapsed : Visibility.Visible;
        rectCoverMultibandSL1.Visibility = ((cbLEDONOFF.IsChecked == true)) ? Visibility.Collapsed : Visibility.Visible;
        rectCoverMultibandSL2.Visibility = ((cbLEDONOFF.IsChecked == true)) ? Visibility.Collapsed : Visibility.Visible;
        rectCoverMultibandSL3.Visibility = ((cbLEDONOFF.IsChecked == true)) ? Visibility.Collapsed : Visibility.Visible;
        rectCoverMultibandSL4.Visibility = ((cbLEDONOFF.IsChecked == true)) ? Visibility.Collapsed : Visibility.Visible;
        string content = ((cbLEDONOFF.IsChecked == true)) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
        cbLEDONOFF.Content = content;
      }
    }

    private void btnLEDOnOff_Click(object sender, RoutedEventArgs e)
    {
      SetLEDOnOFF((cbLEDONOFF.IsChecked == true));
    }

    /// <summary>
    /// Writes on/off unconditionally and refreshes the covers; unlike the two-argument overload it
    /// does not mark the profile dirty.
    /// </summary>
    public void SetLEDOnOFF(bool bOn)
    {
      hidCtrl.SetCurrentLEDONMode(bOn);

      UpdateOnOFFMode();
    }

    private void cbAutoStandby_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Matches the active slot's stored name to the lists. With a firmware slot row selected, the
    /// preset selection is cleared and the slot name is shown. Otherwise the first profile whose
    /// lowercased name, cut to nProfileNameMaxLen, equals the slot name is selected, because names
    /// are truncated when written to a slot. With no match, the selection is cleared and the raw
    /// slot name is shown.
    /// </summary>
    public void CheckHighLighting()
    {
      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      string CurrentSlotProfileName = "";
      hidCtrl.GetTalrerioLedSlotProfileName((UInt32)iSlot, ref CurrentSlotProfileName);
      Util.PrintDebug("CheckHighLighting(), GetTalrerioLedSlotProfileName=" + CurrentSlotProfileName);
      if ((listBox.Items.Count > 0) && listBox.SelectedIndex >= 0)
      {
        listBoxSW.SelectedIndex = -1;
        if (bAlwaysTranslate)
        {
          CurrentPresetName = MalcolmUtil.GetTranslatedUIString(CurrentSlotProfileName);
        }
        else
        {
          CurrentPresetName = CurrentSlotProfileName;
        }
      }
      else
      {
        string profilename = "";

        for (int i = 0; i < listLEDProfiles.Count; i++)
        {
          cutlength = listLEDProfiles[i].DisplayName.Length;
          string compareValue = listLEDProfiles[i].DisplayName.ToLower();
          if (cutlength > nProfileNameMaxLen)
          {
            cutString = compareValue.Substring(0, nProfileNameMaxLen);
          }
          else
          {
            cutString = compareValue;
          }

          // Example: a profile "Midnight Blue Ocean" stored in a slot as "Midnight Blue Oc" still
          // matches at a 16-character limit.
          if (cutString.ToLower() == CurrentSlotProfileName.ToLower())
          {
            profilename = listLEDProfiles[i].DisplayName;
            checkingbool = true;
            if (listBoxSW.Items.Count > 0 && listBoxSW.Items.Count > i)
            {
              bool bOldUIUpdateStatus = bUpdateUI;
              bUpdateUI = true;
              listBoxSW.SelectedIndex = i;
              if (i >= 0)
              {
                listBoxSW.ScrollIntoView(listBoxSW.Items[i]);
              }
              bUpdateUI = bOldUIUpdateStatus;
            }
            CurrentPresetName = profilename;
            break;
          }
          else
          {
            checkingbool = false;
          }
        }
        if (!checkingbool)
        {
          bool bOldUIUpdateStatus = bUpdateUI;
          bUpdateUI = true;
          listBoxSW.SelectedIndex = -1;
          bUpdateUI = bOldUIUpdateStatus;

          CurrentPresetName = CurrentSlotProfileName;
        }
      }
    }
    /// <summary>
    /// Shows slot i: slots 1-4 select row i-1 and clear the preset selection, slot 5 clears the
    /// slot-row selection, and then colours, pattern and highlight are refreshed. Any other value
    /// only clears the slot selection. A cleared slot selection triggers one more highlight pass.
    /// </summary>
    public void checkedActiveSlot(int i)
    {
      Util.PrintDebug("checkedActiveSlot, i = " + i.ToString());
      if ((i >= 1) && (i <= 5))
      {
        if (i == 5)
        {
          listBox.SelectedIndex = -1;
        }
        else
        {
          listBox.SelectedIndex = i - 1;
          listBoxSW.SelectedIndex = -1;
        }
        GetColorFromHID();
        activeSlotindex = (ActiveSlotIndex)Enum.ToObject(typeof(ActiveSlotIndex), i);

        uint action = hidCtrl.GetCurrentActiveLEDPattern();
        checkedPatternSlot(action);

        string CurrentSlotName = "";
        hidCtrl.GetTalrerioLedSlotProfileName((UInt32)i, ref CurrentSlotName);

        CheckHighLighting();
      }
      else
      {
        listBox.SelectedIndex = -1;
      }
      if (listBox.SelectedIndex < 0)
      {
        CheckHighLighting();
      }
      Util.PrintDebug("listBox.SelectedIndex = " + listBox.SelectedIndex.ToString());
    }

    /// <summary>
    /// Applies a timing reported for a pattern only while that pattern is the one shown. The case
    /// labels are raw pattern numbers, and unlisted numbers change nothing. Static has no slider,
    /// so only the text is set.
    /// </summary>
    public void checkedPatternSlotTiming(UInt32 pattern, int Timing)
    {
      if ((uint)activePatternindex != pattern)
      {
        // Mismatch.  Just exit
        return;
      }
      bool bOldUIUpdateStatus = bUpdateUI;
      bUpdateUI = true;
      Util.PrintDebug("***** checkedPatternSlotTiming, bUpdateUI=" + bUpdateUI.ToString());
      switch (pattern)
      {
        case 1:// COLOUR_CYCLE:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 3:// STATIC:
          StaticSpeed.Visibility = Visibility.Visible;
          AuroraSpeed.Visibility = Visibility.Collapsed;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 4:// WAVE:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 5:// PULSATE:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 6:// BLINK:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 7:// MOOD_LIGHT:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        case 8:// AURORA:
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          bFirstClick = 1;
          NotificationOn = true;
          bUpdateUI = true;
          this.SldAuroraSpeed.Value1 = Timing;
          this.SldAuroraSpeed.ValueText = "" + Timing;
          break;

        default:
          break;
      }
      bUpdateUI = bOldUIUpdateStatus;
    }

    /// <summary>
    /// When showing, picks the 7-swatch picker for the 3247 ID or the 8-swatch picker for the 30CA
    /// ID; other IDs leave both as they are. When hiding, both are set to the given visibility.
    /// </summary>
    void ShowDefaultColorPicker(Visibility AVisibility)
    {
      if (AVisibility == Visibility.Visible)
      {
        if (this.HardwareID == "USB_VID_041E_PID_3247")
        {
          this.DefaultColor.Visibility = Visibility.Visible;
          this.Default8Color.Visibility = Visibility.Collapsed;
        }
        else if (this.HardwareID == "USB_VID_041E_PID_30CA")
        {
          this.DefaultColor.Visibility = Visibility.Collapsed;
          this.Default8Color.Visibility = Visibility.Visible;
        }
      }
      else
      {
        this.DefaultColor.Visibility = AVisibility;
        this.Default8Color.Visibility = AVisibility;
      }
    }

    /// <summary>
    /// Same device-dependent choice for the panel shown for patterns that take no colours.
    /// </summary>
    void ShowNoDefaultColorPicker(Visibility AVisibility)
    {
      if (AVisibility == Visibility.Visible)
      {
        if (this.HardwareID == "USB_VID_041E_PID_3247")
        {
          this.NoDefaultColor.Visibility = Visibility.Visible;
          this.NoDefault8Color.Visibility = Visibility.Collapsed;
        }
        else if (this.HardwareID == "USB_VID_041E_PID_30CA")
        {
          this.NoDefaultColor.Visibility = Visibility.Collapsed;
          this.NoDefault8Color.Visibility = Visibility.Visible;
        }
      }
      else
      {
        this.NoDefaultColor.Visibility = AVisibility;
        this.NoDefault8Color.Visibility = AVisibility;
      }
    }

    /// <summary>
    /// Sets up the page for a device pattern: panels, slider range and timing, direction controls,
    /// colours and activePatternindex. STATIC checks no radio here because GetColorFromHID picks
    /// the Solo or Static button from the group count. Patterns without a case keep the previous
    /// panels and index.
    /// </summary>
    public void checkedPatternSlot(UInt32 pattern)
    {
      if (pattern != (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC)
      {
        // Every pattern except STATIC uses the fixed per-device group count; STATIC's count comes
        // from the device.
        this.NumColorGroup = this.GetNonSoloColorGroup();
      }

      switch (pattern)
      {
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
          CyclePattern.IsChecked = (true);
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          ShowDefaultColorPicker(Visibility.Collapsed);
          this.SoloColor.Visibility = Visibility.Collapsed;
          ShowNoDefaultColorPicker(Visibility.Visible);
          GetSliderMinMaxStepCycle();
          GetTimingCycle();
          activePatternindex = ActivePatternIndex.ColourCycle;
          DefaultDirection.Visibility = Visibility.Visible;
          WaveDirection.Visibility = Visibility.Collapsed;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC:
          StaticSpeed.Visibility = Visibility.Visible;
          AuroraSpeed.Visibility = Visibility.Collapsed;
          ShowNoDefaultColorPicker(Visibility.Collapsed);
          NotificationOn = true;
          GetSliderMinMaxStepStatic();
          bFirstClick = 1;
          NotificationOn = true;
          GetTimingStatic();
          activePatternindex = ActivePatternIndex.Static;
          DefaultDirection.Visibility = Visibility.Visible;
          WaveDirection.Visibility = Visibility.Collapsed;
          GetColorFromHID();
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.WAVE:
          WavePattern.IsChecked = (true);
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          ShowDefaultColorPicker(Visibility.Visible);
          this.SoloColor.Visibility = Visibility.Collapsed;
          ShowNoDefaultColorPicker(Visibility.Collapsed);
          NotificationOn = true;
          GetSliderMinMaxStepWave();
          bFirstClick = 1;
          NotificationOn = true;
          GetTimingWave();
          activePatternindex = ActivePatternIndex.Wave;
          GetLightingDirectonFlagandDirection();
          DefaultDirection.Visibility = Visibility.Collapsed;
          WaveDirection.Visibility = Visibility.Visible;
          GetColorFromHID();
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
          PulsatePattern.IsChecked = (true);
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          ShowDefaultColorPicker(Visibility.Visible);
          this.SoloColor.Visibility = Visibility.Collapsed;
          ShowNoDefaultColorPicker(Visibility.Collapsed);
          NotificationOn = true;
          GetSliderMinMaxStepPulsate();
          bFirstClick = 1;
          NotificationOn = true;
          GetTimingPulsate();
          activePatternindex = ActivePatternIndex.Pulsate;
          DefaultDirection.Visibility = Visibility.Visible;
          WaveDirection.Visibility = Visibility.Collapsed;
          GetColorFromHID();
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA:
          AuroraPattern.IsChecked = (true);
          StaticSpeed.Visibility = Visibility.Collapsed;
          AuroraSpeed.Visibility = Visibility.Visible;
          ShowDefaultColorPicker(Visibility.Collapsed);
          this.SoloColor.Visibility = Visibility.Collapsed;
          ShowNoDefaultColorPicker(Visibility.Visible);
          NotificationOn = true;
          GetSliderMinMaxStepAurora();
          bFirstClick = 1;
          NotificationOn = true;
          GetTimingAurora();
          activePatternindex = ActivePatternIndex.Aurora;
          DefaultDirection.Visibility = Visibility.Visible;
          WaveDirection.Visibility = Visibility.Collapsed;
          break;
      }

      // The Personal save copies whichever pattern the page ends up showing.
      activePatternindexForPersonal = activePatternindex;
    }
    //   listBoxSW
    private void InsertDatatoListBox(string name, string imagepath, Visibility VS)
    {
      // Appends one row and re-binds the list, because AddMyItem returns the collection to show.
      profileRows.ImagePath = imagepath;

      tasks = profileRows.AddMyItem(name, profileRows.ImagePath, VS);
      listBoxSW.ItemsSource = tasks;
    }

    /// <summary>
    /// Set by CheckHighLighting when a profile name matched the slot name.
    /// </summary>
    bool checkingbool = false;
    /// <summary>
    /// Records the current device state after a user edit. It always marks the profile dirty but
    /// returns early under auto-save or while the preset shows "Lights Off". Otherwise it adds or
    /// updates the Personal row and saves it as JSON. With lights on, it then names the active slot
    /// "Personal", first moving the 30CA device to slot 5, and re-highlights.
    /// </summary>
    private void InsertPersonalDatatoLastListBox(string name)
    {
      bCurrentProfileDirty = true;

      if (bProfileAutoSave)
      {
        return;
      }

      if (string.Equals(CurrentPresetName, "Lights Off", StringComparison.OrdinalIgnoreCase)
        || string.Equals(CurrentPresetName, MalcolmUtil.GetTranslatedUIString("Lights Off"), StringComparison.OrdinalIgnoreCase))
      {
        return;
      }

      personalProfileName = "Personal";

      if (PersonalProfileExit)
      {
        uint pattern = hidCtrl.GetCurrentActiveLEDPattern();
        string path = GetAvatarImageWithPattern(pattern);
        profileRows.ImagePath = path;
        tasks = profileRows.UpdatePersonalItem(profileRows.ImagePath);

        MyList = profileRows.CountNum();
        PersonalCount = MyList.Count;
        SavingPersonalJson();
      }
      else
      {
        uint pattern = hidCtrl.GetCurrentActiveLEDPattern();
        string path = GetAvatarImageWithPattern(pattern);
        profileRows.ImagePath = path;
        profileRows.LightingDeleteButtonVisibility = Visibility.Collapsed;
        tasks = profileRows.AddPersonalItem(personalProfileName, profileRows.ImagePath, profileRows.LightingDeleteButtonVisibility);

        //INSERTING NEW Personal Datatolistbox
        listBoxSW.ItemsSource = tasks;
        PersonalProfileExit = true;
        MyList = profileRows.CountNum();
        PersonalCount = MyList.Count;
        SavingPersonalJson();
      }

      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      // Slot 0 is never renamed to Personal.
      if (iSlot != 0)
      {
        if (cbLEDONOFF.IsChecked == (true))
        {
          if (HardwareID == "USB_VID_041E_PID_30CA")
          {
            iSlot = hidCtrl.GetCurrentLEDActiveSlot();
            if (iSlot != 5)
            {
              iSlot = 5;
              hidCtrl.SetCurrentLEDActiveSlot((UInt32)iSlot);
            }
          }

          hidCtrl.SetTalrerioLedSlotProfileName((UInt32)iSlot, personalProfileName);
        }
      }

      listBoxSW.ItemsSource = tasks;
      CheckHighLighting();
    }

    /// <summary>
    /// Returns the avatar path for a pattern and, as a side effect, sets the Personal pattern,
    /// avatar file name, wave direction and flag, and speed that the save methods copy. Static
    /// speed is 0 because static has no slider. An unlisted pattern returns empty and changes
    /// nothing.
    /// </summary>
    private string GetAvatarImageWithPatternForPersonal(UInt32 APattern)
    {
      string profilename = "";
      switch (APattern)
      {
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
          profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/Cycle.png";
          activePatternindexForPersonal = ActivePatternIndex.ColourCycle;
          CurrentImageJPGName = "Cycle.png";
          dFlagePersonalU = 0;
          dDirectionPersonalU = 0;
          currentpersonalSpeed = (uint)this.SldAuroraSpeed.Value1;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC:
          // NumColorGroup 1 means a single solo colour; any other count uses the mood image.
          if (NumColorGroup == 1)
          {
            profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
            CurrentImageJPGName = "Solo.png";
          }
          else
          {
            profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
            CurrentImageJPGName = "Mood.png";
          }
          activePatternindexForPersonal = ActivePatternIndex.Static;
          dFlagePersonalU = 0;
          dDirectionPersonalU = 0;
          currentpersonalSpeed = 0; //slider disable
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.WAVE:
          profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
          activePatternindexForPersonal = ActivePatternIndex.Wave;
          CurrentImageJPGName = "Wave.png";
          hidCtrl.GetCurrentActiveLEDPatternDirectionFlag(CTHIDRpALibrary.CTLED_Pattern.WAVE, ref dFlagePersonalU, ref dDirectionPersonalU);
          currentpersonalSpeed = (uint)this.SldAuroraSpeed.Value1;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
          profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
          activePatternindexForPersonal = ActivePatternIndex.Pulsate;
          CurrentImageJPGName = "Pulsate.png";
          dFlagePersonalU = 0;
          dDirectionPersonalU = 0;
          currentpersonalSpeed = (uint)this.SldAuroraSpeed.Value1;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT:
          profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
          activePatternindexForPersonal = ActivePatternIndex.Morph;
          CurrentImageJPGName = "Mood.png";
          dFlagePersonalU = 0;
          dDirectionPersonalU = 0;
          currentpersonalSpeed = (uint)this.SldAuroraSpeed.Value1;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA:
          profilename = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
          activePatternindexForPersonal = ActivePatternIndex.Aurora;
          CurrentImageJPGName = "Aurora.png";
          dFlagePersonalU = 0;
          dDirectionPersonalU = 0;
          currentpersonalSpeed = (uint)this.SldAuroraSpeed.Value1;
          break;
      }
      return profilename;
    }

    /// <summary>
    /// Captures everything a save needs from slot sloid: pattern, avatar, direction, speed and
    /// colours. It must run before a save reads those fields.
    /// </summary>
    public void GetAllCurrentValue(int sloid)
    {
      Personalpattern = hidCtrl.GetLEDPatternBySlotIndex((UInt32)sloid);
      CurrentPersonalImage = GetAvatarImageWithPatternForPersonal(Personalpattern);
      GetcolorForPersonal(sloid);
    }

    /// <summary>
    /// Appends a firmware slot row and re-binds listBox to the returned collection.
    /// </summary>
    private void InsertDatatoCurrentSlotListBox(string name, string imagepath)
    {
      tak1.ImagePath = imagepath;

      tasksCurrentSlotListBox = tak1.AddMyItem(name, tak1.ImagePath);
      listBox.ItemsSource = tasksCurrentSlotListBox;
    }

    /// <summary>
    /// Replaces the image of row ASlotIndex (slot number minus 1) and re-binds listBox.
    /// </summary>
    private void UpdateSlotListAvatar(int ASlotIndex, string imagepath)
    {
      tak1.ImagePath = imagepath;

      tasksCurrentSlotListBox = tak1.UpdateMyItem(ASlotIndex, tak1.ImagePath);
      listBox.ItemsSource = tasksCurrentSlotListBox;
    }

    /// <summary>
    /// Row image for a pattern. STATIC re-reads the group count into NumColorGroup to choose solo
    /// or mood. Pattern 2 and BLINK get no image, and any other unlisted value gets the mood image.
    /// </summary>
    private string GetAvatarImageWithPattern(UInt32 APattern)
    {
      string strImagePath = "";
      switch (APattern)
      {
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/Cycle.png";
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC:
          hidCtrl.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.STATIC, ref NumColorGroup);
          if (NumColorGroup == 1)
          {
            strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
          }
          else
          {
            strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
          }
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.WAVE:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
          break;
        case 2:
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.BLINK:
          break;
        default:
          strImagePath = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
          break;
      }
      return strImagePath;
    }

    /// <summary>
    /// Shows the device picture in its on or off variant; the 30E3 ID and unknown IDs leave the
    /// picture unchanged.
    /// </summary>
    public void CheckLightingMainPic()
    {
      switch (HardwareID)
      {
        case "USB_VID_041E_PID_30E3":
          break;
        case "USB_VID_041E_PID_30CA":
          ProfileImgae.Source = MalcolmUtil.GetSBConV1ThemeResourceImageBrush((cbLEDONOFF.IsChecked == true) ? "Kratos2PicOn" : "Kratos2PicOff");
          break;
        case "USB_VID_041E_PID_3247":
          ProfileImgae.Source = MalcolmUtil.GetSBConV1ThemeResourceImageBrush((cbLEDONOFF.IsChecked == true) ? "KatanaShortOn" : "KatanaShortOff");
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// With firmware slots, opens a menu for copying the selected profile into slot 1-4. Headers
    /// read "save to slot N" while fewer than four slot rows exist, and otherwise name the profile
    /// each slot would replace.
    /// </summary>
    private void btnProfileItemInstall_Click(object sender, RoutedEventArgs e)
    {
      {
        int SelectedIndex = listBoxSW.SelectedIndex;
        if ((SelectedIndex < 0) || (SelectedIndex >= listLEDProfiles.Count))
        {
          return;
        }

        if (bHasFirmwareSlots)
        {
          ContextMenu cm = new System.Windows.Controls.ContextMenu();
          MenuItem mi = new System.Windows.Controls.MenuItem();
          MenuItem mi2 = new System.Windows.Controls.MenuItem();
          MenuItem mi3 = new System.Windows.Controls.MenuItem();
          MenuItem mi4 = new System.Windows.Controls.MenuItem();
          mi.Click += new System.Windows.RoutedEventHandler(menuItemSaveToSlot0_Click);
          mi2.Click += new System.Windows.RoutedEventHandler(menuItemSaveToSlot1_Click);
          mi3.Click += new System.Windows.RoutedEventHandler(menuItemSaveToSlot2_Click);
          mi4.Click += new System.Windows.RoutedEventHandler(menuItemSaveToSlot3_Click);
          mi.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
          mi2.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
          mi3.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
          mi4.Style = MalcolmUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
          // With four slot rows present, the header names the profile now held by each slot.
          if (tak1.GetCount() < 4)
          {
            mi.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot1");
            mi2.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot2");
            mi3.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot3");
            mi4.Header = MalcolmUtil.GetResourceString("resStrSaveToSlot4");
          }
          else
          {
            mi.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), tak1.GetProfileName(0));
            mi2.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), tak1.GetProfileName(1));
            mi3.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), tak1.GetProfileName(2));
            mi4.Header = string.Format(MalcolmUtil.GetResourceString("resStrInstallNReplace"), tak1.GetProfileName(3));
          }
          cm.Items.Add(mi);
          cm.Items.Add(mi2);
          cm.Items.Add(mi3);
          cm.Items.Add(mi4);
          cm.IsOpen = true;
        }
      }
    }
    private void menuItemSaveToSlot3_Click(object sender, RoutedEventArgs e)
    {
      InstallToFirmware(4);
    }
    private void menuItemSaveToSlot2_Click(object sender, RoutedEventArgs e)
    {
      InstallToFirmware(3);
    }
    private void menuItemSaveToSlot1_Click(object sender, RoutedEventArgs e)
    {
      InstallToFirmware(2);
    }
    private void menuItemSaveToSlot0_Click(object sender, RoutedEventArgs e)
    {
      InstallToFirmware(1);
    }

    /// <summary>
    /// Copies working slot 5 into firmware slot nSlotNum (1-4), reads slot 5's name, and replaces
    /// the matching row. Example: slot 3 replaces row 2, with the image for the current pattern and
    /// the name translated when needed. Values above 4 are ignored.
    /// </summary>
    private void InstallToFirmware(UInt32 nSlotNum)
    {
      if (nSlotNum > 4)
      {
        return;
      }
      hidCtrl.CopyLEDProfile(5, nSlotNum);

      string profileName = "";
      if (hidCtrl.GetTalrerioLedSlotProfileName(5, ref profileName))
      {
        Util.PrintDebug("InstallToFirmware, GetTalrerioLedSlotProfileName = " + profileName.ToString());
      }
      else
      {
        Util.PrintDebug("InstallToFirmware, GetTalrerioLedSlotProfileName failed.");
      }

      int nTempID = (int)nSlotNum - 1;    // SLOT ID starts from 1 instead of zero
      tak1.DeleteMyItemDepentOnNumber(nTempID);
      uint APattern = hidCtrl.GetCurrentActiveLEDPattern();
      ChoosingImageForProfileDepfendOnPattern(APattern);
      string displayName = "";
      if (bAlwaysTranslate)
      {
        displayName = MalcolmUtil.GetTranslatedUIString(profileName);
      }
      else
      {
        displayName = profileName;
      }
      tak1.AddMyItemDepentOnNumber(nTempID, displayName, CurrentProfileImage);
    }
    /// <summary>
    /// Sets CurrentProfileImage from the pattern field this page last recorded; STATIC re-reads the
    /// group count to choose solo or mood. MOOD_LIGHT and unlisted patterns keep the previous
    /// image.
    /// </summary>
    public void ChoosingImageForProfileDepfendOnPattern(UInt32 LightingPattern)
    {
      switch (this.pattern)
      {
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
          CurrentProfileImage = ImageCycle;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC:
          hidCtrl.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.STATIC, ref NumColorGroup);
          if (NumColorGroup == 1)
          {
            CurrentProfileImage = ImageSolo;
          }
          else
          {
            CurrentProfileImage = ImageMood;
          }
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.WAVE:
          CurrentProfileImage = ImageWave;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
          CurrentProfileImage = ImagePulsate;
          break;
        case (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA:
          CurrentProfileImage = ImageAurora;
          break;
      }
    }

    private void btnProfiledelet_Click(object sender, RoutedEventArgs e)
    {

    }
    /// <summary>
    /// Slot buttons select device slots 0-4.
    /// </summary>
    private void btnSlot1_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentLEDActiveSlot(0);
    }
    private void btnSlot2_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentLEDActiveSlot(1);
    }
    private void btnSlot3_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentLEDActiveSlot(2);
    }
    private void btnSlot4_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentLEDActiveSlot(3);
    }
    private void btnSlot5_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentLEDActiveSlot(4);
    }

    /// <summary>
    /// Workaround:  Use hard code value instead of from real device.  Defect?
    /// </summary>
    private UInt32 GetNonSoloColorGroup()
    {
      // 7 groups unless the hardware ID is 30CA, which uses 8.
      UInt32 nameGroup = NUM_COLOR_GROUP_AVENGER; // default
      if (this.HardwareID == "USB_VID_041E_PID_30CA")
      {
        nameGroup = NUM_COLOR_GROUP_KRATOS;
      }
      else if (this.HardwareID == "USB_VID_041E_PID_3247")
      {
        nameGroup = NUM_COLOR_GROUP_AVENGER;
      }

      return nameGroup;
    }

    /// <summary>
    /// Switches the active slot to multi-colour static and shows the group swatches. A Personal
    /// entry is recorded only when the pattern or group count actually changes. Coming from solo
    /// static, the colours are re-read because the swatches then hold different groups.
    /// </summary>
    private void btnStaticPattern_Click(object sender, RoutedEventArgs e)
    {
      iSlot = hidCtrl.GetCurrentLEDActiveSlot();

      UInt32 colorGroup = GetNonSoloColorGroup();
      bool bGetLEDColor = false;

      if ((this.activePatternindex == ActivePatternIndex.Static) && (this.NumColorGroup != colorGroup))
      {
        bGetLEDColor = true;
      }
      // The group count is set before the pattern, so STATIC starts with the full group count
      // rather than solo.
      hidCtrl.SetLEDGroupNum((UInt32)iSlot, CTHIDRpALibrary.CTLED_Pattern.STATIC, colorGroup, 0);

      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.STATIC);
      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Visible);
      this.SoloColor.Visibility = Visibility.Collapsed;
      ShowNoDefaultColorPicker(Visibility.Collapsed);

      bFirstClick = 1;

      if ((activePatternindex != ActivePatternIndex.Static) || (this.NumColorGroup != colorGroup))
      {
        activePatternindex = ActivePatternIndex.Static;
        this.NumColorGroup = colorGroup;

        InsertPersonalDatatoLastListBox("Personal");
      }

      if (bGetLEDColor)
      {
        GetColorFromHID();
      }
    }
    /// <summary>
    /// Switches to Aurora, which takes no colours, and records Personal only when it was not
    /// already shown.
    /// </summary>
    private void btnAuroraPattern_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.AURORA);

      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Collapsed);
      this.SoloColor.Visibility = Visibility.Collapsed;
      ShowNoDefaultColorPicker(Visibility.Visible);

      if (activePatternindex != ActivePatternIndex.Aurora)
      {
        activePatternindex = ActivePatternIndex.Aurora;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Switches to Wave and shows the direction buttons in place of the default direction panel.
    /// </summary>
    private void btnWavePattern_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.WAVE);

      DefaultDirection.Visibility = Visibility.Collapsed;
      WaveDirection.Visibility = Visibility.Visible;
      ShowDefaultColorPicker(Visibility.Visible);
      this.SoloColor.Visibility = Visibility.Collapsed;
      ShowNoDefaultColorPicker(Visibility.Collapsed);

      bFirstClick = 1;

      if (activePatternindex != ActivePatternIndex.Wave)
      {
        activePatternindex = ActivePatternIndex.Wave;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Switches to Pulsate with the group swatches; Personal is recorded only on a real change.
    /// </summary>
    private void btnPulsatePattern_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.PULSATE);
      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Visible);
      this.SoloColor.Visibility = Visibility.Collapsed;
      ShowNoDefaultColorPicker(Visibility.Collapsed);

      bFirstClick = 1;

      if (activePatternindex != ActivePatternIndex.Pulsate)
      {
        activePatternindex = ActivePatternIndex.Pulsate;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Switches to mood light, which shows the panel without colour swatches.
    /// </summary>
    private void btnMorphPattern_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT);
      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Collapsed);
      this.SoloColor.Visibility = Visibility.Collapsed;
      ShowNoDefaultColorPicker(Visibility.Visible);

      bFirstClick = 1;

      if (activePatternindex != ActivePatternIndex.Morph)
      {
        activePatternindex = ActivePatternIndex.Morph;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Switches to colour cycle, which takes no colours.
    /// </summary>
    private void btnCyclePattern_Click(object sender, RoutedEventArgs e)
    {
      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE);
      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Collapsed);
      ShowNoDefaultColorPicker(Visibility.Visible);

      bFirstClick = 1;

      if (activePatternindex != ActivePatternIndex.ColourCycle)
      {
        activePatternindex = ActivePatternIndex.ColourCycle;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Solo is STATIC with a single group; it uses the stored iSlot rather than re-reading the
    /// active slot. Coming from multi-colour static, the colours are re-read for the solo swatch.
    /// </summary>
    private void btnSoloPattern_Click(object sender, RoutedEventArgs e)
    {
      uint colorGroup = 1;  // Solo Color
      bool bGetLEDColor = false;

      if ((this.activePatternindex == ActivePatternIndex.Static) && (this.NumColorGroup != colorGroup))
      {
        bGetLEDColor = true;
      }
      hidCtrl.SetLEDGroupNum((UInt32)iSlot, CTHIDRpALibrary.CTLED_Pattern.STATIC, 1, 0);   // Solo Color

      hidCtrl.SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern.STATIC);

      DefaultDirection.Visibility = Visibility.Visible;
      WaveDirection.Visibility = Visibility.Collapsed;
      ShowDefaultColorPicker(Visibility.Collapsed);
      ShowNoDefaultColorPicker(Visibility.Collapsed);
      this.SoloColor.Visibility = Visibility.Visible;

      bFirstClick = 1;

      if ((activePatternindex != ActivePatternIndex.Static) || (this.NumColorGroup != colorGroup))
      {
        activePatternindex = ActivePatternIndex.Static;
        this.NumColorGroup = colorGroup;

        InsertPersonalDatatoLastListBox("Personal");
      }

      if (bGetLEDColor)
      {
        GetColorFromHID();
      }
    }
    //////////////////////////////DirectionFlag////////////////////////////////
    private void LoopLeft_Click(object sender, RoutedEventArgs e)
    {
      // Sends the direction first and records Personal only when the loop/bounce or direction
      // shown actually changes.
      SetLoopBounceDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag.LOOP,
                             CTHIDRpALibrary.CTLED_PatternDirection.RIGHT_TO_LEFT);

      if ((this.Dflagindex != DirectionFlagIndex.Loop) || (this.Dindex != DirectionIndex.RightToLeft))
      {
        this.Dflagindex = DirectionFlagIndex.Loop;
        this.Dindex = DirectionIndex.RightToLeft;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    private void LoopRight_Click(object sender, RoutedEventArgs e)
    {
      SetLoopBounceDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag.LOOP,
                             CTHIDRpALibrary.CTLED_PatternDirection.LEFT_TO_RIGHT);

      if ((this.Dflagindex != DirectionFlagIndex.Loop) || (this.Dindex != DirectionIndex.LeftToRight))
      {
        this.Dflagindex = DirectionFlagIndex.Loop;
        this.Dindex = DirectionIndex.LeftToRight;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    private void BounceLeft_Click(object sender, RoutedEventArgs e)
    {
      SetLoopBounceDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag.BOUNCE,
                             CTHIDRpALibrary.CTLED_PatternDirection.RIGHT_TO_LEFT);

      if ((this.Dflagindex != DirectionFlagIndex.Bounce) || (this.Dindex != DirectionIndex.RightToLeft))
      {
        this.Dflagindex = DirectionFlagIndex.Bounce;
        this.Dindex = DirectionIndex.RightToLeft;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    private void BounceRight_Click(object sender, RoutedEventArgs e)
    {
      SetLoopBounceDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag.BOUNCE,
                             CTHIDRpALibrary.CTLED_PatternDirection.LEFT_TO_RIGHT);

      if ((this.Dflagindex != DirectionFlagIndex.Bounce) || (this.Dindex != DirectionIndex.LeftToRight))
      {
        this.Dflagindex = DirectionFlagIndex.Bounce;
        this.Dindex = DirectionIndex.LeftToRight;
        InsertPersonalDatatoLastListBox("Personal");
      }
    }

    /// <summary>
    /// Direction settings apply to the WAVE pattern only.
    /// </summary>
    private void SetLoopBounceDirection(CTHIDRpALibrary.CTLED_PatternDirectionFlag AFlag, CTHIDRpALibrary.CTLED_PatternDirection ADirection)
    {
      hidCtrl.SetCurrentActiveLEDPatternDirection(CTHIDRpALibrary.CTLED_Pattern.WAVE, AFlag, ADirection);
    }

    /// <summary>
    /// Turns the slider into a timing value (rounded; inverted when bReverseSpeed is set) and shows
    /// it. Before the page is ready or during bUpdateUI nothing is sent. Otherwise the timing goes
    /// to the current pattern, and Personal is recorded only if the device accepts it. Static
    /// records Personal without writing a timing.
    /// </summary>
    private void AuroraSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
    {
      Util.PrintDebug("***** AuroraSpeed_ValueChanged, bUpdateUI=" + bUpdateUI.ToString() + ", bPageReady=" + bPageReady.ToString());
      UInt32 nTime;
      if (bReverseSpeed)
      {
        nTime = (UInt32)(((double)this.SldAuroraSpeed.Maximum1 - Math.Round((double)this.SldAuroraSpeed.Value1)));
      }
      else
      {
        nTime = (UInt32)Math.Round((double)(this.SldAuroraSpeed.Value1));
      }

      this.SldAuroraSpeed.ValueText =  "" + nTime;

      if (!bPageReady)
      {
        return;
      }


      if (bUpdateUI == false)
      {
        switch (hidCtrl.GetCurrentActiveLEDPattern())
        {
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC:
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.WAVE:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.WAVE, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.PULSATE:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.PULSATE, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.BLINK:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.BLINK, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.MOOD_LIGHT, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
          case (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA:
            if (!hidCtrl.SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern.AURORA, nTime))
            {
              break;
            }
            InsertPersonalDatatoLastListBox("Personal");
            break;
        }
      }
    }
    private void StaticSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
    {
    }
    private void SldtestingSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      Util.PrintDebug("***** SldtestingSpeed_ValueChanged, bUpdateUI=" + bUpdateUI.ToString());
    }

    /// <summary>
    /// Applies the selected firmware slot row, where row r means slot r+1. When the selection is
    /// cleared, it first reselects the row of the active slot under the guard; slot 5 has no row,
    /// so index -1 then selects slot 0. Example: row 2 activates slot 3 and shows its pattern.
    /// </summary>
    private void lightPresertProfile_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (bUpdateUI == false)
      {
        if (listBox.SelectedIndex < 0)
        {
          bool bOldUIUpdateStatus = bUpdateUI;
          bUpdateUI = true;
          iSlot = hidCtrl.GetCurrentLEDActiveSlot();
          if (iSlot == 5)
          {
            activeSlotindex = ActiveSlotIndex.Slot5;
          }
          else
          {
            listBox.SelectedIndex = iSlot - 1;
          }
          bUpdateUI = bOldUIUpdateStatus;
        }
        int a = listBox.SelectedIndex;
        switch (a + 1)
        {
          case 0:
            hidCtrl.SetCurrentLEDActiveSlot(0);
            activeSlotindex = ActiveSlotIndex.Slot0;
            uint actinclot = hidCtrl.GetCurrentActiveLEDPattern();
            checkedPatternSlot(actinclot);
            break;

          case 1:
            hidCtrl.SetCurrentLEDActiveSlot(1);
            activeSlotindex = ActiveSlotIndex.Slot1;
            uint actinclot1 = hidCtrl.GetCurrentActiveLEDPattern();
            checkedPatternSlot(actinclot1);
            break;

          case 2:
            hidCtrl.SetCurrentLEDActiveSlot(2);
            activeSlotindex = ActiveSlotIndex.Slot2;
            uint actinclot2 = hidCtrl.GetCurrentActiveLEDPattern();
            checkedPatternSlot(actinclot2);
            break;

          case 3:
            hidCtrl.SetCurrentLEDActiveSlot(3);
            activeSlotindex = ActiveSlotIndex.Slot3;
            uint actinclot3 = hidCtrl.GetCurrentActiveLEDPattern();
            checkedPatternSlot(actinclot3);
            break;

          case 4:
            hidCtrl.SetCurrentLEDActiveSlot(4);
            activeSlotindex = ActiveSlotIndex.Slot4;
            uint actinclot4 = hidCtrl.GetCurrentActiveLEDPattern();
            checkedPatternSlot(actinclot4);
            break;

          case 5:
            hidCtrl.SetCurrentLEDActiveSlot(5);
            break;
        }
      }
    }
    private void lightPresertProfile_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {

    }
    #region New Control
    /// <summary>
    /// Shows the install button only on the selected row. Guarded changes are ignored. A cleared
    /// selection re-highlights from the slot name; any other row applies that profile by name and
    /// type.
    /// </summary>
    private void MainlightPresertProfile_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (bHasFirmwareSlots)
      {
        for (int i = 0; i < profileRows.GetCount(); i++)
        {
          profileRows.ShowInstallButton(i, ((i == listBoxSW.SelectedIndex) && bHasFirmwareSlots) ? Visibility.Visible : Visibility.Collapsed);
        }
      }

      Util.PrintDebug("MainlightPresertProfile_SelectionChanged, bUpdateUI = " + bUpdateUI.ToString());
      if (bUpdateUI == true)
      {
        return;
      }

      int a = listBoxSW.SelectedIndex;
      if (a == -1)
      {
        CheckHighLighting();
      }
      else
      {
        if (a >= listLEDProfiles.Count)
        {
          Util.PrintDebug("Unknown error!");
          return;
        }
        profiletempName = listLEDProfiles[a].DisplayName;
        Util.PrintDebug("MainlightPresertProfile_SelectionChanged, profile Name from listLEDProfiles = " + profiletempName);
        Util.PrintDebug("MainlightPresertProfile_SelectionChanged, profile Name from Task = " + tasks[a].Name);

        SetLightingProfile(profiletempName, listLEDProfiles[a].PresetType);
      }
    }
    /// <summary>
    /// Under auto-save, a dirty current profile is re-saved under its own name without renaming the
    /// active slot.
    /// </summary>
    public void SaveCurrentProfileIfDirty()
    {
      if (bProfileAutoSave)
      {
        if (bCurrentProfileDirty)
        {
          SaveLightingProfile(CurrentPresetName, false);
        }
      }
    }
    /// <summary>
    /// Saves pending edits before anything changes on the device. The 30CA device is then moved to
    /// working slot 5, and slot 0 on the 3247 device is replaced by profile 5. Finally the named
    /// profile is written into that slot.
    /// </summary>
    public void SetLightingProfile(string AStrProfileName, LEDPresetType ALEDPresetType)
    {
      SaveCurrentProfileIfDirty();
      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      if (HardwareID == "USB_VID_041E_PID_30CA")
      {
        if (iSlot != 5)
        {
          iSlot = 5;
          hidCtrl.SetCurrentLEDActiveSlot((UInt32)iSlot);
        }
      }

      // Make sure Avenger is at Neutral Slot
      if (HardwareID == "USB_VID_041E_PID_3247" && (iSlot == 0))
      {
        iSlot = 5;
        hidCtrl.SetActiveProfile((UInt32)iSlot);
      }

      SaveLightingProfileToSomeSlot((UInt32)iSlot, AStrProfileName, ALEDPresetType);
    }

    /// <summary>
    /// AStrProfileName is used for comparison only.
    /// ALEDPresetType is used for comparison only.
    /// </summary>
    public void SaveLightingProfileToSomeSlot(UInt32 ASlotIndex, string AStrProfileName, LEDPresetType ALEDPresetType)
    {
      // Finds the profile in three passes: name and type, then name only, then the translated
      // stored name, each case-insensitive. The factory neutral profile is handled first and
      // separately: it names the slot "Neutral", loads neutral settings and turns lights off when
      // that slot is active.
      int index = -1;

      if (ALEDPresetType == LEDPresetType.LED_PRESET_TYPE_FACTORY)
      {
        // Calling SelectLightingPreset(0) from Dashboard, and name string maybe different between SwPanel abd Dashboard
        if (string.Equals(AStrProfileName, "Neutral", StringComparison.OrdinalIgnoreCase)
          || string.Equals(AStrProfileName, MalcolmUtil.GetTranslatedUIString("Neutral"), StringComparison.OrdinalIgnoreCase))
        {
          hidCtrl.SetTalrerioLedSlotProfileName(ASlotIndex, "Neutral");

          hidCtrl.SetNeutralLightingProfileToSlotID(ASlotIndex);
          if (hidCtrl.GetCurrentLEDActiveSlot() == (int)ASlotIndex)
          {
            hidCtrl.SetCurrentLEDONMode(false);
            GetColorFromHID();
          }
          return;
        }
      }
      for (int i = 0; i < listLEDProfiles.Count; ++i)
      {
        if (string.Equals(AStrProfileName, listLEDProfiles[i].DisplayName, StringComparison.OrdinalIgnoreCase)
          && (listLEDProfiles[i].PresetType == ALEDPresetType))
        {
          index = i;
          break;
        }
      }
      if (index < 0)
      {
        for (int i = 0; i < listLEDProfiles.Count; ++i)
        {
          if (string.Equals(AStrProfileName, listLEDProfiles[i].DisplayName, StringComparison.OrdinalIgnoreCase))
          {
            index = i;
            break;
          }
        }
      }
      if (index < 0)
      {
        for (int i = 0; i < listLEDProfiles.Count; ++i)
        {
          if (string.Equals(AStrProfileName, MalcolmUtil.GetTranslatedUIString(listLEDProfiles[i].DisplayName), StringComparison.OrdinalIgnoreCase))
          {
            index = i;
            break;
          }
        }
      }
      if (index >= 0 && index < listLEDProfiles.Count)
      {
        profiletempName = listLEDProfiles[index].DisplayName;
        string savingstring = listLEDProfiles[index].DisplayName;
        // Make sure name does not exceed max length allowed
        if (listLEDProfiles[index].DisplayName.Length > nProfileNameMaxLen)
        {
          savingstring = savingstring.Substring(0, nProfileNameMaxLen);
        }
        // The truncated name is what CheckHighLighting later matches back against full profile
        // names.
        hidCtrl.SetTalrerioLedSlotProfileName(ASlotIndex, savingstring);

        hidCtrl.SetLightingUserProfileToSloid(ASlotIndex, listLEDProfiles[index]);
        if (hidCtrl.GetCurrentLEDActiveSlot() == (int)ASlotIndex)
        {
          GetColorFromHID();
        }
      }
    }
    #region ColorPicker

    /// <summary>
    /// CLR wrapper for FillColorProperty.
    /// </summary>
    public Color FillColor
    {
      get { return (Color)this.GetValue(FillColorProperty); }
      set { this.SetValue(FillColorProperty, value); }
    }


    ///////// Default Color Picker /////////////
    private void Show_colorpicker(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Each swatch, in both its 7- and 8-swatch form, maps to one device colour group and one df
      // entry. On OK the colour is written to the device, painted on the swatch, stored, and
      // applied through the device grouping call; Cancel changes nothing. The solo swatch uses
      // group zero with the solo fill mode.
      if (sender == rtlfill || sender == rtlfill_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupZero", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill1 || sender == rtlfill1_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor1;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupOne", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill2 || sender == rtlfill2_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor2;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupTwo", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill3 || sender == rtlfill3_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor3;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupThree", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill4 || sender == rtlfill4_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor4;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupFour", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill5 || sender == rtlfill5_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor5;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupFive", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill6 || sender == rtlfill6_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor6;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupSix", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfill7_8)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor7;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupSeven", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("NormalColorFill");
        }
      }
      else if (sender == rtlfillSolo)
      {
        ColorPickerDialog formColorPicker = new ColorPickerDialog();
        MalcolmUtil.TranslateColorPicker(formColorPicker);
        formColorPicker.StartingColor = df.ChooseColor;
        formColorPicker.Owner = System.Windows.Application.Current.MainWindow;
        byte ALEDColorPickDialogResultA;
        byte ALEDColorPickDialogResultR;
        byte ALEDColorPickDialogResultG;
        byte ALEDColorPickDialogResultB;
        ALEDColorPickDialogResultA = 0;
        ALEDColorPickDialogResultR = 0;
        ALEDColorPickDialogResultG = 0;
        ALEDColorPickDialogResultB = 0;
        dialogResult = formColorPicker.ShowDialog();
        if (dialogResult == true)
        {
          ALEDColorPickDialogResultA = formColorPicker.SelectedColor.A;
          ALEDColorPickDialogResultR = formColorPicker.SelectedColor.R;
          ALEDColorPickDialogResultG = formColorPicker.SelectedColor.G;
          ALEDColorPickDialogResultB = formColorPicker.SelectedColor.B;
          hidCtrl.FillClolorByGroup("ColorGroupZero", ALEDColorPickDialogResultA, ALEDColorPickDialogResultR, ALEDColorPickDialogResultG, ALEDColorPickDialogResultB);
          (sender as System.Windows.Shapes.Path).Fill = new System.Windows.Media.SolidColorBrush(formColorPicker.SelectedColor);
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(formColorPicker.SelectedColor.ToString());
          checkHardwareDevice("SoloColorFill");
        }
      }
      // One Personal entry is recorded per accepted colour change.
      if ((dialogResult == true))
      {
        InsertPersonalDatatoLastListBox("Personal");
      }
    }
    /// <summary>
    /// Applies the rainbow grouping to the active slot and re-reads the swatch colours from the
    /// device.
    /// </summary>
    private void Rainbow_ClickEvent(object sender, RoutedEventArgs e)
    {
      checkHardwareDevice("Rainbow");
      GetColorFromHID();
    }

    /// <summary>
    /// Applies a colour mode to the active slot through the device grouping call, keeping the
    /// pattern (NO_CHANGE). The 30E3 ID and unknown IDs do nothing.
    /// </summary>
    private void checkHardwareDevice(string colorMode)
    {
      iSlot = hidCtrl.GetCurrentLEDActiveSlot();
      string path = HardwareID;
      if (path != null)
      {
        switch (path)
        {
          case "USB_VID_041E_PID_30E3":
            break;
          case "USB_VID_041E_PID_30CA":
            hidCtrl.LEDGrouping_ForAvenger((uint)iSlot, "Krato2", colorMode, 0, CTHIDRpALibrary.CTLED_Pattern.NO_CHANGE);
            break;
          case "USB_VID_041E_PID_3247":
            hidCtrl.LEDGrouping_ForAvenger((uint)iSlot, "Avenger", colorMode, 0, CTHIDRpALibrary.CTLED_Pattern.NO_CHANGE);
            break;
          default:
            break;
        }
      }

    }

    /// <summary>
    /// Refreshes the swatches and picker layout from the device for the current pattern. Aurora and
    /// ColourCycle are skipped, as is any case where the colour read fails. Solo static fills only
    /// the solo swatch; otherwise seven groups fill both picker variants and the eighth fills the
    /// 8-swatch one only.
    /// </summary>
    private void GetColorFromHID()
    {
      pattern = hidCtrl.GetCurrentActiveLEDPattern();
      if (pattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE
        || pattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA)
      {
        return;
      }

      byte a = 0, r = 0, g = 0, b = 0;

      if (hidCtrl.GetLEDColor())
      {
        if (pattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC)
        {
          // Only STATIC asks the device for its group count; other patterns use the fixed
          // per-device count.
          hidCtrl.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.STATIC, ref NumColorGroup);
        }
        else
        {
          NumColorGroup = GetNonSoloColorGroup();
        }

        Color color = default(Color);
        if ((pattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC) && (NumColorGroup == NUM_COLOR_GROUP_SOLO))
        {
          this.SoloPattern.IsChecked = (true);
          a = hidCtrl.GroupAlpha; r = hidCtrl.GroupRed; g = hidCtrl.GroupGreen; b = hidCtrl.GroupBlue;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfillSolo.Fill = new System.Windows.Media.SolidColorBrush(color);
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(color.ToString());
          ShowDefaultColorPicker(Visibility.Collapsed);
          this.SoloColor.Visibility = Visibility.Visible;
        }
        else
        {
          if (pattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC)
          {
            this.StaticPattern.IsChecked = (true);
          }

          a = hidCtrl.GroupAlpha; r = hidCtrl.GroupRed; g = hidCtrl.GroupGreen; b = hidCtrl.GroupBlue;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill_8.Fill = this.rtlfill.Fill;
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha1; r = hidCtrl.GroupRed1; g = hidCtrl.GroupGreen1; b = hidCtrl.GroupBlue1;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill1.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill1_8.Fill = this.rtlfill1.Fill;
          df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha2; r = hidCtrl.GroupRed2; g = hidCtrl.GroupGreen2; b = hidCtrl.GroupBlue2;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill2.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill2_8.Fill = this.rtlfill2.Fill;
          df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha3; r = hidCtrl.GroupRed3; g = hidCtrl.GroupGreen3; b = hidCtrl.GroupBlue3;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill3.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill3_8.Fill = this.rtlfill3.Fill;
          df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha4; r = hidCtrl.GroupRed4; g = hidCtrl.GroupGreen4; b = hidCtrl.GroupBlue4;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill4.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill4_8.Fill = this.rtlfill4.Fill;
          df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha5; r = hidCtrl.GroupRed5; g = hidCtrl.GroupGreen5; b = hidCtrl.GroupBlue5;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill5.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill5_8.Fill = this.rtlfill5.Fill;
          df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha6; r = hidCtrl.GroupRed6; g = hidCtrl.GroupGreen6; b = hidCtrl.GroupBlue6;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill6.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill6_8.Fill = this.rtlfill6.Fill;
          df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha7; r = hidCtrl.GroupRed7; g = hidCtrl.GroupGreen7; b = hidCtrl.GroupBlue7;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill7_8.Fill = new System.Windows.Media.SolidColorBrush(color);
          df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(color.ToString());

          ShowDefaultColorPicker(Visibility.Visible);
          this.SoloColor.Visibility = Visibility.Collapsed;
        }
      }
    }

    /// <summary>
    /// Like GetColorFromHID, but the pattern comes from slot sloid and only the swatches and df are
    /// updated; radio buttons and picker visibility stay as they are.
    /// </summary>
    private void GetcolorForPersonal(int sloid)
    {
      uint nPattern = hidCtrl.GetLEDPatternBySlotIndex((UInt32)sloid);
      if (nPattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.COLOUR_CYCLE
        || nPattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.AURORA)
      {
        return;
      }
      byte a = 0, r = 0, g = 0, b = 0;

      if (hidCtrl.GetLEDColorForPersonal())
      {
        if (nPattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC)
        {
          hidCtrl.GetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern.STATIC, ref NumColorGroup);
        }

        Color color = default(Color);
        if ((nPattern == (UInt32)CTHIDRpALibrary.CTLED_Pattern.STATIC) && (NumColorGroup == NUM_COLOR_GROUP_SOLO))
        {
          a = hidCtrl.GroupAlpha; r = hidCtrl.GroupRed; g = hidCtrl.GroupGreen; b = hidCtrl.GroupBlue;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfillSolo.Fill = new System.Windows.Media.SolidColorBrush(color);
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(color.ToString());
        }
        else
        {
          a = hidCtrl.GroupAlpha; r = hidCtrl.GroupRed; g = hidCtrl.GroupGreen; b = hidCtrl.GroupBlue;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill_8.Fill = this.rtlfill.Fill;
          df.ChooseColor = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha1; r = hidCtrl.GroupRed1; g = hidCtrl.GroupGreen1; b = hidCtrl.GroupBlue1;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill1.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill1_8.Fill = this.rtlfill1.Fill;
          df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha2; r = hidCtrl.GroupRed2; g = hidCtrl.GroupGreen2; b = hidCtrl.GroupBlue2;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill2.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill2_8.Fill = this.rtlfill2.Fill;
          df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha3; r = hidCtrl.GroupRed3; g = hidCtrl.GroupGreen3; b = hidCtrl.GroupBlue3;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill3.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill3_8.Fill = this.rtlfill3.Fill;
          df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha4; r = hidCtrl.GroupRed4; g = hidCtrl.GroupGreen4; b = hidCtrl.GroupBlue4;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill4.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill4_8.Fill = this.rtlfill4.Fill;
          df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha5; r = hidCtrl.GroupRed5; g = hidCtrl.GroupGreen5; b = hidCtrl.GroupBlue5;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill5.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill5_8.Fill = this.rtlfill5.Fill;
          df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha6; r = hidCtrl.GroupRed6; g = hidCtrl.GroupGreen6; b = hidCtrl.GroupBlue6;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill6.Fill = new System.Windows.Media.SolidColorBrush(color);
          this.rtlfill6_8.Fill = this.rtlfill6.Fill;
          df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(color.ToString());

          a = hidCtrl.GroupAlpha7; r = hidCtrl.GroupRed7; g = hidCtrl.GroupGreen7; b = hidCtrl.GroupBlue7;
          color = Color.FromArgb(a, r, g, b);
          this.rtlfill7_8.Fill = new System.Windows.Media.SolidColorBrush(color);
          df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(color.ToString());
        }
      }
    }
    #endregion
    #endregion

    private void LightingPage_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
    }
    /// <summary>
    /// Lets only Up and Down reach the list; every other key is marked handled, so typing does not
    /// move the selection.
    /// </summary>
    private void listbox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Up && e.Key != Key.Down)
      {
        e.Handled = true;
      }
    }
  }
}

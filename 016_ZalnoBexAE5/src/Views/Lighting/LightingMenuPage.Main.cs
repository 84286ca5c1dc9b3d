using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CTHIDRpALibrary;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using Talrerio.SBConnect2.AE9.Library;
using ZalnoBex.SBConV1;
using ZalnoBex.UI.Framework.Defaults;
using ZalnoBex.UI.Framework.Utils.Lighting;

namespace ZalnoBex.AE5.Views.Lighting
{
    /// <summary>
    /// The pattern a side shows as active. It is cast to and from the CTLED_Pattern sent and read
    /// back, so each value is that pattern's own.
    /// </summary>
    public enum ActivePattenIndex : uint
    {
        Static = CTLED_Pattern.CTLED_PAT_COLOR,
        Aurora = CTLED_Pattern.CTLED_PAT_AURORA,
        Wave = CTLED_Pattern.CTLED_PAT_RIPPLE,
        Pulsate = CTLED_Pattern.CTLED_PAT_SNAP,
        ColourCycle = CTLED_Pattern.CTLED_PAT_SPECTRUM
    }

    /// <summary>
    /// The card's lighting page: the card's own LEDs (internal) and the LED strip plugged into it
    /// (external), each driven through its own HIDControl, and the profile both follow.
    /// </summary>
    public partial class LightingMenuPage
    {
        /// <summary>
        /// The colours shown for one side, the profile name shown and, for the strip, its LED count.
        /// </summary>
        class LightingDefault : Default
        {
            public string ProfileName { get; set; }
            public uint NumberOFLEDs { get; set; }
        }

        public delegate void LightingOnOffDelegate();
        public delegate void LightingProfileChangedDelegate();

        public event LightingOnOffDelegate LightOnOffChangedHandler;
        public event LightingProfileChangedDelegate LightingProfileChangedHandler;

        public const UInt32 VID_PCIE_TALRERIO = 0x1102;
        // The Personal profile is 126.nMaxSubID.
        const uint nPersonalMainID = 126;
        const uint nMaxSubID = 63;
        uint LedInfoFlag_Internal;
        uint TotalNumLeds_Internal = 0x00000005;
        uint LedInfoFlag_External = 0x00000101;
        uint TotalNumLeds_External = 0x0000000A;

        Device device;
        HIDControl hidCtrl_Internal;
        HIDControl hidCtrl_External;
        LightingDefault df = new LightingDefault();
        LightingDefault df_1 = new LightingDefault();

        Task profileRows = new Task();
        ObservableCollection<Task> tasks;
        List<LEDPresetInfo> listLEDProfiles = new List<LEDPresetInfo>();

        /// <summary>
        /// True while controls are set from device state; change handlers then send nothing.
        /// </summary>
        bool bUpdateUI;
        /// <summary>
        /// Set on Loaded; speed changes before that are not sent.
        /// </summary>
        bool bPageReady;
        bool bReverseSpeed;
        bool bNeedToSavePersonal;
        bool setProfile;
        bool Onof_Internal;
        bool Onof_External;

        ActivePattenIndex activePatternindex;
        ActivePattenIndex activePatternindex_1;
        uint NumColorGroup = 7;
        uint NumColorGroup_1 = 7;
        uint pattern;
        DirectionFlagIndex Dflagindex, Dflagindex_1;
        DirectionIndex Dindex, Dindex_1;
        CTLED_PatternDirection activeDirection_Internal, activeDirection_External;
        CTLED_PatternDirectionFlag activeDirectionFlag_Internal, activeDirectionFlag_External;

        const string ImageSolo = "/Images/LightingImage/but30_light_solo_off.png";
        const string ImageAurora = "/Images/LightingImage/but30_light_aurora_off.png";
        const string ImageWave = "/Images/LightingImage/but30_light_wave_off.png";
        const string ImagePulsate = "/Images/LightingImage/but30_light_radial_off.png";
        const string ImageMood = "/Images/LightingImage/but30_light_mood_off.png";
        const string ImageCycle = "/Images/LightingImage/but30_light_cycle_off.png";
        string CurrentProfileImage = "";
        string CurrentPersonalImage = "";
        string CurrentImageJPGName = "";

        string ONInternalLEDs = "Internal LEDs: " + MalcolmUtil.GetResourceString("resStrOn");
        string OFFInternalLEDs = "Internal LEDs: " + MalcolmUtil.GetResourceString("resStrOff");
        string ONExternalLEDs = "External LEDs: " + MalcolmUtil.GetResourceString("resStrOn");
        string OFFExternalLEDs = "External LEDs: " + MalcolmUtil.GetResourceString("resStrOff");

        /// <summary>
        /// Name of the profile both sides follow, as shown in the title.
        /// </summary>
        public string CurrentPresetName
        {
            get { return df.ProfileName; }
        }

        /// <summary>
        /// Image of the pattern last read from the card's lights.
        /// </summary>
        public string CurrentPresetImage
        {
            get { return CurrentPersonalImage; }
        }

        /// <summary>
        /// Connects one controller for the card's own LEDs and one for the strip, with the strip's
        /// last saved LED count. Without both, the controls stay disabled. The profile is matched
        /// before the first reads, which run with bUpdateUI set.
        /// </summary>
        public LightingMenuPage(Device device)
        {
            InitializeComponent();
            this.device = device;
            tasks = profileRows.CreateTasks();
            listBoxSW.ItemsSource = tasks;

            df_1.NumberOFLEDs = UserManager.Instance.UserSettingsIO.GetExternalLEDCount(device.DeviceName);
            CalculateNumberOfLEDsForExternal();

            hidCtrl_Internal = Connect_HID(LedInfoFlag_Internal, TotalNumLeds_Internal);
            hidCtrl_External = Connect_HID(LedInfoFlag_External, df_1.NumberOFLEDs);
            if (hidCtrl_Internal == null || hidCtrl_External == null)
            {
                EnableAllControls(false);
                return;
            }

            hidCtrl_Internal.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);
            hidCtrl_External.SetCBFnLEDV2ProfileParam(UpdateProfileSelection);

            bUpdateUI = true;
            UpdateProfileSelection();
            CheckingOnOFFForBothLED();
            GetColorFromHID_Internal();
            GetColorFromHID_External();
            bUpdateUI = false;
        }

        private void LightingPage_Loaded(object sender, RoutedEventArgs e)
        {
            bPageReady = true;
        }

        /// <summary>
        /// Opens a HID controller for the card. The product ID is the low 16 bits of the first
        /// endpoint's subsystem ID, or 0 without endpoints. Returns null when it could not be
        /// opened.
        /// </summary>
        public HIDControl Connect_HID(uint LedInfoFlag, uint TotalNumLeds)
        {
            MalcolmLegacy.CTPRODUCTIDINFO tProdInfo = new MalcolmLegacy.CTPRODUCTIDINFO();
            tProdInfo.infoProduct.infoProductUSB.dwVendorID = VID_PCIE_TALRERIO;
            tProdInfo.infoProduct.infoProductUSB.dwProductID = (UInt32)(device.DeviceEndpoints?.Any() == true ? BitConverter.ToUInt16(BitConverter.GetBytes(device.DeviceEndpoints[0].HardwareInfo.SubsystemId), 0) : 0);

            HIDControl result_HIDCtrl = new HIDControl(tProdInfo, "Malcolm", LedInfoFlag, TotalNumLeds, false);
            return (result_HIDCtrl.HIDCtrl == null) ? null : result_HIDCtrl;
        }

        /// <summary>
        /// Closes the controller and returns null for the caller to store.
        /// </summary>
        public HIDControl Disconnect_HID(HIDControl hidCtrl)
        {
            hidCtrl.Uninitialize();
            return null;
        }

        /// <summary>
        /// Saves the strip's LED count and releases both controllers; a second call does nothing.
        /// </summary>
        public void CloseLighting()
        {
            SaveExternalLEDCount(device.DeviceName, df_1.NumberOFLEDs);

            if (hidCtrl_Internal != null)
            {
                hidCtrl_Internal.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
                hidCtrl_Internal = Disconnect_HID(hidCtrl_Internal);
            }
            if (hidCtrl_External != null)
            {
                hidCtrl_External.SetCBFnLEDV2ProfileParam_Unregister(UpdateProfileSelection);
                hidCtrl_External = Disconnect_HID(hidCtrl_External);
            }
        }

        /// <summary>
        /// Shows both sides' on/off state as the devices report it.
        /// </summary>
        public void CheckingOnOFFForBothLED()
        {
            hidCtrl_Internal?.GetIsKeyboardLEDOn(ref Onof_Internal);
            hidCtrl_External?.GetIsKeyboardLEDOn(ref Onof_External);
            GetLEDOnOFF_Draven(Onof_Internal, Onof_External);
        }

        /// <summary>
        /// Keeps the strip's LED count within 10..100 and shows it: below 10, 0 included, gives 10.
        /// </summary>
        public void CalculateNumberOfLEDsForExternal()
        {
            if (df_1.NumberOFLEDs < 10)
                df_1.NumberOFLEDs = TotalNumLeds_External;
            else if (df_1.NumberOFLEDs > 100)
                df_1.NumberOFLEDs = 100;

            LEDsText.Text = df_1.NumberOFLEDs.ToString();
        }

        private void SaveExternalLEDCount(string productId, uint ledCount)
        {
            UserManager.Instance.UserSettingsIO.SetExternalLEDCount(productId, ledCount);
        }

        /// <summary>
        /// Keeps the lights as they are now as the Personal profile: it is added to the list the
        /// first time, then set on both controllers, selected and shown.
        /// </summary>
        public void SavePersonal()
        {
            bool bPrevUiUpdate = bUpdateUI;
            bUpdateUI = true;

            string strName = MalcolmUtil.GetTranslatedUIString("Personal");
            int index = listLEDProfiles.FindIndex(p => p.PresetID == nPersonalMainID.ToString() && p.SubPresetID == nMaxSubID.ToString());
            if (index < 0)
            {
                listLEDProfiles.Add(new LEDPresetInfo(1, 1) { PresetType = LEDPresetType.PresetTypeCustom, DisplayName = "Personal", PresetID = nPersonalMainID.ToString(), SubPresetID = nMaxSubID.ToString() });
                InsertDatatoListBox(strName, CurrentPersonalImage, Visibility.Collapsed);
                index = listLEDProfiles.Count - 1;
            }
            else
            {
                tasks[index].ImagePath = CurrentPersonalImage;
            }

            hidCtrl_Internal?.SetKeyboardProfileIDs(nPersonalMainID, nMaxSubID);
            hidCtrl_External?.SetKeyboardProfileIDs(nPersonalMainID, nMaxSubID);

            listBoxSW.SelectedIndex = index;
            lblAudioTitle.Content = strName.ToUpper();
            df.ProfileName = strName.ToUpper();

            bUpdateUI = bPrevUiUpdate;
            bNeedToSavePersonal = false;
            LightingProfileChangedHandler?.Invoke();
        }

        public void SavePersonalProfileIfNecessary()
        {
            if (bNeedToSavePersonal)
            {
                SavePersonal();
            }
        }
    }
}

/*
 * Keeps an audio profile in a JSON file and writes it to the device firmware over HID, or reads it
 * back. CreateFromJson loads the file and rebuilds each stored settings entry as a device-bound
 * AvengerSWProfileSettings. When the file has no short name, it fills in the short name, LED index
 * and category IDs through FWProfileUtil. Commit and InstallToFirmware write the short name, the
 * headphone and speaker details and the category info into a firmware slot, and Retrieve reads the
 * active slot's details back. The HID control and the firmware profile manager are fetched lazily
 * before firmware work, and Commit turns the profile manager's change listener off around the
 * install.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Storage;
using log4net;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    public class AvengerSWProfile : Profile
    {
        /// <summary>
        /// This field and FWProfileManager below are set eagerly by SetDevice for only one
        /// hard-coded device name. Otherwise they are set lazily by GetHidCtrlAndFWProfileManager
        /// the first time a firmware method finds either one null.
        /// </summary>
        private HIDControl hidCtrl = null;
 
        //FW profile manager
        AvengerFWProfileManager FWProfileManager = null;
        /// <summary>
        /// These are the genre values passed to the firmware detail calls to pick a detail block:
        /// Headphone selects with 2 and Speaker with 0.
        /// </summary>
        public const uint ProfileIfoEx_GenreBitwiseMask_Bit0_Reserved = 0;
        public const uint ProfileIfoEx_GenreBitwiseMask_Bit1_Speaker = 0;
        public const uint ProfileIfoEx_GenreBitwiseMask_Bit1_Headphone = 2;

        public string EnglishProfileShortName { get; set; }
        /// <summary>
        /// ProfileMainID and ProfileSubID are kept as strings. InstallToFirmware converts them with
        /// Convert.ToUInt32 and then casts to byte, so only the low 8 bits reach the firmware (300
        /// becomes 44). A non-numeric value throws inside that method's catch block.
        /// </summary>
        public string ProfileMainID { get; set; }
        public string ProfileSubID { get; set; }
        public string LEDProfileIndex { get; set; }

        //For Json serialize/deserialize only, should not call this method explicityly.
        public AvengerSWProfile() { }

        /// <summary>
        /// Returns null when ConfigIO yields null. Later code casts each Settings entry to
        /// AvengerSWProfileSettings, so every loaded entry is copied field by field into a new
        /// instance of that type, bound to this device and file path.
        /// </summary>
        public static AvengerSWProfile CreateFromJson(Device device, string filePath)
        {
            AvengerSWProfile profile = new ConfigIO(filePath).Load<AvengerSWProfile>();
            if (profile != null)
            {
                List<ProfileSettings> pfsL = new List<ProfileSettings>();
                //Recreate profile settings
                foreach (var p in profile.Settings)
                {

                    // The type is passed both to the constructor and assigned again below, so the
                    // copy keeps the type read from the file.
                    var fwSettings = new AvengerSWProfileSettings(device, filePath, p.Type);
                    fwSettings.Type = p.Type;
                    fwSettings.Surround = p.Surround;
                    fwSettings.Crystalizer = p.Crystalizer;
                    fwSettings.Bass = p.Bass;
                    fwSettings.SVM = p.SVM;
                    fwSettings.DialogPlus = p.DialogPlus;
                    fwSettings.GraphicEQ = p.GraphicEQ;
                    fwSettings.EAXEnvironment = p.EAXEnvironment;
                    fwSettings.EAX3 = p.EAX3;
                    fwSettings.VoiceFx = p.VoiceFx;
                    fwSettings.NoiseReduction = p.NoiseReduction;
                    fwSettings.AEC = p.AEC;
                    fwSettings.MicSVM = p.MicSVM;
                    fwSettings.MicEQ = p.MicEQ;
                    fwSettings.FentetiaDigital = p.FentetiaDigital;
                    pfsL.Add(fwSettings);
                }
                // Settings is cleared only after the loop finishes, because changing a List while
                // foreach enumerates it throws InvalidOperationException.
                profile.Settings.Clear();

                foreach (AvengerSWProfileSettings s in pfsL)
                {
                    // Each rebuilt entry builds its feature list from the device before it goes
                    // back into Settings, in the order it was loaded.
                    s.BuildFeatureList(device);
                    profile.Settings.Add(s);
                }


                // FilePath comes from the argument, not the JSON. The speaker feature setup and
                // current-settings selection then run on the rebuilt list, the same steps the
                // device constructor ends with.
                profile.FilePath = filePath;
                profile.initSpeakerFeature(device);
                profile.selectCurrentProfileSettings(false);
                //When upgrade to optional step firmware profile, new json profiles do not contain english shortname
                // repair it by calling the mapping function 
                if(string.IsNullOrEmpty( profile.EnglishProfileShortName ))
                {
                    // The locals start as an empty string and zeros and are passed by ref.
                    // Whatever FWProfileUtil leaves in them is stored, with the three numbers
                    // turned into decimal strings.
                    string EnglishProfileShortName = "";
                    uint LEDProfileIndex = 0;
                    uint ProfileMainID = 0;
                    uint ProfileSubID = 0;
                    FWProfileUtil.GetEnglishProfileShortNameByProfileID(profile.Id, ref EnglishProfileShortName, ref LEDProfileIndex, ref ProfileMainID, ref ProfileSubID);
                    profile.EnglishProfileShortName = EnglishProfileShortName;
                    profile.LEDProfileIndex = LEDProfileIndex.ToString();
                    profile.ProfileMainID = ProfileMainID.ToString();
                    profile.ProfileSubID = ProfileSubID.ToString();
                }
            }
            return profile;
        }

         
        //Potentially, outside can refresh the profile settings by calling this constructor
        //So no "CreateFromJson" operation needed
        public AvengerSWProfile(Device deviceTemp,string filePath)
        {
            // The device is stored before the null check, and construction stops with
            // ArgumentNullException on null.
            device = deviceTemp;
            if( device == null )
            {
                throw new ArgumentNullException("Profile cannot accept null Device!");
            }
            
            FilePath = filePath;

            // build profile settings from device feature
            Settings = new System.Collections.Generic.List<ProfileSettings>();
            // Builds one AvengerSWProfileSettings per enum value, in enum order, each with its
            // feature list built from the device. The firmware methods later pick the Headphones
            // and Speakers entries out of this list with Settings.Find.
            foreach (ProfileSettings.ProfileSettingsType type in System.Enum.GetValues(typeof(ProfileSettings.ProfileSettingsType)))
            {
                var profileSettings = new AvengerSWProfileSettings(device, filePath,type);
                profileSettings.BuildFeatureList( device );
                Settings.Add(profileSettings);
            }
            initSpeakerFeature(device);
            selectCurrentProfileSettings(false);
        }

        /// <summary>
        /// Passes the device to the base class. Only for the one hard-coded device name does it
        /// resolve the HID control and firmware manager right away; for other names they keep their
        /// previous values until a firmware call fills them.
        /// </summary>
        public override void SetDevice(Device deviceTemp)
        {
            device = deviceTemp;
            base.SetDevice(device);

            if (device.DeviceName == "Katana")
            {
                hidCtrl = HIDDeviceManager.Instance.GetHIDControl(device.DeviceName, false);
                FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
            }

        }

        /// <summary>
        /// When no device is set, it creates a placeholder Device from two null arguments and gives
        /// it the hard-coded name, so both lookups still have a name to use. The placeholder stays
        /// in device afterwards.
        /// </summary>
        private void GetHidCtrlAndFWProfileManager()
        {
            if (device == null) //Only occurs in factory test since ProfileManager is unavailable, in that case, use katana anyway
            {
                device = new Device(null, null);
                device.DeviceName = "Katana";
            }
            hidCtrl = HIDDeviceManager.Instance.GetHIDControl(device.DeviceName, false);
            FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
        }


        //The profile should attempt to install itself into firmware
        public override void Commit()
        {
            // Installs into the scratch slot, which is the highest index InstallToFirmware
            // accepts, and makes that slot active.
            if (hidCtrl == null || FWProfileManager == null)
            {
                GetHidCtrlAndFWProfileManager();
            }

            // set profile ProfileChanged event issuerType to avoid loop of updating
            ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            // The listener flag is off only for the length of the install. The cast needs the
            // pooled manager for this device to be an AvengerSWProfileManager, or it throws
            // InvalidCastException.
            if (profileManager != null)
            {
               ((AvengerSWProfileManager)profileManager).bListenToProfileInfoChange = false;
            }
            Util.PrintDebug("Commit, bListenToProfileInfoChange=false");

            // With bSetActive true, the firmware switches to the scratch slot right after its name
            // is written.
            InstallToFirmware(FWProfileManager.GetScratchSlotProfileIndex(), true);
           
           if (profileManager != null)
            {
                  ((AvengerSWProfileManager)profileManager).bListenToProfileInfoChange = true;
            }
            Util.PrintDebug("Commit, bListenToProfileInfoChange=true");
        }

        /// <summary>
        /// Returns without doing anything for a slot above the scratch index; for example, with a
        /// scratch index of 4, slots 0 to 4 are written and slot 5 is ignored. The order is: name,
        /// optional activation, headphone and speaker details, then category info and visibility.
        /// </summary>
        public void InstallToFirmware(uint nDestinationSlot, bool bSetActive)
        {
            if (hidCtrl == null || FWProfileManager == null)
            {
                GetHidCtrlAndFWProfileManager();
            }
            if (nDestinationSlot > FWProfileManager.GetScratchSlotProfileIndex())
            {
                return;
            }

            // Exceptions from the HID and settings calls are caught and only logged through
            // Util.PrintDebug, so the caller gets no failure signal and the rest of the steps are
            // skipped.
            try
            {
                // install profile to FW destination slot
                hidCtrl.SetTalrerioAudioSlotProfileName(nDestinationSlot, this.EnglishProfileShortName);

                if (bSetActive)
                {
                    FWProfileManager.SelectFWSavedProfileByProfileIndex(nDestinationSlot);
                }

                // Category info and visibility are written only if at least one of the headphone
                // or speaker detail saves returns true.
                bool bSetProfileToFW = false;

                // profile details of Headphone
                ProfileSettings profileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
                if (profileSettings != null)
                {
                    if (((AvengerSWProfileSettings)profileSettings).SaveProfileDetailToFirmwareEx(nDestinationSlot, AvengerSWProfile.ProfileIfoEx_GenreBitwiseMask_Bit1_Headphone,true))
                    {
                        bSetProfileToFW = true;
                    }

                }

                // profile details of Speaker
                profileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
                if (profileSettings != null)
                { 
                    if (((AvengerSWProfileSettings)profileSettings).SaveProfileDetailToFirmwareEx(nDestinationSlot, AvengerSWProfile.ProfileIfoEx_GenreBitwiseMask_Bit1_Speaker, true))
                    {
                        bSetProfileToFW = true;
                    }

                }

                if (bSetProfileToFW)
                {
                    var profileInfo = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo();
                    // The slot index is cast to byte as well, so only its low 8 bits are sent.
                    profileInfo.bIndex       = (byte)nDestinationSlot;
                    profileInfo.bCategory    = (byte)Convert.ToUInt32(this.ProfileMainID);
                    profileInfo.bSubCategory = (byte)Convert.ToUInt32(this.ProfileSubID);
                    hidCtrl.SetProfileInfo(ref profileInfo);

                    bool bProfileVisible = true;
                    // Visibility is turned on only when the read succeeds and reports the slot as
                    // hidden. If the read fails, visibility is left as it is.
                    if (hidCtrl.GetFWSlotVisibility(nDestinationSlot, ref bProfileVisible))
                    {
                        if (bProfileVisible == false)
                        {
                            hidCtrl.SetFWSlotVisibility(nDestinationSlot, true);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

        }

        // The profile should attempt to load itself from firmware
        public override void Retrieve()
        {
            // For the hard-coded device name, it reads both headphone and speaker details from the
            // currently active firmware slot and then reselects the current settings. For any
            // other device, it hands off to the current settings' own Retrieve, if one is
            // selected.
            if (device.DeviceName == "Katana")
            {
                if (hidCtrl == null || FWProfileManager == null)
                {
                    GetHidCtrlAndFWProfileManager();
                }

                UInt32 nCurrentFWSlot = FWProfileManager.GetCurrentActiveProfileIndex();

                // profile details of Headphone
                ProfileSettings profileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
                if (profileSettings != null)
                {
                    ((AvengerSWProfileSettings)profileSettings).GetProfileDetailFromFirmwareEx(nCurrentFWSlot,  AvengerSWProfile.ProfileIfoEx_GenreBitwiseMask_Bit1_Headphone);
                }

                // profile details of Speaker
                profileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
                if (profileSettings != null)
                {
                    ((AvengerSWProfileSettings)profileSettings).GetProfileDetailFromFirmwareEx(nCurrentFWSlot, AvengerSWProfile.ProfileIfoEx_GenreBitwiseMask_Bit1_Speaker);
                }

                // select current profile settings. i.e., headphone/speaker
                selectCurrentProfileSettings(false);
            }
            else 
            {
                // Retrieve effects
                if (currentProfileSettings != null)
                {
                    // This branch never touches firmware, so hidCtrl and FWProfileManager stay
                    // unresolved here.
                    currentProfileSettings.Retrieve();
                }
            }
        }
    }
}

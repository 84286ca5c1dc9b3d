/*
 * Converts a profile's audio feature settings to and from lists of firmware parameter commands
 * that travel over a HID control. The constructor and SetDevice both call InitDeviceInfo, which
 * fetches the HID control and firmware profile manager only for one device name.
 * SaveProfileDetailToFirmwareEx turns each present feature into commands holding a parameter type,
 * a source ID and a float value, then sends them through SetProfileDataEx.
 * GetProfileDetailFromFirmwareEx first sets several levels and modes to -1, reads commands back
 * with GetProfileDataEx, and routes each one through AssignProfileSettingValues. A negative level
 * or mode works as an "unset" marker, so a value the firmware does not report stays -1 and is left
 * out of the next save.
 */
namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    using System;
    using System.Collections.Generic;
    using Talrerio.Platform.Devices;
    using Talrerio.Platform.Devices.Features;
    using Talrerio.Platform.Devices.Selections;
    using Talrerio.Platform.HIDMgr;
    using Talrerio.Platform.Profiles;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Profiles.Features;
    using CTHIDRpALibrary;

    public class AvengerSWProfileSettings : ProfileSettings
    {
        /// <summary>
        /// HID control for the device; stays null until InitDeviceInfo matches the device name, and
        /// while it is null both firmware read and write return false.
        /// </summary>
        HIDControl hidCtrl;
        /// <summary>
        /// Firmware profile manager taken from the shared pool; only Commit looks at it, using the
        /// base Commit when it or hidCtrl is null.
        /// </summary>
        AvengerFWProfileManager FWProfileManager;

        /// <summary>
        /// The base constructor runs first with the file path and type, then the device decides
        /// whether firmware controls are fetched.
        /// </summary>
        public AvengerSWProfileSettings(Device device, string filePath, ProfileSettingsType type) : 
            base(filePath, type)
        {
            InitDeviceInfo(device);
        }

        /// <summary>
        /// Updates the device to the Profile Settings and initializes the FeatureDictionary
        /// based on the device.
        /// </summary>
        /// <param name="device">Device object</param>
        public override void SetDevice(Device device)
        {
            // The base device update runs before the firmware lookup, so base state reflects the
            // new device first.
            base.SetDevice(device);
            // Because InitDeviceInfo returns early once hidCtrl is set, moving this instance to
            // another device keeps the controls obtained for the first device.
            InitDeviceInfo(device);
        }

        /// <summary>
        /// Commits the profile settings when no firmware profile support is available.
        /// </summary>
        public override void Commit()
        {
            // When both firmware objects exist, Commit does nothing here, and settings reach the
            // device only through SaveProfileDetailToFirmwareEx.
            if (hidCtrl == null || FWProfileManager == null)
            {
                base.Commit();
            }
        }

        void InitDeviceInfo(Device device)
        {
            // Lets initialization succeed at most once; if an earlier call left hidCtrl null, the
            // next call tries again.
            if(hidCtrl != null)
            {
                return;
            }

            // Only this device name gets firmware controls; for any other device both fields stay
            // null, Commit uses the base path and the firmware methods return false. The device
            // must not be null here.
            if(device.DeviceName == "Katana")
            {
                hidCtrl = HIDDeviceManager.Instance.GetHIDControl(device.DeviceName, false);
                FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device, null);
            }
        }

        #region Profile Data Exchange Functions (SET)

        /// <summary>
        /// Builds the full command list even when there is no HID control; in that case the
        /// overload below returns false without sending anything. Every Enable flag is sent as 1 or
        /// 0.
        /// </summary>
        public bool SaveProfileDetailToFirmwareEx(uint AFWProfileIndex, uint AGenreBitwiseMask, bool bSaveParamValues)
        {
            List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList = new List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM>();
            
            //SBX Master Feature
            if (Surround != null)
            {
                // A negative level means unset, as set by ResetInvalidSettingStates, so neither
                // the level nor the enable flag is sent.
                if (Surround.Level >= 0)
                {
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_LEVEL_LV0,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SURROUND_LEVEL_LV0, Surround.Level, ref miscellaneousCommandList);

                    // The enable flag goes out only when no mode is set; with a mode, the mode
                    // command is sent instead. Example: Level 0.5 and Mode -1 send level and
                    // enable; Level 0.5 and Mode 2 send level and mode.
                    if (Surround.Mode < 0)
                    {
                        AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_ENABLE_LV0,
                            VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SURROUND_ENABLE_LV0, Surround.Enable ? 1f : 0f,
                            ref miscellaneousCommandList);
                    }
                }

                // The mode is sent whether or not the level is set.
                if (Surround.Mode >= 0)
                {
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_MODE,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SURROUND_MODE_IS_NORMAL, (int)Surround.Mode,
                        ref miscellaneousCommandList);
                }
            }

            // Crystalizer has no mode, so its level and enable are sent together, and only when
            // the level is non-negative.
            if (Crystalizer != null && Crystalizer.Level >= 0)
            {
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_CRYSTALIZER_LEVEL_LV0,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_CRYSTALIZER_LEVEL_LV0, Crystalizer.Level, ref miscellaneousCommandList);

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_CRYSTALIZER_ENABLE_LV0,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_CRYSTALIZER_ENABLE_LV0,
                    Crystalizer.Enable ? 1f : 0f, ref miscellaneousCommandList);
            }

            // Bass sends three commands, its crossover going out as the cutoff frequency
            // parameter.
            if (Bass != null && Bass.Level >= 0)
            {
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_LEVEL_LV0,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_BASS_LEVEL_LV0, Bass.Level, ref miscellaneousCommandList);

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_CUTOFFFREQ,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_BASS_CUTOFFFREQ, Bass.XOver, ref miscellaneousCommandList);

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_ENABLE_LV0,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_BASS_ENABLE_LV0, Bass.Enable ? 1f : 0f,
                    ref miscellaneousCommandList);
            }

            if (SVM != null)
            {
                if (SVM.Level >= 0)
                {
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_LEVEL_LV0,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SVM_LEVEL_LV0, SVM.Level, ref miscellaneousCommandList);

                    // Same rule as Surround, with PlusMode standing in for the mode.
                    if (SVM.PlusMode < 0)
                    {
                        AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_ENABLE_LV0,
                            VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SVM_ENABLE_LV0, SVM.Enable ? 1f : 0f,
                            ref miscellaneousCommandList);
                    }
                }

                if (SVM.PlusMode >= 0)
                {
                    // The plus mode is mapped to the firmware's numbering before sending, for
                    // example SoundClarity becomes 2.
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_PLUS_MODE,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SVM_PLUS_MODE,
                        SVMPlusModeValueToFW(SVM.PlusMode), ref miscellaneousCommandList);
                }
            }

            if (DialogPlus != null)
            {
                if (DialogPlus.Level >= 0)
                {
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_LEVEL_LV0,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_DIALOGPLUS_LEVEL_LV0, DialogPlus.Level,
                        ref miscellaneousCommandList);

                    // Same rule as Surround: enable only when the mode is unset.
                    if (DialogPlus.Mode < 0)
                    {
                        AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_ENABLE_LV0,
                            VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_DIALOGPLUS_ENABLE_LV0,
                            DialogPlus.Enable ? 1f : 0f, ref miscellaneousCommandList);
                    }
                }

                // The mode goes out as its integer value.
                if (DialogPlus.Mode >= 0)
                {
                    AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_MODE,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_DIALOGPLUS_MODE, (int)DialogPlus.Mode,
                        ref miscellaneousCommandList);
                }
            }

            //Graphic EQ
            if (GraphicEQ != null)
            {
                // The preamp is always sent when GraphicEQ exists; there is no unset check for it.
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_PreAmp,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_GraphicEQ_PreAmp, GraphicEQ.PreAmp, ref miscellaneousCommandList);

                for (int i = 0; i < GraphicEQ.Bands.Count; i++)
                {
                    // Relies on the band parameter types following Band1 in enum order, so i = 2
                    // yields Band1 + 2; every band keeps the Band1 source ID.
                    int ACommandSetID = (int)VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band1 + i;

                    AddMiscellaneousSingleCommandToList((VT1728MALCOLMSCPQUERY_ParamType)ACommandSetID,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_GraphicEQ_Band1, GraphicEQ.Bands[i].Value,
                        ref miscellaneousCommandList);
                }

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Enable,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_GraphicEQ_Enable, GraphicEQ.Enable ? 1f : 0f,
                    ref miscellaneousCommandList);
            }

            //Voice FX
            if (VoiceFx != null)
            {
                for (int i = 0; i < VoiceFx.Settings.Count; i++)
                {
                    // Relies on the VoiceFX parameter types following VoiceFX_1_1 in enum order;
                    // each setting keeps the VoiceFX_1_1 source ID.
                    int ACommandSetID = (int)VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_1_1 + i;
    
                    AddMiscellaneousSingleCommandToList((VT1728MALCOLMSCPQUERY_ParamType)ACommandSetID,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_VoiceFX_1_1, VoiceFx.Settings[i].Value,
                        ref miscellaneousCommandList);
                }

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_Enable,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_VoiceFX_Enable, VoiceFx.Enable ? 1f : 0f,
                    ref miscellaneousCommandList);
            }

            //Noise Reduction
            if (NoiseReduction != null)
            {
                // Noise reduction is written with the AEC_Level and AEC_Enable parameter types,
                // which the read switch maps back to NoiseReduction.
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_AEC_Level,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SVM_LEVEL_LV0, NoiseReduction.Level,
                    ref miscellaneousCommandList);

                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_AEC_Enable,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_SVM_ENABLE_LV0, NoiseReduction.Enable ? 1f : 0f,
                    ref miscellaneousCommandList);
            }

            //Echo cancelation
            if (AEC != null)
            {
                // The echo-cancel feature has its own parameter type, separate from the AEC_ types
                // used for noise reduction.
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_ENABLE_ACOUSTICECHOCANCEL,
                    VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_AEC_Enable, AEC.Enable ? 1f : 0f,
                    ref miscellaneousCommandList);
            }

            if (FentetiaDigital != null)
            {
                // The mode enum is cast to int and widened to float for the command value.
                AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DOLBYDIGITAL_MODE,
                        VT1728MALCOLMSCPQUERY_SourceID.SCP_SOURCE_SETTING_DOLBYDIGITAL_IS_ON, (int)FentetiaDigital.Mode,
                        ref miscellaneousCommandList);
            }

            // The gathered list is sent in the order it was built.
            return SaveProfileDetailToFirmwareEx(AFWProfileIndex, AGenreBitwiseMask, ref miscellaneousCommandList);
        }

        #endregion

        #region Profile Data Exchange Functions (GET)

        /// <summary>
        /// Puts levels and modes back to the -1 unset marker before a read, so anything the
        /// firmware leaves out is skipped on the next save; Crystalizer, Bass, GraphicEQ, VoiceFx
        /// and the rest keep their earlier values.
        /// </summary>
        private void ResetInvalidSettingStates()
        {
            if (Surround != null)
            {
                Surround.Level = -1f;
                // Casting -1 gives an enum value that need not be a named member; the save path
                // treats any negative mode as unset.
                Surround.Mode = (CMSSMode)(-1);
            }

            if (SVM != null)
            {
                SVM.Level = -1f;
                SVM.PlusMode = (SVMPlusMode)(-1);
            }

            if (DialogPlus != null)
            {
                DialogPlus.Level = -1f;
                DialogPlus.Mode = (DialogAdvantageMode)(-1);
            }
        }

        public bool GetProfileDetailFromFirmwareEx(uint AFWProfileIndex, uint AGenreBitwiseMask)
        {
            bool bRet = false;
            // Without a HID control the method returns false before the reset, so the profile is
            // left untouched.
            if(hidCtrl == null)
            {
                return bRet;
            }

            // The reset has to come before applying firmware values, or those values would be
            // overwritten.
            ResetInvalidSettingStates();

            List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList = new List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM>();

            // The list is filled by GetProfileDataEx, and its entries are applied whatever bRet
            // is.
            bRet = hidCtrl.GetProfileDataEx(AFWProfileIndex, AGenreBitwiseMask, ref miscellaneousCommandList);
            for(int i=0; i<miscellaneousCommandList.Count; i++)
            {
                // Entries are applied in list order, so a later duplicate parameter type
                // overwrites an earlier one.
                AssignProfileSettingValues(miscellaneousCommandList[i].paramSrcID,
                                           miscellaneousCommandList[i].paramType, 
                                           miscellaneousCommandList[i].flValue);
            }

            return bRet;
        }

        /// <summary>
        /// Only the parameter type picks the target; paramSrcID is accepted but not read. Unknown
        /// types and absent features are ignored.
        /// </summary>
        private void AssignProfileSettingValues(VT1728MALCOLMSCPQUERY_SourceID paramSrcID, VT1728MALCOLMSCPQUERY_ParamType paramType, float flValue)
        {
            switch (paramType)
            {
                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_ENABLE_LV0:
                    // Any positive value counts as enabled; zero or a negative value counts as
                    // disabled.
                    if (Surround != null)
                        Surround.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_LEVEL_LV0:
                    if (Surround != null)
                        Surround.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SURROUND_MODE:
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 1.5
                    // becomes 2 and 2.5 also becomes 2.
                    if (Surround != null)
                        Surround.Mode = (CMSSMode)Convert.ToInt32(flValue);
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_CRYSTALIZER_ENABLE_LV0:
                    if (Crystalizer != null)
                        Crystalizer.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_CRYSTALIZER_LEVEL_LV0:
                    if (Crystalizer != null)
                        Crystalizer.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_ENABLE_LV0:
                    if (Bass != null)
                        Bass.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_LEVEL_LV0:
                    if (Bass != null)
                        Bass.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_BASS_CUTOFFFREQ:
                    if (Bass != null)
                        Bass.XOver = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_ENABLE_LV0:
                    if (SVM != null)
                        SVM.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_LEVEL_LV0:
                    if (SVM != null)
                        SVM.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_SVM_PLUS_MODE:
                    // Mapped back from the firmware numbering, the inverse of the save-side
                    // mapping.
                    if (SVM != null)
                        SVM.PlusMode = SVMPlusModeValueFromFW(flValue);
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_ENABLE_LV0:
                    if (DialogPlus != null)
                        DialogPlus.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_LEVEL_LV0:
                    if (DialogPlus != null)
                        DialogPlus.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DIALOGPLUS_MODE:
                    if (DialogPlus != null)
                        DialogPlus.Mode = (DialogAdvantageMode)Convert.ToInt32(flValue);
                    break;

                //Graphic EQ
                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Enable:
                    if (GraphicEQ != null)
                        GraphicEQ.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_PreAmp:
                    if (GraphicEQ != null)
                        GraphicEQ.PreAmp = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band1:
                    // The count checks keep a profile with fewer bands than the firmware reports
                    // from indexing out of range.
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 0)
                        GraphicEQ.Bands[0].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band2:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 1)
                        GraphicEQ.Bands[1].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band3:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 2)
                        GraphicEQ.Bands[2].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band4:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 3)
                        GraphicEQ.Bands[3].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band5:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 4)
                        GraphicEQ.Bands[4].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band6:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 5)
                        GraphicEQ.Bands[5].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band7:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 6)
                        GraphicEQ.Bands[6].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band8:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 7)
                        GraphicEQ.Bands[7].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band9:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 8)
                        GraphicEQ.Bands[8].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_GraphicEQ_Band10:
                    if (GraphicEQ != null && GraphicEQ.Bands.Count > 9)
                        GraphicEQ.Bands[9].Value = flValue;
                    break;

                //Voice FX
                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_Enable:
                    if (VoiceFx != null)
                        VoiceFx.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_1_1:
                    // Same guard as the bands: a setting past the end of the profile's list is
                    // dropped.
                    if (VoiceFx != null && VoiceFx.Settings.Count > 0)
                        VoiceFx.Settings[0].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_2_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 1)
                        VoiceFx.Settings[1].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_3_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 2)
                        VoiceFx.Settings[2].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_4_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 3)
                        VoiceFx.Settings[3].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_5_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 4)
                        VoiceFx.Settings[4].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_6_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 5)
                        VoiceFx.Settings[5].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_7_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 6)
                        VoiceFx.Settings[6].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_VoiceFX_8_1:
                    if (VoiceFx != null && VoiceFx.Settings.Count > 7)
                        VoiceFx.Settings[7].Value = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_AEC_Enable:
                    // AEC_Enable and AEC_Level feed NoiseReduction, mirroring how the save path
                    // writes it.
                    if (NoiseReduction != null)
                        NoiseReduction.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_AEC_Level:
                    if (NoiseReduction != null)
                        NoiseReduction.Level = flValue;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_ENABLE_ACOUSTICECHOCANCEL:
                    // Only the echo-cancel parameter type updates the AEC feature.
                    if (AEC != null)
                        AEC.Enable = flValue > 0;
                    break;

                case VT1728MALCOLMSCPQUERY_ParamType.SCP_SETTING_DOLBYDIGITAL_MODE:
                    // Rounded to an integer and cast to the mode enum, with no check that the
                    // value is a named member.
                    if (FentetiaDigital != null)
                        FentetiaDigital.Mode = (FentetiaDigitalMode)Convert.ToInt32(flValue);
                    break;
            }
        }

        /// <summary>
        /// Converts an SVMMode to its underlying numeric value as a float, through double.
        /// </summary>
        private float SVMModeValue(Talrerio.Platform.Devices.Features.SVMMode nMode)
        {
            return (float)Convert.ToDouble(nMode);
        }

        /// <summary>
        /// Maps to firmware numbers: SoundClarity 2, SuperWideband 0, Narrowband 1, the -1 marker
        /// to -1, and any other value to 0. The save path calls it only for non-negative plus
        /// modes.
        /// </summary>
        private float SVMPlusModeValueToFW(SVMPlusMode nPlusMode)
        {
            float ARetValue = 0;
            if (nPlusMode == SVMPlusMode.SoundClarity)
                ARetValue = 2;
            else if (nPlusMode == SVMPlusMode.SuperWideband)
                ARetValue = 0;
            else if (nPlusMode == SVMPlusMode.Narrowband)
                ARetValue = 1;
            else if ((int)nPlusMode == -1)
                ARetValue = -1;
            else
                ARetValue = 0;

            return ARetValue;
        }

        /// <summary>
        /// Inverse of the mapping above, so SoundClarity, SuperWideband and Narrowband survive a
        /// write and read back unchanged.
        /// </summary>
        private SVMPlusMode SVMPlusModeValueFromFW(float fValue)
        {
            SVMPlusMode ARetValue;
            // Exact float comparison: 1.0 matches Narrowband, while a value such as 1.5 falls
            // through to SuperWideband.
            if (fValue == 2)
                ARetValue = SVMPlusMode.SoundClarity;
            else if (fValue == 0)
                ARetValue = SVMPlusMode.SuperWideband;
            else if (fValue == 1)
                ARetValue = SVMPlusMode.Narrowband;
            else if (fValue == -1)
                ARetValue = (SVMPlusMode)(-1);
            else
                ARetValue = SVMPlusMode.SuperWideband;

            return ARetValue;
        }

        #endregion

        #region Private functions for Firmware Profile

        /// <summary>
        /// Packs one parameter type, source ID and value into a command and appends it, so the list
        /// keeps the order of the calls.
        /// </summary>
        private void AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType paramType, VT1728MALCOLMSCPQUERY_SourceID sourceID, 
                                                         float AFloat, ref List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> AMiscellaneousCommandList)
        {
            VT1728I2CPASSTHROUGHSCPCOMMANDPARAM command = new VT1728I2CPASSTHROUGHSCPCOMMANDPARAM();
            command.paramType = paramType;
            command.paramSrcID = sourceID;
            command.flValue = AFloat;
            AMiscellaneousCommandList.Add(command);
        }

        /// <summary>
        /// Passes the slot index and genre mask through unchanged; it returns false without a HID
        /// control, otherwise whatever SetProfileDataEx reports.
        /// </summary>
        public bool SaveProfileDetailToFirmwareEx(uint ASlotIndex, uint dwGenreBitwiseMask,
                                                  ref List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList)
        {
            bool ARetValue = false;

            if (hidCtrl == null)
            {
                return ARetValue;
            }

            ARetValue = hidCtrl.SetProfileDataEx(ASlotIndex, dwGenreBitwiseMask, ref miscellaneousCommandList);

            return ARetValue;
        }

        #endregion
    }
}

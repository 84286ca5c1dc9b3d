/*
 * Offers one command that resets device features and app settings to defaults after the user
 * confirms. The steps run in a fixed order: speaker configuration, speaker EQ, calibration values,
 * SpeakerEq factory presets, profiles, user settings, scout broadcasting and run at startup.
 * Features the device lacks are skipped by null checks. The last step fires an event that lets
 * GeneralSettingsPageViewModel reread the autorun state. An exception stops the remaining steps,
 * is logged, and shows a failure message; steps already done are not undone.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Storage.Preset.Eq;
using ZalnoBex.MB.Services;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using log4net;
using System;
using System.Reflection;
using System.Windows;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class RecoveryPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RelayCommand resetToFactoryDefaultCommand;

        public RelayCommand ResetToFactoryDefaultCommand
        {
            get
            {
                return resetToFactoryDefaultCommand;
            }
        }

        public RecoveryPageViewModel(Device device)
            : base(device)
        {
            resetToFactoryDefaultCommand = new RelayCommand(ResetToFactoryDefault);
        }

        private void ResetToFactoryDefault()
        {
            MessageBoxResult msgResult = Utility.ShowMessageBox(Utility.GetResourceString("resResetWarning", "This will erase all your data and restore it back to factory default."),
                "Sound Blaster Connect", MessageBoxButton.OKCancel);
            // Only Cancel aborts. Any other result proceeds with the reset.
            if (msgResult == MessageBoxResult.Cancel)
            {
                return;
            }
            try
            {
                // Speaker Config feature
                AggregatedSpeakerConfigFeature speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
                if (speakerConfigFeature != null)
                {
                    speakerConfigFeature.Restore();
                }

                // Speaker Eq feature
                AggregatedSpeakerEqFeature speakerEqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerEqFeature(device);
                if (speakerEqFeature != null)
                {
                    speakerEqFeature.Restore();
                }

                // Speaker Calibration feature
                AggregatedFeature speakerCalibrationFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.Render);
                if (speakerCalibrationFeature != null)
                {
                    // Writes the same fixed delay value and a level of 0.0 to indices 0 through 7.
                    for (int i = 0; i < 8; i++)
                    {
                        speakerCalibrationFeature.SetValue(0.002057069f, "CalibrationDelayEffectParameterId", i);
                        speakerCalibrationFeature.SetValue(0.0f, "CalibrationLevelEffectParameterId", i);
                    }
                }

                // SpeakerEq preset
                IPresetService speakerEqPresetService = null;
                speakerEqPresetService = PresetServicePool.Instance.GetPresetService(device, "SpeakerEq");
                if (speakerEqPresetService != null)
                {
                    EqPresetService eqService = speakerEqPresetService as EqPresetService;
                    // Only an EqPresetService is reverted. Any other implementation is left
                    // unchanged.
                    if (eqService != null)
                    {
                        eqService.RevertAllFactoryPresets();
                    }
                }

                // ProfileManager 
                ProfileManager profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
                // Unlike the feature steps there is no null check, so a missing manager throws and
                // lands in the catch.
                profileManager.Restore();

                // Run at windows start   
                UserManager.Instance.UserSettingsIO.Reset();

                // Scout
                if (DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId", EDataFlow.Render) != null)
                {
                    // Broadcasting starts only when the device exposes the scout feature on the
                    // render flow.
                    ScoutRadarClient.Instance.StartBroadCasting();
                }

                // Windows start
                Utility.RunAtSystemStartUp(true);
                // Fired after the settings reset and autorun change, so listeners read the final
                // state.
                SimpleEventDispatcher.Fire(SimpleEventType.RunAtSystemStartUpSetToDefaultEvent, "RunAtSystemStartUpSetToDefault");

                string restoreCompleted = Utility.GetResourceString("resRestoreCompleted", "Restore completed.");
                Utility.ShowMessageBox(restoreCompleted, "Sound Blaster Connect", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Error occurred when restoring to default, exception is {0}", ex));
                string restoreFail = Utility.GetResourceString("resRestoreFailed", "Restore failed. Please try again.");
                Utility.ShowMessageBox(restoreFail, "Sound Blaster Connect", MessageBoxButton.OK);
            }
        }
    }
}

/*
 * Wraps one audio endpoint for the mixer page. It lists the endpoint's supported formats as
 * display names, and lets the user pick a format or make the endpoint the default for the console
 * or communications role. The DeviceEndpoint setter attaches the format and default-endpoint
 * handlers, and OnDestroy detaches them. InitAudioQualities fills the format list, names and
 * current selection after an endpoint is set. The selected format index and role index are kept in
 * step with the device through the change handlers.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class MixerEndpointViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DeviceEndpoint deviceEndpoint;
        public string EndpointName { get; set; }
        /// <summary>
        /// Index-aligned with AudioQualityNames, so a selected index picks the matching entry in
        /// both lists.
        /// </summary>
        public List<AudioFormat> audioFormats { get; set; }
        public ObservableCollection<string> AudioQualityNames { get; private set; }

        /// <summary>
        /// Holds -1 when the current format is not in audioFormats, since it is set from FindIndex.
        /// </summary>
        private int selectedAudioQuality;
        public bool IsDefaultEnabled { get; private set; }

        public DeviceEndpoint DeviceEndpoint
        {
            get { return deviceEndpoint; }
            set
            {
                // A null value is ignored, so once an endpoint is set it can be replaced but not
                // cleared through this setter.
                if (value != null)
                {
                    // reset old event handle before change
                    if (deviceEndpoint != null)
                    {
                        deviceEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
                        deviceEndpoint.DeviceEndpointDefaultEndpointChangedHandler -= OnDefaultEndpointChanged;
                    }

                    deviceEndpoint = value;
                    // Reads the endpoint's default state right away, so the role flags are correct
                    // before any default-change event arrives.
                    UpdateDefaultEnabled();

                    deviceEndpoint.DeviceEndpointFormatChangedHandler += OnAudioFormatChanged;
                    deviceEndpoint.DeviceEndpointDefaultEndpointChangedHandler += OnDefaultEndpointChanged;

                    Logger.Debug("RecordingEndpoint register DeviceEndpointDefaultEndpointChangedHandler");
                }
            }
        }

        public RelayCommand SetAsDefaultCommand { get; set; }

        public bool IsAvailable
        {
            get
            {
                if (deviceEndpoint != null)
                    return true;
                return false;
            }
        }

        public int SelectedAudioQuality
        {
            get { return selectedAudioQuality; }
            set
            {
                // Negative values are rejected. This lets the view clear its selection without
                // touching the device.
                if (value > -1 && selectedAudioQuality != value)
                {
                    selectedAudioQuality = value;
                    if (this.audioFormats.Count != 0)
                    {
                        // The index is used as given. For example, with three formats, a value of
                        // 2 applies audioFormats[2] to the endpoint.
                        AudioFormat audioFormat = this.audioFormats[selectedAudioQuality];

                        // change the audio quality of the endpoint
                        if (deviceEndpoint != null)
                        {
                            deviceEndpoint.SetAudioFormat(audioFormat);
                        }
                    }
                    RaisePropertyChanged(() => SelectedAudioQuality);
                }
            }
        }

        /// <summary>
        /// With no endpoint this is null. If the endpoint throws, the default format from Constants
        /// is returned instead.
        /// </summary>
        public AudioFormat SelectedAudioFormat
        {
            get
            {
                try
                {
                    return deviceEndpoint?.GetAudioFormat();
                }
                catch (Exception ex)
                {
                    Logger.Info(string.Format("deviceEndpoint.GetAudioFormat got exception, {0}", ex));
                    return Constants.DefaultAudioFormat;
                }
            }
        }

        public bool IsDefaultDevice { get; set; }

        public bool IsDefaultCommunicationDevice { get; set; }

        private int selectedDeviceRole;
        public int SelectedDeviceRole
        {
            get { return selectedDeviceRole; }
            set
            {
                if (selectedDeviceRole != value)
                {
                    // change the device role of the endpoint
                    if (deviceEndpoint != null)
                    {
                        // Only 0 (console) and 1 (communications) change the role. Any other value
                        // leaves selectedDeviceRole as it was but still raises the notification,
                        // so a bound control reads back the old value.
                        switch (value)
                        {
                            case 0:
                                deviceEndpoint.SetAsDefault(ERole.ERole_Console);
                                selectedDeviceRole = value;
                                break;

                            case 1:
                                deviceEndpoint.SetAsDefault(ERole.ERole_Communications);
                                selectedDeviceRole = value;
                                break;
                        }
                    }

                    RaisePropertyChanged(() => SelectedDeviceRole);
                }

            }
        }

        /// <summary>
        /// Starts with an empty name and an empty format list, so the SelectedAudioQuality setter
        /// can check Count before any endpoint is set.
        /// </summary>
        public MixerEndpointViewModel()
        {
            EndpointName = string.Empty;
            audioFormats = new List<AudioFormat>();

            SetAsDefaultCommand = new RelayCommand(SetAsDefault);
        }

        /// <summary>
        /// Call this after DeviceEndpoint is set. With no endpoint, or no supported formats, it
        /// returns early, and names, selection and EndpointName stay as they were.
        /// </summary>
        public void InitAudioQualities()
        {
            if (deviceEndpoint == null)
                return;

            this.audioFormats = deviceEndpoint.GetAllSupportedAudioFormats();

            if (this.audioFormats.Count == 0)
                return;

            this.GetAudioQualityNames();

            // this code can't be called in destructor due to GetAudioSubFormat might cause exception just after device disconnecting
            AudioFormat curAudioFormat = Constants.DefaultAudioFormat;
            try
            {
                curAudioFormat = deviceEndpoint.GetAudioFormat();
            }
            catch (Exception ex)
            {
                Logger.Info(string.Format("deviceEndpoint.GetAudioFormat got exception, {0}", ex));
            }
            // FindIndex gives -1 when the current format, or the fallback default, is not among
            // the supported ones.
            selectedAudioQuality = audioFormats.FindIndex(a => a.Equals(curAudioFormat));
            RaisePropertyChanged(() => SelectedAudioQuality);

            RaisePropertyChanged(() => AudioQualityNames);
            RaisePropertyChanged(() => IsAvailable);

            this.InitName();
        }

        public void GetAudioQualityNames()
        {
            List<string> names = new List<string>();
            foreach (AudioFormat af in audioFormats)
            {
                string returnName = string.Empty;

                // The DDLAC3SPDIF subformat gets a localized resource string, and every other
                // format gets a name built from its fields.
                if (af.SubFormat == SpeakerFormatConstants.DDLAC3SPDIF)
                {
                    returnName = Utility.GetLocalizedValue<string>("resDDL");
                }
                else
                {
                    returnName = Utility.GetAudioFormatName(af);
                }

                names.Add(returnName);
            }
            // A new collection replaces the old one, so the view needs the AudioQualityNames
            // notification raised by InitAudioQualities to pick it up.
            this.AudioQualityNames = new ObservableCollection<string>(names);
        }

        private void SetAsDefault(object obj)
        {
            if (deviceEndpoint != null)
            {
                // Calls the endpoint's parameterless SetAsDefault, unlike SelectedDeviceRole,
                // which passes a specific role.
                deviceEndpoint.SetAsDefault();
            }
        }

        private void InitName()
        {
            // Relies on deviceEndpoint being set. Its only caller, InitAudioQualities, has already
            // returned early if it is not.
            this.EndpointName = deviceEndpoint.DeviceEndpointFriendlyNameShort;
            RaisePropertyChanged(() => EndpointName);
        }

        private void OnAudioFormatChanged(AudioFormat newFormat)
        {
            // Only the index is updated, without going through the setter, so a format change
            // reported by the device is not applied to it again.
            selectedAudioQuality = audioFormats.FindIndex(a => a.Equals(newFormat));
            RaisePropertyChanged(() => SelectedAudioQuality);
        }

        private void OnDefaultEndpointChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
            UpdateDefaultEnabled();
        }

        private void UpdateDefaultEnabled()
        {
            // IsDefaultEnabled is false only when the endpoint is already the default for both the
            // console and communications roles.
            IsDefaultEnabled = !deviceEndpoint.IsDefault(ERole.ERole_Console) || !deviceEndpoint.IsDefault(ERole.ERole_Communications);
            RaisePropertyChanged(() => IsDefaultEnabled);

            IsDefaultDevice = deviceEndpoint.IsDefault(ERole.ERole_Console);
            RaisePropertyChanged(() => IsDefaultDevice);

            IsDefaultCommunicationDevice = deviceEndpoint.IsDefault(ERole.ERole_Communications);
            RaisePropertyChanged(() => IsDefaultCommunicationDevice);

            // The console role wins when both apply. For example, default for both roles gives 0,
            // communications only gives 1, and neither gives -1.
            if (!IsDefaultDevice && !IsDefaultCommunicationDevice)
            {
                selectedDeviceRole = -1;
            }
            else
            {
                selectedDeviceRole = IsDefaultDevice ? 0 : 1;
            }
            RaisePropertyChanged(() => SelectedDeviceRole);
        }

        /// <summary>
        /// Detaches the two handlers attached by the DeviceEndpoint setter so the endpoint stops
        /// calling into this view model.
        /// </summary>
        public void OnDestroy()
        {
            if (deviceEndpoint != null)
            {
                deviceEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
                deviceEndpoint.DeviceEndpointDefaultEndpointChangedHandler -= OnDefaultEndpointChanged;

                Logger.Debug("RecordingEndpoint Unregister DeviceEndpointDefaultEndpointChangedHandler");
            }
        }
    }
}

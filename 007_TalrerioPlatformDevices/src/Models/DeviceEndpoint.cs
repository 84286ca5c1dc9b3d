using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.CoreAudio.Structures;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.Apo;
using Talrerio.Platform.Devices.PropStore;
using VellaZa;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Device endpoint.
    /// </summary>
    public class DeviceEndpoint : IMMNotificationClient, VellaZa.ICallback, IDisposable, IDeviceEndpoint, IDeviceInformation
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Delegate of APO callback function
        /// </summary>
        /// <param name="key"></param>
        public delegate void APOObjectCallbackFunction(PropStoreDeviceRepositoryKey key);

        /// <summary>
        /// Delegate of Sound Core callback function
        /// </summary>
        /// <param name="key"></param>
        public delegate void SoundCoreObjectCallbackFunction(SoundCoreDeviceRepositoryKey key);

        /// <summary>
        /// Delegate of CDC callback function
        /// </summary>
        /// <param name="key"></param>
        public delegate void CDCCallbackFunction(IDeviceRepositoryKey key);

        /// <summary>
        /// Driver version.
        /// </summary>
        public string DriverVersion { get; set; } = "";

        /// <summary>
        /// A dictionary that holds repositories pointed to this device endpoint.
        /// </summary>
        private Dictionary<DeviceRepositoryType, IDeviceRepository> deviceRepositories = new Dictionary<DeviceRepositoryType, IDeviceRepository>();
        /// <summary>
        /// A dictionary that holds features associated with this device endpoint.
        /// </summary>
        private Dictionary<string, IFeature> featureStore = new Dictionary<string, IFeature>();
        /// <summary>
        /// A dictionary that records feature support states.
        /// </summary>
        private Dictionary<string, FeatureSupportState> featureSupportStates = new Dictionary<string, FeatureSupportState>();
        /// <summary>
        /// List that holds property notifiables.
        /// </summary>
        private List<IDevicePropertyNotifiable> propertyNotifiables = new List<IDevicePropertyNotifiable>();

        /// <summary>Supported channels.</summary>
        List<ushort> Channels = new List<ushort> { 2, 4, 6, 8 };

        /// <summary>Supported Bit Rates.</summary>
        List<ushort> BitRates = new List<ushort> { 8, 16, 24, 32 };

        /// <summary>Supported Sampling rates.</summary>
        List<uint> SamplingRates = new List<uint> { 16000, 32000, 44100, 48000, 88200, 96000, 176400, 192000, 352800, 384000 };

        public bool IsSupported { get; set; } = false;
        public bool IsTalrerioHardware { get; set; } = false;

        /// <summary>Audio endpoint ID</summary>
        public string DeviceEndpointId { get; set; }
        /// <summary>Friendly name</summary>
        public string DeviceEndpointFriendlyName { get; set; }
        public string DeviceEndpointFriendlyNameShort { get; set; }
        public string AdapterFriendlyName { get; set; }
        /// <summary>Device name</summary>
        public string DeviceEndpointName { get; set; }
        /// <summary>Data flow direction</summary>
        public EDataFlow DataFlow { get; set; }
        /// <summary>Device state</summary>
        public uint DeviceState { get; set; }
        public DeviceEndpointHardwareInfo HardwareInfo { get; set; }
        public DeviceEndpointApoInfo APOInfo { get; set; }
        public string ProductCodeName { get; set; }
        public DeviceEndpointType DeviceEndpointType { get; set; }
        public EndpointFormFactor EndpointFormFactor { get; set; } = EndpointFormFactor.Unknown;
        public bool IsHeadphoneOnly { get; set; } = false;

        /// <summary>
        /// List of supported audio formats
        /// </summary>
        List<AudioFormat> SupportedAudioFormats;

        internal IMMDevice MMDevice { get; set; }

        public DeviceEndpoint()
        {
        }

        public DeviceEndpoint(IMMDevice mmDevice)
        {
            MMDevice = mmDevice;
        }
        /// <summary>The default feature repository</summary>
        internal IDeviceRepository DefaultDeviceRepository { get; set; }

        /// <summary>Device endpoint event. For example: property changed</summary>
        public event DeviceEndpointEventDelegate DeviceEndpointEventHandler;
        /// <summary>Device Format changed event.</summary>
        public event DeviceEndpointFormatChangedDelegate DeviceEndpointFormatChangedHandler;
        /// <summary>Default endpoint changed event.</summary>
        public event DeviceEndpointDefaultEndpointChangedDelegate DeviceEndpointDefaultEndpointChangedHandler;

        /// <summary>Get a list of device repositories available to this device endpoint.</summary>
        /// <returns>List&lt;PropertyStore.DeviceRepository&gt;</returns>
        public List<IDeviceRepository> GetDeviceRepositories()
        {
            return deviceRepositories.Values.ToList();
        }

        /// <summary>Add a device repository.</summary>
        /// <param name="type">Device repository type</param>
        /// <param name="repository">Device repository</param>
        internal void AddDeviceRepository(DeviceRepositoryType type, IDeviceRepository repository)
        {
            deviceRepositories[type] = repository;
        }

        /// <summary>Remove a device repository.</summary>
        /// <param name="type"></param>
        internal void RemoveDeviceRepository(DeviceRepositoryType type)
        {
            deviceRepositories.Remove(type);
        }

        /// <summary>Get device repository.</summary>
        /// <param name="type">The type of device repository.</param>
        /// <returns>Device repository base on device repository type.</returns>
        internal IDeviceRepository GetDeviceRepository(DeviceRepositoryType type)
        {
            if (!deviceRepositories.ContainsKey(type))
            {
                return null;
            }

            return deviceRepositories[type];
        }

        /// <summary>
        /// Add a feature to device endpoint
        /// </summary>
        /// <param name="featureId">Id of the feature</param>
        /// <param name="feature">Feature object</param>
        public void AddFeature(string featureId, IFeature feature)
        {
            if (feature == null)
            {
                return;
            }

            // Adding under an existing ID replaces the feature and marks it Supported again,
            // overriding an earlier SetFeatureSupported.
            featureStore[featureId] = feature;

            // Update feature Supported state in featureSupportStates
            featureSupportStates[featureId] = FeatureSupportState.Supported;
        }

        /// <summary>
        /// Add feature to device endpoint with default featureId.
        /// </summary>
        /// <param name="feature"></param>
        public void AddFeature(IFeature feature)
        {
            if (feature == null)
            {
                return;
            }

            AddFeature(feature.FeatureId, feature);
        }

        /// <summary>
        /// Get feature base on feature Id.
        /// </summary>
        /// <param name="featureId">Feature Id.</param>
        /// <returns>IFeature instance.</returns>
        public virtual IFeature GetFeature(string featureId)
        {
            if (featureStore == null || !featureStore.ContainsKey(featureId))
            {
                return null;
            }

            return featureStore[featureId];
        }

        /// <summary>
        /// Check whether feature is supported given the feature Id.
        /// </summary>
        /// <param name="featureId">Feature Id.</param>
        /// <returns>True if supported, false if not supported.</returns>
        public FeatureSupportState IsFeatureSupported(string featureId)
        {
            if (featureId == null)
            {
                throw new ArgumentNullException();
            }

            if (featureSupportStates.ContainsKey(featureId))
            {
                return featureSupportStates[featureId];
            }

            // IDs that were never added or set report Undetermined, not unsupported.
            return FeatureSupportState.Undetermined;
        }

        /// <summary>
        /// Set feature to support or unsupported.
        /// </summary>
        /// <param name="featureId"></param>
        /// <param name="supportState"></param>
        public void SetFeatureSupported(string featureId, FeatureSupportState supportState)
        {
            featureSupportStates[featureId] = supportState;
        }

        /// <summary>
        /// IMMNotificationClient::OnDeviceStateChanged
        /// </summary>
        /// <seealso cref="Talrerio.Platform.CoreAudio.Interfaces.IMMNotificationClient.OnDeviceStateChanged(string, uint)" />
        public void OnDeviceStateChanged(string deviceId, uint newState)
        {
            // DeviceEndpointId must be non-null, or this Equals call throws for every
            // notification; other endpoints' notifications are ignored.
            if (this.DeviceEndpointId.Equals(deviceId))
            {
                this.DeviceState = newState;
                this.DeviceEndpointEventHandler?.Invoke(new DeviceEndpointEvent(this));
            }
        }

        /// <summary>Device Added</summary>
        /// <param name="deviceId"></param>
        public void OnDeviceAdded(string deviceId)
        {
        }

        /// <summary>Device Removed</summary>
        /// <param name="deviceId"></param>
        public void OnDeviceRemoved(string deviceId)
        {
        }

        /// <summary>
        /// IMMNotificationClient::OnDefaultDeviceChanged Callback for OnDefaultDeviceChanged event
        /// </summary>
        /// <seealso cref="Talrerio.Platform.CoreAudio.Interfaces.IMMNotificationClient.OnDefaultDeviceChanged(EDataFlow, ERole, string)" />
        public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
            // Notes:
            // 1. ERole.eMutiMedia will be triggered when select different device manually
            // 2. ERole.eConsole will be also triggered when connect BD or DAC X4/X3 to PC
            if (!string.IsNullOrEmpty(defaultDeviceId))
            {
                if (null != DeviceEndpointDefaultEndpointChangedHandler)
                {
                    // The invocation list is read only to log the handler count.
                    var invokeList = DeviceEndpointDefaultEndpointChangedHandler.GetInvocationList();
                    Logger.Debug(string.Format("DeviceEndpointDefaultEndpointChangedHandler count is {0}", invokeList.Length));
                }
                DeviceEndpointDefaultEndpointChangedHandler?.Invoke(dataFlow, deviceRole, defaultDeviceId);
            }
        }

        /// <summary>
        /// IMMNotificationClient::OnPropertyValueChanged Callback for OnPropertyValueChanged event.
        /// For dynamic audio format change triggers and etc.
        /// </summary>
        /// <seealso cref="Talrerio.Platform.CoreAudio.Interfaces.IMMNotificationClient.OnPropertyValueChanged(System.String, PROPERTYKEY)" />
        public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertyKey)
        {
            // Only changes to this endpoint are forwarded; the format event and the listener
            // notification both run inside the try, so a throwing handler stops the listeners from
            // being notified.
            if (!this.DeviceEndpointId.Equals(deviceId))
            {
                return;
            }
            try
            {
                // Format changed event
                if (PropStoreHelper.IsEqual(propertyKey, PropStoreHelper.DeviceFormatPropKey))
                {
                    if (null != DeviceEndpointFormatChangedHandler) {
                        var invokeList = DeviceEndpointFormatChangedHandler.GetInvocationList();
                        Logger.Debug(string.Format("DeviceEndpointFormatChangedHandler count is {0}", invokeList.Length));
                    }
                    DeviceEndpointFormatChangedHandler?.Invoke(GetAudioFormat());
                    Logger.Debug("Endpoint Format changed");
                }

                // Every property change on this endpoint, including the format change, is passed
                // on to the registered notifiables.
                PropStoreDeviceRepositoryKey repoKey = new PropStoreDeviceRepositoryKey(propertyKey);
                NotifyListeners(repoKey);
            }
            catch (Exception ex)
            {
                Logger.Info(string.Format("DeviceEndpointFormatChangedHandler?.Invoke(GetAudioFormat()) got exception, {0}", ex));
            }

        }

        /// <summary>Register a notifiable to listen for property changed.</summary>
        /// <param name="propertyNotifiable">Property notifiable.</param>
        public void RegisterDevicePropertyNotifiable(IDevicePropertyNotifiable propertyNotifiable)
        {
            if (!propertyNotifiables.Contains(propertyNotifiable))
            {
                propertyNotifiables.Add(propertyNotifiable);
            }
        }

        /// <summary>Unregister a notifiable.</summary>
        /// <param name="propertyNotifiable"></param>
        public void UnregisterDevicePropertyNotifiable(IDevicePropertyNotifiable propertyNotifiable)
        {
            propertyNotifiables.Remove(propertyNotifiable);
        }

        /// <summary>
        /// Check whether a device endpoint is equal to an object.
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        /// <returns>True if equal, false if not.</returns>
        public override bool Equals(object obj)
        {
            DeviceEndpoint deviceEndpoint = obj as DeviceEndpoint;

            if (deviceEndpoint == null)
            {
                return false;
            }

            // Identity is by endpoint ID only; this throws if this endpoint's ID is null while the
            // other's is not, and GetHashCode uses the same ID.
            return this.DeviceEndpointId.Equals(deviceEndpoint.DeviceEndpointId);
        }

        /// <summary>
        /// Get Hashcode
        /// </summary>
        /// <returns>Hashcode.</returns>
        public override int GetHashCode()
        {
            if (this.DeviceEndpointId != null)
            {
                return this.DeviceEndpointId.GetHashCode();
            }
            return base.GetHashCode();
        }

        /// <summary>
        /// Generate a user-friendly description of this device endpoint.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("friendly name is {0}, APOInfoHWIdentifier is {1}, ", this.DeviceEndpointFriendlyName, this.APOInfo?.ApoInfoHwIdentifier) +
                String.Format("endpoint Id is {0}, data flow is {1}, hardware info is {2}, ", this.DeviceEndpointId, this.DataFlow, this.HardwareInfo) +
                String.Format("driver version is {0}, is talrerio hardware? {1}", this.DriverVersion, this.IsTalrerioHardware);
        }

        /// <summary>
        /// Sync properties with fromDeviceEndpoint
        /// </summary>
        /// <param name="fromDeviceEndpoint">From device endpoint</param>
        public void SyncDualEndpoint( DeviceEndpoint fromDeviceEndpoint) 
        {
            this.APOInfo = fromDeviceEndpoint.APOInfo;
            this.DeviceEndpointType =fromDeviceEndpoint.DeviceEndpointType;
            // The repositories are shared by reference, not copied, so both endpoints then read
            // and write the same stores; types absent on the source are left as they are.
            this.DefaultDeviceRepository = fromDeviceEndpoint.DefaultDeviceRepository;
            IDeviceRepository deviceRepo = fromDeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            if (deviceRepo != null)
            {
                AddDeviceRepository(DeviceRepositoryType.PropertyStore, deviceRepo);
            }
            deviceRepo = fromDeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            if (deviceRepo != null)
            {
                AddDeviceRepository(DeviceRepositoryType.SoundCore, deviceRepo);
            }
        }

        /// <summary>
        /// Notify main program about event delegates
        /// </summary>
        /// <param name="key">A PropertyStore key that indicates changes.</param>
        private void NotifyListeners(IDeviceRepositoryKey key)
        {
            // The list is enumerated directly, so a notifiable that registers or unregisters
            // during its callback makes the foreach throw.
            foreach (var notify in propertyNotifiables)
            {
                if (notify.IsInterested(key))
                {
                    if (notify.IsListening())
                    {
                        notify.OnPropertyValueChanged(key);
                    }
                }
            }
        }

        /// <summary>
        /// Sound Core event callback.
        /// </summary>
        /// <param name="eventInfo">Information related to the event.</param>
        public void EventCallback(_stEventInfo eventInfo)
        {
            // The callback is marshalled to the DeviceContext dispatcher, so listeners always run
            // on that thread and never on the Sound Core callback thread.
            SoundCoreDeviceRepositoryKey repoKey = new SoundCoreDeviceRepositoryKey(eventInfo.eventData.callbackParam.featureId, eventInfo.eventData.callbackParam.paramId);
            // Chain callback function to DevicePropertyNotifier.OnDevicePropertyChanged
            DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SoundCoreObjectCallbackFunction(NotifyListeners), repoKey);
        }

        /// <summary>
        /// CDC event callback
        /// </summary>
        /// <param name="key">A key that is related to the event.</param>
        public void OnCDCEvent(IDeviceRepositoryKey key)
        {
            // Same as EventCallback, listeners are run later on the dispatcher thread, not inline.
            DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new CDCCallbackFunction(NotifyListeners), key);
        }

        /// <summary>
        /// Release unmanaged resources. MMDevice is from os library.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            if (MMDevice != null)
            {
                // Released only when it is a runtime callable wrapper; after Dispose, MMDevice
                // still holds the released reference, so it must not be used again.
                if (Marshal.IsComObject(MMDevice))
                {
                    Marshal.ReleaseComObject(MMDevice);
                }
            }
            // Dispose also disposes DefaultDeviceRepository, which SyncDualEndpoint may share with
            // another endpoint.
            DefaultDeviceRepository?.Dispose();
        }

        /// <summary>IDispose</summary>
        public void Dispose()
        {
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Restore device endpoint to default.
        /// </summary>
        /// <param name="fromDeviceEndpoint">Restore from.</param>
        public virtual void RestoreDefault(DeviceEndpoint fromDeviceEndpoint)
        {
            IDeviceRepository repo = fromDeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            if (repo != null)
            {
                (repo as SoundCoreRepository).RestoreDefault();
            }
        }

        /// <summary>
        /// Set DeviceEndpoint as default device for eConsole, eMultimedia and eCommunications roles
        /// </summary>
        public void SetAsDefault()
        {
            // Applies the same endpoint to all three roles, one call each; a throw in one call
            // leaves the later roles unchanged.
            SetAsDefault(ERole.eConsole);
            SetAsDefault(ERole.eMultimedia);
            SetAsDefault(ERole.eCommunications);
        }
        /// <summary>
        /// Set DeviceEndpoint as default role device
        /// </summary>
        public void SetAsDefault(ERole role)
        {
            PolicyConfigPropertyStore.Instance().SetDefaultEndpoint(DeviceEndpointId, (uint)role);
        }

        /// <summary>
        /// Check if current device endpoint is default for all eConsole, eMultimedia and eCommunications roles
        /// </summary>
        /// <returns>true if it is default, false if not</returns>
        public bool IsDefault()
        {
            // Needs GetDefaultEndpoint to return non-null for every role, or this throws; the
            // single-role overload uses a null-safe lookup instead.
            return (this.DeviceEndpointId == DeviceManager.Instance.GetDefaultEndpoint(DataFlow, ERole.eConsole).DeviceEndpointId)
                && (this.DeviceEndpointId == DeviceManager.Instance.GetDefaultEndpoint(DataFlow, ERole.eMultimedia).DeviceEndpointId)
                && (this.DeviceEndpointId == DeviceManager.Instance.GetDefaultEndpoint(DataFlow, ERole.eCommunications).DeviceEndpointId);
        }

        /// <summary>
        /// Check if current device endpoint is default for rhe special DataFlow and ERole
        /// </summary>
        /// <returns>true if it is default, false if not</returns>
        public bool IsDefault(ERole role)
        {
            return this.DeviceEndpointId == DeviceManager.Instance.GetActualDefaultEndpoint(DataFlow, role)?.DeviceEndpointId;
        }

        public bool IsDefaultEndpoint(ERole role = ERole.eConsole) => IsDefault(role);

        /// <summary>The endpoint identifies itself.</summary>
        public IDeviceInformation DeviceInformation => this;

        /// <summary>
        /// Clear the cached supported audio formats and examine the endpoint again
        /// </summary>
        /// <returns>List of AudioFormat</returns>
        public List<AudioFormat> RefreshSupportedAudioFormats()
        {
            // Dropping the cache makes the next call probe the device again.
            SupportedAudioFormats = null;
            return GetAllSupportedAudioFormats();
        }

        /// <summary>
        /// Get a list of ALL supported AudioFormat
        /// </summary>
        /// <returns>List of AudioFormat</returns>
        public List<AudioFormat> GetAllSupportedAudioFormats()
        {
            if (SupportedAudioFormats == null)
            {
                SupportedAudioFormats = new List<AudioFormat>();

                // Activate einterface and get IAudioClient interface
                object einterface;
                // Activate is called on MMDevice with no null check, so this method requires
                // MMDevice to be set; the cache is created empty before the call, so a throw here
                // leaves an empty list cached until RefreshSupportedAudioFormats is called.
                MMDevice.Activate(typeof(IAudioClient).GUID, 0, IntPtr.Zero, out einterface);
                IAudioClient audioClient = einterface as IAudioClient;

                // If the endpoint gives no IAudioClient, the empty list stays cached and later
                // calls return it without probing again.
                if (null != audioClient)
                {
                    // Probes every combination: 4 channel counts by 4 bit depths by 10 sampling
                    // rates gives 160 base checks, plus extra checks for 6 channels and for 24
                    // bit.
                    foreach (ushort channel in Channels)
                    {
                        foreach (ushort bitRate in BitRates)
                        {
                            foreach (uint samplingRate in SamplingRates)
                            {
                                // First check WAVEFORMATEXTENSIBLE.dwChannelMask = 3
                                AudioFormat audioFormat = new AudioFormat(channel, bitRate, bitRate, samplingRate, Guid.Empty);
                                WAVEFORMATEXTENSIBLE waveFormat = SpeakerFormatConstants.CreateWaveFormat(audioFormat);
                                if (this.IsFormatSupported(audioClient, ref waveFormat))
                                {
                                    SupportedAudioFormats.Add(audioFormat);
                                }

                                // Then check WAVEFORMATEXTENSIBLE.dwChannelMask = 1551
                                // Reason:
                                //   Certain applications, such as Photoshop, games, KMplayer, etc. 
                                //   they use build-in functions and always use the bit mask(dwChannelMask) as 0x60F)(1551)
                                //   but the driver is using 0x3F(SpeakerMask5to1), causing those cases to be undetermined output device.
                                if (channel == 6)
                                {
                                    // A format accepted both with the default mask and with 1551
                                    // is added twice, so the list can hold duplicate AudioFormat
                                    // entries.
                                    waveFormat.dwChannelMask = 1551;
                                    if (this.IsFormatSupported(audioClient, ref waveFormat))
                                    {
                                        SupportedAudioFormats.Add(audioFormat);
                                    }
                                }

                                // For 24bit output match device EndPoint key is 32bit
                                if (bitRate == 24)
                                {
                                    // 24 valid bits are also probed in a 32 bit container; the
                                    // 24-in-24 format from the first check and this 24-in-32
                                    // format can both be listed.
                                    audioFormat = new AudioFormat(channel, 32, bitRate, samplingRate, Guid.Empty);
                                    waveFormat = SpeakerFormatConstants.CreateWaveFormat(audioFormat);
                                    if (this.IsFormatSupported(audioClient, ref waveFormat))
                                    {
                                        SupportedAudioFormats.Add(audioFormat);
                                    }
                                }
                            }
                        }
                    }

                    // DDLAC3_SPDIF
                    if ((DeviceEndpointName.Contains("X3") || DeviceEndpointName.Contains("X4")))
                    {
                        // The compressed SPDIF format is probed only for render endpoints whose
                        // name contains "X3" or "X4" and whose form factor is SPDIF;
                        // DeviceEndpointName must be non-null here.
                        if (EndpointFormFactor.Equals(EndpointFormFactor.SPDIF) && DataFlow.Equals(EDataFlow.eRender))
                        {
                            AudioFormat audioFormat = new AudioFormat(channel: 2, validBitRate: 16, bitRate: 16, samplingRate: 48000, subFormat: SpeakerFormatConstants.DDLAC3SPDIF);
                            WAVEFORMATEXTENSIBLE wavFormat = SpeakerFormatConstants.CreateWaveFormat(audioFormat);
                            // SubFormat is set on the wave format again after it is built, so the
                            // probe always carries the DDLAC3SPDIF subformat whatever
                            // CreateWaveFormat fills in.
                            wavFormat.SubFormat = SpeakerFormatConstants.DDLAC3SPDIF;
                            if (IsFormatSupported(audioClient, ref wavFormat))
                            {
                                SupportedAudioFormats.Add(audioFormat);
                            }
                        }
                    }
                }
            }

            return SupportedAudioFormats;
        }
        
        /// <summary>
        /// Get a list of supported AudioFormat of current AudioClient
        /// Unlike GetAllSupportedAudioFormats, which examines the device endpoint and report all supported AudioFormat by Talrerio driver,
        /// GetSupportedAudioFormats method will examine session AudioClient and report the supported AudioFormats. The difference can be
        /// significant if user choose 5.1 endpoint to render music while play music at 7.1.
        /// </summary>
        /// <returns>List of AudioFormat</returns>
        public List<AudioFormat> GetSupportedAudioFormats()
        {
            AudioFormat currentFormat = GetAudioFormat();
            // Filters the cached full list to the channel count of the current default format; if
            // GetAudioFormat failed, the channel is 0 and the result is empty.
            return GetAllSupportedAudioFormats().FindAll(f => f.Channel == currentFormat.Channel);
        }

        /// <summary>
        /// Set default audio foramt to the endpoint. This will change endpoint properties and is permanent.
        /// The change will not become effective until audio client is setup.
        /// </summary>
        /// <param name="audioFormat">Audio format to set.</param>
        /// <returns>0 if succeed, -1 if fail.</returns>
        public int SetAudioFormat(AudioFormat audioFormat)
        {
            try
            {
                return PolicyConfigPropertyStore.Instance().SetFormat(
                    this.DeviceEndpointId,
                    audioFormat.Channel,
                    Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerFormatConstants.GetSpeakerMask(audioFormat.Channel),
                    audioFormat.BitRate,
                    audioFormat.ValidBitRate,
                    audioFormat.SamplingRate,
                    audioFormat.SubFormat);
            }
            catch (Exception ex)
            {
                Logger.Info(String.Format("SetAudioFormat got exception, {0}", ex));
                // The exception path returns -1, the value the summary gives for failure.
                return -1;
            }
        }

        /// <summary>
        /// Get default audio format of the endpoint
        /// </summary>
        /// <returns>Current endpoint audio format set in properties</returns>
        public AudioFormat GetAudioFormat()
        {
            // These stay zero if GetFormat throws, so the caller then gets an all-zero format and
            // no exception.
            ushort channel = 0;
            ushort validBitRate = 0;
            ushort bitRate = 0;
            uint samplingRate = 0;
            Guid subFormat = new Guid();

            try
            {
                PolicyConfigPropertyStore.Instance().GetFormat(this.DeviceEndpointId, out channel, out validBitRate, out bitRate, out samplingRate, out subFormat);
            }
            catch (Exception ex)
            {
                Logger.Info(String.Format("GetAudioFormat got exception, {0}", ex));
            }
            return new AudioFormat(channel, bitRate, validBitRate, samplingRate, subFormat);
        }

        /// <summary>
        /// Set CDC as device default feature repository.
        /// To ensure this endpoint is CDC supported, use this method after checking create PropertyStore.DeviceRepository2Cdc.
        /// </summary>
        /// <param name="repository">Device repository to set as device default.</param>
        public void SetCDCAsDeviceDefaultRepository(IDeviceRepository repository)
        {
            DefaultDeviceRepository = repository;
            DeviceEndpointType = DeviceEndpointType.CDC;
        }

        /// <summary>
        /// Reset all state variables.
        /// </summary>
        public void ResetFeatureSupportState()
        {
            // A new dictionary replaces the cleared one, so any reference taken earlier keeps
            // pointing at the old, now empty, dictionary.
            featureSupportStates?.Clear();
            featureSupportStates = new Dictionary<string, FeatureSupportState>();
        }

        /// <summary>
        /// Check if an audioFormat is supported by this endpoint.
        /// </summary>
        /// <param name="audioClient">Audio client to use.</param>
        /// <param name="format">Audio format.</param>
        /// <returns></returns>
        bool IsFormatSupported(IAudioClient audioClient, ref WAVEFORMATEXTENSIBLE format)
        {
            // The struct is copied into unmanaged memory because IsFormatSupported takes a
            // pointer; the finally block frees it on every path, including the early return.
            IntPtr pFormat = Marshal.AllocHGlobal(Marshal.SizeOf(format));

            try
            {
                // Copy WAVEFORMATEXTENSIBLE struct into allocated pFormat
                Marshal.StructureToPtr(format, pFormat, false);

                IntPtr unused;
                // The probe uses exclusive mode, so a format counts as supported only if the
                // device can take it directly.
                int hr = audioClient.IsFormatSupported(AUDCLNT_SHAREMODE.AUDCLNT_SHAREMODE_EXCLUSIVE, pFormat, out unused);
                return MMDeviceUtils.IsSuccess(hr);
            }
            catch (Exception ex)
            {
                // Any exception is reported as unsupported, so one failed probe drops that format
                // and the scan goes on.
                Console.WriteLine("Exception occurred when check format support in audio client, exception is {0}", ex);
            }
            finally
            {
                Marshal.FreeHGlobal(pFormat);
            }

            return false;
        }
    }
}

/*
 * Exposes a CDC device's features as repository keys. Reads and writes go through CDCRepositoryKey
 * objects handed out by the internal CDCRepositoryKeyFactory, and every key is bound to the one
 * CDCConnection passed in. The repository puts the factory's callback fields on that connection
 * and listens to its device event. It turns each callback into keys and re-raises them through
 * CDCRepositoryEvent, while a resume notification refreshes every feature instead.
 * CDCFeatureChecker builds a per-device feature list from a static table plus live probes over the
 * connection. Init must run after construction for CDCGameVoice and the factory's game and voice
 * indices to be set.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    /// <summary>
    /// Serves async and sync reads and writes over one CDC connection, and answers feature queries
    /// by delegating to the injected checker.
    /// </summary>
    public class CDCDeviceRepository : IDeviceRepositoryAsync, IFeatureChecker
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared with every key: each get and set passes this connection down to the key's get or
        /// set half.
        /// </summary>
        private CDCConnection CDCConnection = null;
        /// <summary>
        /// Created per repository, so the keys it hands out and the callback field table it
        /// publishes belong to this repository alone.
        /// </summary>
        internal CDCRepositoryKeyFactory DeviceRepositoryKeyFactory = new CDCRepositoryKeyFactory();
        private IFeatureChecker FeatureChecker;
        /// <summary>
        /// Raised with a key when a device callback names that feature, for each key during a
        /// refresh, and after writes whose set half asks for an immediate response; with no
        /// handlers attached nothing is raised.
        /// </summary>
        public CDCRepositoryEvent CDCRepositoryEvent;
        /// <summary>
        /// Stays null until Init finds both server controls on the device.
        /// </summary>
        public CDCGameVoice CDCGameVoice { get; private set; }
        /// <summary>
        /// Used only to address PolicyConfigPropertyStore for the speaker methods; the CDC
        /// connection plays no part there.
        /// </summary>
        private string deviceEndpointId;

        public CDCDeviceRepository(CDCConnection cdcConnection, string deviceEndpointId, IFeatureChecker featureChecker)
        {
            this.deviceEndpointId = deviceEndpointId;
            this.CDCConnection = cdcConnection;
            // Assigns the factory's callback field table to the connection, replacing whatever
            // value the connection held before.
            CDCConnection.CallbackFields = DeviceRepositoryKeyFactory.CallbackFields;
            FeatureChecker = featureChecker;
            // Callbacks can arrive as soon as the constructor returns, even before Init has run.
            cdcConnection.OnCDCDeviceEvent += OnCDCDeviceEvent;
        }

        public void Init()
        {
            // The factory only receives the game and voice indices when the device reports both
            // server controls; otherwise nothing changes and CDCGameVoice stays null.
            if (InitializeGameChat())
            {
                DeviceRepositoryKeyFactory.InitializeGameVoiceIndices(CDCGameVoice.GameIndex, CDCGameVoice.VoiceIndex);
            }
        }

        /// <summary>
        /// Handles the two payload kinds the connection raises; any other argument type is ignored.
        /// </summary>
        private void OnCDCDeviceEvent(Object args)
        {
            if (args is CallbackArgs callbackArgs)
            {
                // The factory maps the message and id to zero or more feature names; a null list
                // and null or empty names are skipped.
                List<string> features = DeviceRepositoryKeyFactory.GetCallbackFeatures(callbackArgs.Msg, callbackArgs.Id);
                if (features != null)
                {
                    foreach (string name in features)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            IDeviceRepositoryKey key = GetKey(name, DeviceEndpointType.CDC, DeviceRepositoryKeyType.Feature);

                            // Graphic EQ band callbacks carry the band in the callback id, offset
                            // by 11. Id 11 becomes band key 0 and id 14 becomes band key 3.
                            // Indexed keys of the same type compare equal by index, so listeners
                            // can match this key to their own band key.
                            if (name == "GraphicEqBandLevelEffectParameterId")
                            {
                                uint idx = callbackArgs.Id.GetValueOrDefault();
                                key = key.GenerateIndexedKey((int)idx - 11);
                            }

                            // Only keys that can hold a callback value receive the reported state;
                            // CDCRepositoryKey converts it to its value type and stores the
                            // default when conversion fails.
                            if (key is IDeviceRepositoryKeyWithEvent eventKey)
                            {
                                eventKey.CallbackValue = callbackArgs.State;
                            }

                            this.CDCRepositoryEvent?.Invoke(key);
                        }
                    }
                }
            }
            else if (args is CTCDCLibrary.CTCDCNOTIFYPROCMSG)
            {
                CTCDCLibrary.CTCDCNOTIFYPROCMSG msg = (CTCDCLibrary.CTCDCNOTIFYPROCMSG)args;
                // Only the resume power message triggers a refresh; other notify messages are
                // dropped.
                if (msg == CTCDCLibrary.CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_SystemPowerBroadcast_Resume)
                {
                    RefreshAllFeatures();

                }
            }
        }

        /// <summary>
        /// Walks every feature id the factory knows and raises the event once per key it can build,
        /// so listeners re-read their state; ids with no key are skipped.
        /// </summary>
        public void RefreshAllFeatures()
        {
            foreach (string featureName in DeviceRepositoryKeyFactory.GetAllFeatureIds())
            {
                IDeviceRepositoryKey key = DeviceRepositoryKeyFactory.GetKey(featureName,
                    DeviceEndpointType.CDC, DeviceRepositoryKeyType.Feature);
                if (key != null)
                {
                    // For these three features the read below is started but its task is not
                    // awaited, so the event that follows is raised without waiting for the read to
                    // finish.
                    if(featureName == "MultiplexOutputParameterId" || featureName == "DeviceEQParameterId" || featureName == "StereoDirectParameterId" )
                    {
                        /* just get the value so that CDCDevice will update the state */
                        GetValue<uint>(key, DeviceRepositoryLocation.Talrerio);
                    }

                    // fire event to cause feature state to sync with CX
                    this.CDCRepositoryEvent?.Invoke(key);
                }
            }
        }

        public void Dispose()
        {
            //nothing to do
        }

        /// <summary>
        /// Thin pass-through to the factory, with CDC endpoint and feature key type as defaults.
        /// </summary>
        public IDeviceRepositoryKey GetKey(string featureId,
            DeviceEndpointType deviceEndpointType = DeviceEndpointType.CDC,
            DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            return DeviceRepositoryKeyFactory.GetKey(featureId, deviceEndpointType, deviceRepoKeyType);
        }


        /// <summary>
        /// Accepts only a key whose get and set types are both T. Any other key, including a
        /// CDCRepositoryKey over a different type, throws ArgumentException. The location argument
        /// is not used. The read also stores the result in the key's CallbackValue.
        /// </summary>
        public async Task<T> GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            if (key is CDCRepositoryKey<T, T> cdcKey)
            {
                T returnValue = await cdcKey.GetValueAsync(CDCConnection);
                return returnValue;
            }

            throw new ArgumentException("Key not a CDCRepositoryKey: " + key);
        }

        /// <summary>
        /// Uses the same key type rule as GetValue. The event is raised only after the write
        /// completes, and only when the key's set half has FireImmediateResponse set.
        /// </summary>
        public async Task SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            if (key is CDCRepositoryKey<T, T> cdcKey)
            {
                await cdcKey.SetValueAsync(CDCConnection, val);
                if (cdcKey.SetKey.FireImmediateResponse)
                {
                    this.CDCRepositoryEvent?.Invoke(key);
                }
            }
            else
            {
                throw new ArgumentException("Key not a CDCRepositoryKey: " + key);
            }
        }
        /// <summary>
        /// Reports every key as present, whatever the key or location.
        /// </summary>
        public bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio)
        {
            return true;
        }

        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            return FeatureChecker.IsSupported(featureId, ep);
        }

        /// <summary>
        /// The speaker methods bypass the CDC connection and read or write the property store entry
        /// for this repository's endpoint id.
        /// </summary>
        public void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask)
        {
            PropStore.PolicyConfigPropertyStore.Instance().SetFullRangeSpeakerMask(deviceEndpointId, fullRangeSpeakerMask);
        }

        public uint GetSpeakerConfig()
        {
            uint speakerConfig = 0;
            PropStore.PolicyConfigPropertyStore.Instance().GetSpeakerConfig(deviceEndpointId, out speakerConfig);
            return speakerConfig;
        }

        public void SetSpeakerConfig(uint speakerConfig)
        {
            PropStore.PolicyConfigPropertyStore.Instance().SetSpeakerConfig(deviceEndpointId, speakerConfig);
        }

        /// <summary>
        /// Works only for keys over arrays of T in both directions; any other key yields an empty
        /// list, not an error. Each element becomes an entry holding its array position, so {a, b}
        /// gives (0, a) and (1, b). The read runs synchronously.
        /// </summary>
        public List<EnumerableData<T>> EnumerateList<T>(IDeviceRepositoryKey key)
        {
            List <EnumerableData<T>> values = new List<EnumerableData<T>>();
            if (key is CDCRepositoryKey<T[], T[]> cdcKey)
            {
                var returnValueArray = cdcKey.GetValue(CDCConnection);
                for (uint i = 0; i < returnValueArray.Length; i++)
                {
                    EnumerableData<T> data = new EnumerableData<T>();
                    data.Index = i;
                    data.Data = returnValueArray[i];
                    values.Add(data);
                }
            }
            return values;
        }

        /// <summary>
        /// Asks the device for its audio control list and looks for the server master and server
        /// volume controls, with 0xFF meaning not found. Returns true and sets CDCGameVoice only
        /// when both are present.
        /// </summary>
        public bool InitializeGameChat()
        {
            var supportedControls = CDCConnection.RawGetValue<ushort[], byte, RawResAudioControlInformationGet>(new RawCmd5A<byte>(CDCRawCommand.GetAudioControlInformation, 0));
            int serverAvailableMasterVolumeControlIndex = 0xFF;
            int serverAvailableVolumeCControlIndex = 0xFF;
            for (int i = 0; i < supportedControls.Length; i++)
            {
                // Only the low six bits of an entry identify the control, so an entry of 0x47
                // matches identifier 0x07. When several entries match, the last index wins.
                if ((supportedControls[i] & 0x3F) == (byte)RawAudioControlIdentifier.ServMasterDevice)
                {
                    serverAvailableMasterVolumeControlIndex = i;
                }
                if ((supportedControls[i] & 0x3F) == (byte)RawAudioControlIdentifier.ServVolumeComponent)
                {
                    serverAvailableVolumeCControlIndex = i;
                }
            }

            if (serverAvailableMasterVolumeControlIndex != 0xFF && serverAvailableVolumeCControlIndex != 0xFF)
            {
                byte[] indices = new byte[] { (byte)serverAvailableMasterVolumeControlIndex, (byte)serverAvailableVolumeCControlIndex };
                // Both indices are sent in this order, and the range kept is the element picked
                // from the response by RawAudioControlIndex.ServMasterDeviceIndex.
                var levelRanges = CDCConnection.RawGetValue<AudioLevelRange[], RawCmdAudioLevelRangesGet, RawResAudioLevelRangesGet>(new RawCmd5A<RawCmdAudioLevelRangesGet>(CDCRawCommand.GetAudioLevelRanges, new RawCmdAudioLevelRangesGet(indices)));
                CDCGameVoice = new CDCGameVoice(
                    (byte)serverAvailableMasterVolumeControlIndex,
                    (byte)serverAvailableVolumeCControlIndex,
                    levelRanges[(int)RawAudioControlIndex.ServMasterDeviceIndex]);
                return true;
            }
            return false;
        }

        // Explicitly implement IDeviceRepository GetValue and SetValue so we don't have to create wrapper interface
        // for IDeviceRepositoryAsync, using this interface everywhere, becomes visible at compile time if not conform to IDeviceRepositoryAsync
        T IDeviceRepository.GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location)
        {
            // Same key type rule as the async GetValue, but the key's read runs synchronously.
            if (key is CDCRepositoryKey<T, T> cdcKey)
            {
                return cdcKey.GetValue(CDCConnection);
            }

            throw new ArgumentException("Key not a CDCRepositoryKey: " + key);
        }
        void IDeviceRepository.SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location)
        {
            // Same key type rule as the async SetValue; the event is raised after the synchronous
            // write, and only when FireImmediateResponse is set.
            if (key is CDCRepositoryKey<T, T> cdcKey)
            {
                cdcKey.SetValue(CDCConnection, val);
                if (cdcKey.SetKey.FireImmediateResponse)
                {
                    this.CDCRepositoryEvent?.Invoke(key);
                }
            }
            else
            {
                throw new ArgumentException("Key not a CDCRepositoryKey: " + key);
            }
        }
    }

    /// <summary>
    /// Decides feature support for one device: a fixed baseline from the device id, extended by
    /// probing the device once at construction.
    /// </summary>
    public class CDCFeatureChecker : IFeatureChecker
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the baseline copied from the static table plus anything the probes added.
        /// </summary>
        protected List<string> supportedDeviceFeatures;

        public CDCFeatureChecker(DeviceId deviceId, CDCConnection cdcConn)
        {
            if(featureMap.ContainsKey(deviceId))
            {
                // Copies the table entry, so features the probes add never change the shared
                // static lists.
                supportedDeviceFeatures = new List<string>(featureMap[deviceId]);
            }
            else
            {
                supportedDeviceFeatures = new List<string>();
            }
            // Probing runs inside the constructor, so a checker holds its full list once it is
            // built. Probe exceptions other than NotSupportedException escape the constructor.
            QueryDeviceFeatures(cdcConn);
        }

        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            // Returns false for any id not in the list, and also when the list is null.
            return (supportedDeviceFeatures != null) ? supportedDeviceFeatures.Contains(featureId) : false;
        }

        /// <summary>
        /// Static baseline of feature ids per device id; devices missing from it start with an
        /// empty list and depend on probes alone.
        /// </summary>
        static Dictionary<DeviceId, List<string>> featureMap = new Dictionary<DeviceId, List<string>>
        {
            {new DeviceId(1054, 12888), new List<string>()
                { "GraphicEqFeatureId", "LightingFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId", "DeviceStatusFeatureId"}},

            {new DeviceId(1054, 12898), new List<string>()
                {"GraphicEqFeatureId", "LightingFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId"}},

            {new DeviceId(1054, 12905), new List<string>()
                {"GraphicEqFeatureId", "LightingFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId"}},

            {new DeviceId(1054, 15888), new List<string>()
                {"GraphicEqFeatureId", "LightingFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId", "DeviceStatusFeatureId"}},

            {new DeviceId(1054, 12883), new List<string>()
                {"GraphicEqFeatureId", "LightingFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId", "DeviceStatusFeatureId"}},

            {new DeviceId(1054, 24583), new List<string>()
                {"GraphicEqFeatureId", "FirmwareFeatureId", "SpeakerConfigFeatureId" }},

            {new DeviceId(1054, 12900), new List<string>()
                {"GraphicEqFeatureId", "FirmwareFeatureId", "StereoDirectFeatureId", "HeadphoneGainFeatureId", "HeadphoneGainSaveFeatureId",
                    "DACFilterEnumerableFeatureId", "HeadphoneOutputFeatureId", "AudioPromptFeatureId"}},

            {new DeviceId(1054, 12903), new List<string>()
                {"GraphicEqFeatureId", "FirmwareFeatureId", "HeadphoneOutputFeatureId", "AudioPromptFeatureId"}},

            {new DeviceId(1054, 12904), new List<string>()
                {"GraphicEqFeatureId", "FirmwareFeatureId", "HeadphoneOutputFeatureId", "AudioPromptFeatureId", "StereoDirectFeatureId"}},

            {new DeviceId(1054, 12920), new List<string>()
                {"GraphicEqFeatureId", "FirmwareFeatureId", "StereoDirectFeatureId", "HeadphoneGainFeatureId", "HeadphoneGainSaveFeatureId",
                    "DACFilterEnumerableFeatureId", "HeadphoneOutputFeatureId", "AudioPromptFeatureId"}},
        };

        /// <summary>
        /// Each probe sends one raw request and treats NotSupportedException as feature absent,
        /// logging it at info level. The first four probes are skipped when the baseline already
        /// lists their feature, while UAC2 and MusicCall are always probed.
        /// </summary>
        private void QueryDeviceFeatures(CDCConnection cdcConn)
        {
            // SuperXFiFeatureId
            if (!supportedDeviceFeatures.Contains("SuperXFiFeatureId"))
            {
                try
                {
                    // A reply without exception marks the feature supported; the headphone
                    // compensation flag then comes from byte 5 of the reply being nonzero.
                    byte[] respSXFiCap = cdcConn.RawGetValue<byte[], byte, RawResSXFiCapabilitiesGet>(new RawCmd5A<byte>(CDCRawCommand.SuperXFi, 0));
                    supportedDeviceFeatures.Add("SuperXFiFeatureId");
                    // SuperXFiHPCompFeatureId
                    if (respSXFiCap[5] != 0)
                        supportedDeviceFeatures.Add("SuperXFiHPCompFeatureId");
                }
                catch (NotSupportedException)
                {
                    Logger.Info("SXFi not supported");
                }
            }

            // DeviceEQFeatureId
            if (!supportedDeviceFeatures.Contains("DeviceEQFeatureId"))
            {
                try
                {
                    // Only a result greater than zero adds the feature; zero is treated like no
                    // support.
                    uint ret = cdcConn.RawGetValue<uint, RawCmdMalcolmProfileTypeGet, RawResMalcolmProfileTypeGet>(new RawCmd5A<RawCmdMalcolmProfileTypeGet>(CDCRawCommand.MalcolmProfileInformation, new RawCmdMalcolmProfileTypeGet(1, MalcolmProfileType.Device, 0)));
                    if (ret > 0)
                        supportedDeviceFeatures.Add("DeviceEQFeatureId");
                }
                catch (NotSupportedException)
                {
                    Logger.Info("DeviceEQ not supported");
                }
            }

            // GameVoiceFeatureId
            if (!supportedDeviceFeatures.Contains("GameVoiceFeatureId"))
            {
                try
                {
                    // Uses the same low-six-bit scan as InitializeGameChat; keep the two in step
                    // so IsSupported agrees with what Init finds.
                    var supportedControls = cdcConn.RawGetValue<ushort[], byte, RawResAudioControlInformationGet>(new RawCmd5A<byte>(CDCRawCommand.GetAudioControlInformation, 0));
                    int serverAvailableMasterVolumeControlIndex = 0xFF;
                    int serverAvailableVolumeCControlIndex = 0xFF;
                    for (int i = 0; i < supportedControls.Length; i++)
                    {
                        if ((supportedControls[i] & 0x3F) == (byte)RawAudioControlIdentifier.ServMasterDevice)
                        {
                            serverAvailableMasterVolumeControlIndex = i;
                        }

                        if ((supportedControls[i] & 0x3F) == (byte)RawAudioControlIdentifier.ServVolumeComponent)
                        {
                            serverAvailableVolumeCControlIndex = i;
                        }
                    }

                    if (serverAvailableMasterVolumeControlIndex != 0xFF && serverAvailableVolumeCControlIndex != 0xFF)
                    {
                        supportedDeviceFeatures.Add("GameVoiceFeatureId");
                    }
                }
                catch (NotSupportedException)
                {
                    Logger.Info("GameChat not supported");
                }
            }

            // MultiplexOutputFeatureId
            if (!supportedDeviceFeatures.Contains("MultiplexOutputFeatureId"))
            {
                try
                {
                    // The reply content is unused; getting a reply without an exception is enough.
                    uint[] _resp = cdcConn.RawGetValue<uint[], byte, RawResSpkrOutputTargetSupport>(new RawCmd5A<byte>(CDCRawCommand.SpeakerOutputTargetSelectionControl, 2));
                    supportedDeviceFeatures.Add("MultiplexOutputFeatureId");
                }
                catch (NotSupportedException)
                {
                    Logger.Info("OutputTarget not supported");
                }
            }

            // UAC2 mode
            try
            {
                uint ret = cdcConn.RawGetValue<uint, byte, RawResFeatureControlSupport>(new RawCmd5A<byte>(CDCRawCommand.FeatureControl, 2));
                //Bit 26 == feature bit for UAC mode
                if (0x04000000 == (0x04000000 & ret))
                    supportedDeviceFeatures.Add("UAC2FeatureId");
            }
            catch (NotSupportedException)
            {
                Logger.Info("UAC2FeatureId not supported");
            }

            // MusicCallFeatureId
            try
            {
                // Both mode ids must appear among the reported modes; either one alone is logged
                // as unsupported.
                DeviceMode[] modes = cdcConn.RawGetValue<DeviceMode[], byte, RawResDeviceModeSupport>(new RawCmd5A<byte>(CDCRawCommand.DeviceModeControl, 2));
                bool musicMode = false;
                bool callMode = false;
                foreach (var mode in modes)
                {
                    if (mode.ModeId == 0x0C)
                        musicMode = true;
                    if (mode.ModeId == 0x10)
                        callMode = true;
                }
                if (musicMode && callMode) // Both modes found
                {
                    supportedDeviceFeatures.Add("MusicCallFeatureId");
                }
                else
                {
                    Logger.Info("MusicCallFeatureId not supported");
                }
            }
            catch (NotSupportedException)
            {
                Logger.Info("MusicCallFeatureId not supported");
            }
        }
    }

    /// <summary>
    /// Pairs an optional getter of G with an optional setter of S. The repository only accepts
    /// instances where G and S are the same type. The key also keeps the last value that was read,
    /// written or reported by a callback.
    /// </summary>
    public class CDCRepositoryKey<G, S> : IDeviceRepositoryKeyWithEvent
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ICDCGetKey<G> GetKey;
        public ICDCSetKey<S> SetKey;

        private G _callbackValue;
        public int Index { get; private set; }
        public bool HasIndex { get; private set; }

        /// <summary>
        /// Two indexed keys of the same G and S are equal when their indices match, even if they
        /// are different objects; any other comparison falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CDCRepositoryKey<G, S> cdcKey && HasIndex == true && cdcKey.HasIndex == true)
            {
                return Index == cdcKey.Index;
            }
            return base.Equals(obj);
        }

        public object CallbackValue
        {
            get
            {
                return _callbackValue;
            }
            set
            {
                try
                {
                    // Converts through Convert.ChangeType, so an int 5 reported for a uint key is
                    // stored as 5u. A value that cannot convert, such as a null for a value type,
                    // is logged at debug level and replaced by default(G).
                    _callbackValue = (G)Convert.ChangeType(value, typeof(G));
                }
                catch (Exception e)
                {
                    Logger.Debug("Cast of callback value failed", e);
                    _callbackValue = default(G);
                }
            }
        }

        public CDCRepositoryKey(ICDCGetKey<G> getKey, ICDCSetKey<S> setKey)
        {
            GetKey = getKey;
            SetKey = setKey;
        }

        public CDCRepositoryKey(ICDCGetKey<G> getKey) : this(getKey, null)
        {
        }

        public CDCRepositoryKey(ICDCSetKey<S> setKey) : this(null, setKey)
        {
        }

        /// <summary>
        /// Calls GenerateIndexedKey on both halves, so it needs a key that has both a getter and a
        /// setter; the copy is marked indexed and takes its equality from the index.
        /// </summary>
        public IDeviceRepositoryKey GenerateIndexedKey(int index)
        {
            return new CDCRepositoryKey<G, S>(GetKey.GenerateIndexedKey(index), SetKey.GenerateIndexedKey(index)) { Index = index, HasIndex = true };
        }

        public G GetValue(CDCConnection cdcConnection)
        {
            // Without a get half the key reads as default(G) and its stored callback value is
            // reset to that default.
            if (GetKey != null)
            {
                G _v = GetKey.GetValue(cdcConnection);
                CallbackValue = _v;
                return _v;
            }
            CallbackValue = default(G);
            return default(G);
        }

        public async Task<G> GetValueAsync(CDCConnection cdcConnection)
        {
            if (GetKey != null)
            {
                G _v = await GetKey.GetValueAsync(cdcConnection);
                CallbackValue = _v;
                return _v;
            }
            CallbackValue = default(G);
            return default(G);
        }

        /// <summary>
        /// The value is stored as the callback value before the write, even when there is no set
        /// half to write it.
        /// </summary>
        public void SetValue(CDCConnection cdcConnection, S value)
        {
            CallbackValue = value;
            SetKey?.SetValue(cdcConnection, value);
        }

        public async Task SetValueAsync(CDCConnection cdcConnection, S value)
        {
            CallbackValue = value;
            await SetKey?.SetValueAsync(cdcConnection, value);
        }
    }
}

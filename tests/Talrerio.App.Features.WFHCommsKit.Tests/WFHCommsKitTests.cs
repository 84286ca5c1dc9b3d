/*
 * Tests the WFHCommsKit feature in three groups. LibraryTests check the CTNC and CTVADMon wrappers
 * against recording or P/Invoke implementations of their library interfaces.
 * VADMonAggregationTests swap a FakeVADMon into the shared CTVADMon.Instance. They read the
 * notification callback and per-endpoint ids it captures, then call that callback to drive
 * VADMonAggregationViewModel.VADMonState. FeatureGroupTests build a headset whose capture endpoint
 * is joined to a SoundCoreStandIn engine and a profile manager. They call RunQueuedCallbacks
 * before each check, because engine and mixer changes arrive as work queued on the current
 * thread's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Threading;
using Talrerio.App.Features.WFHCommsKit.Library;
using Talrerio.App.Features.WFHCommsKit.ViewModels;
using Talrerio.App.UI.Framework.Enums;
using Talrerio.App.UI.Framework.Services;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using VellaZa;
using VellaZa.SoundCore;
using Xunit;
using MalLgcy;
using MonStatus = Talrerio.App.Features.WFHCommsKit.Library.CTVADMonLibrary.CTVADMonStatus;

// CTVADMon is one instance per process, so these tests do not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrerio.App.Features.WFHCommsKit.Tests
{
    /// <summary>
    /// Exercises the wrappers directly, without any view model in between.
    /// </summary>
    public class LibraryTests
    {
        // Passes each call to the real wrapper (so to the native stand-in) and notes it.
        class RecordingNC : ICTNCLibrary
        {
            private readonly CTNCLibrary inner = new CTNCLibrary();
            /// <summary>
            /// Opened holds "capture|render" pairs in call order. Closed holds each close's return
            /// code in call order.
            /// </summary>
            public readonly List<string> Opened = new List<string>();
            public readonly List<uint> Closed = new List<uint>();
            public IntPtr Open(string c, string r) { Opened.Add(c + "|" + r); return inner.Open(c, r); }
            public uint Close(IntPtr h) { var e = inner.Close(h); Closed.Add(e); return e; }
        }

        // The wrapper's own P/Invoke declarations, used behind its library check (a file without
        // the maker's signature never passes it).
        class NativeVADMon : ICTVADMonLibrary
        {
            /// <summary>
            /// Gives back the handle only when fnCTVADMonOpen returns 0, and IntPtr.Zero otherwise,
            /// which is also what a refused wrapper Open returns.
            /// </summary>
            public IntPtr Open(string c, string r, bool m) { var h = IntPtr.Zero; return CTVADMonLibrary.fnCTVADMonOpen(c, r, m, ref h, 0) == 0 ? h : IntPtr.Zero; }
            public uint Close(IntPtr h) => CTVADMonLibrary.fnCTVADMonClose(h, 0);
            public uint RegisterNotification(IntPtr h, CTVADMonLibrary.PFNCTVADMONNOTIFYPROC p, int id) => CTVADMonLibrary.fnCTVADMonRegisterNotificationCallback(h, p, id, 0);
            public uint UnregisterNotification(IntPtr h) => CTVADMonLibrary.fnCTVADMonUnregisterNotificationCallback(h, 0);
            public VADStatus GetStatus(IntPtr h)
            {
                // The status comes back as a uint and is cast to MonStatus. The float output is
                // discarded.
                CTVADMonLibrary.fnCTVADMonGetStatus(h, out bool running, out uint status, out float _, 0);
                return new VADStatus { IsRunning = running, Status = (MonStatus)status };
            }
        }

        /// <summary>
        /// Shows how Start and Stop pair endpoints and how many sessions each closes.
        /// </summary>
        [Fact]
        public void NoiseCleanPairsEveryCaptureWithEveryRenderAndStopClosesEachSessionOnce()
        {
            var library = new RecordingNC();
            var nc = new CTNC { CTNCLibrary = library };

            // The repeated "c1" is opened once. The recorded pairs hold only three entries, so
            // duplicate captures are collapsed.
            nc.Start(new List<string> { "c1", "c2", "c1" }, new List<string> { "r1" });
            // No render is passed here, yet "c3|r1" is opened. So r1 from the earlier Start is
            // kept and paired with each later capture.
            nc.Start(new List<string> { "c3" }, new List<string>());
            Assert.Equal(new[] { "c1|r1", "c2|r1", "c3|r1" }, library.Opened);

            // Stopping "c1" closes one session. Stopping "r1" then closes the other two, c2|r1 and
            // c3|r1, for three closes in total.
            nc.Stop(new List<string> { "c1" }, new List<string>());
            nc.Stop(new List<string>(), new List<string> { "r1" });
            // The stand-in refuses a handle closed before, so all-zero means each closed once.
            Assert.Equal(new uint[] { 0, 0, 0 }, library.Closed);
        }

        [Fact]
        public void VADMonKeepsOneMonitorPerEndpointAndReadsItsStatus()
        {
            // The cast exposes the settable CTVADMonLibrary. The original is kept so finally can
            // put it back on this process-wide instance.
            var mon = (CTVADMon)CTVADMon.Instance;
            var saved = mon.CTVADMonLibrary;
            mon.CTVADMonLibrary = new NativeVADMon();
            try
            {
                // Before any OpenSlave there is no monitor for "mic", and the status reads
                // Unknown.
                Assert.Equal(MonStatus.Unknown, mon.GetVADStatus("mic").Status);
                mon.OpenSlave("mic");
                // A second open for the same endpoint. A single CloseSlave below returns the
                // status to Unknown, so no second monitor was kept.
                mon.OpenSlave("mic");
                var status = mon.GetVADStatus("mic");
                Assert.False(status.IsRunning);
                // A freshly opened monitor reports not running, with Mute.
                Assert.Equal(MonStatus.Mute, status.Status);
                mon.CloseSlave("mic", null);
                Assert.Equal(MonStatus.Unknown, mon.GetVADStatus("mic").Status);
            }
            finally
            {
                // Runs even when an assertion fails, so no monitor stays open in the shared
                // instance for the next test.
                mon.CloseAllSlaves();
                mon.CTVADMonLibrary = saved;
            }
        }

        [Fact]
        public void VADMonWrapperRefusesALibraryThatFailsItsCheck()
        {
            // A new CTVADMonLibrary is used as is. Even with a non-zero handle of 1, its Open
            // yields IntPtr.Zero, Close yields ERROR_INVALID_PARAMETER and GetStatus yields
            // Unknown.
            var library = new CTVADMonLibrary();
            Assert.Equal(IntPtr.Zero, library.Open("mic", null, false));
            Assert.Equal(CTError.ERROR_INVALID_PARAMETER, library.Close(new IntPtr(1)));
            Assert.Equal(MonStatus.Unknown, library.GetStatus(new IntPtr(1)).Status);
        }
    }

    /// <summary>
    /// Checks how monitor notifications and each endpoint's mixer state combine into a single
    /// VADMonState.
    /// </summary>
    public class VADMonAggregationTests
    {
        class FakeVADMon : ICTVADMonLibrary
        {
            /// <summary>
            /// Returned for every handle. It defaults to not running with an Unknown status.
            /// </summary>
            public VADStatus Status = new VADStatus { IsRunning = false, Status = MonStatus.Unknown };
            public readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
            /// <summary>
            /// The last callback registered. Tests invoke it to report a monitor's status.
            /// </summary>
            public CTVADMonLibrary.PFNCTVADMONNOTIFYPROC Notify;
            private readonly List<string> handles = new List<string>();
            /// <summary>
            /// Handles are 1-based positions in the handles list. For example, opening "live" then
            /// "muted" gives handles 1 and 2, and registering on handle 2 stores its id under
            /// "muted".
            /// </summary>
            public IntPtr Open(string c, string r, bool m) { handles.Add(c); return new IntPtr(handles.Count); }
            public uint Close(IntPtr h) => 0;
            /// <summary>
            /// Ids maps endpoint id to callback id; a later registration for the same endpoint
            /// overwrites the entry. Tests look the id up to pass as Notify's last argument.
            /// </summary>
            public uint RegisterNotification(IntPtr h, CTVADMonLibrary.PFNCTVADMONNOTIFYPROC p, int id) { Notify = p; Ids[handles[(int)h - 1]] = id; return 0; }
            public uint UnregisterNotification(IntPtr h) => 0;
            public VADStatus GetStatus(IntPtr h) => Status;
        }

        // A value written is kept under its key path; On is read where nothing was written.
        class Switch : IRegistryUtil
        {
            public bool On;
            private readonly Dictionary<string, bool> written = new Dictionary<string, bool>();
            /// <summary>
            /// The key is path and key joined with a backslash, and appId is ignored. A written
            /// value wins, and On is the fallback.
            /// </summary>
            public bool GetVADV2RegistryKey(string path, string key, string appId) => written.TryGetValue(path + "\\" + key, out var on) ? on : On;
            public void SetVADV2RegistryKey(string path, string key, bool value) => written[path + "\\" + key] = value;
        }

        /// <summary>
        /// Only the toggle members work: IsEnabledAsync reports Enabled and SetEnabledAsync stores
        /// it. The rest throw or return defaults.
        /// </summary>
        class Mixer : IToggleFeature, IFeature
        {
            /// <summary>
            /// Enabled true means the microphone is not muted; the "live" endpoint sets it true and
            /// the "muted" one false.
            /// </summary>
            public bool Enabled;
            public string FeatureId { get; set; } = "MixerFeatureId";
            public event FeatureToggledDelegate FeatureToggledHandler;
            public event DevicePropertyChangedEventDelegate DevicePropertyChangedEventHandler;
            public Task<bool> IsEnabledAsync(bool isDryRun = false) => Task.FromResult(Enabled);
            public Task SetEnabledAsync(bool enabled, bool isDryRun = false) { Enabled = enabled; return Task.CompletedTask; }
            public void Dispose() { }
            public DeviceEndpoint DeviceEndpoint { get; set; }
            public IDeviceRepository DeviceRepository { get; set; }
            public void Restore() => throw new NotSupportedException();
            public void OnPropertyValueChanged(IDeviceRepositoryKey key) => throw new NotSupportedException();
            public bool IsInterested(IDeviceRepositoryKey key) => false;
            public bool IsListening() => false;
            public void AddEffectParameter(IEffectParameter effectParameter) => throw new NotSupportedException();
            public IEffectParameter GetEffectParameter(string effectParameterId) => null;
            public T GetValue<T>(string effectId) => throw new NotSupportedException();
            public T GetValue<T>(string effectId, int index) => throw new NotSupportedException();
            public void SetValue<T>(T newValue, string effectId) => throw new NotSupportedException();
            public void SetValue<T>(T newValue, string effectId, int index) => throw new NotSupportedException();
        }

        /// <summary>
        /// Endpoint.GetFeature hands out Mixer only for "MixerFeatureId", and a null Mixer means no
        /// mixer feature.
        /// </summary>
        class Endpoint : IDeviceEndpoint, IDeviceInformation
        {
            public Mixer Mixer;
            /// <summary>
            /// When true, IsFeatureSupported reports "VoiceActivityDetectionV2FeatureId" as
            /// Supported. It is false by default.
            /// </summary>
            public bool HasVADV2;
            public string DeviceEndpointId { get; set; }
            /// <summary>
            /// The endpoint serves as its own device information, so names simply echo
            /// DeviceEndpointId.
            /// </summary>
            public IDeviceInformation DeviceInformation => this;
            public IFeature GetFeature(string featureId) => featureId == "MixerFeatureId" ? Mixer : null;
            public FeatureSupportState IsFeatureSupported(string featureId) =>
                featureId == "VoiceActivityDetectionV2FeatureId" && HasVADV2 ? FeatureSupportState.Supported : FeatureSupportState.NotSupported;
            public string DeviceEndpointName => DeviceEndpointId;
            public string DeviceEndpointFriendlyNameShort => DeviceEndpointId;
            /// <summary>
            /// Every such endpoint is a capture-side microphone.
            /// </summary>
            public EDataFlow DataFlow => EDataFlow.eCapture;
            public EndpointFormFactor EndpointFormFactor => EndpointFormFactor.Microphone;
            public bool IsDefaultEndpoint(ERole role = ERole.eConsole) => false;
            public void SetAsDefault() { }
            public void SetAsDefault(ERole role) { }
            public bool IsDefault() => false;
            public bool IsDefault(ERole role) => false;
            public List<AudioFormat> GetSupportedAudioFormats() => new List<AudioFormat>();
            public int SetAudioFormat(AudioFormat audioFormat) => 0;
            public AudioFormat GetAudioFormat() => null;
        }

        /// <summary>
        /// Endpoints is a mutable list, so a test can remove one and then call
        /// UpdateVADMonitoringAsync with the same Device.
        /// </summary>
        class Device : IDevice
        {
            public string DeviceName => "Headset";
            public List<Endpoint> Endpoints = new List<Endpoint>();
            public IEnumerable<IDeviceEndpoint> DeviceEndpoints => Endpoints;
            /// <summary>
            /// Adding or removing a handler does nothing, so no device events are raised.
            /// </summary>
            public event DeviceEventDelegate DeviceEventHandler { add { } remove { } }
        }

        /// <summary>
        /// Installs a new FakeVADMon on the shared instance and runs the test body. Afterwards it
        /// closes every monitor and restores the previous library, even if the body throws.
        /// </summary>
        private static async Task WithVADMon(Func<FakeVADMon, Task> test)
        {
            var mon = (CTVADMon)CTVADMon.Instance;
            var saved = mon.CTVADMonLibrary;
            var library = new FakeVADMon();
            mon.CTVADMonLibrary = library;
            try { await test(library); }
            finally { mon.CloseAllSlaves(); mon.CTVADMonLibrary = saved; }
        }

        [Fact]
        public Task StateFollowsMuteAndVoiceOfTheMonitoredMicrophones() => WithVADMon(async library =>
        {
            var live = new Endpoint { DeviceEndpointId = "live", Mixer = new Mixer { Enabled = true } };
            var muted = new Endpoint { DeviceEndpointId = "muted", Mixer = new Mixer { Enabled = false } };
            var builtIn = new Endpoint { DeviceEndpointId = "builtIn", HasVADV2 = true };
            var device = new Device { Endpoints = { live, muted, builtIn } };
            // With On true and nothing written, every VADV2 registry read returns true.
            var vm = new VADMonAggregationViewModel { registryUtil = new Switch { On = true } };

            // Opens monitors on "live" and "muted" only, which shows in the Ids keys.
            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            // Endpoints with their own voice detection are left out.
            Assert.Equal(new[] { "live", "muted" }, library.Ids.Keys.OrderBy(k => k));
            // With no notification received yet, the state is NotSupport.
            Assert.Equal(EVADMicMode.NotSupport, vm.VADMonState);

            // A running monitor reporting Unmute on an endpoint whose mixer is enabled gives
            // Speaking.
            library.Notify(true, (uint)MonStatus.Unmute, 0.5f, library.Ids["live"]);
            Assert.Equal(EVADMicMode.Speaking, vm.VADMonState);

            device.Endpoints.Remove(live);
            // After "live" is dropped, only "muted" remains monitored. Its mixer is disabled, so
            // the state turns to Mute.
            await vm.UpdateVADMonitoringAsync(new List<IDevice> { device });
            Assert.Equal(EVADMicMode.Mute, vm.VADMonState);
            await vm.StopVADMonitoring();
        });

        [Fact]
        public Task AnUnmutedMicWhoseDetectorHearsNoVoiceIsSilent() => WithVADMon(async library =>
        {
            var device = new Device { Endpoints = { new Endpoint { DeviceEndpointId = "mic", Mixer = new Mixer { Enabled = true } } } };
            var vm = new VADMonAggregationViewModel { registryUtil = new Switch { On = true } };
            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            // The detector reports Mute while the mixer is enabled, which gives Silence. The same
            // mixer with an Unmute report gives Speaking in the test above.
            library.Notify(true, (uint)MonStatus.Mute, 0f, library.Ids["mic"]);
            Assert.Equal(EVADMicMode.Silence, vm.VADMonState);
            await vm.StopVADMonitoring();
        });

        [Fact]
        public Task StartingAgainWithTheSameDevicesKeepsMonitoring() => WithVADMon(async library =>
        {
            var device = new Device { Endpoints = { new Endpoint { DeviceEndpointId = "mic", Mixer = new Mixer { Enabled = true } } } };
            var vm = new VADMonAggregationViewModel { registryUtil = new Switch { On = true } };
            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            // As a registry change while monitoring is on starts it again with the same devices.
            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            // Ids["mic"] holds the id of the latest registration, and Notify is the latest
            // callback. Speaking shows that the second Start left working monitoring in place.
            library.Notify(true, (uint)MonStatus.Unmute, 0.5f, library.Ids["mic"]);
            Assert.Equal(EVADMicMode.Speaking, vm.VADMonState);
            await vm.StopVADMonitoring();
        });

        [Fact]
        public Task MuteOfAnEndpointReachesTheMonitorThroughItsMixerFeature() => WithVADMon(async library =>
        {
            // A fresh Guid in the id keeps this endpoint apart from entries other tests leave in
            // the shared MixerLinePool.
            var mic = new DeviceEndpoint { DeviceEndpointId = "{0.0.1.00000000}.{" + Guid.NewGuid() + "}", DataFlow = EDataFlow.eCapture };
            var legacyMixer = new MalLgcyStandIn();
            // The line backed by legacyMixer is registered before enrichment, so the mute set on
            // legacyMixer below flows through this line.
            MixerLinePool.Instance.AddMixerLine(mic.DeviceEndpointId, new MixerLine(mic.DeviceEndpointId) { MalLgcyLibrary = legacyMixer });
            // As endpoint discovery enriches each endpoint; this one has no sound engine.
            DeviceEndpointFeatureEnricher.Instance.Enrich(new FeatureEnrichTarget(mic, null));
            // Uses the real Device model, grouped by DefaultDeviceEndpointGrouper.
            var device = new Talrerio.Platform.Devices.Models.Device(new List<DeviceEndpoint> { mic }, new DefaultDeviceEndpointGrouper());
            var vm = new VADMonAggregationViewModel { registryUtil = new Switch { On = true } };
            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            Assert.Equal(EVADMicMode.NotSupport, vm.VADMonState);
            // The value voice activity detection V2 reads: enabled while not muted.
            object enabled = null;
            ((IToggleFeature)mic.GetFeature("MixerFeatureId")).FeatureToggledHandler += e => enabled = ((IPropertyChangedEvent)e).GetValue();

            // Engine and mixer callbacks go through DeviceContext's dispatcher. Pointing it at
            // this thread lets RunQueuedCallbacks execute them.
            DeviceContext.Instance.Dispatcher = Dispatcher.CurrentDispatcher;
            var context = Guid.Empty;
            legacyMixer.SetMute(mic.DeviceEndpointId, true, ref context);
            // Only after the queued work runs do both the VAD state (Mute) and the captured value
            // (false) change.
            FeatureGroupTests.RunQueuedCallbacks();
            Assert.Equal(EVADMicMode.Mute, vm.VADMonState);
            Assert.Equal(false, enabled);
            await vm.StopVADMonitoring();
        });

        [Fact]
        public void EnrichingAMicLeavesItsMixerLineToTheBottomBarWhichFollowsItsMute()
        {
            // A fresh id, so the pool holds no line for this endpoint from another test.
            var mic = new DeviceEndpoint { DeviceEndpointId = "{0.0.1.00000000}.{" + Guid.NewGuid() + "}", DataFlow = EDataFlow.eCapture };
            DeviceEndpointFeatureEnricher.Instance.Enrich(new FeatureEnrichTarget(mic, null));
            // Enrichment alone attaches a mixer feature to the capture endpoint.
            Assert.NotNull(mic.GetFeature("MixerFeatureId"));

            // As 019's BaseBottomBarViewModel.InitMic: only a line it creates gets its handler.
            var legacyMixer = new MalLgcyStandIn();
            var micLine = (MixerLine)MixerLinePool.Instance.GetMixerLine(mic.DeviceEndpointId);
            bool? micMute = null;
            // micMute is set only by the handler added in this branch. The final assertion
            // therefore fails unless enrichment left no line in the pool for this id.
            if (micLine == null)
            {
                micLine = new MixerLine(mic.DeviceEndpointId) { MalLgcyLibrary = legacyMixer };
                MixerLinePool.Instance.AddMixerLine(mic.DeviceEndpointId, micLine);
                // The handler's second argument is the mute flag.
                micLine.MixerChangedHandler += (volume, mute, channels, channelVolumes) => micMute = mute;
            }
            var context = Guid.Empty;
            legacyMixer.SetMute(mic.DeviceEndpointId, true, ref context);
            Assert.Equal(true, micMute);
        }

        [Fact]
        public Task NothingIsMonitoredWhileTheSwitchIsOff() => WithVADMon(async library =>
        {
            var device = new Device { Endpoints = { new Endpoint { DeviceEndpointId = "mic", Mixer = new Mixer { Enabled = true } } } };
            // Turned off on the voice activity V2 panel, where it was on before.
            var registry = new Switch { On = true };
            // The panel and vm share one Switch, so whatever the command writes overrides On for
            // vm's reads. The panel starts with monitoring set to false before the command runs.
            var panel = new VoiceActivityDetectionV2FeatureViewModel(device, null, null) { registryUtil = registry, IsEnableVADMonitoring = false };
            panel.SetIsEnableVADMonitoringCommand.Execute(null);
            var vm = new VADMonAggregationViewModel { registryUtil = registry };

            await vm.StartVADMonitoringAsync(new List<IDevice> { device });
            await vm.UpdateVADMonitoringAsync(new List<IDevice> { device });
            // No callback was registered by either Start or Update, so no endpoint was monitored.
            Assert.Empty(library.Ids);
        });
    }

    public class FeatureGroupTests
    {
        /// <summary>
        /// Every engine parameter these tests touch belongs to this feature, except in the voice
        /// activity test.
        /// </summary>
        private const _etFeature NoiseReduction = _etFeature.eFeature_Effects_VIP_NoiseReduction;

        class TempFolderLocator : IProductFolderLocator
        {
            /// <summary>
            /// Each locator gets its own random temp folder, so user profiles do not carry over
            /// between devices or runs.
            /// </summary>
            private readonly string root = Path.Combine(Path.GetTempPath(), "WFHCommsKitTests-" + Guid.NewGuid().ToString("N"));
            // The factory profile ships beside the tests, under Profiles/WFHEnvironmentSettings.
            public string GetProductsFolder() => AppDomain.CurrentDomain.BaseDirectory;
            public string GetProductFolder(string productName) => GetProductsFolder();
            public string GetUserProductsFolder() => root;
            public string GetUserProductFolder(string productName) => Path.Combine(root, productName);
        }

        /// <summary>
        /// Runs once, before the first test in this class.
        /// </summary>
        static FeatureGroupTests()
        {
            // Under Mono the user settings file lives below XDG_DATA_HOME; keep it in a temp folder.
            string root = Path.Combine(Path.GetTempPath(), "WFHCommsKitTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            // The real service starts the Core Audio device manager, which needs Windows.
            typeof(DeviceEndpointSelectionService).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, FormatterServices.GetUninitializedObject(typeof(DeviceEndpointSelectionService)));
        }

        /// <summary>
        /// Builds the engine key for context 1, the same context NewHeadset registers, with the
        /// feature and the parameter number in paramIdDummy.
        /// </summary>
        private static _stParam EngineParam(_etFeature feature, uint param)
        {
            var id = new _stParam { contextId = (_etContext)1, featureId = feature };
            id.paramId.paramIdDummy = (_etParam)param;
            return id;
        }

        /// <summary>
        /// Writes a value directly on the engine, as a change made outside the view models would.
        /// </summary>
        private static void SetOnEngine(SoundCoreStandIn engine, ATVIPNoiseReduction param, _etParamType type, _utParamValue value) =>
            engine.SetParamValue(EngineParam(NoiseReduction, (uint)param), new _stParamValue { paramType = type, paramVal = value });

        /// <summary>A headset whose microphone has the engine's features, enriched under their ids.</summary>
        private static Device NewHeadset(SoundCoreStandIn engine, Dictionary<_etFeature, string> features)
        {
            DeviceContext.Instance.Dispatcher = Dispatcher.CurrentDispatcher;
            // Registers the requested features under context 1 before the repository and the
            // enrichers query them.
            engine.AddContext((_etContext)1, features.Keys.ToArray());
            var headsetMic = new DeviceEndpoint { DeviceEndpointId = "{0.0.1.00000000}.{headset}", DataFlow = EDataFlow.eCapture };
            // The repository reads and writes context 1 and checks features against the same list.
            var repository = new SoundCoreRepository(engine, (_etContext)1, new SoundCoreFeatureChecker(features.Keys.ToList()));
            // As the sound-engine repository initializer joins the engine to the endpoint.
            typeof(DeviceEndpoint).GetMethod("AddDeviceRepository", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(headsetMic, new object[] { DeviceRepositoryType.SoundCore, repository });
            // Parameter-change events from the engine are delivered to headsetMic. Their handlers
            // queue work on the dispatcher set above.
            engine.RegisterEventCallback(SoundCoreStandIn.ParamChangedEvent, headsetMic);
            foreach (var id in features.Values)
                FeatureEnricherPool.Instance.Enrich(new FeatureEnrichTarget(headsetMic, repository), id);
            // A random DeviceName makes the profile manager pool create a fresh manager for this
            // headset in each test.
            var device = new Device(new List<DeviceEndpoint> { headsetMic }, new DefaultDeviceEndpointGrouper()) { DeviceName = "Headset" + Guid.NewGuid().ToString("N") };
            // Creates the manager with TempFolderLocator. Later GetProfileManager(device) calls in
            // the tests reuse it.
            ProfileManagerPool<WFHEnvironmentSettings>.Instance.GetProfileManager(device, null, new TempFolderLocator()).Wait();
            return device;
        }

        /// <summary>Runs what the engine's callback queued on this thread's dispatcher.</summary>
        internal static void RunQueuedCallbacks()
        {
            // The Background-priority item runs only after work already queued at that priority or
            // higher. It then clears Continue, which ends the nested frame PushFrame entered.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void GroupInitializesWithNoiseReductionAndShowsChangesMadeOnTheEngine()
        {
            var engine = new SoundCoreStandIn();
            // Enable starts false by default, Temp_Level starts at 0.5 and AutoEnable starts at 1.
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_Enable, new _stParamValue { paramType = _etParamType.eParamType_Bool });
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_Temp_Level,
                new _stParamValue { paramType = _etParamType.eParamType_Float, paramVal = new _utParamValue { floatVal = 0.5f } });
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_AutoEnable,
                new _stParamValue { paramType = _etParamType.eParamType_Bool, paramVal = new _utParamValue { boolVal = 1 } });
            var device = NewHeadset(engine, new Dictionary<_etFeature, string> { { NoiseReduction, "NoiseReductionFeatureId" } });

            var group = new WFHCommsKitFeatureGroupViewModel(device, "WFHCommsKitFeatureGroupId");
            var noiseReduction = new NoiseReductionCommsKitFeatureViewModel(device,
                DeviceEndpointSelectionService.Instance.GetFeature(device, "NoiseReductionFeatureId", EDataFlow.eCapture));
            group.AddSubFeature(noiseReduction);
            // Initialization reads the engine values: AutoAdjust is true, Value is 0.5 and the
            // analytics report auto.
            group.OnViewInitialized().Wait();
            Assert.True(noiseReduction.AutoAdjust.Value);
            Assert.Equal(0.5f, noiseReduction.Value);
            Assert.True(noiseReduction.GetAnalyticsData().Result.noiseclean_out_auto);

            // The engine's change events carry no value; the view models read it back.
            Assert.False(noiseReduction.IsEnabled);
            SetOnEngine(engine, ATVIPNoiseReduction.eATVIPNoiseReduction_Enable, _etParamType.eParamType_Bool, new _utParamValue { boolVal = 1 });
            SetOnEngine(engine, ATVIPNoiseReduction.eATVIPNoiseReduction_Temp_Level, _etParamType.eParamType_Float, new _utParamValue { floatVal = 0.8f });
            // The change events carry no value, so until these callbacks run, IsEnabled stays
            // false and Value stays 0.5.
            RunQueuedCallbacks();
            Assert.True(noiseReduction.IsEnabled);
            Assert.Equal(0.8f, noiseReduction.Value);
        }

        [Fact]
        public void FirstSwitchIntoAdvancedModeTurnsAutoAdjustOff()
        {
            var engine = new SoundCoreStandIn();
            // The key for AutoEnable, read back after the switch into advanced mode.
            var autoEnable = EngineParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_AutoEnable);
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_Enable, new _stParamValue { paramType = _etParamType.eParamType_Bool });
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_Temp_Level, new _stParamValue { paramType = _etParamType.eParamType_Float });
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_AutoEnable,
                new _stParamValue { paramType = _etParamType.eParamType_Bool, paramVal = new _utParamValue { boolVal = 1 } });
            var device = NewHeadset(engine, new Dictionary<_etFeature, string> { { NoiseReduction, "NoiseReductionFeatureId" } });
            // With a profile of the user's own selected, opening saves no advanced profile.
            var manager = ProfileManagerPool<WFHEnvironmentSettings>.Instance.GetProfileManager(device).Result;
            manager.SaveAsNewProfileAsync("Meeting").Wait();
            manager.SelectProfileAsync(manager.GetProfileList().Single(p => p.Name == "Meeting").Id).Wait();
            var group = new WFHCommsKitFeatureGroupViewModel(device, "WFHCommsKitFeatureGroupId");
            group.AddSubFeature(new NoiseReductionCommsKitFeatureViewModel(device,
                DeviceEndpointSelectionService.Instance.GetFeature(device, "NoiseReductionFeatureId", EDataFlow.eCapture)));
            group.OnViewInitialized().Wait();
            RunQueuedCallbacks();

            // The flag is set first and the toggle command then acts on it. The switchTo helper
            // below uses the same order.
            group.IsAdvancedMode = true;
            group.ToggleAdvancedModeCommand.Execute(null);
            RunQueuedCallbacks();
            engine.GetParamValue(autoEnable, out var value);
            // AutoEnable was 1 on the engine and reads 0 after the first switch into advanced
            // mode.
            Assert.Equal(0u, (uint)value.paramVal.boolVal);
        }

        [Fact]
        public void OpeningThePageInBasicModeKeepsTheSelectedProfile()
        {
            var engine = new SoundCoreStandIn();
            engine.AddParam(NoiseReduction, (uint)ATVIPNoiseReduction.eATVIPNoiseReduction_Enable, new _stParamValue { paramType = _etParamType.eParamType_Bool });
            var device = NewHeadset(engine, new Dictionary<_etFeature, string> { { NoiseReduction, "NoiseReductionFeatureId" } });
            var manager = ProfileManagerPool<WFHEnvironmentSettings>.Instance.GetProfileManager(device).Result;
            manager.SaveAsNewProfileAsync("Meeting").Wait();
            manager.SaveAsNewProfileAsync("Call").Wait();
            // One that is not first in the list.
            var selected = manager.GetProfileList().Skip(1).First(p => p.Name != "AdvancedModeProfile").Id;
            manager.SelectProfileAsync(selected).Wait();
            RunQueuedCallbacks();

            new WFHCommsKitFeatureGroupViewModel(device, "WFHCommsKitFeatureGroupId").OnViewInitialized().Wait();
            RunQueuedCallbacks();
            // Initializing the page in basic mode leaves the selection where the manager had it.
            Assert.Equal(selected, manager.GetSelectedProfileId());
        }

        [Fact]
        public void VoiceActivitySettingsReachTheEngineAndEachModeKeepsItsOwn()
        {
            const _etFeature Vad = _etFeature.eFeature_Effects_VIP_VoiceActivityDetection;
            var muteDelay = EngineParam(Vad, (uint)ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_MuteDelay);
            var engine = new SoundCoreStandIn();
            uint param = 0;
            // Parameter numbers follow insertion order: 0 for this bool, then 1 to 5 for the
            // floats below.
            engine.AddParam(Vad, param++, new _stParamValue { paramType = _etParamType.eParamType_Bool });
            // Threshold mode, voice, environment, mute delay, microphone.
            foreach (var initial in new[] { 3f, 0.5f, 0.5f, 1500f, 0f })
                engine.AddParam(Vad, param++, new _stParamValue { paramType = _etParamType.eParamType_Float, paramVal = new _utParamValue { floatVal = initial } });
            var device = NewHeadset(engine, new Dictionary<_etFeature, string> { { Vad, "VoiceActivityDetectionFeatureId" } });
            var manager = ProfileManagerPool<WFHEnvironmentSettings>.Instance.GetProfileManager(device).Result;
            var group = new WFHCommsKitFeatureGroupViewModel(device, "WFHCommsKitFeatureGroupId");
            var vad = new VoiceActivityDetectionFeatureViewModel(device,
                DeviceEndpointSelectionService.Instance.GetFeature(device, "VoiceActivityDetectionFeatureId", EDataFlow.eCapture));
            group.AddSubFeature(vad);
            group.OnViewInitialized().Wait();
            // In advanced mode no profile named "AdvancedModeProfile" is listed, and in basic mode
            // one is.
            Action<bool> switchTo = advanced =>
            {
                group.IsAdvancedMode = advanced;
                group.ToggleAdvancedModeCommand.Execute(null);
                RunQueuedCallbacks();
                Assert.Equal(advanced, group.IsAdvancedMode);
                Assert.Equal(!advanced, manager.GetProfileList().Any(p => p.Name == "AdvancedModeProfile"));
            };

            switchTo(true);
            // The new value reaches the engine at once, with no queued callbacks run.
            vad.MicMuteDelay.Value = 900;
            engine.GetParamValue(muteDelay, out var value);
            Assert.Equal(900f, value.paramVal.floatVal);
            switchTo(false);
            // A change made on the engine while in basic mode, delivered by running the queued
            // callbacks.
            engine.SetParamValue(muteDelay, new _stParamValue { paramType = _etParamType.eParamType_Float, paramVal = new _utParamValue { floatVal = 600 } });
            RunQueuedCallbacks();
            // The advanced settings come back in place of those of basic mode.
            switchTo(true);
            engine.GetParamValue(muteDelay, out value);
            // Switching back to advanced mode writes its own 900 over the 600 set in basic mode.
            Assert.Equal(900f, value.paramVal.floatVal);
        }
    }
}

/*
 * Builds demo device endpoints by reflection over the Devices assembly and checks how Device,
 * DeviceManager, feature enrichment, aggregated features and a few APO features behave on them.
 * DemoEndpoint is the shared entry point: it fetches a demo IMMDevice for one data flow, wraps it
 * with the static demo factory, then enriches only the feature ids it is given through the
 * singleton FeatureEnricherPool. Tests that need DeviceManager or DeviceEndpointSelectionService
 * create them with FormatterServices, so no constructor runs, and set only the members the tested
 * call reads. Two nested helpers supply a float parameter with a task-based interface and an
 * enumerator that finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Xunit;

namespace Talrerio.Platform.Devices.Tests
{
    /// <summary>
    /// The demo device as DeviceManager builds it (demo factory, demo devices, feature pool). Only
    /// features that need no WPF at run time are enriched here.
    /// </summary>
    public class DemoDeviceTests
    {
        /// <summary>
        /// The demo types are looked up by full name in this assembly, so renaming one makes
        /// GetType return null and every test fails when the class is initialized.
        /// </summary>
        private static readonly Assembly Devices = typeof(DeviceManager).Assembly;
        /// <summary>
        /// One factory is created for the whole class and shared by every test. The true argument
        /// lets Activator use a non-public constructor.
        /// </summary>
        private static readonly IDeviceEndpointFactory Factory = (IDeviceEndpointFactory)Activator.CreateInstance(
            Devices.GetType("Talrerio.Platform.Devices.Models.Demo.DemoDeviceEndpointFactory"), true);

        private static DeviceEndpoint DemoEndpoint(EDataFlow flow, params string[] featureIds)
        {
            // GetDemoMmDevice is invoked as a static method, hence the null target, with the data
            // flow as its only argument.
            var mmDevice = (IMMDevice)Devices.GetType("Talrerio.Platform.Devices.Models.Demo.DemoMmDevice")
                .GetMethod("GetDemoMmDevice").Invoke(null, new object[] { flow });
            var endpoint = Factory.CreateDeviceEndPoint(mmDevice);
            foreach (var id in featureIds)
            {
                // Each id is enriched onto a fresh enrich target from the same factory. The value
                // Enrich returns is ignored here; a later test shows it is null when the feature
                // is unsupported.
                FeatureEnricherPool.Instance.Enrich(Factory.CreateFeatureEnrichTarget(endpoint), id);
            }
            return endpoint;
        }

        /// <summary>
        /// The capture endpoint comes before the render endpoint in the list handed to the device.
        /// </summary>
        private static Device DemoDevice() =>
            new Device(new List<DeviceEndpoint> { DemoEndpoint(EDataFlow.eCapture), DemoEndpoint(EDataFlow.eRender) }, new DefaultDeviceEndpointGrouper());

        [Fact]
        public void DemoDeviceHasActiveRenderAndCaptureEndpoints()
        {
            var device = DemoDevice();

            // Exactly two endpoints are expected, one for each flow.
            Assert.Equal(2, device.DeviceEndpoints.Count);
            Assert.Contains(device.DeviceEndpoints, ep => ep.DataFlow == EDataFlow.eRender);
            Assert.Contains(device.DeviceEndpoints, ep => ep.DataFlow == EDataFlow.eCapture);
            Assert.True(device.IsActive);
        }

        [Fact]
        public void DefaultEndpointFallsBackToFirstEndpointOfTheFlow()
        {
            var render = DemoEndpoint(EDataFlow.eRender);
            var capture = DemoEndpoint(EDataFlow.eCapture);
            // No constructor runs, so the manager has no real Core Audio enumerator; only the two
            // members set below are in place.
            var manager = (DeviceManager)FormatterServices.GetUninitializedObject(typeof(DeviceManager));
            // NoDefaultEnumerator fails every default-endpoint query, which forces the manager
            // onto its fallback path.
            typeof(DeviceManager).GetField("deviceEnumerator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new NoDefaultEnumerator());
            // Capture is listed before render, so a correct fallback has to choose by data flow
            // rather than by list position.
            typeof(DeviceManager).GetProperty("DiscoveredDeviceEndpoints").SetValue(manager, new List<DeviceEndpoint> { capture, render });

            Assert.Same(render, manager.GetDefaultRenderEndpoint());
            Assert.Same(capture, manager.GetDefaultCaptureEndpoint());
        }

        [Fact]
        public void FeatureWrittenThroughDemoEndpointReadsBack()
        {
            // The cast throws InvalidCastException if the enricher builds a feature that is not
            // IFeatureToggleable.
            var svm = (IFeatureToggleable)DemoEndpoint(EDataFlow.eRender, "SVMFeatureId").GetFeature("SVMFeatureId");

            svm.SetEnabled(true);
            svm.SetValue(0.7f, "SmartVolumeEffectParameterId");

            Assert.True(svm.IsEnabled());
            // 0.7f is compared exactly, so the float has to round-trip unchanged through the demo
            // store.
            Assert.Equal(0.7f, svm.GetValue<float>("SmartVolumeEffectParameterId"));
        }

        [Fact]
        public void FeatureMarkedUnsupportedIsNotBuilt()
        {
            var render = DemoEndpoint(EDataFlow.eRender);
            // Support is marked before any enrichment, so the enricher sees NotSupported on its
            // first call for this id.
            render.SetFeatureSupported("SVMFeatureId", FeatureSupportState.NotSupported);

            Assert.Null(FeatureEnricherPool.Instance.Enrich(Factory.CreateFeatureEnrichTarget(render), "SVMFeatureId"));
            Assert.Null(render.GetFeature("SVMFeatureId"));
            // On a fresh endpoint where SVM is built, an unknown parameter id throws instead of
            // returning a default value.
            Assert.Throws<EffectParameterNotSupportedException>(() =>
                DemoEndpoint(EDataFlow.eRender, "SVMFeatureId").GetFeature("SVMFeatureId").GetValue<float>("NoSuchEffectParameterId"));
        }

        [Fact]
        public void EndpointRemovedAndAddedUpdateTheDevice()
        {
            var capture = DemoEndpoint(EDataFlow.eCapture);
            var device = new Device(new List<DeviceEndpoint> { capture }, new DefaultDeviceEndpointGrouper());
            var events = new List<DeviceEventType>();
            // Only the event types are recorded, in the order they are raised.
            device.DeviceEventHandler += e => events.Add(e.EventType);

            device.OnDeviceEndpointRemoved(capture);
            Assert.Empty(device.DeviceEndpoints);

            device.OnDeviceEndpointAdded(capture);
            // Adding the same endpoint a second time keeps a single list entry and raises no
            // further event, which is why exactly two events are expected.
            device.OnDeviceEndpointAdded(capture);
            Assert.Same(capture, Assert.Single(device.DeviceEndpoints));
            Assert.Equal(2, events.Count);
            Assert.Equal(DeviceEventType.DeviceEndpointRemoved, events[0]);
            Assert.Equal(DeviceEventType.DeviceEndpointAdded, events[1]);
        }

        [Fact]
        public async Task FeatureViewModelInterfacesReachTheAggregatedFeature()
        {
            var render = DemoEndpoint(EDataFlow.eRender, "SVMFeatureId");
            IDevice device = new Device(new List<DeviceEndpoint> { render }, new DefaultDeviceEndpointGrouper());
            // The service is used without its constructor; this test relies on GetFeature needing
            // no constructor state.
            var service = (DeviceEndpointSelectionService)FormatterServices.GetUninitializedObject(typeof(DeviceEndpointSelectionService));
            var svm = (IValueToggleFeature)service.GetFeature(device, "SVMFeatureId");

            await svm.SetEnabledAsync(true);
            await svm.SetValueAsync(0.7f, "SmartVolumeEffectParameterId");

            Assert.True(await svm.IsEnabledAsync());
            Assert.Equal(0.7f, await svm.GetValueAsync<float>("SmartVolumeEffectParameterId"));
            // Through IDevice, the single entry's DeviceInformation is the very endpoint object
            // passed in.
            Assert.Same(render, device.DeviceEndpoints.Single().DeviceInformation);
        }

        [Fact]
        public void DeviceWithoutEndpointListHasNoAggregatedFeature()
        {
            // A null endpoint list is accepted by the constructor.
            var device = new Device(null, new DefaultDeviceEndpointGrouper());
            var service = (DeviceEndpointSelectionService)FormatterServices.GetUninitializedObject(typeof(DeviceEndpointSelectionService));

            // With no endpoint list, both aggregated lookups return null rather than throw,
            // including for EDataFlow.eAll.
            Assert.Null(service.GetAggregatedFeature(device, "SVMFeatureId", EDataFlow.eAll));
            Assert.Null(service.GetAggregatedSpeakerEqFeature(device));
        }

        [Fact]
        public void ToggleEventNamesItsFeatureUntilDisposed()
        {
            var render = DemoEndpoint(EDataFlow.eRender, "SVMFeatureId");
            // The enable key is cast so that its PropertyKey can be used below to simulate a
            // property-change notification.
            var enableKey = (PropStoreDeviceRepositoryKey)((BasicToggleableFeature)render.GetFeature("SVMFeatureId")).EnableKey;
            IToggleFeature svm = new AggregatedFeature(new List<DeviceEndpoint> { render }, "SVMFeatureId");
            var featureIds = new List<string>();
            svm.FeatureToggledHandler += e => featureIds.Add(((IPropertyChangedEvent)e).GetFeatureId());

            // The first notification reaches the listener carrying the feature id. After Dispose,
            // the second notification adds nothing, which leaves exactly one entry.
            render.OnPropertyValueChanged(render.DeviceEndpointId, enableKey.PropertyKey);
            svm.Dispose();
            render.OnPropertyValueChanged(render.DeviceEndpointId, enableKey.PropertyKey);

            Assert.Equal(new[] { "SVMFeatureId" }, featureIds);
        }

        [Fact]
        public void DefaultDeviceChangeReachesDeviceListeners()
        {
            var device = DemoDevice();
            var events = new List<DeviceEventType>();
            device.DeviceEventHandler += e => events.Add(e.EventType);

            // The endpoint id belongs to none of the device's endpoints, yet one
            // DefaultDeviceChanged event is still expected.
            device.OnDefaultDeviceChanged(EDataFlow.eCapture, ERole.eConsole, "another endpoint");

            Assert.Equal(DeviceEventType.DefaultDeviceChanged, Assert.Single(events));
        }

        [Fact]
        public void SxfiEnabledOnCaptureEndpointReachesToggleListeners()
        {
            var capture = DemoEndpoint(EDataFlow.eCapture);
            // The same repository object is passed in both repository slots of the feature.
            var repo = Factory.CreateFeatureEnrichTarget(capture).DeviceRepo;
            var sxfi = new ApoCDCSxfiFeature(capture, repo, repo, "SuperXFiFeatureId", repo.GetKey("SuperXFiFeatureId"), false);
            var values = new List<object>();
            sxfi.FeatureToggledHandler += e => values.Add(((IPropertyChangedEvent)e).GetValue());

            // The key is built with a null getter and only CallbackValue set, so the value the
            // listener sees can come only from the callback value.
            sxfi.OnPropertyValueChanged(new CDCRepositoryKey<bool, bool>((ICDCGetKey<bool>)null) { CallbackValue = true });

            Assert.Equal(new object[] { true }, values);
        }

        [Fact]
        public void ScoutOffLeaves3DModeOffWhenItWasOffAtScoutOn()
        {
            var render = DemoEndpoint(EDataFlow.eRender);
            var repo = Factory.CreateFeatureEnrichTarget(render).DeviceRepo;
            var scout = new ApoScoutFeature(render, repo, "ScoutFeatureId", repo.GetKey("ScoutFeatureId"), false);
            var reality3D = repo.GetKey("Reality3DFeatureId");

            // The first cycle runs with 3D on. The second cycle turns 3D off before Enable, and
            // the test expects Disable to restore that latest value rather than the one from the
            // first cycle.
            repo.SetValue(reality3D, true);
            scout.Enable();
            scout.Disable();
            repo.SetValue(reality3D, false);
            scout.Enable();
            scout.Disable();

            Assert.False(repo.GetValue<bool>(reality3D));
        }

        [Fact]
        public async Task ToggleableAsyncFeatureReachesItsOwnAsyncParameters()
        {
            var render = DemoEndpoint(EDataFlow.eRender);
            var repo = Factory.CreateFeatureEnrichTarget(render).DeviceRepo;
            // The feature is built directly rather than through the enricher, so its parameter has
            // to be attached by hand before use.
            var feature = new BasicToggleableFeatureAsync(render, repo, "SVMFeatureId", repo.GetKey("SVMFeatureId"), false);
            feature.AddEffectParameter(new AsyncParameter(render, repo, "SmartVolumeEffectParameterId", repo.GetKey("SmartVolumeEffectParameterId")));

            await feature.SetValue(0.7f, "SmartVolumeEffectParameterId");

            Assert.Equal(0.7f, await feature.GetValue<float>("SmartVolumeEffectParameterId"));
        }

        /// <summary>A float parameter with the task-based interface.</summary>
        private class AsyncParameter : BasicNonIndexedEffectParameter, INonIndexedEffectParameterAsync
        {
            /// <summary>
            /// The parameter declares float as its value type to the base class.
            /// </summary>
            public AsyncParameter(DeviceEndpoint endpoint, IDeviceRepository repo, string id, IDeviceRepositoryKey key) : base(endpoint, repo, typeof(float), id, key) { }
            /// <summary>
            /// The synchronous read is wrapped in an already completed task.
            /// </summary>
            public Task<T> GetValueAsync<T>() => Task.FromResult(GetValue<T>());
            /// <summary>
            /// The write happens synchronously before the completed task is returned.
            /// </summary>
            public Task SetValueAsync<T>(T value) { SetValue(value); return Task.FromResult(0); }
        }

        /// <summary>Enumerator that has no default endpoint.</summary>
        private class NoDefaultEnumerator : IMMDeviceEnumerator
        {
            /// <summary>
            /// Every lookup below returns this code, so the manager never receives an endpoint from
            /// this enumerator.
            /// </summary>
            private const int NotFound = unchecked((int)0x80070490);

            public int EnumAudioEndpoints(EDataFlow dataFlow, uint stateMask, out IMMDeviceCollection devices) { devices = null; return NotFound; }
            public int GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, out IMMDevice endpoint) { endpoint = null; return NotFound; }
            public int GetDevice(string id, out IMMDevice device) { device = null; return NotFound; }
            /// <summary>
            /// Registration calls report success and keep no reference to the client.
            /// </summary>
            public int RegisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
            public int UnregisterEndpointNotificationCallback(IMMNotificationClient client) => 0;
        }
    }
}

/*
 * Drives the static legacy mixer calls against a MalLgcyStandIn placed in the shared static
 * MalLgcyLibrary property. The first test checks that callbacks registered for master volume and
 * for a monitoring control's mute receive marshalled data when the matching setters run. The
 * second checks that the audio library and endpoint lookup read the device's endpoint list. Each
 * test assigns its own device before any call, because the property is static and shared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MalLgcy;
using Xunit;
using static Talrerio.Platform.Mixer.MalcolmLegacy;

namespace Talrerio.Platform.Mixer.Tests
{
    public class MalcolmLegacyTests
    {
        [Fact]
        public void Callbacks_ReportVolumeDataAndTheRegisteredMonitoringPart()
        {
            var device = new MalLgcyStandIn();
            // One connector makes CSCTOpenMonitoringControl return exactly one handle, which is
            // read at index 0 below.
            device.MonitoringConnectors.Add("Line In");
            MalLgcyLibrary = device;
            var volumes = new List<float>();
            var parts = new List<CTPARTSUBTYPE>();
            PFNCTREGISTERVOLUMEPROC volumeProc = (data, user) =>
            {
                // The callback gets an unmanaged pointer, and PtrToStructure copies it into the
                // managed struct before the volume is recorded.
                var d = (CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(data, typeof(CTREGISTERVOLUMEPROC_DATA));
                volumes.Add(d.flMasterVolume);
                return CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS;
            };
            PFNCTREGISTERCONTROLCHANGEPROC controlProc = (data, user) =>
            {
                var d = (Library.CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(data, typeof(Library.CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA));
                // The raw subtype is cast back to CTPARTSUBTYPE so it can be compared with the
                // subtype passed at registration.
                parts.Add((CTPARTSUBTYPE)d.subtypePart);
                return CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS;
            };
            Guid context = Guid.NewGuid();
            IntPtr volumeHandle = IntPtr.Zero, muteHandle = IntPtr.Zero;

            Assert.Equal(CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS, CSCTRegisterVolumeCallback("ep", volumeProc, 0, ref volumeHandle));
            CSCTSetMasterVolume("ep", true, 0.25f, ref context);
            var collection = new CTHANDLECOLLECTION();
            CSCTOpenMonitoringControl("ep", 0, ref collection);
            // pHandleArray points at unmanaged memory, and ReadIntPtr takes its first handle.
            IntPtr monitor = Marshal.ReadIntPtr(collection.pHandleArray);
            CSCTRegisterMonitoringControlChangeCallback(monitor, CTPARTSUBTYPE.CT_SUBTYPE_MUTE_CHANGE, controlProc, new IntPtr(7), ref muteHandle);
            // This call changes only the level, and this control only has a mute callback, so it
            // must add nothing to parts.
            CSCTSetVolumeLevelUniformOfMonitoringControl(monitor, true, 0.5f, ref context);
            CSCTSetMuteOfMonitoringControl(monitor, true, ref context);

            Assert.Equal(new[] { 0.25f }, volumes);
            // Single also shows that the level change at the line above did not reach the
            // mute-subscribed callback.
            Assert.Equal(CTPARTSUBTYPE.CT_SUBTYPE_MUTE_CHANGE, Assert.Single(parts));
            Assert.Equal(CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS, CSCTCloseMonitoringControl(ref collection));
            // Closing is expected to reset the collection's count to zero.
            Assert.Equal(0u, collection.dwCount);
        }

        [Fact]
        public void AudioLibrary_PlaybackEndpointIsTheDefaultRenderEndpoint()
        {
            var device = new MalLgcyStandIn();
            MalLgcyLibrary = device;
            var library = new CTAudioLibrary();
            // The library is built while the device has no endpoints, and the endpoints are added
            // afterwards. The property is therefore expected to read the current list on each
            // access.
            Assert.Null(library.PlaybackEndpointID);

            device.AudioEndpoints.Add(new CTAUDENDPOINT { lpwszID = "mic", dataflowAudEndpoint = CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_CAPTURE });
            device.AudioEndpoints.Add(new CTAUDENDPOINT { lpwszID = "speakers", dataflowAudEndpoint = CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER });
            Assert.Equal("speakers", library.PlaybackEndpointID);

            var endpoint = new CTAUDENDPOINT();
            Assert.Equal(CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS, CSCTGetAudioEndpointInfoEx("mic", 0, ref endpoint));
            Assert.Equal(CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_CAPTURE, endpoint.dataflowAudEndpoint);
            // An id that is not in the device's list yields a non-success result.
            Assert.NotEqual(CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS, CSCTGetAudioEndpointInfoEx("gone", 0, ref endpoint));
        }
    }
}

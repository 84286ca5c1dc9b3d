/*
 * Round-trips an audio format through DeviceEndpoint's set and get calls while PolicyConfigStandIn
 * stores the raw WAVEFORMATEX bytes per device id. Reflection puts that object into the private
 * policyConfig field of the PolicyConfigPropertyStore singleton, so the endpoint's format calls
 * land in its dictionary. The test then checks that the format read back equals the one set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;
using Talrerio.Platform.Devices.Utils;
using Xunit;

namespace Talrerio.Platform.Devices.Tests
{
    public class AudioFormatTests
    {
        [Fact]
        public void FormatSetOnEndpointReadsBackWithItsBitRates()
        {
            var policyConfig = new PolicyConfigStandIn();
            // The replacement stays on the shared instance after this test, for any later code in
            // the process that calls Instance().
            typeof(PolicyConfigPropertyStore).GetField("policyConfig", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(PolicyConfigPropertyStore.Instance(), policyConfig);
            var endpoint = new DeviceEndpoint { DeviceEndpointId = "{0.0.0.00000000}.{format}" };

            // A 0 result is expected, matching what SetDeviceFormat returns.
            Assert.Equal(0, endpoint.SetAudioFormat(new AudioFormat(6, 32, 24, 96000)));
            AudioFormat format = endpoint.GetAudioFormat();

            // The formatted text is shown only when the comparison fails.
            Assert.True(new AudioFormat(6, 32, 24, 96000).Equals(format), AudioFormatStringConverter.AudioFormatToString(format));
        }

        /// <summary>
        /// Stand-in for the system's audio policy configuration object: keeps the device format set
        /// per endpoint and hands back a copy the caller frees.
        /// </summary>
        private class PolicyConfigStandIn : IPolicyConfig
        {
            /// <summary>
            /// Keyed by device id. Each entry is a copy taken at set time, so the caller's native
            /// buffer can be freed afterwards.
            /// </summary>
            private readonly Dictionary<string, byte[]> formats = new Dictionary<string, byte[]>();

            /// <summary>
            /// Throws KeyNotFoundException for an id never set, and ignores getDefault. The
            /// returned block comes from AllocCoTaskMem.
            /// </summary>
            public int GetDeviceFormat(string deviceId, int getDefault, out IntPtr format)
            {
                byte[] bytes = formats[deviceId];
                format = Marshal.AllocCoTaskMem(bytes.Length);
                Marshal.Copy(bytes, 0, format, bytes.Length);
                return 0;
            }

            /// <summary>
            /// For a WAVEFORMATEXTENSIBLE, cbSize is 22, so 40 bytes are copied; mixFormat is
            /// ignored.
            /// </summary>
            public int SetDeviceFormat(string deviceId, IntPtr endpointFormat, IntPtr mixFormat)
            {
                // WAVEFORMATEX.cbSize (offset 16) counts the bytes after its 18.
                var bytes = new byte[18 + Marshal.ReadInt16(endpointFormat, 16)];
                Marshal.Copy(endpointFormat, bytes, 0, bytes.Length);
                formats[deviceId] = bytes;
                return 0;
            }

            /// <summary>
            /// Members the round trip does not use throw, so any unexpected call fails the test.
            /// </summary>
            public int GetMixFormat(string deviceId, out IntPtr format) => throw new NotSupportedException();
            public int ResetDeviceFormat(string deviceId) => throw new NotSupportedException();
            public int GetProcessingPeriod(string deviceId, int getDefault, out long defaultPeriod, out long minimumPeriod) => throw new NotSupportedException();
            public int SetProcessingPeriod(string deviceId, ref long period) => throw new NotSupportedException();
            public int GetShareMode(string deviceId, IntPtr shareMode) => throw new NotSupportedException();
            public int SetShareMode(string deviceId, IntPtr shareMode) => throw new NotSupportedException();
            public int GetPropertyValue(string deviceId, int fxStore, ref PROPERTYKEY key, out PROPVARIANT value) => throw new NotSupportedException();
            public int SetPropertyValue(string deviceId, int fxStore, ref PROPERTYKEY key, ref PROPVARIANT value) => throw new NotSupportedException();
            public int SetDefaultEndpoint(string deviceId, ERole role) => throw new NotSupportedException();
        }
    }
}

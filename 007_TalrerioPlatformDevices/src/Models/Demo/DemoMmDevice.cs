/*
 * Simulates a multimedia device with one shared instance per data flow: GetDemoMmDevice creates it
 * on first request and returns the same object afterwards. Every instance reports the same fixed
 * id and an active state. Activation yields a DemoAudioClient only for the audio client interface,
 * while other interfaces and opening the property store throw.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.PropStore;
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Models.Demo
{
    class DemoMmDevice : IMMDevice
    {
        private const int Success = 0;

        private const string DeviceEndpointId = "Contoso Mock Endpoint";

        public int Activate(Guid interfaceId, uint classContext, IntPtr activationParams, out object instancePtr)
        {
            // The requested id is compared with the GUID declared on the IAudioClient interface
            // type.
            if (typeof(IAudioClient).GUID.Equals(interfaceId))
            {
                instancePtr = new DemoAudioClient();
                return Success;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public int OpenPropertyStore(uint accessMode, out IPropertyStore properties)
        {
            throw new NotImplementedException();
        }

        public int GetId(out string strId)
        {
            strId = DeviceEndpointId;
            return Success;
        }

        public int GetState(out uint deviceState)
        {
            deviceState = (uint)CoreAudio.Enumerations.DeviceState.Active;
            return Success;
        }

        public EDataFlow DataFlow { get;}

        /// <summary>
        /// Private, so instances come only from GetDemoMmDevice and its cache.
        /// </summary>
        private DemoMmDevice (EDataFlow dataFlow)
        {
            this.DataFlow = dataFlow;
        }

        private static readonly Dictionary<EDataFlow, DemoMmDevice> cache = new Dictionary<EDataFlow, DemoMmDevice>();

        public static  DemoMmDevice GetDemoMmDevice (EDataFlow dataFlow)
        {
            // E.g. two calls with eRender return the same object, while eCapture gets its own.
            if (!cache.ContainsKey(dataFlow))
            {
                cache[dataFlow] = new DemoMmDevice(dataFlow);
            }

            return cache[dataFlow];
        }
    }
}

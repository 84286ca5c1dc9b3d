/*
 * Builds device endpoints for demo devices only; the IMMDevice must be a DemoMmDevice, and its id
 * becomes the endpoint's id, name and friendly name. Each endpoint is marked active and APO-typed,
 * with fixed PCI hardware info and a form factor chosen from the data flow. A fresh
 * DemoApoDeviceRepository serves as both its default and its property-store repository, and enrich
 * targets pair an endpoint with that default repository.
 */
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Apo;
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.Models.Apo;
using Talrerio.Platform.CoreAudio.Enumerations;
using System;

namespace Talrerio.Platform.Devices.Models.Demo
{
    class DemoDeviceEndpointFactory : IDeviceEndpointFactory
    {
        public DeviceEndpoint CreateDeviceEndPoint(IMMDevice mmDevice)
        {
            DemoMmDevice demoMmDevice = mmDevice as DemoMmDevice;

            if (demoMmDevice == null)
            {
                // The as-cast gives null both for other device types and for a null argument, so
                // both end here.
                throw new ArgumentException("IMMDevice is not DemoMmDevice");
            }

            demoMmDevice.GetId(out string devId);

            // Render endpoints become speakers; any other data flow becomes a microphone.
            DeviceEndpoint deviceEndpoint = new DeviceEndpoint
            {
               
                MMDevice = demoMmDevice,
                DataFlow = demoMmDevice.DataFlow,
                APOInfo = new DeviceEndpointApoInfo(),
                HardwareInfo = new DeviceEndpointHardwareInfo
                {
                    BusType = BusType.PCI_BUS,
                    VendorId = 0x1102,
                    InstanceId = "",
                    FunctionId = 0,
                    SubsystemId = 0,
                    DeviceId = 0,
                },
                EndpointFormFactor = demoMmDevice.DataFlow == EDataFlow.eRender?EndpointFormFactor.eSpeakers:EndpointFormFactor.eMicrophone,
                DeviceEndpointId = devId,
                DeviceEndpointName = devId,
                DeviceState = (uint)CoreAudio.Enumerations.DeviceState.Active,
                DeviceEndpointFriendlyName = devId,
                DefaultDeviceRepository = new DemoApoDeviceRepository(),
                DeviceEndpointType = DeviceEndpointType.Apo
                
            };

            // Registering the same instance here means writes through either the default or the
            // property-store path are seen by both.
            deviceEndpoint.AddDeviceRepository(DeviceRepositoryType.PropertyStore, deviceEndpoint.DefaultDeviceRepository);

            return deviceEndpoint;
        }

        public FeatureEnrichTarget CreateFeatureEnrichTarget(DeviceEndpoint deviceEndpoint)
        {
            Console.WriteLine("Enriching end point {0}", deviceEndpoint.DeviceEndpointFriendlyName);
            // The target reads and writes through the endpoint's default repository, which for
            // these endpoints is the demo repository.
            return new FeatureEnrichTarget(deviceEndpoint, deviceEndpoint.DefaultDeviceRepository);
        }
    }
}

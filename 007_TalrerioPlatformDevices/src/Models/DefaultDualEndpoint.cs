/*
 * For an endpoint of type SoundCoreSub, searches the render endpoints in each listed device state
 * for a partner with the same form factor and the same hardware Info and InstanceId. It builds
 * that partner through the given factory and returns it in place of the sub endpoint if it is
 * supported and of type SoundCore. The returned endpoint takes over the sub endpoint's id and
 * IMMDevice. For any other type, an enumeration failure or no match, the input endpoint comes back
 * unchanged. Every property store the search opens is released in a finally block.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.PropStore;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using System.Reflection;
using System.Collections.Generic;
using log4net;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    public class DefaultDualEndpoint : IDualEndpoint
    {
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public DeviceEndpoint PatchIfDualEndpoint(IMMDeviceEnumerator deviceEnumerator, IDeviceEndpointFactory deviceEndpointFactory, DeviceEndpoint deviceEndpoint)
        {
            if (deviceEndpoint.DeviceEndpointType == DeviceEndpointType.SoundCoreSub)
            {
                Logger.Info("Device Endpoint type is SoundCoreSub");
                // States are searched one after another in this order, so a match found in an
                // earlier state wins over a match in a later one.
                List<uint> deviceStates = new List<uint> {1u, 8u, 4u};
                for(int i=0;i<deviceStates.Count;++i)
                {
                    IMMDeviceCollection mmDeviceCollection;
                    // A failed enumeration for one state ends the whole search and returns the sub
                    // endpoint; later states are not tried.
                    var hresult = deviceEnumerator.EnumAudioEndpoints(EDataFlow.eRender, deviceStates[i], out mmDeviceCollection);
                    if (!MMDeviceUtils.IsSuccess(hresult))
                    {
                        Logger.Error($"Not able to enumerate endpoints, hresult is {hresult}");
                        return deviceEndpoint;
                    }

                    uint deviceCount;
                    if (!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.GetCount(out deviceCount)))
                    {
                        Logger.Error($"Not able to get number of endpoints, hresult is {hresult}");
                        return deviceEndpoint;
                    }

                    for (uint j = 0; j < deviceCount; j++)
                    {
                        IMMDevice device;
                        // A device that can't be fetched is skipped; the loop continues with the
                        // next index.
                        if(!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.Item(j, out device)))
                        {
                            Logger.Error($"Not able to get device {j}, hresult is {hresult}");
                            continue;
                        }
                        
                        // The null start is needed because the finally block reads propStore on
                        // every path, including when OpenPropertyStore fails.
                        IPropertyStore propStore = null;
                        try
                        {
                            if (MMDeviceUtils.IsSuccess(hresult = device.OpenPropertyStore(0, out propStore)))
                            {
                                // An empty form factor comes back as null, and an empty form
                                // factor never equals the sub endpoint's form factor in the test
                                // below.
                                var formFactor = (EndpointFormFactor?)(uint?) PropStoreHelper.GetPropertyValue(
                                    propStore,
                                    PropStoreHelper.EndpointFormFactorPropKey);
                                var hardwareInfo = (string) PropStoreHelper.GetPropertyValue(propStore,
                                    PropStoreHelper.HardwareInfoPropKey);
                                var hardWareInfoObj = new DeviceEndpointHardwareInfoParser().Parse(hardwareInfo);
                                if ( hardWareInfoObj != null )
                                {
                                    // All three must match: the form factor, and both the Info and
                                    // the InstanceId of the parsed hardware info against the sub
                                    // endpoint's own.
                                    if (deviceEndpoint.EndpointFormFactor.Equals(formFactor) &
                                        (deviceEndpoint.HardwareInfo.Info.Equals(hardWareInfoObj.Info)) &&
                                        deviceEndpoint.HardwareInfo.InstanceId.Equals(hardWareInfoObj.InstanceId))
                                    {
                                        // The candidate goes through the full factory build, so it
                                        // is accepted only if every required read succeeded and
                                        // CheckSupportState passed.
                                        var dev = deviceEndpointFactory.CreateDeviceEndPoint(device);
                                        if(dev != null && dev.IsSupported && dev.DeviceEndpointType==DeviceEndpointType.SoundCore )
                                        {
                                            // The returned endpoint keeps the sub endpoint's id
                                            // and device, so it stands in for it under the same
                                            // identity.
                                            dev.DeviceEndpointId = deviceEndpoint.DeviceEndpointId;
                                            dev.MMDevice = deviceEndpoint.MMDevice;
                                            Logger.Info($"Device State is: {deviceStates[i]}");
                                            return dev;
                                        }                                            
                                    }
                                }
                            }
                        }
                        catch (PropertyNotFoundException e)
                        {
                            // A device without hardware info is skipped and the search goes on
                            // with the next device.
                            Logger.Debug($"Not able to get hardware info, exception is {e}");
                            continue;
                        }
                        finally
                        {
                            MMDeviceUtils.ReleaseComObject(propStore);
                        }
                    }
                }
            }
            
            return deviceEndpoint;
        }
    }
}

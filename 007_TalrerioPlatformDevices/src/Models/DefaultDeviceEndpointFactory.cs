/*
 * Builds a DeviceEndpoint from a Core Audio IMMDevice. It reads the id, state and data flow from
 * the device, then opens its property store and reads the friendly name, name, form factor,
 * hardware info and driver info from it. CreateDeviceEndPoint returns null if the id or the store
 * can't be obtained, or if a required read fails. After the reads, each repository initializer
 * runs in list order against the same open store, and only then are the product code name, the
 * hardware flag and the support state derived. The parser, filter and initializer list are
 * internal settable properties, so they can be swapped before a build.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features.Enrichers;
using Talrerio.Platform.Devices.PropStore;
using Talrerio.Platform.Devices.Models.Apo;
using Talrerio.Platform.Devices.Models.SoundCore;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.HIDDevices;

namespace Talrerio.Platform.Devices.Models
{
    public class DefaultDeviceEndpointFactory : IDeviceEndpointFactory
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Turns the raw hardware info string into a DeviceEndpointHardwareInfo; a null result from
        /// Parse makes CreateDeviceEndPoint drop the endpoint.
        /// </summary>
        internal IDeviceEndpointHardwareInfoParser HardwareInfoParser { get; set; } =
            new DeviceEndpointHardwareInfoParser();

        /// <summary>
        /// Used twice per build: once to set IsTalrerioHardware from the parsed hardware info, and
        /// once in CheckSupportState as the last test for endpoints that carry APO info.
        /// </summary>
        internal IDeviceEndpointFilter DeviceEndpointFilter { get; set; } = new DeviceEndpointFilter();
        
        /// <summary>
        /// Each initializer gets the endpoint and the still-open property store, in this list
        /// order, after all required reads have succeeded and before the store is released.
        /// </summary>
        internal List<IDeviceRepositoryInitializer> DeviceRepositoryInitializers { get; set; } =
            new List<IDeviceRepositoryInitializer>
            {
                new SoundCoreDeviceRepositoryInitializer(), new ApoDeviceRepositoryInitializer(), new CDCDeviceRepositoryInitializer(),
                new HIDDeviceRepositoryInitializer()
            };

        /// <summary>
        /// A failing GetId makes CreateDeviceEndPoint return null at once; no property store has
        /// been opened at that point, so nothing needs releasing.
        /// </summary>
        private bool QueryDeviceEndpointId(DeviceEndpoint deviceEndpoint, IMMDevice mmDevice)
        {
            int hresult;
            string deviceEndpointId;

            if (!MMDeviceUtils.IsSuccess(hresult = mmDevice.GetId(out deviceEndpointId)))
            {
                Logger.Debug($"Not able to query device end point id, return null, hresult is {hresult}");
                return false;
            }

            deviceEndpoint.DeviceEndpointId = deviceEndpointId;
            return true;
        }

        /// <summary>
        /// The state comes from the device, the data flow from its IMMEndpoint interface; a failed
        /// query leaves the default (render, no state).
        /// </summary>
        private void QueryDeviceEndpointDataFlowAndState(DeviceEndpoint deviceEndpoint, IMMDevice mmDevice)
        {
            uint deviceState;
            if (MMDeviceUtils.IsSuccess(mmDevice.GetState(out deviceState)))
            {
                deviceEndpoint.DeviceState = deviceState;
            }

            EDataFlow dataFlow;
            // The cast asks the COM object behind IMMDevice for IMMEndpoint; only a failing
            // HRESULT from GetDataFlow leaves the default data flow.
            if (MMDeviceUtils.IsSuccess(((IMMEndpoint)mmDevice).GetDataFlow(out dataFlow)))
            {
                deviceEndpoint.DataFlow = dataFlow;
            }
        }

        private bool QueryDeviceEndpointFriendlyName(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            try
            {
                deviceEndpoint.DeviceEndpointFriendlyName =
                    (string) PropStoreHelper.GetPropertyValue(propStore, PropStoreHelper.FriendlyNamePropKey);

                // Because the last "(" is used, "Speakers (Sound Card X)" gives '(' at 9 and ')'
                // at 22, so the short name is Substring(0, 8) = "Speakers" and the adapter is
                // Substring(10, 12) = "Sound Card X". For "A (B) (C)", only "C" becomes the
                // adapter name.
                int indexOfFirstParentheses = deviceEndpoint.DeviceEndpointFriendlyName.LastIndexOf('(');
                // A "(" at index 0 counts as none. The -1 drops the space before "(". If there is
                // no ")" after the "(", the adapter name runs to the end of the friendly name.
                if (indexOfFirstParentheses > 0)
                {
                    int indexOdSecondParentheses =
                        deviceEndpoint.DeviceEndpointFriendlyName.LastIndexOf(')');
                    if (indexOdSecondParentheses < indexOfFirstParentheses)
                    {
                        indexOdSecondParentheses = deviceEndpoint.DeviceEndpointFriendlyName.Length;
                    }
                    deviceEndpoint.DeviceEndpointFriendlyNameShort =
                        deviceEndpoint.DeviceEndpointFriendlyName.Substring(0, indexOfFirstParentheses - 1);
                    deviceEndpoint.AdapterFriendlyName =
                        deviceEndpoint.DeviceEndpointFriendlyName.Substring(indexOfFirstParentheses + 1,
                            indexOdSecondParentheses - indexOfFirstParentheses - 1);
                }
                else
                {
                    deviceEndpoint.DeviceEndpointFriendlyNameShort = deviceEndpoint.DeviceEndpointFriendlyName;
                    deviceEndpoint.AdapterFriendlyName = deviceEndpoint.DeviceEndpointFriendlyName;
                }

                return true;
            }
            catch (PropertyNotFoundException e)
            {
                // The "Unknown" fallback is set, but the false return still makes
                // CreateDeviceEndPoint drop the endpoint before any later read.
                Logger.Debug(
                    $"Not able to query endpoint friendly name, set friendly name to be unknown, exception is {e}");
                deviceEndpoint.DeviceEndpointFriendlyName = "Unknown";
                return false;
            }
        }

        /// <summary>
        /// A missing name key sets "Unknown" but returns false, so in CreateDeviceEndPoint it drops
        /// the endpoint just as a missing friendly name does.
        /// </summary>
        private bool QueryDeviceEndpointName(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            try
            {
                deviceEndpoint.DeviceEndpointName =
                    (string) PropStoreHelper.GetPropertyValue(propStore, PropStoreHelper.DeviceNamePropKey);
                return true;
            }
            catch (PropertyNotFoundException e)
            {
                Logger.Debug($"Not able to get DeviceEndpointName, use unknown, exception is {e}");
                deviceEndpoint.DeviceEndpointName = "Unknown";
                return false;
            }
        }

        /// <summary>
        /// Both a missing key (logged as error) and an unparseable string (logged as info) return
        /// false and leave HardwareInfo unset; either case drops the endpoint.
        /// </summary>
        private bool QueryDeviceEndpointHardwareInfo(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            try
            {
                var hardwareInfo = (string) PropStoreHelper.GetPropertyValue(propStore, PropStoreHelper.HardwareInfoPropKey);
                DeviceEndpointHardwareInfo parsedHardwareInfo = HardwareInfoParser.Parse(hardwareInfo);
                if (parsedHardwareInfo == null)
                {
                    Logger.Info($"Not able to parse hardwareInfo {hardwareInfo}, return null");
                    return false;
                }

                deviceEndpoint.HardwareInfo = parsedHardwareInfo;
                return true;
            }
            catch (PropertyNotFoundException e)
            {
                Logger.Error($"Not able to get hardware info, exception is {e}");
                return false;
            }
        }

        /// <summary>
        /// Returns true on every path, so a missing form factor never drops the endpoint. An empty
        /// value comes back as null and falls to UnknownFormFactor through the ??, and a missing
        /// key reaches the same value through the catch.
        /// </summary>
        private bool QueryDeviceEndpointFormFactor(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {
            try
            {
                deviceEndpoint.EndpointFormFactor = (EndpointFormFactor) ((uint?) PropStoreHelper.GetPropertyValue(
                                                        propStore,
                                                        PropStoreHelper.EndpointFormFactorPropKey) ?? (uint) EndpointFormFactor.UnknownFormFactor);
            }
            catch (PropertyNotFoundException e)
            {
                Logger.Debug($"Not able to get endpoint form factor, use UnknownFormFactor, exception is {e}");
                deviceEndpoint.EndpointFormFactor = EndpointFormFactor.UnknownFormFactor;
            }

            return true;
        }

        /// <summary>
        /// Reads driver info shaped like "a:b:c:d:e" and stores the first and fourth fields joined
        /// by "_". For example, "1.0:x:y:7:z" gives "1.0_7". A missing key leaves the driver
        /// version unset.
        /// </summary>
        private void QueryDeviceEndpointDriverVersion(DeviceEndpoint deviceEndpoint, IPropertyStore propStore)
        {       
            string driverInfo;
            try
            {
                driverInfo = (string)PropStoreHelper.GetPropertyValue(propStore, PropStoreHelper.DriverInfoPropKey);
            }
            catch (PropertyNotFoundException e)
            {
                Logger.Debug($"Not able to get driver info, exception is {e}");
                return;
            }
            if (driverInfo == null)
            {
                return;
            }

            // The greedy first group takes any extra leading fields. For "a:b:c:d:e:f" the result
            // is "a:b_e". A string with fewer than four colons doesn't match, and DriverVersion
            // stays unset.
            Regex r = new Regex(@"(.*):.*:.*:(.*):.*");
            Match m = r.Match(driverInfo);
            if (m.Success && m.Groups.Count == 3)
            {
                deviceEndpoint.DriverVersion = m.Groups[1].Value + "_" + m.Groups[2].Value;
            }
        }

        /// <summary>
        /// Pairs the endpoint with its DefaultDeviceRepository so enrichers work on both together.
        /// </summary>
        public FeatureEnrichTarget CreateFeatureEnrichTarget(DeviceEndpoint deviceEndpoint)
        {
            Logger.Debug($"Enriching end point {deviceEndpoint.DeviceEndpointFriendlyName}");
            return new FeatureEnrichTarget(deviceEndpoint, deviceEndpoint.DefaultDeviceRepository);
        }

        /// <summary>
        /// The tests run in order. SoundCore, SoundCoreSub and HID endpoints are always supported.
        /// CDC endpoints are supported only as Speakers or Microphone; any other CDC form factor
        /// falls through to the APO test. For example, a CDC headset whose APOInfo the filter
        /// accepts still returns true.
        /// </summary>
        public bool CheckSupportState(DeviceEndpoint deviceEndpoint)
        {
            if (deviceEndpoint.DeviceEndpointType == DeviceEndpointType.SoundCore || deviceEndpoint.DeviceEndpointType == DeviceEndpointType.SoundCoreSub)
            {
                return true;
            }

            if (deviceEndpoint.DeviceEndpointType == DeviceEndpointType.HID)
            {
                return true;
            }

            if (deviceEndpoint.DeviceEndpointType == DeviceEndpointType.CDC)
            {
                if (deviceEndpoint.EndpointFormFactor == EndpointFormFactor.Speakers || deviceEndpoint.EndpointFormFactor == EndpointFormFactor.Microphone)
                {
                    return true;
                }
            }

            if (deviceEndpoint.APOInfo != null && DeviceEndpointFilter.IsApoSupported(deviceEndpoint.APOInfo))
            {
                return true;
            }

            return false;
        }

        public DeviceEndpoint CreateDeviceEndPoint(IMMDevice mmDevice)
        {
            var deviceEndpoint = new DeviceEndpoint(mmDevice);

            if (!QueryDeviceEndpointId(deviceEndpoint, mmDevice))
            {
                return null;
            }

            // Failures here are not fatal; the endpoint keeps its default state and data flow.
            QueryDeviceEndpointDataFlowAndState(deviceEndpoint, mmDevice);

            int ret;
            IPropertyStore propStore;
            if (!MMDeviceUtils.IsSuccess(ret = mmDevice.OpenPropertyStore(0, out propStore)))
            {
                Logger.Debug($"Not able to open property store endpoint, return null, hresult is {ret}");
                return null;
            }

            // The || chain short-circuits, so a failed friendly name skips the name, form factor
            // and hardware reads. The store is released here because this path returns before the
            // release below.
            if (!QueryDeviceEndpointFriendlyName(deviceEndpoint, propStore) ||
                !QueryDeviceEndpointName(deviceEndpoint, propStore) ||
                !QueryDeviceEndpointFormFactor(deviceEndpoint, propStore) ||
                !QueryDeviceEndpointHardwareInfo(deviceEndpoint, propStore))
            {
                MMDeviceUtils.ReleaseComObject(propStore);
                return null;
            }
            // Speakers endpoints get "Unknown" without reading driver info. Other endpoints keep
            // DriverVersion unset when the key is missing, empty or doesn't match the pattern.
            if (deviceEndpoint.EndpointFormFactor != EndpointFormFactor.Speakers)
            {
                QueryDeviceEndpointDriverVersion(deviceEndpoint, propStore);
            }
            else
            {
                deviceEndpoint.DriverVersion = "Unknown";
            }

            foreach (var initializer in DeviceRepositoryInitializers)
            {
                initializer.Initialize(deviceEndpoint, propStore);
            }

            // Released only after every initializer has run, because they read from this store.
            MMDeviceUtils.ReleaseComObject(propStore);

            // The initializers have marked what they found, so the name and the support state can
            // be told from it.
            deviceEndpoint.ProductCodeName = new ProductCodeNameAPOGenerator().GenerateName(deviceEndpoint);
            // HardwareInfo is set here, because an unparsed hardware info would already have made
            // the build return null.
            deviceEndpoint.IsTalrerioHardware = DeviceEndpointFilter.IsTalrerioHardware(deviceEndpoint.HardwareInfo);
            // CheckSupportState reads the type, form factor and APOInfo, so it runs after every
            // step that can fill them in.
            deviceEndpoint.IsSupported = CheckSupportState(deviceEndpoint);

            return deviceEndpoint;
        }
    }
}

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Lighting;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;
using GalaSoft.MvvmLight.Threading;
using System.Linq;

namespace ZalnoBex.UI.Framework.ViewModels.Lighting
{
    public class LightingUtility
    {
        /// <summary>
        /// Returns the first USB-connected lighting unit reported for the device, or null when
        /// there is none. The lighting page treats null as meaning it is unavailable.
        /// </summary>
        public static LightingDevice GetLightingDevice(Device device)
        {
            return LightingDeviceManager.Instance.GetDeviceUnits(device).FirstOrDefault(ld => ld.ConnType == CTLED_ConnectionType.USB);
        }
        public static void ReleaseLightingDevice(Device device)
        {
            // Releases all units registered for the device's id.
            LightingDeviceManager.Instance.ReleaseDeviceUnits(new DeviceId(device));
        }
    }
}

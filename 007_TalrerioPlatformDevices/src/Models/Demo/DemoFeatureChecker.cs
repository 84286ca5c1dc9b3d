/*
 * Feature checker that reports every feature supported on any endpoint, null included.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models.Demo
{
    class DemoFeatureChecker : IFeatureChecker
    {
        public bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            return true;
        }
    }
}

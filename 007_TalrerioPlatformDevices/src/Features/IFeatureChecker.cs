/*
 * Tells whether a feature id is supported; the endpoint argument defaults to null.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public interface IFeatureChecker
    {
        bool IsSupported(string featureId, DeviceEndpoint ep = null);
    }
}

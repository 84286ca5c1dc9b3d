/*
 * Each audio feature meets this contract so AudioProfileSettings can bind it to a device, keep it
 * only if available, commit, retrieve, copy values and forward its change event.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles.Features
{
    public delegate void ProfileFeatureParamChangedDelegate();

    public interface IProfileFeature
    {
        void SetDevice(Device device);
        bool IsFeatureAvailable();
        void Commit();
        void Retrieve();
        void Listen(bool bListen);
        event ProfileFeatureParamChangedDelegate ProfileFeatureParamChangedHandler;
        void PropertyCopy(IProfileFeature feature);
    }
}

/*
 * Internal contract for binding to a device, committing, retrieving and signalling feature
 * changes.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles
{
    internal interface IProfile
    {
        void SetDevice(Device device);
        void Commit();
        void Retrieve();
        event ProfileFeatureChangedDelegate ProfileFeatureChangedHandler;
    }
}

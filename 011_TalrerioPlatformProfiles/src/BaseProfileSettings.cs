/*
 * Gives IProfileSettings empty virtual members so subclasses override only the steps they need.
 * The settings-changed event is declared here but never raised.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles
{
    public class BaseProfileSettings : IProfileSettings
    {
        public virtual event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        public virtual void BuildFeatureList(Device device)
        {
        }

        public virtual void Commit()
        {
        }

        public virtual void Listen(bool bListen)
        {
        }

        public virtual void Retrieve()
        {
        }

        public virtual void SetDevice(Device device)
        {
        }
    }
}

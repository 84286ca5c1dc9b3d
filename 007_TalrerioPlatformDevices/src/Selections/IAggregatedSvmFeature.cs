/*
 * Adds two independent mode selectors to the base feature, one of SVMMode and one of SVMPlusMode,
 * each readable and writable.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedSvmFeature : IAggregatedFeature
    {
        SVMMode GetSvmMode();

        void SetSvmMode(SVMMode svmMode);

        SVMPlusMode GetSvmPlusMode();

        void SetSvmPlusMode(SVMPlusMode mode);
    }
}

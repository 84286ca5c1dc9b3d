/*
 * Device property feature reporting six effect flags: the five SBX ones plus GraphicsEQEnable.
 * Enable takes all six flags in property order, while Disable takes no arguments at all.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IScoutFeature : IDevicePropertySupported
    {
        bool SurroundEnable { get; }
        bool CrystalizerEnable { get; }
        bool XBassEnable { get; }
        bool SVMEnable { get; }
        bool DialogPlusEnable { get; }
        bool GraphicsEQEnable { get; }

        void Enable(
                    bool surround,
                    bool crystalizer,
                    bool xbass,
                    bool svm,
                    bool dialogplus,
                    bool graphiceq);
        void Disable();
    }
}

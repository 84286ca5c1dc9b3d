/*
 * Device property feature that reports five effect enable flags and switches them through Enable
 * and Disable. Each of those methods takes one flag per property, in the same order as the
 * properties are declared.
 */
namespace Talrerio.Platform.Devices.Features
{
    public partial interface ISBXMasterFeature : IDevicePropertySupported
    {
        /// <summary>
        /// The five flags are read-only here, so every change goes through Enable or Disable.
        /// </summary>
        bool SurroundEnable { get; }
        bool CrystalizerEnable { get; }
        bool XBassEnable { get; }
        bool SVMEnable { get; }
        bool DialogPlusEnable { get; }

        void Enable(
                    bool surround,
                    bool crystalizer,
                    bool xbass,
                    bool svm,
                    bool dialogplus);
        void Disable(
                    bool surround,
                    bool crystalizer,
                    bool xbass,
                    bool svm,
                    bool dialogplus);
     }
}

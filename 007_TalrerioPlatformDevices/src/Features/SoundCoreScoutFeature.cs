/*
 * Drives a Scout master switch, stored as a bool under EnableKey, together with up to six optional
 * sub-features, and records their states in the *Enable properties. Enable takes a snapshot of the
 * sub-features and logs it only on an off-to-on transition; Disable just clears the master. The
 * six-flag Enable switches the master off if needed, applies and records the flags, then switches
 * the master back on. Null sub-features are skipped and recorded as false.
 */
using Talrerio.Platform.Devices.Models;
using log4net;
using System.Reflection;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreScoutFeature : BasicToggleableFeature, IScoutFeature
    {
        /// <summary>
        /// A class-level log4net logger named after this type, used for the snapshot message.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IFeatureToggleable Surround { get; set; }

        public IFeatureToggleable Crystalizer { get; set; }

        public IFeatureToggleable XBass { get; set; }

        public IFeatureToggleable SVM { get; set; }

        public IFeatureToggleable DialogPlus { get; set; }

        public IFeatureToggleable GraphicsEQ { get; set; }

        public bool SurroundEnable { get; private set; } = false;

        public bool CrystalizerEnable { get; private set; } = false;

        public bool XBassEnable { get; private set; } = false;

        public bool SVMEnable { get; private set; } = false;

        public bool DialogPlusEnable { get; private set; } = false;

        public bool GraphicsEQEnable { get; private set; } = false;

        public SoundCoreScoutFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public override void Disable()
        {
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            // Unlike the parameterless Enable, switching off takes no snapshot.
            if (en)
            {
                DeviceRepository.SetValue<bool>(EnableKey, false);
            }
        }

        public override void Enable()
        {
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            if (!en)
            {
                // The snapshot is taken before the master turns on, so it records sub-feature
                // states from while it was off. An already-on master leaves the old snapshot in
                // place.
                SurroundEnable = Surround?.IsEnabled() ?? false;
                CrystalizerEnable = Crystalizer?.IsEnabled() ?? false;
                XBassEnable = XBass?.IsEnabled() ?? false;
                SVMEnable = SVM?.IsEnabled() ?? false;
                DialogPlusEnable = DialogPlus?.IsEnabled() ?? false;
                GraphicsEQEnable = GraphicsEQ?.IsEnabled() ?? false;
                Logger.Debug($"Surround {SurroundEnable}, Crystalizer {CrystalizerEnable}, XBass {XBassEnable}, SVM {SVMEnable}, DialogPlus {DialogPlusEnable}, GEQ {GraphicsEQEnable}");
                DeviceRepository.SetValue<bool>(EnableKey, true);
            }
        }

        public void Enable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus, bool graphiceq)
        {
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            // Switching off first means the flags below are applied while the master is off, with
            // the turn-on as the final step.
            if (en)
            {
                DeviceRepository.SetValue<bool>(EnableKey, false);
            }

            Surround?.SetEnabled(surround);
            Crystalizer?.SetEnabled(crystalizer);
            XBass?.SetEnabled(xbass);
            SVM?.SetEnabled(svm);
            DialogPlus?.SetEnabled(dialogplus);
            GraphicsEQ?.SetEnabled(graphiceq);
            SurroundEnable = surround;
            CrystalizerEnable = crystalizer;
            XBassEnable = xbass;
            SVMEnable = svm;
            DialogPlusEnable = dialogplus;
            GraphicsEQEnable = graphiceq;
            // This write is unconditional, so the call ends by setting the master on.
            DeviceRepository.SetValue<bool>(EnableKey, true);
        }

        private IDeviceRepositoryKey GetKey(string keyId)
        {
            return DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }
    }
}

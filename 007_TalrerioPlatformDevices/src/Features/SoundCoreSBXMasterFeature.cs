/*
 * Drives an SBX master switch, stored as a bool under EnableKey, together with up to five optional
 * sub-features, and remembers their on/off states in the *Enable properties. The parameterless
 * Disable takes a snapshot of the sub-features before switching the master off. The parameterless
 * Enable takes a snapshot only when the master was already on. The overloads that take five flags
 * push explicit states to the sub-features and then set the master. Any sub-feature left null is
 * skipped and recorded as false.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreSBXMasterFeature : BasicToggleableFeature, ISBXMasterFeature
    {
        public IFeatureToggleable Surround { get; set; }

        public IFeatureToggleable Crystalizer { get; set; }

        public IFeatureToggleable XBass { get; set; }

        public IFeatureToggleable SVM { get; set; }

        public IFeatureToggleable DialogPlus { get; set; }

        /// <summary>
        /// These snapshot properties are changed only inside the Enable and Disable methods below,
        /// never by the sub-features themselves.
        /// </summary>
        public bool SurroundEnable { get; private set; } = false;

        public bool CrystalizerEnable { get; private set; } = false;

        public bool XBassEnable { get; private set; } = false;

        public bool SVMEnable { get; private set; } = false;

        public bool DialogPlusEnable { get; private set; } = false;

        public SoundCoreSBXMasterFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault = false) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public override void Disable()
        {
            // Nothing happens if the master is already off, so the last snapshot is kept.
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            if (en)
            {
                SurroundEnable = Surround?.IsEnabled() ?? false;
                CrystalizerEnable = Crystalizer?.IsEnabled() ?? false;
                XBassEnable = XBass?.IsEnabled() ?? false;
                SVMEnable = SVM?.IsEnabled() ?? false;
                DialogPlusEnable = DialogPlus?.IsEnabled() ?? false;
                Logger.Debug($"Surround {SurroundEnable}, Crystalizer {CrystalizerEnable}, XBass {XBassEnable}, SVM {SVMEnable}, DialogPlus {DialogPlusEnable}");
                // The master goes off only after the snapshot is taken, so the recorded states are
                // those read while it was still on.
                DeviceRepository.SetValue<bool>(EnableKey, false);
            }
        }

        public override void Enable()
        {
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            if (!en)
            {
                DeviceRepository.SetValue<bool>(EnableKey, true);
            }
            else
            {
                // The master is already on, so nothing is written; only a fresh snapshot of the
                // sub-features is taken.
                SurroundEnable = Surround?.IsEnabled() ?? false;
                CrystalizerEnable = Crystalizer?.IsEnabled() ?? false;
                XBassEnable = XBass?.IsEnabled() ?? false;
                SVMEnable = SVM?.IsEnabled() ?? false;
                DialogPlusEnable = DialogPlus?.IsEnabled() ?? false;
            }
        }

        public void Disable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            // The master is switched on first so that the sub-feature writes below happen while it
            // is on. It is then switched off as the last step.
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            if (!en)
            {
                DeviceRepository.SetValue<bool>(EnableKey, true);
            }
            Surround?.SetEnabled(surround);
            Crystalizer?.SetEnabled(crystalizer);
            XBass?.SetEnabled(xbass);
            SVM?.SetEnabled(svm);
            DialogPlus?.SetEnabled(dialogplus);
            SurroundEnable = surround;
            CrystalizerEnable = crystalizer;
            XBassEnable = xbass;
            SVMEnable = svm;
            DialogPlusEnable = dialogplus;
            DeviceRepository.SetValue<bool>(EnableKey, false);
        }

        public void Enable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            var en = DeviceRepository.GetValue<bool>(EnableKey);
            // If the master is already on, the call returns without applying any of the five
            // flags.
            if (!en)
            {
                Surround?.SetEnabled(surround);
                Crystalizer?.SetEnabled(crystalizer);
                XBass?.SetEnabled(xbass);
                SVM?.SetEnabled(svm);
                DialogPlus?.SetEnabled(dialogplus);
                DeviceRepository.SetValue<bool>(EnableKey, true);
            }
        }

        private IDeviceRepositoryKey GetKey(string keyId)
        {
            return DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }
    }
}

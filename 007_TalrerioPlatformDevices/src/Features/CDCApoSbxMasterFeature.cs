using Talrerio.Platform.Devices.Features.CDCDevices;
using log4net;

namespace Talrerio.Platform.Devices.Features
{
    partial interface ISBXMasterFeature
    {
        IFeatureToggleable Surround { get; set; }
        IFeatureToggleable Crystalizer { get; set; }
        IFeatureToggleable XBass { get; set; }
        IFeatureToggleable SVM { get; set; }
        IFeatureToggleable DialogPlus { get; set; }
    }

    /// <summary>
    /// A CDCApoSbxMasterFeature combines two logics as the sbx master feature:
    ///     Disable: disable all sbx related feature and record the value in current session
    ///     Enable: enable all sbx related feature and enable the feature value corresponding to the feature value recorded when disable called
    /// </summary>
    public class CDCApoSBXMasterFeature : BasicToggleableFeature, ISBXMasterFeature
    {
        /// <summary>
        /// Any of these may be null; every use below is null-conditional, and a missing feature
        /// reads as disabled.
        /// </summary>
        public IFeatureToggleable Surround { get; set; }
        public IFeatureToggleable Crystalizer { get; set; }
        public IFeatureToggleable XBass { get; set; }
        public IFeatureToggleable SVM { get; set; }
        public IFeatureToggleable DialogPlus { get; set; }

        public bool SurroundEnable { get; private set; } = false;

        public bool CrystalizerEnable { get; private set; } = false;

        public bool XBassEnable { get; private set; } = false;

        public bool SVMEnable { get; private set; } = false;

        public bool DialogPlusEnable { get; private set; } = false;

        public CDCApoSBXMasterFeature(Models.DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault = false) :
            base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// When Sbx Master is enabled and Disable is called, disable all features and record their values. with value set to false for enablekey;
        /// When Sbx Master is disabled and Disable is called, nothing is changed.
        /// </summary>
        public override void Disable()
        {
            // Acts only when the master is on; the sub-feature states are captured before anything
            // is turned off, so a later Enable can restore them.
            bool originalValue = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (originalValue == true)
            {
                SurroundEnable = Surround?.IsEnabled() ?? false;
                CrystalizerEnable = Crystalizer?.IsEnabled() ?? false;
                XBassEnable = XBass?.IsEnabled() ?? false;
                SVMEnable = SVM?.IsEnabled() ?? false;
                DialogPlusEnable = DialogPlus?.IsEnabled() ?? false;

                Logger.Debug($"Surround {SurroundEnable}, Crystalizer {CrystalizerEnable}, XBass {XBassEnable}, SVM {SVMEnable}, DialogPlus {DialogPlusEnable}");

                // The master flag is cleared before the sub-features are disabled.
                DeviceRepository.SetValue(EnableKey, false, DeviceRepositoryLocation.Talrerio);
                Surround?.Disable();
                Crystalizer?.Disable();
                XBass?.Disable();
                SVM?.Disable();
                DialogPlus?.Disable();

            }
        }

        /// <summary>
        /// When Sbx Master is disabled and Enable is called, enable all features who's value is true based on the recored value(the feature which is true is called enabled feature). with value set to true for enablekey;
        /// When Sbx Master is enabled and Enable is called, record all features status but don't make any change
        /// </summary>
        public override void Enable()
        {
            // When the master is off, it is switched on and the states saved by the last Disable
            // are restored; when it is already on, only a fresh snapshot is taken.
            bool originalValue = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (originalValue == false)
            {
                DeviceRepository.SetValue(EnableKey, true, DeviceRepositoryLocation.Talrerio);
                Surround?.SetEnabled(SurroundEnable);
                Crystalizer?.SetEnabled(CrystalizerEnable);
                XBass?.SetEnabled(XBassEnable);
                SVM?.SetEnabled(SVMEnable);
                DialogPlus?.SetEnabled(DialogPlusEnable);
            }
            else
            {
                SurroundEnable = Surround?.IsEnabled() ?? false;
                CrystalizerEnable = Crystalizer?.IsEnabled() ?? false;
                XBassEnable = XBass?.IsEnabled() ?? false;
                SVMEnable = SVM?.IsEnabled() ?? false;
                DialogPlusEnable = DialogPlus?.IsEnabled() ?? false;
            }
        }

        /// <summary>
        /// When Sbx Master is disabled and Disable is called, disable all features and record the given values. with value not touched for enablekey;
        /// When Sbx Master is enabled and Disable is called, nothing is changed.
        /// </summary>
        /// <param name="surround">user previous value for M/F Surround. (in case of CDC Disable, if user previous value is F/T, then we disable, when set back, we make sure <b> not </b> to enable M/F Surround as is by user.)</param>
        /// <param name="crystalizer">user previous value for M/F Crystalizer. (in case of CDC Disable, if user previous value is F/T, then we disable, when set back, we make sure <b> not </b> to enable M/F Crystalizer as is by user.)</param>
        /// <param name="xbass">user previous value for M/F XBass. (in case of CDC Disable, if user previous value is F/T, then we disable, when set back, we make sure <b> not </b> to enable M/F XBass as is by user.)</param>
        /// <param name="svm">user previous value for M/F SVM. (in case of CDC Disable, if user previous value is F/T, then we disable, when set back, we make sure <b> not </b> to enable M/F SVM as is by user.)</param>
        /// <param name="dialogplus">user previous value for M/F DialogPlus. (in case of CDC Disable, if user previous value is F/T, then we disable, when set back, we make sure <b> not </b> to enable M/F DialogPlus as is by user.)</param>
        public void Disable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            // Unlike the parameterless Disable, this one acts only when the master is already off,
            // and it stores the given values instead of the current states.
            bool originalValue = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (originalValue == false)
            {
                Surround?.Disable();
                Crystalizer?.Disable();
                XBass?.Disable();
                SVM?.Disable();
                DialogPlus?.Disable();

                this.SurroundEnable = surround;
                this.CrystalizerEnable = crystalizer;
                this.XBassEnable = xbass;
                this.SVMEnable = svm;
                this.DialogPlusEnable = dialogplus;
            }
        }

        /// <summary>
        /// When Sbx Master is disabled and Enable is called, enable all features who's value is true based on override value(the feature which is true is called enabled feature). with value set to true for enablekey;
        /// When Sbx Master is enabled and Enable is called, apply the override values only when all features are disabled.
        /// </summary>
        /// <param name="surround">override value for M/F Surround. (in case of CDC Enable, already enabled feature overriding silently)</param>
        /// <param name="crystalizer">override value for M/F Crystalizer. (in case of CDC Enable, already enabled feature overriding silently)</param>
        /// <param name="xbass">override value for M/F XBass. (in case of CDC Enable, already enabled feature overriding silently)</param>
        /// <param name="svm">override value for M/F SVM. (in case of CDC Enable, already enabled feature overriding silently)</param>
        /// <param name="dialogplus">override value for M/F DialogPlus. (in case of CDC Enable, already enabled feature overriding silently)</param>
        public void Enable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            // When the master is off, every sub-feature is set to the given value unless all
            // values are false, in which case only the master flag is turned on.
            bool originalValue = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (originalValue == false)
            {
                //fix not everything is disable thus user can't set the disabled feature
                if (surround == false && crystalizer == false && xbass == false && svm == false && dialogplus == false)
                {
                    DeviceRepository.SetValue(EnableKey, true, DeviceRepositoryLocation.Talrerio);
                }
                else
                {
                    Surround?.SetEnabled(surround);
                    Crystalizer?.SetEnabled(crystalizer);
                    XBass?.SetEnabled(xbass);
                    SVM?.SetEnabled(svm);
                    DialogPlus?.SetEnabled(dialogplus);

                    DeviceRepository.SetValue(EnableKey, true, DeviceRepositoryLocation.Talrerio);
                }
            }
            else
            {
                //first time call enable, for can use context menu in single sbx scenario
                if ((Surround?.IsEnabled() ?? false) == false && (Crystalizer?.IsEnabled() ?? false) == false && (XBass?.IsEnabled() ?? false) == false && (SVM?.IsEnabled() ?? false) == false && (DialogPlus?.IsEnabled() ?? false) == false)
                {
                    Surround?.SetEnabled(surround);
                    Crystalizer?.SetEnabled(crystalizer);
                    XBass?.SetEnabled(xbass);
                    SVM?.SetEnabled(svm);
                    DialogPlus?.SetEnabled(dialogplus);
                }
            }
        }
    }
}

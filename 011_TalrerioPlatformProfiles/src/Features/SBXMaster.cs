namespace Talrerio.Platform.Profiles.Features
{
    using System;
    using Talrerio.Platform.CoreAudio.Enumerations;
    using Talrerio.Platform.Devices;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Devices.Selections;
    using Newtonsoft.Json;

    /// <summary>
    /// Master on/off for the SBX effects, plus the per-effect switches that the aggregated feature
    /// uses when enabling or disabling.
    /// </summary>
    public class SBXMaster : ProfileFeature
    { 
        AggregatedSBXMasterFeature sbxMasterOnOffFeature;

        /// <summary>
        /// Gets or sets the SBX Master onoff.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the Surround onoff in Master SBX.
        /// </summary>
        public bool SurroundEnable { get; set; }

        /// <summary>
        /// Gets or sets the Crystalizer onoff in Master SBX.
        /// </summary>
        public bool CrystalizerEnable { get; set; }

        /// <summary>
        /// Gets or sets the X-Bass onoff in Master SBX.
        /// </summary>
        public bool XBassEnable { get; set; }

        /// <summary>
        /// Gets or sets the SVM onoff in Master SBX.
        /// </summary>
        public bool SVMEnable { get; set; }

        /// <summary>
        /// Gets or sets the Dialog Advantage onoff in Master SBX.
        /// </summary>
        public bool DialogPlusEnable { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SBXMaster" /> class.
        /// </summary>
        public SBXMaster() : base("MasterOnOffFeatureId", EDataFlow.eRender)
        {
        }

        /// <summary>
        /// Updates the device to the Profile Settings, initializes the Feature Dictionary based on the device 
        /// and retrieves the profile settings.
        /// </summary>
        /// <param name="device">Updated device object.</param>
        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            // This is null when the device feature is not an AggregatedSBXMasterFeature. Commit
            // and Retrieve then skip the per-effect switches.
            this.sbxMasterOnOffFeature = this.feature as AggregatedSBXMasterFeature;
        }

        /// <summary>
        /// Commits (Sets) the profile settings.
        /// </summary>
        public override void Commit()
        {
            if (Enable)
            {
                // Both branches pass the per-effect switches, so Disable also receives which
                // effects to record.
                this.sbxMasterOnOffFeature?.Enable(SurroundEnable, CrystalizerEnable, XBassEnable, SVMEnable, DialogPlusEnable);
            }
            else
            {
                this.sbxMasterOnOffFeature?.Disable(SurroundEnable, CrystalizerEnable, XBassEnable, SVMEnable, DialogPlusEnable);
            }
        }

        /// <summary>
        /// Gets the profile settings.
        /// </summary>
        public override void Retrieve()
        {
            this.Enable = this.feature.IsEnabled();

            // The per-effect switches are read back only while the master is off. While it is on,
            // the previous profile values are kept.
            if (!this.Enable)
            {
                // With no aggregated feature, every switch reads as false.
                this.SurroundEnable = this.sbxMasterOnOffFeature?.SurroundEnable ?? false;
                this.CrystalizerEnable = this.sbxMasterOnOffFeature?.CrystalizerEnable ?? false;
                this.XBassEnable = this.sbxMasterOnOffFeature?.XBassEnable ?? false;
                this.SVMEnable = this.sbxMasterOnOffFeature?.SVMEnable ?? false;
                this.DialogPlusEnable = this.sbxMasterOnOffFeature?.DialogPlusEnable ?? false;
            }
        }

        /// <summary>
        /// Called when effect parameter value is changed.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override void EffectParameterValueChangedHandler(object parameters)
        {
            // This suppresses notifications that only reflect the state this profile already
            // holds.
            if (false == this.Enable.Equals(this.feature.IsEnabled()))
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        /// <summary>
        /// Copy the properties in this class
        /// </summary>
        /// <param name="obj">The object.</param>
        public override void PropertyCopy(IProfileFeature obj)
        {
            // A cast exception is thrown when obj is not an SBXMaster.
            SBXMaster currentProfile = (SBXMaster)obj;
            this.Enable = currentProfile.Enable;
            this.SurroundEnable = currentProfile.SurroundEnable;
            this.CrystalizerEnable = currentProfile.CrystalizerEnable;
            this.XBassEnable = currentProfile.XBassEnable;
            this.SVMEnable = currentProfile.SVMEnable;
            this.DialogPlusEnable = currentProfile.DialogPlusEnable;
        }
    }
}

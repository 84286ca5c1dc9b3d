namespace Talrerio.Platform.Profiles.Features
{
    using System;
    using Talrerio.Platform.CoreAudio.Enumerations;
    using Talrerio.Platform.Devices;
    using Talrerio.Platform.Devices.Models;
    using Talrerio.Platform.Devices.Selections;
    using Newtonsoft.Json;

    /// <summary>
    /// Scout on/off, plus the per-effect switches it turns on together, including the graphic EQ.
    /// </summary>
    public class Scout : ProfileFeature
    { 
        AggregatedScoutFeature aggregatedScoutFeature;

        /// <summary>
        /// Gets or sets the Scout onoff.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the Surround onoff in Scout.
        /// </summary>
        public bool SurroundEnable { get; set; }

        /// <summary>
        /// Gets or sets the Crystalizer onoff in Scout.
        /// </summary>
        public bool CrystalizerEnable { get; set; }

        /// <summary>
        /// Gets or sets the X-Bass onoff in Scout.
        /// </summary>
        public bool XBassEnable { get; set; }

        /// <summary>
        /// Gets or sets the SVM onoff in Scout.
        /// </summary>
        public bool SVMEnable { get; set; }

        /// <summary>
        /// Gets or sets the Dialog Advantage onoff in Scout.
        /// </summary>
        public bool DialogPlusEnable { get; set; }

        /// <summary>
        /// Gets or sets the Graphic EQ onoff in Scout.
        /// </summary>
        public bool GraphicsEQEnable { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Scout" /> class.
        /// </summary>
        public Scout() : base("ScoutFeatureId", EDataFlow.eRender)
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
            // This is null when the feature is not an AggregatedScoutFeature. The per-effect
            // switches are then neither applied nor read.
            this.aggregatedScoutFeature = this.feature as AggregatedScoutFeature;
        }

        /// <summary>
        /// Commits (Sets) the profile settings.
        /// </summary>
        public override void Commit()
        {
            if (Enable)
            {
                this.aggregatedScoutFeature?.Enable(SurroundEnable, CrystalizerEnable, XBassEnable, SVMEnable, DialogPlusEnable, GraphicsEQEnable);
            }
            else
            {
                // Unlike SBXMaster, Disable takes no switches, so the stored switches are not sent
                // when turning off.
                this.aggregatedScoutFeature?.Disable();
            }
        }

        /// <summary>
        /// Gets the profile settings.
        /// </summary>
        public override void Retrieve()
        {
            this.Enable = this.feature.IsEnabled();

            // Switches are read only while Scout is on, which is the opposite of SBXMaster. When
            // Scout is off, the previous profile values are kept.
            if (this.Enable)
            {
                this.SurroundEnable = this.aggregatedScoutFeature?.SurroundEnable ?? false;
                this.CrystalizerEnable = this.aggregatedScoutFeature?.CrystalizerEnable ?? false;
                this.XBassEnable = this.aggregatedScoutFeature?.XBassEnable ?? false;
                this.SVMEnable = this.aggregatedScoutFeature?.SVMEnable ?? false;
                this.DialogPlusEnable = this.aggregatedScoutFeature?.DialogPlusEnable ?? false;
                this.GraphicsEQEnable = this.aggregatedScoutFeature?.GraphicsEQEnable ?? false;
            }
        }

        /// <summary>
        /// Called when effect parameter value is changed.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override void EffectParameterValueChangedHandler(object parameters)
        {
            // Notifications are forwarded only when the device state differs from this profile.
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
            // A cast exception is thrown when obj is not a Scout.
            Scout currentProfile = (Scout)obj;
            this.Enable = currentProfile.Enable;
            this.SurroundEnable = currentProfile.SurroundEnable;
            this.CrystalizerEnable = currentProfile.CrystalizerEnable;
            this.XBassEnable = currentProfile.XBassEnable;
            this.SVMEnable = currentProfile.SVMEnable;
            this.DialogPlusEnable = currentProfile.DialogPlusEnable;
            this.GraphicsEQEnable = currentProfile.GraphicsEQEnable;
        }
    }
}

namespace Talrerio.Platform.Profiles.Features
{
    using System;
    using Talrerio.Platform.CoreAudio.Enumerations;
    using Talrerio.Platform.Devices;
    using Talrerio.Platform.Devices.Models;

    /// <summary>
    /// Acoustic echo cancellation on/off for the capture endpoint.
    /// </summary>
    public class AEC : ProfileFeature
    {
        /// <summary>
        /// Gets or sets the AEC onoff.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AEC" /> class.
        /// </summary>
        public AEC() : base("AECFeatureId", EDataFlow.eCapture)
        {
        }

        /// <summary>
        /// Commits (Sets) the profile settings.
        /// </summary>
        public override void Commit()
        {
            // The feature is written only when its state differs, which avoids redundant device
            // calls.
            if (this.Enable != this.feature.IsEnabled())
            {
                this.feature.SetEnabled(Enable);
            }
        }

        /// <summary>
        /// Gets the profile settings.
        /// </summary>
        public override void Retrieve()
        {
            this.Enable = this.feature.IsEnabled();
        }

        /// <summary>
        /// Called when effect parameter value is changed.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override void EffectParameterValueChangedHandler(object parameters)
        {
            // Change notifications are passed on only when the device state differs from this
            // profile's value. Echoes of this profile's own Commit are therefore dropped.
            if (false == this.Enable.Equals(this.feature.IsEnabled()))
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}

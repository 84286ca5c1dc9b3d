/*
 * Holds a FentetiaDigitalMode, but Commit, Retrieve and the change handler are all empty. Mode is
 * never sent to or read from the device, and device change events on this feature are never passed
 * to the base handler.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Profiles.Features
{
    public class FentetiaDigital : ProfileFeature
    {
        // Models        
        public FentetiaDigitalMode Mode { get; set; }

        // CTOR
        public FentetiaDigital() : base("FentetiaFeatureId", EDataFlow.ERender)
        {
        }

        // Commit
        public override void Commit()
        {
        }

        // Retrieve
        public override void Retrieve()
        {
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
        }
    }
}

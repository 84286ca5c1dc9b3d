/*
 * Keeps an environment effect's enable flag and long environment value in step between a profile
 * and the device feature. Retrieve reads both values. Commit logs the profile values and writes
 * only the ones that differ. The change handler forwards a device event only when either device
 * value no longer matches what is stored.
 */
using System;
using System.Reflection;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using log4net;

namespace Talrerio.Platform.Profiles.Features
{ 
    public class EAXEnvironment : ProfileFeature
    {
        // Models        
        public bool Enable { get; set; }
        public long Level { get; set; }

        // CTOR
        public EAXEnvironment() : base("EAXEnvironmentFeatureId", EDataFlow.ERender)
        {                        
        }

        // Commit
        public override void Commit()
        {
            Logger.Debug(String.Format("Commit Enable {0}, Level {1}", Enable, Level));
            // Enable
            if (Enable != feature.IsEnabled())
            {
                feature.SetEnabled(Enable);
            }
            // Environment
            if (Level != feature.GetValue<long> ("EaxEnvironmentEffectParameterId"))
            {
                feature.SetValue (Level, "EaxEnvironmentEffectParameterId");
            }            
        }

        // Retrieve
        public override void Retrieve()
        {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<long>("EaxEnvironmentEffectParameterId");            
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            if (Enable.Equals(feature.IsEnabled()) != true || 
                Level.Equals(feature.GetValue<long>("EaxEnvironmentEffectParameterId")) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        /// <summary>
        /// Declares a logger named after this class that hides the inherited Logger. The Commit log
        /// line therefore goes to this class's logger rather than the base one.
        /// </summary>
        protected new static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }    
}

/*
 * Holds a full set of reverb-environment parameters and keeps them in step with the device feature
 * resolved from "Eax3FeatureId". Each property maps to one parameter id, read with a fixed value
 * type: ulong, float, long or EaxVector. Retrieve reads every parameter into the properties.
 * Commit walks the same list and writes only the parameters whose device value differs. The change
 * handler forwards a device event only when at least one parameter no longer matches what is
 * stored. There is no enable flag, so this class changes only parameter values.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Profiles.Features
{ 
    public class EAX3 : ProfileFeature
    {
        // Models
        public ulong Environment { get; set; }
        public float Size { get; set; }
        /// <summary>
        /// The property name Diffustion is kept as it stands; it maps to the diffusion parameter
        /// id.
        /// </summary>
        public float Diffustion { get; set; }

        /// <summary>
        /// Room, RoomHf, RoomLf, Reflections and Reverb are long values, so they compare exactly
        /// with no floating-point rounding.
        /// </summary>
        public long Room { get; set; }
        public long RoomHf { get; set; }
        public long RoomLf { get; set; }

        public float DecayTime { get; set; }
        public float DecayHfRatio { get; set; }
        public float DecayLfRatio { get; set; }

        public long Reflections { get; set; }
        public float ReflectionsDelay { get; set; }
        /// <summary>
        /// The pan properties are EaxVector values. They are compared with Equals rather than !=,
        /// so their equality depends on how EaxVector defines Equals.
        /// </summary>
        public EaxVector ReflectionsPan { get; set; }

        public long Reverb { get; set; }
        public float ReverbDelay { get; set; }
        public EaxVector ReverbPan { get; set; }

        public float EchoTime { get; set; }
        public float EchoDepth { get; set; }

        public float ModulationTime { get; set; }
        public float ModulationDepth { get; set; }

        public float AirAbsorption { get; set; }
        public float HfReference { get; set; }
        public float LfReference { get; set; }
        public float RoomRolloff { get; set; }
        public ulong Flags { get; set; }      

        // CTOR
        public EAX3() : base("Eax3FeatureId", EDataFlow.ERender)
        {
        }

        // Commit
        public override void Commit()
        {
     
            // Commit reads each parameter once before deciding to write it, so an unchanged
            // profile costs one read per parameter and no writes. The writes follow the property
            // order, so if one SetValue throws, the parameters listed after it are not written.
            if (Environment != feature.GetValue<ulong>("Eax3EnvironmentEffectParameterId"))
            {
                feature.SetValue(Environment, "Eax3EnvironmentEffectParameterId");
            }

            // Float parameters use exact equality. For example, a stored 1.5 against a device
            // value of 1.5 is skipped, but any difference, however small, triggers a write.
            if (Size != feature.GetValue<float>("Eax3EnvironmentSizeEffectParameterId"))
            {
                feature.SetValue(Size, "Eax3EnvironmentSizeEffectParameterId");
            }

            if (Diffustion != feature.GetValue<float>("Eax3EnvironmentDiffusionEffectParameterId"))
            {
                feature.SetValue(Diffustion, "Eax3EnvironmentDiffusionEffectParameterId");
            }

            if (Room != feature.GetValue<long>("Eax3RoomEffectParameterId"))
            {
                feature.SetValue(Room, "Eax3RoomEffectParameterId");
            }

            if (RoomHf != feature.GetValue<long>("Eax3RoomHfEffectParameterId"))
            {
                feature.SetValue(RoomHf, "Eax3RoomHfEffectParameterId");
            }

            if (RoomLf != feature.GetValue<long>("Eax3RoomLfEffectParameterId"))
            {
                feature.SetValue(RoomLf, "Eax3RoomLfEffectParameterId");
            }

            if (DecayTime != feature.GetValue<float>("Eax3DecayTimeEffectParameterId"))
            {
                feature.SetValue(DecayTime, "Eax3DecayTimeEffectParameterId");
            }

            if (DecayHfRatio != feature.GetValue<float>("Eax3DecayHfRatioEffectParameterId"))
            {
                feature.SetValue(DecayHfRatio, "Eax3DecayHfRatioEffectParameterId");
            }

            if (DecayLfRatio != feature.GetValue<float>("Eax3DecayLfRatioEffectParameterId"))
            {
                feature.SetValue(DecayLfRatio, "Eax3DecayLfRatioEffectParameterId");
            }

            if (Reflections != feature.GetValue<long>("Eax3ReflectionEffectParameterId"))
            {
                feature.SetValue(Reflections, "Eax3ReflectionEffectParameterId");
            }

            if (ReflectionsDelay != feature.GetValue<float>("Eax3ReflectionsDelayEffectParameterId"))
            {
                feature.SetValue(ReflectionsDelay, "Eax3ReflectionsDelayEffectParameterId");
            }

            // Equals is called on the stored ReflectionsPan, so this line throws if EaxVector is a
            // reference type and the property is still null, for example when it has never been
            // retrieved.
            if (ReflectionsPan.Equals(feature.GetValue<EaxVector>("Eax3ReflectionsPanEffectParameterId")) != true)
            {
                feature.SetValue(ReflectionsPan, "Eax3ReflectionsPanEffectParameterId");
            }

            if (Reverb != feature.GetValue<long>("Eax3ReverbEffectParameterId"))
            {
                feature.SetValue(Reverb, "Eax3ReverbEffectParameterId");
            }

            if (ReverbDelay != feature.GetValue<float>("Eax3ReverbDelayEffectParameterId"))
            {
                feature.SetValue(ReverbDelay, "Eax3ReverbDelayEffectParameterId");
            }

            if (ReverbPan.Equals(feature.GetValue<EaxVector>("Eax3ReverbPanEffectParameterId")) != true)
            {
                feature.SetValue(ReverbPan, "Eax3ReverbPanEffectParameterId");
            }

            if (EchoTime != feature.GetValue<float>("Eax3EchoTimeEffectParameterId"))
            {
                feature.SetValue(EchoTime, "Eax3EchoTimeEffectParameterId");
            }

            if (EchoDepth != feature.GetValue<float>("Eax3EchoDepthEffectParameterId"))
            {
                feature.SetValue(EchoDepth, "Eax3EchoDepthEffectParameterId");
            }

            if (ModulationTime != feature.GetValue<float>("Eax3ModulationTimeEffectParameterId"))
            {
                feature.SetValue(ModulationTime, "Eax3ModulationTimeEffectParameterId");
            }

            if (ModulationDepth != feature.GetValue<float>("Eax3ModulationDepthEffectParameterId"))
            {
                feature.SetValue(ModulationDepth, "Eax3ModulationDepthEffectParameterId");
            }

            if (AirAbsorption != feature.GetValue<float>("Eax3AirAbsorptionEffectParameterId"))
            {
                feature.SetValue(AirAbsorption, "Eax3AirAbsorptionEffectParameterId");
            }

            if (HfReference != feature.GetValue<float>("Eax3HfReferenceEffectParameterId"))
            {
                feature.SetValue(HfReference, "Eax3HfReferenceEffectParameterId");
            }

            if (LfReference != feature.GetValue<float>("Eax3LfReferenceEffectParameterId"))
            {
                feature.SetValue(LfReference, "Eax3LfReferenceEffectParameterId");
            }

            // The room rolloff and flags ids end in "ParameterId" instead of "EffectParameterId".
            // The same strings are used in all three methods, so any change must be made in every
            // place at once.
            if (RoomRolloff != feature.GetValue<float>("Eax3RoomRolloffFactorParameterId"))
            {
                feature.SetValue(RoomRolloff, "Eax3RoomRolloffFactorParameterId");
            }

            // Flags is written last, after all the other parameters.
            if (Flags != feature.GetValue<ulong>("Eax3FlagsParameterId"))
            {
                feature.SetValue(Flags, "Eax3FlagsParameterId");
            }
        }

        // Retrieve
        public override void Retrieve()
        {            
            // Retrieve overwrites every property with the current device value, with no
            // comparison. After it returns, the handler sees no difference until the device
            // changes again.
            Environment = feature.GetValue<ulong>("Eax3EnvironmentEffectParameterId");
            Size = feature.GetValue<float>("Eax3EnvironmentSizeEffectParameterId");
            Diffustion = feature.GetValue<float>("Eax3EnvironmentDiffusionEffectParameterId");

            Room = feature.GetValue<long>("Eax3RoomEffectParameterId");
            RoomHf = feature.GetValue<long>("Eax3RoomHfEffectParameterId");
            RoomLf = feature.GetValue<long>("Eax3RoomLfEffectParameterId");

            DecayTime = feature.GetValue<float>("Eax3DecayTimeEffectParameterId");
            DecayHfRatio = feature.GetValue<float>("Eax3DecayHfRatioEffectParameterId");
            DecayLfRatio = feature.GetValue<float>("Eax3DecayLfRatioEffectParameterId");

            Reflections = feature.GetValue<long>("Eax3ReflectionEffectParameterId");
            ReflectionsDelay = feature.GetValue<float>("Eax3ReflectionsDelayEffectParameterId");
            // Both pan vectors are taken as returned by GetValue<EaxVector>, in the same order as
            // Commit.
            ReflectionsPan = feature.GetValue<EaxVector>("Eax3ReflectionsPanEffectParameterId");

            Reverb = feature.GetValue<long>("Eax3ReverbEffectParameterId");
            ReverbDelay = feature.GetValue<float>("Eax3ReverbDelayEffectParameterId");
            ReverbPan = feature.GetValue<EaxVector>("Eax3ReverbPanEffectParameterId");

            EchoTime = feature.GetValue<float>("Eax3EchoTimeEffectParameterId");
            EchoDepth = feature.GetValue<float>("Eax3EchoDepthEffectParameterId");

            ModulationTime = feature.GetValue<float>("Eax3ModulationTimeEffectParameterId");
            ModulationDepth = feature.GetValue<float>("Eax3ModulationDepthEffectParameterId");

            AirAbsorption = feature.GetValue<float>("Eax3AirAbsorptionEffectParameterId");
            HfReference = feature.GetValue<float>("Eax3HfReferenceEffectParameterId");
            LfReference = feature.GetValue<float>("Eax3LfReferenceEffectParameterId");
            RoomRolloff = feature.GetValue<float>("Eax3RoomRolloffFactorParameterId");
            Flags = feature.GetValue<ulong>("Eax3FlagsParameterId");
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            // The conditions are joined with ||, so evaluation stops at the first parameter that
            // differs. When nothing has changed, all of the parameters are read from the device.
            // Each read is fresh, so a value written by Commit just before the event compares
            // equal and is not forwarded.
            if (Environment.Equals(feature.GetValue<ulong>("Eax3EnvironmentEffectParameterId")) != true || 
                Size.Equals(feature.GetValue<float>("Eax3EnvironmentSizeEffectParameterId")) != true || 
                Diffustion.Equals(feature.GetValue<float>("Eax3EnvironmentDiffusionEffectParameterId")) != true || 
                Room.Equals(feature.GetValue<long>("Eax3RoomEffectParameterId")) != true || 
                RoomHf.Equals(feature.GetValue<long>("Eax3RoomHfEffectParameterId")) != true || 
                RoomLf.Equals(feature.GetValue<long>("Eax3RoomLfEffectParameterId")) != true || 
                DecayTime.Equals(feature.GetValue<float>("Eax3DecayTimeEffectParameterId")) != true || 
                DecayHfRatio.Equals(feature.GetValue<float>("Eax3DecayHfRatioEffectParameterId")) != true || 
                DecayLfRatio.Equals(feature.GetValue<float>("Eax3DecayLfRatioEffectParameterId")) != true || 
                Reflections.Equals(feature.GetValue<long>("Eax3ReflectionEffectParameterId")) != true || 
                ReflectionsDelay.Equals(feature.GetValue<float>("Eax3ReflectionsDelayEffectParameterId")) != true || 
                ReflectionsPan.Equals(feature.GetValue<EaxVector>("Eax3ReflectionsPanEffectParameterId")) != true || 
                Reverb.Equals(feature.GetValue<long>("Eax3ReverbEffectParameterId")) != true || 
                ReverbDelay.Equals(feature.GetValue<float>("Eax3ReverbDelayEffectParameterId")) != true || 
                ReverbPan.Equals(feature.GetValue<EaxVector>("Eax3ReverbPanEffectParameterId")) != true || 
                EchoTime.Equals(feature.GetValue<float>("Eax3EchoTimeEffectParameterId")) != true || 
                EchoDepth.Equals(feature.GetValue<float>("Eax3EchoDepthEffectParameterId")) != true || 
                ModulationTime.Equals(feature.GetValue<float>("Eax3ModulationTimeEffectParameterId")) != true || 
                ModulationDepth.Equals(feature.GetValue<float>("Eax3ModulationDepthEffectParameterId")) != true || 
                AirAbsorption.Equals(feature.GetValue<float>("Eax3AirAbsorptionEffectParameterId")) != true || 
                HfReference.Equals(feature.GetValue<float>("Eax3HfReferenceEffectParameterId")) != true || 
                LfReference.Equals(feature.GetValue<float>("Eax3LfReferenceEffectParameterId")) != true || 
                RoomRolloff.Equals(feature.GetValue<float>("Eax3RoomRolloffFactorParameterId")) != true || 
                Flags.Equals(feature.GetValue<ulong>("Eax3FlagsParameterId")) != true)
            {
                // The base handler runs at most once per event, however many parameters differ.
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}

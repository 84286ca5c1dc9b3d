/*
 * Groups an audio profile's optional feature objects and drives them as one unit. BuildFeatureList
 * must run first: it binds each non-null feature to the device, keeps the ones that report
 * themselves available in a private list, and nulls the properties of the rest. SetDevice, Commit,
 * Retrieve and Listen then loop over that list in build order. While listening, a change event
 * from any feature is forwarded as ProfileSettingsChangedHandler. PropertyCopy moves values
 * between two instances by list position.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.Features;
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Audio
{
    public class AudioProfileSettings : BaseProfileSettings
    {
        public enum OutputType
        {
            Headphones,
            Speakers,
            /// <summary>
            /// Aliases sharing values 0 and 1 with Headphones and Speakers, so both spellings
            /// compare equal and a cast from 1 equals both Speakers and SPEAKER.
            /// </summary>
            HEADPHONE = Headphones,
            SPEAKER = Speakers,
        }

        public OutputType Type { get; set; }

        public Surround Surround { get; set; }
        public SurroundMode SurroundMode { get; set; }
        public Crystalizer Crystalizer { get; set; }
        public Bass Bass { get; set; }
        public SVM SVM { get; set; }
        public SVMMode SVMMode { get; set; }
        public DialogPlus DialogPlus { get; set; }
        public DialogPlusMode DialogPlusMode { get; set; }
        public EAXEnvironment EAXEnvironment { get; set; }
        public EAX3 EAX3 { get; set; }

        public VoiceFx VoiceFx { get; set; }
        public NoiseReduction NoiseReduction { get; set; }
        public AEC AEC { get; set; }
        public MicSVM MicSVM { get; set; }
        public MicEQ MicEQ { get; set; }
        public VoicingEQ VoicingEQ { get; set; }

        public Scout Scout { get; set; }
        public SBXMaster SBXMaster { get; set; }

        /// <summary>
        /// Null until BuildFeatureList runs, and replaced by each later call; holds only non-null,
        /// available features, in the order they were added.
        /// </summary>
        private List<IProfileFeature> FeatureList;

        public override event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        /// <summary>
        /// Leaves every feature property null and FeatureList unset; the public setters fill the
        /// properties, then BuildFeatureList must run before the loop methods, which would
        /// otherwise iterate a null list.
        /// </summary>
        public AudioProfileSettings()
        {
        }

        /// <summary>
        /// A rebuild cannot bring back a feature that an earlier call dropped, because its property
        /// is already null and AddFeature returns false for null.
        /// </summary>
        public override void BuildFeatureList(Device device)
        {
            FeatureList = new List<IProfileFeature>();

            if (!AddFeature(device, Surround))
                Surround = null;
            if (!AddFeature(device, SurroundMode))
                SurroundMode = null;
            if (!AddFeature(device, Crystalizer))
                Crystalizer = null;
            if (!AddFeature(device, Bass))
                Bass = null;
            if (!AddFeature(device, SVM))
                SVM = null;
            if (!AddFeature(device, SVMMode))
                SVMMode = null;
            if (!AddFeature(device, DialogPlus))
                DialogPlus = null;
            if (!AddFeature(device, DialogPlusMode))
                DialogPlusMode = null;
            if (!AddFeature(device, EAXEnvironment))
                EAXEnvironment = null;
            if (!AddFeature(device, EAX3))
                EAX3 = null;
            if (!AddFeature(device, VoiceFx))
                VoiceFx = null;
            if (!AddFeature(device, NoiseReduction))
                NoiseReduction = null;
            if (!AddFeature(device, AEC))
                AEC = null;
            if (!AddFeature(device, MicSVM))
                MicSVM = null;
            if (!AddFeature(device, MicEQ))
                MicEQ = null;
            if (!AddFeature(device, VoicingEQ))
                VoicingEQ = null;
            // SBXMaster is added before Scout although declared after it; PropertyCopy pairs
            // entries by this order.
            if (!AddFeature(device, SBXMaster))
                SBXMaster = null;
            if (!AddFeature(device, Scout))
                Scout = null;
        }

        /// <summary>
        /// Touches only the features kept by BuildFeatureList; dropped ones are null and are
        /// skipped.
        /// </summary>
        public override void SetDevice(Device device)
        {
            foreach (IProfileFeature item in FeatureList)
                item.SetDevice(device);
        }

        public override void Commit()
        {
            foreach (IProfileFeature item in FeatureList)
                item.Commit();
        }

        public override void Retrieve()
        {
            foreach (IProfileFeature item in FeatureList)
                item.Retrieve();
        }

        /// <summary>
        /// Pair a true call with a later false call: each true call adds another subscription, so
        /// calling true twice makes one feature change raise ProfileSettingsChangedHandler twice.
        /// </summary>
        public override void Listen(bool bListen)
        {
            foreach (IProfileFeature item in FeatureList)
            {
                // Removing a newly built delegate still works, because delegates compare equal by
                // target and method, so it matches the one added earlier.
                if (bListen)
                    item.ProfileFeatureParamChangedHandler += new ProfileFeatureParamChangedDelegate(ProfileFeatureParamChangedHandler);
                else
                    item.ProfileFeatureParamChangedHandler -= new ProfileFeatureParamChangedDelegate(ProfileFeatureParamChangedHandler);
                // The forwarding handler is attached before the feature starts listening and
                // detached before it stops.
                item.Listen(bListen);
            }
        }

        /// <summary>
        /// Pairs features by index, not by type: entry i of this list takes values from entry i of
        /// obj's list, so both lists must have been built with the same features available. If obj
        /// had no Surround, its entry 0 would be SurroundMode and would be passed to this
        /// instance's Surround.
        /// </summary>
        public void PropertyCopy(AudioProfileSettings obj)
        {
            // This local shadows the field; the loop uses this.FeatureList for the receiving side.
            List<IProfileFeature> FeatureList = obj.GetFeatureList();
            for (int i = 0; i < this.FeatureList.Count; i++)
            {
                if (this.FeatureList[i] != null && FeatureList[i] != null)
                    this.FeatureList[i].PropertyCopy(FeatureList[i]);
            }
        }

        /// <summary>
        /// Returns the field itself, not a copy, so changes a caller makes to the list change this
        /// instance.
        /// </summary>
        public List<IProfileFeature> GetFeatureList()
        {
            return FeatureList;
        }

        /// <summary>
        /// Returns false for a null feature or one that reports itself unavailable; only a true
        /// result adds the feature to FeatureList.
        /// </summary>
        private bool AddFeature(Device device, IProfileFeature iFeature)
        {
            bool bRet = false;
            if (iFeature == null)
                return (bRet);

            // The device is set even on a feature that is then found unavailable and left out.
            iFeature.SetDevice(device);
            if (iFeature.IsFeatureAvailable())
            {
                FeatureList.Add(iFeature);
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Bridges a feature's parameterless change event to this object's settings event; the null
        /// check covers the case of no subscribers.
        /// </summary>
        private void ProfileFeatureParamChangedHandler()
        {
            if (ProfileSettingsChangedHandler != null)
                ProfileSettingsChangedHandler();
        }
    }
}

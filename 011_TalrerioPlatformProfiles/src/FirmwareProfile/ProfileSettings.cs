/*
 * Holds one set of sound and microphone feature values that can be stored as JSON, and applies
 * them to a device or reads them from it. The public feature properties carry the data.
 * BuildFeatureList must run first: it puts the non-null features in a private list and binds them
 * to the device, and SetDevice, Commit, Retrieve and Listen all walk that list. Commit, Retrieve
 * and Listen skip features that report themselves unavailable, and Listen forwards each feature
 * change as ProfileSettingsChangedHandler.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Talrerio.Platform.Profiles.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    public class ProfileSettings
    {
        public enum ProfileSettingsType
        {
            Headphones = 0,
            Speakers = 1
        }

        /// <summary>
        /// Marks the set for headphone or speaker use; Profile chooses its current set by this
        /// value.
        /// </summary>
        public ProfileSettings.ProfileSettingsType Type { get; set; }

        public Surround Surround { get; set; }

        public Crystalizer Crystalizer { get; set; }

        public Bass Bass { get; set; }

        public XBass XBass { get; set; }

        public SVM SVM { get; set; }

        public DialogPlus DialogPlus { get; set; }

        public GraphicEQ GraphicEQ { get; set; }

        public EAXEnvironment EAXEnvironment { get; set; }

        public EAX3 EAX3 { get; set; }

        public VoiceFx VoiceFx { get; set; }

        public NoiseReduction NoiseReduction { get; set; }

        public AEC AEC { get; set; }

        public MicSVM MicSVM { get; set; }

        public MicEQ MicEQ { get; set; }

        public FentetiaDigital FentetiaDigital { get; set; }

        /// <summary>
        /// A private field, so it is not serialized; BuildFeatureList creates it, and it is null
        /// until then.
        /// </summary>
        private List<IProfileFeature> FeatureList;

        public delegate void ProfileSettingsChangedDelegate();
        public event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        /// <summary>
        /// Used when loading from JSON; features missing from the file stay null, and
        /// BuildFeatureList leaves them out.
        /// </summary>
        public ProfileSettings()
        {
        }

        /// <summary>
        /// Creates every feature with default values. FentetiaDigital is created here but enters
        /// FeatureList only for "Katana".
        /// </summary>
        public ProfileSettings(string filePath, ProfileSettings.ProfileSettingsType type)
        {
            Type = type;

            Surround = new Surround();
            Crystalizer = new Crystalizer();
            XBass = new XBass();
            Bass = new Bass();
            SVM = new SVM();
            DialogPlus = new DialogPlus();
            GraphicEQ = new GraphicEQ();
            EAXEnvironment = new EAXEnvironment();
            EAX3 = new EAX3();
            VoiceFx = new VoiceFx();
            NoiseReduction = new NoiseReduction();
            AEC = new AEC();
            MicSVM = new MicSVM();
            MicEQ = new MicEQ();

            FentetiaDigital = new FentetiaDigital();
        }

        public virtual void SetDevice(Device device)
        {
            foreach (var f in FeatureList)
            {
                f.SetDevice(device);
            }
        }

        /// <summary>
        /// Writes only the available features to the device, in list order.
        /// </summary>
        public virtual void Commit()
        {
            foreach (var f in FeatureList)
            {
                if (f.IsFeatureAvailable())
                {
                    f.Commit();
                }
            }
        }
        
        public void Retrieve()
        {
            foreach (var f in FeatureList)
            {
                if (f.IsFeatureAvailable())
                {
                    f.Retrieve();
                }
            }
        }

        /// <summary>
        /// Hooks or unhooks only the features that report themselves available when the call is
        /// made.
        /// </summary>
        public void Listen(bool bListen)
        {
            foreach (var f in FeatureList)
            {
                if (f.IsFeatureAvailable())
                {
                    if (bListen)
                    {
                        f.ProfileFeatureParamChangedHandler += ProfileFeatureParamChangedHandler;
                    }
                    else
                    {
                        f.ProfileFeatureParamChangedHandler -= ProfileFeatureParamChangedHandler;
                    }
                    f.Listen(bListen);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier list instead of adding to it, so repeated calls do not duplicate
        /// entries; the order here is the order used by Commit and Retrieve.
        /// </summary>
        public void BuildFeatureList(Device device)
        {
            FeatureList = new List<IProfileFeature>();

            AddFeature(device, Surround);
            AddFeature(device, Crystalizer);
            AddFeature(device, XBass);
            AddFeature(device, Bass);
            AddFeature(device, SVM);
            AddFeature(device, DialogPlus);
            AddFeature(device, GraphicEQ);
            AddFeature(device, EAXEnvironment);
            AddFeature(device, EAX3);
            AddFeature(device, VoiceFx);
            AddFeature(device, NoiseReduction);
            AddFeature(device, AEC);
            AddFeature(device, MicSVM);
            AddFeature(device, MicEQ);

            // FentetiaDigital is added without SetDevice, so it is bound to the device only when
            // SetDevice later runs over the list.
            if (device.DeviceName == "Katana")
            {
                FeatureList.Add(FentetiaDigital);
            }
        }

        /// <summary>
        /// Null features, such as ones absent from a loaded file, are left out of every later pass.
        /// </summary>
        private void AddFeature(Device device, IProfileFeature iFeature)
        {
            if (iFeature == null)
            {
                return;
            }

            iFeature.SetDevice(device);
            FeatureList.Add(iFeature);
        }

        private void ProfileFeatureParamChangedHandler()
        {
            ProfileSettingsChangedHandler?.Invoke();
        }
    }
}

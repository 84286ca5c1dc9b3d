/*
 * Holds one profile's feature settings, one property per audio or voice feature. BuildFeatureList
 * must run first: it binds each feature to the device, keeps only the features reported as
 * available in FeatureList and sets the others to null. SetDevice, Commit, Retrieve and Listen
 * then apply to that list in order, and Listen relays each feature's change event to
 * ProfileSettingsChangedHandler. The two graphic EQs are also given their separate preset services
 * and reverted together.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.Features;
using Talrerio.Platform.Storage.Preset;
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles
{
    public class ProfileSettings
    {
        public enum ProfileSettingsType
        {
            Headphones = 0,
            Speakers = 1
        }

        public ProfileSettingsType Type { get; set; }
        public Surround Surround { get; set; }
        public SurroundMode SurroundMode { get; set; }
        public Crystalizer Crystalizer { get; set; }
        public Bass Bass { get; set; }
        public SVM SVM { get; set; }
        public SVMMode SVMMode { get; set; }
        public DialogPlus DialogPlus { get; set; }
        public DialogPlusMode DialogPlusMode { get; set; }
        public GraphicEQ GraphicEQ { get; set; }
        /// <summary>
        /// A second GraphicEQ instance, served by the second preset service in SetEQPresetService.
        /// </summary>
        public GraphicEQ GraphicEQ2 { get; set; }
        public EAXEnvironment EAXEnvironment { get; set; }
        public EAX3 EAX3 { get; set; }
        public VoiceFx VoiceFx { get; set;}
        public NoiseReduction NoiseReduction { get; set; }
        public AEC AEC { get; set; }
        public MicSVM MicSVM { get; set; }
        public MicEQ MicEQ { get; set; }
        public VoicingEQ VoicingEQ { get; set; }
        public Scout Scout { get; set; }
        public SBXMaster SBXMaster { get; set; }

        public delegate void ProfileSettingsChangedDelegate();
        public event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        /// <summary>
        /// Null until BuildFeatureList, which the iterating methods depend on; holds only the
        /// available features.
        /// </summary>
        List<IProfileFeature> FeatureList;

        /// <summary>
        /// Leaves every feature property null, so BuildFeatureList adds no features unless the
        /// properties are set afterwards.
        /// </summary>
        public ProfileSettings()
        {
            
        }

        /// <summary>
        /// Creates every feature; which ones survive is decided later by BuildFeatureList.
        /// </summary>
        public ProfileSettings(ProfileSettingsType type)
        {
            Type = type;

            Surround = new Surround();
            SurroundMode = new SurroundMode();
            Crystalizer = new Crystalizer();
            Bass = new Bass();
            SVM = new SVM();
            SVMMode = new SVMMode();
            DialogPlus = new DialogPlus();
            DialogPlusMode = new DialogPlusMode();
            GraphicEQ = new GraphicEQ();
            GraphicEQ2 = new GraphicEQ();
            EAXEnvironment = new EAXEnvironment();
            EAX3 = new EAX3();
            VoiceFx = new VoiceFx();
            NoiseReduction = new NoiseReduction();
            AEC = new AEC();
            MicSVM = new MicSVM();
            MicEQ = new MicEQ();
            VoicingEQ = new VoicingEQ();
            Scout = new Scout();
            SBXMaster = new SBXMaster();
        }

        public void SetDevice(Device device)
        {
            foreach (IProfileFeature profileFeature in FeatureList)
            {
                profileFeature.SetDevice(device);
            }
        }

        public void Commit()
        {
            foreach (IProfileFeature profileFeature in FeatureList)
            {
                profileFeature.Commit();
            }
        }

        public void Retrieve()
        {
            foreach (IProfileFeature profileFeature in FeatureList)
            {
                profileFeature.Retrieve();
            }
        }

        /// <summary>
        /// Calls must pair up, because two Listen(true) calls subscribe the relay twice and raise
        /// ProfileSettingsChangedHandler twice for each change.
        /// </summary>
        public void Listen(bool bListen)
        {
            foreach (IProfileFeature profileFeature in FeatureList)
            {
                if (bListen)
                {
                    profileFeature.ProfileFeatureParamChangedHandler += ProfileFeatureParamChangedHandler;
                }
                else
                {
                    profileFeature.ProfileFeatureParamChangedHandler -= ProfileFeatureParamChangedHandler;
                }
                profileFeature.Listen(bListen);
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. A feature found unavailable is set to null on this
        /// instance, so a later rebuild for another device cannot bring it back. List order follows
        /// the checks, with SBXMaster before Scout, and Commit and Retrieve run in that order.
        /// </summary>
        public void BuildFeatureList(Device device)
        {
            FeatureList = new List<IProfileFeature>();
            if (!AddFeature(device, Surround))
            {
                Surround = null;
            }
            if (!AddFeature(device, SurroundMode))
            {
                SurroundMode = null;
            }
            if (!AddFeature(device, Crystalizer))
            {
                Crystalizer = null;
            }
            if (!AddFeature(device, Bass))
            {
                Bass = null;
            }
            if (!AddFeature(device, SVM))
            {
                SVM = null;
            }
            if (!AddFeature(device, SVMMode))
            {
                SVMMode = null;
            }
            if (!AddFeature(device, DialogPlus))
            {
                DialogPlus = null;
            }
            if (!AddFeature(device, DialogPlusMode))
            {
                DialogPlusMode = null;
            }
            if (!AddFeature(device, GraphicEQ))
            {
                GraphicEQ = null;
            }
            if (!AddFeature(device, GraphicEQ2))
            {
                GraphicEQ2 = null;
            }
            if (!AddFeature(device, EAXEnvironment))
            {
                EAXEnvironment = null;
            }
            if (!AddFeature(device, EAX3))
            {
                EAX3 = null;
            }
            if (!AddFeature(device, VoiceFx))
            {
                VoiceFx = null;
            }
            if (!AddFeature(device, NoiseReduction))
            {
                NoiseReduction = null;
            }
            if (!AddFeature(device, AEC))
            {
                AEC = null;
            }
            if (!AddFeature(device, MicSVM))
            {
                MicSVM = null;
            }
            if (!AddFeature(device, MicEQ))
            {
                MicEQ = null;
            }
            if (!AddFeature(device, VoicingEQ))
            {
                VoicingEQ = null;
            }
            if (!AddFeature(device, SBXMaster))
            {
                SBXMaster = null;
            }
            if (!AddFeature(device, Scout))
            {
                Scout = null;
            }
        }

        /// <summary>
        /// Skips features removed by BuildFeatureList.
        /// </summary>
        public void SetEQPresetService(IPresetService eqPresetService, IPresetService eqPresetService2)
        {
            if (GraphicEQ != null)
            {
                GraphicEQ.SetEQPresetService(eqPresetService);
            }
            if (GraphicEQ2 != null)
            {
                GraphicEQ2.SetEQPresetService(eqPresetService2);
            }
        }

        public void RevertEQPreset()
        {
            if (GraphicEQ != null)
            {
                GraphicEQ.Revert();
            }
            if (GraphicEQ2 != null)
            {
                GraphicEQ2.Revert();
            }
        }

        /// <summary>
        /// SetDevice runs before IsFeatureAvailable so availability is checked against this device.
        /// A null feature returns false, so its property stays null.
        /// </summary>
        private bool AddFeature(Device device, IProfileFeature iFeature)
        {
            bool bReturn = false;
            if(iFeature  == null)
            {
                return bReturn;
            }

            iFeature.SetDevice(device);
            if (iFeature.IsFeatureAvailable())
            {
                FeatureList.Add(iFeature);
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Forwards one feature's change to the owner of this settings object.
        /// </summary>
        private void ProfileFeatureParamChangedHandler()
        {
            ProfileSettingsChangedHandler?.Invoke();
        }
    }
}

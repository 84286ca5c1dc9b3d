/*
 * One equalizer entry of a preset: a preamp level plus a list of frequency bands, bound at run
 * time to the device's graphic EQ feature. BuildFeatureList supplies the feature getter and
 * SetDevice uses it to fetch the feature. After that, Commit writes the preamp and band levels to
 * the device, while Listen tracks values changed on the device side. Incoming changes are copied
 * into the entry and, only when a value actually differed, reported through
 * ProfileSettingsChangedHandler so the owning profile can be saved. A static helper also packs the
 * values into the device profile data format.
 */
using log4net;
using Talrerio.Platform.Storage.Preset.Eq;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Talrerio.Platform.Profiles.Eq
{
    // ---------------------------------------------------
    // EqProfileSettings
    // ---------------------------------------------------
    public class EqProfileSettings : BaseProfileSettings
    {
        public String Type { get; set; }
        public String Unit { get; set; }
        public float PreAmp { get; set; }
        public override event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        /// <summary>
        /// A public field, not a property, so reflection over properties does not see it. Commit
        /// writes band i to device band index i, so the order matters.
        /// </summary>
        public List<EqBandConfig> Bands = new List<EqBandConfig>();

        internal Device device;
        /// <summary>
        /// Set by SetDevice and null until then; Commit dereferences it.
        /// </summary>
        internal AggregatedFeature feature;
        /// <summary>
        /// Assigned by BuildFeatureList; SetDevice dereferences it, so BuildFeatureList must run
        /// first.
        /// </summary>
        internal IAggregatedFeatureGetter featureGetter;

        public EqProfileSettings()
        {
        }

        /// <summary>
        /// Packs the preamp as parameter 10 and each band whose Frequency is one of the ten listed
        /// values as parameters 11 to 20, in ascending frequency, all under the EQ module. Bands
        /// with other frequencies are skipped, and the count passed on is the number of slots
        /// filled. Example: a preamp plus bands at 31 and 1000 fill three slots, with ids 10, 11
        /// and 16, and a count of 3; the remaining array slots stay null.
        /// </summary>
        public static DeviceProfileDataFormat ToDeviceProfileDataFormat(EqProfileSettings eqSettings)
        {
            DeviceProfileDataParameter[] dataParameters = new DeviceProfileDataParameter[11];
            int dataParameterIndex = 0;

            dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 10, eqSettings.PreAmp);
            foreach (EqBandConfig bandConfig in eqSettings.Bands)
            {
                switch (bandConfig.Frequency)
                {
                    case 31:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 11, bandConfig.Value);
                        break;
                    case 62:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 12, bandConfig.Value);
                        break;
                    case 125:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 13, bandConfig.Value);
                        break;
                    case 250:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 14, bandConfig.Value);
                        break;
                    case 500:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 15, bandConfig.Value);
                        break;
                    case 1000:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 16, bandConfig.Value);
                        break;
                    case 2000:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 17, bandConfig.Value);
                        break;
                    case 4000:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 18, bandConfig.Value);
                        break;
                    case 8000:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 19, bandConfig.Value);
                        break;
                    case 16000:
                        dataParameters[dataParameterIndex++] = new DeviceProfileDataParameter(MalcolmModuleId.EQ_Module, 20, bandConfig.Value);
                        break;
                    default:
                        break;
                }
            }

            DeviceProfileDataFormat eqDataFormat = new DeviceProfileDataFormat(dataParameters, (byte)dataParameterIndex);

            return eqDataFormat;
        }

        /// <summary>
        /// Creates an entry with unit "db" and one band per value in
        /// ProfileConstants.EqBandFrequecies, in that order, each band keeping EqBandConfig's
        /// default Value. Type is left for the caller to set.
        /// </summary>
        public static EqProfileSettings CreateNewSetting()
        {
            EqProfileSettings eqSetting = new EqProfileSettings
            {
                Unit = "db",
            };

            int length = ProfileConstants.EqBandFrequecies.Length;
            for (int i = 0; i < length; i++)
            {
                EqBandConfig bandConfig = new EqBandConfig();
                bandConfig.Frequency = ProfileConstants.EqBandFrequecies[i];
                eqSetting.Bands.Add(bandConfig);
            }

            return eqSetting;
        }

        public override void SetDevice(Device device)
        {
            this.device = device;

            // Detaches from the previous feature before it is replaced, so no handler stays on the
            // old device's feature.
            Listen(false);

            this.feature = featureGetter.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.eRender);
            if (this.feature != null)
            {
                this.feature.BypassOnOff = false;
            }

            // fill in bands missing from the stored settings
            if (device != null && this.Bands.Count == 0)
            {
                // Only a completely empty list is filled; a partly filled list is left as it is.
                int length = ProfileConstants.EqBandFrequecies.Length;
                for (int i = 0; i < length; i++)
                {
                    EqBandConfig bandConfig = new EqBandConfig();
                    bandConfig.Frequency = ProfileConstants.EqBandFrequecies[i];
                    Bands.Add(bandConfig);
                }
            }
        }

        /// <summary>
        /// Writes the preamp, then each band level by list position. A null feature, as before
        /// SetDevice, throws here.
        /// </summary>
        public override void Commit()
        {
            feature.SetValue<float>(this.PreAmp, "GraphicPreAmpEffectParameterId");

            for (int i = 0; i < this.Bands.Count; i++)
            {
                feature.SetValue<float>(Bands[i].Value, "GraphicEqBandLevelEffectParameterId", i);
            }
        }

        public override void Retrieve()
        {
        }

        /// <summary>
        /// Adds or removes OnEffectValueChanged on the current feature and does nothing without
        /// one. Repeated true calls attach the handler more than once.
        /// </summary>
        public override void Listen(bool bListen)
        {
            if (feature != null)
            {
                if (bListen)
                {
                    feature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
                }
                else
                {
                    feature.EffectParameterValueChangedHanlder -= OnEffectValueChanged;
                }
            }
        }
        /// <summary>
        /// The device argument is not used; the getter is always the selection service singleton.
        /// </summary>
        public override void BuildFeatureList(Device device)
        {
            featureGetter = DeviceEndpointSelectionService.Instance;
        }

        /// <summary>
        /// Copies unit, preamp and band values by position from obj, leaving Type and band
        /// frequencies as they are. obj must have at least as many bands as this entry.
        /// </summary>
        public void PropertyCopy(EqProfileSettings obj)
        {
            this.Unit = obj.Unit;
            this.PreAmp = obj.PreAmp;

            for (int i = 0; i < this.Bands.Count; i++)
            {
                this.Bands[i].Value = obj.Bands[i].Value;
            }
        }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Syncs the entry from a device-side change. A preamp event with a value updates PreAmp,
        /// an indexed event with a value updates that band, and any other event re-reads the preamp
        /// and every band from the feature. ProfileSettingsChangedHandler is raised at most once
        /// per event, and only when some stored value differed. Events of other types are ignored.
        /// </summary>
        private void OnEffectValueChanged(object paramters)
        {
            if (paramters is DevicePropertyChangedEvent evt)
            {
                var repKey = evt.GetRepositoryKey();

                bool bNeedSave = false;

                var param = evt.GetValue();
                var effectParameterId = evt.GetEffectParameterId();

                if (param != null && effectParameterId == "GraphicPreAmpEffectParameterId")
                {
                    // Unboxing to float throws if the event carries a value of another type.
                    var preamp = (float)param;
                    if (this.PreAmp != preamp)
                    {
                        this.PreAmp = preamp;
                        bNeedSave = true;
                    }
                } else if (repKey != null && repKey.HasIndex && param != null)
                {
                    bNeedSave = CheckNeedSave(bNeedSave, repKey.Index, param);
                } else
                {
                    var preamp = feature.GetValue<float>("GraphicPreAmpEffectParameterId");
                    if (this.PreAmp != preamp)
                    {
                        this.PreAmp = preamp;
                        bNeedSave = true;
                    }
                    // needSave is threaded through each call, so a change in any band keeps the
                    // result true.
                    for (int i = 0; i < this.Bands.Count; i++)
                    {
                        bNeedSave = CheckNeedSave(bNeedSave, i);
                    }
                }

                if (bNeedSave)
                {
                    ProfileSettingsChangedHandler?.Invoke();
                }
            }
        }

        /// <summary>
        /// Updates band i from param, or from the feature when param is null, and returns true if
        /// the value changed, otherwise needSave as given. Out-of-range indices and null bands also
        /// return needSave unchanged. Example: band 2 holding 0 with an event value of 3.5 is set
        /// to 3.5 and the method returns true.
        /// </summary>
        private bool CheckNeedSave(bool needSave, int i, object param = null)
        {
            if (i < this.Bands.Count && this.Bands[i] != null)
            {
                try
                {
                    var tmpVal = param != null ? (float)param : feature.GetValue<float>("GraphicEqBandLevelEffectParameterId", i);
                    if (this.Bands[i].Value != tmpVal)
                    {
                        this.Bands[i].Value = tmpVal;
                        needSave = true;
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    // A failed feature read is logged and the band keeps its value; any other
                    // exception propagates to the caller.
                    Logger.Debug("Failed to call the feature", e);
                }
            }

            return needSave;
        }
    }
}

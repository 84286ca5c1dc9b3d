using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage.Preset;

namespace Talrerio.Platform.Profiles.Features
{
    /// <summary>
    /// Profile entry for the graphic equaliser. A non-null PresetId hands the bands to the preset
    /// service, and a null one means custom bands are stored here.
    /// </summary>
    public class GraphicEQ : ProfileFeature
    {
        // Models
        public bool Enable { get; set; }
        public float PreAmp { get; set; }
        public String PresetId { get; set; }
        public List<GraphicEQBand> Bands;

        // CTOR
        public GraphicEQ() : base("GraphicEqFeatureId", EDataFlow.ERender)
        {
            Bands = new List<GraphicEQBand>();
        }

        // Override
        public override void SetDevice(Devices.Models.Device device)
        {
            base.SetDevice(device);

            if (device != null)
            {
                // The band layout is read from the first selected endpoint. If it is missing,
                // Bands keeps its earlier contents.
                var audioFeature = feature?.SelecteDeviceEndpoints?[0]?.GetFeature ("GraphicEqFeatureId") as GraphicsEqFeature;
                if(audioFeature != null)
                {
                    // Cleared before refilling so a device change never leaves extra bands from
                    // the previous device.
                    Bands.Clear();
                    int eqCount = audioFeature.GetEqBandCount();
                    for (int i = 0; i < eqCount; ++i)
                    {
                        GraphicEQBand band = new GraphicEQBand();
                        band.Frequency = audioFeature.GetEqBandFrequency(i);
                        Bands.Add(band);
                    }
                }                
            }
        }

        // Commit
        public override void Commit()
        {
            // Enable
            if (Enable != feature.IsEnabled())
            {
                feature.SetEnabled(Enable);
            }
            // PreAmp
            if (PreAmp != feature.GetValue<float>("GraphicPreAmpEffectParameterId"))
            {
                feature.SetValue (PreAmp, "GraphicPreAmpEffectParameterId");
            }
            // Preset id
            if (PresetId != null)
            {
                // Set to preset Id
                presetService?.SetPreset(PresetId);
            }
            // If PresetId null, it means user manually change EQ and EQ preset will be custom else change depend on what user choose
            // And if user manually change EQ and still choose particularly preset(bands not change and value get from preset service always consistent with preset), in here will not change EQ to custom
            // When user manually change EQ, still find bands not equal cause will change to custom.
            else
            {
                // Only the bands present in the list are written. A list shorter than the device's
                // band count leaves the remaining bands untouched.
                for (int i = 0; i < Bands.Count; i++)
                {
                    if (Bands[i].Value != feature.GetValue<float>("GraphicEqBandLevelEffectParameterId", i))
                    {
                        feature.SetValue (Bands[i].Value, "GraphicEqBandLevelEffectParameterId", i);
                    }
                }
            } 
            
        }
        
        // Retrieve
        public override void Retrieve()
        {
            Enable = feature.IsEnabled();            
            PreAmp = feature.GetValue<float>("GraphicPreAmpEffectParameterId");
            // Preset id
            if (PresetId != null)
            {
                // Get current preset id
                PresetId = presetService?.CurrentPresetId;
            }
            // If PresetId null, it means user manually change EQ and EQ preset will be custom else change depend on what user choose. So need to update bands
            else
            {
                for (int i = 0; i < Bands.Count; i++)
                {
                    Bands[i].Value = feature.GetValue<float>("GraphicEqBandLevelEffectParameterId", i);
                }
            }
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            Boolean bandChanged = false;
            DevicePropertyChangedEvent e = parameters as DevicePropertyChangedEvent;
            // Band values are checked only for custom settings; with a preset active, only the
            // preset id is compared.
            if (e != null && PresetId == null)
            {
                // Index in band
                IDeviceRepositoryKey key = e.Key;
                // An indexed event checks just that band. An index outside Bands counts as a change.
                if (key.HasIndex)
                {
                    int i = key.Index;
                    bandChanged = i < 0 || i >= Bands.Count || CheckBandChanged(i);
                }
                // Not bands index
                else
                {
                    // With no index, the bands are scanned until the first one that differs.
                    for (int i = 0; i < Bands.Count; i++)
                    {                        
                        bandChanged = CheckBandChanged(i);
                        if (bandChanged)
                        {
                            break;
                        }
                    }
                }
            }
            if (Enable.Equals(feature.IsEnabled()) != true
                || PreAmp.Equals (feature.GetValue<float>("GraphicPreAmpEffectParameterId")) != true
                || ((PresetId != null && presetService != null && PresetId != presetService.CurrentPresetId) || (PresetId == null && bandChanged == true)))
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        private Boolean CheckBandChanged(int i)
        {
            return Bands[i].Value.Equals(feature.GetValue<float>("GraphicEqBandLevelEffectParameterId", i)) != true;
        }

        //Select preset in Preset list
        protected IPresetService presetService = null;
        public virtual void SetEQPresetService(IPresetService eqPresetService)
        {
            presetService = eqPresetService;
        }

        public virtual void Revert()
        {
            // Reverts only when a preset is selected; custom settings are left as they are.
            if (PresetId != null)
            {
                presetService?.RevertFactoryPreset(PresetId);
            }
        }

    }

    public class VoiceFXSetting
    {
        public int Index { get; set; }
        public float Value { get; set; }
    }

    public class GraphicEQBand
    {
        public int Frequency{get; set;}
        public float Value{get; set;}
    }
}

/*
 * Holds one equaliser band as an integer frequency and a float value. Json.NET serialises it under
 * the short names Freq and Val. A copy constructor and a tolerant comparison come with it.
 */
using System;
using Newtonsoft.Json;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class EqBandConfig
    {
        public EqBandConfig()
        {
        }

        public EqBandConfig(int freq, float value)
        {
            Frequency = freq;
            Value = value;
        }

        public EqBandConfig(EqBandConfig obj)
        {
            Frequency = obj.Frequency;
            Value = obj.Value;
        }

        [JsonProperty("Freq")]
        public int Frequency { get; set; }
        [JsonProperty("Val")]
        public float Value { get; set; }

        public bool Match(EqBandConfig obj)
        {
            // Frequencies must be equal, and values may differ by less than 0.000001. For example,
            // 3.0 and 3.0000005 match.
            if (Frequency == obj.Frequency
                && Math.Abs(Value - obj.Value) < 0.000001)
                return true;
            return false;
        }
    }
}

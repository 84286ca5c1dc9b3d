/*
 * Maps a surround level onto a reverb value: reverb applies only above a threshold fraction of the
 * surround range, and the rest of the range is scaled into a share of the reverb range.
 */
using System.Linq;
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features
{
    /*
     * This class encapsulates the immersion reverb algorithms.
     */

    public class ImmersionReverbAlgo
    {
        public bool ShouldSetReverb(
            EffectParameterRangeConfig<float> surroundRange,
            float surroundLevel,
            float startReverbThresholdPct)
        {
            // The threshold is a fraction of the range width and is not offset by Min. With range
            // 0..100 and 0.2 the threshold is 20, so a level of 30 turns reverb on.
            float surroundRangeDelta =  surroundRange.Max - surroundRange.Min;
            float startReverbThreshold = startReverbThresholdPct * surroundRangeDelta;
            bool shouldSetReverb = surroundLevel > startReverbThreshold;
            return shouldSetReverb;
        }

        public long GetReverbValue(
            EffectParameterRangeConfig<float> surroundRange,
            float surroundLevel,
            EffectParameterRangeConfig<long> eaxReverbRange,
            float startReverbThresholdPct,
            float reverbMaxPct)
        {
            float surroundRangeDelta = surroundRange.Max - surroundRange.Min;
            float startReverbThreshold = startReverbThresholdPct * surroundRangeDelta;
            float newMax = surroundRange.Max - startReverbThreshold;
            // Example: range 0..100 and threshold 0.2 give threshold 20 and newMax 80, so level 60
            // gives 0.5; reverb range 0..1000 with reverbMaxPct 0.8 gives width 800 and a result
            // of 400.
            float changedSurroundLevelPct = (surroundLevel - startReverbThreshold) / newMax;
            long eaxReverbRangeDelta = (int)((eaxReverbRange.Max - eaxReverbRange.Min) * reverbMaxPct);
            long reverbValue = (long)((changedSurroundLevelPct * eaxReverbRangeDelta) + eaxReverbRange.Min);
            return reverbValue;
        }
    }

}

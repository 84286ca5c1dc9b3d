/*
 * Converts between a speaker's distance and its delay using the speed of sound in meters per
 * second, so delays come out in seconds. Feet are handled by converting to and from meters.
 */
using System;
using System.Linq;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Converters
{    
    public class CalibrationEffectParameterValueConvertor
    {
        private const float SpeedOfSound = 340.29f;
        private const float METER_TO_FOOT = 3.28084f;

        public float CalculateDelayFromDistance(float distance, float maxDistance, float minDistance)
        {
            float maxDelay = maxDistance / SpeedOfSound;
            float curDelay = distance / SpeedOfSound;
            // Delay is measured from the farthest distance, so the farthest speaker gets zero.
            // Example: max 5 and distance 2 give 0.014693 − 0.005877 ≈ 0.008816 s.
            return maxDelay - curDelay;
        }

        public float CalculateDistanceFromDelay(float delay, float maxDistance, float minDistance)
        {
            float maxDelay = maxDistance / SpeedOfSound;
            // A delay beyond the max delay is floored at zero distance, and the min clamp below
            // then raises it. Example: a delay of 0.008816 with max 5 gives back 2.
            float curDelay = Math.Max(maxDelay - delay, 0.0f);            
            float distance  = curDelay * SpeedOfSound;

            if (distance > maxDistance)
            {
                return maxDistance;
            }
            
            if (distance < minDistance)
            {
                return minDistance;
            }

            return distance;
        }

        public float ConvertDistanceToDelay(DistanceUnit unit, float distance)
        {
            // Example: 10 feet becomes about 3.048 m, which is a delay of about 0.008957 s.
            if (DistanceUnit.Feet.Equals(unit))
            {
                distance = ConvertFeetToMeter(distance);
            }
            return distance / SpeedOfSound;
        }

        public float ConvertDelayToDistance(DistanceUnit unit, float delay)
        {
            float distance = delay * SpeedOfSound;

            if (DistanceUnit.Feet.Equals(unit))
            {
                return ConvertMeterToFeet(distance);
            }
            return distance;
        }

        public float ConvertFeetToMeter(float feet)
        {
            return feet / METER_TO_FOOT;
        }

        public float ConvertMeterToFeet(float meter)
        {
            return meter * METER_TO_FOOT;
        }

    }
}

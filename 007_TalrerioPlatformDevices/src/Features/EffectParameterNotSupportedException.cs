/*
 * Thrown by the BasicFeature and BasicFeatureAsync GetValue methods when an effect id has no
 * usable parameter.
 */
using System;

namespace Talrerio.Platform.Devices.Features
{
    public class EffectParameterNotSupportedException : Exception
    {
        public EffectParameterNotSupportedException()
        {
        }

        public EffectParameterNotSupportedException(string message) : base(message)
        {
        }
    }
}

/*
 * Exception type that adds nothing beyond an optional message.
 */
using System;

namespace Talrerio.Platform.Devices.Features
{
    public class FeatureNotSupportedException : Exception
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}

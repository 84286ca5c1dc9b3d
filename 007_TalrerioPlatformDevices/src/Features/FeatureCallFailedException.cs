/*
 * Signals a failed feature call as an InvalidOperationException, optionally wrapping the exception
 * that caused it.
 */
using System;

namespace Talrerio.Platform.Devices.Features
{
    public class FeatureCallFailedException : InvalidOperationException
    {
        public FeatureCallFailedException(String msg) : base(msg)
        {
        }

        public FeatureCallFailedException(string msg, Exception ex)
            : base(msg, ex)
        {
        }
    }
}

/*
 * Exception type that adds nothing beyond a message passed straight to Exception.
 */
using System;

namespace ZalnoBex.MB.Utilities
{
    public class FirewallHelperException : Exception
    {
        public FirewallHelperException(string message)
            : base(message)
        {
        }
    }
}

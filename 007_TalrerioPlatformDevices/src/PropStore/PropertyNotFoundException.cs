/*
 * Exception that carries only a caller-supplied message, handed unchanged to the base Exception
 * constructor.
 */
using System;

namespace Talrerio.Platform.Devices.PropStore
{
    public class PropertyNotFoundException : Exception
    {
        public PropertyNotFoundException(string message)
            : base(message)
        {
        }
    }
}

/*
 * Turns one complete frame of bytes back into a message.
 */
using System;

namespace Talrerio.Platform.Communication.Message
{
    public interface IMessageUnmarshaller
    {
        IMessage Unmarshall(Byte[] rawBytes);
    }
}

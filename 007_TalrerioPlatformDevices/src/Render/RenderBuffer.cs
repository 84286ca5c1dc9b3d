/*
 * RenderBuffer wraps one byte array by reference, without copying it, and RenderBufferContainer
 * keeps such buffers in the order they are to be played; its list stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Render
{
    public class RenderBuffer
    {
        public byte[] Buffer;

        public RenderBuffer(byte[] buffer)
        {
            Buffer = buffer;
        }
    }

    public class RenderBufferContainer
    {
        public List<RenderBuffer> Container;
    }
}

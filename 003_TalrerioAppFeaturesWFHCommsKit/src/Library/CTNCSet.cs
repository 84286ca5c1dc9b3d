/*
 * Immutable record pairing a capture and render endpoint id with the native noise-cleaning handle
 * opened for them.
 */
using System;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTNCSet
    {

        public CTNCSet(string captureEndpointId, string renderEndpointId, IntPtr handle)
        {
            CaptureEndpointId = captureEndpointId;
            RenderEndpointId = renderEndpointId;
            Handle = handle;
        }

        public string CaptureEndpointId { get; }
        public IntPtr Handle { get; }
        public string RenderEndpointId { get; }
    }
}

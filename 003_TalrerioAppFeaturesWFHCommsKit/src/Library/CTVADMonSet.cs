/*
 * Mutable record of one open monitor: its endpoint pair, native handle, registered callback and
 * the id it carries.
 */
using System;

namespace Talrerio.App.Features.WFHCommsKit.Library
{
    public class CTVADMonSet
    {
        public string CaptureEndpointId { get; set; }
        public IntPtr Handle { get; set; }
        public CTVADMonLibrary.PFNCTVADMONNOTIFYPROC NotificationFunction { get; set; }
        public int NotificationId { get; set; }
        public string RenderEndpointId { get; set; }
    }
}

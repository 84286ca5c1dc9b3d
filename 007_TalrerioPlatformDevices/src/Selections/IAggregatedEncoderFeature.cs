/*
 * Encoder selection contract offering the supported and current Encoder values, a setter that
 * returns the encoder library result code, and a change event. Unlike its siblings, it does not
 * extend IAggregatedFeature.
 */
using System.Collections.Generic;
using Encoders = Talrerio.Platform.Devices.Features.Encoders;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedEncoderFeature
    {
        List<Encoder> GetSupportedEncoders();
        Encoder GetCurrentEncoder();
        Features.Encoders.EncoderLibrary.CTAUDENDPOINTRESULT SetCurrentEncoder(Encoder encoder);

        event EncoderChangedDelegate EncoderChangedHandler;
    }
}

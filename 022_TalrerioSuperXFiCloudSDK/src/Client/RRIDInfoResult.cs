/*
 * Holds an RRId together with its channel format, mode channel format and sample rate.
 */
namespace Talrerio.SuperXFi.CloudSDK.Client
{
    internal class RRIDInfoResult
    {
        public string RRId;
        public string channelFormat;
        public string modeChannelFormat;
        public int sampleRate;
    }
}

/*
 * Pairs an RRId string with a flag for whether it is encrypted.
 */
namespace Talrerio.SuperXFi.CloudSDK.Client
{
    internal class RRIDResult
    {
        public string RRId;
        public bool isEncrypted;
    }
}

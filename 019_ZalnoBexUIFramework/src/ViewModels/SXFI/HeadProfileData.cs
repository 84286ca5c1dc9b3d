/*
 * Holds one head profile record: a type string, cluster details from the cloud SDK, and an RRGen
 * string.
 */
using Talrerio.SuperXFi.CloudSDK;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    public class HeadProfileData
    {
        public string Type { get; set; }
        public HeadProfileClusterInfoDetails Profile { get; set; }
        public string RRGen { get; set; }
    }
}

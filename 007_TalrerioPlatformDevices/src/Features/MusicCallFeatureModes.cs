/*
 * Holds three mode string constants, each beginning with "MC ".
 */
namespace Talrerio.Platform.Devices.Features
{
    public class MusicCallFeatureModes
    {
        public const string MC_UFBR = "MC UFBR";
        public const string MC_BFUR = "MC BFUR";
        public const string MC_UBBR = "MC UBBR";

    }
}

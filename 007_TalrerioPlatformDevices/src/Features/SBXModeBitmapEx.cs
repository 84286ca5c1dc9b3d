/*
 * Two uint enums numbering the master-control effects (0 to 8) and the VIP microphone effects (0
 * to 7). Both start at 0, so a value from one enum must never be read as the other.
 */
namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// For SoundBlasterX(360 / 720) only
    /// </summary>
    public enum etEfxMasterCtrlFeatBitPos : uint
    {
        eEfxMasterCtrl_CMSS3D = 0,
        eEfxMasterCtrl_DialogPlus = 1,
        eEfxMasterCtrl_SmartVolume = 2,
        eEfxMasterCtrl_Crystalizer = 3,
        eEfxMasterCtrl_GraphicEQ = 4,
        /// <summary>
        /// Taken as a bit position, XBass = 5 gives the mask 1u &lt;&lt; 5 = 0x20.
        /// </summary>
        eEfxMasterCtrl_XBass = 5,
        eEfxMasterCtrl_BassManagement = 6,
        eEfxMasterCtrl_SpeakerEnhancement = 7,
        eEfxMasterCtrl_SimpleSurround = 8,
    }

    /// <summary>
    /// For SoundBlasterX(360 / 720) only
    /// </summary>
    public enum etEfxMasterCtrlVIPFeatBitPos : uint
    {
        eEfxMasterCtrl_VIP_VoiceFX = 0,
        eEfxMasterCtrl_VIP_Silencer = 1,
        eEfxMasterCtrl_VIP_NoiseReduction = 2,
        eEfxMasterCtrl_VIP_AEC = 3,
        eEfxMasterCtrl_VIP_MicSmartVolume = 4,
        eEfxMasterCtrl_VIP_MicArray = 5,
        eEfxMasterCtrl_VIP_MicEQ = 6,
        eEfxMasterCtrl_VIP_MicBeamPlus = 7,
    }
}

/*
 * Holds hardware-profile flags as single-bit values from 1 to 128, so several can be ORed into one
 * mask and each tested with AND.
 */
namespace Talrerio.SBConnect2.AE9.Library
{
	internal class VellaZaConst
	{
		public const uint THX_HW_PROFILE_CMSS3D = 1u;

		public const uint THX_HW_PROFILE_DIALOG_PLUS = 2u;

		public const uint THX_HW_PROFILE_SVM = 4u;

		public const uint THX_HW_PROFILE_CRYSTALIZER = 8u;

		public const uint THX_HW_PROFILE_GRAPHIC_EQ = 16u;

		public const uint THX_HW_PROFILE_XBASS = 32u;

		public const uint THX_HW_PROFILE_BASS_MANAGEMENT = 64u;

		public const uint THX_HW_PROFILE_SPEAKER_ENHANCEMENT = 128u;
	}
}

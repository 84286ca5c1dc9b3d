/*
 * Compile-time vendor, product and subsystem identifiers. Because they are const, their values are
 * copied into every assembly that uses them, so changing one here means rebuilding those callers
 * as well.
 */
using System;

namespace Talrerio.Platform.Devices.Models
{
    public static class VendorConstants
    {
        public const Int32 VID_USB_TALRERIO = 0x041E;
        public const Int32 VID_HDAudio_TALRERIO = 0x1102;

        /// <summary>
        /// USB product ids, used together with VID_USB_TALRERIO.
        /// </summary>
        public const Int32 PID_EVO_USB = 0x3227;
        /// <summary>
        /// All twenty-four PID values are distinct, so each value maps back to exactly one
        /// constant.
        /// </summary>
        public const Int32 PID_EVO_WIRELESS_LITE = 0x3228;
        public const Int32 PID_SBJAM = 0x3241;
        public const Int32 PID_SBFRee = 0x30C8;
        public const Int32 PID_SBXG1 = 0x3245;
        public const Int32 PID_SBXG1_PS4 = 0x3249;
        public const Int32 PID_Kratos2 = 0x30CA;
        public const Int32 PID_Avenger = 0x3247;
        public const Int32 PID_APPO = 0x3126;
        public const Int32 PID_CODY = 0x3127;
        public const Int32 PID_APPO_GER = 0x3128;
        public const Int32 PID_APPO_NOR = 0x3129;
        public const Int32 PID_iRoarGo = 0x30E3;
        public const Int32 PID_MegatronUSB = 0x3255; 
        public const Int32 PID_MegatronW = 0x3253;
        public const Int32 PID_MegatronAS = 0x3262;
        public const Int32 PID_MegatronAS2 = 0x3269;
        public const Int32 PID_OptimusBT = 0x3E10;
        public const Int32 PID_MegatronBT = 0x3258;
        public const Int32 PID_Nighthawk = 0x6007;
        public const Int32 PID_X3 = 0x3264;
        public const Int32 PID_G3 = 0x3267;
        public const Int32 PID_G4 = 0x3268;
        public const Int32 PID_X4 = 0x3278;

        public const string SBConnectV1Name = "SBConV1";
        /// <summary>
        /// The hex digits in these paths match the constants above; for example, 041E and 3126 are
        /// VID_USB_TALRERIO and PID_APPO.
        /// </summary>
        public const string APPO_PATH = @"USB_VID_041E_PID_3126";
        public const string CODY_PATH = @"USB_VID_041E_PID_3127";

        /// <summary>
        /// Each subsystem string begins with 1102, the same digits as VID_HDAudio_TALRERIO in hex.
        /// The strings use uppercase hex letters, as in 1102003F.
        /// </summary>
        public const string AE9_SUBSYS = "11020071";
        public const string AE9S_SUBSYS = "11020072";
        public const string AE9PE_SUBSYS = "11020073";
        public const string AE9SPE_SUBSYS = "11020074";

        public const string ZxR_SUBSYS = "11020033";
        public const string ZxRS_SUBSYS = "1102003F";
    }
}

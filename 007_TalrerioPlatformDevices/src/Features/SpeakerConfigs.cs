/*
 * Models a speaker setup as a mode plus a bit mask of speaker positions, and converts it to and
 * from a single packed 32-bit value. In the packed form the top byte carries the mode and the
 * channel bits sit in the low 12 bits; packing also adds a copy of the channels shifted up by 12.
 * SpeakerConfig holds the pair, compares by both fields, and sorts modes into headphone, speaker
 * and total categories. SpeakerConfigConstants defines one bit per speaker position and composite
 * masks for common layouts. It also ranks nine of those layouts, and ChannelMaskSelectionAlgo uses
 * that ranking to pick a default mask.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Talrerio.Platform.Devices.Models;
using System.Reflection;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features
{
    namespace SpeakerConfigs
    {
        /// <summary>
        /// Immutable pair of mode and channel mask. Equals and GetHashCode depend only on these two
        /// values, so List.Contains and FirstOrDefault lookups in the feature classes match on
        /// both.
        /// </summary>
        public class SpeakerConfig
        {
            private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Mode codes live in the top byte of the packed value. External is zero, so an
            /// all-clear top byte decodes to external mode, and encoding external adds no bits.
            /// </summary>
            private const int SpeakerModeMaskExternal = 0x00000000;
            private const int SpeakerModeMaskInternal = 0x40000000;
            /// <summary>
            /// 0x80000000 and 0x90000000 exceed int.MaxValue, so unchecked casts keep the bit
            /// pattern as negative ints. This lets them match the int built from the masked top
            /// byte in GetSpeakerConfig.
            /// </summary>
            private const int SpeakerModeMaskHeadphone = unchecked((int)0x80000000);
            private const int SpeakerModeMaskDirectModeExternal = 0x10000000;
            private const int SpeakerModeMaskDirectModeInternal = 0x50000000;
            private const int SpeakerModeMaskDirectModeHeadphone = unchecked((int)0x90000000);
            private const int SpeakerModeMaskDirect192External = 0x08000000;

            public SpeakerMode SpeakerMode { get; }

            public uint SpeakerChannelMask { get; }

            public SpeakerConfig(SpeakerMode speakerMode, uint speakerChannelMask)
            {
                SpeakerMode = speakerMode;
                SpeakerChannelMask = speakerChannelMask;
            }

            /// <summary>
            /// Tests the low-frequency bit 0x8, so the 5.1 mask 0x3F gives true and the 2-channel
            /// mask 0x3 gives false. A null config is logged and counts as having no subwoofer.
            /// </summary>
            public static bool HasSubwoofer(SpeakerConfig speakerConfig)
            {
                if (speakerConfig == null)
                {
                    Logger.Info("SpeakerConfig is null");
                    return false;
                }

                return (speakerConfig.SpeakerChannelMask & SpeakerConfigConstants.SpeakerLowFrequency) != 0;
            }

            /// <summary>
            /// Decodes a packed value: the low 12 bits become the channel mask and the top byte
            /// selects the mode. Bits 12 to 23, where GetSpeakerConfigMask puts a copy of the
            /// channels, are ignored. A zero top byte, or any code not listed below, yields
            /// external mode. Example: 0x4003F03F has top byte 0x40000000, so it decodes to
            /// integrated mode with channel mask 0x3F.
            /// </summary>
            public static SpeakerConfig GetSpeakerConfig(uint speakerMask)
            {
                uint speakerMaskWithConfigType = speakerMask & 0x0FFF;
                // The unchecked int cast lets a set top bit compare equal to the negative
                // headphone constants.
                int speakerMode = unchecked((int)(speakerMask & 0xFF000000));
                SpeakerMode speakerModeResult = SpeakerMode.SpeakerModeExternal;

                switch (speakerMode)
                {
                    case SpeakerModeMaskHeadphone:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeHeadPhone;
                            break;
                        }
                    case SpeakerModeMaskInternal:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeIntegrated;
                            break;
                        }
                    case SpeakerModeMaskDirectModeExternal:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeDirectModeExternal;
                            break;
                        }
                    case SpeakerModeMaskDirectModeInternal:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeDirectModeIntegrated;
                            break;
                        }
                    case SpeakerModeMaskDirectModeHeadphone:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeDirectModeHeadPhone;
                            break;
                        }
                    case SpeakerModeMaskDirect192External:
                        {
                            speakerModeResult = SpeakerMode.SpeakerModeDirect192External;
                            break;
                        }
                }

                return new SpeakerConfig(speakerModeResult, speakerMaskWithConfigType);
            }

            /// <summary>
            /// Packs a config into the form GetSpeakerConfig reads. The mode code goes in the top
            /// byte and the channel mask goes in bits 0 to 11 and again in bits 12 to 23. External
            /// mode, and any mode not listed below, contributes no mode bits.
            /// </summary>
            public static uint GetSpeakerConfigMask(SpeakerConfig speakerConfig)
            {
                Int32 speakerMode = 0;
                switch (speakerConfig.SpeakerMode)
                {
                    case SpeakerMode.SpeakerModeIntegrated:
                        {
                            speakerMode = SpeakerModeMaskInternal;

                            break;
                        }
                    case SpeakerMode.SpeakerModeHeadPhone:
                        {
                            speakerMode = SpeakerModeMaskHeadphone;
                            break;
                        }
                    case SpeakerMode.SpeakerModeDirectModeExternal:
                        {
                            speakerMode = SpeakerModeMaskDirectModeExternal;
                            break;
                        }
                    case SpeakerMode.SpeakerModeDirectModeIntegrated:
                        {
                            speakerMode = SpeakerModeMaskDirectModeInternal;
                            break;
                        }
                    case SpeakerMode.SpeakerModeDirectModeHeadPhone:
                        {
                            speakerMode = SpeakerModeMaskDirectModeHeadphone;
                            break;
                        }
                    case SpeakerMode.SpeakerModeDirect192External:
                        {
                            speakerMode = SpeakerModeMaskDirect192External;
                            break;
                        }
                }

                // Example: integrated mode with 0x3F gives 0x40000000 | 0x3F | 0x3F000 =
                // 0x4003F03F. This decodes back to the same pair because 0x3F fits in 12 bits.
                uint result = (uint)(speakerMode | speakerConfig.SpeakerChannelMask | speakerConfig.SpeakerChannelMask << 12);

                return result;
            }

            public override bool Equals(object obj)
            {
                var item = obj as SpeakerConfig;

                if (item == null)
                {
                    return false;
                }

                return (SpeakerMode == item.SpeakerMode)
                    && (SpeakerChannelMask == item.SpeakerChannelMask);
            }

            /// <summary>
            /// Built from the same mode and mask that Equals compares, so equal configs share a
            /// hash code. Distinct configs can still collide, for example external mode and an
            /// unlisted mode with the same mask.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)(SpeakerConfig.GetSpeakerConfigMask(this));
            }

            public override string ToString()
            {
                return SpeakerMode.ToString() + ", " + SpeakerChannelMask.ToString();
            }

            /// <summary>
            /// SpeakerModeTotal gets its own category, and both headphone modes count as headphone.
            /// Every other mode, including integrated and the direct speaker modes, counts as
            /// speaker.
            /// </summary>
            public static SpeakerModeCat GetSpeakerModeCategory(SpeakerMode speakerMode)
            {
                if (speakerMode == SpeakerMode.SpeakerModeTotal)
                {
                    return SpeakerModeCat.SpeakerModeCatTotal;
                }
                else if (speakerMode == SpeakerMode.SpeakerModeHeadPhone || speakerMode == SpeakerMode.SpeakerModeDirectModeHeadPhone)
                {
                    return SpeakerModeCat.SpeakerModeCatHP;
                }

                //Other mode will fall into speaker category
                return SpeakerModeCat.SpeakerModeCatSpeaker;
            }
        }

        /// <summary>
        /// Position bits run one per position from 0x1 to 0x20000, and the layout masks are ORs of
        /// them. Because all masks are consts, the static collections above can reference them
        /// despite being declared first.
        /// </summary>
        public static class SpeakerConfigConstants
        {
            /// <summary>
            /// Nine layouts are listed here. The 2.1 and 4.1 masks declared at the end appear in
            /// neither collection, so ChannelMaskToPriority has no entry for them.
            /// </summary>
            public static readonly List<uint> AllSupportedChannelMasks = new List<uint> { SpeakerConfig2ChannelMask, SpeakerConfigSurroundChannelMask, SpeakerConfig41SChannelMask, SpeakerConfig4ChannelMask, SpeakerConfig51SChannelMask, SpeakerConfig51ChannelMask, SpeakerConfig61SChannelMask, SpeakerConfig61ChannelMask, SpeakerConfig71ChannelMask };
            /// <summary>
            /// A higher number means a more preferred default: 2-channel ranks 0 and 7.1 ranks 8.
            /// </summary>
            public static readonly Dictionary<uint, int> ChannelMaskToPriority = new Dictionary<uint, int> { { SpeakerConfig2ChannelMask, 0 }, { SpeakerConfigSurroundChannelMask, 1 }, { SpeakerConfig41SChannelMask, 2 }, { SpeakerConfig4ChannelMask, 3 }, { SpeakerConfig51SChannelMask, 4 }, { SpeakerConfig51ChannelMask, 5 }, { SpeakerConfig61SChannelMask, 6 }, { SpeakerConfig61ChannelMask, 7 }, { SpeakerConfig71ChannelMask, 8 } };

            public const uint SpeakerFrontLeft = 0x1;

            public const uint SpeakerFrontRight = 0x2;

            public const uint SpeakerFrontCenter = 0x4;

            public const uint SpeakerLowFrequency = 0x8;

            public const uint SpeakerBackLeft = 0x10;

            public const uint SpeakerBackRight = 0x20;

            public const uint SpeakerFrontLeftOfCenter = 0x40;

            public const uint SpeakerFrontRightOfCenter = 0x80;

            public const uint SpeakerBackCenter = 0x100;

            public const uint SpeakerSideLeft = 0x200;

            public const uint SpeakerSideRight = 0x400;

            public const uint SpeakerTopCenter = 0x800;

            public const uint SpeakerTopFrontLeft = 0x1000;

            public const uint SpeakerTopFrontCenter = 0x2000;

            public const uint SpeakerTopFrontRight = 0x4000;

            public const uint SpeakerTopBackLeft = 0x8000;

            public const uint SpeakerTopBackCenter = 0x10000;

            public const uint SpeakerTopBackRight = 0x20000;

            public const uint SpeakerMappingAll = 0xFFFFFFFF;

            /// <summary>
            /// Speaker config channel mask
            /// </summary>
            public const uint SpeakerConfig2ChannelMask = SpeakerFrontLeft | SpeakerFrontRight;

            /// <summary>
            /// Equals 0x107: front left, front right, front center and back center.
            /// </summary>
            public const uint SpeakerConfigSurroundChannelMask = SpeakerConfig2ChannelMask | SpeakerFrontCenter | SpeakerBackCenter;
            
            public const uint SpeakerConfig4ChannelMask = SpeakerFrontLeft | SpeakerFrontRight | SpeakerBackLeft | SpeakerBackRight;

            public const uint SpeakerConfig41SChannelMask = SpeakerConfig2ChannelMask | SpeakerSideLeft | SpeakerSideRight;

            /// <summary>
            /// 5.1 uses the back pair: 0x33 | 0x4 | 0x8 = 0x3F. The S variants use the side pair
            /// instead, so 5.1S is 0x60F.
            /// </summary>
            public const uint SpeakerConfig51ChannelMask = SpeakerConfig4ChannelMask | SpeakerFrontCenter | SpeakerConfigConstants.SpeakerLowFrequency;

            public const uint SpeakerConfig51SChannelMask = SpeakerConfig2ChannelMask | SpeakerFrontCenter | SpeakerConfigConstants.SpeakerLowFrequency | SpeakerSideLeft | SpeakerSideRight;

            public const uint SpeakerConfig61ChannelMask = SpeakerConfig51ChannelMask | SpeakerBackCenter;

            public const uint SpeakerConfig61SChannelMask = SpeakerConfig51SChannelMask | SpeakerBackCenter;

            /// <summary>
            /// 0x3F | 0x600 = 0x63F.
            /// </summary>
            public const uint SpeakerConfig71ChannelMask = SpeakerConfig51ChannelMask | SpeakerSideLeft | SpeakerSideRight;

            /// <summary>
            /// 2.1 is 0xB and 4.1 is 0x3B.
            /// </summary>
            public const uint SpeakerConfig21ChannelMask = SpeakerFrontLeft | SpeakerFrontRight | SpeakerConfigConstants.SpeakerLowFrequency;

            public const uint SpeakerConfig41ChannelMask = SpeakerConfig4ChannelMask | SpeakerConfigConstants.SpeakerLowFrequency;
        }
    }
}

/*
 * Holds a fixed catalogue of property keys for device and audio-effect settings. Each key pairs a
 * Guid, parsed from a string literal, with a numeric property id through the PROPERTYKEY
 * constructor. Related keys share one Guid and differ only by id, so a key's identity is the pair
 * and not either part alone. The class has no methods and no mutable state: every member is a
 * public static readonly field. Field initializers run top to bottom, which is why each Guid field
 * sits above the keys built from it.
 */
using System;
using Talrerio.Platform.CoreAudio.Externals;

// ReSharper disable InconsistentNaming
namespace Talrerio.Platform.Devices.Features.PropKeys
{
    /// <summary>
    /// Being static, the class cannot be instantiated, and its field initializers run once, before
    /// the first access to any field. If any Guid literal below is malformed, the Guid(string)
    /// constructor throws inside that initializer. Every later access to any field of the class
    /// then fails with a TypeInitializationException, not just access to the key built from the bad
    /// literal.
    /// </summary>
    public static class CTPropKeys
    {
        // endpoints
        public static readonly Guid CTPKEY_Endpoint_Id_Guid =
            new Guid("233164C8-1B2C-4C7D-BC68-B671687A2567");

        /// <summary>
        /// Built from the field just above. Static initializers run in textual order, so moving
        /// this line above its Guid field would build the key from that field's default value
        /// instead of the parsed one. Ids are chosen per Guid: this one uses 1 while the next
        /// family uses 0, and nothing requires ids to start at 0 or to run in sequence.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Endpoint_Id = new PROPERTYKEY(CTPKEY_Endpoint_Id_Guid, 1);

        public static readonly Guid CTPKEY_Config_Id_Guid =
            new Guid("3C6DB426-ECFF-4E5C-B141-1A8DD906C3EC");

        public static readonly PROPERTYKEY CTPKEY_Config_Id = new PROPERTYKEY(CTPKEY_Config_Id_Guid, 0);

        public static readonly Guid CTPKEY_AudioEndpoint_Guid =
            new Guid("1da5d803-d492-4edd-8c23-e0c0ffee7f0e");

        /// <summary>
        /// Only two keys use this Guid, at ids 3 and 6. No key in this class uses ids 4 or 5 under
        /// this Guid, or ids 0 to 2.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_AudioEndpoint_PhysicalSpeakers =
                                new PROPERTYKEY(CTPKEY_AudioEndpoint_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_AudioEndpoint_FullRangeSpeakers =
                                new PROPERTYKEY(CTPKEY_AudioEndpoint_Guid, 6);
        public static readonly Guid PKEY_AudioEngine_DeviceFormatFloat_Guid =
            new Guid("e4870e26-3cc5-4cd2-ba46-ca0a9a70ed04");

        public static readonly PROPERTYKEY PKEY_AudioEngine_DeviceFormatFloat =
                                new PROPERTYKEY(PKEY_AudioEngine_DeviceFormatFloat_Guid, 0);

        public static readonly Guid CTPKEY_Swap_Enable_Guid =
            new Guid("7F06293B-0BF6-4F46-8B63-072E15C6375E");

        public static readonly PROPERTYKEY CTPKEY_Swap_Enable =
            new PROPERTYKEY(CTPKEY_Swap_Enable_Guid, 0);

        public static readonly Guid CTPKEY_Equalizer_Guid =
            new Guid("88C9F941-61B6-4179-8F24-9604EB7F56B7");

        /// <summary>
        /// The whole-equalizer keys take ids 0 and 1, and the band keys start at 100. That leaves
        /// ids 2 to 99 under this Guid unused here, so the band ranges and the whole-equalizer
        /// ranges cannot collide.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Equalizer_Enable =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 0);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_PreAmpLevel =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 1);

        /// <summary>
        /// Band keys follow id = 100 + band index, checked across all ten: BandLevel00 is 100,
        /// BandLevel07 is 100 + 7 = 107, and BandLevel09 is 109. Keeping that rule, a further band
        /// would get id 110.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel00 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 100);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel01 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 101);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel02 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 102);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel03 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 103);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel04 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 104);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel05 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 105);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel06 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 106);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel07 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 107);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel08 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 108);

        public static readonly PROPERTYKEY CTPKEY_Equalizer_BandLevel09 =
            new PROPERTYKEY(CTPKEY_Equalizer_Guid, 109);

        public static readonly Guid CTPKEY_MultiSpeakerSurround_Version_Guid =
            new Guid("F0ED9604-DA5B-4447-94F0-D6E22922A92E");

        /// <summary>
        /// The only key under its Guid, at id 0.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerSurround_Version =
            new PROPERTYKEY(CTPKEY_MultiSpeakerSurround_Version_Guid, 0);


        /// <summary>
        /// Six keys share this Guid. Ids 0 to 2 are the three enables and ids 3 to 5 the three
        /// focus percentages, both in the order headphone, stereo, multichannel. A mode's focus id
        /// is therefore its enable id + 3: Stereo_Enable is 1, so Stereo_Focus_Pcnt is 1 + 3 = 4.
        /// </summary>
        public static readonly Guid CTPKEY_MultiSpeakerStereoUpmix_Guid =
            new Guid("6FBE372C-62AC-400D-BD39-DE6C5376ECA5");
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Headphone_Enable =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Stereo_Enable =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Multichannel_Enable =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Headphone_Focus_Pcnt =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Stereo_Focus_Pcnt =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerStereoUpmix_Multichannel_Focus_Pcnt =
            new PROPERTYKEY(CTPKEY_MultiSpeakerStereoUpmix_Guid, 5);


        /// <summary>
        /// Same enable-then-percentage layout as the family above, but with a single mode, so the
        /// percentage key sits at enable id + 1: enable 0, focus 1.
        /// </summary>
        public static readonly Guid CTPKEY_MultiSpeakerSurround_StereoDuplication_Guid =
                    new Guid("3EF5290A-EE77-4DEA-919E-CCCDF7625E21");
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerSurround_StereoDuplication_Enable =
            new PROPERTYKEY(CTPKEY_MultiSpeakerSurround_StereoDuplication_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_MultiSpeakerSurround_StereoDuplication_Focus_Pcnt =
            new PROPERTYKEY(CTPKEY_MultiSpeakerSurround_StereoDuplication_Guid, 1);


        /// <summary>
        /// The only key under its Guid, at id 0.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerConfig_HeadphoneOverride_Guid =
            new Guid("E8D2D16C-A666-44A0-BB77-3051F7384D22");
        public static readonly PROPERTYKEY CTPKEY_SpeakerConfig_HeadphoneOverride =
            new PROPERTYKEY(CTPKEY_SpeakerConfig_HeadphoneOverride_Guid, 0);

        /// <summary>
        /// Two keys share this Guid, at ids 4 and 6. No other id under it is used in this class.
        /// </summary>
        public static readonly Guid CTPKEY_Realtek_Guid =
            new Guid("3BA0CD54-830F-4551-A6EB-F3EAB68E3700");
        public static readonly PROPERTYKEY CTPKEY_Realtek_HP =
            new PROPERTYKEY(CTPKEY_Realtek_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_Realtek_Internal_Speaker =
            new PROPERTYKEY(CTPKEY_Realtek_Guid, 6);


        public static readonly Guid CTPKEY_MarketingName_Guid =
            new Guid("AF36A5FD-351B-45F3-8AD4-F354C03F5BC3");
            /// <summary>
            /// The only key under its Guid, at id 0.
            /// </summary>
            public static readonly PROPERTYKEY CTPKEY_MarketingName =
                new PROPERTYKEY(CTPKEY_MarketingName_Guid, 0);

        /// <summary>
        /// Three keys, ids 0 to 2, with the enable switch at 0 as in the other multi-key families
        /// of this class.
        /// </summary>
        public static readonly Guid CTPKEY_BassBoost_Guid =
            new Guid("CEA7DAB2-7E38-4BB6-B32D-ED366A966BF2");
            public static readonly PROPERTYKEY CTPKEY_BassBoost_Enable =
                new PROPERTYKEY(CTPKEY_BassBoost_Guid, 0);
            public static readonly PROPERTYKEY CTPKEY_BassBoost_Level =
                new PROPERTYKEY(CTPKEY_BassBoost_Guid, 1);
            public static readonly PROPERTYKEY CTPKEY_BassBoost_Frequency =
                new PROPERTYKEY(CTPKEY_BassBoost_Guid, 2);

        /// <summary>
        /// Three keys, ids 0 to 2, enable first, laid out like the family above but under its own
        /// Guid, so equal ids here do not collide with it.
        /// </summary>
        public static readonly Guid CTPKEY_BassManagement_Guid =
            new Guid("D894C4D0-ACB9-4CA6-BF1D-70429B16394D");
            public static readonly PROPERTYKEY CTPKEY_BassManagement_Enable =
                            new PROPERTYKEY(CTPKEY_BassManagement_Guid, 0);
            public static readonly PROPERTYKEY CTPKEY_BassManagement_CrossOverFrequency =
                            new PROPERTYKEY(CTPKEY_BassManagement_Guid, 1);
            public static readonly PROPERTYKEY CTPKEY_BassManagement_SubwooferGain_Level =
                            new PROPERTYKEY(CTPKEY_BassManagement_Guid, 2);

        /// <summary>
        /// Two keys, enable at id 0 and level at id 1.
        /// </summary>
        public static readonly Guid CTPKEY_Environment_Guid =
            new Guid("90B7F7E6-7DA2-4564-9858-91957A70B552");
            public static readonly PROPERTYKEY CTPKEY_Environment_Enable =
                new PROPERTYKEY(CTPKEY_Environment_Guid, 0);
            public static readonly PROPERTYKEY CTPKEY_Environment_Level =
                new PROPERTYKEY(CTPKEY_Environment_Guid, 1);

        /// <summary>
        /// Twenty-four keys share this Guid at ids 0 to 23, each id used once with no gaps. The
        /// last one, Flags, is 23, so the next free id under this Guid is 24.
        /// </summary>
        public static readonly Guid CTPKEY_EAX3Reverb_Guid =
            new Guid("C90924E4-C3D3-49A4-8C1C-C0BBACB018B3");
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Environment =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Environmentsize =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_EnvironmentDiffusion =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Room =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_RoomHF =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_RoomLF =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_DecayTime =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_DecayHFRatio =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_DecayLFRatio =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Reflections =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 9);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ReflectionsDelay =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 10);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ReflectionsPan =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 11);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Reverb =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 12);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ReverbDelay =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 13);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ReverbPan =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 14);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_EchoTime =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 15);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_EchoDepth =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 16);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ModulationTime =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 17);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_ModulationDepth =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 18);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_AirAbsorptionHF =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 19);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_HFReference =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 20);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_LFReference =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 21);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_RoomRolloffFactor =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 22);
        public static readonly PROPERTYKEY CTPKEY_EAX3Reverb_Flags =
            new PROPERTYKEY(CTPKEY_EAX3Reverb_Guid, 23);

        /// <summary>
        /// Three keys, ids 0 to 2, enable at 0.
        /// </summary>
        public static readonly Guid CTPKEY_Crystalizer_Guid =
            new Guid("7C060DBC-BE6F-45A5-86B5-109F4400634C");
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_Enable =
                            new PROPERTYKEY(CTPKEY_Crystalizer_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_Pcnt =
                            new PROPERTYKEY(CTPKEY_Crystalizer_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_Crystalizer_Cap =
                            new PROPERTYKEY(CTPKEY_Crystalizer_Guid, 2);

        public static readonly Guid CTPKEY_CommandRouter_SettingsOverride_Guid =
                    new Guid("BB282A80-2A05-4C17-AA45-9910F8F7D30D");
        /// <summary>
        /// The only key under its Guid, at id 0.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_CommandRouter_SettingsOverride =
                            new PROPERTYKEY(CTPKEY_CommandRouter_SettingsOverride_Guid, 0);

        /// <summary>
        /// This Guid and the one two fields down differ only in the last hex digit of their first
        /// group (…B3 against …B4). They are separate Guids, so the two settings-override keys
        /// built from them, both at id 0, are distinct keys despite their near-identical names.
        /// </summary>
        public static readonly Guid CTPKEY_Endpoint_SettingsOverride_Guid =
            new Guid("872573B3-2F9B-4FD1-83C7-4E3039AEFBF1");
        public static readonly PROPERTYKEY CTPKEY_Endpoint_SettingsOverride =
            new PROPERTYKEY(CTPKEY_Endpoint_SettingsOverride_Guid, 0);

        public static readonly Guid CTPKEY_EndpointSettingsOverride_Guid =
            new Guid("872573B4-2F9B-4FD1-83C7-4E3039AEFBF1");
        /// <summary>
        /// Under the …B4 Guid above. Referring to this field instead of
        /// CTPKEY_Endpoint_SettingsOverride selects a different key.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_EndpointSettingsOverride =
                            new PROPERTYKEY(CTPKEY_EndpointSettingsOverride_Guid, 0);


        public static readonly Guid CTPKEY_SVM_Enable_Guid =
            new Guid("0F12A9A5-3E81-4BAD-A0EC-700CE2343711");
        /// <summary>
        /// This key and the next two are each the only key under their own Guid, at id 0.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_SVM_Enable =
            new PROPERTYKEY(CTPKEY_SVM_Enable_Guid, 0);


        public static readonly Guid CTPKEY_Disables_TalrerioEffects_Guid =
            new Guid("EB2FF3AE-3ED4-4F61-BFE4-4553708A402E");
        public static readonly PROPERTYKEY CTPKEY_Disables_TalrerioEffects =
            new PROPERTYKEY(CTPKEY_Disables_TalrerioEffects_Guid, 0);

        public static readonly Guid CTPKEY_Force_PhysicalSpeakers_with_Encoder_Guid =
            new Guid("55B9923B-DD06-4605-9EF7-217AC8BAFD1B");
        public static readonly PROPERTYKEY CTPKEY_Force_PhysicalSpeakers_with_Encoder =
            new PROPERTYKEY(CTPKEY_Force_PhysicalSpeakers_with_Encoder_Guid, 0);

        /// <summary>
        /// _Guid is shared by keys spread through the class: ids 0, 131072, 196608, 196609 and
        /// 196610 in this block, and ids 1 and 2 for the two keys placed after the output-format
        /// block. All seven ids are distinct. A new key under _Guid must avoid every one of them,
        /// not only those declared next to this field.
        /// </summary>
        public static readonly Guid _Guid =
            new Guid("D04E05A6-594B-4FB6-A80D-01AF5EED7D1D");
        public static readonly PROPERTYKEY PKEY_DGFX_Encoder_Selection =
                            new PROPERTYKEY(_Guid, 131072);
        public static readonly PROPERTYKEY PKEY_DGFX_Encoder_Enable_Default =
                            new PROPERTYKEY(_Guid, 0);
        /// <summary>
        /// 196608, 196609 and 196610 are consecutive, one per key in declaration order. The
        /// selection key above, at 131072, is not part of that run.
        /// </summary>
        public static readonly PROPERTYKEY PKEY_MLFX_Matrix_Mode =
                            new PROPERTYKEY(_Guid, 196608);
        public static readonly PROPERTYKEY PKEY_MLFX_Select_Music_Else_Cinema =
                            new PROPERTYKEY(_Guid, 196609);
        public static readonly PROPERTYKEY PKEY_MLFX_Music_Gain =
                            new PROPERTYKEY(_Guid, 196610);

        /// <summary>
        /// Fifteen keys share this Guid at ids 0 to 14, one per field name, in declaration order
        /// with no gaps.
        /// </summary>
        public static readonly Guid CTPKEY_DeviceOutFormat_Guid =
            new Guid("44BA2AA2-EEAE-4A3C-92CB-B06B460BE3D4");
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_Tag =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_nChannels =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_nSamplesPerSec =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_nAvgBytesPerSec =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_nBlockAlign =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_wBitsPerSample =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_cbSize =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 6);
        /// <summary>
        /// Ids 7, 8 and 9 each get a key of their own, so a reader must pick the one it needs. One
        /// id does not serve all three names.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_wValidBitsPerSample =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 7);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_wSamplesPerBlock =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 8);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_wReserved =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 9);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_dwChannelMask =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 10);
        /// <summary>
        /// The SubFormat value is spread over four keys, ids 11 to 14, one per Data part. A caller
        /// needs all four to cover every part.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_SubFormat_Data1 =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 11);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_SubFormat_Data2 =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 12);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_SubFormat_Data3 =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 13);
        public static readonly PROPERTYKEY CTPKEY_DeviceOutFormat_SubFormat_Data4 =
                            new PROPERTYKEY(CTPKEY_DeviceOutFormat_Guid, 14);


            /// <summary>
            /// The only key under this Guid, at id 22. No other id under this Guid is used in this
            /// class.
            /// </summary>
            public static readonly Guid CTPKEY_UpmixActiveAlgo_Guid =
                            new Guid("C14BF9EC-F073-4B7D-BF81-93EE8FD28AB0");
            public static readonly PROPERTYKEY CTPKEY_UpmixActiveAlgo =
                            new PROPERTYKEY(CTPKEY_UpmixActiveAlgo_Guid, 22);

        /// <summary>
        /// Another key under _Guid, at id 1. Together with the key at id 2 just below, it completes
        /// the seven ids listed at the _Guid field.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_PreMixLFX_APO =
            new PROPERTYKEY(_Guid, 1);


            public static readonly PROPERTYKEY CTPKEY_PostMixGFX_APO =
                new PROPERTYKEY(_Guid, 2);

        /// <summary>
        /// Ids 0 to 7 hold the parameter keys and 97 to 99 the info, supported and enable keys. Ids
        /// 8 to 96 are unused under this Guid. This Guid differs from CTPKEY_Guid0 further down, so
        /// equal ids in the two families name different keys.
        /// </summary>
        public static readonly Guid CTPKEY_Guid =
            new Guid("12C98F26-05CD-458C-829E-219E482FAD8E");
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_FormantFreq1 =
                            new PROPERTYKEY(CTPKEY_Guid, 0);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_FormantFreq2 =
                            new PROPERTYKEY(CTPKEY_Guid, 1);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_FormantFreq3 =
                            new PROPERTYKEY(CTPKEY_Guid, 2);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_PitchFactor =
                            new PROPERTYKEY(CTPKEY_Guid, 3);
        /// <summary>
        /// Same Guid and id as PITCHSHIFT_PitchFactor, so the two fields hold equal keys and either
        /// name addresses the same property. Changing the id in one field but not the other would
        /// make them different keys.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_VoiceFx_PitchModulation =
            new PROPERTYKEY(CTPKEY_Guid, 3);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_FormantFactor =
                            new PROPERTYKEY(CTPKEY_Guid, 4);
        /// <summary>
        /// Equal to PITCHSHIFT_FormantFactor, both being id 4 under the same Guid. The same rule as
        /// the id 3 pair applies: the two fields stay the same key only while their ids match.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_VoiceFx_EnvelopModulation =
            new PROPERTYKEY(CTPKEY_Guid, 4);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_PitchVariability =
                            new PROPERTYKEY(CTPKEY_Guid, 5);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_QuiverDepth =
                            new PROPERTYKEY(CTPKEY_Guid, 6);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_ContourDepth =
                            new PROPERTYKEY(CTPKEY_Guid, 7);
        /// <summary>
        /// The three ids at the top of the range are kept apart from the parameters at 0 to 7. The
        /// family below also puts Supported at 98 and Enable at 99.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_ParamInfo =
                            new PROPERTYKEY(CTPKEY_Guid, 97);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_Supported =
                            new PROPERTYKEY(CTPKEY_Guid, 98);
        public static readonly PROPERTYKEY CTPKEY_PITCHSHIFT_Enable =
                            new PROPERTYKEY(CTPKEY_Guid, 99);

        /// <summary>
        /// Parameter keys take ids 0 to 10, then Supported takes 98 and Enable 99, leaving 11 to 97
        /// unused under this Guid.
        /// </summary>
        public static readonly Guid CTPKEY_SILENCER_Guid =
            new Guid("5FA7CE37-243F-417B-B503-AF4633DA5799");
            public static readonly PROPERTYKEY CTPKEY_SILENCER_AdaptationStep =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 0);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_Selectivity =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 1);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_FastSmoothFactor =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 2);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_SlowSmoothFactor =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 3);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_MaxAttenuation =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 4);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_VoiceEQLowFGain =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 5);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_VoiceEQHighFGain =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 6);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_VoiceEQFullGain =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 7);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_LowFOverestimationFactor =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 8);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_MidFOverestimationFactor =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 9);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_HighFOverestimationFactor =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 10);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_Supported =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 98);
            public static readonly PROPERTYKEY CTPKEY_SILENCER_Enable =
                            new PROPERTYKEY(CTPKEY_SILENCER_Guid, 99);

        public static readonly Guid CTPKEY_HID_Silencer_Supported_Guid =
            new Guid("B99D4010-1213-4A20-9EE2-2B1EB4824C5C");
        /// <summary>
        /// Under its own Guid at id 0. It is a different key from CTPKEY_SILENCER_Supported, which
        /// is id 98 under the silencer Guid, even though the two names overlap.
        /// </summary>
        public static readonly PROPERTYKEY CTPKEY_HID_Silencer_Supported =
            new PROPERTYKEY(CTPKEY_HID_Silencer_Supported_Guid, 0);


        /// <summary>
        /// Two keys: enable at id 0, level at id 1.
        /// </summary>
        public static readonly Guid CTPKEY_MicBoost_Guid =
            new Guid("B59E70A1-D8FF-4354-B1B0-FD3621E9A71F");
            public static readonly PROPERTYKEY CTPKEY_MicBoost_Enable =
                new PROPERTYKEY(CTPKEY_MicBoost_Guid, 0);
            public static readonly PROPERTYKEY CTPKEY_MicBoost_Level =
                new PROPERTYKEY(CTPKEY_MicBoost_Guid, 1);
           
        /// <summary>
        /// This Guid and the next two each carry a single enable key at id 0.
        /// </summary>
        public static readonly Guid CTPKEY_GossetSmithSRC_Enable_Guid =
            new Guid("1A07C7F6-4166-4834-9B5A-0CA6969B294B");
            public static readonly PROPERTYKEY CTPKEY_GossetSmithSRC_Enable =
                new PROPERTYKEY(CTPKEY_GossetSmithSRC_Enable_Guid, 0);
           

        public static readonly Guid CTPKEY_BandSplit_Enable_Guid =
            new Guid("81671892-4394-4C89-B7EC-6D2DE7A785A2");
            public static readonly PROPERTYKEY CTPKEY_BandSplit_Enable =
                            new PROPERTYKEY(CTPKEY_BandSplit_Enable_Guid, 0);
           

        public static readonly Guid CTPKEY_BandCombine_Enable_Guid =
            new Guid("CD87F3F6-59CF-4816-BC05-29A21807EE07");
            public static readonly PROPERTYKEY CTPKEY_BandCombine_Enable =
                            new PROPERTYKEY(CTPKEY_BandCombine_Enable_Guid, 0);
           

        /// <summary>
        /// Three keys, ids 0 to 2. This Guid is not CTPKEY_Guid, so Effects_Enabled at id 0 here is
        /// a different key from PITCHSHIFT_FormantFreq1 at id 0 there.
        /// </summary>
        public static readonly Guid CTPKEY_Guid0 =
            new Guid("95CDD70D-8D6C-4ED5-8873-D7AB1ED0FCF4");
            public static readonly PROPERTYKEY CTPKEY_Effects_Enabled =
                            new PROPERTYKEY(CTPKEY_Guid0, 0);
            public static readonly PROPERTYKEY CTPKEY_XFi_1_1_Effects_Enabled =
                            new PROPERTYKEY(CTPKEY_Guid0, 1);
            public static readonly PROPERTYKEY CTPKEY_THX_Effects_Enabled =
                            new PROPERTYKEY(CTPKEY_Guid0, 2);

        /// <summary>
        /// This Guid and the next two each carry one key at id 0.
        /// </summary>
        public static readonly Guid CTPKEY_High_Band_Process_Enabled_Guid =
            new Guid("DBD7BD1B-AF04-4960-A346-14E5B58222C2");
            public static readonly PROPERTYKEY CTPKEY_High_Band_Process_Enabled =
                            new PROPERTYKEY(CTPKEY_High_Band_Process_Enabled_Guid, 0);
           
        public static readonly Guid CTPKEY_GFX_Buffer_Time_Guid =
            new Guid("DD00ADB4-CC3B-45DA-B49D-DE39F7416780");
            public static readonly PROPERTYKEY CTPKEY_GFX_Buffer_Time =
                            new PROPERTYKEY(CTPKEY_GFX_Buffer_Time_Guid, 0);
           

        public static readonly Guid CTPKEY_LoadGraphicEQ_Guid =
            new Guid("C6BCA86C-D5D9-499E-B523-FB590E69EFAE");
            public static readonly PROPERTYKEY CTPKEY_LoadGraphicEQ =
                            new PROPERTYKEY(CTPKEY_LoadGraphicEQ_Guid, 0);
           

        /// <summary>
        /// The field name has no underscore after the CTPKEY prefix, unlike the fields around it.
        /// References must match the name exactly as declared.
        /// </summary>
        public static readonly Guid CTPKEYGraphicEQ_PresetFile_Guid =
            new Guid("065BBA2B-E154-447E-9D3C-07BD40605655");
            public static readonly PROPERTYKEY CTPKEYGraphicEQ_PresetFile =
                            new PROPERTYKEY(CTPKEYGraphicEQ_PresetFile_Guid, 0);
           

        /// <summary>
        /// The sole key under its Guid, at id 0, and the last field the type initializer builds.
        /// </summary>
        public static readonly Guid CTPKEY_Audio_Effects_Support_Guid =
            new Guid("781616AE-71FF-4BD2-AE42-60E708274054");
            public static readonly PROPERTYKEY CTPKEY_Audio_Effects_Support =
                            new PROPERTYKEY(CTPKEY_Audio_Effects_Support_Guid, 0);
           
    }
}

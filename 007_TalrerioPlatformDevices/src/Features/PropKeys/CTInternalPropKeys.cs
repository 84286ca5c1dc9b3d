/*
 * Holds fixed identifiers for device properties: one group of Guid values, then PROPERTYKEY values
 * that pair one of those Guids with an integer id. Several keys share one Guid and differ only in
 * their id, so a key is identified by the Guid and id together. Every member is static readonly,
 * so all values are built once by the type initializer on first access to the class and cannot be
 * reassigned afterwards. Each PROPERTYKEY reads a Guid field declared earlier in the class, so the
 * declaration order of the two groups matters.
 */
using System;
using Talrerio.Platform.CoreAudio.Externals;
namespace Talrerio.Platform.Devices.Features.PropKeys
{
    /// <summary>
    /// Static readonly fields are initialized in textual order. A PROPERTYKEY placed above the Guid
    /// it uses would read that Guid while it is still its default value, Guid.Empty. New Guids
    /// therefore go in the first group, above every key that uses them.
    /// </summary>
    public static class CTInternalPropKeys
    {
        /// <summary>
        /// Guids in this group use the component constructor: one 32-bit value, two 16-bit values
        /// and eight bytes. A first value above 0x7FFFFFFF, as here, binds the unsigned overload
        /// and smaller ones bind the signed overload; both give the same Guid.
        /// </summary>
        public static readonly Guid CTPKEY_Endpoint_Id2_Guid                                = new Guid(0xB3F8FA53, 0x0004, 0x438E, 0x90,  0x03, 0x51, 0xA4, 0x6E, 0x13, 0x9B, 0xFC);
        /// <summary>
        /// Only one key is built on this Guid, with id 999.
        /// </summary>
        public static readonly Guid CTPKEY_MultiSpeakerSurround_StereoDuplication_WasSelected_Guid 
                                                                                            = new Guid(0x3ef5290a, 0xee77, 0x4dea, 0x91,  0x9e, 0xcc, 0xcd, 0xf7, 0x62, 0x5e, 0x21);
        /// <summary>
        /// Shared by five keys. Ids 1000 to 1003 form one run and the key named Executable sits
        /// apart at 2000, so a new key on this Guid must avoid both.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerConfig_Guid                               = new Guid(0xe8d2d16c, 0xa666, 0x44a0, 0xbb,  0x77, 0x30, 0x51, 0xf7, 0x38, 0x4d, 0x22);
        /// <summary>
        /// Five keys share this Guid with ids 0 to 4. The restore flag takes id 0, ahead of volume,
        /// mute and the two mic boost entries.
        /// </summary>
        public static readonly Guid CTPKEY_AudioEndpointVolume_Guid                         = new Guid(0x336F1945, 0x8E35, 0x4361, 0xA8,  0x6B, 0x3F, 0x19, 0x2C, 0xF7, 0xD8, 0xE5);
        /// <summary>
        /// Carries the two keys suffixed SR and BD, with ids 1 and 2.
        /// </summary>
        public static readonly Guid CTPKEY_AudioEndpointFormat_Guid                         = new Guid(0x0bb5ba64, 0xd567, 0x4aeb, 0xa5,  0x44, 0x9d, 0x68, 0x5c, 0x5e, 0x9e, 0xc0);
        /// <summary>
        /// Backs the ten band keys whose names lack THX, with ids 100 to 109.
        /// </summary>
        public static readonly Guid CTPKEY_Equalizer_Float_BandLevel0_Guid                  = new Guid(0x3669574d, 0x55f8, 0x410e, 0xa4,  0xbd, 0xe2, 0x5c, 0xbd, 0x74, 0x6e, 0x12);
        /// <summary>
        /// Backs the ten THX band keys. They use the same ids, 100 to 109, as the keys on the Guid
        /// above, so the two band sets differ only by Guid. Passing the wrong one of these two
        /// Guids reaches a different band set without any error.
        /// </summary>
        public static readonly Guid CTPKEY_Equalizer_Float_BandLevel0_Guid0                 = new Guid(0x5d941462, 0x04c9, 0x4c8c, 0x94,  0x7a, 0x3e, 0xfd, 0x6c, 0x98, 0x0f, 0x80);
        public static readonly Guid CTPKEY_Upmix_OnOff_Guid                                 = new Guid(0xec72f5a4, 0xac0a, 0x4ec4, 0x80,  0xe9, 0x99, 0x62, 0xda, 0xd4, 0x26, 0x7b);
        public static readonly Guid CTPKEY_Mixer_RestoreEnabled_Guid                        = new Guid(0x8d494bce, 0x522c, 0x4b29, 0xa7,  0x1e, 0x99, 0xac, 0x2f, 0x00, 0xed, 0x4c);
        /// <summary>
        /// Used for two keys: id 0 for the render effect entry and id 1 for the capture effect
        /// entry.
        /// </summary>
        public static readonly Guid CTPKEY_I_Guid                                           = new Guid(0xf1056047, 0xb091, 0x4d85, 0xa5,  0xc0, 0xb1, 0x3d, 0x4d, 0x8b, 0xac, 0x57);
        /// <summary>
        /// The Encoder and Chainer Guids follow one pattern: id 0 is the LFX key and id 1 the GFX
        /// key.
        /// </summary>
        public static readonly Guid CTPKEY_Encoder_Guid                                     = new Guid(0xc8a55f5e, 0x7335, 0x4a46, 0x9c,  0x1a, 0xe2, 0x77, 0x9b, 0x36, 0xde, 0xe0);
        public static readonly Guid CTPKEY_Chainer_Guid                                     = new Guid(0x5ad3317e, 0x0e97, 0x4ec4, 0x80,  0xc1, 0x17, 0x24, 0x5b, 0x3e, 0x62, 0x0b);
        public static readonly Guid CTPKEY_Feature_RedirectionEnabled_Guid                  = new Guid(0x91C9BA06, 0x777C, 0x4766, 0xA7,  0xF2, 0xC4, 0xB3, 0xE0, 0xCB, 0x12, 0x1B);
        public static readonly Guid CTPKEY_Supported_SpeakerMode_Guid                       = new Guid(0x3f783545, 0x4b76, 0x42a9, 0xa3,  0x66, 0x1e, 0x49, 0x6f, 0xf5, 0xe9, 0xa4);
        public static readonly Guid CTPKEY_Preferred_Default_Speaker_Mode_Guid              = new Guid(0x15160001, 0xf9b3, 0x4170, 0x88,  0xac, 0xc8, 0x4e, 0x20, 0x31, 0xca, 0xb5);
        public static readonly Guid MYPKEY_AudioEndpoint_MasterOnOff_Guid                   = new Guid(0xc490355e, 0xd886, 0x407d, 0xbd,  0x7d, 0xbc, 0x0c, 0xe7, 0x79, 0xcc, 0x7f);
        public static readonly Guid CTPKEY_SpeakerModeConfig_List_Guid                      = new Guid(0xabafced1, 0xdc2c, 0x4296, 0x87,  0xbc, 0x32, 0x8b, 0x3a, 0x3f, 0x9f, 0xcf);
        /// <summary>
        /// Shared by two keys whose ids are 0 and 100.
        /// </summary>
        public static readonly Guid CTPKEY_Master_Guid                                      = new Guid(0x3c14eccc, 0x4a1f, 0x47f7, 0x91,  0xdd, 0xbf, 0x45, 0xaf, 0x92, 0x0a, 0x4d);
        public static readonly Guid CTPKEY_MasterONOFF_LastState_Guid                       = new Guid(0x1a2c8ed7, 0xd5b0, 0x469f, 0xa2,  0xe7, 0x73, 0x62, 0xa4, 0xf3, 0x46, 0x91);
        public static readonly Guid CTPKEY_SBX_MasterONOFF_Enable_Guid                      = new Guid(0x8eb3176d, 0x35a2, 0x4777, 0x8c,  0x4a, 0x49, 0x42, 0x79, 0x58, 0xcf, 0x11);
        public static readonly Guid CTPKEY_SBX_MasterONOFF_LastState_Guid                   = new Guid(0x48f7b6dc, 0x919f, 0x4d41, 0xbc,  0x9f, 0x11, 0x55, 0x34, 0x00, 0x58, 0x30);
        /// <summary>
        /// The three Guids starting here form a set: CTPKEY_Guid for the active preset,
        /// CTPKEY_Guid1 for preset added and CTPKEY_Guid2 for preset removed. Within each Guid the
        /// id picks the feature: 0 is GraphicEQ, 1 is VoiceFx and 2 is EAX3. For example,
        /// CTPKEY_Guid2 with id 1 gives the VoiceFx removed key.
        /// </summary>
        public static readonly Guid CTPKEY_Guid                                             = new Guid(0x76a79175, 0xd824, 0x4b5b, 0x98,  0xd0, 0x66, 0x2c, 0xf6, 0x5f, 0xa6, 0x90);
        public static readonly Guid CTPKEY_Guid1                                            = new Guid(0x3c16c81c, 0x8612, 0x4e46, 0xba,  0xd0, 0xa9, 0x31, 0xc0, 0x90, 0x51, 0x03);
        public static readonly Guid CTPKEY_Guid2                                            = new Guid(0x0aba3896, 0xbd65, 0x4d6e, 0xa3,  0xf1, 0x72, 0x14, 0xd1, 0xb1, 0xfc, 0x7d);
        /// <summary>
        /// Four keys use this Guid, ids 0 to 3 in the order master, EQ, reverb and Reality3D. A
        /// single key with the mirrored name uses the next Guid.
        /// </summary>
        public static readonly Guid CTPKEY_Scout_Guid                                       = new Guid(0xf0c45844, 0xce1d, 0x4d97, 0xb5,  0xec, 0xaa, 0x7a, 0x22, 0xa7, 0x16, 0x13);
        public static readonly Guid CTPKEY_Reality3D_Guid                                   = new Guid(0x89f1d4c7, 0x3aa2, 0x4323, 0x94,  0xca, 0x4d, 0x40, 0x89, 0x05, 0x8a, 0xa9);
        /// <summary>
        /// Seven keys use this Guid with ids 0 to 6.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerConfig_Last_Guid                          = new Guid(0x3a49fbf6, 0xe00b, 0x4eac, 0xad,  0x25, 0x31, 0xb9, 0xc8, 0x65, 0x74, 0xa4);
        /// <summary>
        /// Keys on this Guid use ids 0, 1 and 3, not a continuous run.
        /// </summary>
        public static readonly Guid CTPKEY_AudioEngine_OEMFormat_Guid                       = new Guid(0xe4870e26, 0x3cc5, 0x4cd2, 0xba,  0x46, 0xca, 0x0a, 0x9a, 0x70, 0xed, 0x04);
        public static readonly Guid CTPKEY_AudioEngine_W8_DeviceFormat_3_Guid               = new Guid(0x624f56de, 0xfd24, 0x473e, 0x81,  0x4a, 0xde, 0x40, 0xaa, 0xca, 0xed, 0x16);
        public static readonly Guid CTPKEY_AudioEngine_W8_OEMFormat_Guid                    = new Guid(0x3D6E1656, 0x2E50, 0x4C4C, 0x8D,  0x85, 0xD0, 0xAC, 0xAE, 0x3C, 0x6C, 0x68);
        /// <summary>
        /// Seven keys use this Guid with ids 0 to 6, laid out below.
        /// </summary>
        public static readonly Guid CTPKEY_SpeakerEQ_Guid                                   = new Guid(0x0EC7CBDF, 0xCB43, 0x485C, 0x92, 0x95, 0xE9, 0x8D, 0x1D, 0xA2, 0x2F, 0x07);

        /// <summary>
        /// Built from the Guid with id 2. The Guid name contains Id2, but the id is the second
        /// constructor argument, given separately.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Endpoint_Id2                             = new PROPERTYKEY(CTPKEY_Endpoint_Id2_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_MultiSpeakerSurround_StereoDuplication_WasSelected
                                                                                            = new PROPERTYKEY(CTPKEY_MultiSpeakerSurround_StereoDuplication_WasSelected_Guid, 999);
        /// <summary>
        /// The keys from here to the end of the class keep the order of their Guids above, and the
        /// second argument is always the integer id.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_SupportedSpeakerConfig     = new PROPERTYKEY(CTPKEY_SpeakerConfig_Guid, 1000);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_RestoreEnabled             = new PROPERTYKEY(CTPKEY_SpeakerConfig_Guid, 1001);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_RegistryPath               = new PROPERTYKEY(CTPKEY_SpeakerConfig_Guid, 1002);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_5POINT1MaxSampleRate96K    = new PROPERTYKEY(CTPKEY_SpeakerConfig_Guid, 1003);
        /// <summary>
        /// Id 2000 stands apart from the 1000 to 1003 run on the same Guid.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_Executable                 = new PROPERTYKEY(CTPKEY_SpeakerConfig_Guid, 2000);
        /// <summary>
        /// Id 0 is taken by the restore flag, which moves volume to id 1 and mute to id 2.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointVolume_RestoreEnabled       = new PROPERTYKEY(CTPKEY_AudioEndpointVolume_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointVolume_Volume               = new PROPERTYKEY(CTPKEY_AudioEndpointVolume_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointVolume_Mute                 = new PROPERTYKEY(CTPKEY_AudioEndpointVolume_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointVolume_MicBoostLevel        = new PROPERTYKEY(CTPKEY_AudioEndpointVolume_Guid, 3);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointVolume_MicBoostEnable       = new PROPERTYKEY(CTPKEY_AudioEndpointVolume_Guid, 4);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointFormat_SR                   = new PROPERTYKEY(CTPKEY_AudioEndpointFormat_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_AudioEndpointFormat_BD                   = new PROPERTYKEY(CTPKEY_AudioEndpointFormat_Guid, 2);
        /// <summary>
        /// The band index in the name equals the id minus 100. Band 05 is id 105 and band 09 is id
        /// 109.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel00              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 100);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel01              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 101);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel02              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 102);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel03              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 103);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel04              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 104);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel05              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 105);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel06              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 106);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel07              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 107);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel08              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 108);
        public static readonly  PROPERTYKEY CTPKEY_Equalizer_Float_BandLevel09              = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid, 109);
        /// <summary>
        /// Same id scheme as the plain band keys, with 100 as band 00, but on the Guid0 Guid. A key
        /// such as band 03 needs both the matching Guid and id 103.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel00          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,100);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel01          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,101);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel02          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,102);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel03          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,103);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel04          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,104);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel05          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,105);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel06          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,106);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel07          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,107);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel08          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,108);
        public static readonly  PROPERTYKEY CTPKEY_THX_Equalizer_Float_BandLevel09          = new PROPERTYKEY(CTPKEY_Equalizer_Float_BandLevel0_Guid0,109);
        /// <summary>
        /// Each of the next three Guids backs a single key at id 0.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Upmix_OnOff                              = new PROPERTYKEY(CTPKEY_Upmix_OnOff_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_Mixer_RestoreEnabled                     = new PROPERTYKEY(CTPKEY_Mixer_RestoreEnabled_Guid, 0);
        /// <summary>
        /// Render takes id 0 and capture takes id 1 on the shared Guid.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_IRenderEffectNodeInfo_Overwrite          = new PROPERTYKEY(CTPKEY_I_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_ICaptureEffectNodeInfo_Overwrite         = new PROPERTYKEY(CTPKEY_I_Guid, 1);
        /// <summary>
        /// On the Encoder and Chainer Guids, LFX is id 0 and GFX is id 1.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_EncoderLFX_Overwrite                     = new PROPERTYKEY(CTPKEY_Encoder_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_EncoderGFX_Overwrite                     = new PROPERTYKEY(CTPKEY_Encoder_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_ChainerLFX_Overwrite                     = new PROPERTYKEY(CTPKEY_Chainer_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_ChainerGFX_Overwrite                     = new PROPERTYKEY(CTPKEY_Chainer_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_Feature_RedirectionEnabled               = new PROPERTYKEY(CTPKEY_Feature_RedirectionEnabled_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_Supported_SpeakerMode                    = new PROPERTYKEY(CTPKEY_Supported_SpeakerMode_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_Preferred_Default_Speaker_Mode           = new PROPERTYKEY(CTPKEY_Preferred_Default_Speaker_Mode_Guid, 0);
        /// <summary>
        /// This key uses id 8, not 0, although it is the only key on its Guid. A lookup with any
        /// other id on this Guid does not reach it.
        /// </summary>
        public static readonly  PROPERTYKEY MYPKEY_AudioEndpoint_MasterOnOff                = new PROPERTYKEY(MYPKEY_AudioEndpoint_MasterOnOff_Guid, 8);
        /// <summary>
        /// Id 1000 on its own Guid. It shares the number 1000 with
        /// CTPKEY_SpeakerConfig_SupportedSpeakerConfig, but the Guids differ, so the keys differ.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_SpeakerModeConfig_List                   = new PROPERTYKEY(CTPKEY_SpeakerModeConfig_List_Guid, 1000);
        public static readonly  PROPERTYKEY CTPKEY_MasterONOFF_Enable                       = new PROPERTYKEY(CTPKEY_Master_Guid, 0);
        /// <summary>
        /// Shares CTPKEY_Master_Guid with the enable key above but uses id 100.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Master_With_SysFx_ONOFF                  = new PROPERTYKEY(CTPKEY_Master_Guid, 100);
        /// <summary>
        /// The last-state keys here and for SBX each sit alone at id 0 on their own Guids.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_MasterONOFF_LastState                    = new PROPERTYKEY(CTPKEY_MasterONOFF_LastState_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_SBX_MasterONOFF_Enable                   = new PROPERTYKEY(CTPKEY_SBX_MasterONOFF_Enable_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_SBX_MasterONOFF_LastState                = new PROPERTYKEY(CTPKEY_SBX_MasterONOFF_LastState_Guid, 0);
        /// <summary>
        /// Active preset keys: id 0 GraphicEQ, id 1 VoiceFx, id 2 EAX3, all on CTPKEY_Guid.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEYGraphicEQ_Active_Preset_ID                = new PROPERTYKEY(CTPKEY_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_VoiceFx_Active_Preset_ID                 = new PROPERTYKEY(CTPKEY_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_EAX3_Active_Preset_ID                    = new PROPERTYKEY(CTPKEY_Guid, 2);
        /// <summary>
        /// Preset added keys use the same id-to-feature mapping on CTPKEY_Guid1.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEYGraphicEQ_Preset_ADDED                    = new PROPERTYKEY(CTPKEY_Guid1,0);
        public static readonly  PROPERTYKEY CTPKEY_VoiceFx_Preset_ADDED                     = new PROPERTYKEY(CTPKEY_Guid1,1);
        public static readonly  PROPERTYKEY CTPKEY_EAX3_Preset_ADDED                        = new PROPERTYKEY(CTPKEY_Guid1,2);
        /// <summary>
        /// Preset removed keys use the same mapping on CTPKEY_Guid2.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEYGraphicEQ_Preset_REMOVED                  = new PROPERTYKEY(CTPKEY_Guid2,0);
        public static readonly  PROPERTYKEY CTPKEY_VoiceFx_Preset_REMOVED                   = new PROPERTYKEY(CTPKEY_Guid2,1);
        public static readonly  PROPERTYKEY CTPKEY_EAX3_Preset_REMOVED                      = new PROPERTYKEY(CTPKEY_Guid2,2);
        /// <summary>
        /// Ids 0 to 3 follow the order master, EQ, reverb, Reality3D.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Scout_Master_Last_State                  = new PROPERTYKEY(CTPKEY_Scout_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_Scout_EQ_Last_State                      = new PROPERTYKEY(CTPKEY_Scout_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_Scout_Reverb_Last_State                  = new PROPERTYKEY(CTPKEY_Scout_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_Scout_Reality3D_Last_State               = new PROPERTYKEY(CTPKEY_Scout_Guid, 3);
        /// <summary>
        /// Uses a separate Guid at id 0, so it is a different key from the Scout Reality3D entry at
        /// id 3 above.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_Reality3D_Scout_Last_State               = new PROPERTYKEY(CTPKEY_Reality3D_Guid, 0);
        /// <summary>
        /// Id 0 holds only the stereo size mask. Ids 1 to 6 then go in physical-mask and size-mask
        /// pairs for Quad, 5.1 and 7.1. For example, 5Point1 is physical mask id 3 and size mask id
        /// 4.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastSizeMask_Stereo        = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastPhysicalMask_Quad      = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastSizeMask_Quad          = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastPhysicalMask_5Point1   = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 3);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastSizeMask_5Point1       = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 4);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastPhysicalMask_7Point1   = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 5);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerConfig_LastSizeMask_7Point1       = new PROPERTYKEY(CTPKEY_SpeakerConfig_Last_Guid, 6);
        /// <summary>
        /// Ids 0, 1 and 3 on this Guid match the name suffixes.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_OEMFormat_0                  = new PROPERTYKEY(CTPKEY_AudioEngine_OEMFormat_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_OEMFormat_1                  = new PROPERTYKEY(CTPKEY_AudioEngine_OEMFormat_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_OEMFormat_3                  = new PROPERTYKEY(CTPKEY_AudioEngine_OEMFormat_Guid, 3);
        /// <summary>
        /// The only key on its Guid, at id 3, which matches the _3 suffix.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_W8_DeviceFormat_3            = new PROPERTYKEY(CTPKEY_AudioEngine_W8_DeviceFormat_3_Guid, 3);
        /// <summary>
        /// The two keys on this Guid use ids 2 and 3, matching their name suffixes.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_W8_OEMFormat_2               = new PROPERTYKEY(CTPKEY_AudioEngine_W8_OEMFormat_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_AudioEngine_W8_OEMFormat_3               = new PROPERTYKEY(CTPKEY_AudioEngine_W8_OEMFormat_Guid, 3);
        /// <summary>
        /// Id 0 is the key name. Ids 1 to 3 hold the HP entries and ids 4 to 6 the SP2 entries,
        /// each in the order ShowNone, DisplayName, Image. For example, the SP2 image is at id 6.
        /// </summary>
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_KeyName                        = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 0);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_HP_ShowNone                    = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 1);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_HP_Overwrite_None_DisplayName  = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 2);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_HP_Overwrite_None_Image        = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 3);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_SP2_ShowNone                   = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 4);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_SP2_Overwrite_None_DisplayName = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 5);
        public static readonly  PROPERTYKEY CTPKEY_SpeakerEQ_SP2_Overwrite_None_Image       = new PROPERTYKEY(CTPKEY_SpeakerEQ_Guid, 6);

        /// <summary>
        /// Unlike the Guids above, this one is parsed from a string when the type initializer runs.
        /// A malformed string would throw there, and every later access to any member of the class
        /// would then fail with a TypeInitializationException.
        /// </summary>
        public static readonly  Guid        SoundCoreCLSIDGuid                              = new Guid("C949C6AA-132B-4511-BB1B-35261A2A6333");
        /// <summary>
        /// Ids 0 and 1 on this Guid are the CLSID and dual endpoint keys.
        /// </summary>
        public static readonly  PROPERTYKEY SoundCoreCLSID                                  = new PROPERTYKEY(SoundCoreCLSIDGuid, 0);
        public static readonly  PROPERTYKEY SoundCoreDualEndpoint                           = new PROPERTYKEY(SoundCoreCLSIDGuid, 1);

        /// <summary>
        /// Second string-parsed Guid. It mirrors the pair above, with id 0 for CLSID and id 1 for
        /// dual endpoint, and the keys differ from that pair only by Guid.
        /// </summary>
        public static readonly  Guid        SoundCoreCLSIDGuid2                             = new Guid("d8570091-af3f-4615-9faa-a24845d10936");
        public static readonly  PROPERTYKEY SoundCoreCLSID2                                 = new PROPERTYKEY(SoundCoreCLSIDGuid2, 0);
        public static readonly  PROPERTYKEY SoundCoreDualEndpoint2                          = new PROPERTYKEY(SoundCoreCLSIDGuid2, 1);
    }
}

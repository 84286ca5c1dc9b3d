/*
 * Defines five fixed Windows property keys for bass-management settings. Each key is built in two
 * steps: first a GUID from its numeric parts, then a PROPERTYKEY that wraps that GUID with a
 * second argument of 0. Callers read the keys as shared static values and never change them.
 */
using System;
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.Devices.Features.PropKeys
{
	public static class CTTHX20PropKeys
	{
		/// <summary>
		/// Each GUID takes its parts in Guid's own order: a 32-bit value, two 16-bit values, then
		/// eight bytes.
		/// </summary>
		public static readonly Guid CTPKEY_BassMgmt_BoostLevel_Guid = new Guid(2448857974u, 5242, 18665, 156, 178, 135, 91, 3, 203, 189, 118);

		public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerStereoLeft_Guid = new Guid(2809145278u, 47193, 20048, 170, 247, 27, 17, 80, 193, 222, 55);

		public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerStereoRight_Guid = new Guid(2960056600u, 58047, 19900, 176, 152, 146, 40, 169, 94, 36, 161);

		public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerHPLeft_Guid = new Guid(586246703u, 43425, 18684, 147, 126, 57, 100, 255, 105, 115, 163);

		public static readonly Guid CTPKEY_BassMgmt_SmallSpeakerHPRight_Guid = new Guid(3627896700u, 34627, 20290, 161, 202, 203, 96, 234, 40, 0, 131);

		/// <summary>
		/// Static initializers run in textual order, so every GUID above is already set here;
		/// moving a key above its GUID would leave it holding an all-default GUID.
		/// </summary>
		public static readonly PROPERTYKEY CTPKEY_BassMgmt_BoostLevel = new PROPERTYKEY(CTPKEY_BassMgmt_BoostLevel_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerStereoLeft = new PROPERTYKEY(CTPKEY_BassMgmt_SmallSpeakerStereoLeft_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerStereoRight = new PROPERTYKEY(CTPKEY_BassMgmt_SmallSpeakerStereoRight_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerHPLeft = new PROPERTYKEY(CTPKEY_BassMgmt_SmallSpeakerHPLeft_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_SmallSpeakerHPRight = new PROPERTYKEY(CTPKEY_BassMgmt_SmallSpeakerHPRight_Guid, 0);
	}
}

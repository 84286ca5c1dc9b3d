/*
 * Defines the property keys for bass redirection and crossover, XBass, noise reduction and the
 * DynamX volume and noise settings. Like the five bass-management keys defined elsewhere, each key
 * is set up in two steps. First a GUID field is built from its numeric parts. Then a PROPERTYKEY
 * field is made from that GUID plus a small integer. All fields are static and readonly, so every
 * caller shares the same values, and the initialization order is what makes the keys correct.
 */
using System;
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.CoreAudio.Externals;

namespace Talrerio.Platform.Devices.Features.PropKeys
{
	public static class CTTHX22PropKeys
	{
		/// <summary>
		/// The u suffix makes the first part a uint, which selects the Guid overload taking uint,
		/// ushort, ushort and eight bytes.
		/// </summary>
		public static readonly Guid CTPKEY_BassMgmt_RedirectionEnable_Guid = new Guid(3554472563u, 53106, 16581, 161, 171, 167, 120, 90, 132, 158, 168);

		public static readonly Guid CTPKEY_BassMgmt_XOverFrequency_Guid = new Guid(2204974016u, 31897, 20024, 153, 15, 104, 119, 90, 188, 131, 53);

		public static readonly Guid CTPKEY_BassMgmt_XBassEnable_Guid = new Guid(4135384102u, 63691, 19008, 189, 172, 88, 8, 2, 227, 225, 147);

		public static readonly Guid CTPKEY_BassMgmt_XBassEqualLoudness_Guid = new Guid(3089241922u, 995, 17219, 146, 217, 229, 29, 193, 202, 8, 197);

		/// <summary>
		/// Without the u suffix the literals are int, so the Guid overload taking int, short, short
		/// and eight bytes is used instead. Each part here is positive and fits its signed type, so
		/// the resulting GUID has the same bits the unsigned overload would give.
		/// </summary>
		public static readonly Guid CTPKEY_NoiseReduction_Enable_Guid = new Guid(1087426593, 8381, 19733, 169, 60, 29, 190, 137, 34, 198, 66);

		public static readonly Guid CTPKEY_NoiseReduction_Strength_Guid = new Guid(1785918941, 27657, 16711, 130, 197, 20, 198, 75, 14, 78, 15);

		public static readonly Guid CTPKEY_DynamX_SVM_Enable_Guid = new Guid(3602570967u, 27356, 19352, 147, 48, 17, 23, 76, 185, 119, 239);

		public static readonly Guid CTPKEY_DynamX_DA_Enable_Guid = new Guid(1296489239u, 63007, 19323, 181, 9, 189, 16, 12, 155, 220, 216);

		public static readonly Guid CTPKEY_DynamX_Noise_Adapt_Enable_Guid = new Guid(1536473222u, 63626, 17420, 152, 41, 192, 7, 79, 106, 79, 40);

		public static readonly Guid CTPKEY_DynamX_SVM_Strength_Guid = new Guid(3731292113u, 42728, 19183, 150, 0, 132, 170, 183, 136, 24, 181);

		public static readonly Guid CTPKEY_DynamX_DA_Strength_Guid = new Guid(3942667122u, 21698, 20083, 132, 139, 73, 214, 229, 127, 187, 37);

		public static readonly Guid CTPKEY_DynamX_SVM_Mode_Guid = new Guid(3874240323u, 56786, 18455, 132, 102, 180, 51, 118, 29, 207, 157);

		public static readonly Guid CTPKEY_DynamX_System_Volume_Guid = new Guid(1098247887, 19290, 18029, 141, 189, 136, 139, 127, 169, 219, 219);

		public static readonly Guid CTPKEY_DynamX_Noise_Sensitivity_Guid = new Guid(390489594, 8950, 18577, 181, 34, 14, 118, 134, 249, 173, 200);

		public static readonly Guid CTPKEY_DynamX_Noise_Level_Guid = new Guid(4113265988u, 6195, 19098, 190, 121, 25, 15, 212, 192, 127, 205);

		public static readonly Guid CTPKEY_DynamX_SVM_Loud_Mode_Gain_Guid = new Guid(1076825474, 25290, 20276, 170, 171, 17, 204, 51, 25, 43, 199);

		public static readonly Guid CTPKEY_DynamX_SVM_Night_Mode_Gain_Guid = new Guid(3500390209u, 20342, 17372, 171, 14, 159, 241, 155, 246, 126, 21);

		/// <summary>
		/// These keys read the GUID fields declared above them. Static initializers run top to
		/// bottom, so the GUIDs must stay declared first; otherwise a key would capture a default
		/// GUID.
		/// </summary>
		public static readonly PROPERTYKEY CTPKEY_BassMgmt_RedirectionEnable = new PROPERTYKEY(CTPKEY_BassMgmt_RedirectionEnable_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_XOverFrequency = new PROPERTYKEY(CTPKEY_BassMgmt_XOverFrequency_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_XBassEnable = new PROPERTYKEY(CTPKEY_BassMgmt_XBassEnable_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_BassMgmt_XBassEqualLoudness = new PROPERTYKEY(CTPKEY_BassMgmt_XBassEqualLoudness_Guid, 0);

		/// <summary>
		/// This key passes 1 as its second argument, while every other key in both key sets passes
		/// 0. Two keys that share a GUID but differ in this number are different keys.
		/// </summary>
		public static readonly PROPERTYKEY CTPKEY_NoiseReduction_Enable = new PROPERTYKEY(CTPKEY_NoiseReduction_Enable_Guid, 1);

		public static readonly PROPERTYKEY CTPKEY_NoiseReduction_Strength = new PROPERTYKEY(CTPKEY_NoiseReduction_Strength_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_SVM_Enable = new PROPERTYKEY(CTPKEY_DynamX_SVM_Enable_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_DA_Enable = new PROPERTYKEY(CTPKEY_DynamX_DA_Enable_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_Noise_Adapt_Enable = new PROPERTYKEY(CTPKEY_DynamX_Noise_Adapt_Enable_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_SVM_Strength = new PROPERTYKEY(CTPKEY_DynamX_SVM_Strength_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_DA_Strength = new PROPERTYKEY(CTPKEY_DynamX_DA_Strength_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_SVM_Mode = new PROPERTYKEY(CTPKEY_DynamX_SVM_Mode_Guid, 0);

		/// <summary>
		/// The system-volume key follows the same pattern: a GUID with second argument 0.
		/// </summary>
		public static readonly PROPERTYKEY CTPKEY_DynamX_System_Volume = new PROPERTYKEY(CTPKEY_DynamX_System_Volume_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_Noise_Sensitivity = new PROPERTYKEY(CTPKEY_DynamX_Noise_Sensitivity_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_Noise_Level = new PROPERTYKEY(CTPKEY_DynamX_Noise_Level_Guid, 0);

		public static readonly PROPERTYKEY CTPKEY_DynamX_SVM_Loud_Mode_Gain = new PROPERTYKEY(CTPKEY_DynamX_SVM_Loud_Mode_Gain_Guid, 0);

		/// <summary>
		/// The night-mode gain key has its own GUID, separate from the loud-mode gain key, so each
		/// gain is read or written on its own.
		/// </summary>
		public static readonly PROPERTYKEY CTPKEY_DynamX_SVM_Night_Mode_Gain = new PROPERTYKEY(CTPKEY_DynamX_SVM_Night_Mode_Gain_Guid, 0);
	}
}

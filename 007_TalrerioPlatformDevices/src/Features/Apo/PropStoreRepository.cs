/*
 * Reads and writes per-endpoint settings through the PolicyConfigPropertyStore singleton,
 * addressing each value by endpoint id, a PROPERTYKEY converted to native form, and the repository
 * location cast to int. GetValue and SetValue send EaxVector and List<string> to the vector calls,
 * and send every other type through static per-type tables that fill or read a PROPVARIANT.
 * Speaker configuration calls go straight to the store. Feature checks go to the injected checker,
 * and key lookups go to ApoDeviceRepoKeyFactory.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Features.Apo
{
	public class PropStoreRepository : IDeviceRepository, IDisposable, IFeatureChecker, IDeviceRepositoryKeyFactory
	{
		public delegate void RefAction(ref PROPVARIANT pv, object value);

		public delegate object RefFunc(ref PROPVARIANT pv);

		/// <summary>
		/// Each setter writes the variant type tag and the matching union member for one CLR type.
		/// A T with no entry throws KeyNotFoundException, which the generic setter catches and
		/// logs.
		/// </summary>
		private static readonly Dictionary<Type, RefAction> PropStoreSetDict;
		/// <summary>
		/// Getters read the union member chosen by T without checking vt, so the caller's T decides
		/// how the stored bits are read. String has only a getter here, because the generic setter
		/// handles strings itself.
		/// </summary>
		private static readonly Dictionary<Type, RefFunc> PropStoreGetDict;

		static PropStoreRepository()
		{
			PropStoreSetDict = new Dictionary<Type, RefAction>();
			PropStoreGetDict = new Dictionary<Type, RefFunc>();

			PropStoreSetDict[typeof(float)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_R4;
				pv.Data.AsFloat = (float)val;
			};

			PropStoreSetDict[typeof(bool)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_BOOL;
				pv.Data.AsBoolean = (bool)val;
			};

			PropStoreSetDict[typeof(double)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_R8;
				pv.Data.AsDouble = (double)val;
			};

			PropStoreSetDict[typeof(int)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_INT;
				pv.Data.AsInt = (int)val;
			};

			PropStoreSetDict[typeof(uint)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_UINT;
				pv.Data.AsUInt32 = (uint)val;
			};

			PropStoreSetDict[typeof(ulong)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_UI4;
				pv.Data.AsULong = (ulong)val;
			};

			PropStoreSetDict[typeof(long)] = (ref PROPVARIANT pv, object val) =>
			{
				pv.vt = (ushort)VarEnum.VT_I4;
				pv.Data.AsLong = (long)val;
			};


			PropStoreGetDict[typeof(float)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsFloat;
			};

			PropStoreGetDict[typeof(bool)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsBoolean;
			};

			PropStoreGetDict[typeof(double)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsDouble;
			};

			PropStoreGetDict[typeof(int)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsInt;
			};

			PropStoreGetDict[typeof(uint)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsUInt32;
			};

			PropStoreGetDict[typeof(ulong)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsULong;
			};

			PropStoreGetDict[typeof(long)] = (ref PROPVARIANT pv) =>
			{
				return pv.Data.AsLong;
			};

			PropStoreGetDict[typeof(string)] = (ref PROPVARIANT pv) =>
			{
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(pv.Data.AsStringPtr);
			};
		}

		private readonly string deviceEndpointId;

		public PropStoreRepository(string deviceEndpointId, IFeatureChecker featureChecker)
		{
			this.deviceEndpointId = deviceEndpointId;
			this.FeatureChecker = featureChecker;
		}

		/// <summary>
		/// The key is converted to native form, the value is fetched for this endpoint and
		/// location, and the native variant is converted back to a PROPVARIANT.
		/// </summary>
		private PROPVARIANT PropertyStoreGetWithType(ref PROPERTYKEY pk, int type)
		{
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			PolicyConfigPropVariant propVariant;
			PolicyConfigPropertyStore.Instance().GetPropertyValue(deviceEndpointId, type, pk2, out propVariant);
			PROPVARIANT pv = PolicyConfigPropUtils.ConvertPvCppToCSharp(ref propVariant);
			return pv;
		}

		private void PropertyStoreSetWithType(ref PROPERTYKEY pk, ref PROPVARIANT pv, int type)
		{
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			var pv2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pv);
			PolicyConfigPropertyStore.Instance().SetPropertyValue(deviceEndpointId, type, pk2, pv2);
		}

		private void PropertyStoreSetVectorWithType(ref PROPERTYKEY pk, float[] vector, int type)
		{
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			PolicyConfigPropertyStore.Instance().SetVector(deviceEndpointId, type, pk2, vector);
		}

		private float[] PropertyStoreGetVectorWithType(ref PROPERTYKEY pk, int type)
		{
			float[] vector;
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			PolicyConfigPropertyStore.Instance().GetVector(deviceEndpointId, type, pk2, out vector);
			return vector;
		}

		private void PropertyStoreSetVectorStringWithType(ref PROPERTYKEY pk, string[] vector, int type)
		{
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			PolicyConfigPropertyStore.Instance().SetVectorString(deviceEndpointId, type, pk2, vector);
		}

		private string[] PropertyStoreGetVectorStringWithType(ref PROPERTYKEY pk, int type)
		{
			string[] vector;
			var pk2 = PolicyConfigPropUtils.ConvertPkCSharpToCpp(ref pk);
			PolicyConfigPropertyStore.Instance().GetVectorString(deviceEndpointId, type, pk2, out vector);
			return vector;
		}

		private T PropertyStoreGetWithType<T>(PROPERTYKEY pk, int type)
		{
			// An EaxVector needs at least three floats. For example, [1, 2, 3, 4] gives (1, 2, 3),
			// while null or [1, 2] gives EaxVector.Default.
			if (typeof(T) == typeof(EaxVector))
			{
				var vector = this.PropertyStoreGetVectorWithType(ref pk, type);
				if (vector != null && vector.Length >= 3)
				{
					return (T)(object)new EaxVector(vector[0], vector[1], vector[2]);
				}
				else
				{
					return (T)(object)EaxVector.Default;
				}

			}

			if (typeof(T) == typeof(List<string>))
			{
				var vector = this.PropertyStoreGetVectorStringWithType(ref pk, type);
				if (vector != null)
				{
					// The strings are copied into a new list. A null vector returns default(T),
					// which is null for List<string>.
					return (T)(object)vector.OfType<string>().ToList();
				}
				else
				{
					return default(T);
				}
			}
			var pv = this.PropertyStoreGetWithType(ref pk, type);
			// A T that is in neither table throws KeyNotFoundException. Unlike the setter, the
			// getter does not catch it.
			return (T)(PropStoreGetDict[typeof(T)](ref pv));
		}

		private void PropertyStoreSetWithType<T>(PROPERTYKEY pk, T val, int type)
		{
			// Any exception while converting or storing is logged and swallowed, so callers of
			// SetValue never see a failure.
			try
			{
				var pv = default(PROPVARIANT);
				if (typeof(T) == typeof(string))
				{
					pv.vt = (ushort)VarEnum.VT_LPWSTR;
					// The string is copied into an unmanaged UTF-16 buffer that the variant points
					// to. The buffer is freed after the store call returns.
					var ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni((string)(object)val);
					pv.Data.AsStringPtr = ptr;
					this.PropertyStoreSetWithType(ref pk, ref pv, type);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
				}
				else if (typeof(T) == typeof(EaxVector))
				{
					var eaxVector = (EaxVector)(object)val;
					// The floats are stored in X, Y, Z order, which is the order the getter reads
					// them back in.
					float[] vector = new float[3];
					vector[0] = eaxVector.X;
					vector[1] = eaxVector.Y;
					vector[2] = eaxVector.Z;
					this.PropertyStoreSetVectorWithType(ref pk, vector, type);
				}
				else if (typeof(T) == typeof(List<string>))
				{
					var listString = (List<string>)(object)val;
					var arrayString = listString.ToArray();
					this.PropertyStoreSetVectorStringWithType(ref pk, arrayString, type);
				}
				else
				{
					PropStoreSetDict[typeof(T)](ref pv, val);
					this.PropertyStoreSetWithType(ref pk, ref pv, type);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception is {0}", ex);
			}
		}

		public uint GetSpeakerConfig()
		{
			uint spkConfg;
			PolicyConfigPropertyStore.Instance().GetSpeakerConfig(deviceEndpointId, out spkConfg);
			return spkConfg;
		}

		public void SetSpeakerConfig(uint speakerConfig)
		{
			PolicyConfigPropertyStore.Instance().SetSpeakerConfig(deviceEndpointId, speakerConfig);
		}

		public void SetFullRangeSpeakerMask(uint fullRangeSpeakerMask)
		{
			PolicyConfigPropertyStore.Instance().SetFullRangeSpeakerMask(deviceEndpointId, fullRangeSpeakerMask);
		}

		public bool HasKey(IDeviceRepositoryKey key, DeviceRepositoryLocation location)
		{
			// The key must be a PropStoreDeviceRepositoryKey. Any other key type makes the cast
			// null, and the next line throws. A key is present when the fetched variant type is
			// anything other than VT_EMPTY.
			var propStoreKey = key as PropStoreDeviceRepositoryKey;
			PROPERTYKEY pk = propStoreKey.PropertyKey;
			PROPVARIANT pv = PropertyStoreGetWithType(ref pk, (int)location);
			return pv.vt != (ushort)VarEnum.VT_EMPTY;
		}


		public T GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location)
		{
			// Like HasKey, this requires a PropStoreDeviceRepositoryKey. The location enum value
			// is passed to the store as an int.
			var propStoreKey = key as PropStoreDeviceRepositoryKey;
			PROPERTYKEY pk = propStoreKey.PropertyKey;
			return PropertyStoreGetWithType<T>(pk, (int)location);
		}

		public void SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location)
		{
			var propStoreKey = key as PropStoreDeviceRepositoryKey;
			PROPERTYKEY pk = propStoreKey.PropertyKey;
			PropertyStoreSetWithType<T>(pk, val, (int)location);
		}

		/// <summary>
		/// Dispose has nothing to release, because each call goes through the singleton store and
		/// the repository holds only the id and the checker.
		/// </summary>
		public void Dispose()
		{
		}

		public IFeatureChecker FeatureChecker { get; set; }

		/// <summary>
		/// This forwards unchanged to the injected checker, so a null FeatureChecker throws here.
		/// </summary>
		public bool IsSupported(string featureId, DeviceEndpoint ep = null)
		{
			return FeatureChecker.IsSupported(featureId, ep);
		}

		public IDeviceRepositoryKey GetKey(string name, DeviceEndpointType deviceEndpointType=DeviceEndpointType.Apo, DeviceRepositoryKeyType deviceRepoKeyType= DeviceRepositoryKeyType.Feature)
		{
			// The name and both types are passed unchanged to the shared factory instance, which
			// makes the key.
			return ApoDeviceRepoKeyFactory.Instance.GetKey(name, deviceEndpointType, deviceRepoKeyType);
		}
	}
}

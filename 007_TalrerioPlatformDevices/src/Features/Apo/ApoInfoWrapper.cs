/*
 * Finds the audio processing object registered for a device endpoint and asks it which effect
 * nodes its chain supports. The constructor reads the APO class id from the endpoint property
 * store, using the render or capture key by data flow. It then creates that COM object, asks it
 * for its architecture and reads the config id. Any failure leaves canQuery false. The IsSupported
 * overloads send deviceId, configId and the requested nodes to the APO, and return all false when
 * querying is off or the call throws.
 */
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;
using System;
using System.Runtime.InteropServices;
using EfxNodeInfo;

namespace Talrerio.Platform.Devices.Features.Apo
{
	public class ApoInfoWrapper : IApoInfoWrapper
	{
		private string deviceId;
		private uint configId;
		private IMMDevice mmDevice;
		/// <summary>
		/// This is true only when every constructor step inside the try succeeded, and it gates
		/// every later query.
		/// </summary>
		private bool canQuery;
		private IAPOInfo efxNodeAPOInfo;
		private DeviceEndpoint deviceEndpoint;

		public ApoInfoWrapper(DeviceEndpoint deviceEndpoint)
		{
			this.deviceEndpoint = deviceEndpoint;
			mmDevice = this.deviceEndpoint.MMDevice;
			deviceId = this.deviceEndpoint.DeviceEndpointId;

			PROPERTYKEY propertyKey = PropStoreHelper.APODefinitionRenderPropKey;
			// Capture endpoints read the capture APO key. Every other data flow keeps the render
			// key.
			if (this.deviceEndpoint.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.Capture)
			{
				propertyKey = PropStoreHelper.APODefinitionCapturePropKey;
			}
			PROPVARIANT propVariant;
			IPropertyStore pPropStore;
			this.mmDevice.OpenPropertyStore(0, out pPropStore);
			pPropStore.GetValue(ref propertyKey, out propVariant);
			// This string is parsed as the APO's CLSID below. A null string skips activation and
			// leaves the wrapper unable to query.
			string APOId = Marshal.PtrToStringAuto(propVariant.Data.AsStringPtr);

			if (APOId != null)
			{
				try
				{
					// A malformed GUID string, an unregistered class or a failing
					// GetAPOArchitecture call all land in the catch, which disables queries
					// instead of failing construction.
					Type type = Type.GetTypeFromCLSID(new Guid(APOId));
					efxNodeAPOInfo = (IAPOInfo)Activator.CreateInstance(type);
                    APOINFO_HW_IDENTIFIER archId = APOINFO_HW_IDENTIFIER.APOINFO_HW_UNKNOWN;
                    efxNodeAPOInfo.GetAPOArchitecture(deviceId, out archId);
					PROPERTYKEY configKey = CTPropKeys.CTPKEY_Config_Id;
					PROPVARIANT configProp;
					pPropStore.GetValue(ref configKey, out configProp);

					// The config id stays 0 unless the property is stored as VT_UI4; it is read
					// here and stored in the configId field.
					uint readConfigId = 0;
					if (configProp.vt == (int)VarEnum.VT_UI4)
					{
						readConfigId = configProp.Data.AsUInt32;
					}

					configId = readConfigId;
					Console.WriteLine("configure id is {0}", readConfigId);

					canQuery = true;
				}
				catch (Exception ex)
				{
					canQuery = false;
					Console.WriteLine("Exception occurred when building DeviceEndpointAPOInfo, returning unknow apo, {0}", ex);
				}
			}
			else
			{
				canQuery = false;
			}

			// The property store is released on both the success and failure paths, after the
			// config id has been read from it.
			if (Marshal.IsComObject(pPropStore))
			{
				Marshal.ReleaseComObject(pPropStore);
			}
		}

		/// <summary>
		/// On .NET Framework, this attribute lets corrupted-state exceptions from the native query
		/// reach the catch block instead of ending the process.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public bool[] IsSupported(AUDIO_ARCH_NODE[] nodes)
		{
			if (!canQuery)
			{
				// A new bool array is all false, so every requested node reads as unsupported.
				return new bool[nodes.Length];
			}
			try
			{
				__tagQUERY_EFFECT_STRUCT[] stru = new __tagQUERY_EFFECT_STRUCT[nodes.Length];
				for (int i = 0; i < nodes.Length; i++)
				{
					stru[i].EffectNodeType = nodes[i];
				}
				// Passing stru[0] by ref gives the native call the whole contiguous array, and it
				// fills IsSupported in place. An empty nodes array throws at stru[0], and the
				// catch returns an empty result.
				efxNodeAPOInfo.QuerySupportedEffectList(deviceId, configId, (uint)nodes.Length, ref stru[0]);
				bool[] result = new bool[nodes.Length];
				for (int i = 0; i < nodes.Length; i++)
				{
					// Only a value of exactly 1 counts as supported. Any other value reads as
					// false.
					result[i] = stru[i].IsSupported == 1 ? true : false;
				}

				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception occurred when querying whether a feature is supported, return false, exception is {0}", ex);
				return new bool[nodes.Length];
			}
		}

		public bool IsSupported(AUDIO_ARCH_NODE node)
		{
			return IsSupported(new AUDIO_ARCH_NODE[] { node })[0];
		}
	}
}

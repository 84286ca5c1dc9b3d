/*
 * Probes a device endpoint for the speaker modes and channel masks it accepts and combines them
 * into SpeakerConfig lists. Modes come from the endpoint form factor, a headphone-only flag and
 * whether a speaker EQ preset file exists on disk. Masks come from asking an activated
 * IAudioClient whether each format in SpeakerFormatConstants.SupportedFormats is supported in
 * exclusive mode. Nothing is cached: GetSupportedConfigs runs both probes again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.CoreAudio;
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.CoreAudio.Structures;
using Talrerio.Platform.Devices.Models;
using System.Runtime.InteropServices;
using log4net;
using System.Reflection;
using System.IO;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
	public class SpeakerConfigService : ISpeakerConfigService
	{
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public DeviceEndpoint DeviceEndpoint { get; set; }

		public SpeakerConfigService(DeviceEndpoint deviceEndpoint)
		{
			DeviceEndpoint = deviceEndpoint;
		}

		/// <summary>
		/// Headphone-only endpoints get just HeadPhone; others get External before HeadPhone, which
		/// makes External the first fallback in the feature's GetSpeakerConfig. Integrated is
		/// appended when either preset key names an existing file.
		/// </summary>
		public List<SpeakerMode> GetSupportedSpeakerModes()
		{
			List<SpeakerMode> result = new List<SpeakerMode>();

			if (DeviceEndpoint.EndpointFormFactor == EndpointFormFactor.Headphones ||
				DeviceEndpoint.EndpointFormFactor == EndpointFormFactor.Headset)
			{
				result.Add(SpeakerMode.SpeakerModeHeadPhone);
			}
            //XEC is headphone only but is not endpoint form factor
            else if(DeviceEndpoint.IsHeadphoneOnly)
            {
                result.Add(SpeakerMode.SpeakerModeHeadPhone);
            }
			else
			{
				result.Add(SpeakerMode.SpeakerModeExternal);
				result.Add(SpeakerMode.SpeakerModeHeadPhone);
			}

			var speakerEqPresetFileKey = DeviceEndpoint.DefaultDeviceRepository.GetKey("SpeakerEqPresetFileAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
			var speakerModeIntegratedKey = DeviceEndpoint.DefaultDeviceRepository.GetKey("IntegratedSpeakerEqPresetFileAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);

			if (HasSpeakerEqPresetFile(speakerEqPresetFileKey) ||
				HasSpeakerEqPresetFile(speakerModeIntegratedKey))
			{
				result.Add(SpeakerMode.SpeakerModeIntegrated);
			}

			return result;
		}

		/// <summary>
		/// A null key, an empty path or a path with no file behind it all count as no preset file.
		/// </summary>
		private bool HasSpeakerEqPresetFile(IDeviceRepositoryKey pk) {
			if (pk != null)
			{
				var speakerEqPresetFile = DeviceEndpoint.DefaultDeviceRepository.GetValue<string>(pk, DeviceRepositoryLocation.Talrerio);
				return (!String.IsNullOrEmpty(speakerEqPresetFile) && File.Exists(speakerEqPresetFile));
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Mode-major cross product: two modes and three masks give six configs, all first-mode
		/// entries before second-mode ones. No masks logs a message and yields an empty list; no
		/// modes returns empty without probing.
		/// </summary>
		public List<SpeakerConfig> GetSupportedConfigs()
		{
			var speakerModes = GetSupportedSpeakerModes();
			List<SpeakerConfig> result = new List<SpeakerConfig>();

			if (speakerModes == null || speakerModes.Count == 0)
			{
				return result;
			}

			var speakerChannelMasks = GetSupportedMsChannelMasks();

            if (speakerChannelMasks != null && speakerChannelMasks.Count == 0)
            {
                Logger.Info("Cannot get supportedMsChannelMasks.");
            }

			foreach (var sm in speakerModes)
			{
				result.AddRange(speakerChannelMasks.Select(cm => new SpeakerConfig(sm, cm)));
			}

			return result;
		}

		/// <summary>
		/// Result order follows SupportedFormats; a null audio client yields an empty list.
		/// </summary>
		public List<uint> GetSupportedMsChannelMasks()
		{
			List<uint> result = new List<uint>();

			IAudioClient audioClient = GetAudioClient(DeviceEndpoint.MMDevice);
			if (audioClient != null)
			{
				foreach (var format in SpeakerFormatConstants.SupportedFormats)
				{
					// A foreach iteration variable cannot be passed by ref, so each format is
					// copied into a local first.
					WAVEFORMATEXTENSIBLE temp = format;

					// try 44100 first
					if (IsFormatSupported(audioClient, ref temp) ||
						// if failed the try 48000
						IsFormatSupported(audioClient, ref temp, 48000))
					{
						result.Add(format.dwChannelMask);
					}
				}

				// release the temporary audioClient obtained from Activate
				if (Marshal.IsComObject(audioClient))
				{
					Marshal.ReleaseComObject(audioClient);
				}
				audioClient = null;
			}

			return result;
		}

		/// <summary>
		/// Overwrites the sample rate on the caller's format, copies it into unmanaged memory that
		/// finally frees, and returns MMDeviceUtils.IsSuccess of the exclusive-mode check. Any
		/// exception is printed to the console and treated as unsupported.
		/// </summary>
		private bool IsFormatSupported(IAudioClient audioClient, ref WAVEFORMATEXTENSIBLE format, uint nSamplePerSec = 44100)
		{			
			format.Format.nSamplesPerSec = nSamplePerSec;
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(format));
			try
			{
				Marshal.StructureToPtr(format, ptr, false);
				IntPtr closestMatch;
				//perform the check for support
				int hresult = audioClient.IsFormatSupported(AUDCLNT_SHAREMODE.AUDCLNT_SHAREMODE_EXCLUSIVE, ptr, out closestMatch);
				// return true only if the format is supported

				return Models.MMDeviceUtils.IsSuccess(hresult);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception occurred when check format support in audio client, exception is {0}", ex);
				return false;
			}
			finally
			{			
				Marshal.FreeHGlobal(ptr);
			}

		}

		
		/// <summary>
		/// Activates IAudioClient with no activation parameters; the caller owns the returned COM
		/// object and releases it.
		/// </summary>
		private IAudioClient GetAudioClient(IMMDevice mmDevice)
		{
			object o;
			mmDevice.Activate(typeof(IAudioClient).GUID, 0, IntPtr.Zero, out o);
			return (IAudioClient)o;
		}
		
	}
}

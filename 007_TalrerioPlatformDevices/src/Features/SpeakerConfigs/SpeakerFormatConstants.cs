/*
 * Defines the PCM formats that SpeakerConfigService probes and helpers that build
 * WAVEFORMATEXTENSIBLE structures. The six static formats are 16-bit 44100 Hz extensible PCM that
 * differ in channel count, block alignment and channel mask. SupportedFormats fixes the probe
 * order and so the order of the reported mask list. The AudioFormat overload derives block
 * alignment and byte rate from its input instead of using fixed numbers.
 */
using Talrerio.Platform.CoreAudio.Constants;
using Talrerio.Platform.CoreAudio.Structures;

using System;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs
{
	public static class SpeakerFormatConstants
	{
		public static readonly WAVEFORMATEXTENSIBLE FormatStereo = CreateWaveFormat(2,4,3);
		public static readonly WAVEFORMATEXTENSIBLE FormatQuad = CreateWaveFormat(4, 8, 51);
		public static readonly WAVEFORMATEXTENSIBLE FormatSurround = CreateWaveFormat(4, 8, 263);
		public static readonly WAVEFORMATEXTENSIBLE Format5Point1 = CreateWaveFormat(6, 12, 63);
		public static readonly WAVEFORMATEXTENSIBLE Format5Point1Surround = CreateWaveFormat(6, 12, 1551);
		public static readonly WAVEFORMATEXTENSIBLE Format7Point1Surround = CreateWaveFormat(8, 16, 1599);

		public static readonly WAVEFORMATEXTENSIBLE[] SupportedFormats = { FormatStereo, FormatQuad, FormatSurround, Format5Point1, Format5Point1Surround, Format7Point1Surround };

		/// <summary>
		/// Only channel count, block alignment and mask vary; sample rate, bit depth, byte rate and
		/// subformat are the same for every format built here.
		/// </summary>
		public static WAVEFORMATEXTENSIBLE CreateWaveFormat(ushort nChannels, ushort nBlockAlign, uint channelMask)
		{
			WAVEFORMATEXTENSIBLE format = new WAVEFORMATEXTENSIBLE
			{
				dwChannelMask = channelMask,
				Format = new WAVEFORMATEX
				{
					wFormatTag = 0xFFFE,
					nChannels = nChannels,
					nSamplesPerSec = 44100,
					nAvgBytesPerSec = 192000,
					nBlockAlign = nBlockAlign,
					wBitsPerSample = 16,
					cbSize = 22
				},
				Samples = new WAVEFORMATEXTENSIBLE.SamplesUnion
				{
					wValidBitsPerSample = 16
				},
				SubFormat = KSDATAFORMAT_SUBTYPE_XXX.KSDATAFORMAT_SUBTYPE_PCM
			};

			return format;
		}
		public static readonly Guid DDLAC3SPDIF = new Guid("00000092-0000-0010-8000-00aa00389b71");
		/// <summary>
		/// Example: 2 channels of 16 bits at 48000 Hz give nBlockAlign 16*2/8 = 4 and
		/// nAvgBytesPerSec 16*2*48000/8 = 192000.
		/// </summary>
		public static WAVEFORMATEXTENSIBLE CreateWaveFormat(AudioFormat audioFormat)
		{
			WAVEFORMATEXTENSIBLE format = new WAVEFORMATEXTENSIBLE
			{
				dwChannelMask = GetSpeakerMask(audioFormat.Channel),
				Format = new WAVEFORMATEX
				{
					wFormatTag = 0xFFFE,
					nChannels = audioFormat.Channel,
					nSamplesPerSec = audioFormat.SamplingRate,
					wBitsPerSample = audioFormat.BitRate,
					nBlockAlign = (ushort)((audioFormat.BitRate * audioFormat.Channel) / 8),
					nAvgBytesPerSec = (uint)((audioFormat.BitRate * audioFormat.Channel * audioFormat.SamplingRate) / 8),
					cbSize = 22
				},
				Samples = new WAVEFORMATEXTENSIBLE.SamplesUnion
				{
					wValidBitsPerSample = audioFormat.ValidBitRate
				},
				SubFormat = KSDATAFORMAT_SUBTYPE_XXX.KSDATAFORMAT_SUBTYPE_PCM
			};

			return format;
		}

		/// <summary>
		/// Maps a channel count to a static format's mask: 2 to FormatStereo's 3, 4 to FormatQuad's
		/// 51, 6 to Format5Point1's 63, 8 to Format7Point1Surround's 1599. Any other count gives 0.
		/// </summary>
		public static uint GetSpeakerMask(uint nChannels)
		{
			switch (nChannels)
			{
				case 2:
					return 3;
				case 4:
					return 51;
				case 6:
					return 63;
				case 8:
					return 1599;
				default:
					return 0;
			}
		}


	}
}

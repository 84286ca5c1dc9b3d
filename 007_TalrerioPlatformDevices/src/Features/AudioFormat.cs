/*
 * Holds one immutable description of an audio stream: channel count, bit depth, valid bits,
 * sampling rate and a sub-format GUID. All five are set once in the constructor and compared field
 * by field.
 */
using Talrerio.Platform.CoreAudio.Constants;
using System;

namespace Talrerio.Platform.Devices.Features
{
    public class AudioFormat
    {
        public ushort Channel { get; private set; }
        public ushort BitRate { get; private set; }
        public ushort ValidBitRate { get; private set; }
        public uint SamplingRate { get; private set; }
        public Guid SubFormat { get; private set; }

        public AudioFormat(ushort channel, ushort bitRate, ushort validBitRate, uint samplingRate, Guid subFormat = default(Guid))
        {
            Channel = channel;
            BitRate = bitRate;
            ValidBitRate = validBitRate;
            SamplingRate = samplingRate;
            // A zero GUID, which is the default when the argument is left out, is replaced with
            // the PCM sub-format constant. So formats built with and without an explicit PCM GUID
            // compare equal.
            SubFormat = (subFormat == default(Guid) ? KSDATAFORMAT_SUBTYPE_XXX.KSDATAFORMAT_SUBTYPE_PCM : subFormat);
        }

        public bool Equals(AudioFormat audioFormat)
        {
            // A null argument throws here. SubFormat takes part in the comparison, although
            // ToString leaves it out.
            return Channel == audioFormat.Channel && BitRate == audioFormat.BitRate && ValidBitRate == audioFormat.ValidBitRate && SamplingRate == audioFormat.SamplingRate && SubFormat == audioFormat.SubFormat;
        }

        public override string ToString()
        {
            return $"{Channel}ch, {BitRate}bit, {ValidBitRate}vBit, {SamplingRate}Hz";
        }
    }
}

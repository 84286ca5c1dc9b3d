/*
 * Turns an AudioFormat into a comma-separated line of its five fields and parses such a line back
 * in the same order.
 */
using System;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Utils
{
    /// <summary>
    /// Stores an AudioFormat as "channel,bitRate,validBitRate,samplingRate,subFormat" and reads it back.
    /// </summary>
    public static class AudioFormatStringConverter
    {
        public static string AudioFormatToString(AudioFormat audioFormat)
        {
            return string.Join(",", audioFormat.Channel, audioFormat.BitRate, audioFormat.ValidBitRate, audioFormat.SamplingRate, audioFormat.SubFormat);
        }

        public static AudioFormat StringToAudioFormat(string formatStr)
        {
            string[] parts = formatStr.Split(',');
            // Fewer than five parts or a non-numeric field throws; any parts after the fifth are
            // ignored.
            return new AudioFormat(ushort.Parse(parts[0]), ushort.Parse(parts[1]), ushort.Parse(parts[2]), uint.Parse(parts[3]), Guid.Parse(parts[4]));
        }
    }
}

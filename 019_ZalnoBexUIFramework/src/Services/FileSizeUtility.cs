/*
 * Formats a byte count as text with one decimal place and a unit suffix scaled by powers of 1024.
 */
using System;

namespace ZalnoBex.UI.Framework.Services
{
    public class FileSizeUtility
    {
        static readonly string[] SizeSuffixes =
                   { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string SizeSuffix(long value)
        {
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return "0.0 bytes"; }

            // mag is the power of 1024: 1536 gives 1, so 1536 / 1024 = 1.5 KB.
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            return string.Format("{0:n1} {1}", adjustedSize, SizeSuffixes[mag]);
        }

    }
}

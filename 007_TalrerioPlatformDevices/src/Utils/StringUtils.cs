namespace Talrerio.Platform.Devices.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Text of a fixed-size UTF-16 buffer from the driver, up to the first zero unit.
        /// </summary>
        public static string ConvertToString(ushort[] buffer)
        {
            if (buffer == null) return string.Empty;
            var chars = new char[buffer.Length];
            int n = 0;
            while (n < buffer.Length && buffer[n] != 0)
            {
                chars[n] = (char)buffer[n];
                n++;
            }
            return new string(chars, 0, n);
        }
    }
}

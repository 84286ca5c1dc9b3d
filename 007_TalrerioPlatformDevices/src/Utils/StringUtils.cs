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
            int length = 0;
            while (length < buffer.Length && buffer[length] != 0)
            {
                chars[length] = (char)buffer[length];
                length++;
            }
            return new string(chars, 0, length);
        }
    }
}

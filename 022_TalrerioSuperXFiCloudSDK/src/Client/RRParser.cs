/*
 * Reads RR IDs from a file through a native library and builds byte headers that are placed in
 * front of raw file data. FindRRID and EnumMRRID copy fixed-width native buffers into managed
 * RRIDResult and RRIDInfoResult objects. Each ID and channel string is cut at its first zero byte
 * by ZeroTerminateByteString. AppendFileHeader and AppendHPFileHeader build their headers from
 * fixed-width fields made by PadRight, convert a hex key with HexStringToByteArray, and then copy
 * datasize bytes of raw data after the header. ConvertChannels supplies the 8-character channel
 * string that AppendFileHeader expects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Talrerio.SuperXFi.CloudSDK.Client
{
    class RRParser
    {
        /// <summary>
        /// Each string is exactly 8 characters, matching the 8-byte channels field written by
        /// AppendFileHeader.
        /// </summary>
        const string CHANNELS_RR2CH = "000002.0";
        const string CHANNELS_RR5_2_1CH = "0005.1.2";
        const string CHANNELS_RR7_1CH = "000007.1";
        const string CHANNELS_RR7_1GCH = "00007.1g";

        /// <summary>
        /// Writes the ID into the caller's buffer and sets isEncrypted; the wrapper below treats a
        /// return of 1 as success.
        /// </summary>
        [DllImport("Talrerio.SuperXFi.RRParser.dll", EntryPoint = "FindRRID", CallingConvention = CallingConvention.Cdecl)]
        static extern int FindRRID([MarshalAs(UnmanagedType.LPStr)]string path,
            int sampleRate, int numofChannel, [In, Out]IntPtr rrid, ref int isEncrypted);

        /// <summary>
        /// The three pointers are passed by ref so the call can set them; after a return of 0 they
        /// are read as arrays of count entries.
        /// </summary>
        [DllImport("Talrerio.SuperXFi.RRParser.dll", EntryPoint = "EnumMRRID", CallingConvention = CallingConvention.Cdecl)]
        static extern int EnumMRRID([MarshalAs(UnmanagedType.LPStr)]string path,    //[in]
            ref IntPtr rrid, ref IntPtr channelFormat, ref IntPtr sampleRate, ref int count);    //[out]

        /// <summary>
        /// Returns null unless the native call returns 1; the unmanaged buffer is freed on both
        /// paths.
        /// </summary>
        public static RRIDResult FindRRID(string path, int sampleRate, int numOfChannels)
        {
            byte[] rIDbuffer = new byte[1024];                    //byte array to get back result from DLL
            Array.Clear(rIDbuffer, 0, rIDbuffer.Length);

            // AllocHGlobal does not zero memory, so the cleared managed array is copied in so that
            // bytes the native call leaves untouched read as zero.
            IntPtr unmanagedRRIDBuffer = Marshal.AllocHGlobal(rIDbuffer.Length);
            Marshal.Copy(rIDbuffer, 0, unmanagedRRIDBuffer, rIDbuffer.Length);

            int encrypted = 0;
            //Call unmanaged code
            if (FindRRID(path, sampleRate, numOfChannels, unmanagedRRIDBuffer, ref encrypted) == 1)
            {
                // Only 32 bytes are copied into 33, so the last byte stays zero and
                // ZeroTerminateByteString always finds an end.
                byte[] rrid = new byte[33];
                Marshal.Copy(unmanagedRRIDBuffer, rrid, 0, 32);

                // Free the unmanaged memory.
                Marshal.FreeHGlobal(unmanagedRRIDBuffer);

                return new RRIDResult
                {
                    isEncrypted = (encrypted > 0),
                    RRId = ZeroTerminateByteString(rrid)
                };
            }
            else
            {
                Marshal.FreeHGlobal(unmanagedRRIDBuffer);
                return null;
            }
        }

        /// <summary>
        /// Returns null when the native call returns nonzero; otherwise one entry per reported
        /// item, in native order.
        /// </summary>
        public static List<RRIDInfoResult> EnumMRRID(string path)
        {
            List<RRIDInfoResult> result = new List<RRIDInfoResult>();

            IntPtr rridArr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
            IntPtr fmtArr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
            IntPtr srArr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
            int arrSize = 0;

            if (EnumMRRID(path,         //[in]
               ref rridArr, ref fmtArr, ref srArr, ref arrSize) == 0)         //[out]
            {
                // Sample rates are read as plain ints, while IDs and channel formats are read as
                // arrays of pointers to byte strings.
                int[] sampleRate = new int[arrSize];
                Marshal.Copy(srArr, sampleRate, 0, arrSize);
                IntPtr[] rrid = new IntPtr[arrSize];
                Marshal.Copy(rridArr, rrid, 0, arrSize);
                IntPtr[] channelFormat = new IntPtr[arrSize];
                Marshal.Copy(fmtArr, channelFormat, 0, arrSize);

                for (int i=0;i<arrSize;i++)
                {
                    RRIDInfoResult ri = new RRIDInfoResult();
                    // 32-byte ID and 8-byte channel field, each with one extra zero byte kept as a
                    // terminator.
                    byte[] rridStr = new byte[33];
                    Marshal.Copy(rrid[i], rridStr, 0, 32);

                    byte[] chStr = new byte[9];
                    Marshal.Copy(channelFormat[i], chStr, 0, 8);

                    ri.RRId = ZeroTerminateByteString(rridStr);
                    ri.channelFormat = ZeroTerminateByteString(chStr);
                    ri.sampleRate = sampleRate[i];

                    result.Add(ri);
                }

                Marshal.FreeCoTaskMem(rridArr);
                Marshal.FreeCoTaskMem(fmtArr);
                Marshal.FreeCoTaskMem(srArr);

                return result;
            }
            else return null;
        }

        /// <summary>
        /// Header fields in order: "RURI", the int 108, RRID (32), channels (8), version 0, key
        /// (64), "RREN", datasize; 4+4+32+8+4+64+4+4 gives a 124-byte header.
        /// </summary>
        public static byte[] AppendFileHeader(string RRID, string encryptionKey, string channels, int datasize, byte[] rawRRIdFile)
        {
            try
            {

                // When no key is given, 64 zero bytes fill the key field; a 128-character hex key
                // fills it exactly, and a shorter one is zero-padded.
                byte[] key = new byte[64];

                if (!string.IsNullOrEmpty(encryptionKey))
                {
                    key = HexStringToByteArray(encryptionKey);
                }

                Int32 version = 0;
                /****Header*/
                List<byte> headerBytes = new List<byte>();
                headerBytes.AddRange(PadRight("RURI", 4));
                // The four bytes of 108 are each below 0x80, so the round trip through an ASCII
                // string leaves them unchanged.
                headerBytes.AddRange(PadRight(Encoding.ASCII.GetString(BitConverter.GetBytes(108)), 4));
                headerBytes.AddRange(PadRight(RRID, 32));//Rendering rule id
                headerBytes.AddRange(PadRight(channels, 8));
                headerBytes.AddRange(PadRight(BitConverter.GetBytes(version), 4));
                headerBytes.AddRange(PadRight(key, 64));//Encryption key
                headerBytes.AddRange(PadRight("RREN", 4));
                headerBytes.AddRange(PadRight(BitConverter.GetBytes(datasize), 4));

                byte[] headerBuffer = headerBytes.ToArray();

                int headerLength = headerBuffer.Length;

                // The output is datasize + 124 bytes, and rawRRIdFile must hold at least datasize
                // bytes or BlockCopy throws.
                byte[] toSend = new byte[datasize + headerLength];
                Buffer.BlockCopy(headerBuffer, 0, toSend, 0, headerLength);
                Buffer.BlockCopy(rawRRIdFile, 0, toSend, headerLength, datasize);

                return toSend;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Same layout as AppendFileHeader but with no channels field, 100 in the second field and
        /// "HPEN" as the marker, so the header is 116 bytes.
        /// </summary>
        public static byte[] AppendHPFileHeader(string HPID, string encryptionKey, int datasize, byte[] rawHPCompFile)
        {
            try
            {

                byte[] key = new byte[64];

                if (!string.IsNullOrEmpty(encryptionKey))
                {
                    key = HexStringToByteArray(encryptionKey);
                }

                Int32 version = 0;
                /****Header*/
                List<byte> headerBytes = new List<byte>();
                headerBytes.AddRange(PadRight("RURI", 4));
                headerBytes.AddRange(PadRight(Encoding.ASCII.GetString(BitConverter.GetBytes(100)), 4));
                headerBytes.AddRange(PadRight(HPID, 32));
                headerBytes.AddRange(PadRight(BitConverter.GetBytes(version), 4));
                headerBytes.AddRange(PadRight(key, 64));//Encryption key
                headerBytes.AddRange(PadRight("HPEN", 4));
                headerBytes.AddRange(PadRight(BitConverter.GetBytes(datasize), 4));

                byte[] headerBuffer = headerBytes.ToArray();

                int headerLength = headerBuffer.Length;

                byte[] toSend = new byte[datasize + headerLength];
                Buffer.BlockCopy(headerBuffer, 0, toSend, 0, headerLength);
                Buffer.BlockCopy(rawHPCompFile, 0, toSend, headerLength, datasize);

                return toSend;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// The input must not be longer than length, or Array.Copy throws; shorter input is padded
        /// with zeros.
        /// </summary>
        public static byte[] PadRight(byte[] bytes, int length)
        {

            byte[] buff = new byte[length];
            Array.Clear(buff, 0, buff.Length);

            Array.Copy(bytes, 0, buff, 0, bytes.Length);
            return buff;
        }

        public static byte[] PadRight(string str, int length)
        {
            // Characters outside ASCII are encoded as '?', one byte each.
            return PadRight(Encoding.ASCII.GetBytes(str), length);
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            // Every even index starts a two-character pair, so "0A1F" gives {0x0A, 0x1F}; an odd
            // length throws at the last Substring, and any non-hex digit throws FormatException.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => (byte)int.Parse(hex.Substring(x, 2), NumberStyles.HexNumber))
                             .ToArray();
        }

        /// <summary>
        /// Any Channel value other than the four cases leaves result null and raises
        /// ArgumentException.
        /// </summary>
        public static string ConvertChannels(Channel channel)
        {
            string result = null;
            switch (channel)
            {
                case Channel.Channel_RR2Ch:
                    result = CHANNELS_RR2CH;
                    break;
                case Channel.Channel_RR5_2_1Ch:
                    result = CHANNELS_RR5_2_1CH;
                    break;
                case Channel.Channel_RR7_1Ch:
                    result = CHANNELS_RR7_1CH;
                    break;
                case Channel.Channel_RR7_1GCh:
                    result = CHANNELS_RR7_1GCH;
                    break;
                default:
                    break;
            }

            if (result == null)
            {
                throw new ArgumentException("Channels parameter invalid: " + channel);
            }

            return result;
        }

        /// <summary>
        /// Stops at the first zero or at the end of the buffer, so {0x41, 0x42, 0, 0x43} gives
        /// "AB".
        /// </summary>
        public static string ZeroTerminateByteString(byte[] buffer)
        {
            int textLength = 0;
            while (textLength < buffer.Length && buffer[textLength] != 0)
            {
                ++textLength;
            }

            return Encoding.ASCII.GetString(buffer, 0, textLength);
        }
    }
}

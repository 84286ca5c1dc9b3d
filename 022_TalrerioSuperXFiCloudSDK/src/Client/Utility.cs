/*
 * Wraps a native parser library and builds binary file images. FindRRID and EnumMRRID pass a file
 * path to the native library, copy fixed-length zero-terminated strings out of unmanaged memory,
 * and release that memory. AppendFileHeader and AppendHPFileHeader put a fixed-layout header of
 * zero-padded fields, built with PadRight and HexStringToByteArray, in front of raw data.
 * InsertEncryptionContentKey sends data through a temporary file so the native library can write a
 * key into it. Every method is static and the class holds only constants, so calls need no set
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Talrerio.SuperXFi.CloudSDK.Client
{
    class Utility
    {
        /// <summary>
        /// Each channel constant is exactly 8 ASCII characters, matching the 8-byte channels field
        /// of the version 2 header and the 8 bytes EnumMRRID reads per channel format.
        /// </summary>
        private const string CHANNELS_RR2CH = "000002.0";
        private const string CHANNELS_RR5_2_1CH = "0005.1.2";
        private const string CHANNELS_RR7_1CH = "000007.1";
        private const string CHANNELS_RR7_1GCH = "00007.1g";
        private const string CHANNELS_PCG_2_0 = "PCG002.0";
        private const string CHANNELS_PCG_7_1 = "PCG007.1";
        private const string CHANNELS_MSC_7_1 = "MSC007.1";
        private const string CHANNELS_MSC_5_1_2 = "MSC5.1.2";
        private const string CHANNELS_MSC_2_0 = "MSC002.0";
        private const string CHANNELS_FPS_7_1 = "FPS007.1";
        private const string CHANNELS_FPS_5_1_2 = "FPS5.1.2";

        /// <summary>
        /// The path is marshalled as a null-terminated ANSI string, and the key array is passed as
        /// a pointer to its bytes.
        /// </summary>
        [DllImport("Talrerio.SuperXFi.RRParser.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetEncryptionContentKey([MarshalAs(UnmanagedType.LPStr)] string path,  byte[] key);

        /// <summary>
        /// Returns 1 on success and writes the ID as bytes into the caller-supplied unmanaged
        /// buffer.
        /// </summary>
        [DllImport("Talrerio.SuperXFi.RRParser.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int FindRRID([MarshalAs(UnmanagedType.LPStr)] string path, int sampleRate, int numofChannel, [param: In, Out] IntPtr rrid, ref int isEncrypted);

        /// <summary>
        /// Returns 0 on success and allocates the four output arrays, which must later be released
        /// through MRRParser_Free.
        /// </summary>
        [DllImport("Talrerio.SuperXFi.RRParser.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EnumMRRID([MarshalAs(UnmanagedType.LPStr)] string path, ref IntPtr rrid, ref IntPtr channelFormat, ref IntPtr modeChannelFormat, ref IntPtr sampleRate, ref int count);

        [DllImport("Talrerio.SuperXFi.RRParser.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MRRParser_Free(IntPtr rrid, IntPtr channelFormat, IntPtr modeChannelFormat, IntPtr sampleRate, int count);

        /// <summary>
        /// Returns null when the native call reports anything other than 1, so callers must check
        /// for null.
        /// </summary>
        public static RRIDResult FindRRID(string path, int sampleRate, int numOfChannels)
        {
            // A zeroed 1024-byte unmanaged buffer is handed to the native call, but only its first
            // 32 bytes are read back.
            Byte[] RRID = new byte[1024];
            System.Array.Clear(RRID, 0, RRID.Length);
            IntPtr bufferData;
            bufferData = Marshal.AllocHGlobal(RRID.Length);
            Marshal.Copy(RRID, 0, bufferData, RRID.Length);
            int encrypted = 0;
            if (FindRRID(path, sampleRate, numOfChannels, bufferData, ref encrypted) == 1)
            {
                // The array has 33 bytes while only 32 are copied, so the last byte stays 0 and
                // ZeroTerminateByteString always finds an end even for a full 32-character ID.
                byte[] tempBuffer = new byte[33];
                Marshal.Copy(bufferData, tempBuffer, 0, 32);
                Marshal.FreeHGlobal(bufferData);
    
                return new RRIDResult() { isEncrypted = encrypted > 0, RRId = ZeroTerminateByteString(tempBuffer) };
            }
            else
            {
                Marshal.FreeHGlobal(bufferData);
                return null;
            }
        }

        /// <summary>
        /// Unlike FindRRID, success here is a native return of 0, and any other value gives null. A
        /// count of 0 gives an empty list.
        /// </summary>
        public static List<RRIDInfoResult> EnumMRRID(string path)
        {
            var mrrResults = new List<RRIDInfoResult>();

            IntPtr RRIDArray = IntPtr.Zero;
            IntPtr chanFormatArray = IntPtr.Zero; 
            IntPtr modeChanFormatArray = IntPtr.Zero;
            IntPtr sampleRateArray = IntPtr.Zero;

            int count = 0;

            var result = EnumMRRID(path, ref RRIDArray, ref chanFormatArray, ref modeChanFormatArray, ref sampleRateArray, ref count);
            if (result == 0)
            {
                // The sample rates come back as a plain int array, while the other three outputs
                // are arrays of pointers to per-entry strings.
                var sampleRates = new int[count];
                Marshal.Copy(sampleRateArray, sampleRates, 0, count);

                var rrids = new IntPtr[count];
                Marshal.Copy(RRIDArray, rrids, 0, count);

                var chanFormats = new IntPtr[count];
                Marshal.Copy(chanFormatArray, chanFormats, 0, count);

                var modeChanFormats = new IntPtr[count];
                // The mode channel format array may come back null, in which case
                // modeChannelFormat is left unset on every item.
                if (modeChanFormatArray != IntPtr.Zero)
                {
                    Marshal.Copy(modeChanFormatArray, modeChanFormats, 0, count);
                }

                for (int i = 0; i < count; i++)
                {
                    RRIDInfoResult result_item = new RRIDInfoResult();

                    // Each string is copied with one spare zero byte: 32 bytes for the ID, 8 for
                    // the channel format and 10 for the mode channel format.
                    byte[] RRIDBytes = new byte[33];
                    Marshal.Copy(rrids[i], RRIDBytes, 0, 32);
                    result_item.RRId = ZeroTerminateByteString(RRIDBytes);
                    
                    byte[] chanFormatBytes = new byte[9];
                    Marshal.Copy(chanFormats[i], chanFormatBytes, 0, 8);
                    result_item.channelFormat = ZeroTerminateByteString(chanFormatBytes);

                    if (modeChanFormatArray != IntPtr.Zero)
                    {
                        byte[] modeChanFormatBytes = new byte[11];

                        Marshal.Copy(modeChanFormats[i], modeChanFormatBytes, 0, 10);
                        result_item.modeChannelFormat = ZeroTerminateByteString(modeChanFormatBytes);
                    }

                    result_item.sampleRate = sampleRates[i];

                    mrrResults.Add(result_item);
                }
                // The native memory is freed only after every entry has been copied into managed
                // strings.
                MRRParser_Free(RRIDArray, chanFormatArray, modeChanFormatArray, sampleRateArray, count);

                return mrrResults;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A version of exactly 3 builds the version 3 header from MRRID, RRID and modeChannel, and
        /// any other value, including null, builds the version 2 header from RRID and channels. The
        /// version 2 header is 4+4+32+8+4+64+4+4 = 124 bytes, so datasize 1000 gives a 1124-byte
        /// file, or 1154 with version 3.
        /// </summary>
        public static byte[] AppendFileHeader(string MRRID, string RRID, string encryptionKey, string channels, string modeChannel, int datasize, byte[] rawRRIdFile, int? version = null)
        {
    
            try
            {
                // Without a key, the 64 key bytes stay zero. A hex key longer than 128 characters
                // makes PadRight throw, because it cannot fit into 64 bytes.
                byte[] encryptionKeyBytes = new byte[64];
                if (!String.IsNullOrEmpty(encryptionKey))
                    encryptionKeyBytes = HexStringToByteArray(encryptionKey);

                List<byte> headerBytes;
                if (version.HasValue && version == 3)
                {
                    headerBytes = CreateHeaderVersion3(MRRID, RRID, modeChannel, datasize, encryptionKeyBytes);
                }
                else
                {
                    headerBytes = CreateHeaderVersion2(RRID, channels, datasize, encryptionKeyBytes);
                }

                byte[] header = headerBytes.ToArray();
                int el = header.Length;
                byte[] file = new byte[datasize + el];

                System.Buffer.BlockCopy(header, 0, file, 0, el);
                // Only the first datasize bytes of the raw data are copied, and a datasize larger
                // than the array makes BlockCopy throw.
                System.Buffer.BlockCopy(rawRRIdFile, 0, file, el, datasize); // append file
                return file;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static List<byte> CreateHeaderVersion2(string RRID, string channels, int datasize, byte[] encryptionKeyBytes)
        {
            // The encryption flag field is always written as 0 here, and the key bytes follow it
            // whether or not a key was given.
            int isencrypt = 0;
            
            List<byte> result = new List<byte>();

            result.AddRange(PadRight("RURI", 4)); 

            // 108 is below 128, so the ASCII round trip keeps its four BitConverter bytes
            // unchanged. Their order follows the machine's endianness.
            result.AddRange(PadRight(Encoding.ASCII.GetString(BitConverter.GetBytes(108)), 4));  
            result.AddRange(PadRight(RRID, 32));
            result.AddRange(PadRight(channels, 8));
            result.AddRange(PadRight(BitConverter.GetBytes(isencrypt), 4)); 
            result.AddRange(PadRight(encryptionKeyBytes, 64));
    
            result.AddRange(PadRight("RREN", 4));
 
            // The header ends with the data length, so a reader can find the payload size right
            // after the "RREN" marker.
            result.AddRange(PadRight(BitConverter.GetBytes(datasize), 4));  
            return result;
        }

        private static List<byte> CreateHeaderVersion3(string mrrid, string RRID, string modeChanFormat, int datasize, byte[] encryptionKeyBytes)
        {
            // The mode channel string is required only for version 3. A string longer than 10
            // ASCII bytes makes PadRight throw.
            if (string.IsNullOrEmpty(modeChanFormat))
            {
                throw new ArgumentException("Version 0x3 header format was requested, but modeChanFormat was null or invalid.");
            }

            List<byte> result = new List<byte>();

            result.AddRange(PadRight("RUR2", 4));

            // 138 is the size of the fields after it and before "RREN": 32 RRID + 10 mode channels
            // + 64 key + 32 MRRID. It is written as bytes, as an ASCII round trip would turn 138
            // into '?'. The full version 3 header is 4+4+32+10+64+32+4+4 = 154 bytes.
            result.AddRange(PadRight(BitConverter.GetBytes(138), 4));
            result.AddRange(PadRight(RRID, 32));
            result.AddRange(PadRight(modeChanFormat, 10));
            result.AddRange(PadRight(encryptionKeyBytes, 64));

            result.AddRange(PadRight(mrrid, 32));
            result.AddRange(PadRight("RREN", 4));

            result.AddRange(PadRight(BitConverter.GetBytes(datasize), 4));
            return result;

        }

        /// <summary>
        /// Builds a 4+4+32+4+64+4+4 = 116-byte header with the same layout as version 2, but
        /// without the channels field and with "HPEN" as the end marker. It then appends the first
        /// datasize bytes of the raw data.
        /// </summary>
        public static byte[] AppendHPFileHeader(string HPID, string encryptionKey, int datasize, byte[] rawHPCompFile)
        {
            try
            {
                byte[] encryptionKeyBytes = new byte[64];
                if (!String.IsNullOrEmpty(encryptionKey))
                    encryptionKeyBytes = HexStringToByteArray(encryptionKey);
                int encryptstatus = 0; //0:not encrypt, 1:encrypted

                List<byte> result = new List<byte>();

                result.AddRange(PadRight("RURI", 4));

                result.AddRange(PadRight(Encoding.ASCII.GetString(BitConverter.GetBytes(100)), 4));
                result.AddRange(PadRight(HPID, 32));
                result.AddRange(PadRight(BitConverter.GetBytes(encryptstatus), 4)); //note encrypt status
                result.AddRange(PadRight(encryptionKeyBytes, 64));
                //data
                result.AddRange(PadRight("HPEN", 4)); //note HP data
                result.AddRange(PadRight(BitConverter.GetBytes(datasize), 4));  //size of hp data
                byte[] header = result.ToArray();
                int el = header.Length;
                byte[] file = new byte[datasize + el];

                System.Buffer.BlockCopy(header, 0, file, 0, el);
                System.Buffer.BlockCopy(rawHPCompFile, 0, file, el, datasize); // append file
                return file;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Zero-fills a new array of the given length and copies the input to its start. Input
        /// longer than length makes Array.Copy throw an ArgumentException rather than being cut
        /// short.
        /// </summary>
        public static byte[] PadRight(byte[] bytes, int length)
        {
            byte[] paddedBytes = new byte[length];
            System.Array.Clear(paddedBytes, 0, paddedBytes.Length);
            System.Array.Copy(bytes, 0, paddedBytes, 0, bytes.Length);
            return paddedBytes;
        }

        public static byte[] PadRight(string str, int length)
        {
            // Characters outside ASCII are encoded as '?', so every character still takes exactly
            // one byte.
            return PadRight(Encoding.ASCII.GetBytes(str), length);
            
        }

        /// <summary>
        /// Reads two characters at each even index. For example, "0aFF" gives {0x0A, 0xFF}. An
        /// odd-length string throws on its last Substring call, and a non-hex pair throws a
        /// FormatException.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex) 
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => (byte)int.Parse(hex.Substring(x, 2), NumberStyles.HexNumber))
                             .ToArray();
        }

        /// <summary>
        /// Convert channels
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static string ConvertChannels(Channel channel)
        {
            // Enum values without a case leave _channel null, which leads to the ArgumentException
            // below.
            string _channel = null;
            switch (channel)
            {
                case Channel.Channel_RR2Ch:
                    _channel = CHANNELS_RR2CH;
                    break;
                case Channel.Channel_RR5_2_1Ch:
                    _channel = CHANNELS_RR5_2_1CH;
                    break;
                case Channel.Channel_RR7_1Ch:
                    _channel = CHANNELS_RR7_1CH;
                    break;
                case Channel.Channel_RR7_1GCh:
                    _channel = CHANNELS_RR7_1GCH;
                    break;
                case Channel.Channel_PCG_7_1:
                    _channel = CHANNELS_PCG_7_1;
                    break;
                case Channel.Channel_PCG_2_0:
                    _channel = CHANNELS_PCG_2_0;
                    break;
                case Channel.Channel_MSC_2_0:
                    _channel = CHANNELS_MSC_2_0;
                    break;
                case Channel.Channel_MSC_5_1_2:
                    _channel = CHANNELS_MSC_5_1_2;
                    break;

                case Channel.Channel_MSC_7_1:
                    _channel = CHANNELS_MSC_7_1;
                    break;
                case Channel.Channel_FPS_7_1:
                    _channel = CHANNELS_FPS_7_1;
                    break;
                case Channel.Channel_FPS_5_1_2:
                    _channel = CHANNELS_FPS_5_1_2;
                    break;
                
            }

            if (_channel == null)
            {
                throw new ArgumentException("Channels parameter invalid: " + channel.ToString());
            }

            return _channel;
        }

        /// <summary>
        /// Returns the ASCII text before the first zero byte, or the whole buffer if it has none.
        /// For example, {0x41, 0x42, 0, 0x43} gives "AB".
        /// </summary>
        public static string ZeroTerminateByteString(byte[] buffer)
        {
            int count = 0; 
            while (count < buffer.Length && buffer[count] != 0)
            {
                count++;
            }
            return Encoding.ASCII.GetString(buffer, 0, count);
        }

        /// <summary>
        /// Writes the data to a temporary file and lets the native library store the 64-byte key in
        /// that file. It then reads the file back, or returns null if the native call returns
        /// false.
        /// </summary>
        public static byte[] InsertEncryptionContentKey(string encryptionKey, int datasize, byte[] rawHPCompFile) 
        {
            try
            {
                byte[] encryptionKeyBytes = new byte[64];
                if (!String.IsNullOrEmpty(encryptionKey))
                    encryptionKeyBytes = HexStringToByteArray(encryptionKey);

                // Keys shorter than 64 bytes, from fewer than 128 hex characters, are padded with
                // zeros to the 64 bytes the native call receives.
                var fitleKey = PadRight(encryptionKeyBytes, 64); ; 

                string tempFile = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());

                try
                {
                    File.WriteAllBytes(tempFile, rawHPCompFile);
                    bool result = SetEncryptionContentKey(tempFile, fitleKey);
                    if (result)
                    {
                        return File.ReadAllBytes(tempFile);
                    }
                    return null;
                }
                finally
                {
                    // The finally block deletes the temporary file on every path, including when
                    // the native call fails or throws.
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }

               

            }catch (Exception ex){
                throw ex;
            }
        }
    } 
}

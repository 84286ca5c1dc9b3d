/*
 * Finds the first "HCP3" marker in a byte buffer and then the next "INFO" marker after it, and
 * reads or writes fields at fixed offsets from that INFO position. FixHCP3 writes hex-decoded key
 * bytes into the buffer in place. FindHCP3FileId reads 32 bytes there as UTF-8 text. Both methods
 * use the same forward byte search to find their markers.
 */
using System.Text;

namespace Talrerio.SuperXFi.CloudSDK.Client
{
    class HCP3Fixer
    {
        public static void FixHCP3(string sKey, byte[] pBuffer)
        {
            int nOffset = FindInBuffer( pBuffer, 0, "HCP3" );
            if( nOffset >= 0 )
            {
                // The INFO search starts just past the 4-byte HCP3 marker, so INFO must come after
                // it.
                nOffset = FindInBuffer( pBuffer, nOffset + 4, "INFO" );
                if (nOffset >= 0)
                {
                    // Key bytes start 72 bytes past the start of INFO, and the number of bytes
                    // written is half the hex string's length.
                    nOffset += 72;
                    byte[] pKey = ConvertHexStringToBytes(sKey);
                    for(int xi = 0; xi < pKey.Length; xi++)
                    {
                        pBuffer[nOffset + xi] = pKey[xi];
                    }
                }
            }
        }

        public static string FindHCP3FileId(byte[] pBuffer)
        {
            int nOffset = FindInBuffer( pBuffer, 0, "HCP3" );
            // Stays null when either marker is missing.
            string sFileId = null;
            if( nOffset >= 0 )
            {
                nOffset = FindInBuffer( pBuffer, nOffset + 4, "INFO" );
                if (nOffset >= 0)
                {
                    // The identifier takes bytes 40 to 71 after INFO, so it ends where the key
                    // region at 72 begins.
                    nOffset += 40;
                    byte[] pFileId = new byte[32];
                    for(int xi = 0; xi < pFileId.Length; xi++)
                    {
                        pFileId[xi] = pBuffer[nOffset + xi];
                    }
                    sFileId = Encoding.UTF8.GetString(pFileId);
                }
            }
            return sFileId;
        }

        static byte[] ConvertHexStringToBytes(string sHex)
        {
            byte[] pBytes = new byte[sHex.Length / 2];
            char[] pChars = sHex.ToCharArray();
            int nCharIndex = 0;

            for (int nByte = 0; nCharIndex < pChars.Length; nByte++)
            {
                // Each pair of characters forms one byte, high nibble first: "3F" gives (3 << 4) +
                // 15 = 63.
                pBytes[nByte] = (byte)((HexValue(pChars[nCharIndex]) << 4) + HexValue(pChars[nCharIndex + 1]));
                nCharIndex += 2;
            }
            return pBytes;
        }

        static int HexValue(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            else if (c >= 'A' && c <= 'F')
            {
                return (c - 'A') + 10;
            }
            else if (c >= 'a' && c <= 'f')
            {
                return (c - 'a') + 10;
            }
            // Any character outside 0-9, A-F and a-f counts as zero.
            return 0;
        }

        static int FindInBuffer(byte[] pBuffer, int nOffset, string sCompare)
        {
            byte[] pCompare = Encoding.UTF8.GetBytes(sCompare.ToCharArray());
            // Returns -1 when the pattern would run past the buffer end, either at the start or
            // while scanning forward one byte at a time.
            if (nOffset + pCompare.Length > pBuffer.Length) return -1;
            while (!CompareBuffer(pBuffer, nOffset, pCompare))
            {
                nOffset++;
                if (nOffset + pCompare.Length > pBuffer.Length) return -1;
            }
            return nOffset;
        }

        static bool CompareBuffer(byte[] pBuffer, int nOffset, byte[] pCompare)
        {
            for (int i = 0; i < pCompare.Length; i++)
            {
                if (pBuffer[i + nOffset] != pCompare[i]) return false;
            }
            return true;
        }
    }
}

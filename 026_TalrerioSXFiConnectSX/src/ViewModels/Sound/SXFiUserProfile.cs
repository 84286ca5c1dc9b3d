using System;
using System.IO;
using System.Text;

namespace Talrerio.SXFiConnect.SX.ViewModels.Sound
{
    /// <summary>
    /// The user profile block stored on the device beside the head mapping: whose mapping it is
    /// (email), the head profile's description, the master room response id and the profile date
    /// (Unix milliseconds). Written as length-prefixed UTF-8 strings followed by the date.
    /// </summary>
    public class SXFiUserProfile
    {
        public string Email { get; }
        public string Desc { get; }
        public string MasterRRID { get; }
        public long Date { get; }

        public SXFiUserProfile(string email, string desc, string masterRRID, long date)
        {
            Email = email;
            Desc = desc;
            MasterRRID = masterRRID;
            Date = date;
        }

        /// <summary>
        /// Reads a block written by GetUserProfileData; an empty block (nothing stored on the
        /// device) gives a profile without email. Malformed data throws ArgumentException.
        /// </summary>
        public SXFiUserProfile(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                {
                    Email = reader.ReadString();
                    Desc = reader.ReadString();
                    MasterRRID = reader.ReadString();
                    Date = reader.ReadInt64();
                }
            }
            catch (Exception ex) when (ex is EndOfStreamException || ex is FormatException)
            {
                throw new ArgumentException("Invalid user profile data", nameof(data), ex);
            }
        }

        public byte[] GetUserProfileData()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    writer.Write(Email ?? "");
                    writer.Write(Desc ?? "");
                    writer.Write(MasterRRID ?? "");
                    writer.Write(Date);
                }
                return stream.ToArray();
            }
        }
    }
}

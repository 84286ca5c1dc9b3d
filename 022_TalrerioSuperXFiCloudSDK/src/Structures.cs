/*
 * Declares the constants and data shapes that the SDK's cloud calls use. Small internal classes
 * hold string constants, such as the x-auth header name that the app-data requests attach. Most
 * public classes are property bags with public setters that nest into one another; for example,
 * UserData holds products, head-profile clusters and store add-ons. RRData, HeadphoneData and
 * FirmwareData differ. Their internal constructors reject a missing identifier or byte array, and
 * restricted setters keep some fields fixed after construction. SharedUserData and
 * SharedUserDataStatus are the shapes the app-data methods return.
 */
using System;
using System.Collections.Generic;

namespace Talrerio.SuperXFi.CloudSDK
{
    internal class Code4cc
    {
        /// <summary>
        /// The value is four characters long; the trailing space is part of it, so trimming would
        /// change the code.
        /// </summary>
        internal const string Code4ccLogin = "LGN ";
    }
    internal class QRResultKey
    {
        internal const string QRResultKeyLogin = "qrLogin";
    }
    internal class AuthResultKey
    {
        /// <summary>
        /// AppDataManagement sends the login token under this header name.
        /// </summary>
        internal const string AuthResultKeyLogin = "x-auth";
    }

    /// <summary>
    /// Property names are lowercase, and every value, timestamps included, is a string, unlike the
    /// long timestamps in other classes here.
    /// </summary>
    public class LicenseStruct
    {
        public string id { get; set; }
        public string maker { get; set; }
        public string appId { get; set; }
        public string revoke { get; set; }
        public string createdAt { get; set; }
        public string updatedAt { get; set; }
    }
    /// <summary>
    /// Nested objects and lists stay null until assigned; no constructor fills them.
    /// </summary>
    public class UserData
    {
        public string Email { get; set; }
        public string Phone { get; set; }
        public List<ProductInfo> Products { get; set; }
        public bool Verified { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string Country { get; set; }

        public ConsentInfo Consent { get; set; }

        public HeadProfileCluster HeadProfileCluster { get; set; }

        public List<HeadMapping> HeadMappings { get; set; }

        public Activate Activate { get; set; }

        public string DisplayId { get; set; }

        public string UId { get; set; }

        public Store Store { get; set; }
    }
    public class Activate
    {
        public string Status { get; set; }
        public string ProdCode { get; set; }
        public string ProdName { get; set; }
        public string Expiry { get; set; }
    }
    public class ProductInfo
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Id { get; set; }
    }

    public class ConsentInfo
    {
        public bool Promo { get; set; }
    }
    public class HeadProfileClusterInfoDetails
    {
        public string Id { get; set; }
        public string Desc { get; set; }
        public long Date { get; set; }

    }
    public class HeadMapping
    {
        public string Version { get; set; }
    }

    public class RRData
    {
        public byte[] Data { get; set; }

        public string RRID { get; set; }

        public string EncryptionKey { get; set; }

        public string MasterRRID { get; set; }

        public int SampleRate { get; set; }
        public string ChannelFormat { get; set; }
        public string ModeChannelFormat { get; set; }

        /// <summary>
        /// masterRRID, rrid and data are required, while encryptionKey may be null or empty.
        /// SampleRate, ChannelFormat and ModeChannelFormat are not set here and keep 0 and null
        /// until assigned.
        /// </summary>
        internal RRData(string masterRRID, string rrid, byte[] data, string encryptionKey)
        {
            if (string.IsNullOrEmpty(masterRRID) || string.IsNullOrEmpty(rrid) || data == null)
            {
                throw new ArgumentNullException("The parameters rrid and data may not be null");
            }

            MasterRRID = masterRRID;
            RRID = rrid;
            Data = data;
            EncryptionKey = encryptionKey;
        }

		/// <summary>
		/// Leaves every property at its default, so instances built this way skip the checks in the
		/// internal constructor.
		/// </summary>
		public RRData()
		{
		}
	}

    /// <summary>
    /// Data and FileId can be changed by code in this assembly after construction; HPID and
    /// EncryptionKey only by the constructor.
    /// </summary>
    public class HeadphoneData
    {
        public byte[] Data { get; internal set; }

        public string HPID { get; private set; }

        public string FileId { get; internal set; }

        public string EncryptionKey { get; private set; }
		
		internal HeadphoneData(string hpid, byte[] data, string encryptionKey)
        {
            // An empty hpid counts as missing, but an empty byte array passes, and a null
            // encryptionKey is accepted.
            if (string.IsNullOrEmpty(hpid) || data == null)
            {
                throw new ArgumentNullException("The parameters hpid and data may not be null");
            }
            HPID = hpid;
            Data = data;
            EncryptionKey = encryptionKey;
        }
    }

    /// <summary>
    /// Both setters are private, so an instance is fixed once the internal constructor has checked
    /// fwid and data.
    /// </summary>
    public class FirmwareData
    {
        public byte[] Data { get; private set; }

        public string FWID { get; private set; }
        
        /// <summary>
        /// An empty string for fwid is rejected just like null; an empty byte array for data is
        /// accepted.
        /// </summary>
        internal FirmwareData(string fwid, byte[] data)
        {
            if (string.IsNullOrEmpty(fwid) || data == null)
            {
                throw new ArgumentNullException("The parameters hpid and data may not be null");
            }
            FWID = fwid;
            Data = data;
        }
    }

    public class Firmware
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public int VerCode { get; set; }
        public int MinVerCode { get; set; }
        public int MinBatt { get; set; }
        public string File { get; set; }
        public string Desc { get; set; }
        public long CreatedAt { get; set; }
        public long UpdatedAt { get; set; }
        /// <summary>
        /// Stores string-to-string pairs that no code in this file reads or interprets.
        /// </summary>
        public Dictionary<string, string> Note { get; set; }

    }
    public class VendorUpdateInfo
    {

        public string Id { get; set; }
        public string ProductId { get; set; }
        public int VerCode { get; set; }
        public int MinVerCode { get; set; }
        public string Desc { get; set; }
        public Dictionary<string, string> Note { get; set; }
    }
    public class FirmwareListWithRequestedFirmware
    {
        public List<Firmware> Firmwares { get; set; }

        public List<Firmware> RequestFirmwares { get; set; }
    }
    public class FirmwareList
    {
        public List<Firmware> Firmwares { get; set; }

        public List<VendorUpdateInfo> VendorUpdateInfos { get; set; }
    }

    public class Headphone
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Maker { get; set; }
        public string Type { get; set; }

        public int Group { get; set; }

        public HPCompensation Compensation { get; set; }

        public long UpdatedAt { get; set; }

        public bool Certified { get; set; }

        public string CertStat { get; set; }

        /// <summary>
        /// A separate property from Id above; no code here links the two values.
        /// </summary>
        public string hpId {get;set;}
    }

    public class HPCompensation
    {
        public List<string> EqGain { get; set; }
        public List<string> EqGainEx { get; set; }
        public List<string> Hcp1 { get; set; }
        public List<string> Hcp2 { get; set; }
        public List<string> Hcp3 { get; set; }
    }

    public class HeadProfileCluster
    {
        public string Id { get; set; }
        public long Date { get; set; }
        public List<HeadProfileClusterInfoDetails> Recent { get; set; }
    }

    public class PersonalHeadProfileCluster
    {
        public string Id { get; set; }
        public long mrrVer { get; set; }
        public string File { get; set; }
        public long CreatedAt { get; set; }
        public long UpdatedAt { get; set; }
        public string Desc { get; set; }
    }

    public class Store
    {
        /// <summary>
        /// The type is the Microsoft class declared in this file, resolved within this namespace.
        /// </summary>
        public Microsoft Microsoft { get; set; }
    }

    public class Microsoft
    {
        public List<string> B2bKeys { get; set; }

        /// <summary>
        /// Each entry holds a store id with issue and expiry timestamps as longs.
        /// </summary>
        public List<AddOns> AddOns { get; set; }
    }

    public class AddOns
    {
        public string StoreId { get; set; }
        public long IssuedAt { get; set; }
        public long ExpireAt { get; set; }
    }
    public class SamplingRateInfo
    {
        public string Type { get; set; }
    }

    /// <summary>
    /// GetSharedUserData returns this as AppData. DataStr carries the stored value, and UpdatedAt
    /// is what GetSupportedDeviceUpdateTime reads.
    /// </summary>
    public class SharedUserData
    {
        public string Key { get; set; }

        public long Size { get; set; }

        public string DataStr { get; set; }

        public long UpdatedAt { get; set; }
    }

    /// <summary>
    /// GetSharedUserDataStatus returns this. TotalSize and MaxSize are only carried here, never
    /// compared by this code.
    /// </summary>
    public class SharedUserDataStatus
    {
        public long LastUpdated { get; set; }

        public long TotalSize { get; set; }
        
        public long MaxSize { get; set; }
    }

    public class HeadProfileInfo
    {
        public string Id { get; set; }
        public long UpdatedAt { get; set; }

        /// <summary>
        /// Typed as long, while RRGen beside it stays a string.
        /// </summary>
        public long MasterRRVersion { get; set; }
        public string RRGen { get; set; }
    }
}

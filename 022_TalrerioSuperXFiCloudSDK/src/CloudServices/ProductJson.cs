/*
 * Fetches a product JSON record from a cloud endpoint and returns the content key from the
 * response header, not the response body. The rest of the file holds the plain classes that
 * RestSharp fills from JSON replies. In each outer wrapper, DeserializeAs maps the JSON "results"
 * member onto an inner object, and that inner object holds the actual list or record. ProductJson
 * builds a fresh client on every call from a base URL resolved with the login token. It then sends
 * a GET with identifying headers and optional query filters, and hands error handling to the
 * inherited ThrowIfError before reading the header.
 */
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    /// <summary>
    /// AccessToken, GetBaseUrlAsync, ThrowIfError and OCTET_STREAM are not declared in this class,
    /// so they come from ManagementBase.
    /// </summary>
    internal class ProductJson : ManagementBase, IProductJson
    {
        #region Constructor & Private Methods
        /// <summary>
        /// All three arguments are passed to the base unchanged; this class keeps no state of its
        /// own.
        /// </summary>
        public ProductJson(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel) { }


        #endregion

        #region Public Methods

        /// <summary>
        /// These names are written into the query string exactly as spelled here, including the
        /// capitalised "OS" key.
        /// </summary>
        const string PRODUCTJSONS_PATH = "/productjsons/";
        const string TYPE_PARAM = "type";
        const string TYPEBYLICENSE_PARAM = "typeByLicense";
        const string MAKER_PARAM = "maker";
        const string APPID_PARAM = "appId";
        const string MODEL_PARAM = "model";
        const string NAME_PARAM = "name";
        const string BTNAME_PARAM = "btName";
        const string USBNAME_PARAM = "usbName";
        const string BLENAME_PARAM = "bleName";
        const string MACADDR_PARAM = "macAddr";
        const string OS_PARAM = "OS";
        const string DATA_PARAM = "data";

        /// <summary>
        /// Each filter is optional. A null value leaves its query parameter out entirely, while any
        /// other value is sent, including an empty string. For example, if only model is "A1" and
        /// OS is "win" with the rest null, the request is GET /productjsons/?model=A1&amp;OS=win.
        /// </summary>
        public async Task<string> GetProductJson(string sLoginToken, string productAuthId, string type, string typeByLicense, string maker, string appId, string model, string name, string btName, string usbName, string bleName, string macAddr, string OS, string data)
        {
            // The base URL is awaited from the login token before the request is built, so a
            // failure there ends the call before any request is sent.
            var client = new RestClient(await GetBaseUrlAsync(sLoginToken));
            var request = new RestRequest(PRODUCTJSONS_PATH, Method.GET);

            // The access token given to the constructor is sent as the app id header on every
            // call.
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-product-auth-id", productAuthId);
            // The same constant is compared against the response content type below, so this
            // request and that check have to stay in step.
            request.AddHeader("Accept", OCTET_STREAM);

            if (type != null)
            {
                request.AddQueryParameter(TYPE_PARAM, type);
            }

            if (typeByLicense != null)
            {
                request.AddQueryParameter(TYPEBYLICENSE_PARAM, typeByLicense);
            }

            if (maker != null)
            {
                request.AddQueryParameter(MAKER_PARAM, maker);
            }

            if (appId != null)
            {
                request.AddQueryParameter(APPID_PARAM, appId);
            }

            if (model != null)
            {
                request.AddQueryParameter(MODEL_PARAM, model);
            }

            if (name != null)
            {
                request.AddQueryParameter(NAME_PARAM, name);
            }

            if (btName != null)
            {
                request.AddQueryParameter(BTNAME_PARAM, btName);
            }

            if (usbName != null)
            {
                request.AddQueryParameter(USBNAME_PARAM, usbName);
            }

            if (bleName != null)
            {
                request.AddQueryParameter(BLENAME_PARAM, bleName);
            }

            if (macAddr != null)
            {
                request.AddQueryParameter(MACADDR_PARAM, macAddr);
            }

            if (OS != null)
            {
                request.AddQueryParameter(OS_PARAM, OS);
            }

            if (data != null)
            {
                request.AddQueryParameter(DATA_PARAM, data);
            }

            // The response is not typed, so no body deserialization happens here; only the headers
            // and content type are used.
            var resp = await client.ExecuteTaskAsync(request);

            // Runs before the content type check, so an error response is dealt with by the base
            // class rather than falling through to the null return.
            ThrowIfError(resp, "GetProductJson");

            // This is an exact, case-sensitive string comparison. A reply whose content type has
            // extra parameters or different casing does not match, and the method returns null.
            if (resp.ContentType != OCTET_STREAM)
            {
                return null;
            }

            // The header name is matched ignoring case. If the header is missing, or its value is
            // not a string, the result is null.
            var xContentKey = resp.Headers.FirstOrDefault(e => e.Name.Equals("x-content-key", StringComparison.OrdinalIgnoreCase))?.Value as string;

            return xContentKey;
        }


        #endregion
    }

    /// <summary>
    /// Like the other wrappers here, the only job of this class is to pull the "results" member
    /// into a typed property.
    /// </summary>
    internal class UserDataResult
    {
        [DeserializeAs(Name = "results")]
        public UserData UserData { get; set; }
    }

    internal class SharedUserDataResult
    {
        [DeserializeAs(Name = "results")]
        public SharedUserDataInfo SharedUserDataInfo { get; set; }
    }

    /// <summary>
    /// The inner record is read from the member named AppData, whatever its type is called.
    /// </summary>
    internal class SharedUserDataInfo
    {
        public SharedUserData AppData { get; set; }
    }

    internal class SharedUserDataStatusResult
    {
        [DeserializeAs(Name = "results")]
        public SharedUserDataStatusInfo SharedUserDataStatusResultInfo { get; set; }
    }
    internal class SharedUserDataStatusInfo
    {
        public SharedUserDataStatus Status { get; set; }
    }

    internal class ResourceUrlResult
    {
        [DeserializeAs(Name = "results")]
        public ResourceUrlsInfo ResourceUrlInfo { get; set; }
    }

    /// <summary>
    /// Maps keys to URL strings; the keys are whatever the reply contains.
    /// </summary>
    internal class ResourceUrlsInfo
    {
        public Dictionary<string, string> Urls { get; set; }
    }

    internal class HeadProfileClustersResult
    {
        [DeserializeAs(Name = "results")]
        public HeadProfileClusterInfo ClusterInfo { get; set; }
    }

    internal class PersonalHeadProfileClustersResult
    {
        [DeserializeAs(Name = "results")]
        public PersonalHeadProfileClusterInfo ClusterInfo { get; set; }
    }

    internal class HeadProfileClusterInfo
    {
        public HeadProfileCluster HeadProfileCluster { get; set; }
    }

    internal class PersonalHeadProfileClusterInfo
    {
        public List<PersonalHeadProfileCluster> HeadProfileClusters { get; set; }
    }

    internal class FirmwareResult
    {
        [DeserializeAs(Name = "results")]
        public FirmwareList Firmwares { get; set; }
    }

    /// <summary>
    /// The property is lower-case "results", but the attribute still decides which JSON member
    /// fills it.
    /// </summary>
    internal class FirmwareWithRequestedFirmwareResult
    {
        [DeserializeAs(Name = "results")]
        public FirmwareListWithRequestedFirmware results { get; set; }
    }

    internal class LicenseResult
    {
        [DeserializeAs(Name = "results")]
        public LicenseInfoStruct results { get; set; } 
    }
    /// <summary>
    /// Holds the license record under the lower-case member name license.
    /// </summary>
    internal class LicenseInfoStruct
    {
        public LicenseStruct license { get; set; } 
    }

    internal class HeadphoneResult
    {
        [DeserializeAs(Name = "results")]
        public HeadphoneListResult Headphones { get; set; }
    }

    /// <summary>
    /// Returns the headphone list and a status object together, so one reply carries both the data
    /// and its last update time.
    /// </summary>
    internal class HeadphoneListResult
    {
        public List<Headphone> Headphones { get; set; }
        public HeadphoneStatusInfo Status { get; set; }
    }

    internal class HeadphoneStatusResult
    {
        [DeserializeAs(Name = "results")]
        public HeadphoneStatusInfoResult StatusInfo { get; set; }
    }
    internal class HeadphoneStatusInfoResult
    {
        public HeadphoneStatusInfo Status { get; set; }
    }
    /// <summary>
    /// Also used directly by HeadphoneListResult, so changing it affects both the list and the
    /// status replies.
    /// </summary>
    internal class HeadphoneStatusInfo
    {
        public long LastUpdated { get; set; }
    }

    internal class UserExistsResult
    {
        [DeserializeAs(Name = "results")]
        public UserExistsStatusInfo Info { get; set; }
    }
    internal class UserExistsStatusInfo
    {
        /// <summary>
        /// Stays false when the member is absent, because that is the default for bool.
        /// </summary>
        public bool isExist { get; set; }
    }

    internal class HeadProfileClustersUpdatedAtResult
    {
        [DeserializeAs(Name = "results")]
        public HeadProfileClusterUpdatedAtInfoResult StatusInfo { get; set; }
    }

    internal class HeadProfileClusterUpdatedAtInfoResult
    {
        public List<HeadProfileClustersUpdatedAtInfo> HeadProfileClusters { get; set; }
    }

    /// <summary>
    /// Each entry pairs a cluster id with its update time and version fields, so a caller can
    /// compare them against local copies.
    /// </summary>
    internal class HeadProfileClustersUpdatedAtInfo
    {
        public string Id { get; set; }
        public long UpdatedAt { get; set; }
        public long MrrVer { get; set; }
        public string RrGen { get; set; }
    }

    /// <summary>
    /// From here on the wrappers are public, unlike the internal ones above.
    /// </summary>
    public class CampaignsResult
    {
        [DeserializeAs(Name = "results")]
        public CampaignsList Results { get; set; }
    }

    public class CampaignsList
    {
        public List<CampaignInfo> Campaigns { get; set; }
    }

    public class CampaignInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
        public string url { get; set; }
    }

    public class ActivateVoucherResult
    {
        [DeserializeAs(Name = "results")]
        public ActivateVoucherInfo Activation { get; set; }
    }

    public class ActivateVoucherInfo
    {
        public Activation Activation { get; set; }
    }

    /// <summary>
    /// issuedAt and expireAt are kept as plain long numbers and are not converted to dates here.
    /// </summary>
    public class Activation
    {
        public Voucher voucher { get; set; }
        public string storeId { get; set; }
        public long issuedAt { get; set; }
        public long expireAt { get; set; }
    }
    /// <summary>
    /// remainingCount is whatever count the reply reports for the voucher.
    /// </summary>
    public class Voucher
    {
        public string code { get; set; }
        public long remainingCount { get; set; }
    }

    public class PackagesResult
    {
        [DeserializeAs(Name = "results")]
        public PackagesList Results { get; set; }
    }

    public class PackagesList
    {
        public List<PackageInfo> Packages { get; set; }
    }

    /// <summary>
    /// The version, minimum version and minimum battery values are longs. Properties missing from
    /// the reply stay at their defaults: zero for numbers and null for strings and Note.
    /// </summary>
    public class PackageInfo
    {
        public string id { get; set; }
        public string productId { get; set; }
        public long verCode { get; set; }
        public long minVerCode { get; set; }
        public string type { get; set; }
        public long minBatt { get; set; }
        public string filename { get; set; }
        public string desc { get; set; }
        public Note note { get; set; }
        public long createdAt { get; set; }
        public long updatedAt { get; set; }

    }
    /// <summary>
    /// Holds one string per language code, and a property stays null when that language is absent
    /// from the reply.
    /// </summary>
    public class Note
    {
        public string en { get; set; }
        public string fr { get; set; }
        public string es { get; set; }
        public string de { get; set; }
        public string it { get; set; }
        public string pl { get; set; }
        public string zhCN { get; set; }
        public string zhTW { get; set; }
        public string ja { get; set; }
    }

    public class PackageDownloadUrlResult
    {
        [DeserializeAs(Name = "results")]
        public PackageDownloadUrlInfo Results { get; set; }
    }

    /// <summary>
    /// Pairs a download URL with an expiresIn value taken as is from the reply.
    /// </summary>
    public class PackageDownloadUrlInfo
    {
        public string url { get; set; }
        public long expiresIn { get; set; }
    }

    public class AzureADAccessTokensResult
    {
        [DeserializeAs(Name = "results")]
        public AzureADAccessTokensList Results { get; set; }
    }

    public class AzureADAccessTokensList
    {
        public List<AzureADAccessTokenInfo> Tokens { get; set; }
    }

    /// <summary>
    /// Each entry pairs a resource string with its access token.
    /// </summary>
    public class AzureADAccessTokenInfo
    {
        public string resource { get; set; }
        public string access_token { get; set; }
    }

    /// <summary>
    /// This wrapper is internal, but the UserB2bKeys type it exposes is public.
    /// </summary>
    internal class UserB2bKeysResult
    {
        [DeserializeAs(Name = "results")]
        public UserB2bKeys UserB2bKeys { get; set; }
    }

    public class UserB2bKeys
    {
        public Store Store { get; set; }
    }
}

/*
 * Lists firmware entries and downloads firmware binaries from the cloud service over REST. Each
 * public method builds a new RestClient on the base URL obtained for the caller's login token. It
 * then adds the app access token as x-appid and the login token as x-auth, and sends a GET. The
 * three EnumFirmwares overloads all go through one of two private CallEnumFirmwares variants,
 * which differ only in the extra requestVerCode and isAdmin filters and in the result type they
 * deserialize. GetFirmwareData instead reads the raw body of a single firmware by id.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{

    /// <summary>
    /// AccessToken, OCTET_STREAM, GetBaseUrlAsync and ThrowIfError come from ManagementBase, and
    /// the only members this class adds are constants.
    /// </summary>
    internal class FirmwareManagement : ManagementBase, IFirmwareManagement
    {
        #region Private member
        private const string FIRMWARE_PATH = "/firmwares";
        /// <summary>
        /// {id} is a RestSharp URL segment placeholder filled in by GetFirmwareData, e.g. id "abc"
        /// gives /firmwares/abc.
        /// </summary>
        private const string FIRMWARE_DATA_PATH = "/firmwares/{id}";


        /// <summary>
        /// These query parameter names are added only when their argument is non-null; releaseNote
        /// is the exception and is always sent.
        /// </summary>
        private const string PRODUCT_ID_PARAM = "productId";
        private const string VERCODE_PARAM = "verCode";
        private const string RELEASENOTE_PARAM = "releaseNote";
        private const string REQUESTVERCODE_PARAM = "requestVerCode";
        private const string ISADMIN_PARAM = "isAdmin";
          
                
        /// <summary>
        /// Query key whose value, when present, is the string "1" or "0".
        /// </summary>
        private const string VENDOR_UPDATE_INFO = "vendorUpdateInfo";

        #endregion

        // create a FirmwareManagement instance to use the methods
        public FirmwareManagement(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
        {
        }

        public async Task<FirmwareList> EnumFirmwares(string loginToken, bool includeVendorUpdateInfo, string productID, string verCode, string releaseNote)
        {
            // Maps the flag to 1 or 0, so this overload always sends vendorUpdateInfo, while the
            // list-only overload passes null and leaves it out.
            return await CallEnumFirmwares(loginToken, productID, verCode, releaseNote, (true == includeVendorUpdateInfo ? 1 : 0));
        }
        public async Task<List<Firmware>> EnumFirmwares(string loginToken, string productID, string verCode, string releaseNote)
        {
            // Passing null keeps the vendorUpdateInfo key out of the query, and only the wrapper's
            // Firmwares list is returned to the caller.
            FirmwareList firmwareList = await CallEnumFirmwares(loginToken, productID, verCode, releaseNote, null);
            return firmwareList.Firmwares;
        }

        public async Task<FirmwareListWithRequestedFirmware> EnumFirmwares(string loginToken, string productID, string verCode, string releaseNote, string requestVerCode, string isAdmin)
        {

            // Uses the wider variant, but vendorUpdateInfo stays null, so this overload never
            // sends it.
            return await CallEnumFirmwares(loginToken, productID, verCode, releaseNote, requestVerCode, isAdmin, null);
        }
        #region private functions
        private async Task<FirmwareList> CallEnumFirmwares(string loginToken, string productID, string verCode, string releaseNote, int? vendorUpdateInfo)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(FIRMWARE_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            if (productID != null) request.AddQueryParameter(PRODUCT_ID_PARAM, productID);
            if (verCode != null) request.AddQueryParameter(VERCODE_PARAM, verCode);
            // A null releaseNote is sent as "all", so the releaseNote key is present on every
            // enumeration request.
            if (releaseNote != null)
            {
                request.AddQueryParameter(RELEASENOTE_PARAM, releaseNote);
            }
            else
            {
                request.AddQueryParameter(RELEASENOTE_PARAM, "all");
            }

            if (vendorUpdateInfo != null) request.AddQueryParameter(VENDOR_UPDATE_INFO, vendorUpdateInfo.ToString());

            // The body is deserialized into FirmwareResult, and the response passes through
            // ThrowIfError before Data is dereferenced.
            var response = await client.ExecuteTaskAsync<FirmwareResult>(request);
            ThrowIfError(response, nameof(CallEnumFirmwares));
            return response.Data.Firmwares;
        }

        private async Task<FirmwareListWithRequestedFirmware> CallEnumFirmwares(string loginToken, string productID, string verCode, string releaseNote, string requestVerCode, string isAdmin, int? vendorUpdateInfo)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(FIRMWARE_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            if (productID != null) request.AddQueryParameter(PRODUCT_ID_PARAM, productID);
            if (verCode != null) request.AddQueryParameter(VERCODE_PARAM, verCode);
            if (releaseNote != null)
            {
                request.AddQueryParameter(RELEASENOTE_PARAM, releaseNote);
            }
            else
            {
                request.AddQueryParameter(RELEASENOTE_PARAM, "all");
            }
            // Only this variant adds these two optional filters, and both are forwarded as
            // strings.
            if (requestVerCode != null) request.AddQueryParameter(REQUESTVERCODE_PARAM, requestVerCode);
            if (isAdmin != null) request.AddQueryParameter(ISADMIN_PARAM, isAdmin);
            
            if (vendorUpdateInfo != null) request.AddQueryParameter(VENDOR_UPDATE_INFO, vendorUpdateInfo.ToString());

            var response = await client.ExecuteTaskAsync<FirmwareWithRequestedFirmwareResult>(request);
            ThrowIfError(response, nameof(CallEnumFirmwares));
            // Returns the wrapper's results member, where the other variant returns Firmwares.
            return response.Data.results;
        }
        #endregion

        public async Task<FirmwareData> GetFirmwareData(string loginToken, string id)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(FIRMWARE_DATA_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);
            // Asks for a binary body; the check below compares the returned content type with the
            // same constant.
            request.AddHeader("Accept", OCTET_STREAM);

            // Fills {id} in FIRMWARE_DATA_PATH with the caller's id.
            request.AddParameter("id", id, ParameterType.UrlSegment);

            // The non-generic execute does no deserialization, so the payload is read from
            // RawBytes.
            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(GetFirmwareData));

            // no octet stream returned
            if (response.ContentType != OCTET_STREAM)
            {
                return null;
            }

            // valid firmware data stream ?
            if (!String.IsNullOrEmpty(id) && response.RawBytes != null)
            {
                return new FirmwareData(id, response.RawBytes);
            }
            return null;
        }

    }
}

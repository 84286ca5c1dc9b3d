using Talrerio.SuperXFi.CloudSDK.CloudServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Talrerio.SuperXFi.CloudSDK.Client
{
    /// <summary>
    /// Facade over the cloud service managers; every call forwards a login token and most add no
    /// logic, so behaviour of requests, errors and nulls comes from the manager classes.
    /// </summary>
    public class SuperXFiCloud : ISuperXFiCloud
    {

        private IUserAccountManagement UserAccountManagement;
        private IHeadProfileClusterManagement HeadProfileManagement;
        private IHeadphoneManagement HeadphoneManagement;
        private IAppDataManagement AppDataManagement;
        private IFirmwareManagement FirmwareManagement;
        private IProductJson ProductJson;
        private IAppDebugLog AppDebugLog;

        /// <summary>
        /// All managers are built from the same app access token and debug settings; there is no
        /// way to swap one out after construction.
        /// </summary>
        public SuperXFiCloud(string appAccessToken, bool debug = false, int debugLogLevel = 0)
        {
            UserAccountManagement = new UserAccountManagement(appAccessToken, debug, debugLogLevel);
            HeadphoneManagement = new HeadphoneManagement(appAccessToken, debug, debugLogLevel);
            HeadProfileManagement = new HeadProfileClusterManagement(appAccessToken, debug, debugLogLevel);
            AppDataManagement = new AppDataManagement(appAccessToken, debug, debugLogLevel);
            FirmwareManagement = new FirmwareManagement(appAccessToken, debug, debugLogLevel);
            ProductJson = new ProductJson(appAccessToken, debug, debugLogLevel);
            AppDebugLog = new AppDebugLog(appAccessToken, debug, debugLogLevel);
        }

        public async Task AddUserProduct(string loginToken, ProductInfo[] productInfo)
        {
            await UserAccountManagement.AddUserProduct(loginToken, productInfo);
        }

        public async Task ChangePassword(string loginToken, string password, string newPassword)
        {
            await UserAccountManagement.ChangePassword(loginToken, password, newPassword);
        }

        public async Task DeleteUser(string loginToken)
        {
            await UserAccountManagement.DeleteUserData(loginToken);
        }

        /// <summary>
        /// Reports an update whenever the first listed firmware's version code differs from the
        /// given version, so an older version listed first also counts as an update.
        /// </summary>
        public async Task<bool> HasFirmwareUpdate(string loginToken, string productId, string firmwareVersion, string releaseNote)
        {
            // The message string is passed as the parameter name, which is how
            // ArgumentNullException will report it.
            if (productId == null)
            {
                throw new ArgumentNullException("Paramter productId may not be null");
            }

            if (firmwareVersion == null)
            {
                throw new ArgumentNullException("Paramter firmwareVersion may not be null");
            }

            List<Firmware> firmwares = await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNote);
            Firmware firmware = firmwares.FirstOrDefault();
            // An empty list means no update; the comparison is ordinal text, so "1.0" and "1.00"
            // count as different.
            return (firmware == null) ? false : !firmware.VerCode.ToString().Equals(firmwareVersion);
        }

        /// <summary>
        /// The regular firmware list is checked first; the requested firmware list is only
        /// consulted when the regular list is null or empty.
        /// </summary>
        public async Task<bool> HasFirmwareUpdate(string loginToken, string productId, string firmwareVersion, string releaseNote, string requestVerCode, string isAdmin)
        {
            if (productId == null)
            {
                throw new ArgumentNullException("Paramter productId may not be null");
            }

            if (firmwareVersion == null)
            {
                throw new ArgumentNullException("Paramter firmwareVersion may not be null");
            }

            FirmwareListWithRequestedFirmware firmwareListWithRequestedFirmware = await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNote, requestVerCode, isAdmin);

            if (firmwareListWithRequestedFirmware.Firmwares != null)
            {
                Firmware firmware = firmwareListWithRequestedFirmware.Firmwares.FirstOrDefault();
                if (firmware != null)
                {
                    return !firmware.VerCode.ToString().Equals(firmwareVersion);
                }
            }

            if (firmwareListWithRequestedFirmware.RequestFirmwares != null)
            {
                Firmware firmware = firmwareListWithRequestedFirmware.RequestFirmwares.FirstOrDefault();
                if (firmware != null)
                {
                    return !firmware.VerCode.ToString().Equals(firmwareVersion);
                }
            }

            return false;
        }

        public async Task<List<Firmware>> EnumFirmwareUpdates(string loginToken, string productId, string firmwareVersion, string releaseNotes)
        {
            return await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNotes);
        }

        public async Task<FirmwareListWithRequestedFirmware> EnumFirmwareUpdates(string loginToken, string productId, string firmwareVersion, string releaseNotes, string requestVerCode, string isAdmin)
        {
            return await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNotes, requestVerCode, isAdmin);
        }

        /// <summary>
        /// Downloads only the first listed firmware; returns null when none is listed.
        /// </summary>
        public async Task<FirmwareData> GetFirmwareData(string loginToken, string productId, string firmwareVersion, string releaseNotes)
        {
            var firmwares = await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNotes);
            if (firmwares != null && firmwares.Count > 0)
            {
                return await FirmwareManagement.GetFirmwareData(loginToken, firmwares.FirstOrDefault().Id);
            }

            return null;
        }

        /// <summary>
        /// Prefers the first regular firmware and falls back to the first requested firmware,
        /// returning null when the response is null or both are empty.
        /// </summary>
        public async Task<FirmwareData> GetFirmwareData(string loginToken, string productId, string firmwareVersion, string releaseNotes, string requestVerCode, string isAdmin)
        {
            var firmwareListWithRequestedFirmware = await FirmwareManagement.EnumFirmwares(loginToken, productId, firmwareVersion, releaseNotes, requestVerCode, isAdmin);
            if (firmwareListWithRequestedFirmware != null && firmwareListWithRequestedFirmware.Firmwares != null && firmwareListWithRequestedFirmware.Firmwares.Count > 0)
            {
                return await FirmwareManagement.GetFirmwareData(loginToken, firmwareListWithRequestedFirmware.Firmwares.FirstOrDefault().Id);
            }
            if (firmwareListWithRequestedFirmware != null && firmwareListWithRequestedFirmware.RequestFirmwares != null && firmwareListWithRequestedFirmware.RequestFirmwares.Count > 0)
            {
                return await FirmwareManagement.GetFirmwareData(loginToken, firmwareListWithRequestedFirmware.RequestFirmwares.FirstOrDefault().Id);
            }

            return null;
        }

        public async Task<FirmwareData> GetFirmwareData(string loginToken, string firmwareId)
        {
            return await FirmwareManagement.GetFirmwareData(loginToken, firmwareId);
        }

        [Obsolete("Use GetHeadphoneDataByHpid() instead. Pass in hpid instead of id.")]
        public async Task<HeadphoneData> GetHeadphoneData(string loginToken, string productAuthId, string id, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx)
        {
            HeadphoneData headphone = null;

            headphone = await this.HeadphoneManagement.GetHeadphoneData(loginToken, productAuthId, id, samplingRate, eqGainType);
            // HCP2 and higher (HCP2, HCP3) get the content key inserted into the data; the lower
            // types get a file header prepended instead.
            if (eqGainType >= EQGainType.HCP2)
            {
                string encryptionContentKey = headphone.EncryptionKey;
                headphone.Data = Utility.InsertEncryptionContentKey(encryptionContentKey, headphone.Data.Length, headphone.Data);
            }
            else
            {
                headphone.Data = Utility.AppendHPFileHeader(headphone.HPID, headphone.EncryptionKey, headphone.Data.Length, headphone.Data);
            }

            return headphone;
        }

        [Obsolete("Use GetHeadphoneDataByHpid(string, string, string, uint, SamplingRate) instead")]
        public async Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx)
        {
            HeadphoneData headphone = null;

            headphone = await HeadphoneManagement.GetHeadphoneDataByHpid(loginToken, productAuthId, hpid, samplingRate, eqGainType);
            // HCP3 data is patched in place and its file id read back from the patched bytes, so
            // FixHCP3 must run before FindHCP3FileId.
            if (EQGainType.HCP3 == eqGainType)
            {
                HCP3Fixer.FixHCP3(headphone.EncryptionKey, headphone.Data);
                headphone.FileId = HCP3Fixer.FindHCP3FileId(headphone.Data);
            }
            else if (EQGainType.HCP2 == eqGainType)
            {
                string encryptionContentKey = headphone.EncryptionKey;
                headphone.Data = Utility.InsertEncryptionContentKey(encryptionContentKey, headphone.Data.Length, headphone.Data);
            }
            else
            {
                headphone.Data = Utility.AppendHPFileHeader(headphone.HPID, headphone.EncryptionKey, headphone.Data.Length, headphone.Data);
            }

            return headphone;
        }

        /// <summary>
        /// Tries each compensation type enabled in the mask, from the highest enum value down, and
        /// returns the first one the service has. With mask 0x1C (HCP3|HCP2|HCP1) it asks for HCP3
        /// first, then HCP2, then HCP1.
        /// </summary>
        public async Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, uint supportedHPCompMask, SamplingRate samplingRate = SamplingRate.SamplingRate48k)
        {
            HeadphoneData headphone = null;
            EQGainType[] eqGainTypes = Enum.GetValues(typeof(EQGainType)).Cast<EQGainType>().ToArray();
            // Ordering by numeric value rather than declaration order matters because the enum
            // members are declared out of order.
            var eqGainTypesSort = eqGainTypes.OrderByDescending(e => (uint)e);
            foreach (EQGainType eqGainType in eqGainTypesSort)
            {
                if ((supportedHPCompMask & (uint)eqGainType) > 0)
                {
                    try
                    {
                        headphone = await HeadphoneManagement.GetHeadphoneDataByHpid(loginToken, productAuthId, hpid, samplingRate, eqGainType);
                        // A null result falls through to the next lower type, the same as a 404.
                        if (headphone != null)
                        {
                            if (EQGainType.HCP3 == eqGainType)
                            {
                                HCP3Fixer.FixHCP3(headphone.EncryptionKey, headphone.Data);
                                headphone.FileId = HCP3Fixer.FindHCP3FileId(headphone.Data);
                            }
                            else if (EQGainType.HCP2 == eqGainType)
                            {
                                string encryptionContentKey = headphone.EncryptionKey;
                                headphone.Data = Utility.InsertEncryptionContentKey(encryptionContentKey, headphone.Data.Length, headphone.Data);
                            }
                            else
                            {
                                headphone.Data = Utility.AppendHPFileHeader(headphone.HPID, headphone.EncryptionKey, headphone.Data.Length, headphone.Data);
                            }
                            return headphone;
                        }
                    }
                    catch (CloudSDKRequestException ex)
                    {
                        // Only NotFound means "this type is not available, try the next"; any
                        // other status aborts the search.
                        if (ex.StatusCode != HttpStatusCode.NotFound)
                        {
                            throw ex;
                        }
                    }
                }
            }

            // Null when no type in the mask is available, including when the mask is zero.
            return headphone;
        }


        /// <summary>
        /// The master room-response file lists the sub room-responses; it has to be written to disk
        /// because EnumMRRID reads from a path.
        /// </summary>
        public async Task<List<RRData>> GetPersonalRRDataByID(string loginToken, string productAuthId, string masterHeadProfileId, SamplingRate samplingRate = SamplingRate.SamplingRate48k, Channel[] channels = null, string[] modeChannels = null, int? metadataVersion = null)
        {
            RRData data = await HeadProfileManagement.GetRoomResponseData(loginToken, masterHeadProfileId, productAuthId, null);
            if (data != null)
            {
                List<RRData> rrDatas = new List<RRData>();
                // GetTempFileName creates the file, and the finally block removes it on every
                // path, including exceptions.
                string tempFilePath = System.IO.Path.GetTempFileName();
                try
                {
                    System.IO.File.WriteAllBytes(tempFilePath, data.Data);

                    List<RRIDInfoResult> rrIdInfoResults = Utility.EnumMRRID(tempFilePath);
                    foreach (RRIDInfoResult rrIdInfo in rrIdInfoResults)
                    {
                        // Entries without an id or at another sample rate are skipped.
                        if (!string.IsNullOrEmpty(rrIdInfo.RRId) && rrIdInfo.sampleRate == Types.ConvertSamplingRateToInt(samplingRate))
                        {
                            var channelTypes = channels?.Select(e => Types.ConvertChannels(e)).ToArray();

                            // With no channel filters every entry matches; otherwise an entry
                            // matches either list. A mode channel name is also compared against
                            // the plain channel format.
                            if ((channels == null && modeChannels == null)
                                || (channels != null && channelTypes.Contains(rrIdInfo.channelFormat))
                                || (modeChannels != null && (modeChannels.Contains(rrIdInfo.modeChannelFormat) || modeChannels.Contains(rrIdInfo.channelFormat))))
                            {
                                RRData rrdata = await HeadProfileManagement.GetRoomResponseData(loginToken, rrIdInfo.RRId, productAuthId, masterHeadProfileId);
                                if (rrdata != null)
                                {
                                    // The header needs the channel and mode formats from the
                                    // master listing, which the sub room-response download alone
                                    // does not carry.
                                    rrdata.Data = Utility.AppendFileHeader(rrdata.MasterRRID, rrdata.RRID, rrdata.EncryptionKey, rrIdInfo.channelFormat, rrIdInfo.modeChannelFormat, rrdata.Data.Length, rrdata.Data, metadataVersion);

                                    rrdata.SampleRate = rrIdInfo.sampleRate;
                                    rrdata.ChannelFormat = rrIdInfo.channelFormat;
                                    rrdata.ModeChannelFormat = rrIdInfo.modeChannelFormat;
                                    rrDatas.Add(rrdata);
                                }
                            }
                        }
                    }

                    // An empty list means the master data existed but nothing matched; null means
                    // no master data.
                    return rrDatas;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (System.IO.File.Exists(tempFilePath))
                    {
                        System.IO.File.Delete(tempFilePath);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the user has no head profile cluster selected.
        /// </summary>
        public async Task<List<RRData>> GetPersonalRRData(string loginToken, string productAuthId, SamplingRate samplingRate = SamplingRate.SamplingRate48k, Channel[] channels = null, string[] modeChannels = null, int? metadataVersion = null)
        {
            var userData = await UserAccountManagement.GetUserData(loginToken);
            if (userData != null)
            {
                if (userData?.HeadProfileCluster != null)
                {
                    var masterRRID = userData.HeadProfileCluster.Id;
                    return await GetPersonalRRDataByID(loginToken, productAuthId, masterRRID, samplingRate, channels, modeChannels, metadataVersion);
                }
            }

            return null;
        }

        public async Task<string> GetGlobalMedianID(string loginToken, string productAuthId, bool bDemo)
        {
            return await HeadProfileManagement.GetGlobalMedianID(loginToken, productAuthId, bDemo);
        }

        public async Task<List<Headphone>> GetSupportedHeadphones(string loginToken, Dictionary<string, SortingOrder> sortby = null)
        {
            return await HeadphoneManagement.EnumHeadphones(loginToken, sortby);
        }

        public async Task<long> GetHeadphoneListUpdateStatus(string loginToken)
        {
            return await HeadphoneManagement.GetHeadphoneUpdateStatus(loginToken);
        }

        public async Task<LicenseStruct> GetLicenses(string sLoginToken, string sAppID, string sMaker, string sModel, bool bStatusOnly)
        {
            return await UserAccountManagement.GetLicense(sLoginToken, sAppID, sMaker, sModel, bStatusOnly);
        }

        /// <summary>
        /// Licence lookup without a login token; a null token is passed on.
        /// </summary>
        public async Task<LicenseStruct> GetLicenses(string sAppID, string sMaker, string sModel, bool bStatusOnly)
        {
            return await UserAccountManagement.GetLicense(null, sAppID, sMaker, sModel, bStatusOnly);
        }

        [Obsolete("Use Login(string,string=null,string=null) instead.")]
        public async Task<string> Login(string email, string password)
        {
            return await UserAccountManagement.Login(email, password);
        }

        public async Task<string> Login(string password, string email = null, string phone = null)
        {
            return await UserAccountManagement.Login(password, email, phone);
        }

        public async Task<string> LoginSocial(string email, Access access, string oauthToken)
        {
            return await UserAccountManagement.LoginSocial(email, access, oauthToken);
        }

        public async Task<CancellationTokenSource> LoginQRCode(CloudServices.OnQRCodeReceivedHandler receivedQRCodeCallback, OnQRCodeLoginCompleted<string> completedCallback)
        {
            // The prefix, event name and header name must match what the QR login service expects
            // for login results.
            return await UserAccountManagement.AuthenticateQRCodeForResult<string>("LGN ", "qrLogin", "x-auth", receivedQRCodeCallback, completedCallback);
        }

        public async Task LogOut(string loginToken)
        {
            await UserAccountManagement.LogOut(loginToken);
        }

        public async Task<string> GetSupportDevicesAsEncryptedData(string sLoginToken)
        {
            return await AppDataManagement.GetSupportedDevicesAsEncryptedData(sLoginToken);
        }

        public async Task<long> GetSupportedDeviceUpdateTime(string sLoginToken)
        {
            return await AppDataManagement.GetSupportedDeviceUpdateTime(sLoginToken);
        }

        /// <summary>
        /// Email registration; phone and passcode are sent as null. The phone overload below
        /// mirrors it with email null.
        /// </summary>
        public async Task<string> RegisterUser(string email, string password, string firstName, string lastName, string country, bool consentPromo, string prodName = null, string prodCode = null, string productId = null, Access? access = null, string oauthToken = null, bool noVerifyEmail = false)
        {
            return await UserAccountManagement.RegisterUser(email, null, null, password, firstName, lastName, country, consentPromo, prodName, prodCode, productId, access, oauthToken, noVerifyEmail);
        }

        public async Task<string> RegisterUser(string phone, string passcode, string password, string firstName, string lastName, string country, bool consentPromo, string prodName = null, string prodCode = null, string productId = null, Access? access = null, string oauthToken = null, bool noVerifyEmail = false)
        {
            return await UserAccountManagement.RegisterUser(null, phone, passcode, password, firstName, lastName, country, consentPromo, prodName, prodCode, productId, access, oauthToken, noVerifyEmail);
        }

        public async Task RequestEmailVerification(string email)
        {
            await UserAccountManagement.RequestEmailVerification(email);
        }

        public async Task ResetPassword(string email = null, string phone = null)
        {
            await UserAccountManagement.ResetPassword(email, phone);
        }

        public async Task<UserData> GetUserData(string loginToken)
        {
            return await UserAccountManagement.GetUserData(loginToken);
        }

        public async Task<bool> ValidateToken(string loginToken)
        {
            return await UserAccountManagement.ValidateToken(loginToken);
        }

        public async Task<string> GetMasterRRID(string loginToken)
        {
            var headProfileInfo = await UserAccountManagement.GetHeadProfileClusterInfo(loginToken);
            return headProfileInfo?.Id;
        }

        public async Task<List<PersonalHeadProfileCluster>> GetPersonalHeadProfileMeasurments(string loginToken, long? mrrVer = null)
        {
            return await UserAccountManagement.GetPersonalHeadProfileClusterInfo(loginToken, mrrVer);
        }

        public async Task SelectRecentHeadProfile(string loginToken, HeadProfileClusterInfoDetails headProfile)
        {
            await UserAccountManagement.SetUserHeadProfileClusterId(loginToken, headProfile.Id, headProfile.Date, null);
        }

        public async Task SelectRecentHeadProfile(string loginToken, HeadProfileCluster headProfile)
        {
            await UserAccountManagement.SetUserHeadProfileClusterId(loginToken, headProfile.Id, headProfile.Date, headProfile.Recent);
        }

        /// <summary>
        /// Switches to a cluster identified only by id by finding its date in the user's recent
        /// list or personal uploads, since the request needs both.
        /// </summary>
        public async Task SelectRecentHeadProfile(string loginToken, string masterRRID, long? mrrVer = null)
        {
            var userData = await GetUserData(loginToken);
            // Assumes the user already has a cluster; a null cluster would throw before any
            // request is made.
            var headProfileCluster = userData.HeadProfileCluster; 

            // no need to make changes if the user is already using this head profile cluster
            if (headProfileCluster.Id.Equals(masterRRID))
            {
                return;
            }

            // add all personal uploaded head profile clusters to the users list of recent head profile cluster
            var recentHeadProfiles = headProfileCluster.Recent;
            var personalHeadProfiles = await GetPersonalHeadProfileMeasurments(loginToken, mrrVer);
            // This changes the Recent list held by userData in memory, not the stored user data.
            recentHeadProfiles.AddRange(personalHeadProfiles.Select(pm => new HeadProfileClusterInfoDetails { Id = pm.Id, Date = pm.CreatedAt, Desc = pm.Desc }));

            // search for hpc in list to get datetime
            var recentHeadProfile = recentHeadProfiles?.FirstOrDefault(p => p.Id.Equals(masterRRID));
            if (recentHeadProfile == null)
            {
                throw new System.ArgumentException("HeadProfileCluster with id " + masterRRID + " was not found in users list of recent head profiles");
            }

            // make request
            var newHeadProfileCluster = new HeadProfileCluster
            {
                Id = recentHeadProfile.Id,
                Date = recentHeadProfile.Date,
            };
            await SelectRecentHeadProfile(loginToken, newHeadProfileCluster);
            return;
        }

        public async Task DeleteSharedUserData(string loginToken, string key)
        {
            await AppDataManagement.DeleteSharedUserData(loginToken, key);
        }

        public async Task<SharedUserDataStatus> GetSharedUserDataStatus(string loginToken)
        {
            return await AppDataManagement.GetSharedUserDataStatus(loginToken);
        }

        public async Task<SharedUserData> GetSharedUserData(string loginToken, string key, string updatedAt = null)
        {
            return await AppDataManagement.GetSharedUserData(loginToken, key, updatedAt);
        }

        public async Task SetSharedUserData(string loginToken, string key, string value)
        {
            await AppDataManagement.SetSharedUserData(loginToken, key, value);
        }

        public async Task<Dictionary<string, HeadProfileInfo>> GetHeadProfileClustersUpdateInfo(string loginToken, params string[] ids)
        {
            return await HeadProfileManagement.GetHeadProfileClustersUpdateInfo(loginToken, ids);
        }

        public async Task<bool> IsUserExists(string email = null, string phone = null)
        {
            return await UserAccountManagement.IsUserExists(email, phone);
        }

        public async Task<LicenseStruct> GetLicense(string sLoginToken, string sAppID, string sMaker, string sModel, bool bStatusOnly)
        {
            return await UserAccountManagement.GetLicense(sLoginToken, sAppID, sMaker, sModel, bStatusOnly);
        }

        public async Task<CampaignsList> GetCampaigns(string sLoginToken, string sCountry, string sPlatform, string sPlatformVerCode, string sProductId)
        {
            return await UserAccountManagement.GetCampaigns(sLoginToken, sCountry, sPlatform, sPlatformVerCode, sProductId);
        }

        public async Task<ActivateVoucherInfo> ActivateVoucher(string sLoginToken, string sCode)
        {
            return await UserAccountManagement.ActivateVoucher(sLoginToken, sCode);
        }

        public async Task<string> CreateUserDeviceAuthorizationToken(string sLoginToken)
        {
            return await UserAccountManagement.CreateUserDeviceAuthorizationToken(sLoginToken);
        }

        public async Task<PackagesList> GetPackages(string sLoginToken, string sStoreId, string sVerCode, string sReleaseNote)
        {
            return await UserAccountManagement.GetPackages(sLoginToken, sStoreId, sVerCode, sReleaseNote);
        }

        public async Task<PackageDownloadUrlInfo> GetPackageDownloadUrl(string sLoginToken, string sPackageId)
        {
            return await UserAccountManagement.GetPackageDownloadUrl(sLoginToken, sPackageId);
        }

        public async Task<string> GetProductJson(string sLoginToken, string productAuthId, string type, string typeByLicense, string maker, string appId, string model, string name, string btName, string usbName, string bleName, string macAddr, string OS, string data)
        {
            return await ProductJson.GetProductJson(sLoginToken, productAuthId, type, typeByLicense, maker, appId, model, name, btName, usbName, bleName, macAddr, OS, data);
        }

        public async Task<AzureADAccessTokensList> GetAzureADAccessTokens(string sLoginToken)
        {
            return await UserAccountManagement.GetAzureADAccessTokens(sLoginToken);
        }

        public async Task<UserB2bKeys> SetUserB2BKeys(string sLoginToken, string sB2BKeyDurable, string sB2BKeySubscription)
        {
            return await UserAccountManagement.SetUserB2BKeys(sLoginToken, sB2BKeyDurable, sB2BKeySubscription);
        }

        public async Task<string> GetMSStorePurchases(string sLoginToken, string sFlag)
        {
            return await UserAccountManagement.GetMSStorePurchases(sLoginToken, sFlag);
        }

        public async Task<string> AddAppDebugLog(string sLoginToken, string logId, string logIdx, string app, string appVer, string device, string devOS, string devOSVer, string data, string info)
        {
            return await AppDebugLog.AddAppDebugLog(sLoginToken, logId, logIdx, app, appVer, device, devOS, devOSVer, data, info);
        }
    }
}

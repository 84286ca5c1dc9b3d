/*
 * Wraps the cloud gateway's user account, login, head-profile, licence and store endpoints as
 * async REST calls made with RestSharp, plus a QR code login carried over a websocket. Each method
 * builds a fresh RestClient on a base URL: the shared gateway URL for calls made without a user
 * session, or the URL that GetBaseUrlAsync returns for the login token. It adds the app id as
 * x-appid and, where a session exists, the token as x-auth, then hands the response to
 * ThrowIfError before reading any data. Login, social login and registration return the token from
 * the x-auth response header, and later calls take it as their loginToken. The QR flow caches its
 * websocket URL in a field, runs its receive loop apart from the caller, and reports results
 * through callbacks.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    /// <summary>
    /// Every public method here is independent and stateless apart from the two fields below, so
    /// the calls can be made in any order once a login token has been obtained.
    /// </summary>
    internal class UserAccountManagement : ManagementBase, IUserAccountManagement
    {
        /// <summary>
        /// Paths are relative to whichever base URL a method picks. Placeholders in braces are
        /// filled by RestSharp UrlSegment parameters, as GetPackageDownloadUrl does for {id} in
        /// DOWNLOADURL_PATH.
        /// </summary>
        private const string REGISTER_PATH = "/users";
        private const string LOGIN_PATH = "/users/login";
        private const string SOCIAL_LOGIN_PATH = "/users/tokenlogin";
        private const string LOGOUT_PATH = "/users/me/token";
        private const string PASSWORD_PATH = "/users/me/password";
        private const string PRODUCT_PATH = "/users/me/product";
        private const string VERIFYEMAIL_PATH = "/users/verifyEmail";
        private const string RESET_PASSWORD_PATH = "/users/password/reset";
        private const string USERDATA_PATH = "/users/me";
        private const string VALIDATE_TOKEN_PATH = "/users/validatetoken";
        private const string USER_EXIST_PATH = "/users/isexist";
        private const string HEADMAPPING_DATA_PATH = "/users/me/headmappings/{version}";
        private const string RR_DATA_PATH = "/users/me/roomresponses/{id}/{channel}/{type}";
        private const string HEADPROFILE_CLUSTER_INFO_PATH = "/users/me/headprofilecluster";
        private const string PERSONAL_HEADPROFILE_CLUSTER_INFO_PATH = "/users/me/personalheadprofilecluster";
        private const string LICENSE_PATH = "/licenses";
        private const string CAMPAIGN_PATH = "/store/campaigns";
        private const string ACTIVATE_VOUCHER_PATH = "/store/voucher/activate";
        private const string CREATE_USER_DEVICE_AUTHORIZATION_TOKEN_PATH = "/users/me/deviceclient/authorize";
        private const string PACKAGE_PATH = "/store/packages";
        private const string DOWNLOADURL_PATH = "/store/packages/downloadurl/{id}";
        private const string AZURE_AD_ACCESS_TOKEN_PATH = "/store/az/tokens";
        private const string USER_B2B_KEY_PATH = "/users/me/b2bkeys";
        private const string GET_MSSTORE_PURCHASES_PATH = "/store/user/purchases";
        /// <summary>
        /// Holds the thread most recently started by AuthenticateQRCodeForResult; each call
        /// replaces it with a new thread.
        /// </summary>
        Thread websocketThread;
        /// <summary>
        /// Cache for the QR login websocket address, filled on first use by
        /// GetQRCodeWebsocketUrlAsync and reused afterwards for the life of this instance.
        /// </summary>
        string websocketUrl;

        /// <summary>
        /// Arguments are handed unchanged to ManagementBase; this class stores nothing from them
        /// itself.
        /// </summary>
        public UserAccountManagement(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
        {
        }

        public async Task<LicenseStruct> GetLicense(string sLoginToken, string sAppID, string sMaker, string sModel, bool bStatusOnly)
        {
            // An empty or null login token selects the shared gateway URL, so a licence can be
            // queried before any user has logged in. Otherwise the per-user base URL is resolved
            // from the token.
            var baseGatewayUrl = string.IsNullOrEmpty(sLoginToken) ? BASE_GATEWAY_URL : await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            // No method is given, so this is a RestSharp GET, and the AddParameter values below
            // are sent as query string parameters.
            var request = new RestRequest(LICENSE_PATH);

            request.AddHeader("x-appid", AccessToken);
            request.AddParameter("maker", sMaker);
            request.AddParameter("appId", sAppID);

            // Model and statusOnly are optional filters. They are left out of the query entirely
            // rather than sent empty, and statusOnly is sent as the string "1" only when
            // requested.
            if (!string.IsNullOrEmpty(sModel))
            {
                request.AddParameter("model", sModel);
            }
            if (bStatusOnly)
            {
                request.AddParameter("statusOnly", "1");
            }

            var response = await client.ExecuteTaskAsync<LicenseResult>(request);
            ThrowIfError(response, nameof(GetLicense));

            // The licence sits two levels down in the deserialized body, under results and then
            // license. It is read only after ThrowIfError has seen the response.
            return response.Data.results.license;
        }

        public async Task AddUserProduct(string loginToken, ProductInfo[] productInfo)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(PRODUCT_PATH, Method.PUT);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // Each ProductInfo is reduced to an anonymous object holding only name, code and id,
            // so the JSON carries just these three lowercase fields. Select is lazy, and the
            // projection runs when the body is serialized. A null productInfo array fails at
            // ToList.
            var data = productInfo.ToList().Select(info => new
            {
                name = info.Name,
                code = info.Code,
                id = info.Id
            });

            // The product list is wrapped under a top-level data property, giving a body such as
            // {"data":[{"name":..,"code":..,"id":..}]}.
            request.AddJsonBody(new
            {
                data = data
            });

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(AddUserProduct));
        }

        public async Task ChangePassword(string loginToken, string password, string newPassword)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(PASSWORD_PATH, Method.PUT);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // The current password goes in as oldPassword next to the new one, so the server
            // checks the old value within the same request.
            request.AddJsonBody(new { oldPassword = password, newPassword = newPassword });

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(ChangePassword));
        }

        public async Task<HeadProfileCluster> GetHeadProfileClusterInfo(string loginToken)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(HEADPROFILE_CLUSTER_INFO_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            var response = await client.ExecuteTaskAsync<HeadProfileClustersResult>(request);
            ThrowIfError(response, nameof(GetHeadProfileClusterInfo));

            // Returns only the nested HeadProfileCluster from the result wrapper; the other parts
            // of ClusterInfo are dropped.
            return response.Data.ClusterInfo.HeadProfileCluster;
        }

        public async Task<List<PersonalHeadProfileCluster>> GetPersonalHeadProfileClusterInfo(string loginToken, long? mrrVer = null)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(PERSONAL_HEADPROFILE_CLUSTER_INFO_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // The optional version filter is sent both as the mrrVer query parameter and as a JSON
            // body field. When mrrVer is null, neither is added and all clusters come back.
            if (mrrVer != null)
            {
                request.AddQueryParameter("mrrVer", mrrVer.ToString());

                request.AddJsonBody(new { mrrVer = mrrVer });
            }

            var response = await client.ExecuteTaskAsync<PersonalHeadProfileClustersResult>(request);
            ThrowIfError(response, nameof(GetPersonalHeadProfileClusterInfo));

            foreach (var headProfileCluster in response.Data.ClusterInfo.HeadProfileClusters)
            {
                Console.WriteLine(headProfileCluster.mrrVer);
            }

            var headProfileClusters = response.Data.ClusterInfo.HeadProfileClusters;

            // Aggregate without a seed throws on an empty sequence, so an empty list skips the
            // reduction and is returned as it came.
            if (headProfileClusters.Count > 0)
            {
                // Sorts by mrrVer, highest first, then folds the entries into one list. An entry
                // is dropped when the list already holds one with the same non-null Desc and a
                // different mrrVer, so each Desc keeps only its newest version. For example,
                // (A,3), (B,2), (A,1) becomes [(A,3), (B,2)], because (A,1) meets (A,3). Two A
                // entries that both have mrrVer 3 are both kept, and entries whose Desc is null
                // are never dropped.
                var PersonalHeadProfileCluster = headProfileClusters
                    .OrderByDescending(e => e.mrrVer)
                    .Select(e => new List<PersonalHeadProfileCluster> { e })
                    .Aggregate((left, right) =>
                    {
                        var exist = left.Any(e => e.Desc != null && e.Desc.Equals(right.First().Desc) && e.mrrVer != right.First().mrrVer);
                        return exist ? left : left.Concat(right).ToList();
                    });

                return PersonalHeadProfileCluster;
            }

            return headProfileClusters;
        }

        public async Task<UserData> GetUserData(string loginToken)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(USERDATA_PATH);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // Adds store=1 as a query parameter on this GET, so the user data request carries the
            // store flag.
            request.AddParameter("store", "1");

            var response = await client.ExecuteTaskAsync<UserDataResult>(request);
            ThrowIfError(response, nameof(GetUserData));

            // The null-conditional returns null when the body did not deserialize, instead of
            // throwing here.
            return response.Data?.UserData;
        }

        public async Task<bool> ValidateToken(string loginToken)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(VALIDATE_TOKEN_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(ValidateToken));

            // There is no path that returns false. Whatever ThrowIfError does with a failed
            // response is the only outcome other than true.
            return true;
        }

        /// <summary>
        /// Sends DELETE to the same /users/me path that GetUserData reads, authenticated by the
        /// login token.
        /// </summary>
        public async Task DeleteUserData(string loginToken)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(USERDATA_PATH, Method.DELETE);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(DeleteUserData));
        }

        [Obsolete("Use Login(string,string=null,string=null) instead.")]
        public async Task<string> Login(string email, string password)
        {
#pragma warning disable CS0618
            // The argument order differs from the newer overload: password comes first there, and
            // email is passed by name so that it cannot be bound as the password.
            return await Login(password, email: email, phone: null);
#pragma warning restore CS0618
        }

        /// <summary>
        /// Login always uses the shared gateway URL, because no login token exists yet to resolve a
        /// per-user base URL.
        /// </summary>
        public async Task<string> Login(string password, string email = null, string phone = null)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(LOGIN_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);

            // Email takes precedence: when both email and phone are given, only email is sent with
            // the password. When both are null or empty, the request is never sent.
            if (!string.IsNullOrEmpty(email))
            {
                request.AddJsonBody(new { email, password });
            }
            else if (!string.IsNullOrEmpty(phone))
            {
                request.AddJsonBody(new { phone, password });
            }
            else
            {
                throw new ArgumentNullException("Either 'phone' or 'email' parameter must be non-null");
            }

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(Login));

            // The session token comes back in a response header rather than the body. Header names
            // are matched case-insensitively, as HTTP header names are.
            return response.Headers.FirstOrDefault(h =>
                h.Name.Equals("x-auth", StringComparison.OrdinalIgnoreCase))
                .Value as string;
        }

        public async Task<string> LoginSocial(string email, Access access, string oauthToken)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(SOCIAL_LOGIN_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);

            // Converts the Access value to the wire form with Types.ConvertAccess, and sends it
            // with the email and the third-party oauthToken in a single JSON body.
            request.AddJsonBody(new { email, access = Types.ConvertAccess(access), oauthToken });

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(LoginSocial));

            return response.Headers.FirstOrDefault(h =>
                 h.Name.Equals("x-auth", StringComparison.OrdinalIgnoreCase))
                 .Value as string;
        }

        /// <summary>
        /// Opens a websocket to the QR login service and returns at once with a
        /// CancellationTokenSource. Receiving runs on in the background and reports through the two
        /// callbacks. receivedQRCodeCallback gets each QR payload prefixed with Code4cc.
        /// completedCallback gets a QRLoginResult, plus a value of type T on success or default(T)
        /// otherwise. Cancelling the returned source cancels the pending receive.
        /// </summary>
        public async Task<CancellationTokenSource> AuthenticateQRCodeForResult<T>(string Code4cc, string qrResultKey, string authResultKey, OnQRCodeReceivedHandler receivedQRCodeCallback, OnQRCodeLoginCompleted<T> completedCallback)
        {
            // The URL is fetched from the gateway only on the first call, and the cached value is
            // reused afterwards.
            var wsUrl = await GetQRCodeWebsocketUrlAsync();
            var websocket = new ClientWebSocket();
            websocket.Options.SetRequestHeader("x-appid", AccessToken);

            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;

            // The connection is made and awaited before the thread starts. A failure to connect
            // therefore surfaces to the caller of this method, not through completedCallback.
            await websocket.ConnectAsync(new Uri(wsUrl), cancellationToken);

            // This one 1024-byte buffer is reused for every receive. The bytes of each receive are
            // collected until the message ends, so a text message longer than the buffer is
            // rebuilt from its fragments before it is decoded.
            var buffer = new ArraySegment<byte>(new byte[1024]);
            var messageBytes = new List<byte>();

            // ThreadStart returns void, so this lambda is async void. The new thread runs only
            // until the first awaited receive, and the loop then continues on whichever thread
            // completes each receive. Every exception type is caught inside, so none leaves the
            // lambda.
            websocketThread = new Thread(new ThreadStart(async () =>
            {
                try
                {
                    // The loop runs until the socket records a close status. A status of Empty is
                    // treated as still open, so the loop only ends when the server sends a real
                    // close code or when an exception is thrown.
                    while (!websocket.CloseStatus.HasValue || websocket.CloseStatus.Value == WebSocketCloseStatus.Empty)
                    {
                        var webSocketResult = await websocket.ReceiveAsync(buffer, cancellationToken);
                        // Only the Count bytes that this receive actually filled are appended.
                        // Older bytes left in the reused buffer are never read twice.
                        messageBytes.AddRange(buffer.Array.Skip(buffer.Offset).Take(webSocketResult.Count));
                        // The collected bytes are copied before the clear below, so a completed
                        // message can still be decoded after the accumulator is emptied for the
                        // next one.
                        var messageData = messageBytes.ToArray();
                        if (webSocketResult.EndOfMessage)
                        {
                            messageBytes.Clear();
                        }
                        if (webSocketResult.EndOfMessage && webSocketResult.MessageType == WebSocketMessageType.Text)
                        {
                            var jsonString = Encoding.UTF8.GetString(messageData);
                            var deserializer = new RestSharp.Serialization.Json.JsonDeserializer();
                            var response = new RestResponse { Content = jsonString };

                            // Each complete text message is first parsed as a flat map of string
                            // to string. This shape is enough to test which of the two expected
                            // keys the message carries.
                            var jsonDict = deserializer.Deserialize<Dictionary<string, string>>(response);

                            // A QR message calls back with Code4cc plus the value. For example,
                            // Code4cc "AB" and value "123" yield "AB123". The continue skips the
                            // auth check for that message.
                            if (jsonDict.ContainsKey(qrResultKey))
                            {
                                receivedQRCodeCallback?.Invoke(Code4cc + jsonDict[qrResultKey]);
                                continue;
                            }

                            if (jsonDict.ContainsKey(authResultKey))
                            {
                                // The same JSON is parsed a second time with T as the value type,
                                // so the auth result can be a typed object rather than a string.
                                // After the success callback, the loop keeps receiving until the
                                // socket closes or fails.
                                var jsonDict2 = deserializer.Deserialize<Dictionary<string, T>>(response);
                                completedCallback?.Invoke(QRLoginResult.Success, jsonDict2[authResultKey]);
                            }
                        }
                        else if (webSocketResult.EndOfMessage && webSocketResult.MessageType == WebSocketMessageType.Close)
                        {
                            // A close frame from the server reports ConnectionClosed with no
                            // payload. The loop condition then sees the close status and exits.
                            completedCallback?.Invoke(QRLoginResult.ConnectionClosed, default(T));
                        }
                    }
                }
                catch (WebSocketException)
                {
                    completedCallback?.Invoke(QRLoginResult.ConnectionError, default(T));
                }
                catch (OperationCanceledException)
                {
                    // Cancellation through the returned token source lands here and is reported as
                    // ConnectionCancelled. Any other failure, including a JSON parse error, is
                    // reported as ConnectionError.
                    completedCallback?.Invoke(QRLoginResult.ConnectionCancelled, default(T));
                }
                catch (Exception)
                {
                    completedCallback?.Invoke(QRLoginResult.ConnectionError, default(T));
                }
            }));

            websocketThread.Name = "WebsocketThread";
            websocketThread.Start();

            return cancellationTokenSource;
        }

        /// <summary>
        /// Sends DELETE on the current token resource, so the token passed in is the one the server
        /// ends.
        /// </summary>
        public async Task LogOut(string loginToken)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(LOGOUT_PATH, Method.DELETE);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(LogOut));
        }

        public async Task<string> RegisterUser(string email, string phone, string passcode,
            string password, string firstName, string lastName,
            string country, bool consentPromo, string prodName = null,
            string prodCode = null, string productId = null, Access? access = null,
            string oauthToken = null, bool noVerifyEmail = false)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(REGISTER_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);

            // An email registration needs only the email. A phone registration needs both phone
            // and passcode. When an email is present, phone and passcode are ignored.
            if (!string.IsNullOrEmpty(email))
            {
                request.AddJsonBody(new
                {
                    email,
                    password,
                    firstName,
                    lastName,
                    country,
                    consentPromo
                });
            }
            else if (!string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(passcode))
            {
                request.AddJsonBody(new
                {
                    phone,
                    passcode,
                    password,
                    firstName,
                    lastName,
                    country,
                    consentPromo
                });
            }
            else
            {
                throw new ArgumentNullException("Must either specify 'email' or both 'phone' and 'passcode' parameter.");
            }

            // The product, access and verification options go in the query string, not the JSON
            // body. Each is added only when it has a value.
            if (!string.IsNullOrEmpty(prodName))
            {
                request.AddQueryParameter("prodName", prodName);
            }
            if (!string.IsNullOrEmpty(prodCode))
            {
                request.AddQueryParameter("prodCode", prodCode);
            }
            if (!string.IsNullOrEmpty(productId))
            {
                request.AddQueryParameter("productId", productId);
            }
            // A third-party access type is only accepted together with its oauthToken. The
            // exception is thrown before the request is sent, so nothing reaches the server.
            if (access != null)
            {
                request.AddQueryParameter("access", Types.ConvertAccess(access.Value));
                if (!string.IsNullOrEmpty(oauthToken))
                {
                    request.AddQueryParameter("oauthToken", oauthToken);
                }
                else
                {
                    throw new ArgumentException("Parameter oauthToken required if login is done by 3rd-party authentication service");
                }
            }
            if (noVerifyEmail)
            {
                // This parameter is only sent when true, and bool.ToString renders it as "True".
                request.AddQueryParameter("noVerifyEmail", noVerifyEmail.ToString());
            }

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(RegisterUser));

            // Registration returns a session token in the x-auth header, in the same way as Login,
            // so the new user can call authenticated methods straight away.
            return response.Headers.FirstOrDefault(h =>
                h.Name.Equals("x-auth", StringComparison.OrdinalIgnoreCase))
                .Value as string;
        }

        public async Task RequestEmailVerification(string email)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(VERIFYEMAIL_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);

            // Runs without a session, using only the app id, so a user who cannot log in yet can
            // still ask for a new verification email.
            request.AddJsonBody(new { email });

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(RequestEmailVerification));
        }

        public async Task ResetPassword(string email = null, string phone = null)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(RESET_PASSWORD_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);

            // Same precedence as Login: email wins over phone, and both empty throws before the
            // request is built further.
            if (!string.IsNullOrEmpty(email))
            {
                request.AddJsonBody(new { email });
            }
            else if (!string.IsNullOrEmpty(phone))
            {
                request.AddJsonBody(new { phone });
            }
            else
            {
                throw new ArgumentNullException("Either 'phone' or 'email' parameter must be non-null");
            }

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(ResetPassword));
        }

        public async Task SetUserHeadProfileClusterId(string loginToken, string id, long date,
            List<HeadProfileClusterInfoDetails> recent = null)
        {
            var baseUrl = await GetBaseUrlAsync(loginToken);
            var client = new RestClient(baseUrl);
            var request = new RestRequest(HEADPROFILE_CLUSTER_INFO_PATH, Method.PUT);

            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // Sends the chosen cluster id, a caller-supplied date as a long, and an optional
            // recent history list in one PUT to the same path that GetHeadProfileClusterInfo
            // reads.
            request.AddJsonBody(new { id, date, recent });

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(SetUserHeadProfileClusterId));
        }

        /// <summary>
        /// Checks registration by email or phone without a session. Email is preferred when both
        /// are given, and the value is sent as a query parameter.
        /// </summary>
        public async Task<bool> IsUserExists(string email = null, string phone = null)
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            var request = new RestRequest(USER_EXIST_PATH, Method.GET);

            request.AddHeader("x-appid", AccessToken);

            if (!string.IsNullOrEmpty(email))
            {
                request.AddQueryParameter("email", email);
            }
            else if (!string.IsNullOrEmpty(phone))
            {
                request.AddQueryParameter("phone", phone);
            }
            else
            {
                throw new ArgumentNullException("Either 'email' or 'phone' parameter must be non-null");
            }

            var response = await client.ExecuteTaskAsync<UserExistsResult>(request);
            ThrowIfError(response, nameof(IsUserExists));

            // The boolean is read from the nested Info object of the result wrapper.
            return response.Data.Info.isExist;
        }

        private async Task<string> GetQRCodeWebsocketUrlAsync()
        {
            // A null or empty cached value triggers the remote lookup, so a failed lookup that
            // throws leaves the cache empty and the next call tries again.
            if (string.IsNullOrEmpty(websocketUrl))
            {
                websocketUrl = await CallGetQRCodeWebsocketUrlAsync();
            }
            return websocketUrl;
        }

        private async Task<string> CallGetQRCodeWebsocketUrlAsync()
        {
            var client = new RestClient(BASE_GATEWAY_URL);
            // RESOURCE_URL_PATH comes from the base class. The response maps resource names to
            // URLs, and only the qrlogin entry is used here.
            var request = new RestRequest(RESOURCE_URL_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);

            var response = await client.ExecuteTaskAsync<ResourceUrlResult>(request);
            ThrowIfError(response, nameof(CallGetQRCodeWebsocketUrlAsync));

            return response.Data.ResourceUrlInfo.Urls["qrlogin"];
        }

        public async Task<CampaignsList> GetCampaigns(string sLoginToken, string sCountry, string sPlatform,
            string sPlatformVerCode, string sProductId)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(CAMPAIGN_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            // Each filter is optional and is sent as a GET query parameter only when non-empty.
            // Leaving all of them empty requests campaigns with no filters.
            if (!string.IsNullOrEmpty(sCountry))
            {
                request.AddParameter("country", sCountry);
            }
            if (!string.IsNullOrEmpty(sPlatform))
            {
                request.AddParameter("platform", sPlatform);
            }
            if (!string.IsNullOrEmpty(sPlatformVerCode))
            {
                request.AddParameter("platformVerCode", sPlatformVerCode);
            }
            if (!string.IsNullOrEmpty(sProductId))
            {
                request.AddParameter("productId", sProductId);
            }

            var response = await client.ExecuteTaskAsync<CampaignsResult>(request);
            ThrowIfError(response, nameof(GetCampaigns));

            return response.Data?.Results;
        }

        public async Task<ActivateVoucherInfo> ActivateVoucher(string sLoginToken, string code)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(ACTIVATE_VOUCHER_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);
            // The voucher code is sent in the JSON body under the name id.
            request.AddJsonBody(new { id = code });

            var response = await client.ExecuteTaskAsync<ActivateVoucherResult>(request);
            ThrowIfError(response, nameof(ActivateVoucher));

            return response.Data?.Activation;
        }

        public async Task<string> CreateUserDeviceAuthorizationToken(string sLoginToken)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(CREATE_USER_DEVICE_AUTHORIZATION_TOKEN_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(CreateUserDeviceAuthorizationToken));

            // The device client token is returned in its own x-device-client-auth response header,
            // not in x-auth, and is matched case-insensitively.
            return response.Headers.FirstOrDefault(h =>
                h.Name.Equals("x-device-client-auth", StringComparison.OrdinalIgnoreCase))
                .Value as string;
        }

        public async Task<PackagesList> GetPackages(string sLoginToken, string sStoreId, string sVerCode, string sReleaseNote)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(PACKAGE_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            // As in GetCampaigns, storeId, verCode and releaseNote are optional query filters that
            // are omitted when empty.
            if (!string.IsNullOrEmpty(sStoreId))
            {
                request.AddParameter("storeId", sStoreId);
            }
            if (!string.IsNullOrEmpty(sVerCode))
            {
                request.AddParameter("verCode", sVerCode);
            }
            if (!string.IsNullOrEmpty(sReleaseNote))
            {
                request.AddParameter("releaseNote", sReleaseNote);
            }

            var response = await client.ExecuteTaskAsync<PackagesResult>(request);
            ThrowIfError(response, nameof(GetPackages));

            return response.Data?.Results;
        }

        public async Task<PackageDownloadUrlInfo> GetPackageDownloadUrl(string sLoginToken, string sPackageId)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(DOWNLOADURL_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            // The package id replaces the {id} segment in the path itself rather than going in the
            // query string, giving a path of the form /store/packages/downloadurl/<id>.
            request.AddParameter("id", sPackageId, ParameterType.UrlSegment);

            var response = await client.ExecuteTaskAsync<PackageDownloadUrlResult>(request);
            ThrowIfError(response, nameof(GetPackageDownloadUrl));

            return response.Data?.Results;
        }

        public async Task<AzureADAccessTokensList> GetAzureADAccessTokens(string sLoginToken)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            // The tokens are requested with a POST that carries no body. Only the two headers
            // identify the app and the user.
            var request = new RestRequest(AZURE_AD_ACCESS_TOKEN_PATH, Method.POST);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            var response = await client.ExecuteTaskAsync<AzureADAccessTokensResult>(request);
            ThrowIfError(response, nameof(GetAzureADAccessTokens));

            return response.Data?.Results;
        }

        public async Task<UserB2bKeys> SetUserB2BKeys(string sLoginToken, string durable, string subscription)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(USER_B2B_KEY_PATH, Method.PUT);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            // Only the keys that are non-null go into the body, so a null argument leaves that key
            // out rather than sending it as null. When both are null, no JSON body is attached and
            // the PUT is sent empty.
            if (durable != null && subscription != null)
            {
                request.AddJsonBody(new { durable = durable, subscription = subscription });
            }
            else if (durable != null && subscription == null)
            {
                request.AddJsonBody(new { durable = durable });
            }
            else if (durable == null && subscription != null)
            {
                request.AddJsonBody(new { subscription = subscription });
            }

            var response = await client.ExecuteTaskAsync<UserB2bKeysResult>(request);
            ThrowIfError(response, nameof(SetUserB2BKeys));

            return response.Data?.UserB2bKeys;
        }

        public async Task<string> GetMSStorePurchases(string sLoginToken, string sFlag)
        {
            var baseGatewayUrl = await GetBaseUrlAsync(sLoginToken);
            var client = new RestClient(baseGatewayUrl);
            var request = new RestRequest(GET_MSSTORE_PURCHASES_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", sLoginToken);

            // No result type is given, so the raw response body text is returned unparsed after
            // ThrowIfError.
            var response = await client.ExecuteTaskAsync(request);
            ThrowIfError(response, nameof(GetMSStorePurchases));

            return response.Content;
        }
    }
}

/*
 * Tests the generated analytics client against an in-process AnalyticsService, covering both the
 * synchronous and async form of each call. xUnit builds a new instance of the class for every
 * test, so each test gets its own server, and Dispose shuts it down afterwards. Api() points a
 * fresh client at that server's BaseUrl. Some tests also inspect the server's DeviceInstances,
 * Files and RequestCount to check what actually arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AnalyticsServer;
using com.talrerio.AnalyticsSDK.Api;
using com.talrerio.AnalyticsSDK.Client;
using com.talrerio.AnalyticsSDK.Model;
using Xunit;

namespace com.talrerio.AnalyticsSDK.Tests
{
    public class AnalyticsApiTests : IDisposable
    {
        private readonly AnalyticsService _server = new AnalyticsService();

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Builds a new client bound to this test's server; passing false leaves out the
        /// x-access-clientid key, which is how the 401 case below is produced.
        /// </summary>
        private AnalyticsApi Api(bool clientId = true)
        {
            var config = new Configuration { BasePath = _server.BaseUrl };
            if (clientId) config.ApiKey["x-access-clientid"] = "client-1";
            return new AnalyticsApi(config);
        }

        [Fact]
        public async Task AnalyticsPost_ReturnsTokenForUserAndSerial()
        {
            var param = new PostAnalyticsParam { HashUserId = "u1", SerialNumber = "SN9" };
            // The expected token is the Base64 of the UTF-8 text "u1:SN9", the user id and serial
            // joined by a colon.
            var expected = Convert.ToBase64String(Encoding.UTF8.GetBytes("u1:SN9"));
            Assert.Equal(expected, Api().AnalyticsPost(param).Token);
            Assert.Equal(expected, (await Api().AnalyticsPostAsync(param)).Token);
        }

        [Fact]
        public async Task DeviceInstanceIdPost_RegistersDeviceForUser()
        {
            var res = await Api().AnalyticsDeviceInstanceIdPostAsync(new PostAnalyticsDeviceInstanceIdParam { HashUserId = "u2", DeviceInstanceId = "dev-7" });
            Assert.Equal("dev-7", res.DeviceInstanceId);
            // Reading the server's map confirms the registration was stored under the user id, not
            // only echoed back in the response.
            Assert.Equal("dev-7", _server.DeviceInstances["u2"]);
            Assert.Equal("u2", Api().AnalyticsDeviceInstanceIdPost(new PostAnalyticsDeviceInstanceIdParam { HashUserId = "u2", DeviceInstanceId = "dev-8" }).HashUserId);
        }

        [Fact]
        public async Task HashSerialNumberGet_SendsSerialEscapedInPath()
        {
            string expected;
            // The serial contains a space and a slash, either of which would break the path unless
            // escaped; the expected value is the lowercase hex SHA-256 of the unescaped text, so
            // the server must receive the original string.
            using (var sha = SHA256.Create())
                expected = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("AB 1/2")).Select(b => b.ToString("x2")));
            Assert.Equal(expected, Api().AnalyticsHashSerialNumberSerialNumberGet("AB 1/2").HashSerialNumber);
            Assert.Equal(expected, (await Api().AnalyticsHashSerialNumberSerialNumberGetAsync("AB 1/2")).HashSerialNumber);
        }

        [Fact]
        public async Task HashUserIdFilenameGet_DownloadsFileBytes()
        {
            var bytes = new byte[] { 0, 1, 2, 255, 10, 13 };
            _server.Files["u3/fav.bin"] = bytes;
            // The cast assumes the returned stream is a MemoryStream and would throw otherwise;
            // the bytes include 0, 255 and CR/LF to show no text conversion happens.
            Assert.Equal(bytes, ((MemoryStream)Api().AnalyticsHashUserIdFilenameGet("u3", "fav.bin")).ToArray());
            Assert.Equal(bytes, ((MemoryStream)await Api().AnalyticsHashUserIdFilenameGetAsync("u3", "fav.bin")).ToArray());
        }

        [Fact]
        public async Task ValidateLogFilePost_UploadsAttachment()
        {
            var log = Encoding.UTF8.GetBytes("time|level|message\r\n1|INFO|started\r\n");
            // The expected formatter is the header line alone, without its CRLF ending or the data
            // row after it.
            Assert.Equal("time|level|message", Api().AnalyticsValidateLogFilePost(new MemoryStream(log)).LogFormatter);
            Assert.Equal("time|level|message", (await Api().AnalyticsValidateLogFilePostAsync(new MemoryStream(log))).LogFormatter);
        }

        [Fact]
        public async Task ErrorStatus_ThrowsApiExceptionFromFactory()
        {
            // Each failure maps to its status: a missing file gives 404, no client id gives 401,
            // and an empty upload gives 400.
            var e = Assert.Throws<ApiException>(() => Api().AnalyticsHashUserIdFilenameGet("u3", "missing.bin"));
            Assert.Equal(404, e.ErrorCode);
            e = await Assert.ThrowsAsync<ApiException>(() => Api(clientId: false).AnalyticsPostAsync(new PostAnalyticsParam { HashUserId = "u", SerialNumber = "s" }));
            Assert.Equal(401, e.ErrorCode);
            e = Assert.Throws<ApiException>(() => Api().AnalyticsValidateLogFilePost(new MemoryStream()));
            Assert.Equal(400, e.ErrorCode);

            var api = Api();
            // With no exception factory the error is not thrown, so the WithHttpInfo call returns
            // the 404 as a status code instead.
            api.ExceptionFactory = null;
            Assert.Equal(404, api.AnalyticsHashUserIdFilenameGetWithHttpInfo("u3", "missing.bin").StatusCode);
        }

        [Fact]
        public async Task MissingRequiredParameter_RefusedBeforeRequest()
        {
            Assert.Equal(400, Assert.Throws<ApiException>(() => Api().AnalyticsPost(null)).ErrorCode);
            Assert.Throws<ApiException>(() => Api().AnalyticsHashUserIdFilenameGet("u", null));
            await Assert.ThrowsAsync<ApiException>(() => Api().AnalyticsValidateLogFilePostAsync(null));
            // A zero request count proves each null argument was rejected on the client side and
            // never reached the server.
            Assert.Equal(0, _server.RequestCount);
        }

        [Fact]
        public void ParameterlessConstructor_UsesGlobalConfiguration()
        {
            // GlobalConfiguration.Instance is static, so it is saved here and restored in finally,
            // leaving later tests with the prior setting.
            var saved = GlobalConfiguration.Instance;
            try
            {
                var global = new GlobalConfiguration { BasePath = _server.BaseUrl };
                global.ApiKey["x-access-clientid"] = "global-client";
                GlobalConfiguration.Instance = global;
                Assert.Equal(_server.BaseUrl, new AnalyticsApi().GetBasePath());
                Assert.NotNull(new AnalyticsApi().AnalyticsHashSerialNumberSerialNumberGet("X").HashSerialNumber);
            }
            finally { GlobalConfiguration.Instance = saved; }
        }
    }
}

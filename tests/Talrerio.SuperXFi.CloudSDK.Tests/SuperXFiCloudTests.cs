/*
 * Runs the cloud SDK client against a local CloudServer. Each test instance starts the server and
 * disposes it, and it points CloudSettings.GatewayUrl at the server before building the
 * SuperXFiCloud client. Tests seed the server's lists and its Files map, then check sign-up,
 * login, products, how failed responses become CloudSDKRequestException, QR login, and firmware
 * and headphone data. FileFormatTests check the byte layouts built by HCP3Fixer, RRParser and
 * Utility with no server.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using SuperXFiCloudServer;
using Talrerio.SuperXFi.CloudSDK;
using Talrerio.SuperXFi.CloudSDK.Client;
using Talrerio.SuperXFi.CloudSDK.CloudServices;
using Xunit;

namespace Talrerio.SuperXFi.CloudSDK.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own server and starts with
    /// no users.
    /// </summary>
    public class SuperXFiCloudTests : IDisposable
    {
        readonly CloudServer server = new CloudServer("app-1");
        readonly SuperXFiCloud cloud;

        public SuperXFiCloudTests()
        {
            // GatewayUrl is static and must be set before the client is built, so that its
            // requests go to this server.
            CloudSettings.GatewayUrl = server.BaseUrl;
            cloud = new SuperXFiCloud("app-1");
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// Every call signs up the same email, so a second call within one test conflicts.
        /// </summary>
        Task<string> SignUp() => cloud.RegisterUser("a@b.c", "pw", "Ann", "Lee", "SG", true);

        [Fact]
        public async Task SignUpSignInAndAddProduct()
        {
            // Sign-up returns a non-empty token.
            Assert.False(string.IsNullOrEmpty(await SignUp()));
            var token = await cloud.Login("pw", email: "a@b.c");
            await cloud.AddUserProduct(token, new[] { new ProductInfo { Name = "Phones", Code = "HP1", Id = "p1" } });

            var user = await cloud.GetUserData(token);
            Assert.Equal("Ann", user.FirstName);
            Assert.Equal("p1", user.Products.Single().Id);
        }

        [Fact]
        public async Task FailedResponsesBecomeCloudSDKRequestException()
        {
            await SignUp();
            // A wrong password maps to 401, and a repeated sign-up maps to 409. Each code is
            // carried on the exception's StatusCode.
            var wrong = await Assert.ThrowsAsync<CloudSDKRequestException>(() => cloud.Login("bad", email: "a@b.c"));
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            var twice = await Assert.ThrowsAsync<CloudSDKRequestException>(SignUp);
            Assert.Equal(HttpStatusCode.Conflict, twice.StatusCode);
        }

        [Fact]
        public void NoContentIsASuccess()
        {
            // A 204 response with no body counts as success, so the test passes by not throwing.
            new ManagementBase("app-1", false, 0).ThrowIfError(new RestResponse { ResponseStatus = ResponseStatus.Completed, StatusCode = HttpStatusCode.NoContent });
        }

        [Fact]
        public async Task QRLoginTakesAnAuthResultLongerThanTheReceiveBuffer()
        {
            // The long token makes the message large, so the whole message, not only a first part,
            // has to reach the result callback.
            var token = new string('t', 2000);
            server.QrLoginMessages.Add(new JObject { ["x-auth"] = token }.ToString());
            var result = new TaskCompletionSource<string>();

            // TrySetResult lets the assert await the callback and does not throw if the callback
            // fires more than once.
            await cloud.LoginQRCode(qr => { }, (status, auth) => result.TrySetResult(status + " " + auth));

            Assert.Equal(QRLoginResult.Success + " " + token, await result.Task);
        }

        [Fact]
        public async Task FirmwareListAndDownload()
        {
            var token = await SignUp();
            // Two firmwares for p1 at verCode 3 and 5.
            server.Firmwares.Add(JObject.FromObject(new { id = "fw3", productId = "p1", verCode = 3 }));
            server.Firmwares.Add(JObject.FromObject(new { id = "fw5", productId = "p1", verCode = 5 }));
            server.Files["firmwares/fw5"] = new Blob { Data = new byte[] { 5, 5 } };

            // Version 3 has an update and version 5 does not. The download picks the highest
            // verCode, fw5, whose blob is at firmwares/fw5.
            Assert.True(await cloud.HasFirmwareUpdate(token, "p1", "3", null));
            Assert.False(await cloud.HasFirmwareUpdate(token, "p1", "5", null));
            var fw = await cloud.GetFirmwareData(token, "p1", "3", null);
            Assert.Equal("fw5", fw.FWID);
            Assert.Equal(new byte[] { 5, 5 }, fw.Data);
        }

        [Fact]
        public async Task HeadphoneDataTakesBestTypeInMask()
        {
            var token = await SignUp();
            // The HCP3 blob: 12 bytes holding the HCP3 and INFO tags, 36 zero bytes, a
            // 32-character file id of F, then 8 zero bytes.
            var hcp3 = Encoding.ASCII.GetBytes("xxHCP3yyINFO").Concat(new byte[36]).Concat(Encoding.ASCII.GetBytes(new string('F', 32))).Concat(new byte[8]).ToArray();
            server.Files["headphones/hpid/h1/hcp3/48k"] = new Blob { Data = hcp3, Key = "0a0b" };
            server.Files["headphones/hpid/h2/eqGainEx/48k"] = new Blob { Data = new byte[] { 9 }, Key = "0c" };
            const uint mask = (uint)(EQGainType.HCP3 | EQGainType.EQGainEx);

            // h1 has HCP3 data, which is tried first. Its FileId is read from the blob, and key
            // bytes 0a 0b land at offset 80 (8 + 72).
            var h1 = await cloud.GetHeadphoneDataByHpid(token, "auth", "h1", mask);
            Assert.Equal(new string('F', 32), h1.FileId);
            Assert.Equal(new byte[] { 0x0a, 0x0b }, h1.Data.Skip(8 + 72).Take(2));

            // h2 has no HCP3 data, so the 404 falls through to EQGainEx, which gets the file header
            var h2 = await cloud.GetHeadphoneDataByHpid(token, "auth", "h2", mask);
            // The 1-byte EQGainEx payload gets a 116-byte header that starts with RURI, has the
            // key byte at offset 44 and the payload last.
            Assert.Equal(116 + 1, h2.Data.Length);
            Assert.Equal("RURI", Encoding.ASCII.GetString(h2.Data, 0, 4));
            Assert.Equal(0x0c, h2.Data[44]);
            Assert.Equal(9, h2.Data.Last());
            // h3 has no file for any type in the mask, so the result is null rather than an
            // exception.
            Assert.Null(await cloud.GetHeadphoneDataByHpid(token, "auth", "h3", mask));
        }

        [Fact]
        public async Task SupportedHeadphonesAreSorted()
        {
            var token = await SignUp();
            server.Headphones.Add(JObject.FromObject(new { id = "1", name = "Alpha", hpId = "h1" }));
            server.Headphones.Add(JObject.FromObject(new { id = "2", name = "Beta", hpId = "h2" }));

            // Sorting by name descending puts Beta (h2) before Alpha (h1).
            var list = await cloud.GetSupportedHeadphones(token, new System.Collections.Generic.Dictionary<string, SortingOrder> { ["name"] = SortingOrder.Descending });
            Assert.Equal(new[] { "h2", "h1" }, list.Select(h => h.hpId));
        }

        [Fact]
        public async Task GlobalMedianIdAsksForTheDemoOneWhenToldTo()
        {
            var token = await SignUp();
            // Both clusters share index 0, and passing true picks the one marked demo.
            server.HeadProfileClusters.Add(JObject.FromObject(new { id = "median", index = "0" }));
            server.HeadProfileClusters.Add(JObject.FromObject(new { id = "demoMedian", index = "0", demo = "1" }));
            Assert.Equal("demoMedian", await cloud.GetGlobalMedianID(token, "auth", true));
        }
    }

    public class FileFormatTests
    {
        [Fact]
        public void HCP3FixerLeavesDataWithoutInfoTagAlone()
        {
            // The data has the HCP3 tag but no INFO tag, so it is left unchanged and no file id is
            // found.
            var data = Encoding.ASCII.GetBytes("HCP3....").Concat(new byte[100]).ToArray();
            var copy = (byte[])data.Clone();
            HCP3Fixer.FixHCP3("ffff", data);
            Assert.Equal(copy, data);
            Assert.Null(HCP3Fixer.FindHCP3FileId(data));
        }

        [Fact]
        public void RRParserFileHeader()
        {
            // A length of 2 takes only the first two payload bytes. The 124-byte header holds the
            // name at 8 for 32 bytes, the channel text at 40, key bytes at 52 and RREN at 116.
            var file = RRParser.AppendFileHeader("rr1", "a1b2", RRParser.ConvertChannels(Channel.Channel_RR7_1Ch), 2, new byte[] { 7, 8, 9 });
            Assert.Equal(124 + 2, file.Length);
            Assert.Equal("rr1", RRParser.ZeroTerminateByteString(file.Skip(8).Take(32).ToArray()));
            Assert.Equal("000007.1", Encoding.ASCII.GetString(file, 40, 8));
            Assert.Equal(new byte[] { 0xa1, 0xb2 }, file.Skip(52).Take(2));
            Assert.Equal("RREN", Encoding.ASCII.GetString(file, 116, 4));
            Assert.Equal(new byte[] { 7, 8 }, file.Skip(124));
            // PCG 7.1 has no conversion and throws.
            Assert.Throws<ArgumentException>(() => RRParser.ConvertChannels(Channel.Channel_PCG_7_1));
        }

        [Fact]
        public void Version3FileHeaderLengthReachesRREN()
        {
            var file = Utility.AppendFileHeader("mrr1", "rr1", "a1b2", "000007.1", "MSC007.1", 2, new byte[] { 7, 8 }, 3);
            // In the version 3 header, the int at offset 4 counts the bytes after the first 8 up
            // to RREN.
            Assert.Equal("RREN", Encoding.ASCII.GetString(file, 8 + BitConverter.ToInt32(file, 4), 4));
        }
    }
}

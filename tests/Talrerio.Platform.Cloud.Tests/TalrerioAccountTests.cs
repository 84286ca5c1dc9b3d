/*
 * Runs the account client against an in-process AccountServer. Each test points
 * Utility.ProductionServer and NetWorkConnectivity.Server at that server's BaseUrl. It then signs
 * up, signs in, edits the user and registers products through TalrerioAccount, and checks both the
 * returned results and what the server stored in its Mappings and Products. ValidityTests checks
 * the email, password and serial number rules on plain strings, with no server involved.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Storage;
using Talrerio.Platform.WebService;
using TalrerioAccountServer;
using Xunit;

namespace Talrerio.Platform.Cloud.Tests
{
    public class TalrerioAccountTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test and disposes it afterwards, so
        /// each test runs against a server of its own.
        /// </summary>
        readonly AccountServer server = new AccountServer();
        readonly IUserRegistrationInfo info;
        readonly ITalrerioAccount account;

        /// <summary>
        /// Being static, this runs once before the first test instance is built, ahead of any use
        /// of the settings.
        /// </summary>
        static TalrerioAccountTests()
        {
            // Under Mono the user settings file lives below XDG_DATA_HOME, shared by every run of
            // these tests; keep it in a temp folder of this run.
            string root = Path.Combine(Path.GetTempPath(), "CloudTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
        }

        public TalrerioAccountTests()
        {
            // Both the web service and the connectivity check must target the local server before
            // any call is made.
            Utility.ProductionServer = server.BaseUrl;
            NetWorkConnectivity.Server = server.BaseUrl;
            account = TalrerioAccount.Instance;
            info = UserManager.Instance.RegistrationInfo;
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// It always signs up the same email, so a second call within one test meets an address
        /// already taken.
        /// </summary>
        Task<bool> SignUp() => account.UserSignUp("Ann", "Lee", "ann@example.com", new DateTime(1990, 5, 1), new RegionInfo("SG"), "secret123", true, "app");

        [Fact]
        public async Task SignUpLogInGetAndUpdateUser()
        {
            Assert.True(await SignUp());
            Assert.Equal("Lee", account.User.LastName);
            // Sign-up alone signs the user in: its token is stored in the registration info.
            Assert.Equal(account.Token, info.GetAccessToken());
            Assert.True(info.GetSignedInState());
            // As the sign-in page does: the connectivity check first, then the sign-in.
            Assert.True(NetWorkConnectivity.IsNetWorkConnected() && await account.UserSignIn("ann@example.com", "secret123"));
            // Only the first name and country are given; the date-of-birth check below shows the
            // other fields are kept.
            Assert.True(await account.UpdateUserProfile(firstName: "Anna", country: new RegionInfo("DE")));
            Assert.True(await account.FetchUser());
            Assert.Equal("Anna", account.User.FirstName);
            Assert.Equal("DE", account.User.Country.TwoLetterISORegionName);
            Assert.Equal(new DateTime(1990, 5, 1), account.User.DateOfBirth);
            // wantsEmail not given: the current value is sent, not cleared.
            Assert.True(account.User.WantsEmail);
            Assert.True(account.User.HasPassword);
        }

        [Fact]
        public async Task WrongPasswordTakenEmailAndFailedPasswordChangeAreRefused()
        {
            Assert.True(await SignUp());
            // The same email again is refused.
            Assert.False(await SignUp());
            Assert.True(await account.CheckEmailExists("ann@example.com"));
            Assert.False(await account.UserSignIn("ann@example.com", "wrong1234"));
            // An unknown email is refused just like a wrong password.
            Assert.False(await account.UserSignIn("bob@example.com", "secret123"));

            Assert.True(await account.UserSignIn("ann@example.com", "secret123"));
            // A failed password change also signs the user out: the token becomes an empty string,
            // the signed-in state turns false, and FetchUser then fails.
            Assert.False(await account.ChangePassword("wrong1234", "other1234"));
            Assert.Equal("", account.Token);
            Assert.False(info.GetSignedInState());
            Assert.False(await account.FetchUser());
        }

        [Fact]
        public async Task RegisterAndListProducts()
        {
            // The mappings are seeded on the server before any lookup reads them.
            server.Mappings.Add(new JObject { ["productID"] = "P1", ["sku"] = "SKU1", ["modelNumber"] = "SB1234", ["productName"] = "Speaker" });
            server.Mappings.Add(new JObject { ["productID"] = "P2", ["sku"] = "SKU2", ["modelNumber"] = "GH5", ["productName"] = "Headset" });
            Assert.True(await SignUp());

            // "SB12" is part of only the Speaker's model number, so exactly one product matches;
            // an empty filter returns both mappings.
            IProduct product = Assert.Single(await account.GetProductsFromMapping("SB12"));
            Assert.Equal(2, (await account.GetProductsFromMapping("")).Count);
            product.DateOfPurchase = new DateTime(2020, 3, 15);
            // 18 characters: four letters, four digits, four letters, six digits, a length that
            // ValidityTests accepts.
            product.SerialNumber = "ABCD1234EFGH567890";
            Assert.True(await account.RegisterProduct(product));
            Assert.True(product.IsRegistered);
            // No country given: the signed-in user's country is sent.
            Assert.Equal("SG", (string)server.Products["ann@example.com"][0]["country"]);
            // Registering a serial already registered is refused, even with a country given.
            Assert.False(await account.RegisterProduct(new Product { SKU = "SKU1", ModelNumber = "SB1234", SerialNumber = product.SerialNumber, ProductCountry = new RegionInfo("SG") }));

            // No serial: generated serials are tried until one is accepted.
            var first = new Product { SKU = "SKU1", ModelNumber = "SB1234" };
            var second = new Product { SKU = "SKU1", ModelNumber = "SB1234" };
            Assert.True(await account.RegisterProduct(first));
            Assert.True(await account.RegisterProduct(second));
            // A generated serial begins with the model number.
            Assert.StartsWith("SB1234", second.SerialNumber);

            var listed = await account.GetProducts();
            // Products are listed in registration order. Each carries the name "Speaker" from the
            // SKU1 mapping, although first and second were never given a name.
            Assert.Equal(new[] { product.SerialNumber, first.SerialNumber, second.SerialNumber }, listed.Select(p => p.SerialNumber));
            Assert.True(listed.All(p => p.IsRegistered && p.ProductName == "Speaker"));
        }

        [Theory]
        [InlineData("DE", 2022)]
        [InlineData("US", 2021)]
        public void WarrantyOfflineIsTwoYearsInEuropeOneElsewhere(string country, int year)
        {
            // For example, a purchase on 15 March 2020 gives 15 March 2022 for DE and 15 March
            // 2021 for US: the day and month are kept and only the year moves.
            Assert.Equal(new DateTime(year, 3, 15), account.GetWarrantyOffline(new RegionInfo(country), new DateTime(2020, 3, 15)));
        }
    }

    public class ValidityTests
    {
        /// <summary>
        /// An address needs an "@" and a dot after it; null is expected to give false rather than
        /// throw.
        /// </summary>
        [Theory]
        [InlineData("ann@example.com", true)]
        [InlineData("ann.example.com", false)]
        [InlineData("ann@example", false)]
        [InlineData(null, false)]
        public void Email(string email, bool valid) => Assert.Equal(valid, EmailAddressValidity.IsEmailValid(email));

        /// <summary>
        /// Eight characters including a digit pass; eight letters with no digit fail, as do six
        /// characters even with a digit.
        /// </summary>
        [Theory]
        [InlineData("abcdefg1", true)]
        [InlineData("abcdefgh", false)]
        [InlineData("abcde1", false)]
        [InlineData("", false)]
        public void Password(string password, bool valid) => Assert.Equal(valid, PasswordValidity.IsPasswordValid(password));

        /// <summary>
        /// Spaces and lower case are accepted when the rest is 18 characters; 19 characters, or
        /// dashes, are rejected.
        /// </summary>
        [Theory]
        [InlineData("ABCD 1234 efgh 5678 90", true)]
        [InlineData("ABCD1234EFGH5678901", false)]
        [InlineData("ABCD-1234-EFGH-5678-90", false)]
        public void SerialNumber(string serial, bool valid) => Assert.Equal(valid, SerialNumberValidity.IsSerialNoValid(serial));
    }
}

/*
 * Signs in through SuperXFiLoginDialogViewModel against a local CloudServer. The test points
 * CloudSettings.GatewayUrl at that server and registers a user with the cloud SDK. It then tries a
 * wrong and a right password on the same view model, so the error flag set by the failed attempt
 * must be cleared by the successful one.
 */
using System.Threading.Tasks;
using SuperXFiCloudServer;
using Talrerio.SuperXFi.CloudSDK;
using Talrerio.SuperXFi.CloudSDK.Client;
using Xunit;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.SXFI;

namespace ZalnoBex.UI.Framework.Tests
{
    public class SuperXFiLoginTests
    {
        [Fact]
        public async Task RightPasswordSignsInWrongOneShowsTheError()
        {
            using (var server = new CloudServer(Constants.SxfiAppAccessToken))
            {
                // Set before any SDK call, so both registration and sign-in reach the local
                // server.
                CloudSettings.GatewayUrl = server.BaseUrl;
                await new SuperXFiCloud(Constants.SxfiAppAccessToken).RegisterUser("ann@example.com", "secret123", "Ann", "Lee", "SG", true);
                var viewModel = new SuperXFiLoginDialogViewModel(null) { UserEmail = "ann@example.com" };

                Assert.False(await viewModel.SignIn("wrong1234"));
                Assert.True(viewModel.IsShowErrorMsg);
                Assert.True(await viewModel.SignIn("secret123"));
                Assert.False(viewModel.IsShowErrorMsg);
                // A successful sign-in leaves a non-empty token on the view model.
                Assert.False(string.IsNullOrEmpty(viewModel.Token));
            }
        }
    }
}

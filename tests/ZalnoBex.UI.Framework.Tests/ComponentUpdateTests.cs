/*
 * Checks that ComponentUpdate.HasCompatibleUpdate reports no update when the latest app history
 * cannot be obtained. CurrentOnlyHistory answers a request for a specific version with a history
 * whose firmware and driver compatibility for X3 are both "1.0". It answers null for the latest
 * history, requested with a null version, and for the whole collection.
 */
using System.Threading.Tasks;
using Xunit;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;

namespace ZalnoBex.UI.Framework.Tests
{
    public class ComponentUpdateTests
    {
        /// <summary>Knows the current app's history only; the latest is unavailable.</summary>
        private class CurrentOnlyHistory : IAppVersionHistoryService
        {
            /// <summary>
            /// A null version asks for the latest history, which this service never has.
            /// </summary>
            public Task<AppVersionHistory> GetAppVersionHistoryAsync(string version = null, bool forceDownload = false) =>
                Task.FromResult(version == null ? null : new AppVersionHistory
                {
                    SwVersion = version,
                    FwCompatibility = new ComponentCompatibility { X3 = "1.0" },
                    DrvCompatibility = new ComponentCompatibility { X3 = "1.0" }
                });

            public Task<VersionHistoryCollection> CheckAndRetrieveVersionHistoryAsync(bool forceDownload = false) =>
                Task.FromResult<VersionHistoryCollection>(null);
        }

        [Theory]
        [InlineData(EComponent.Firmware)]
        [InlineData(EComponent.Driver)]
        public async Task NewerComponentWithoutLatestAppHistoryNeedsNoUpdate(EComponent component)
        {
            var update = new ComponentUpdate { AppVersionHistoryService = new CurrentOnlyHistory() };
            // The result is the same, None, for both firmware and driver.
            Assert.Equal(CompatibleUpdateResult.None, await update.HasCompatibleUpdate("X3", component, "3.0", "2.0"));
        }
    }
}

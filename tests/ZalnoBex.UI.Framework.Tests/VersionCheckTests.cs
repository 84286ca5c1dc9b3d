/*
 * Tests VersionChecker's comparison and parsing, and how ComponentVersionHistoryService merges a
 * saved release history with a downloaded one. TestHistoryService puts the saved and downloaded
 * files in a new temp folder and gets the download from TextFileRetriever. Retrieve runs one
 * merge, then reads the saved file back to check that what was returned is also what was stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talrerio.Platform.Devices.Models;
using Xunit;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Tests
{
    public class VersionCheckerTests
    {
        /// <summary>
        /// Fields compare as numbers, so 1.10 is higher than 1.9. When every shared field is equal,
        /// the string with more fields counts as higher: 1.2.0 is above 1.2, and 1.2 is below
        /// 1.2.0.
        /// </summary>
        [Theory]
        [InlineData("1.10", "1.9", VersionCheckResult.CurrentHigher)]
        [InlineData("2.0.1", "2.0.3", VersionCheckResult.ExpectedHigher)]
        [InlineData("1.2.3", "1.2.3", VersionCheckResult.CurrentMatchExpected)]
        [InlineData("1.2.0", "1.2", VersionCheckResult.CurrentHigher)]
        [InlineData("1.2", "1.2.0", VersionCheckResult.ExpectedHigher)]
        public void CheckVersion_ComparesFieldsAsNumbers(string current, string expected, VersionCheckResult result)
        {
            Assert.Equal(result, new VersionChecker().CheckVersion(current, expected));
        }

        [Fact]
        public void CheckVersion_NonNumericFieldThrows()
        {
            // "a" is not a number, so the comparison throws FormatException.
            Assert.Throws<FormatException>(() => new VersionChecker().CheckVersion("1.a", "1.0"));
        }

        [Fact]
        public void ParseVersionString_TakesTheLongestVersion()
        {
            // The text holds 1.2 and 3.4.5, and the one with more fields is returned. Text with no
            // version gives null.
            Assert.Equal(new Version(3, 4, 5), VersionChecker.ParseVersionString("v1.2 fw 3.4.5"));
            Assert.Null(VersionChecker.ParseVersionString("no version"));
        }
    }

    public class ComponentVersionHistoryTests
    {
        /// <summary>Keeps the saved history and the download in a test folder.</summary>
        private class TestHistoryService : ComponentVersionHistoryService
        {
            /// <summary>
            /// A new folder for each service instance, so no saved history carries over between
            /// tests.
            /// </summary>
            private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            /// <summary>
            /// The Device is built with null arguments, and only its DeviceName is set.
            /// </summary>
            public TestHistoryService() : base(new Device(null, null) { DeviceName = "Dev1" })
            {
                Directory.CreateDirectory(folder);
            }

            protected override string GetReleaseNoteFilePath() => Path.Combine(folder, "history.json");
            protected override string GetOutputFile() => Path.Combine(folder, "download.json");
        }

        private static ComponentVersionHistoryCollection History(params string[] versions) => new ComponentVersionHistoryCollection
        {
            VersionHistory = versions.Select(v => new ComponentVersionHistory { Version = v, ReleaseNotes = "notes " + v }).ToList()
        };

        private static async Task<List<string>> Retrieve(ComponentVersionHistoryCollection local, ComponentVersionHistoryCollection cloud)
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            var service = new TestHistoryService { FileRetriever = new TextFileRetriever(JsonConvert.SerializeObject(cloud)) };
            var result = await service.RetrieveVersionHistoryAsync(local);
            var saved = await service.LoadVersionHistoryFromFile();
            // The saved file must list the same versions, in the same order, as the returned
            // history.
            Assert.Equal(result.VersionHistory.Select(v => v.Version), saved.VersionHistory.Select(v => v.Version));
            return result.VersionHistory.Select(v => v.Version).ToList();
        }

        [Fact]
        public async Task NewerLocalEntriesStayOnTopOfTheDownload()
        {
            // The local 1.3 is newer than anything downloaded, so it stays on top and the download
            // fills in below: 1.3, 1.2, 1.1.
            Assert.Equal(new[] { "1.3", "1.2", "1.1" }, await Retrieve(History("1.3", "1.2"), History("1.2", "1.1")));
        }

        [Fact]
        public async Task NewerDownloadReplacesTheLocalList()
        {
            // The download's 1.10 beats the local 1.9 as numbers, so the download replaces the
            // local list and 1.8 drops out.
            Assert.Equal(new[] { "1.10", "1.9" }, await Retrieve(History("1.9", "1.8"), History("1.10", "1.9")));
        }

        [Fact]
        public async Task FailedDownloadGivesNull()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            var service = new TestHistoryService { FileRetriever = new TextFileRetriever(null) };
            // With the retriever offline, the result is null even though a local history was
            // passed in.
            Assert.Null(await service.RetrieveVersionHistoryAsync(History("1.0")));
        }
    }
}

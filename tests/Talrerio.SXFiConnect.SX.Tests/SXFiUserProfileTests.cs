/*
 * Checks that a user profile turned into the device's byte block parses back to the same fields,
 * and how parsing treats an empty or cut-short block.
 */
using System;
using System.Linq;
using Talrerio.SXFiConnect.SX.ViewModels.Sound;
using Xunit;

namespace Talrerio.SXFiConnect.SX.Tests
{
    public class SXFiUserProfileTests
    {
        [Fact]
        public void ProfileWrittenToTheDeviceReadsBack()
        {
            var written = new SXFiUserProfile("anna@example.com", "Anna's head", "rr-42", 1700000000000);
            var read = new SXFiUserProfile(written.GetUserProfileData());
            Assert.Equal("anna@example.com", read.Email);
            Assert.Equal("Anna's head", read.Desc);
            Assert.Equal("rr-42", read.MasterRRID);
            Assert.Equal(1700000000000, read.Date);
        }

        [Fact]
        public void EmptyBlockHasNoOwnerAndTruncatedBlockIsRejected()
        {
            Assert.Null(new SXFiUserProfile(new byte[0]).Email);
            // A null description and master id still serialize; dropping the last three bytes has
            // to throw ArgumentException instead of yielding a partial profile.
            byte[] data = new SXFiUserProfile("a@b.co", null, null, 1).GetUserProfileData();
            Assert.Throws<ArgumentException>(() => new SXFiUserProfile(data.Take(data.Length - 3).ToArray()));
        }
    }
}

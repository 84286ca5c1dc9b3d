/*
 * Holds the result of one update check: its status, the software's name, two new-version strings
 * and the new package's size in bytes.
 */
namespace ZalnoBex.MB.Services
{
    public class UpdateCheckInfo
    {
        public UpdateCheckStatus Status { get; set; }

        public string SoftwareName { get; set; }

        public string NewSoftwareVersion { get; set; }

        public string NewSoftwareVersionEx { get; set; }

        /// <summary>
        /// Size in bytes
        /// </summary>
        public long NewSoftwareSize { get; set; }
    }
}

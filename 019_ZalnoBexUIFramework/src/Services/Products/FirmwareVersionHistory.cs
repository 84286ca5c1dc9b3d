/*
 * Plain data holders that pair a firmware version string with its release notes, plus a wrapper
 * that holds a list of such entries.
 */
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class FirmwareVersionHistory
    {
        #region properties
        public string Version { get; set; }
        public string ReleaseNotes { get; set; }
        #endregion
        #region constructors
        public FirmwareVersionHistory()
        {
        }
        #endregion
    }

    public class FmwVersionHistoryCollection
    {
        #region properties
        /// <summary>
        /// The constructor leaves this null, so callers must assign a list before adding entries.
        /// </summary>
        public List<FirmwareVersionHistory> VersionHistory { get; set; }
        #endregion
        #region constructors
        public FmwVersionHistoryCollection()
        {
        }
        #endregion
    }
}

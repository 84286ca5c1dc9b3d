/*
 * Shapes for deserializing a component's version history: a list of entries, each pairing a
 * version string with its release-notes text.
 */
using System;
using System.Collections.Generic;

using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils;

using log4net;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class ComponentVersionHistory
    {
        public string Version { get; set; }

        public string ReleaseNotes { get; set; }
    }

    public class ComponentVersionHistoryCollection
    {
        public List<ComponentVersionHistory> VersionHistory { get; set; }
    }
}

/*
 * Holds one shared string-to-string dictionary that starts empty and is filled elsewhere.
 */
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.Utils
{
    public static class ProductNameLogoMapping
    {
	public static Dictionary<string, string> ProductCodeFullNames = new Dictionary<string, string>();
    }
}

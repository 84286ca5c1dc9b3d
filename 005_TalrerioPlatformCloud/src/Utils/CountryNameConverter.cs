/*
 * Turns country text into two-letter region codes or RegionInfo objects. Converter searches the
 * English region names of all specific .NET cultures, while StringToRegionInfoConverter builds a
 * RegionInfo directly and maps empty or unknown input to null; FetchUser uses the latter for the
 * server's country field.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using log4net;

namespace Talrerio.Platform.Cloud.Utils
{
    /// <summary>
    /// 国家转换器
    /// </summary>
    public class CountryNameConverter
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 将Country FullName转换成TwoLetterISORegionName
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static string Converter(string fullName)
        {
            // Any two-character input is returned as it is, without checking that it is a real
            // code, so both "US" and "zz" come back unchanged.
            if (fullName != null && fullName.Length == 2)
            {
                return fullName;
            }

            // Null or empty input falls back to the English name of the current culture's region.
            // The name match below is case-sensitive, so "germany" does not match "Germany".
            if (string.IsNullOrEmpty(fullName))
            {
                RegionInfo region = new RegionInfo(CultureInfo.CurrentCulture.Name);
                fullName = region.EnglishName;
            }

            TalrerioAccount ca = new TalrerioAccount();
            // This returns the first specific culture whose English region name contains the text.
            // If nothing matches, FirstOrDefault returns null and null is returned.
            return (from culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures) let region = new RegionInfo(culture.Name) where region.EnglishName.Contains(fullName) select region).FirstOrDefault()?.TwoLetterISORegionName;
        }

        public static System.Globalization.RegionInfo StringToRegionInfoConverter(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                Logger.Debug("The country name is empty");
                return null;
            }

            try
            {
                // Accepts a two-letter code such as "DE" or a specific culture name; anything else
                // throws ArgumentException and gives null.
                return new System.Globalization.RegionInfo(name);
            }
            catch (System.ArgumentException ex)
            {
                Logger.Error($"Exception when convert country gotten from server, {ex}");
                return null;
            }
        }
    }
}

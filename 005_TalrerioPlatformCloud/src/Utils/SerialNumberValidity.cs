/*
 * Checks for 18 letters or digits grouped 4-4-4-4-2, with an optional single space between groups,
 * such as "ABCD EFGH 1234 5678 9Z".
 */
using System;
using System.Text.RegularExpressions;

namespace Talrerio.Platform.Cloud.Utils
{
    public class SerialNumberValidity
    {
        /// <summary>
        /// 检测序列号是否合法
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        public static bool IsSerialNoValid(string serialNo)
        {
            // serialNo must not be null. Because the pattern below is unanchored, this cap of 18
            // non-space characters is what rules out extra characters around a match.
            if(serialNo.Replace(" ", string.Empty).Length > 18)
            {
                return false;
            }

            string pattern = @"[a-z0-9]{4}[ ]?[a-z0-9]{4}[ ]?[a-z0-9]{4}[ ]?[a-z0-9]{4}[ ]?[a-z0-9]{2}";
            if (Regex.IsMatch(serialNo, pattern, RegexOptions.IgnoreCase))
            {
                return true;   
            }
            return false;
        }
    }
}

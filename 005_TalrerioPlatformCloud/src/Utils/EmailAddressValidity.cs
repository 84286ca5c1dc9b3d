using System.Text.RegularExpressions;

namespace Talrerio.Platform.Cloud.Utils
{
    public class EmailAddressValidity
    {
        /// <summary>
        /// 判断邮箱地址是否合法
        /// </summary>
        /// <param name="strEmail"></param>
        /// <returns></returns>
        public static bool IsEmailValid(string strEmail)
        {
            if (string.IsNullOrEmpty(strEmail))
            {
                return false;
            }

            string pattern = @"^.+@.+\..+$";
            if (Regex.IsMatch(strEmail, pattern, RegexOptions.IgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}

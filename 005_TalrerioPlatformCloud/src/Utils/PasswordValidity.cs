/*
 * Accepts a password only when it has at least eight characters and at least one digit. The
 * lookahead can match at any position with a digit ahead, so "abcdefg1" passes and "abcdefgh"
 * fails.
 */
using System.Text.RegularExpressions;

namespace Talrerio.Platform.Cloud.Utils
{
    public class PasswordValidity
    {
        /// <summary>
        /// 判断密码是否合法
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public static bool IsPasswordValid(string strPwd)
        {
            if (string.IsNullOrEmpty(strPwd))
            {
                return false;
            }

            if (strPwd.Length < 8
            || !Regex.IsMatch(strPwd, "(?=[^0-9]*[0-9])"))
            {
                 return false;
            }
            return true;
        }
    }
}

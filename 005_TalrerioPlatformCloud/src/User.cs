/*
 * Holds the signed-in user's profile. Its setters are internal, so outside the assembly it is
 * read-only, and TalrerioAccount fills it through Set after a profile fetch or a password-reset
 * request.
 */
using System;
using System.Net.Http;
using System.Globalization;
using Talrerio.Platform.Cloud.Utils;
using log4net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Talrerio.Platform.Cloud
{
    public class User : IUser
    {
        #region User Operation

        /// <summary>
        /// FirstName
        /// </summary>
        public string FirstName { get; internal set; }

        /// <summary>
        /// LastName
        /// </summary>
        public string LastName { get; internal set; }

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; internal set; }

        /// <summary>
        /// Date of birth
        /// </summary>
        public DateTime DateOfBirth { get; internal set; }

        /// <summary>
        /// IsGuest
        /// </summary>
        public bool IsGuest { get; internal set; }

        /// <summary>
        /// 登录的Facebook Id
        /// </summary>
        public string FacebookId { get; internal set; }

        /// <summary>
        /// Taken from the googleId field of the fetched profile; Set keeps the old value when that
        /// field is null.
        /// </summary>
        public string GoogleId { get; internal set; }

        public string SXFIEmail { get; internal set; }

        /// <summary>
        /// 国家
        /// </summary>
        public RegionInfo Country { get; internal set; }

        /// <summary>
        /// WantsEmail
        /// </summary>
        public bool WantsEmail { get; internal set; }

        /// <summary>
        /// hasPassword
        /// </summary>
        public bool HasPassword { get; internal set; }

        /// <summary>
        /// Only non-null arguments replace the string, birth-date and country fields, so omitted
        /// ones keep their values. IsGuest, WantsEmail and HasPassword are assigned on every call
        /// and take their defaults when omitted. For example, Set(email: x) changes Email and also
        /// sets IsGuest false, WantsEmail false and HasPassword true.
        /// </summary>
        public void Set(string firstName = null, string lastName = null, string email = null, DateTime? dateOfBirth = null, bool isGuest = false, string facebookId = null, string googleId = null, string sxfiEmail = null, RegionInfo country = null, bool wantsEmail = false, bool hasPassword = true)
        {
            if (firstName != null)
            {
                FirstName = firstName;
            }
            if (lastName != null)
            {
                LastName = lastName;
            }
            if (email != null)
            {
                Email = email;
            }
            if (dateOfBirth != null)
            {
                DateOfBirth = dateOfBirth.Value;
            }
            IsGuest = isGuest;
            if (facebookId != null)
            {
                FacebookId = facebookId;
            }
            if (googleId != null)
            {
                GoogleId = googleId;
            }
            if (sxfiEmail != null)
            {
                SXFIEmail = sxfiEmail;
            }
            if (country != null)
            {
                Country = country;
            }
            WantsEmail = wantsEmail;
            HasPassword = hasPassword;
        }

        #endregion // User Operation

    }
}

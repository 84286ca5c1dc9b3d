/*
 * Holds the shared state of the TalrerioAccount partial class, namely the lazily created
 * singleton, the web service clients, the session Token and the User, and implements product
 * management. Product lookups and registration call WebServiceProduct, deserialize JSON into
 * Product objects and return them as IProduct; registration generates serial numbers when the
 * product has none. Warranty can also be estimated offline from the country code alone.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talrerio.Platform.Cloud.Utils;
using Talrerio.Platform.Storage;
using Talrerio.Platform.WebService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Policy;
using System.Threading.Tasks;

namespace Talrerio.Platform.Cloud
{
    public partial class TalrerioAccount : ITalrerioAccount, IUserAccountManagement, IProductAccountManagement
    {
        /// <summary>
        /// Format of dates sent to the services: four-digit year, month and day joined by dashes.
        /// </summary>
        public const string DATE_TIME_FORMAT = "yyyy-MM-dd";
        #region Members
        #region private
        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static object syncRoot = new object();
        /// <summary>
        /// Region codes that get two years in GetWarrantyOffline. The lookup is exact and
        /// case-sensitive, and it matches the upper-case codes that RegionInfo returns.
        /// </summary>
        private static readonly string[] EuropeanCountries = new string[] { "AD", "AL", "AT", "BA", "BE", "BG", "BY", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FO", "FR", "GB", "GG", "GI", "GR", "HR", "HU", "IE", "IS", "IT", "LI", "LT", "LU", "LV", "MC", "MD", "ME", "MK", "MT", "NL", "PL", "PT", "RO", "RS", "SE", "SI", "SK", "SM", "UA", "VA" };
        #endregion // private
        private static volatile ITalrerioAccount instance;
        internal IWebServiceProduct WebServiceProduct { get; set; }

        internal IUserRegistrationInfo RegistrationInfo { get; set; }

        internal IWebServiceUser WebServiceUser { get; set; }

        public string Token { get; set; }
        #endregion // Members

        /// <summary>
        /// Double-checked locking: the volatile field and the second null check inside the lock
        /// make racing first callers share one instance.
        /// </summary>
        public static ITalrerioAccount Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new TalrerioAccount();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Each construction creates its own web service clients and takes the registration store
        /// from UserManager.Instance.
        /// </summary>
        public TalrerioAccount()
        {
            WebServiceProduct = new WebServiceProduct();
            WebServiceUser = new Talrerio.Platform.WebService.WebServiceUser();
            RegistrationInfo = UserManager.Instance.RegistrationInfo;
        }

        #region IUserAccountManagement
        public IUser User { get; } = new User();

        #endregion //IUserAccountManagement

        /// <summary>
        /// 根据Model#获取产品
        /// </summary>
        public async Task<List<IProduct>> GetProductsFromMapping(string modelNumber)
        {

            // Returns the products on HTTP 200, an empty list on any other status, and null on an
            // exception, so callers must treat null separately from an empty list.
            try
            {
                HttpResponseMessage response = await this.WebServiceProduct.ModelMap(modelNumber);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    List<Product> products = JsonConvert.DeserializeObject<List<Product>>(result, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                    return products.Select(p => (IProduct)p).ToList();
                }
                else
                {
                    Logger.Error($"Error when CloudProduct.GetProductFromMapping, {response.StatusCode}");
                }
                return new List<IProduct>();
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudProduct.GetProductFromMapping, {ex}");
                return null;
            }
        }

        /// <summary>
        /// 用户注册产品
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public async Task<bool> RegisterProduct(IProduct product)
        {
            // The token and the fallback country are read from the shared Instance, not from this
            // object.
            string token = Instance.Token;

            // If both the product country and the user country are null, reading the region code
            // below throws and the method returns false.
            if (product.ProductCountry == null)
            {
                product.ProductCountry = Instance.User.Country;
            }

            try
            {
                string tempSerialNo = product.SerialNumber;
                // With no serial number, up to 100 generated serials are tried, one request each,
                // until the service replies 200; with a serial number, only one attempt is made.
                int total = string.IsNullOrEmpty(tempSerialNo) ? 100 : 1;
                for (int index = 0; index < total; index++)
                {
                    if (total > 1)
                    {
                        tempSerialNo = GenerateSerialNumber(product.ModelNumber, index);
                    }

                    // Date drops the time before ToUniversalTime, so east of UTC the day that is
                    // sent is the one before DateOfPurchase.
                    string purchaseDateString = product.DateOfPurchase.Date.ToUniversalTime().ToString(DATE_TIME_FORMAT);
                    HttpResponseMessage response = await this.WebServiceProduct.RegisterProducts(token, product.SKU, product.MasterProductID, tempSerialNo, purchaseDateString, product.ProductCountry.TwoLetterISORegionName);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The server's warranty expiry is stored in local time, which makes
                        // IsRegistered true; the accepted serial is stored too.
                        DateTime warrantyUntil = (DateTime)JObject.Parse(await response.Content.ReadAsStringAsync())["warrantyExpiry"];
                        product.WarrantyUntil = warrantyUntil.ToLocalTime();
                        product.SerialNumber = tempSerialNo;
                        return true;
                    }
                    else
                    {
                        // A non-200 reply moves on to the next generated serial; an exception ends
                        // all attempts.
                        Logger.Error($"Error when RegisterProduct, {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when RegisterProduct, {ex}");
            }
            return false;
        }

        /// <summary>
        /// 获取离线延长保修结果
        /// </summary>
        /// <param name="country"></param>
        /// <param name="dateOfPurchase"></param>
        /// <returns></returns>
        public DateTime GetWarrantyOffline(RegionInfo country, DateTime dateOfPurchase)
        {
            // country must not be null. For example, DE gives the purchase date plus two years and
            // US gives plus one.
            string countryString = country.TwoLetterISORegionName;
            if (Array.IndexOf(EuropeanCountries, countryString) > -1)
            {
                return dateOfPurchase.AddYears(2);
            }

            return dateOfPurchase.AddYears(1);
        }

        /// <summary>
        /// Get producs belongs to the user
        /// </summary>
        /// <returns></returns>
        public async Task<List<IProduct>> GetProducts()
        {
            string token = Instance.Token;

            try
            {
                HttpResponseMessage response = await this.WebServiceProduct.GetProducts(token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    List<Product> products = JsonConvert.DeserializeObject<List<Product>>(result, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                    return products.Select(p => (IProduct)p).ToList();
                }
                else
                {
                    Logger.Error($"Error when CloudProduct.GetProducts, {response.StatusCode}");
                }
                return new List<IProduct>();

            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudProduct.GetProducts, {ex}");
                return null;
            }
        }

        #region Private
        /// <summary>
        /// Concatenates the model number, a 14-digit local timestamp and a two-digit running
        /// number. Index 7 gives "07" and index 42 gives "42", so serials made within the same
        /// second differ only in their last two digits.
        /// </summary>
        private string GenerateSerialNumber(string modelNo, int runningNo)
        {
            string copyrightCode = "00";
            if (runningNo < 10)
            {
                copyrightCode = runningNo.ToString("D2");
            }
            else
            {
                copyrightCode = runningNo.ToString();
            }

            string serialNo = modelNo + DateTime.Now.ToString("yyyyMMddHHmmss") + copyrightCode;
            return serialNo;
        }
        #endregion // Private        
    }
}

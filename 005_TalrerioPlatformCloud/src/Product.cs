/*
 * Data holder for one product record. TalrerioAccount builds these by deserializing product
 * service JSON and hands them out as IProduct; RegisterProduct fills in WarrantyUntil and
 * SerialNumber on the product it was given once the service accepts it. No registration flag is
 * stored: IsRegistered is true whenever WarrantyUntil differs from DateTime.MinValue, which is the
 * value a new Product starts with.
 */
using Talrerio.Platform.Cloud.Utils;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net.Http;
using System.Reflection;

namespace Talrerio.Platform.Cloud
{
    public class Product : IProduct
    {
        #region private
        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion // private
        #region Product Operation
        /// <summary>
        /// Json.NET uses this parameterless constructor when it builds the Product list in
        /// GetProducts and GetProductsFromMapping.
        /// </summary>
        public Product()
        {

        }

        /// <summary>
        /// Copies every property of other onto this object except IconName and ImageName, which
        /// keep their current values. IsRegistered follows the copy because it is derived from the
        /// copied WarrantyUntil. other must not be null, since its properties are read directly.
        /// </summary>
        public void Set(IProduct other)
        {
            DateOfPurchase = other.DateOfPurchase;
            IsModelNoDisplay = other.IsModelNoDisplay;
            IsSerialNoDisplay = other.IsSerialNoDisplay;
            MasterProductID = other.MasterProductID;
            ModelNumber = other.ModelNumber;
            ProductCountry = other.ProductCountry;
            ProductID = other.ProductID;
            ProductName = other.ProductName;
            SerialNumber = other.SerialNumber;
            SKU = other.SKU;
            WarrantyUntil = other.WarrantyUntil;
            DateRegistered = other.DateRegistered;
        }

        /// <summary>
        /// ProductID
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// Date of Purchase
        /// </summary>
        public DateTime DateOfPurchase { get; set; }

        /// <summary>
        /// Date of Registeration
        /// </summary>
        public DateTime DateRegistered { get; set; }

        /// <summary>
        /// Serial number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Name of the product
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Warranty Until
        /// </summary>
        public DateTime WarrantyUntil { get; set; }

        /// <summary>
        /// SKU
        /// </summary>
        public string SKU { get; set; }

        /// <summary>
        /// MasterProductID
        /// </summary>
        public string MasterProductID { get; set; }

        /// <summary>
        /// ModelNumber
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// ProductCountry
        /// </summary>
        public RegionInfo ProductCountry { get; set; }

        /// <summary>
        /// IsRegistered
        /// </summary>
        public bool IsRegistered => WarrantyUntil != DateTime.MinValue;

        /// <summary>
        /// IsSerialNoDisplay
        /// </summary>
        public bool IsSerialNoDisplay { get; set; }

        /// <summary>
        /// IsModelNoDisplay
        /// </summary>
        public bool IsModelNoDisplay { get; set; }

        /// <summary>
        /// IconName
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// ImageName
        /// </summary>
        public string ImageName { get; set; }
        #endregion // Product Operation
    }
}

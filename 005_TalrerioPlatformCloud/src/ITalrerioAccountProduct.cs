using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Talrerio.Platform.Cloud
{
    /// <summary>
    /// IsRegistered means WarrantyUntil is set, meaning it is not DateTime.MinValue.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// Identifier of the product
        /// </summary>
        string ProductID { get; set; }

        /// <summary>
        /// Date of Purchase.
        /// This date is for the product to calculate the warranty period
        /// </summary>
        DateTime DateOfPurchase { get; set; }

        /// <summary>
        /// Date of Registeration
        /// </summary>
        DateTime DateRegistered { get; set; }

        /// <summary>
        /// Serial number
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// Name of the product
        /// </summary>
        string ProductName { get; set; }

        /// <summary>
        /// Warranty Until
        /// </summary>
        DateTime WarrantyUntil { get; set; }

        /// <summary>
        /// SKU
        /// </summary>
        string SKU { get; set; }

        /// <summary>
        /// MasterProductID
        /// </summary>
        string MasterProductID { get; set; }

        /// <summary>
        /// ModelNumber
        /// </summary>
        string ModelNumber { get; set; }

        /// <summary>
        /// ProductCountry
        /// </summary>
        RegionInfo ProductCountry { get; set; }

        /// <summary>
        /// IsRegistered
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// 是否显示产品序列号
        /// </summary>
        bool IsSerialNoDisplay { get; set; }

        /// <summary>
        /// 是否显示产品型号
        /// </summary>
        bool IsModelNoDisplay { get; set; }

        /// <summary>
        /// Icon文件的名称
        /// </summary>
        string IconName { get; set; }

        /// <summary>
        /// Image文件的名称
        /// </summary>
        string ImageName { get; set; }
        /// <summary>
        /// Set copies the other product's fields onto this one. In Product, IconName and ImageName
        /// are not copied.
        /// </summary>
        void Set(IProduct other);
    }

    /// <summary>
    /// List methods return an empty list for a non-OK response and null on an exception.
    /// RegisterProduct returns false on failure.
    /// </summary>
    public interface IProductAccountManagement
    {
        #region Public
        /// <summary>
        /// 获取提供前缀的产品列表
        /// </summary>
        /// <param name="modelNo">要求服务器返回的单个项匹配的产品的ModelNo</param>
        /// <returns></returns>
        Task<List<IProduct>> GetProductsFromMapping(string modelNo);

        /// <summary>
        /// 用户注册产品
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        Task<bool> RegisterProduct(IProduct product);

        /// <summary>
        /// 离线计算该产品的保修周期至
        /// </summary>
        /// <param name="country"></param>
        /// <param name="dateOfPurchase"></param>
        /// <returns></returns>
        DateTime GetWarrantyOffline(RegionInfo country, DateTime dateOfPurchase);

        /// <summary>
        /// 获取用户注册的的产品
        /// </summary>
        /// <returns></returns>
        Task<List<IProduct>> GetProducts();
        #endregion // Public
    }
}

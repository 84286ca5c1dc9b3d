/*
 * Internal contract for firmware lookups. Three EnumFirmwares overloads differ by result shape: a
 * plain list, a FirmwareList chosen by the includeVendorUpdateInfo flag, or a list with the
 * requested firmware. GetFirmwareData fetches a single entry by ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using RestSharp;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal interface IFirmwareManagement
    {
        Task<List<Firmware>> EnumFirmwares(string loginToken, string productID, string verCode, string releaseNote);
        Task<FirmwareList> EnumFirmwares(string loginToken, bool includeVendorUpdateInfo, string productID, string verCode, string releaseNote);
        Task<FirmwareListWithRequestedFirmware> EnumFirmwares(
            string loginToken, string productID, string verCode, string releaseNote, string requestVerCode, string isAdmin);
        Task<FirmwareData> GetFirmwareData(string loginToken, string id);
        
    }
}

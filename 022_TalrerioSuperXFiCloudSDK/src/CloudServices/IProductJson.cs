/*
 * Internal contract with a single call that sends product identity details, such as maker, model,
 * Bluetooth, USB and BLE names, MAC address and OS, and returns a string.
 */
using System.Threading.Tasks;

using RestSharp;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal interface IProductJson
    {
        Task<string> GetProductJson(string sLoginToken, string productAuthId, string type, string typeByLicense, string maker,
                                    string appId, string model, string name, string btName, string usbName, string bleName, string macAddr,
                                    string OS, string data);
    }
}

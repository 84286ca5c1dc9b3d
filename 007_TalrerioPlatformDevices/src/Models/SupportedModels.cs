/*
 * Holds the static lookup data used to recognise products and gate features. Two tables turn an
 * APO identifier or a hardware info string into a product code name. Per-product maps list
 * features that are forced off, and a list holds CDC vendor and product ids. IsSupported answers
 * feature questions from those maps and defaults to true. UpdateSupportedDevices narrows the CDC
 * list to the products passed in, which then changes what IsCDCSupportedDevice reports.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    public class SupportedModels
    {
        /// <summary>
        /// Keyed by enum value; ProductCodeNameAPOGenerator reads it after its hardware info lookup
        /// fails.
        /// </summary>
        public static readonly Dictionary<EfxNodeInfo.APOINFO_HW_IDENTIFIER, string> APOInfoToProductCodeName =
            new Dictionary<EfxNodeInfo.APOINFO_HW_IDENTIFIER, string>
            {
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_SBX360, "SBX360"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_SBX720, "SBX720"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_Draven, "AE5"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_MALCOLM_GIGABYTE, "SBXProStudio"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_MegatronUSB, "H6"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_IROARGO, "iRoarGo"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_Accent, "X3"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_Auris1, "G3"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_Auris2, "G4"},
                {EfxNodeInfo.APOINFO_HW_IDENTIFIER.APOINFO_HW_Accent2, "X4"}
            };

        /// <summary>
        /// Keys are matched as whole strings with the default case-sensitive comparer, and several
        /// keys may share one name. UpdateSupportedDevices also parses these keys to find the ids
        /// it keeps.
        /// </summary>
        public static readonly Dictionary<string, string> HWInfoToProductCodeName = new Dictionary<string, string>
        {
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_1458A016", "SBXProStudio"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_1458A026", "SBXProStudio"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_1458A036", "SBXProStudio"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_1458A046", "SBXProStudio"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020051", "AE5"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_30CA", "Kratos2"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3247", "Katana"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3256", "G6"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_30E3", "iRoarGo"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3262", "SX3"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3269", "SXGame"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3E10", "SXAirGamer"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3253", "SX2"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3258", "SX1"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_6007", "SXFiAmp"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020071", "AE9"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020072", "AE9"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020073", "AE9PE"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020074", "AE9PE"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020081", "AE7"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3264", "X3"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3267", "G3"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020191", "AE5Plus"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3268", "G4"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020023", "Z"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020024", "Z"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020027", "Z"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020025", "Zx"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020033", "ZxR"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_1102003F", "ZxR"},
            {"HDA_BUS\\FUNC_01&VEN_1102&DEV_0011&SUBSYS_11020028", "ZSE"},
            {"USB_BUS\\FUNC_00&VEN_041E&DEV_0000&SUBSYS_3278", "X4"},
        };

        /// <summary>
        /// In each overwrite map a listed feature id returns its value, which is false in every
        /// entry here. Ids that are not listed fall back to true in IsSupported.
        /// </summary>
        private static readonly Dictionary<string, bool> SBXProStudioFeatureOverwrite = new Dictionary<string, bool>
        {
            { "HeadphoneLoadFeatureId", false },
            { "HeadphoneOutputFeatureId", false }
        };

        private static readonly Dictionary<string, bool> G6FeatureOverwrite = new Dictionary<string, bool>
        {
            { "HeadphoneLoadFeatureId", false },
            { "HeadphoneOutputFeatureId", false }
        };

        /// <summary>
        /// Shared by two product branches in IsSupported.
        /// </summary>
        private static readonly Dictionary<string, bool> AE9FeatureOverwrite = new Dictionary<string, bool>
        {
            { "HeadphoneLoadFeatureId", false },
            { "SPDIFSourceSelectFeatureId", false },
            { "MultiplexOutputFeatureId", false }
        };

        /// <summary>
        /// Used for three product names in a single branch.
        /// </summary>
        private static readonly Dictionary<string, bool> ZFeatureOverwrite = new Dictionary<string, bool>
        {
            { "HeadphoneLoadFeatureId", false },
            { "HeadphoneOutputFeatureId", false },
            { "MultiplexOutputFeatureId", false }
        };

        private static readonly Dictionary<string, bool> ZxRFeatureOverwrite = new Dictionary<string, bool>
        {
            { "HeadphoneOutputFeatureId", false },
            { "MultiplexOutputFeatureId", false }
        };

        private static readonly Dictionary<string, bool> AEFeatureOverwrite = new Dictionary<string, bool>
        {
            { "MultiplexOutputFeatureId", false }
        };

        /// <summary>
        /// Internal and not readonly, because UpdateSupportedDevices replaces it with a filtered
        /// copy. Each such call can only keep or drop entries, never add them.
        /// </summary>
        internal static List<DeviceId> supportedCDCDevices = new List<DeviceId>
        {
            new DeviceId(0x041e, 0x3262), // SX3
            new DeviceId(0x041e, 0x3269), // SXGame
            new DeviceId(0x041e, 0x3E10), // SXAirGamer
            new DeviceId(0x041e, 0x3258), // SX1
            new DeviceId(0x041e, 0x3253), // SX2
            new DeviceId(0x041e, 0x6007), // SXFiAmp
            new DeviceId(0x041e, 0x3264), // X3
            new DeviceId(0x041e, 0x3267), // G3
            new DeviceId(0x041e, 0x3268), // G4
            new DeviceId(0x041e, 0x3278), // X4
        };

        public static bool IsHeadphoneOnlyProduct(string productName)
        {
            // Exact, case-sensitive comparison against seven names; a null or unknown name returns
            // false.
            return "H6".Equals(productName)
                   || "SX1".Equals(productName)
                   || "SX2".Equals(productName)
                   || "SX3".Equals(productName)
                   || "SXGame".Equals(productName)
                   || "SXAirGamer".Equals(productName)
                   || "SXFiAmp".Equals(productName);
        }

        public static void UpdateSupportedDevices(List<string> products, DeviceRepositoryType type)
        {
            // Any other repository type leaves every table unchanged.
            if (type == DeviceRepositoryType.CDC)
            {
                IDeviceEndpointHardwareInfoParser infoParser = new DeviceEndpointHardwareInfoParser();
                // Picks the hardware info keys whose product name is in products, parses each one,
                // and drops those the parser returns null for. For products ["SX3"] exactly one
                // key is selected.
                var hwidList = HWInfoToProductCodeName
                    .Where(kvp => products.Contains(kvp.Value))
                    .Select(hwid => infoParser.Parse(hwid.Key))
                    .Where(value => value != null)
                    .ToList();

                // Keeps a device id only if some parsed entry has the same vendor id and a
                // subsystem id equal to its product id. An empty products list leaves nothing,
                // after which IsCDCSupportedDevice returns false for every id.
                var newDeviceIdList = supportedCDCDevices.Where(deviceId =>
                    hwidList.Any(info =>
                        info.VendorId == deviceId.VendorId
                        && info.SubsystemId == deviceId.ProductId)).ToList();
                // The field now points to a new list rather than an edited one, so a caller
                // already holding the old list keeps the old entries.
                supportedCDCDevices = newDeviceIdList;
            }
        }

        public static bool IsCDCSupportedDevice(DeviceId deviceId)
        {
            // Membership uses DeviceId's equality, so a match depends on how DeviceId defines it.
            return supportedCDCDevices.Contains(deviceId);
        }

        public static bool IsSupported(string productName, string featureId)
        {
            // Only the first branch whose names match is checked. A featureId absent from that
            // branch's map, or an unknown product, drops to the default true. For example, ("AE9",
            // "MultiplexOutputFeatureId") returns false, while ("AE9", "HeadphoneOutputFeatureId")
            // returns true. A null featureId for a listed product makes ContainsKey throw
            // ArgumentNullException.
            if ("SBXProStudio".Equals(productName))
            {
                if (SBXProStudioFeatureOverwrite.ContainsKey(featureId))
                {
                    return SBXProStudioFeatureOverwrite[featureId];
                }
            }
            else if ("G6".Equals(productName))
            {
                if (G6FeatureOverwrite.ContainsKey(featureId))
                {
                    return G6FeatureOverwrite[featureId];
                }
            }
            else if ("AE9".Equals(productName))
            {
                if (AE9FeatureOverwrite.ContainsKey(featureId))
                {
                    return AE9FeatureOverwrite[featureId];
                }
            }
            else if ("AE9PE".Equals(productName))
            {
                if (AE9FeatureOverwrite.ContainsKey(featureId))
                {
                    return AE9FeatureOverwrite[featureId];
                }
            }
            else if ("Z".Equals(productName) || "Zx".Equals(productName) || "ZSE".Equals(productName))
            {
                if (ZFeatureOverwrite.ContainsKey(featureId))
                {
                    return ZFeatureOverwrite[featureId];
                }
            }
            else if ("ZxR".Equals(productName))
            {
                if (ZxRFeatureOverwrite.ContainsKey(featureId))
                {
                    return ZFeatureOverwrite[featureId];
                }
            }
            else if ("AE5".Equals(productName) ||
                "AE5Plus".Equals(productName) ||
                "AE7".Equals(productName))
            {
                // These three product names share one map that holds a single feature id.
                if (AEFeatureOverwrite.ContainsKey(featureId))
                {
                    return AEFeatureOverwrite[featureId];
                }
            }

            // The result for every product and feature that has no explicit entry.
            return true;
        }
    }
}

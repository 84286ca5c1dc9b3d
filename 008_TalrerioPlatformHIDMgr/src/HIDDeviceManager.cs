using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.HIDMgr
{
    /**
    * @class HIDDeviceManager
    * @brief Manager of HID devices
    */
    public class HIDDeviceManager : IHIDDeviceManagement
    {
        // Debug logger
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// Singleton instance
        private static HIDDeviceManager instance = null;
        /// HID control list
        private List<HIDControl> hidControls = null;
        /// Macros manager list
        private List<MacrosMgr> macrosMgrs = null;

        /**
        * @brief Gets singleton instance
        * @return Singleton instance of HIDDeviceManager
        */
        public static HIDDeviceManager Instance
        {
            get
            {
                // Created on first access. Every caller shares this one instance, and so shares
                // the same cached controls and macro managers.
                return instance = instance ?? new HIDDeviceManager();
            }
        }

        /**
        * @brief Constructor
        */
        private HIDDeviceManager()
        {
            hidControls = new List<HIDControl>();
            macrosMgrs = new List<MacrosMgr>();
        }

        /**
        * @brief Gets HIDControl
        * @param strDeviceName Device name
        * @param bForceRenew Forces a new instance
        * @return HIDControl instance
        */
        public HIDControl GetHIDControl(string strDeviceName, bool bForceRenew = false)
        {
            uint dwVendorID = 1054u;
            uint dwProductID = 0u;
            GetProductID(strDeviceName, ref dwVendorID, ref dwProductID);
            return GetHIDControl(dwVendorID, dwProductID, bForceRenew);
        }

        /**
        * @brief Gets HIDControl
        * @param dwVendorID VendorID
        * @param dwProductID ProductID
        * @return HIDControl instance
        */
        public HIDControl GetHIDControl(uint dwVendorID, uint dwProductID, bool bForceRenew = false)
        {
            // The pair is looked up; add and renew keep at most one cached control for each pair.
            var hidControlTmp = hidControls.FirstOrDefault(p => p.GetVendorID() == dwVendorID 
                                                                    && p.GetProductID() == dwProductID);

            // add new to the list
            bool bAddNew = false;
            if (hidControlTmp == null)
            {
                bAddNew = true;
            }
            else if (bForceRenew)
            {
                // The old control is uninitialized and removed before the new one is opened, so
                // the list never holds two controls for one pair.
                RemoveHIDControl(hidControlTmp);
                bAddNew = true;
            }

            if (bAddNew)
            {
                // Null when the device cannot be opened. Nothing is cached then, so the next call
                // tries to open it again. With bForceRenew the old entry is already gone, so a
                // failed renew leaves no entry for this pair.
                hidControlTmp = AddNewHIDControl(dwVendorID, dwProductID);
            }

            return hidControlTmp;
        }   /// GetHIDControl

        /**
        * @brief Adds new HIDControl
        * @return HIDControl instance
        */
        private HIDControl AddNewHIDControl(uint VendorId, uint ProductId)
        {
            MalcolmLegacy.CTPRODUCTIDINFO inf;
            inf = new MalcolmLegacy.CTPRODUCTIDINFO();
            inf.infoProduct.infoProductUSB.dwVendorID = VendorId;
            inf.infoProduct.infoProductUSB.dwProductID = ProductId;

            string strDevicePath = "";

            var hidControlTmp = new HIDControl(inf, strDevicePath, false);

            // Only controls whose open succeeded are cached and returned.
            if (hidControlTmp != null && !hidControlTmp.OpenSucceeded())
            {
                hidControlTmp = null;
            }

            if (hidControlTmp != null)
            {
                // add into HIDControl list
                hidControls.Add(hidControlTmp);
            }

            return hidControlTmp;
        }   /// AddNewHIDControl

        /**
        * @fn public void RemoveHIDControl
        * @brief Removes HIDControl
        * @return void
        */
        public void RemoveHIDControl(HIDControl hidCtrlToRemove)
        {
            // Matched by unique ID, not by reference. The argument must not be null. If no entry
            // matches, nothing is changed.
            HIDControl hidControlTmp = hidControls.FirstOrDefault(p => p.GetUniqueID() == hidCtrlToRemove.GetUniqueID());
            if (hidControlTmp != null)
            {
                // Uninitialized before it leaves the list, so no control is dropped while still
                // initialized.
                hidControlTmp.Uninitialize();

                hidControls.Remove(hidControlTmp);
                hidControlTmp = null;
            }
        }   /// RemoveHIDControl

        /**
        * @brief Gets MacrosMgr
        * @return MacrosMgr instance
        */
        public MacrosMgr GetMacrosMgr(string strDeviceName, CTHIDRpALibrary.ICTHIDRpA hidCtrl, bool bForceRenew = false)
        {
            uint dwVendorID = 1054u;
            uint dwProductID = 0u;

            GetProductID(strDeviceName, ref dwVendorID, ref dwProductID);

            return GetMacrosMgr(dwVendorID, dwProductID, hidCtrl, bForceRenew);
        }

        /**
        * @brief Gets MacrosMgr
        * @param dwVendorID VendorID
        * @param dwProductID ProductID
        * @return MacrosMgr instance
        */
        public MacrosMgr GetMacrosMgr(uint dwVendorID, uint dwProductID, CTHIDRpALibrary.ICTHIDRpA hidCtrl, bool bForceRenew = false)
        {
            // The cache key is the vendor/product pair alone. A cached manager is returned with
            // the hidCtrl it was created with, and the hidCtrl passed here is used only when a new
            // one is made.
            var macrosMgrTmp = macrosMgrs.FirstOrDefault(p => p.GetVendorID() == dwVendorID 
                                                                && p.GetProductID() == dwProductID);

            // add new to the list
            bool bAddNew = false;
            if (macrosMgrTmp == null)
            {
                bAddNew = true;
            }
            else if( bForceRenew)
            {
                RemoveMacrosMgr(macrosMgrTmp);
                bAddNew = true;
            }

            if (bAddNew)
            {
                macrosMgrTmp = AddNewMacrosMgr(dwVendorID, dwProductID, hidCtrl);
            }

            return macrosMgrTmp;
        }   /// GetMacrosMgr
        /**
        * @brief Adds new MacrosMgr
        * @return MacrosMgr instance
        */
        private MacrosMgr AddNewMacrosMgr(uint dwVendorID, uint dwProductID, CTHIDRpALibrary.ICTHIDRpA hidCtrl)
        {
            MacrosMgr macrosMgrTmp = new MacrosMgr(dwVendorID, dwProductID, hidCtrl);
            if (macrosMgrTmp != null)
            {
                // Defaults are read only after initialization. The manager is added to the list
                // only when both calls return, so an exception leaves nothing cached.
                macrosMgrTmp.InitializeMacroMgrCtrl(dwVendorID, dwProductID, "");
                macrosMgrTmp.GetCurrentDefaultSettings();

                // add into MacrosMgr list
                macrosMgrs.Add(macrosMgrTmp);
            }

            return macrosMgrTmp;
        }   /// AddNewMacrosMgr

        /**
        * @fn public void RemoveMacrosMgr
        * @brief Removes MacrosMgr
        * @return void
        */
        public void RemoveMacrosMgr(MacrosMgr macrosMrgToRemove)
        {
            // Matched by unique ID, not by reference. The argument must not be null, and an
            // unknown manager is ignored.
            MacrosMgr macrosMgrTmp = macrosMgrs.FirstOrDefault(p => p.GetUniqueID() == macrosMrgToRemove.GetUniqueID());
            if (macrosMgrTmp != null)
            {
                macrosMgrTmp.Uninitialize();

                macrosMgrs.Remove(macrosMgrTmp);
                macrosMgrTmp = null;
            }
        }   /// RemoveMacrosMgr

        /**
        * @brief Gets product id
        * @param[in] strDeviceName OSD button device name
        * @param[out] dwVendorID VendorID
        * @param[out] dwProductID ProductID
        * @return void
        */
        private void GetProductID(string strDeviceName, ref uint dwVendorID, ref uint dwProductID)
        {
            // The vendor ID is always 1054. A name not listed below leaves the product ID at 0,
            // and callers then look up or open a device with product ID 0.
            dwVendorID = 1054u;
            dwProductID = 0;

            // Names must match exactly and case-sensitively; "Vanguard" gives 1054/12582,
            // "vanguard" gives 1054/0.
            if (strDeviceName == "Vanguard")
            {
                dwProductID = 12582u;
            }
            else if (strDeviceName == "VanguardGer")
            {
                dwProductID = 12584u;
            }
            else if (strDeviceName == "VanguardNor")
            {
                dwProductID = 12585u;
            }
            else if (strDeviceName == "Siege")
            {
                dwProductID = 12583u;
            }
            else if (strDeviceName == "Kratos2")
            {
                dwProductID = 12490u;
            }
            else if (strDeviceName == "Katana")
            {
                dwProductID = 12871u;
            }
        }   /// GetProductID
    }
}

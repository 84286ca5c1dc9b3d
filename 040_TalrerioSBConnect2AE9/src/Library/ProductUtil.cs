/*
 * For the Uoke product only, launches CTDM1.exe from the application base directory with argument
 * DM-1 once per endpoint ID. RunUokePatch checks the product, asks CheckIfRunUokePatch whether the
 * endpoint's key in section DM-1 is unset, launches, then has SetDoNotRunUokePatch store 1 there,
 * both using the INI path from GetUokePatchFilename.
 */
using System.IO;

namespace Talrerio.SBConnect2.AE9.Library
{
    public class ProductUtil
    {
        public static void RunUokePatch(string AEndpointID)
        {
            if (ProductInfo.GetMalcolmProductID() == MalcolmProductID.Uoke)
            {
                if (CheckIfRunUokePatch(AEndpointID))
                {
                    Util.LaunchProcess(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CTDM1.exe"), @"DM-1");

                    // Storing 1 after the launch makes later calls for this endpoint skip it; a
                    // different endpoint ID still gets one launch.
                    SetDoNotRunUokePatch(AEndpointID);
                }
            }
        }
 
        private static bool CheckIfRunUokePatch(string AEndpointID)
        {
            bool sResult = true;

            string sIniFilePath = GetUokePatchFilename();

            if(File.Exists(sIniFilePath))
            {
                string sDefaultValue = @"";

                // A missing key yields the empty default, so any value other than 1 means run.
                sResult = (Util.GetIniFileString(sIniFilePath, @"DM-1", AEndpointID, sDefaultValue) != @"1");
            }

            return sResult;
        }

        private static void SetDoNotRunUokePatch(string AEndpointID)
        {
            string sIniFilePath = GetUokePatchFilename();

            if(!File.Exists(sIniFilePath))
            {
                string sSubDirectoryPath = Path.GetDirectoryName(sIniFilePath);
                if (!Directory.Exists(sSubDirectoryPath))
                {
                    Directory.CreateDirectory(sSubDirectoryPath);
                }

                // Creates an empty UTF-16 file and closes it at once, so the write below updates
                // an existing file.
                new StreamWriter(sIniFilePath, false, System.Text.Encoding.Unicode).Close();
            }

            Util.WriteIniFileString(sIniFilePath, @"DM-1", AEndpointID, @"1");
        }

        private static string GetUokePatchFilename()
        {
            // The file sits under the local application data folder, in Talrerio\ followed by the
            // product's folder name.
            string sModuleAppDataPath = Path.Combine(Util.GetSpecialFolder(Util.SpecialFolderCSIDL.CSIDL_LOCAL_APPDATA), @"Talrerio\" + ProductInfo.GetAppDataFolderName());

            return Path.Combine(sModuleAppDataPath, @"USB_VID_041E_PID_322B.ini");
        }
    }
}

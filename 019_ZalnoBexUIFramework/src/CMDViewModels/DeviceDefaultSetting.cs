/*
 * Loads a JSON file into memory and answers whether a named section is enabled. LoadFile must
 * succeed first; until then GetValue returns false.
 */
using ZalnoBex.UI.Framework.Utils;
using log4net;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    public class DeviceDefaultSetting
    {
        #region Private Varible
        JObject JobjInfo = null;

        #endregion

        #region Function
        public bool LoadFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // Read and parse errors, such as a missing file or malformed JSON, are thrown to the
            // caller rather than turned into false.
            string json = File.ReadAllText(filePath);

            JobjInfo = JObject.Parse(json);
            if (JobjInfo != null)
                return true;

            return false;
        }

        public bool GetValue(string sectionId)
        {

            if ((string.IsNullOrEmpty(sectionId)) || (JobjInfo == null))
            {
                return false;
            }

            if (JobjInfo.ContainsKey(sectionId))
            {
                JToken value = JobjInfo[sectionId];
                // The section must be an object with an "Enable" value convertible to bool;
                // otherwise this cast throws.
                return (bool)value["Enable"];
            }

            return false;
        }
        #endregion
    }
}

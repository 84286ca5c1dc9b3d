/*
 * Maps a property key value back to the name of the static field that defines it and writes the
 * result to the debug log. The single instance is created on first access to Instance. While it is
 * constructed, it gathers the public static PROPERTYKEY fields of six key classes into one list.
 * FindPropertyKey then scans that list in order, logs the first matching field's name and value or
 * a not-found message, and returns nothing.
 */
using Talrerio.Platform.CoreAudio.Externals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talrerio.Platform.Devices.Features.PropKeys
{
    /// <summary>
    /// This class intended for debug use only.
    /// </summary>
    public class PropertyKeyFinder
    {
        /// <summary>
        /// Holds FieldInfo objects rather than values, so each lookup reads the current value of
        /// every field it checks.
        /// </summary>
        private List<FieldInfo> pkList = new List<FieldInfo>();
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static PropertyKeyFinder instance = null;
        public static PropertyKeyFinder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PropertyKeyFinder();
                }

                return instance;
            }
        }

        private PropertyKeyFinder() 
        {
            Initialize();
        }

        private void Initialize()
        {
            // Lookup takes the first match, so if two classes define equal keys, the name logged
            // comes from whichever class is added earlier here.
            EnrichPkFields(typeof(CTTHXCommonPropKeys), pkList);
            EnrichPkFields(typeof(CTInternalPropKeys), pkList);
            EnrichPkFields(typeof(CTTHX20PropKeys), pkList);
            EnrichPkFields(typeof(CTTHX22PropKeys), pkList);
            EnrichPkFields(typeof(CTPropKeys), pkList);
            EnrichPkFields(typeof(DaisyWrpPropKeys), pkList);
        }

        private void EnrichPkFields(Type t, List<FieldInfo> pkList)
        {
            // Keeps only fields whose declared type is exactly PROPERTYKEY, so the companion Guid
            // fields, such as those in DaisyWrpPropKeys, are skipped.
            var pkFieldList = t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(PROPERTYKEY));
            foreach (var pkField in pkFieldList)
            {
                pkList.Add(pkField);
            }
        }

        public void FindPropertyKey(PROPERTYKEY pk)
        {
            // GetValue(null) works because every collected field is static. When no field matches,
            // FirstOrDefault yields null and the not-found branch runs.
            var foundPk = pkList.FirstOrDefault(f => f.GetValue(null).Equals(pk));
            if (foundPk != null)
            {
                Logger.Debug(string.Format("Found property key definition - {0} - {1}", foundPk.Name, foundPk.GetValue(null)));
            }
            else
            {
                Logger.Debug(string.Format("Property key {0} not found in existing property key definitions.", pk));
            }
        }
    }
}

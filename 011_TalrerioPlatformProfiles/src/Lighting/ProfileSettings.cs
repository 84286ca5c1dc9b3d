/*
 * One connection-specific block of a profile's lighting parameters. Profile.SetDevice binds it to
 * a device, and Commit converts the stored Pattern, Direction and DirectionFlag into the library's
 * pattern and direction types before handing them, with Speed and ColorGroups, to the device's
 * SetProfile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Talrerio.Platform.Lighting;
using log4net;
using Newtonsoft.Json;
using System.Reflection;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;

namespace Talrerio.Platform.Profiles.Lighting
{
    public class ProfileSettings : LightingParams
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A private field, so Newtonsoft does not serialize it by default. It must be set through
        /// SetDevice before Commit, which dereferences it.
        /// </summary>
        private LightingDevice lightingDevice;

        public enum ProfileSettingsType
        {
            Internal,
            External
        }

        public ProfileSettingsType Type { get; set; }

        public bool GlobalPattern { get; set; }

        public List<EntityParams> Entities { get; set; }

        /// <summary>
        /// Recomputed from the stored raw values on each read and kept out of the file.
        /// </summary>
        [JsonIgnore]
        public Pattern.Type PatternType
        {
            get { return Talrerio.Platform.Lighting.Pattern.GetType(GlobalPattern, this.Pattern); }
        }

        [JsonIgnore]
        public Direction.Type DirectionType
        {
            get { return Talrerio.Platform.Lighting.Direction.GetType(this.Direction, this.DirectionFlag); }
        }

        public delegate void ProfileSettingsChangedDelegate();

        public event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;

        public ProfileSettings() { }

        public void SetDevice(LightingDevice lightingDevice)
        {
            this.lightingDevice = lightingDevice;
        }

        public void Commit(string id, string subId)
        {
            // PulsateSpeed, Entities and the per-entity parameters are not passed to the device
            // here.
            this.lightingDevice.SetProfile(id, subId, this.PatternType, this.DirectionType, this.Speed, this.ColorGroups);
        }

        public void Retrieve()
        {
        }

        public void Listen(bool bListen)
        {
        }
    }
}

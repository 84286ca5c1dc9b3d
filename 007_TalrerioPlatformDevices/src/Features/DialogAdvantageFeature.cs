/*
 * Maps dialog advantage modes to the uint codes 0 to 3 stored under DialogAdvantageModePropKey.
 * The same mapping is exposed through the generic IMode calls, which accept only the id
 * "DialogAdvantageModeAttributeId" and throw ArgumentException for any other id.
 */
using Talrerio.Platform.Devices.Models;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class DialogAdvantageFeature : BasicToggleableFeature, IDialogAdvantageModeFeature, IMode
    {
        public IDeviceRepositoryKey DialogAdvantageModePropKey { get; set; }

        /// <summary>
        /// Each mode maps to its own distinct code, so lookups in both directions are one-to-one.
        /// </summary>
        private readonly Dictionary<DialogAdvantageMode, UInt32> DialogAdvantageModeDict = new Dictionary<DialogAdvantageMode, uint>
        {
            { DialogAdvantageMode.Off, 0 },
            { DialogAdvantageMode.Normal, 1 },
            { DialogAdvantageMode.Balanced, 2 },
            { DialogAdvantageMode.DialogFocus, 3 }
        };

        public DialogAdvantageFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        { }

        public DialogAdvantageMode GetDialogAdvantageMode()
        {
            var modeInt = DeviceRepository.GetValue<uint>(DialogAdvantageModePropKey);
            // This is a reverse lookup by value: a stored 2 gives Balanced. A code with no entry
            // makes FirstOrDefault return a default pair, whose Key is the enum's zero value.
            var mode = DialogAdvantageModeDict.Where(x => x.Value == modeInt).FirstOrDefault().Key;
            return mode;
        }

        public void SetDialogAdvantageMode(DialogAdvantageMode mode)
        {
            // The dictionary indexer throws KeyNotFoundException for any mode that is not listed.
            DeviceRepository.SetValue<uint>(DialogAdvantageModePropKey, DialogAdvantageModeDict[mode]);
        }

        public int GetMode(string effectId)
        {
            if ("DialogAdvantageModeAttributeId".Equals(effectId))
            {
                // The int returned is the enum's own numeric value, not the device code from the
                // dictionary.
                return (int)GetDialogAdvantageMode();
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public void SetMode(string effectId, int mode)
        {
            if ("DialogAdvantageModeAttributeId".Equals(effectId))
            {
                // Any int is cast without a range check. A value that matches no listed mode then
                // fails in the dictionary lookup inside the setter.
                SetDialogAdvantageMode((DialogAdvantageMode)mode);
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public int GetModeCount(string effectId)
        {
            if ("DialogAdvantageModeAttributeId".Equals(effectId))
            {
                // Always 4, the number of dictionary entries.
                return DialogAdvantageModeDict.Count;
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

    }
}

/*
 * Maps a 1–3 device mode onto a 0–100 slider for one USB HID device, found by vendor and product
 * ID. The constructor registers a device callback. InitializeEffect then fixes the mode range,
 * derives the slider step and reads the current mode. User moves only flag a change through Value;
 * EffectValueCommand later rounds the percentage to a mode and writes it to the device.
 * Device-side changes arrive through the callback and re-read the mode, and both directions
 * re-snap Value to the exact percentage of the mode now held.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq.Expressions;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.HIDMgr;

namespace ZalnoBex.SBConV1.ViewModels
{
    public class FentetiaViewModel : ViewModelBase
    {
        /// <summary>
        /// When false, EffectValueAction and OnEffectValueChanged return at once, so no device
        /// write or re-read happens.
        /// </summary>
        public bool IsActive { get; set; } = true;
        protected bool isEnabled;
        /// <summary>
        /// Set by the Value and RealModeValue setters on a real change; EffectValueAction acts only
        /// while it is set.
        /// </summary>
        protected bool isValueChanged;
        private float realMaximum;
        private float realMinimum = 1f;
        protected int minPercent = 0;
        protected int maxPercent = 100;
        protected int effectValue;
        protected int realModeValue;
        protected float step = 1;
        protected string featureId;
        protected IAggregatedFeature toggleableFeature;

        protected string effectId;
        HIDControl hidCtrl = null;

        /// <summary>
        /// featureId must be set and hidCtrl obtained before InitializeEffect runs, because
        /// InitializeEffect and GetCurrentValue check featureId, and GetCurrentValue queries the
        /// device only when hidCtrl is not null.
        /// </summary>
        public FentetiaViewModel()
        {
            featureId = "FentetiaFeatureId";
            var VendorID = 0x041eU;
            var ProductID = 0x3247U;
            hidCtrl = HIDDeviceManager.Instance.GetHIDControl(VendorID, ProductID, false);
            if (hidCtrl != null)
            {
                // The device reports Fentetia-mode query changes through this callback, so a change
                // made elsewhere is re-read into the slider.
                hidCtrl.SetCBFnVT1728MalcolmSCPQueryParam(CBVT1728MalcolmSCPQueryParam);
            }
            InitializeEffect();
        }

        /// <summary>
        /// The device reports every query-parameter status here; only the Fentetia-mode type
        /// triggers a re-read.
        /// </summary>
        public void CBVT1728MalcolmSCPQueryParam(CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS AData)
        {
            if (AData.paramType == CTHIDRpALibrary.CTHIDVT1728_MALCOLM_SCP_QUERY_PARAM_TYPE.CT_VT1728_MALCOLM_SCP_QUERY_PARAM_TYPE_FENTETIA_MODE)
            {
                GetCurrentValue();
            }
        }

        #region Expose Model Data
        public bool IsEnabled
        {
            get => true;
            set => isEnabled = true;
        }

        public int Maximum
        {
            get => maxPercent;
        }

        public int Minimum
        {
            get => minPercent;
        }

        public float Step
        {
            get => step;
            set
            {
                step = value;
                RaisePropertyChanged(() => Step);
            }
        }

        /// <summary>
        /// The setter only records the change; nothing reaches the device until EffectValueCommand
        /// runs EffectValueAction.
        /// </summary>
        public int Value
        {
            get => effectValue;
            set
            {
                if (effectValue != value)
                {
                    effectValue = value;
                    isValueChanged = true;
                    RaisePropertyChanged(() => Value);
                }
            }
        }
        
        public int RealModeValue
        {
            get => realModeValue;
            set
            {
                if (realModeValue != value)
                {
                    realModeValue = value;
                    isValueChanged = true;
                    RaisePropertyChanged(() => RealModeValue);
                }
            }
        }

        public virtual RelayCommand EffectValueCommand { get; set; }

        public string FeatureId
        {
            get => featureId;
            set
            {
                featureId = value;
                RaisePropertyChanged(() => FeatureId);
            }
        }
        #endregion
        #region Initialization
        protected virtual void InitializeEffect()
        {
            // Calculate reference value
            if ("FentetiaFeatureId".Equals(featureId))
            {
                realMaximum = 3.0f;
                realMinimum = 1.0f;
            }

            // With the 1–3 range, CalculatePercentage(2) = (100 - 0) / (3 - 1) * (2 - 1) + 0.5 =
            // 50.5, truncated to 50, so the slider stops only at 0, 50 and 100 (modes 1, 2, 3).
            step = CalculatePercentage(realMinimum + 1);  // So the whole range will be [min, max]

            GetCurrentValue();

            EffectValueCommand = new RelayCommand(EffectValueAction);
        }
        #endregion

        #region private functions

        /// <summary>
        /// Falls back to mode 0 when the feature id does not match, hidCtrl is null or the query
        /// fails. The percentage is written to the field and announced directly, bypassing the
        /// Value setter's equality check.
        /// </summary>
        private void GetCurrentValue()
        {
            int mode = 0;
            if ("FentetiaFeatureId".Equals(featureId) && hidCtrl!= null)
            {
                float val = 0.0F;
                UInt32 paramType = (UInt32)CTHIDRpALibrary.CTHIDVT1728_MALCOLM_SCP_QUERY_PARAM_TYPE.CT_VT1728_MALCOLM_SCP_QUERY_PARAM_TYPE_FENTETIA_MODE;
                UInt32 dataReservedUInt32 = 0;
                if (hidCtrl.GetVT1728MalcolmSCPQuery(paramType, dataReservedUInt32, ref val))
                {
                    mode = (int)val;
                    Util.PrintDebug("Fentetia mode = " + mode.ToString());
                }
            }

            RealModeValue = mode;
            effectValue = CalculatePercentage(realModeValue);
            RaisePropertyChanged(() => Value);
        }

        /// <summary>
        /// Writes the device only when the mode differs from the one held, but always re-snaps the
        /// slider: a Value of 75 becomes mode 3 and is reset here to 100.
        /// </summary>
        private void SetCurrentValue(int mode)
        {
            if (mode != realModeValue)
            {
                RealModeValue = mode;
                if (hidCtrl != null)
                {
                    float val = mode;
                    UInt32 paramType = (UInt32)CTHIDRpALibrary.CTHIDVT1728_MALCOLM_SCP_QUERY_PARAM_TYPE.CT_VT1728_MALCOLM_SCP_QUERY_PARAM_TYPE_FENTETIA_MODE;
                    UInt32 dataReservedUInt32 = 0;
                    hidCtrl.SetVT1728MalcolmSCPQuery(paramType, dataReservedUInt32, val);
                }
            }
            effectValue = CalculatePercentage(realModeValue);
            RaisePropertyChanged(() => Value);
        }
        protected virtual void OnEffectValueChanged(object paras)
        {
            if (!IsActive)
            {
                return;
            }

            GetCurrentValue();
        }

        /// <summary>
        /// Linear map from mode to percent, rounded by adding 0.5 before the int cast: mode 3 gives
        /// 50 * 2 + 0.5 = 100.5, so 100. Any exception leaves the result 0.
        /// </summary>
        protected int CalculatePercentage(double value)
        {
            int percentage = 0;
            try
            {
                percentage = (int)((Maximum - Minimum) / (realMaximum - realMinimum) * (value - realMinimum) + 0.5);
            }
            catch { }
            return percentage;
        }

        /// <summary>
        /// Inverse of CalculatePercentage without rounding: 50 percent gives 2 / 100 * 50 + 1 =
        /// 2.0.
        /// </summary>
        private float CalculateValue(int percent)
        {
            float value = 0F;
            try
            {
                value = ((float)(realMaximum - realMinimum)) / (Maximum - Minimum) * percent + realMinimum;
            }
            catch { }
            return value;
        }
        protected virtual void EffectValueAction(object parameters)
        {
            if (!IsActive)
            {
                return;
            }
            
            if (!isValueChanged || Value < minPercent || Value > maxPercent)
            {
                return;
            }
            // Rounds to the nearest mode: 74 percent gives 2.48 + 0.5 = 2.98, so mode 2; 75 gives
            // 3.0, so mode 3.
            int mode = (int) (CalculateValue(Value)+0.5);
            
            isValueChanged = false;
            SetCurrentValue(mode);
        }
        
        #endregion
    }
}

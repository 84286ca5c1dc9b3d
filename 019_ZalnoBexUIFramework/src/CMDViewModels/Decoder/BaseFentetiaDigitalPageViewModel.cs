/*
 * Presents a device's dynamic range mode as three mutually exclusive check flags, with three
 * commands that write the mode back. InitializeFeature looks up the device-side feature when the
 * object is built. It looks it up again, on the dispatcher, each time the selected endpoints
 * change, and each lookup moves the change-event subscription from the old feature to the new one.
 * Mode values read from the feature pass through GetDynamicRangeMode into GetModeChecked, which
 * sets the flags. The commands go through SetDynamicRangeMode and leave the flags to be updated
 * from the feature's change event.
 */
using System;
using System.Text;
using GalaSoft.MvvmLight;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace ZalnoBex.UI.Framework.CMDViewModels.Decoder
{
    public class BaseFentetiaDigitalPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Captured once, when the type is first initialized, so it is the dispatcher of whichever
        /// thread first touches this class; endpoint-change work is posted to it.
        /// </summary>
        protected static readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private bool isNormalChecked, isFullChecked, isNightChecked;
        /// <summary>
        /// Null when the device exposes no such feature on the render flow; IsPageAvailable mirrors
        /// that.
        /// </summary>
        protected AggregatedFeature aggregatedFentetiaFeature;
        protected int value;

        public RelayCommand NormalClickCommand { get; set; }
        public RelayCommand FullClickCommand { get; set; }
        public RelayCommand NightClickCommand { get; set; }

        public bool IsNormalChecked
        {
            get { return isNormalChecked; }
            set
            {
                if (isNormalChecked != value)
                {
                    isNormalChecked = value;
                    RaisePropertyChanged(() => IsNormalChecked);
                }
            }
        }

        public bool IsFullChecked
        {
            get { return isFullChecked; }
            set
            {
                if (isFullChecked != value)
                {
                    isFullChecked = value;
                    RaisePropertyChanged(() => IsFullChecked);
                }
            }
        }

        public bool IsNightChecked
        {
            get { return isNightChecked; }
            set
            {
                if (isNightChecked != value)
                {
                    isNightChecked = value;
                    RaisePropertyChanged(() => IsNightChecked);
                }
            }
        }

        public BaseFentetiaDigitalPageViewModel(Device device)
            : base(device)
        {
            this.InitializeFeature();
            IsPageAvailable = this.aggregatedFentetiaFeature != null;
            NormalClickCommand = new RelayCommand(NormalClick);
            FullClickCommand = new RelayCommand(FullClick);
            NightClickCommand = new RelayCommand(NightClick);
        }

        /// <summary>
        /// Unsubscribing first stops a replaced feature from still calling OnParameterChanged. The
        /// flags are refreshed only when a feature is found, so if it disappears they keep their
        /// last values.
        /// </summary>
        private void InitializeFeature()
        {
            if (this.aggregatedFentetiaFeature != null)
            {
                this.aggregatedFentetiaFeature.EffectParameterValueChangedHanlder -= this.OnParameterChanged;
            }
            this.aggregatedFentetiaFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "FentetiaFeatureId", EDataFlow.eRender);
            if (this.aggregatedFentetiaFeature != null)
            {
                this.aggregatedFentetiaFeature.EffectParameterValueChangedHanlder += this.OnParameterChanged;
                this.GetModeChecked();
            }
        }

        /// <summary>
        /// The work is posted at DataBind priority so the feature swap and flag updates run on the
        /// captured dispatcher's thread. The page event is raised only when availability actually
        /// flips: false to true gives Added, true to false gives Removed.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                this.InitializeFeature();
                var isPageAvailable = this.aggregatedFentetiaFeature != null;
                if (IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;
                    var type = isPageAvailable ? ProductPageViewModelEventType.Added : ProductPageViewModelEventType.Removed;
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(type, @"resStrFentetia"));
                }

            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Normal maps to RfMod, Full to LineOut and Night to Headphone, and GetModeChecked uses
        /// the same mapping in reverse.
        /// </summary>
        private void NormalClick()
        {
            SetDynamicRangeMode(FentetiaDigitalMode.eFentetiaDigitalModeRfMod);
        }

        private void FullClick()
        {
            SetDynamicRangeMode(FentetiaDigitalMode.eFentetiaDigitalModeLineOut);
        }

        private void NightClick()
        {
            SetDynamicRangeMode(FentetiaDigitalMode.eFentetiaDigitalModeHeadphone);
        }

        /// <summary>
        /// Reads the uint parameter and casts it to the enum. It is called only from
        /// GetModeChecked, which runs only while a feature is set.
        /// </summary>
        private FentetiaDigitalMode GetDynamicRangeMode()
        {
            int mode = (int)this.aggregatedFentetiaFeature?.GetValue<uint>("FentetiaDynamicRangeParameterId");
            return (FentetiaDigitalMode)mode;
        }

        /// <summary>
        /// Does nothing when no feature is set. The flags are not touched here and follow only from
        /// GetModeChecked.
        /// </summary>
        private void SetDynamicRangeMode(FentetiaDigitalMode mode)
        {
            this.aggregatedFentetiaFeature?.SetValue<uint>((uint)mode, "FentetiaDynamicRangeParameterId");
        }

        private void OnParameterChanged(object parameters)
        {
            this.GetModeChecked();
        }

        private void GetModeChecked()
        {
            // Only the flag for the current mode is set and the other two are cleared. An
            // unlisted mode changes nothing.
            switch(GetDynamicRangeMode())
            {
                case FentetiaDigitalMode.eFentetiaDigitalModeLineOut:
                    IsNormalChecked = false;
                    IsNightChecked = false;
                    // The backing field is written and the change raised directly, so the view is
                    // notified even if this flag was already true.
                    isFullChecked = true;
                    RaisePropertyChanged(() => IsFullChecked);
                    break;
                case FentetiaDigitalMode.eFentetiaDigitalModeHeadphone:
                    IsNormalChecked = false;
                    IsFullChecked = false;
                    isNightChecked = true;
                    RaisePropertyChanged(() => IsNightChecked);
                    break;
                case FentetiaDigitalMode.eFentetiaDigitalModeRfMod:
                    IsFullChecked = false;
                    IsNightChecked = false;
                    isNormalChecked = true;
                    RaisePropertyChanged(() => IsNormalChecked);
                    break;
                default:
                    break;
            }
        }
    }
}

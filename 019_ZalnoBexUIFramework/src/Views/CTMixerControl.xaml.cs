/*
 * One mixer line as a WPF control. Its title, volume and mute state live directly in the named
 * XAML elements, so they are read and written through those elements. Slider and mute-button
 * events are re-raised through the control's own events, so a listener gets this control and can
 * read its endpoint and capability properties. Those properties are plain storage that the control
 * itself never reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalnoBex.UI.Framework.ViewModels.Mixer;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// One mixer line: title, volume slider (scalar 0..1) and mute button, plus what the mixer
    /// found the endpoint supports. ValueChanged and MuteButtonClick are raised with this control
    /// as sender.
    /// </summary>
    public partial class CTMixerControl : UserControl
    {
        /// <summary>
        /// Which kind of mixer line this control represents. Stored in MixerControlType and never
        /// read here.
        /// </summary>
        public enum CTMixerControlType
        {
            CTMixerPlayback,
            CTMixerRecording,
            CTMixerTitle,
            CTMixerOutVolOfAudioInput
        }

        /// <summary>
        /// Two-state capability flag, used by balance, mic boost, AGC and retasking.
        /// </summary>
        public enum CTMixerSupportFlag
        {
            CTMixerNotSupported,
            CTMixerSupported
        }

        /// <summary>
        /// Unlike the yes/no flags, listen-to-device also tells which monitoring path is available.
        /// </summary>
        public enum CTMixerListenToDeviceFlag
        {
            CTMixerNotSupported,
            CTMixerHardwareMonitoring,
            CTMixerSoundcoreMonitoring
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        public event RoutedEventHandler MuteButtonClick;

        public CTMixerControlType MixerControlType { get; set; }
        public string MixerEndpointID { get; set; }
        public int MixerEndpointType { get; set; }
        public IntPtr MonitoringHandle { get; set; }
        public bool EnableMixerSettings { get; set; }
        public CTMixerSupportFlag MixerBalance { get; set; }
        public CTMixerSupportFlag MixerMicBoost { get; set; }
        public CTMixerSupportFlag MixerMicAGC { get; set; }
        public CTMixerSupportFlag MixerDeviceRetask { get; set; }
        public CTMixerListenToDeviceFlag MixerListenToDevice { get; set; }
        public MalcolmControlID MalControlID { get; set; }

        public CTMixerControl()
        {
            InitializeComponent();
        }

        public string MixerTitle
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public double MasterVolume
        {
            get { return sldVolume.Value; }
            set { sldVolume.Value = value; }
        }

        public bool IsMute
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state reads as not muted.
            get { return btnMute.IsChecked == true; }
            set { btnMute.IsChecked = value; }
        }

        public bool ShowMuteButton
        {
            get { return btnMute.Visibility == Visibility.Visible; }
            // Collapsed rather than Hidden, so a hidden button takes no layout space. The getter
            // is true only for Visible.
            set { btnMute.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void sldVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's own event args pass through unchanged, old and new values included.
            // Setting MasterVolume from code also fires this, because the slider raises
            // ValueChanged on any Value change.
            ValueChanged?.Invoke(this, e);
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            MuteButtonClick?.Invoke(this, e);
        }
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fentetia.Pcee.Common;
using Fentetia.Interop;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// Interaction logic for SelectorViewDS1PC.xaml
    /// </summary>
    public partial class SelectorViewDS1PC : Window, ISelectorView
    {
        #region data members

        protected MainViewModel viewModel;
        /// <summary>
        /// Set in OnClosing and cleared either on Closed or by the next Deactivated, so the
        /// deactivation that closing itself causes does not lead to a second Close.
        /// </summary>
        private bool closing;

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the SelectorViewDS1PC class.
        /// </summary>
        /// <param name="viewModel"></param>
        public SelectorViewDS1PC(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;
            InitializeComponent();

            // Fills in the active custom profile name once at construction, before either change
            // event has fired.
            GetCustomProfileNames();

            // The displayed name is recomputed whenever the profile list changes or the gateway
            // reports changed custom profiles.
            this.viewModel.Profiles.PropertyChanged +=
                (s, e) => { GetCustomProfileNames(); };
            this.viewModel.Gateway.CustomProfilesChanged +=
                (s, e) => { GetCustomProfileNames(); };
        }

        #endregion

        #region public properties

        public string Trademark
        {
            get { return Pcee.Common.Properties.Resources.IDS_DHT_TRADEMARK; }
        }

        #endregion

        #region event handling (overrides)

        /// <summary>Raises the MouseLeftButtonDown event</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A left press anywhere on the borderless popup drags it; the press is not passed on
            // to the base handler.
            DragMove();
        }

        /// <summary>Raises the Activated event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>Raises the RenderSizeChanged event.</summary>
        /// <param name="sizeInfo">Data for the event</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Right-to-left cultures anchor the popup to the left edge of the work area, others to
            // the right edge. Example: X 0, width 1920, ActualWidth 300 gives Left 1620.
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                Left = SystemParameters.WorkArea.X;
            else
                Left = SystemParameters.WorkArea.X + SystemParameters.WorkArea.Width -
                        ActualWidth;

            // Runs on every size change, so the popup stays bottom-aligned to the work area as its
            // content grows or shrinks.
            Top = SystemParameters.WorkArea.Height - ActualHeight;
        }

        /// <summary>Raises the Deactivated event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // Close the window if the deactivate call is coming frmo the user. If the
            // program sets the focus to something else after loading this window, we don't
            // want to show the window only to close it right away.
            if (!closing)
            {
                Close();
                Close();
            }
            else
                closing = false;
        }

        /// <summary>Raises the Closed event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnClosed(EventArgs e)
        {
            closing = false;
            base.OnClosed(e);
        }

        /// <summary>Raises the Closing event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag is set before the base call so that a Deactivated raised while the window
            // closes is recognised.
            closing = true;
            base.OnClosing(e);
        }

        #endregion

        #region ISelectorView Members

        void ISelectorView.Show()
        {
            Show();
            // Activate gives the popup focus, so clicking elsewhere raises Deactivated, which
            // closes it.
            Activate();
        }

        /// <summary>
        /// Forwards the interface event to Window.Closed so that MainViewModel learns when the real
        /// window has closed.
        /// </summary>
        event EventHandler ISelectorView.Closed
        {
            add { base.Closed += value; }
            remove { base.Closed -= value; }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Open the DORVEFEN Headphone Profile Editor
        /// </summary>
        /// <param name="sender"> The object fires the event</param>
        /// <param name="e">MouseButtonEventArgs</param>
        protected void OnVisualizer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OnGearButtonClick(sender, e);
            // Marked handled so the MouseUp goes no further up the element tree after the gear
            // action.
            e.Handled = true;
        }

        /// <summary>
        /// Open the editor, if it's installed. Otherwise show the about text.
        /// </summary>
        /// <param name="sender"> The object fires the event</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnGearButtonClick(object sender, RoutedEventArgs e)
        {
            // Without an editor, the gear only toggles the Main panel between visible and
            // collapsed.
            if (viewModel.IsEditorInstalled)
                viewModel.OpenEditor();
            else if (Main.Visibility == Visibility.Visible)
                Main.Visibility = Visibility.Collapsed;
            else
                Main.Visibility = Visibility.Visible;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Get custom profile names
        /// </summary>
        private void GetCustomProfileNames()
        {
            // Ids of 4 and above count as custom. The indexing below expects the first two such
            // entries to be Custom 1 and Custom 2, in that order. A stored name equal to the
            // default English text is replaced by the localized resource: "Custom 1" shows
            // IDS_CUSTOM_1, while a name such as "Bass" is kept.
            var customProfiles = viewModel.Gateway.GetProfiles().Where(x => x.Id >= 4).ToList();
            if(viewModel.Gateway.ActiveProfile == (int)Profiles.UDCustom1 )
                viewModel.Profiles.ActiveProfileName = (customProfiles[0].Name!="Custom 1") ? customProfiles[0].Name : Pcee.Common.Properties.Resources.IDS_CUSTOM_1;
            if( viewModel.Gateway.ActiveProfile == (int)Profiles.UDCustom2 )
                viewModel.Profiles.ActiveProfileName = (customProfiles[1].Name!="Custom 2") ? customProfiles[1].Name : Pcee.Common.Properties.Resources.IDS_CUSTOM_2;
        }
        #endregion
    }
}

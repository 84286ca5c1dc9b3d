using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Fentetia.Pcee.Common;
using Fentetia.Pcee.Common.Controls;
using System.Windows.Controls;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// Interaction logic for SelectorView.xaml
    /// </summary>
    public partial class SelectorView : Window, ISelectorView
    {
        #region data members

        private MainViewModel viewModel;
        /// <summary>
        /// Set in OnClosing and consumed by Closed or by the next Deactivated, so closing does not
        /// trigger another Close.
        /// </summary>
        private bool closing;

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the SelectorView class.
        /// </summary>
        /// <param name="viewModel"></param>
        public SelectorView(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;
            InitializeComponent();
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
            DragMove();
        }

        /// <summary>Raises the Activated event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The spectrum is sampled at the view model's period only while the popup is active.
            // OnDeactivated stops it.
            Visualizer.Start(
                TimeSpan.FromMilliseconds(viewModel.VisualizationSamplingPeriod),
                () => SpectrumValues.FromVisualizationData(viewModel.GetVisualizationData()));
        }

        /// <summary>Raises the RenderSizeChanged event.</summary>
        /// <param name="sizeInfo">Data for the event</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Leaves a 5-pixel gap from the right of the work area. Example: width 1920 and
            // ActualWidth 300 give Left 1615.
            Left = SystemParameters.WorkArea.Width - (ActualWidth + 5);
            Top = SystemParameters.WorkArea.Height - ActualHeight;
        }

        /// <summary>Raises the Deactivated event.</summary>
        /// <param name="e">Data for the event</param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Stopped before the window may close, so sampling does not outlive focus.
            Visualizer.Stop();

            // Close the window if the deactivate call is coming from the user. If the
            // program sets the focus to something else after loading this window, we
            // don't want to show the window only to close it right away.
            if (!closing)
                Close();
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
            // Set before the base call so the Deactivated raised while closing is recognised.
            closing = true;
            base.OnClosing(e);
        }

        #endregion

        #region ISelectorView Members

        void ISelectorView.Show()
        {
            Show();
            // Activate gives focus, so clicking elsewhere deactivates and closes the popup.
            Activate();
        }

        event EventHandler ISelectorView.Closed
        {
            add { base.Closed += value; }
            remove { base.Closed -= value; }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Open the editor, if it's installed. Otherwise show the about text.
        /// </summary>
        /// <param name="sender"> The object fires the event</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnGearButtonClick(object sender, RoutedEventArgs e)
        {
            if (viewModel.IsEditorInstalled)
                viewModel.OpenEditor();
            else
            {
                Main.Visibility = Main.Visibility == Visibility.Visible ?
                    Visibility.Collapsed : Visibility.Visible;

                // About is visible exactly when Main is collapsed, so each click swaps the two
                // panels.
                About.Visibility = Main.Visibility == Visibility.Collapsed ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}

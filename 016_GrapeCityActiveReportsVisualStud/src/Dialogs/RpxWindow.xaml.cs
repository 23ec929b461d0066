/*
 * Hosts the converter dialog. The constructor builds an RpxViewModel with this window's Close as
 * its close action, makes it the DataContext, and watches its property changes to keep the log box
 * scrolled to the end. The remaining code drives a custom maximize/restore button and keeps the
 * content inside the work area when maximized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using Microsoft.VisualStudio.PlatformUI;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
    /// <summary>
    /// WPF MVVM dialog for converting ARx projects and reports.
    /// </summary>
    public partial class RpxWindow : DialogWindow
    {
        public RpxWindow(
            IList<IConvertableProjectItem> items,
            IConversionRunner runner,
            string solutionFolder,
            _DTE dte)
        {
            // Must run first, because it creates the named elements _upgradeLog and _rootBorder
            // that the handlers below use.
            InitializeComponent();

            var viewModel = new RpxViewModel(
                items,
                runner,
                solutionFolder,
                dte,
                closeWindow: Close);

            DataContext = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Returns null if DataContext is later replaced by something other than an RpxViewModel.
        /// </summary>
        internal RpxViewModel ViewModel => DataContext as RpxViewModel;

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RpxViewModel.LogText))
            {
                // Every appended log entry triggers this, so the newest text stays in view.
                _upgradeLog?.ScrollToEnd();
            }
        }

        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                // When maximized, set border margin so content stays within visible work area
                var workArea = SystemParameters.WorkArea;
                // The margin adds the resize border to the space the taskbar takes on each side.
                // Example: on a 1920x1080 primary screen with a 40-pixel bottom taskbar,
                // WorkArea.Bottom is 1040, so the bottom margin is the border plus 40.
                var borderThickness = SystemParameters.WindowResizeBorderThickness;
                _rootBorder.Margin = new Thickness(
                    borderThickness.Left + workArea.Left,
                    borderThickness.Top + workArea.Top,
                    borderThickness.Right + (SystemParameters.PrimaryScreenWidth - workArea.Right),
                    borderThickness.Bottom + (SystemParameters.PrimaryScreenHeight - workArea.Bottom));
            }
            else
            {
                _rootBorder.Margin = new Thickness(0);
            }

            base.OnStateChanged(e);
        }

        private void OnMaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            // Toggles between the two states; the OnStateChanged override then adjusts the margin.
            WindowState = WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }
    }
}

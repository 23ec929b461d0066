/*
 * Exposes the RpxWindow view model's logger and handler methods as the IConversionUI callbacks, so
 * the converter layer reports package and item progress straight into the dialog. Each property
 * builds its delegate from the view model at the time it is read. Show makes the IDE main window
 * the owner and opens the dialog modally.
 */
using System;
using System.Windows;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Dialogs;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// VS-specific IConversionUI backed by the RpxWindow dialog.
	/// Bridges the plain-C# converter layer with the WPF UI.
	/// </summary>
	internal sealed class VsConversionUI : IConversionUI
	{
		private readonly RpxWindow _window;

		public VsConversionUI(RpxWindow window)
		{
			_window = window;
		}

		/// <summary>
		/// Read through the window on every access, so the handlers bind to whichever view model
		/// the window holds when read.
		/// </summary>
		private RpxViewModel ViewModel => _window.ViewModel;

		public IReferencesLogger Logger => ViewModel.Logger;

		public EventHandler<PackageManagerEventArgs> LogNugetUninstalling => ViewModel.HandleNugetUninstalling;
		public EventHandler<PackageManagerEventArgs> LogNugetUninstalled => ViewModel.HandleNugetUninstallSuccess;
		public EventHandler<PackageManagerEventArgs> LogNugetInstalling => ViewModel.HandleNugetInstalling;
		public EventHandler<PackageManagerEventArgs> LogNugetInstalled => ViewModel.HandleNugetInstallSuccess;
		public EventHandler<PackageManagerEventArgs> LogNugetFailure => ViewModel.HandleNugetFailure;

		public EventHandler<ReportConverterEventArgs> LogItemConverted => ViewModel.HandleItemConverted;
		public EventHandler<ReportConverterEventArgs> LogItemFail => ViewModel.HandleItemFail;
		public EventHandler<ReportConverterEventArgs> LogItemConverting => ViewModel.HandleItemConverting;
		public EventHandler<ReportConverterEventArgs> LogProjectSkipped => ViewModel.HandleProjectSkipped;

		public EventHandler<TargetFrameworkUpdatedEventArgs> LogTargetFrameworkUpdated => ViewModel.HandleTargetFrameworkUpdated;

		public void Show()
		{
			// If Application.Current is null the owner is null and the dialog opens without an
			// owner window.
			_window.Owner = Application.Current?.MainWindow;
			_window.ShowModal();
		}
	}
}

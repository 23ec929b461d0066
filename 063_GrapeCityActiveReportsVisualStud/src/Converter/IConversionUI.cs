using System;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Interface for conversion UI.
    /// </summary>
    /// <remarks>This interface is used to create conversion UI.</remarks>
    public interface IConversionUI
    {
        /// <summary>
        /// Gets <see cref="IReferencesLogger"/> object.
        /// </summary>
        IReferencesLogger Logger { get; }
        /// <summary>
        /// Handlers that the package and conversion steps raise so the UI can log each stage.
        /// </summary>
        EventHandler<PackageManagerEventArgs> LogNugetUninstalling { get; }
        EventHandler<PackageManagerEventArgs> LogNugetUninstalled { get; }
        EventHandler<PackageManagerEventArgs> LogNugetInstalling { get; }
        EventHandler<PackageManagerEventArgs> LogNugetInstalled { get; }
        EventHandler<PackageManagerEventArgs> LogNugetFailure { get; }
        EventHandler<ReportConverterEventArgs> LogItemConverted { get; }
        EventHandler<ReportConverterEventArgs> LogItemFail { get; }
        EventHandler<ReportConverterEventArgs> LogItemConverting { get; }
        EventHandler<ReportConverterEventArgs> LogProjectSkipped { get; } 
        /// <summary>
        /// Logs target framework changes reported during conversion.
        /// </summary>
        EventHandler<TargetFrameworkUpdatedEventArgs> LogTargetFrameworkUpdated { get; }
        /// <summary>
        /// Shows the conversion UI and updates status/log data.
        /// </summary>
        void Show();
    }
}

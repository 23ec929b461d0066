/*
 * Supplies an IConversionUI that shows and records nothing. The logger is null, every log handler
 * is a shared do-nothing delegate, and Show is empty. This lets a step that requires a conversion
 * UI run silently, as the package update after report conversion does.
 */
using System;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Цей об'єкт призначений для тихого розв'язання залежностей пакункiв NuGet
    /// </summary>
    internal sealed class NullConversionUI : IConversionUI
    {
        /// <inheritdoc/>
        public IReferencesLogger? Logger => null;

        /// <summary>
        /// Each delegate is created once and returned by every property of the matching event-args
        /// type, so callers can invoke any handler without checking for null.
        /// </summary>
        private static readonly EventHandler<PackageManagerEventArgs> NoOpPkg = (_, __) => { };
        private static readonly EventHandler<ReportConverterEventArgs> NoOpRpt = (_, __) => { };
        private static readonly EventHandler<TargetFrameworkUpdatedEventArgs> NoOpTfw = (_, __) => { };

        public EventHandler<PackageManagerEventArgs> LogNugetUninstalling => NoOpPkg;
        public EventHandler<PackageManagerEventArgs> LogNugetUninstalled => NoOpPkg;
        public EventHandler<PackageManagerEventArgs> LogNugetInstalling => NoOpPkg;
        public EventHandler<PackageManagerEventArgs> LogNugetInstalled => NoOpPkg;
        public EventHandler<PackageManagerEventArgs> LogNugetFailure => NoOpPkg;
        public EventHandler<ReportConverterEventArgs> LogItemConverted => NoOpRpt;
        public EventHandler<ReportConverterEventArgs> LogItemFail => NoOpRpt;
        public EventHandler<ReportConverterEventArgs> LogItemConverting => NoOpRpt;
        public EventHandler<ReportConverterEventArgs> LogProjectSkipped => NoOpRpt;
        public EventHandler<TargetFrameworkUpdatedEventArgs> LogTargetFrameworkUpdated => NoOpTfw;
        /// <summary>
        /// Nothing is displayed, so calling this has no visible effect.
        /// </summary>
        public void Show()
        {
        }
    }
}

/*
 * Adds an OWIN app builder extension that creates default reporting settings, lets the caller
 * adjust them, builds a reporting services configuration from them and registers the viewer
 * middleware under their prefix.
 */
using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using Owin;

namespace GrapeCity.ActiveReports.Aspnet.Viewer
{
    public static class WebHostBuilderExtensions
    {
        [Obsolete("This is obsolete, use UseReportViewer instead")]
        public static IAppBuilder UseReporting(this IAppBuilder builder, Action<ReportingSettings> configure = default)
        {
            var reportingSettings = ReportingSettings.CreateDefault();
            // A null callback keeps the defaults. Changes must happen here, before the
            // configuration is built from the settings.
            configure?.Invoke(reportingSettings);
            var reportingServices = ReportingServices.CreateConfiguration(reportingSettings, false, null);
            GrapeCity.ActiveReports.Aspnet.Viewer.Middleware.ViewerRegistration.Configure(builder, reportingServices, reportingSettings.Prefix);

            return builder;
        }
    }
}

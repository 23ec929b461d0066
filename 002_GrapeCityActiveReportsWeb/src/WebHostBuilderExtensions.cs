using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Internal;
using System.Web;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// Методы расширения для <see cref="HttpApplication"/>.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public static class WebHostBuilderExtensions
    {
        /// <summary>
        /// Добавляет поддержку отчетов для Application.
        /// </summary>
        public static HttpApplication UseReporting(this HttpApplication builder, Action<ReportingSettings> configure = null)
        {
            ReportingSettings settings = ReportingSettings.CreateDefault();
            configure?.Invoke(settings);
            UseProxyReportStore(settings);
            var config = ReportingServices.CreateConfiguration(settings, true, null);
            // Routes are registered without a leading slash, so a prefix of "/reporting" becomes
            // "reporting".
            ViewerRoutes.Configure(builder, config, settings.Prefix.TrimStart('/'));
            return builder;
        }

        private static void UseProxyReportStore(this ReportingSettings settings)
        {
            // This configuration is built before UseCustomStore replaces the store, so it still
            // resolves reports from the user's own settings.
            var userConfig = ReportingServices.CreateConfiguration(settings, true, null);
            var codeBasedService = new ReportLocator(null, string.Empty);
            settings.UseCustomStore(x =>
            {
                // A request tied to a viewer never falls through to other stores. If nothing is
                // registered under its id, null is returned.
                if (WebViewer.TryGetViewerId(x, out var viewerId))
                {
                    // A registered report instance takes precedence over a resolver for the same
                    // viewer id.
                    if (ReportRegistry.Instance.Reports.TryGetValue(viewerId, out var report))
                    {
                        return report;
                    }

                    if (ReportRegistry.Instance.Resolvers.TryGetValue(viewerId, out var resolver))
                    {
                        return resolver.ResolveReport();
                    }

                    return null;
                }

                // Code-based reports are tried first, and the configured store is consulted only
                // when that returns null.
                return codeBasedService.GetReport(x) ?? (object)userConfig.GetReport(x);
            });
        }
    }
}

using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Internal;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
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
            var storeLocator = UseProxyReportStore(settings);
            var config = ReportingServices.CreateConfiguration(settings, true, null);
            config = new ReportingServices(new ProxyReportSource(config.ReportsService, storeLocator), config.StreamBufferFactory, config.Renderings, config.IsWebForms);
            // Routes are registered without a leading slash, so a prefix of "/reporting" becomes
            // "reporting".
            ViewerRoutes.Configure(builder, config, settings.Prefix.TrimStart('/'));
            return builder;
        }

        private static Func<string, ResourceLocator> UseProxyReportStore(this ReportingSettings settings)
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
            // A report that the configured store gives reads its resources through that store's own locator (the file
            // store's is based on its folder, so a relative data file is read beside the report, not the working folder).
            return x => WebViewer.TryGetViewerId(x, out _) || codeBasedService.GetReport(x) != null ? null : userConfig.ReportsService.GetResourceLocator(x);
        }

        /// <summary>
        /// The route's reports as the proxy store gives them, with the configured store's locator for its own reports.
        /// </summary>
        private sealed class ProxyReportSource : IReportSource
        {
            private readonly IReportSource _proxy;
            private readonly Func<string, ResourceLocator> _storeLocator;

            public ProxyReportSource(IReportSource proxy, Func<string, ResourceLocator> storeLocator)
            {
                _proxy = proxy;
                _storeLocator = storeLocator;
            }

            public object GetReport(string reportId) => _proxy.GetReport(reportId);

            public ResourceLocator GetResourceLocator(string reportId) => _storeLocator(reportId) ?? _proxy.GetResourceLocator(reportId);
        }
    }
}

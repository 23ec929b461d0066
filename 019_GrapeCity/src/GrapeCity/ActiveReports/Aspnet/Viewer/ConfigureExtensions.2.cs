using GrapeCity.ActiveReports.Aspnet.Viewer.Middleware;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer;
using Owin;
using System;

namespace GrapeCity.ActiveReports.Aspnet.Viewer
{
    /// <summary>
    /// Defines extension methods for registering middlewares for <see cref="IAppBuilder"/>.
    /// </summary>
    public static class ConfigureExtensions
    {
        /// <summary>
        /// Adds Active ASP.NET Report Viewer middlewares to the pipeline with the specified configuration action.
        /// </summary>
        /// <param name="app">The <see cref="IAppBuilder"/> to add middleware to.</param>
        /// <param name="configAction">Configures the Report Viewer middleware.</param>
        public static void UseReportViewer(this IAppBuilder app, Action<ReportViewerConfiguration> configAction)
        {
            // invoke the config action
            var configuration = new ReportViewerConfiguration();
            // The callback runs exactly once, before the services are built, so any changes it
            // makes are seen by CreateReportingServices and by the prefix used below.
            configAction(configuration);
            // create reporting services
            var services = ReportingServices.CreateReportingServices(configuration, false, null);
            // configure middleware
            ViewerRegistration.Configure(app, services, configuration.Prefix);
        }

        /// <summary>
        /// Adds Active ASP.NET Report Viewer middlewares to the pipeline with the specified custom API.
        /// </summary>
        /// <param name="app">The <see cref="IAppBuilder"/> to add middleware to.</param>
        /// <param name="customApi">A custom implementation of <see cref="IReportViewerBackendApi"/>.</param>
        public static void UseReportViewer(this IAppBuilder app, IReportViewerBackendApi customApi)
        {
            // create reporting services
            var services = ReportingServices.CreateReportingServices(customApi, false, null);
            // A custom API may leave Settings null; a default settings object then provides the
            // prefix that scopes the viewer routes.
            var settings = customApi.Settings ?? new ReportViewerSettings();
            // configure middleware
            ViewerRegistration.Configure(app, services, settings.Prefix);
        }
    }
}

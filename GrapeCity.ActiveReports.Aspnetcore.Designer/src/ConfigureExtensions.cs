/*
 * Registers routing services and wires a report designer backend into the ASP.NET Core pipeline.
 * The callback overload builds a backend API from a configuration that the callback fills in, and
 * both public overloads then lead into one private method. That method wraps the API in a
 * DataSourceContext and, unless told not to, mounts a report viewer that takes its report,
 * resource, data-provider and configuration sources from the designer API. It then adds
 * error-handling middleware and registers the designer routes under the settings prefix.
 */
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer
{
    public static class ConfigureExtensions
    {
        public static IServiceCollection AddReportDesigner(this IServiceCollection services)
        {
            // UseRouter in DesignerRoutes.Configure relies on the routing services added here.
            return services.AddRouting();
        }

        public static void UseReportDesigner(this IApplicationBuilder app, Action<ReportDesignerConfiguration> configAction)
        {
            var config = new ReportDesignerConfiguration();
            // The callback must run before CreateBackendApi so that its settings shape the API.
            configAction(config);
            var api = config.CreateBackendApi();
            // When the callback sets no viewer configuration, a default one is used.
            app.UseReportDesigner(api, config.ViewerConfig ?? new ReportViewerConfiguration());
        }

        public static void UseReportDesigner(this IApplicationBuilder app, IReportDesignerBackendApi api)
            => app.UseReportDesigner(api, new ReportViewerConfiguration());

        private static void UseReportDesigner(this IApplicationBuilder app, IReportDesignerBackendApi api, ReportViewerConfiguration viewerConfig)
        {
            var backend = DataSourceContext.Create(api);

            // Null settings fall back to a fresh ReportDesignerSettings, which supplies both
            // OmitViewerConfiguration and Prefix.
            var settings = api.Settings ?? new ReportDesignerSettings();
            if (!settings.OmitViewerConfiguration)
            {
                app.ConfigureReportViewer(api, viewerConfig);
            }
            // This is registered after the viewer and before the license check and router added by
            // DesignerRoutes.Configure.
            app.UseMiddleware<ErrorHandlingMiddleware>();
            DesignerRoutes.Configure(app, backend, settings.Prefix);
        }

        private static void ConfigureReportViewer(this IApplicationBuilder app,
            IReportDesignerBackendApi api, ReportViewerConfiguration viewerConfig)
        {
            // The viewer loads reports and descriptors through the designer API, so both work
            // against the same report source.
            viewerConfig.UseReportProvider(api.LoadReport, api.GetReportDescriptor);
            viewerConfig.UseResourceProvider(api.GetResource);
            // The designer's provider entries as the configuration's (as DataSourceContext hands them on).
            if (api.Settings.DataProviders != null) viewerConfig.UseDataProviders(api.Settings.DataProviders.Select(p =>
                new Configuration.DataProviderInfo(p.InvariantName, p.AssemblyQualifiedName, p.AdapterAssemblyQualifiedName)).ToArray());
            // The viewer's configuration is replaced only when the designer API supplies a
            // provider.
            if (api.ConfigurationProvider != null) viewerConfig.UseConfig(api.ConfigurationProvider);
            // The viewer backend is built only after every provider above is set, so it includes
            // all of them.
            app.UseReportViewer(viewerConfig.CreateBackendApi());
        }
    }
}

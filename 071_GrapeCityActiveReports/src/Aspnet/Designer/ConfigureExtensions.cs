using GrapeCity.ActiveReports.Aspnet.Designer.Routing;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Aspnet.Viewer;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;
using Owin;
using System;

namespace GrapeCity.ActiveReports.Aspnet.Designer
{
	public static class ConfigureExtensions
	{
		public static void UseReportDesigner(this IAppBuilder app, Action<ReportDesignerConfiguration> configAction)
		{
			var cfg = new ReportDesignerConfiguration();
			// The caller fills the configuration before the backend is built from it.
			configAction(cfg);
			var api = cfg.CreateBackendApi();
			app.UseReportDesigner(api);
		}

		public static void UseReportDesigner(this IAppBuilder app, IReportDesignerBackendApi api)
		{
			var restEndpointsApi = DataSourceContext.Create(api);
			// A backend without settings falls back to the defaults, which include the viewer.
			var settings = api.Settings ?? new ReportDesignerSettings();

			if (!settings.OmitViewerConfiguration)
			{
				ConfigureReportViewer(app, api);
			}
			// Registered after the viewer, on the app's pipeline; each designer route's own
			// pipeline also adds this step, so exceptions thrown by its handler pass through it.
			app.Use<ErrorHandlingMiddleware>();
			ReportApiRoutes.Configure(app, restEndpointsApi, settings.Prefix);
		}

		static void ConfigureReportViewer(IAppBuilder app, IReportDesignerBackendApi api)
		{
			//We just pass the same handlers to the viewer - otherwise it will not know how to load reports by given paths
			app.UseReportViewer(viewerConfig =>
			{
				// The viewer gets the designer's own load, descriptor and resource handlers, so it
				// resolves the same report paths.
				viewerConfig.UseReportProvider(new GetReportFn(api.LoadReport), new GetReportDescriptorFn(api.GetReportDescriptor));
				viewerConfig.UseResourceProvider(new GetResourceFn(api.GetResource));
			});

		}
	}

}

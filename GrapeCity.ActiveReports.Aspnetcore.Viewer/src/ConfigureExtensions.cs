using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.ActiveReports.Web.Viewer.Exporting;
using System;
using System.IO;
using GrapeCity.ActiveReports.Web.Viewer;
using GrapeCity.ActiveReports.Wrappers;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using GrapeCity.ActiveReports.Web.Viewer.Implementation.JsonConverters;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Middleware;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	/// <summary>
	/// Extensions to simplify report viewer configuration
	/// </summary>
	public static class ConfigureExtensions
	{
		/// <summary>
		/// Shared by every call in the process and set only by AddReportViewer. It stays null if
		/// that was never called or found no instance or factory, and then every connection string
		/// lookup yields null.
		/// </summary>
		private static IConfiguration Configuration { get; set; }

		/// <summary>
		/// Adds ActiveReports report viewer services
		/// </summary>
		/// <param name="services">Services collection.</param>
		/// <returns>Same instance of services collection</returns>
		public static IServiceCollection AddReportViewer(this IServiceCollection services)
		{
			// Looks up the first IConfiguration registration before the provider is built.
			var configDescriptor = services.FirstOrDefault(sd => sd.ServiceType == typeof(IConfiguration));
			if (configDescriptor != null)
			{
				var config = configDescriptor.ImplementationInstance as IConfiguration;
				// The factory is invoked with no service provider.
				if (config == null && configDescriptor.ImplementationFactory != null) 
					config = configDescriptor.ImplementationFactory(null) as IConfiguration;
				Configuration = config;
			}
			return services.AddRouting();
		}

		/// <summary>
		/// Adds ActiveReports report viewer middleware to application pipeline
		/// </summary>
		/// <param name="app">Application builder</param>
		/// <param name="configAction">Configuration action</param>
		public static void UseReportViewer(this IApplicationBuilder app, Action<ReportViewerConfiguration> configAction)
		{
			var config = new ReportViewerConfiguration();
			configAction(config);
			var hostingEnv = app.ApplicationServices.GetRequiredService<Microsoft.AspNetCore.Hosting.IWebHostEnvironment>();

			// The settings from configAction are already applied when the services are created.
			var reportingServices = ReportingServices.CreateReportingServices(
				config,
				hostingEnv?.ContentRootPath == null ? null : new DirectoryInfo(hostingEnv.ContentRootPath),
				nodc: false,
				name => Configuration?.GetConnectionString(name)
				);

			ViewerBootstrapper.Configure(app, reportingServices, config.Prefix);
		}

		/// <summary>
		/// Adds ActiveReports report viewer middleware to application pipeline
		/// </summary>
		/// <param name="app">Application builder</param>
		/// <param name="customApi">Api implementation. Custom methods or filled Settings</param>
		public static void UseReportViewer(this IApplicationBuilder app, IReportViewerBackendApi customApi)
		{
			var hostingEnv = app.ApplicationServices.GetRequiredService<Microsoft.AspNetCore.Hosting.IWebHostEnvironment>();

			var reportingServices = ReportingServices.CreateReportingServices(
				customApi,
				hostingEnv?.ContentRootPath == null ? null : new DirectoryInfo(hostingEnv.ContentRootPath),
				nodc: false,
				name => Configuration?.GetConnectionString(name)
			);
			// Without settings, the default ReportViewerSettings supplies the route prefix.
			var settings = customApi.Settings ?? new ReportViewerSettings();
			ViewerBootstrapper.Configure(app, reportingServices, settings.Prefix);
		}
	}
}

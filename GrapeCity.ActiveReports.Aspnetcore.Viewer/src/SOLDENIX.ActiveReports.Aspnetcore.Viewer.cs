namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
  using System;
  using Microsoft.Extensions.Configuration;
  using Microsoft.Extensions.DependencyInjection;
  using GrapeCity.ActiveReports.Web.Viewer;
  using System.Linq;
  using GrapeCity.ActiveReports.Aspnetcore.Viewer.Endpoints;
  using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
  using Microsoft.AspNetCore.Builder;

  /// <summary>
  /// Provides a set of extensions methods for <see cref="IServiceCollection"/>.
  /// </summary>
  public static class ConfigureExtensions
  {
    /// <summary>
    /// Holds the configuration found by AddReportViewer; stays null when none was registered, and
    /// every UseReportViewer call reads it through the connection string callback.
    /// </summary>
    private static IConfiguration Configuration { get; set; }

    /// <summary>
    /// Adds services for the Report Viewer for ASP.NET Core to an <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">Service collection used for registering Report Viewer specific services.</param>
    /// <returns>Interface that can be used to configure aspects of the endpoint routing system.</returns>
    public static IServiceCollection AddReportViewer(this IServiceCollection services)
    {
            // Takes the first IConfiguration registration, so AddReportViewer must run after the
            // configuration is registered or no connection strings are found.
            var cnf = services.FirstOrDefault(sd => sd.ServiceType == typeof(IConfiguration));
            if (cnf != null)
            {
                var conf = cnf.ImplementationInstance as IConfiguration;
                // A factory registration has no instance; it is invoked with a null provider,
                // which only works for factories that ignore the provider argument.
                if (conf == null && cnf.ImplementationFactory != null)
                    conf = cnf.ImplementationFactory(null) as IConfiguration;
                Configuration = conf;
            }
      // Routing services are required by the endpoints that ViewerSetup maps later.
      return services.AddRouting();
    }

    /// <summary>
    /// Adds middleware for the Report Viewer for ASP.NET Core to the <see cref="IApplicationBuilder"/>.
    /// </summary>
    /// <remarks>
    /// Call this method in your <c>Startup.cs</c> file when initializing the ASP.NET Core pipeline. 
    /// </remarks>
    /// <param name="app">The <see cref="IApplicationBuilder"/> containing HTTP API request delegate configuration.</param>
    /// <param name="configAction">Configuration action which accepts default configuration object as argument.</param>
    public static void UseReportViewer(this IApplicationBuilder app, Action<ReportViewerConfiguration> configAction)
    {
      var config = new ReportViewerConfiguration();
      configAction(config);

      // The resolver is evaluated per lookup, so it sees Configuration as set at that time; with
      // no configuration every connection string resolves to null.
      var reportingServices = ReportingServices.CreateReportingServices(config, false,
        (name) => Configuration?.GetConnectionString(name));
      ViewerSetup.Configure(app, reportingServices, config.Prefix);
    }

    /// <summary>
    /// Adds middleware for the Report Viewer for ASP.NET Core to the <see cref="IApplicationBuilder"/>.
    /// </summary>
    /// <remarks>
    /// Call this method in your <c>Startup.cs</c> file when initializing the ASP.NET Core pipeline. 
    /// </remarks>
    /// <param name="app">The <see cref="IApplicationBuilder"/> containing HTTP API request delegate configuration.</param>
    /// <param name="customApi">Interface used to implemented custom backend functionality.</param>
    public static void UseReportViewer(this IApplicationBuilder app, IReportViewerBackendApi customApi)
    {
      var reportingServices = ReportingServices.CreateReportingServices(customApi, false,
        (name) => Configuration?.GetConnectionString(name));
      // A backend without settings falls back to default settings, which supply the route prefix.
      var settings = customApi.Settings ?? new ReportViewerSettings();
      ViewerSetup.Configure(app, reportingServices, settings.Prefix);
    }
  }
}

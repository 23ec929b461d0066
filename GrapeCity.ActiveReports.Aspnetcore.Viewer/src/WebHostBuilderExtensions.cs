/*
 * Registers routing and saves the application's IConfiguration in a static property, then mounts
 * the report controllers under the configured prefix. Connection strings are read from that saved
 * configuration each time they are requested, so AddReporting has to run first or every lookup
 * gives null.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using SOLDENIX.ActiveReports.Aspnetcore.Viewer.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
    public static class WebHostBuilderExtensions
    {
        /// <summary>
        /// Shared by every caller in the process; a later AddReporting call replaces it.
        /// </summary>
        private static IConfiguration Configuration { get; set; }

        [Obsolete("This is obsolete, use AddReportViewer instead")]
        public static IServiceCollection AddReporting(this IServiceCollection services)
        {
            // Find the implementation instance of the descriptor
            var descriptor = services.FirstOrDefault(sd => sd.ServiceType == typeof(IConfiguration));
            if (descriptor is not null)
            {
                // Check the implementation only if the service was added
                // using the Add{LIFETIME}<TSERVICE>(TIMPLEMENTATION instance) method
                var configuration = descriptor.ImplementationInstance as IConfiguration;
                // When only a factory was registered, it is called with a null service provider to
                // get the instance.
                if (configuration is null && descriptor.ImplementationFactory is not null)
                {
                    configuration = descriptor.ImplementationFactory(null) as IConfiguration;
                }
                // Set to null when the descriptor was registered by implementation type only.
                Configuration = configuration;
            }
            return services.AddRouting();
        }

        [Obsolete("This is obsolete, use UseReportViewer instead")]
        public static IApplicationBuilder UseReporting(this IApplicationBuilder builder, Action<ReportingSettings> configure = null)
        {
            var settings = ReportingSettings.CreateDefault();
            // The callback runs after the defaults are created, so it can override them.
            configure?.Invoke(settings);
            // The lambda reads Configuration when it is called, not when it is built.
            var services = ReportingServices.CreateConfiguration(settings, false, name => Configuration?.GetConnectionString(name));
            Controllers.Configure(builder, services, settings.Prefix);
            return builder;
        }
    }
}

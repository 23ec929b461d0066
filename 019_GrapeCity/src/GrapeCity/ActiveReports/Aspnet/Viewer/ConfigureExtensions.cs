/*
 * Registers a report viewer in an OWIN pipeline through two IAppBuilder extension methods. Each
 * method builds a ReportingServices instance and passes it, with a route prefix, to app.Configure.
 * That instance gets the application's physical root directory when HttpRuntime.AppDomainAppPath
 * is set, and null otherwise. One overload takes its settings from a ReportViewerConfiguration
 * that the caller fills in a callback. The other takes them from a custom backend API object.
 */
using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Shared;
using GrapeCity.ActiveReports.Web.Viewer;
using Owin;
using System.IO;
using Microsoft.Owin.Builder;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Handlers;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Helpers;
using GrapeCity.ActiveReports.Rdl;
using Microsoft.Owin.Hosting;
using GrapeCity.ActiveReports.Web.Shared;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System.Text.Json;
using GrapeCity.ActiveReports.Gdi;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Web.Viewer.Messages;
using MResponse = GrapeCity.ActiveReports.Web.Viewer.Messages.Response;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Attributes;
using System.Web;
using Microsoft.Owin.Host.SystemWeb;
using GrapeCity.ActiveReports.Web.Shared.Services.Barcode;
using GrapeCity.ActiveReports.Web.Shared.Services;
using GrapeCity.ActiveReports.Web.Shared.Extensions;

namespace GrapeCity.ActiveReports.Aspnet.Viewer
{
    /// <summary>
    /// Extensions for AppBuilder
    /// </summary>
    public static class ConfigureExtensions
    {
#pragma warning disable CS1591
        /// <summary>
        /// Configures middleware in the provided <see cref="IAppBuilder"/> instance.
        /// </summary>
        /// <param name="app">Data to configure.</param>
        /// <param name="configAction">Action for viewer configuration.</param>
        public static void UseReportViewer(this IAppBuilder app, Action<ReportViewerConfiguration> configAction)
        {
            var config = new ReportViewerConfiguration();
            // The callback runs before the services are created, so every value it sets, including
            // Prefix, is in place when CreateReportingServices reads the configuration. A null
            // configAction throws here.
            configAction.Invoke(config);
            // The null check keeps DirectoryInfo from being constructed with null, which would
            // throw, when no application path is available.
            var reportingServices = ReportingServices.CreateReportingServices(config, HttpRuntime.AppDomainAppPath == null ? null : new DirectoryInfo(HttpRuntime.AppDomainAppPath));
            app.Configure(reportingServices, config.Prefix);

        }
        /// <summary>
        /// Configures middleware in the provided <see cref="IAppBuilder"/> instance.
        /// </summary>
        /// <param name="app">Data to configure.</param>
        /// <param name="customApi">Custom api instance.</param>
        public static void UseReportViewer(this IAppBuilder app, IReportViewerBackendApi customApi)
        {
            var reportingServices = ReportingServices.CreateReportingServices(customApi, HttpRuntime.AppDomainAppPath == null ? null : new DirectoryInfo(HttpRuntime.AppDomainAppPath));
            // If the custom API exposes no settings, a new ReportViewerSettings supplies the
            // prefix instead.
            var settings = customApi.Settings ?? new ReportViewerSettings();
            app.Configure(reportingServices, settings.Prefix);
        }
#pragma warning restore CS1591
    }
}

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Text.Json;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Services;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Configuration;
using SOLDENIX.ActiveReports.Aspnetcore.Designer.Internal;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer
{
	/// <summary>
	/// Provides extension methods for WebHost.
	/// </summary>
	public static class WebHostBuilderExtensions
	{
		/// <summary>
		/// Configures WebHost.
		/// </summary>
		/// <param name="builder">The Microsoft.AspNetCore.Builder.IApplicationBuilder to configure.</param>
		/// <param name="configure">The delegate that configures the designer settings.</param>
		[Obsolete("This is obsolete, use UseReportDesigner instead")]
		public static IApplicationBuilder UseDesigner(this IApplicationBuilder builder, 
			Action<DesignerSettings> configure = null)
		{
			// The prefix is set before configure runs, so a delegate can still override it.
			var settings = new DesignerSettings() { Prefix = "/api" };
			// The current directory is used as the file store by default. A later UseCustomStore
			// in configure takes precedence, because CreateConfiguration checks the resources
			// service first.
			settings.UseFileStore(new DirectoryInfo(Directory.GetCurrentDirectory()));
			configure?.Invoke(settings);
			// This throws when neither a resources service nor a file store is configured.
			var options = settings.CreateConfiguration();
			// The error middleware is registered before the designer endpoints, so it wraps them
			// in the pipeline.
			builder.UseMiddleware<ErrorHandlingMiddleware>();
			// The settings prefix is read after configure, so the delegate's value is the one
			// used.
			DesignerConfigurator.Configure(builder, options, settings.Prefix);
			return builder;
		}

		/// <summary>
		/// Adds a report designer to the specified <see cref="IServiceCollection"/>.
		/// </summary>
		/// <param name="services">Specifies the contract for a collection of service descriptors.</param>
		/// <returns>
		/// An <see cref="IServiceCollection"/> that can be used to further configure report designer.
		/// </returns>
		[Obsolete("This is obsolete, use AddReportDesigner instead")]
		public static IServiceCollection AddDesigner(this IServiceCollection services)
		{
			// AddRouting is added to support the endpoint routing 
			// https://github.com/aspnet/AspNetCore/issues/15538
			return services.AddRouting();
		}
	}
}

using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Ollama.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Extensions
{
	/// <summary>
	/// Represents DI services extension for Ollama connector.
	/// </summary>
	public static class OllamaServiceCollectionExtensions
	{
		/// <summary>
		/// Adds Ollama DataRegionsBuilder.
		/// </summary>
		/// <param name="services">The <see cref="IServiceCollection" /> to configure.</param>
		/// <param name="configAction">A delegate to run configuration actions.</param>
		/// <returns>The same instance of the <see cref="IServiceCollection"/> type.</returns>
		public static IServiceCollection AddOllama(this IServiceCollection services, Action<OllamaConfiguration> configAction)
		{
			if (configAction is null)
			{
				throw new ArgumentNullException(nameof(configAction), "The configuration action must not be null.");
			}

			// Options are resolved when the builder is first constructed, so later Configure calls
			// before that still apply.
			services.Configure(configAction);
			// TryAdd keeps any IDataRegionsBuilder registered earlier; the singleton shares one
			// core across all callers.
			services.TryAddSingleton<IDataRegionsBuilder, OllamaDataRegionsBuilder>();

			return services;
		}
	}
}

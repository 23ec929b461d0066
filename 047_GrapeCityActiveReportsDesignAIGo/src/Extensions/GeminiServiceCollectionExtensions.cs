/*
 * Registers Gemini in a dependency-injection container. The caller's action configures
 * GeminiConfiguration options. GeminiDataRegionsBuilder becomes the singleton IDataRegionsBuilder
 * and reads those options through its IOptions constructor.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.ActiveReports.Design.AI.Google.Configuration;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using System;

namespace GrapeCity.ActiveReports.Design.AI.Google.Extensions
{
    public static class GeminiServiceCollectionExtensions
    {
        public static IServiceCollection AddGemini(
            this IServiceCollection services,
            Action<GeminiConfiguration> configAction)
        {
            // The check runs before anything is registered, so a null action leaves the collection
            // unchanged.
            if (configAction == null)
            {
                throw new ArgumentNullException(nameof(configAction), "The configuration action must not be null.");
            }

            services.Configure<GeminiConfiguration>(configAction);

            // TryAdd keeps any IDataRegionsBuilder that is already registered, so calling
            // AddGemini after another provider does not replace that provider.
            services.TryAddSingleton<IDataRegionsBuilder, GeminiDataRegionsBuilder>();

            return services;
        }
    }
}

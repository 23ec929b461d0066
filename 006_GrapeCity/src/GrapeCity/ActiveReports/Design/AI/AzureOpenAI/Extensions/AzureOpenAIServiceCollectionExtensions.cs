using GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Configuration;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;

namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Extensions
{
    /// <summary>
    /// Provides convenient methods for registration AI Assistant services.
    /// </summary>
    public static class AzureOpenAIServiceCollectionExtensions
    {
        /// <summary>
        /// Registers AI Assistant with using Azure OpenAI services for the specified <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">Service collection for registration service dependencies.</param>
        /// <param name="configAction">Configuration action to create configuration from settings.</param>
        public static IServiceCollection AddAzureOpenAI(this IServiceCollection services, Action<AzureOpenAIConfiguration> configAction)
        {
            // Only the action is checked; a null services collection fails on the extension calls
            // below.
            if (configAction == null)
                throw new ArgumentNullException(nameof(configAction), "The configuration action must not be null.");

            services.Configure(configAction);

            // TryAdd leaves any builder already registered in place, so an earlier registration
            // wins. As a singleton, one builder and its lazily created core serve every request.
            services.TryAddSingleton<IDataRegionsBuilder, AzureOpenAIDataRegionsBuilder>();

            return services;
        }
    }
}

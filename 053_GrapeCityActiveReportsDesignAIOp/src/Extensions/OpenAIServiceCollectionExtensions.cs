/*
 * Registers the OpenAI data region builder with dependency injection. The configuration action is
 * stored as options, which the builder's options constructor reads later. The builder is added as
 * the IDataRegionsBuilder singleton.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.OpenAI.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Extensions
{
    public static class OpenAIServiceCollectionExtensions
    {
        public static IServiceCollection AddOpenAI(this IServiceCollection services, Action<OpenAIConfiguration> configAction)
        {
            if (configAction == null)
            {
                throw new ArgumentNullException(nameof(configAction),"The configuration action must not be null.");
            }

            services.Configure(configAction);

            // TryAdd leaves any IDataRegionsBuilder registered earlier in place, so this call does
            // not replace an existing builder.
            services.TryAddSingleton<IDataRegionsBuilder, OpenAIDataRegionsBuilder>();

            return services;
        }
    }
}

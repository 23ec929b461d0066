/*
 * Creates an OpenAI data region builder from raw settings. Nothing is checked here; Model and
 * ApiKey are validated only when the builder's core is first used.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI
{
    public sealed class OpenAIDataRegionsBuilderFactory : IDataRegionsBuilderFactory
    {
        public IDataRegionsBuilder Create(NameValueCollection settings)
        {
            return new OpenAIDataRegionsBuilder(settings);
        }
    }
}

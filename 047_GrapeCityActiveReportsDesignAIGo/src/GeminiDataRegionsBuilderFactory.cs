/*
 * Creates a GeminiDataRegionsBuilder straight from a settings collection without dependency
 * injection. The settings are not checked until the builder's BuilderCore is first read.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;
using GrapeCity.ActiveReports.Design.AI.Google.I;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.AI.Google
{
    public sealed class GeminiDataRegionsBuilderFactory : IDataRegionsBuilderFactory
    {
        public IDataRegionsBuilder Create(NameValueCollection settings)
        {
            return new GeminiDataRegionsBuilder(settings);
        }
    }
}

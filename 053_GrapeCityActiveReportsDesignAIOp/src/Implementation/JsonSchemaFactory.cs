/*
 * Picks the schema builder that matches the data region type and builds a JSON schema from the
 * request's fields; ExecutionSettingsFactory uses the result as the response format.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal static class JsonSchemaFactory
    {
        public static string CreateJsonSchema(BuildSettings buildSettings)
        {
            // A new builder is made on each call, so no state carries over between requests. Types
            // other than Chart, Table and Tablix give an empty string.
            switch (buildSettings.DataRegionBuilderType)
            {
                case DataRegionBuilderType.Chart:
                    return new ChartSchemaBuilder().Build(buildSettings.Fields);
                case DataRegionBuilderType.Table:
                    return new TableSchemaBuilder().Build(buildSettings.Fields);
                case DataRegionBuilderType.Tablix:
                    return new TablixSchemaBuilder().Build(buildSettings.Fields);
                default:
                    return string.Empty;
            }
        }
    }
}

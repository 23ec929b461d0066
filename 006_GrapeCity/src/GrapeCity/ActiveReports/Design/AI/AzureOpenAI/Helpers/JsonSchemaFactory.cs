/*
 * Maps a data region type to its schema builder and returns the JSON schema text that the builder
 * produces from the settings' fields.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using Contracts.Specification.DataRegionsBuilder;

    internal static class JsonSchemaFactory
    {
        public static string CreateJsonSchema(BuildSettings buildSettings)
        {
            switch (buildSettings.DataRegionBuilderType)
            {
                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Chart:
                    return new ChartSchemaBuilder().Build(buildSettings.Fields);

                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Table:
                    return new TableSchemaBuilder().Build(buildSettings.Fields);

                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Tablix:
                    return new TablixSchemaBuilder().Build(buildSettings.Fields);
            }

            // Any other region type yields an empty string instead of an exception, while a null
            // buildSettings fails at the switch with NullReferenceException.
            return string.Empty;
        }
    }
}

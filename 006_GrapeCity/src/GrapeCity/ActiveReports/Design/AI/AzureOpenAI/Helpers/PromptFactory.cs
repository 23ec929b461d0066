/*
 * Maps a data region type to its prompt builder and returns the prompt text built from the whole
 * build settings, not only their fields as the schema factory uses.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using Contracts.Specification.DataRegionsBuilder;
    using Core.DataRegionsBuilder.SchemasAndPrompts;

    internal static class PromptFactory
    {
        public static string CreatePrompt(BuildSettings buildSettings)
        {
            switch (buildSettings.DataRegionBuilderType)
            {
                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Chart:
                    return new ChartPromptBuilder().Build(buildSettings);

                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Table:
                    return new TablePromptBuilder().Build(buildSettings);

                case Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Tablix:
                    return new TablixPromptBuilder().Build(buildSettings);
            }

            // Any other region type yields an empty string instead of an exception.
            return string.Empty;
        }
    }
}

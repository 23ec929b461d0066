/*
 * Builds the prompt text by passing the whole build settings to the prompt builder that matches
 * the data region type. OpenAIDataRegionsBuilder passes CreatePrompt to its builder core as the
 * getPrompt callback. Unknown types give an empty prompt.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal static class PromptFactory
    {
        public static string CreatePrompt(BuildSettings buildSettings)
        {
            switch (buildSettings.DataRegionBuilderType)
            {
                case DataRegionBuilderType.Chart:
                    return new ChartPromptBuilder().Build(buildSettings);
                case DataRegionBuilderType.Table:
                    return new TablePromptBuilder().Build(buildSettings);
                case DataRegionBuilderType.Tablix:
                    return new TablixPromptBuilder().Build(buildSettings);
                default:
                    return string.Empty;
            }
        }
    }
}

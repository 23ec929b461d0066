/*
 * Supplies prompt builders for charts, tables and tablixes, each returning its own resource
 * template from GetPrompt; PromptFactory picks one by data region type and calls Build on it.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using Core.DataRegionsBuilder.SchemasAndPrompts;

    internal sealed class ChartPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt() => AzureOpenAIResources.ChartPromptTemplate;
    }

    internal sealed class TablePromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt() => AzureOpenAIResources.TablePromptTemplate;
    }

    internal sealed class TablixPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt() => AzureOpenAIResources.TablixPromptTemplate;
    }
}

/*
 * Supplies the chart prompt template to the inherited field-based Build; PromptFactory picks this
 * class for Chart requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class ChartPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return OpenAIResources.ChartPromptTemplate;
        }
    }
}

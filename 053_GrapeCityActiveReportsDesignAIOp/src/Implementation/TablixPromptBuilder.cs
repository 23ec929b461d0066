/*
 * Supplies the tablix prompt template to the inherited field-based Build; PromptFactory picks this
 * class for Tablix requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class TablixPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return OpenAIResources.TablixPromptTemplate;
        }
    }
}

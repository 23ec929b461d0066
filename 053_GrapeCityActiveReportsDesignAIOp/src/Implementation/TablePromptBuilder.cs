/*
 * Supplies the table prompt template to the inherited field-based Build; PromptFactory picks this
 * class for Table requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class TablePromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return OpenAIResources.TablePromptTemplate;
        }
    }
}

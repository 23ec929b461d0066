/*
 * Supplies the chart JSON schema template to the inherited field-based Build; JsonSchemaFactory
 * picks this class for Chart requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class ChartSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return OpenAIResources.ChartJsonSchemaTemplate;
        }
    }
}

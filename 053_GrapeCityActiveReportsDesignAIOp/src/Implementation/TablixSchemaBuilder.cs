/*
 * Supplies the tablix JSON schema template to the inherited field-based Build; JsonSchemaFactory
 * picks this class for Tablix requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class TablixSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return OpenAIResources.TablixJsonSchemaTemplate;
        }
    }
}

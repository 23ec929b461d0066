/*
 * Supplies the table JSON schema template to the inherited field-based Build; JsonSchemaFactory
 * picks this class for Table requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal sealed class TableSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return OpenAIResources.TableJsonSchemaTemplate;
        }
    }
}

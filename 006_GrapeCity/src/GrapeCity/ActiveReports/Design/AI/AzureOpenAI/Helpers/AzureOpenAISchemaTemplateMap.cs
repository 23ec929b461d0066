/*
 * Supplies JSON schema builders for charts, tables and tablixes, each returning its own resource
 * template from GetJsonSchema; JsonSchemaFactory picks one by data region type and calls Build
 * with the fields.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using Core.DataRegionsBuilder.SchemasAndPrompts;

    internal sealed class ChartSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema() => AzureOpenAIResources.ChartJsonSchemaTemplate;
    }

    internal sealed class TableSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema() => AzureOpenAIResources.TableJsonSchemaTemplate;
    }

    internal sealed class TablixSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema() => AzureOpenAIResources.TablixJsonSchemaTemplate;
    }
}

/*
 * Supplies the chart JSON schema template from the resource class, which JsonSchemaFactory uses
 * through Build for chart requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal sealed class ChartSchemaBuilder : FieldBasedSchemaBuilder

	{
		#region Overrides

		/// <inheritdoc />
		public override string GetJsonSchema()
		{
			return OllamaResources.ChartJsonSchemaTemplate;
		}

		#endregion Overrides
	}
}

/*
 * Supplies the tablix JSON schema template from the resource class, which JsonSchemaFactory uses
 * through Build for tablix requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal sealed class TablixSchemaBuilder : FieldBasedSchemaBuilder
	{
		#region Overrides

		/// <inheritdoc />
		public override string GetJsonSchema()
		{
			return OllamaResources.TablixJsonSchemaTemplate;
		}

		#endregion Overrides
	}
}

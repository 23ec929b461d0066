/*
 * Supplies the table JSON schema template from the resource class, which JsonSchemaFactory uses
 * through Build for table requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal sealed class TableSchemaBuilder : FieldBasedSchemaBuilder

	{
		#region Overrides

		/// <inheritdoc />
		public override string GetJsonSchema()
		{
			return OllamaResources.TableJsonSchemaTemplate;
		}

		#endregion Overrides
	}
}

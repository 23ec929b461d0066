/*
 * Supplies the table prompt template from the resource class, which PromptFactory uses through
 * Build for table requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal sealed class TablePromptBuilder : FieldBasedPromptBuilder

	{
		#region Overrides

		/// <inheritdoc />
		public override string GetPrompt()
		{
			return OllamaResources.TablePromptTemplate;
		}

		#endregion Overrides
	}
}

/*
 * Supplies the tablix prompt template from the resource class, which PromptFactory uses through
 * Build for tablix requests.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal sealed class TablixPromptBuilder : FieldBasedPromptBuilder

	{
		#region Overrides

		/// <inheritdoc />
		public override string GetPrompt()
		{
			return OllamaResources.TablixPromptTemplate;
		}

		#endregion Overrides
	}
}

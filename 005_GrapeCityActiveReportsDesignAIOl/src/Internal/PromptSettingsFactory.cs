/*
 * Supplies the execution settings passed to SemanticKernelBuilderCore for each build. Every call
 * returns a fresh OllamaPromptExecutionSettings with default values.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using Microsoft.SemanticKernel.Connectors.Ollama;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal static class PromptSettingsFactory
	{
		public static OllamaPromptExecutionSettings Build(BuildSettings generationSettings)
		{
			var result = new OllamaPromptExecutionSettings();

			return result;
		}
	}
}

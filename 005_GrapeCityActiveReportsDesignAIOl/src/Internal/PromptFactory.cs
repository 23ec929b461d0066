/*
 * Chooses the prompt text for a build by data region type. The chart, table and tablix prompt
 * builders build it from the whole BuildSettings. Any other type yields an empty string.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal static class PromptFactory
	{
		public static string CreatePrompt(BuildSettings buildSettings) 
		{
			return buildSettings.DataRegionBuilderType switch
			{
				DataRegionBuilderType.Chart => new ChartPromptBuilder().Build(buildSettings),
				DataRegionBuilderType.Table => new TablePromptBuilder().Build(buildSettings),
				DataRegionBuilderType.Tablix => new TablixPromptBuilder().Build(buildSettings),
				_ => String.Empty,
			};
		}
	}
}

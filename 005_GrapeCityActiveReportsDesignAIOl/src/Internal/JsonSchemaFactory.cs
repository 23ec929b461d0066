/*
 * Chooses the JSON schema for a build by data region type. The chart, table and tablix schema
 * builders each produce theirs from the requested fields. Any other type yields an empty string.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal static class JsonSchemaFactory
	{
		public static string CreateJsonSchema(BuildSettings buildSettings)
		{
			// A new builder instance is created per call, so no schema state carries over between
			// builds.
			return buildSettings.DataRegionBuilderType switch
			{
				DataRegionBuilderType.Chart => new ChartSchemaBuilder().Build(buildSettings.Fields),
				DataRegionBuilderType.Table => new TableSchemaBuilder().Build(buildSettings.Fields),
				DataRegionBuilderType.Tablix => new TablixSchemaBuilder().Build(buildSettings.Fields),
				_ => String.Empty,
			};
		}
	}
}

/*
 * Adapts the shared SemanticKernelBuilderCore for Ollama by remembering the settings of the
 * current build. Configure must run before BuildDataRegionsAsync. Each build call stores its
 * settings in GetBuildSettingsFunc and then delegates, so FormatSchemaHandler can read them while
 * the request is sent.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal class OllamaDataRegionsBuilderCore : IDataRegionsBuilderCore
	{
		private SemanticKernelBuilderCore? _semanticKernelBuilderCore;

		public void Configure(SemanticKernelBuilderCore semanticKernelBuilderCore)
		{
			this._semanticKernelBuilderCore = semanticKernelBuilderCore;
		}

		public Func<BuildSettings>? GetBuildSettingsFunc { get; set; }

		public async Task<string> BuildDataRegionsAsync(BuildSettings buildSettings)
		{
			// This is set before delegating, so the HTTP request made during the build sees this
			// call's settings. A later call replaces them.
			this.GetBuildSettingsFunc = () => buildSettings;

			// Throws when Configure has not been called.
			if (this._semanticKernelBuilderCore is null)
			{
				throw new ArgumentNullException(nameof(this._semanticKernelBuilderCore));
			}

			return await this._semanticKernelBuilderCore.BuildDataRegionsAsync(buildSettings);
		}
	}
}

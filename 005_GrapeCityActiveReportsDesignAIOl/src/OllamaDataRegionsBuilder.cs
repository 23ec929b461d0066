/*
 * Public Ollama data regions builder that keeps its settings as a name/value collection, taken
 * either directly or from DI options. The working core is created only on the first BuilderCore
 * access, so bad Model or Endpoint values surface there and not in the constructor. The core chain
 * is: an OllamaDataRegionsBuilderCore that records each build's settings, which in turn wraps a
 * SemanticKernelBuilderCore. That wrapped core runs on a kernel whose HTTP handler reads those
 * recorded settings to add the format schema.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core;
using GrapeCity.ActiveReports.Design.AI.Ollama.Configuration;
using GrapeCity.ActiveReports.Design.AI.Ollama.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.Ollama
{
	/// <summary>
	/// Provides functionality for building data regions.
	/// </summary>
	public sealed class OllamaDataRegionsBuilder : DataRegionsBuilderBase
	{
		/// <summary>
		/// Created once on demand and then reused for every later build.
		/// </summary>
		private IDataRegionsBuilderCore? _core;
		private NameValueCollection? _settings;

		/// <summary>
		/// Initializes a new instance of the <see cref="OllamaDataRegionsBuilder"/> class.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public OllamaDataRegionsBuilder(NameValueCollection settings)
		{
			this._settings = settings;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OllamaDataRegionsBuilder"/> class.
		/// </summary>
		/// <param name="settings">Composition of settings.</param>
		[ActivatorUtilitiesConstructor]
		public OllamaDataRegionsBuilder(IOptions<OllamaConfiguration> settings)
		{
			// Timeout is stored as its decimal string and parsed back by KernelFactory.GetTimeout,
			// so the default 90000 round-trips to 90000 ms. A null Model or Endpoint is added as a
			// null value and rejected later by SettingsValidator.
			this._settings = new NameValueCollection();
			this._settings.Add("Model", settings.Value.Model);
			this._settings.Add("Endpoint", settings.Value.Endpoint);
			this._settings.Add("Timeout", settings.Value.Timeout.ToString());
		}

		private IDataRegionsBuilderCore CreateBuilderCore()
		{
			var baseKernelBuilder = Kernel.CreateBuilder();

			var ollamaSemanticKernelBuilderCore = new OllamaDataRegionsBuilderCore();

			// The lambda captures the wrapper core, so the schema handler reads whatever settings
			// the wrapper's current BuildDataRegionsAsync call stored.
			var semanticKernelBuilderCore = new SemanticKernelBuilderCore(
				KernelFactory.Build(
					baseKernelBuilder,
					this._settings!,
					() => ollamaSemanticKernelBuilderCore.GetBuildSettingsFunc?.Invoke()!),
				PromptSettingsFactory.Build,
				PromptFactory.CreatePrompt);

			// This must run before the core is returned; otherwise BuildDataRegionsAsync throws on
			// its missing inner core.
			ollamaSemanticKernelBuilderCore.Configure(semanticKernelBuilderCore);
			return ollamaSemanticKernelBuilderCore;
		}

		/// <inheritdoc />
		public override IDataRegionsBuilderCore BuilderCore
		{
			get
			{
				// The kernel, HttpClient and settings captured at first access serve all later
				// builds; changing _settings afterwards has no effect.
				if (this._core is null)
				{
					this._core = CreateBuilderCore();
				}

				return this._core;
			}
		}
	}
}

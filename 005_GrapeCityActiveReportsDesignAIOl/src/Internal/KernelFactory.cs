/*
 * Builds a Semantic Kernel whose chat completion talks to Ollama. It first validates the settings
 * and then creates an HttpClient over a FormatSchemaHandler, using the configured endpoint as base
 * address and the configured timeout. That client is wrapped in an OllamaSharp client bound to the
 * configured model and registered on the supplied kernel builder.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal static class KernelFactory
	{
		public static Kernel Build(IKernelBuilder baseKernelBuilder, NameValueCollection settings, Func<BuildSettings> getBuildSettingsFunc)
		{
			if (baseKernelBuilder is null)
			{
				throw new ArgumentNullException(nameof(baseKernelBuilder));
			}

			if (settings is null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			SettingsValidator.Validate(settings);

			// FormatSchemaHandler is a DelegatingHandler, so it needs an InnerHandler before the
			// first send. Here the plain HttpClientHandler makes the actual network call after the
			// body has been rewritten.
			var handler = new FormatSchemaHandler(getBuildSettingsFunc);
			handler.InnerHandler = new HttpClientHandler();
			var httpClient = new HttpClient(handler)
			{
				BaseAddress = new Uri(settings["Endpoint"]!),
				Timeout = TimeSpan.FromMilliseconds(GetTimeout(settings))
			};

			var ollamaClient = new OllamaSharp.OllamaApiClient(httpClient, settings["Model"]!);

			var updatedKernelBuilder = baseKernelBuilder.AddOllamaChatCompletion(ollamaClient);
			var kernel = updatedKernelBuilder.Build();

			return kernel;
		}

		/// <summary>
		/// The timeout is read as milliseconds: "90000" gives 90000 ms, or 90 seconds. A missing or
		/// unparsable value falls back to the same 90000.
		/// </summary>
		private static double GetTimeout(NameValueCollection settings)
		{
			if (!Double.TryParse(settings["Timeout"], out var timeout))
			{
				return 90000d;
			}

			return timeout;
		}
	}
}

/*
 * Builds the Semantic Kernel used for Gemini calls and steers each request toward JSON output that
 * matches a data region schema. KernelFactory validates the settings and registers Google AI
 * Gemini chat completion over an HttpClient whose pipeline passes through GeminiRequestHandler.
 * ExecutionSettingsFactory asks for a JSON response using the schema for the requested region
 * type. GeminiBuilderCore records the current BuildSettings before delegating to
 * SemanticKernelBuilderCore, so the handler can read them when the HTTP request goes out. The
 * handler rewrites JSON bodies to force a JSON response type and adds a schema only when the body
 * lacks one.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Connectors.Google;
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.AI.Google.I
{
    internal static class KernelFactory
    {
        /// <summary>
        /// getBuildSettingsFunc is not called here but later, on each HTTP request. It may
        /// therefore return null if a request is sent before any build has run.
        /// </summary>
        public static Kernel Build(IKernelBuilder baseKernelBuilder, NameValueCollection settings, Func<BuildSettings> getBuildSettingsFunc)
        {
            if(baseKernelBuilder == null)
                throw new ArgumentNullException(nameof(baseKernelBuilder));
            if(settings == null)
                throw new ArgumentNullException(nameof(settings));

            SettingsValidator.Validate(settings);

            // The handler chain ends in a new HttpClientHandler, so after the rewrite the request
            // goes straight to the network.
            var handler = new GeminiRequestHandler(getBuildSettingsFunc) { InnerHandler = new HttpClientHandler() };

            // Model and ApiKey were validated above, and Timeout is in milliseconds. Endpoint is
            // optional, but when given it must be an absolute URI, since the Uri constructor
            // throws otherwise.
            return baseKernelBuilder.AddGoogleAIGeminiChatCompletion(
                                    modelId: settings["Model"], 
                                    apiKey: settings["ApiKey"], 
                                    httpClient: new HttpClient(handler) 
                                    { 
                                        Timeout = TimeSpan.FromMilliseconds(GetTimeout(settings)),
                                        // The service's address is a setting; none keeps the public one.
                                        BaseAddress = string.IsNullOrWhiteSpace(settings["Endpoint"]) ? null : new Uri(settings["Endpoint"])
                                    }).Build();
        }

        /// <summary>
        /// Example: "30000" gives 30 seconds. A missing value or "abc" fails TryParse and yields
        /// 90000, the same default as GeminiConfiguration.
        /// </summary>
        private static double GetTimeout(NameValueCollection settings)
        {
            if(!double.TryParse(settings["Timeout"], out var timeout))
                return 90000;
            return timeout;
        }
    }

    internal static class ExecutionSettingsFactory
    {
        /// <summary>
        /// SemanticKernelBuilderCore calls this for each build. If the connector puts the resulting
        /// schema into the request, GeminiRequestHandler finds responseSchema present and leaves it
        /// alone.
        /// </summary>
        internal static GeminiPromptExecutionSettings Build(BuildSettings generationSettings)
        {
            if(generationSettings == null)
                throw new ArgumentNullException(nameof(generationSettings));

            var fullSchemaJson = SchemaFactory.CreateJsonSchema(generationSettings);

            // Throws for an unrecognized region type, because SchemaFactory then returns an empty
            // string.
            var json = JsonDocument.Parse(fullSchemaJson);

            return new GeminiPromptExecutionSettings
            {
                ResponseSchema = json,
                ResponseMimeType = "application/json"
            };
        }
    }

    /// <summary>
    /// Holds the SemanticKernelBuilderCore given to Configure. It also exposes the settings of the
    /// latest build through GetBuildSettingsFunc, which the kernel's HTTP handler reads.
    /// </summary>
    internal class GeminiBuilderCore : GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core.IDataRegionsBuilderCore
    {
        private GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core.SemanticKernelBuilderCore? _semanticKernelBuilderCore;

        /// <summary>
        /// Must be called before BuildDataRegionsAsync; CreateBuilderCore calls it right after
        /// building the kernel.
        /// </summary>
        public void Configure(GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core.SemanticKernelBuilderCore semanticKernelBuilderCore)
        {
            _semanticKernelBuilderCore = semanticKernelBuilderCore;
        }

        public Func<BuildSettings>? GetBuildSettingsFunc { get; set; }
        public async Task<string> BuildDataRegionsAsync(BuildSettings buildSettings)
        {
            // Set before the await so the handler sees these settings while the request is sent.
            // There is one field per core, so the handler reads whatever the latest call stored.
            GetBuildSettingsFunc = () => { return buildSettings; };

            // Reached only if Configure was never called; the exception names the field.
            if (_semanticKernelBuilderCore is null)
                throw new ArgumentNullException(nameof(_semanticKernelBuilderCore));

            return await _semanticKernelBuilderCore.BuildDataRegionsAsync(buildSettings);
        }
    }

    /// <summary>
    /// Rewrites outgoing Gemini request bodies so that generationConfig always asks for JSON and
    /// carries a response schema when one can be built.
    /// </summary>
    internal sealed class GeminiRequestHandler : DelegatingHandler
    {
        private readonly Func<BuildSettings> _getBuildSettingsFunc;
        internal GeminiRequestHandler(Func<BuildSettings> getBuildSettingsFunc)
        {
            _getBuildSettingsFunc = getBuildSettingsFunc;
        }

        protected async override System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // Only bodies typed application/json are touched; other requests pass through
            // unchanged.
            if (request.Content is not null && request.Content.Headers?.ContentType?.MediaType == "application/json")
            {
                // Reading the content here is why the body is replaced with new content further
                // down rather than forwarded as is.
                var originalJson = await request.Content.ReadAsStringAsync();

                JsonObject? rootNode = null;
                try
                {
                    rootNode = JsonNode.Parse(originalJson)?.AsObject();
                }
                catch (JsonException)
                {
                    // Text that is not valid JSON is sent unchanged instead of failing the
                    // request.
                    rootNode = null;
                }

                if (rootNode is not null)
                {
                    JsonObject generationConfigNode;

                    if (rootNode["generationConfig"] is JsonObject existingConfig)
                    {
                        generationConfigNode = existingConfig;
                    }
                    else
                    {
                        generationConfigNode = new JsonObject();
                        rootNode["generationConfig"] = generationConfigNode;
                    }

                    // Always overwritten, even if the body already named another MIME type.
                    generationConfigNode["responseMimeType"] = "application/json";

                    // An existing schema is kept; a schema is built from the current BuildSettings
                    // only when none is present.
                    if (!generationConfigNode.ContainsKey("responseSchema"))
                    {
                        var buildSettings = _getBuildSettingsFunc?.Invoke();

                        if (buildSettings is not null)
                        {
                            var schemaJson = SchemaFactory.CreateJsonSchema(buildSettings);
                            // The empty schema returned for an unrecognized region type is
                            // skipped, so such requests go out without a schema.
                            if (!string.IsNullOrEmpty(schemaJson))
                            {
                                generationConfigNode["responseSchema"] = JsonNode.Parse(schemaJson);
                            }
                        }
                    }

                    // The new content carries a fresh Content-Type of application/json with a
                    // UTF-8 charset; any other headers on the old content are not copied.
                    request.Content = new StringContent(rootNode.ToJsonString(), Encoding.UTF8, "application/json");
                }
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}

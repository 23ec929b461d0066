// Stand-in for Semantic Kernel's Google connector (not served): only what 047 calls. The chat completion service
// posts the chat to models/{model}:generateContent (the Gemini wire format) under the HTTP client's base address
// when it has one, else under the public Gemini host, and reads the first candidate's text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.Google;

namespace Microsoft.SemanticKernel
{
    public static class GoogleAIKernelBuilderExtensions
    {
        public static IKernelBuilder AddGoogleAIGeminiChatCompletion(this IKernelBuilder builder, string modelId, string apiKey, string serviceId = null, HttpClient httpClient = null)
        {
            builder.Services.AddKeyedSingleton<IChatCompletionService>(serviceId, new GoogleAIGeminiChatCompletionService(modelId, apiKey, httpClient ?? new HttpClient()));
            return builder;
        }
    }
}

namespace Microsoft.SemanticKernel.Connectors.Google
{
    /// <summary>Execution settings of a Gemini call: the answer's MIME type and JSON schema.</summary>
    public sealed class GeminiPromptExecutionSettings : PromptExecutionSettings
    {
        public object ResponseSchema { get; set; }

        public string ResponseMimeType { get; set; }
    }

    public sealed class GoogleAIGeminiChatCompletionService : IChatCompletionService
    {
        private readonly string _modelId;
        private readonly string _apiKey;
        private readonly HttpClient _httpClient;

        public GoogleAIGeminiChatCompletionService(string modelId, string apiKey, HttpClient httpClient)
        {
            _modelId = modelId;
            _apiKey = apiKey;
            _httpClient = httpClient;
            Attributes = new Dictionary<string, object> { ["ModelId"] = modelId };
        }

        public IReadOnlyDictionary<string, object> Attributes { get; }

        public async Task<IReadOnlyList<ChatMessageContent>> GetChatMessageContentsAsync(ChatHistory chatHistory, PromptExecutionSettings executionSettings = null, Kernel kernel = null, CancellationToken cancellationToken = default)
        {
            var body = new JsonObject();
            var contents = new JsonArray();
            foreach (var message in chatHistory)
            {
                var part = new JsonObject { ["parts"] = new JsonArray(new JsonObject { ["text"] = message.Content }) };
                if (message.Role == AuthorRole.System)
                {
                    body["systemInstruction"] = part;
                    continue;
                }
                part["role"] = message.Role == AuthorRole.Assistant ? "model" : "user";
                contents.Add(part);
            }
            body["contents"] = contents;
            if (executionSettings is GeminiPromptExecutionSettings gemini)
            {
                var config = new JsonObject();
                if (gemini.ResponseMimeType != null)
                    config["responseMimeType"] = gemini.ResponseMimeType;
                if (gemini.ResponseSchema != null)
                    config["responseSchema"] = JsonSerializer.SerializeToNode(gemini.ResponseSchema);
                body["generationConfig"] = config;
            }

            var baseAddress = _httpClient.BaseAddress ?? new Uri("https://generativelanguage.googleapis.com/");
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(baseAddress, $"v1beta/models/{_modelId}:generateContent"))
            {
                Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
            };
            request.Headers.Add("x-goog-api-key", _apiKey);
            using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpOperationException(response.StatusCode, text, $"Gemini answered {(int)response.StatusCode}.", null);

            var parts = JsonNode.Parse(text)?["candidates"]?[0]?["content"]?["parts"] as JsonArray;
            var answer = string.Concat(parts?.Select(p => (string)p?["text"]) ?? Enumerable.Empty<string>());
            return new[] { new ChatMessageContent(AuthorRole.Assistant, answer, _modelId) };
        }

        public async IAsyncEnumerable<StreamingChatMessageContent> GetStreamingChatMessageContentsAsync(ChatHistory chatHistory, PromptExecutionSettings executionSettings = null, Kernel kernel = null, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            foreach (var message in await GetChatMessageContentsAsync(chatHistory, executionSettings, kernel, cancellationToken).ConfigureAwait(false))
                yield return new StreamingChatMessageContent(message.Role, message.Content, modelId: _modelId);
        }
    }
}

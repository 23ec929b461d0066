// Stand-in for Semantic Kernel's Ollama connector (not served for this Semantic Kernel): only what 005 calls.
// The chat goes through OllamaSharp's client (its /api/chat wire format) as the kernel's chat completion service.
using Microsoft.Extensions.AI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;
using OllamaSharp;

namespace Microsoft.SemanticKernel
{
    public static class OllamaKernelBuilderExtensions
    {
        public static IKernelBuilder AddOllamaChatCompletion(this IKernelBuilder builder, OllamaApiClient ollamaClient, string serviceId = null)
        {
            builder.Services.AddKeyedSingleton<IChatCompletionService>(serviceId, ((IChatClient)ollamaClient).AsChatCompletionService());
            return builder;
        }
    }
}

namespace Microsoft.SemanticKernel.Connectors.Ollama
{
    /// <summary>Execution settings of an Ollama chat call (the model's defaults).</summary>
    public sealed class OllamaPromptExecutionSettings : PromptExecutionSettings
    {
    }
}

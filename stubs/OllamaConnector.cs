// Stand-in for Microsoft.SemanticKernel.Connectors.Ollama (not served here): the members
// SKKernelService calls. The chat service hands on to OllamaSharp's OllamaApiClient as an
// IChatClient; the settings reach Ollama as temperature, top_p and the extension data's options.
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;
using OllamaSharp;

namespace Microsoft.SemanticKernel.Connectors.Ollama
{
    public sealed class OllamaPromptExecutionSettings : PromptExecutionSettings
    {
        [JsonPropertyName("temperature")]
        public float? Temperature { get; set; }

        [JsonPropertyName("top_p")]
        public float? TopP { get; set; }
    }
}

namespace Microsoft.SemanticKernel
{
    public static class OllamaKernelBuilderExtensions
    {
        public static IKernelBuilder AddOllamaChatCompletion(this IKernelBuilder builder, string modelId, Uri endpoint, string serviceId = null)
        {
            builder.Services.AddKeyedSingleton<IChatCompletionService>(serviceId,
                (_, _) => ((Microsoft.Extensions.AI.IChatClient)new OllamaApiClient(endpoint, modelId)).AsChatCompletionService());
            return builder;
        }
    }
}

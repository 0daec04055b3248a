/*
 * Holds a Semantic Kernel with one Ollama chat service per registered model, plus the wiki, pdf
 * and db plugins, and tracks which model's service is active. Reconfigure must run first: it
 * rebuilds the kernel and resets the active model. Reconfigure, SetActiveModel and StreamChatAsync
 * share one lock, while the plugin helpers read the kernel without it. The helpers invoke kernel
 * functions by plugin and function name, passing arguments keyed by parameter name.
 */
using GalraTia.Services.Plugins;
using Microsoft.Extensions.Logging;
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.Ollama;
using System.Runtime.CompilerServices;

namespace GalraTia.Services
{
    public sealed class SKKernelService
    {
        /// <summary>
        /// Null until the first Reconfigure, and the plugin helpers below assume it has been set.
        /// </summary>
        private Kernel? _kernel;

        /// <summary>Sanitized list of model IDs we actually registered.</summary>
        public IReadOnlyList<string> RegisteredModels { get; private set; } = new List<string>();

        /// <summary>Currently selected SK service id (lowercase).</summary>
        private string _activeServiceId = string.Empty;

        private readonly object _sync = new();

        /// <summary>
        /// Build a fresh kernel with one chat service per model in modelIds.
        /// Each service gets a unique id: lowercase(modelId).
        /// </summary>
        public void Reconfigure(IEnumerable<string> modelIds, string ollamaBaseUrl)
        {
            lock (_sync)
            {
                var builder = Kernel.CreateBuilder();

                // Blank ids are dropped and exact duplicates removed before each remaining id gets
                // a chat service.
                var models = modelIds.Distinct().Where(m => !string.IsNullOrWhiteSpace(m)).ToList();
                foreach (var model in models)
                {
                    builder.AddOllamaChatCompletion(
                        modelId: model,
                        endpoint: new Uri(ollamaBaseUrl),
                        serviceId: model.ToLower()
                    );
                }

                // Plugins are registered by type, so the kernel creates their instances. The names
                // wiki, pdf and db are the plugin names the helpers below pass to InvokeAsync.
                builder.Plugins.AddFromType<WikipediaPlugin>("wiki");
                builder.Plugins.AddFromType<PdfReaderPlugin>("pdf");
                builder.Plugins.AddFromType<DatabasePlugin>("db");


                _kernel = builder.Build();

                // The same non-blank ids as registered above, so only ids with a service behind
                // them can be selected.
                RegisteredModels = models.Select(m => m.ToLower()).ToList();
                // Each rebuild makes the first model active, or none when the list is empty,
                // discarding any earlier SetActiveModel choice.
                _activeServiceId = RegisteredModels.FirstOrDefault() ?? string.Empty;
            }
        }

        public void SetActiveModel(string serviceIdLower)
        {
            lock (_sync)
            {
                // The id must already be lowercase, because the check is an exact match against
                // the lowercased registered ids.
                if (!RegisteredModels.Contains(serviceIdLower))
                    throw new InvalidOperationException($"Model '{serviceIdLower}' not registered in SK.");

                _activeServiceId = serviceIdLower;
            }
        }

        /// <summary>
        /// Streams tokens from the SK chat service identified by _activeServiceId.
        /// Yields incremental TOKEN-ONLY chunks (Content), no role.
        /// </summary>
        public async IAsyncEnumerable<string> StreamChatAsync(
            IEnumerable<(string role, string content)> transcript,
            string userMessage,
            [EnumeratorCancellation] CancellationToken ct = default)
        {
            // The kernel and the active id are read together under the lock, so a concurrent
            // Reconfigure cannot pair the new kernel with the old id.
            Kernel? kernel;
            string activeServiceId;
            lock (_sync)
                (kernel, activeServiceId) = (_kernel, _activeServiceId);

            if (kernel is null) yield break;

            var chat = new ChatHistory();
            chat.AddSystemMessage("You are a helpful AI assistant.");
            // Only user and assistant turns, matched ignoring case, are copied; any other role in
            // the transcript is dropped.
            foreach (var (role, content) in transcript)
            {
                if (role.Equals("user", StringComparison.OrdinalIgnoreCase)) chat.AddUserMessage(content);
                else if (role.Equals("assistant", StringComparison.OrdinalIgnoreCase)) chat.AddAssistantMessage(content);
            }
            chat.AddUserMessage(userMessage);

            // The active id selects the keyed chat service registered for that model in
            // Reconfigure.
            var llm = kernel.GetRequiredService<IChatCompletionService>(activeServiceId);
            var settings = new OllamaPromptExecutionSettings
            {
                Temperature = 0.7f,
                TopP = 0.9f
            };

            // num_predict is Ollama's option for the maximum number of tokens to generate, passed
            // here as 500 through ExtensionData.
            settings.ExtensionData ??= new Dictionary<string, object>();
            settings.ExtensionData["num_predict"] = 500;

            await foreach (var streamedResponse in llm.GetStreamingChatMessageContentsAsync(chat, settings, cancellationToken: ct))
            {
                // Chunks with no text are skipped, so callers receive only token text.
                if (string.IsNullOrEmpty(streamedResponse.Content))
                    continue;
                yield return streamedResponse.Content;
            }
        }
        public async Task<string> CallWikipediaAsync(string query, int maxChars = 800, CancellationToken ct = default)
        {
            // Argument keys bind by name to the target function's parameters, and the cancellation
            // token goes to InvokeAsync.
            var args = new KernelArguments { ["query"] = query, ["maxChars"] = maxChars };
            var result = await _kernel.InvokeAsync("wiki", "SearchExtractAsync", args, ct);
            return result?.ToString() ?? string.Empty;
        }

        public async Task<string> ReadPdfAsync(string filePath, CancellationToken ct = default)
        {
            var args = new KernelArguments { ["filePath"] = filePath };
            var result = await _kernel.InvokeAsync("pdf", "ReadPdf", args, ct);
            return result?.ToString() ?? string.Empty;
        }
        public async Task<string> DB_NaturalLanguageAsync(string question, CancellationToken ct = default)
        {
            // The key matches AskAsync's userQuestion parameter; that function drafts SQL, runs it
            // and returns the model's answer.
            var args = new KernelArguments { ["userQuestion"] = question };
            var result = await _kernel.InvokeAsync("db", "AskAsync", args, ct);
            return result?.ToString() ?? string.Empty;
        }

        public async Task<string> DB_ExecuteSqlAsync(string sql, CancellationToken ct = default)
        {
            // The SQL runs unchanged against the local database, and the result is its
            // pipe-separated text or affected-row count.
            var args = new KernelArguments { ["sqlQuery"] = sql };
            var result = await _kernel.InvokeAsync("db", "ExecuteSqlAsync", args, ct);
            return result?.ToString() ?? string.Empty;
        }

    }
}

/*
 * Exposes one kernel function that turns a query into a short Wikipedia summary using two API
 * calls. A full-text search supplies the top hit's title, then an extracts query fetches that
 * page's plain text, which is cut to maxChars and followed by an article link. Errors come back as
 * text instead of being thrown.
 */
using Microsoft.SemanticKernel;
using System.Net.Http.Json;
using System.Text.Json;

namespace GalraTia.Services.Plugins
{
    public sealed class WikipediaPlugin
    {
        private static readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// The variable is read on every access, so a change to it applies to the next request, and
        /// an unset variable falls back to English Wikipedia.
        /// </summary>
        private static string WikipediaUrl => Environment.GetEnvironmentVariable("GALRATIA_WIKIPEDIA_URL") ?? "https://en.wikipedia.org";

        [KernelFunction("SearchExtractAsync")]
        public async Task<string> SearchExtractAsync(string query, int maxChars = 800, CancellationToken ct = default)
        {
            try
            {
                // 1) Search titles
                string searchUrl =
                    $"{WikipediaUrl}/w/api.php?action=query&list=search&srsearch={Uri.EscapeDataString(query)}&format=json";

                var searchText = await _http.GetStringAsync(searchUrl, ct);
                using var searchDoc = JsonDocument.Parse(searchText);

                // GetProperty throws if the response lacks query or search, and the catch below
                // turns that into an error string.
                var searchArr = searchDoc.RootElement
                                      .GetProperty("query")
                                      .GetProperty("search");

                if (searchArr.GetArrayLength() == 0)
                    return $"No Wikipedia article found for \"{query}\".";

                // Prefer the first search hit
                var topTitle = searchArr[0].GetProperty("title").GetString();

                // 2) Get plain-text extract for the top title
                string extractUrl =
                    $"{WikipediaUrl}/w/api.php?action=query&format=json&prop=extracts&explaintext=true&redirects=1&titles={Uri.EscapeDataString(topTitle!)}";

                var extractText = await _http.GetStringAsync(extractUrl, ct);
                using var extractDoc = JsonDocument.Parse(extractText);

                var pages = extractDoc.RootElement
                                      .GetProperty("query")
                                      .GetProperty("pages");

                // pages is an object keyed by page id. Only one title is requested, so the first
                // entry decides the result and the loop returns from inside it.
                foreach (var p in pages.EnumerateObject())
                {
                    var page = p.Value;

                    if (page.TryGetProperty("missing", out _))
                        return $"No Wikipedia article found for \"{topTitle}\".";

                    var title = page.GetProperty("title").GetString();
                    var extract = page.GetProperty("extract").GetString() ?? string.Empty;

                    if (string.IsNullOrWhiteSpace(extract))
                        return $"No Wikipedia content found for \"{topTitle}\".";

                    // Truncate
                    string summary = extract.Length > maxChars
                        ? extract.Substring(0, maxChars).Trim() + "…"
                        : extract;

                    // Return with a link ref
                    var link = $"{WikipediaUrl}/wiki/{Uri.EscapeDataString(title!.Replace(' ', '_'))}";

                    // With the default 800, a 2,000-character extract keeps its first 800
                    // characters, trimmed, plus an ellipsis. Spaces in the title become
                    // underscores before escaping, so "Albert Einstein" links to
                    // /wiki/Albert_Einstein.
                    return $"{summary}\n\n🔗 Read more: {link}";
                }

                // Fallback (shouldn't hit)
                return $"No Wikipedia article found for \"{query}\".";
            }
            catch (Exception ex)
            {
                // A cancellation through ct also ends up here and comes back as an error string
                // rather than propagating.
                return $"Error fetching Wikipedia: {ex.Message}";
            }
        }
    }
}

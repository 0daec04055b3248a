using System.Net.Http;
using System.Net.Http.Json;
using GalraTia.Models;


// Defines the service for accessing the Ollama API.
public class OllamaApiService
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;

   public OllamaApiService(string baseUrl)
    {
        // Trailing slashes are removed so appending "/api/tags" never yields a double slash.
        _baseUrl = baseUrl.TrimEnd('/');
        _httpClient = new HttpClient();
    }

    /// <summary>
    /// The models installed on the server, from its /api/tags list.
    /// </summary>
    public async Task<List<ModelInfo>> GetInstalledModelsAsync()
    {
        var tags = await _httpClient.GetFromJsonAsync<TagsResponse>($"{_baseUrl}/api/tags");
        // A null body or missing models field gives an empty list, so callers never get null.
        return tags?.models ?? new List<ModelInfo>();
    }

    private class TagsResponse
    {
        public List<ModelInfo> models { get; set; }
    }
}

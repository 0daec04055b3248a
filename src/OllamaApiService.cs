using System.Net.Http;
using System.Net.Http.Json;


// Defines the service for accessing the Ollama API.
public class OllamaApiService
{
    private readonly HttpClient _httpClient;
    private readonly string _baseUrl;

   public OllamaApiService(string baseUrl)
    {
        _baseUrl = baseUrl.TrimEnd('/');
        _httpClient = new HttpClient();
    }
}

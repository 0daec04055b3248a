/*
 * Sends a user message to a llama3 model on the local Ollama server and deserializes the reply
 * text straight into a UserIntentModel. No text around the JSON is stripped, so the reply must be
 * the bare object, and every error is thrown to the caller.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GalraTia.Models;

namespace GalraTia.Services
{
    public class LLMIntentService
    {
        private readonly HttpClient _httpClient = new();

        public async Task<UserIntentModel> GetIntentAsync(string userInput)
        {
            // The keys asked for are UserIntentModel's, as deserialization is case-sensitive.
            var request = new
            {
                model = "llama3:latest",
                prompt = $"Extract intent, expert name, and year (if available) from: {userInput}. Format JSON as: {{ \"intent\": ..., \"expertName\": ..., \"year\": ... }}.",
                stream = false
            };

            var content = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync("http://localhost:11434/api/generate", content);
            // A non-success status throws HttpRequestException here, before the body is parsed.
            response.EnsureSuccessStatusCode();

            var resultString = await response.Content.ReadAsStringAsync();
            var jsonDoc = JsonDocument.Parse(resultString);
            var jsonText = jsonDoc.RootElement.GetProperty("response").GetString();

            return JsonSerializer.Deserialize<UserIntentModel>(jsonText);
        }
    }
}

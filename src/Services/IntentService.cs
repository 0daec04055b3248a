/*
 * Extracts intent, expert name and year from a user message by prompting a llama3 model through
 * Ollama's generate endpoint, then pulling the first JSON object out of its reply. The HttpClient
 * comes from the caller, but the request uses an absolute URL, so the client's base address plays
 * no part. Every failure, from transport to JSON, is written to the console and turned into a
 * default UserIntentModel, so callers never see an exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using GalraTia.Models;

namespace GalraTia.Services
{
    public class IntentService
    {
        private readonly HttpClient _httpClient;
        private readonly string _model = "llama3:latest";

        public IntentService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<UserIntentModel> ExtractIntentAsync(string userInput)
        {
            var prompt = $@"You are an assistant that extracts structured JSON data from a user's message.
Return only this JSON format:

{{
  ""intent"": """",      // e.g., getPublications, getCongressTalks
  ""expertName"": """",  // Full expert name exactly as mentioned
  ""year"": """"         // 4-digit year if provided, otherwise empty
}}

Now extract for:
User: ""{userInput}""";

            var content = new StringContent(JsonSerializer.Serialize(new
            {
                model = _model,
                prompt = prompt,
                stream = false
            }), Encoding.UTF8, "application/json");

            try
            {
                var response = await _httpClient.PostAsync("http://localhost:11434/api/generate", content);

                var resultString = await response.Content.ReadAsStringAsync();

                var ollamaResponse = JsonSerializer.Deserialize<OllamaResponse>(resultString);
                // A missing reply becomes "{}", which the regex below still matches, giving a
                // model with default values.
                var json = ollamaResponse?.response ?? "{}";

                // The lazy match runs from the first { to the next }, dropping any prose around
                // the object: 'Sure: {"intent":"x"} Done' yields '{"intent":"x"}'. A nested object
                // would end at its first inner }.
                var match = Regex.Match(json, @"\{[\s\S]*?\}");
                if (match.Success)
                {
                    return JsonSerializer.Deserialize<UserIntentModel>(match.Value);
                }

                return new UserIntentModel();
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error extracting intent: " + ex.Message);
                return new UserIntentModel();
            }
        }
        /// <summary>
        /// Only the "response" field of the server's JSON is read, and the lowercase property name
        /// matches that key exactly.
        /// </summary>
        private class OllamaResponse
        {
            public string response { get; set; }
        }
    }
}

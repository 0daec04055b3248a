/*
 * Posts a question to the remote ask endpoint as a JSON body with a "question" field and returns
 * the answer text or a short message.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GalraTia.Services
{
    public class ApiChatService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Read on every access, so a changed GALRATIA_API_URL applies to the next call; the ask
        /// path is appended to whichever base is used.
        /// </summary>
        private static string ApiUrl => (Environment.GetEnvironmentVariable("GALRATIA_API_URL") ?? "https://expert-api.example") + "/api/GalraTia/Ask";

        public ApiChatService()
        {
            _httpClient = new HttpClient();
        }

        public async Task<string> AskAsync(string prompt)
        {
            var payload = new { question = prompt };

            var content = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync(ApiUrl, content);

            if (!response.IsSuccessStatusCode)
            {
                // HTTP failures come back as an ordinary string starting with "Error:", not as an
                // exception.
                return $"Error: {response.ReasonPhrase}";
            }

            var responseBody = await response.Content.ReadAsStringAsync();

            var result = JsonSerializer.Deserialize<Dictionary<string, string>>(responseBody);

            // The answer is the value under the "response" key; a null result or a missing key
            // gives the fixed fallback text.
            return result != null && result.ContainsKey("response") ? result["response"] : "No response received.";
        }
    }
}

/*
 * Fetches an expert's publications, conferences and profile from the remote API with GET requests
 * and deserializes the JSON bodies into model types. All three methods build the URL from the same
 * base, escape the name as a query value, insert the year as given, and share one HttpClient.
 */
using GalraTia.Models;
using System.Net.Http;
using System.Text.Json;

namespace GalraTia.Services
{
    public class ExpertApiService
    {
        private readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// Base address only; each method appends its own path. It is read on every access and
        /// falls back to the fixed default when the variable is unset.
        /// </summary>
        private static string ApiUrl => Environment.GetEnvironmentVariable("GALRATIA_API_URL") ?? "https://expert-api.example";

        public async Task<List<Publication>> GetPublicationsByExpertAsync(string name, string year)
        {
            var url = $"{ApiUrl}/api/GalraTia/GetPublications?fullName={Uri.EscapeDataString(name)}&year={year}";
            // GetStringAsync throws on a non-success status, so request errors reach the caller
            // rather than becoming an empty list.
            var response = await _http.GetStringAsync(url);
            return JsonSerializer.Deserialize<List<Publication>>(response);
        }

        public async Task<List<Conference>> GetConferenceByExpertAsync(string name, string year)
        {
            var url = $"{ApiUrl}/api/GalraTia/GetConferences?fullName={Uri.EscapeDataString(name)}&year={year}";
            var response = await _http.GetStringAsync(url);
            return JsonSerializer.Deserialize<List<Conference>>(response);
        }

        public async Task<ExpertDetails> GetExpertProfileAsync(string name)
        {
            var url = $"{ApiUrl}/api/GalraTia/GetProfile?fullName={Uri.EscapeDataString(name)}";
            var response = await _http.GetStringAsync(url);

            // Only JSON parse failures are caught here; the raw body is logged and null returned,
            // while request failures above still throw.
            try
            {
                return JsonSerializer.Deserialize<ExpertDetails>(response);
            }
            catch (JsonException ex)
            {
                Console.WriteLine("❌ JSON parse error: " + ex.Message);
                Console.WriteLine("📦 Response: " + response);
                return null;
            }
        }
    }
}

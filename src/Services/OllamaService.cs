/*
 * Talks to one Ollama model over the non-streaming generate endpoint for three jobs: turning a
 * user message into a UserIntentModel, drafting SQL from a question, and answering a free-form
 * prompt. Each call builds a body of model, prompt and stream=false, posts it, and reads the reply
 * text from the "response" field through the private OllamaResponse type. The methods handle
 * failure differently: intent extraction logs and returns a default model, SQL drafting lets
 * exceptions through, and the free-form reply returns the error text as its result.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using GalraTia.Models;
using System.Net.Http.Json;

namespace GalraTia.Services
{
    /// <summary>
    /// Client for one Ollama model at the remote host GALRATIA_OLLAMA_URL names, used for intent
    /// extraction, SQL drafting and free-text replies.
    /// </summary>
    public class OllamaService
    {
        /// <summary>
        /// The timeout, far above HttpClient's 100-second default, leaves room for slow generation,
        /// and the client lives as long as the service.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(30)
        };
        private readonly string _model;
        /// <summary>
        /// This is read on every access, so a changed environment variable takes effect on the next
        /// request; when it is unset, a fixed fallback host is used.
        /// </summary>
        private static string OllamaUrl => Environment.GetEnvironmentVariable("GALRATIA_OLLAMA_URL") ?? "http://203.0.113.10:11434";

        /// <summary>
        /// The model name goes into every request body, and callers that pass nothing get llama3.2.
        /// </summary>
        public OllamaService(string model = "llama3.2:latest")
        {
            _model = model;
        }

        public async Task<UserIntentModel> ExtractIntentAsync(string userInput)
        {
            // The few-shot examples map phrasings such as congress talks and conferences to the
            // same getConference intent, and show the year left empty when none is given.
            var prompt = $@"You are an assistant that extracts structured JSON data from a user's message.
Return only this JSON format:

{{
  ""intent"": """",      // e.g., getPublications, getConference , getExpertProfile
  ""expertName"": """",  // Full expert name exactly as mentioned
  ""year"": """"         // 4-digit year if provided, otherwise empty
}}

Examples:

User: ""show publications by John Smith in 2022""
{{
  ""intent"": ""getPublications"",
  ""expertName"": ""John Smith"",
  ""year"": ""2022""
}}

User: ""list publications for Sarah Lee""
{{
  ""intent"": ""getPublications"",
  ""expertName"": ""Sarah Lee"",
  ""year"": """"
}}

User: ""give me congress talks by Dr. Paolo Bianchi in 2023""
{{
  ""intent"": ""getConference"",
  ""expertName"": ""Dr. Paolo Bianchi"",
  ""year"": ""2023""
}}

User: ""give me conferences by Dr. Paolo Bianchi in 2023""
{{
  ""intent"": ""getConference"",
  ""expertName"": ""Dr. Paolo Bianchi"",
  ""year"": ""2023""
}}

User: ""show conferences by Dr. Paolo Bianchi""
{{
  ""intent"": ""getConference"",
  ""expertName"": ""Dr. Paolo Bianchi"",
  ""year"": """"
}}
User: ""show conferences by Dr. Paolo Bianchi""
{{
  ""intent"": ""getConference"",
  ""expertName"": ""Dr. Paolo Bianchi"",
  ""year"": """"
}}

User: ""list Conferences for Luca Moretti""
{{
  ""intent"": ""getConference"",
  ""expertName"": ""Luca Moretti"",
  ""year"": """"
}}

User: ""show profile of Luca Moretti""
{{
  ""intent"": ""getExpertProfile"",
  ""expertName"": ""Luca Moretti"",
  ""year"": """"
}}

User: ""I want the expert profile for Dr. John Smith""
{{
  ""intent"": ""getExpertProfile"",
  ""expertName"": ""Dr. John Smith"",
  ""year"": """"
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
                var response = await _httpClient.PostAsync($"{OllamaUrl}/api/generate", content);
                

                var resultString = await response.Content.ReadAsStringAsync();

                var ollamaResponse = JsonSerializer.Deserialize<OllamaResponse>(resultString);
                var json = ollamaResponse?.response ?? "{}";

                // The lazy match keeps only the first {...} of the reply, so text around the JSON
                // is dropped, and a reply of "{}" yields a default model.
                var match = Regex.Match(json, @"\{[\s\S]*?\}");
                if (match.Success)
                {
                    return JsonSerializer.Deserialize<UserIntentModel>(match.Value);
                }

                return new UserIntentModel();
            }
            catch (Exception ex)
            {
                // Any failure, from the request to JSON parsing, ends here and gives a default
                // UserIntentModel rather than an exception.
                Console.WriteLine("❌ Error extracting intent: " + ex.Message);
                return new UserIntentModel();
            }
        }
        public async Task<string> GenerateSqlQuery(string userInput)
        {
            // The model is asked for bare SQL, but its text is returned as it comes.
            // DatabasePlugin.AskAsync strips a Markdown code fence if one comes back.
            var prompt = $@"You are an expert SQL assistant for a medical expert knowledge base.

You are connected to a SQL Server database with the following tables:

- BasicProfiles(FullName, Specialty, Location, Affiliation, Qualification, Gender)
- Publications(Id, ExpertName, Title, Year, Journal, CoAuthors)
- CongressSpeakingActivity(Id, ExpertName, CongressName, TalkTitle, Year, Country)
- ClinicalActivity(ExpertName, ProcedureType, ProcedureCount, Year)
- TeachingActivities(ExpertName, CourseName, Year, Hours)
...

User Question:
""{userInput}""

Write an optimized, **read-only SQL query** to answer the question. Return ONLY the SQL string. Do not explain.";

            var content = new StringContent(JsonSerializer.Serialize(new
            {
                model = _model,
                prompt = prompt,
                stream = false
            }), Encoding.UTF8, "application/json");

            var response = await _httpClient.PostAsync($"{OllamaUrl}/api/generate", content);
            // There is no try block here, so transport and JSON errors reach the caller, and a
            // null reply becomes an empty string.
            var result = await response.Content.ReadFromJsonAsync<OllamaResponse>();
            return result?.response ?? "";
        }
        /// <summary>
        /// Sends the prompt unchanged and returns the model's text, or "No response." when the
        /// reply has no text.
        /// </summary>
        public async Task<string> GenerateNaturalResponse(string contextPrompt)
        {
            var content = new StringContent(JsonSerializer.Serialize(new
            {
                model = _model,
                prompt = contextPrompt,
                stream = false
            }), Encoding.UTF8, "application/json");

            try
            {
                var response = await _httpClient.PostAsync($"{OllamaUrl}/api/generate", content);
                

                var resultString = await response.Content.ReadAsStringAsync();
                var ollamaResponse = JsonSerializer.Deserialize<OllamaResponse>(resultString);
                return ollamaResponse?.response ?? "No response.";
            }
            catch (Exception ex)
            {
                // Errors come back as ordinary text prefixed with ❌, so a caller can spot them
                // only by inspecting the string.
                return $"❌ Ollama Error: {ex.Message}";
            }
        }
        private class OllamaResponse
        {
            public string response { get; set; }
        }
    }
}

/*
 * Asks the phi model on a local Ollama server, through the non-streaming generate endpoint, to
 * turn a user message into intent, expert name and year. It then deserializes the model's JSON
 * text into a UserIntentModel. Nothing is caught, so network, parsing and missing-property errors
 * reach the caller.
 */
namespace GalraTia.Services;

using GalraTia.Models;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class IntentExtractor
{
    private readonly HttpClient _httpClient;

    public IntentExtractor()
    {
        // The base address lets the relative "/api/generate" path below resolve against this local
        // host.
        _httpClient = new HttpClient { BaseAddress = new Uri("http://localhost:11434") };
    }

    public async Task<UserIntentModel> ExtractIntentAsync(string userMessage)
    {
        var request = JsonSerializer.Serialize(new
        {
            model = "phi",  // use a lightweight model for intent
            prompt = $"Extract intent, expert names, and year from: \"{userMessage}\"\r\n\r\nRespond in JSON like:\r\n\r\n{{ \"intent\": \"\", \"expertName\": \"\", \"year\": \"\" }}\r\n\r\nIntent types: GetPublications, GetProfile, GetClinicalTrials.",
            stream = false
        });

        var content = new StringContent(request, Encoding.UTF8, "application/json");
        var response = await _httpClient.PostAsync("/api/generate", content);
        var json = await response.Content.ReadAsStringAsync();

        using var jsonDoc = JsonDocument.Parse(json);
        // With stream set to false, the server sends one JSON object whose "response" string holds
        // the model's whole reply. That text must itself be valid JSON for the deserialization
        // that follows.
        var llmText = jsonDoc.RootElement.GetProperty("response").GetString();

        // Here, parse the JSON returned by LLM
        var intentModel = JsonSerializer.Deserialize<UserIntentModel>(llmText);

        return intentModel;
    }
}

// Stand-in server for Ollama (local and remote), the expert API and Wikipedia: replies are
// built from the request and the data in data.json; nothing is canned.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GalraTia.Server;

public static class StandInServer
{
    public static WebApplication Build(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
        var models = data["models"]!.AsArray();

        // Only models flagged as installed are listed. Every entry gets the same fixed
        // modified_at, and its digest is a SHA-256 of the name. Ollama instead reports each
        // model's own modification time and manifest digest.
        app.MapGet("/api/tags", () => Results.Json(new
        {
            models = models.Where(m => (bool)m!["installed"]!).Select(m => new
            {
                name = (string)m!["name"],
                size = (long)m["size"]!,
                parameter_size = (string)m["parameter_size"],
                modified_at = "2024-07-01T00:00:00Z",
                digest = Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes((string)m["name"]!)))
            })
        }));

        // Streams a reply built from the last user message and the model's name, a word a chunk,
        // at most num_predict words.
        app.MapPost("/api/chat", async (HttpContext http) =>
        {
            var request = (await JsonNode.ParseAsync(http.Request.Body))!;
            var model = (string)request["model"];
            var question = request["messages"]!.AsArray().Last(m => (string)m!["role"] == "user")!["content"]!.ToString();
            // Here num_predict caps words, where Ollama counts tokens. Without it, the reply is
            // not cut.
            var limit = (int?)request["options"]?["num_predict"] ?? int.MaxValue;
            var words = $"{model} says: you wrote \"{question}\"".Split(' ').Take(limit).ToList();

            http.Response.ContentType = "application/x-ndjson";
            for (var i = 0; i < words.Count; i++)
                await WriteLine(http, new { model, created_at = DateTime.UtcNow, message = new { role = "assistant", content = (i > 0 ? " " : "") + words[i] }, done = false });
            await WriteLine(http, new { model, created_at = DateTime.UtcNow, message = new { role = "assistant", content = "" }, done = true, done_reason = "stop" });
        });

        // Pulls a model of the catalog: progress lines whose "completed" is a fraction, then
        // success, and the model is installed from then on.
        app.MapPost("/api/pull", async (HttpContext http) =>
        {
            var name = (string)(await JsonNode.ParseAsync(http.Request.Body))!["name"];
            var model = models.FirstOrDefault(m => (string)m!["name"] == name);
            http.Response.ContentType = "application/x-ndjson";
            if (model == null)
            {
                await WriteLine(http, new { error = $"pull model manifest: file does not exist: {name}" });
                return;
            }
            await WriteLine(http, new { status = "pulling manifest" });
            var total = (long)model["size"]!;
            // Ollama reports completed in bytes, the same unit as total. Here completed runs 0.25,
            // 0.5, 0.75 and 1.0 while total stays the byte size.
            for (var part = 1; part <= 4; part++)
                await WriteLine(http, new { status = "downloading", total, completed = part / 4.0 });
            model["installed"] = true;
            await WriteLine(http, new { status = "success" });
        });

        app.MapPost("/api/generate", async (HttpContext http) =>
        {
            var request = (await JsonNode.ParseAsync(http.Request.Body))!;
            var prompt = (string)request["prompt"] ?? "";
            // Ollama would run the model on the prompt. Here the reply is computed by Generate and
            // always comes whole, with done set to true.
            return Results.Json(new { model = (string)request["model"], response = Generate(prompt), done = true });
        });

        // The expert API: lists filtered by the expert's name and, when given, the year.
        var experts = data["experts"]!.AsArray();
        JsonNode Expert(string fullName) => experts.FirstOrDefault(e => string.Equals((string)e!["FullName"], fullName?.Trim(), StringComparison.OrdinalIgnoreCase));
        IResult ByYear(string fullName, string year, string list, string dateField) => Results.Json(
            (Expert(fullName)?[list]?.AsArray() ?? new JsonArray())
                .Where(item => string.IsNullOrEmpty(year) || ((string)item![dateField])!.StartsWith(year))
                .Select(item => item!.DeepClone()).ToList());

        app.MapGet("/api/GalraTia/GetPublications", (string fullName, string year) => ByYear(fullName, year, "Publications", "PubDate"));
        app.MapGet("/api/GalraTia/GetConferences", (string fullName, string year) => ByYear(fullName, year, "Conferences", "Date"));
        app.MapGet("/api/GalraTia/GetProfile", (string fullName) =>
        {
            if (Expert(fullName)?.DeepClone() is not JsonObject profile)
                return Results.NotFound();
            profile.Remove("Publications");
            profile.Remove("Conferences");
            return Results.Json(profile);
        });
        app.MapPost("/api/GalraTia/Ask", async (HttpContext http) =>
        {
            var question = (string)(await JsonNode.ParseAsync(http.Request.Body))?["question"];
            if (string.IsNullOrWhiteSpace(question))
                return Results.BadRequest();
            var expert = experts.FirstOrDefault(e => question.Contains((string)e!["FullName"]!, StringComparison.OrdinalIgnoreCase));
            return Results.Json(new { response = (string)expert?["Bio"] ?? $"No expert is known for \"{question}\"." });
        });

        // Wikipedia's search and extracts, over the articles of the data.
        var articles = data["articles"]!.AsArray();
        app.MapGet("/w/api.php", (string list, string srsearch, string prop, string titles) =>
        {
            // Search returns every matching article as a title only, unranked and unlimited,
            // whereas Wikipedia ranks the hits and returns ten by default.
            if (list == "search")
                return Results.Json(new { query = new { search = articles
                    .Where(a => ((string)a!["title"] + " " + (string)a["extract"]).Contains(srsearch ?? "", StringComparison.OrdinalIgnoreCase))
                    .Select(a => new { title = (string)a!["title"] }) } });
            var article = articles.FirstOrDefault(a => string.Equals((string)a!["title"], titles, StringComparison.OrdinalIgnoreCase));
            var pages = new JsonObject();
            // A found article is keyed by its position plus one in place of a page id.
            pages[article == null ? "-1" : (articles.IndexOf(article) + 1).ToString()] = article == null
                ? new JsonObject { ["title"] = titles, ["missing"] = "" }
                : new JsonObject { ["title"] = (string)article["title"], ["extract"] = (string)article["extract"] };
            return Results.Json(new JsonObject { ["query"] = new JsonObject { ["pages"] = pages } });
        });

        return app;
    }

    // An intent prompt gets its intent, expert name and year as JSON; anything else is echoed.
    private static string Generate(string prompt)
    {
        const string intentMarker = "Now extract for:";
        var at = prompt.LastIndexOf(intentMarker, StringComparison.Ordinal);
        if (at >= 0)
        {
            var text = Regex.Match(prompt[(at + intentMarker.Length)..], "\"(.*)\"", RegexOptions.Singleline).Groups[1].Value;
            var lower = text.ToLowerInvariant();
            var intent = lower.Contains("publication") ? "getPublications"
                : Regex.IsMatch(lower, "conference|congress|talk") ? "getConference"
                : lower.Contains("profile") ? "getExpertProfile"
                : "";
            var year = Regex.Match(text, "\\b\\d{4}\\b").Value;
            var name = Regex.Match(text, "\\b(?:by|of|for)\\s+(.+?)(?:\\s+in\\s+\\d{4})?[?.!]*$", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            return JsonSerializer.Serialize(new { intent, expertName = name, year });
        }
        // A SQL prompt: a SELECT over the table of those it names that the question speaks of,
        // filtered by the expert's name and the year the question gives.
        const string questionMarker = "User Question:";
        at = prompt.LastIndexOf(questionMarker, StringComparison.Ordinal);
        if (at >= 0)
        {
            var question = Regex.Match(prompt[(at + questionMarker.Length)..], "\"(.*)\"", RegexOptions.Singleline).Groups[1].Value;
            var tables = Regex.Matches(prompt, @"^- (\w+)\(([^)]*)\)", RegexOptions.Multiline)
                .Select(m => (Name: m.Groups[1].Value, Columns: m.Groups[2].Value.Split(", "))).ToList();
            var table = tables.FirstOrDefault(t => Regex.Matches(t.Name, "[A-Z][a-z]+")
                .Any(w => question.Contains(w.Value.TrimEnd('s'), StringComparison.OrdinalIgnoreCase)));
            if (table.Name == null)
                table = tables[0];
            var conditions = new List<string>();
            var expert = Regex.Match(question, @"\b[A-Z][a-z]+ [A-Z][a-z]+\b").Value;
            var nameColumn = table.Columns.FirstOrDefault(c => c is "ExpertName" or "FullName");
            if (expert != "" && nameColumn != null)
                conditions.Add($"{nameColumn} = '{expert.Replace("'", "''")}'");
            var year = Regex.Match(question, @"\b\d{4}\b").Value;
            if (year != "" && table.Columns.Contains("Year"))
                conditions.Add($"Year = {year}");
            var where = conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "";
            return $"```sql\nSELECT * FROM {table.Name}{where};\n```";
        }
        return prompt;
    }

    private static async Task WriteLine(HttpContext http, object value)
    {
        await http.Response.WriteAsync(JsonSerializer.Serialize(value) + "\n");
        await http.Response.Body.FlushAsync();
    }
}

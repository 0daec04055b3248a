/*
 * Turns a natural-language question into an answer over the local experts SQLite database.
 * AskAsync has a model draft SQL, runs it through ExecuteSqlAsync, then has the model phrase the
 * rows as an answer. ExecuteSqlAsync opens a fresh connection on each call, creates any missing
 * tables, and renders the result as pipe-separated text. Both are kernel functions, so they can
 * also be invoked by name.
 */
namespace GalraTia.Services.Plugins;

using Microsoft.Data.Sqlite;
using Microsoft.SemanticKernel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Exposed to the kernel as plugin "db": the local SQLite database experts.db, with the tables
/// OllamaService.GenerateSqlQuery describes to the model.
/// </summary>
public class DatabasePlugin
{
    /// <summary>
    /// Every statement uses IF NOT EXISTS, so running this on each connection is harmless and gives
    /// a new database its empty tables.
    /// </summary>
    private const string Schema = @"
CREATE TABLE IF NOT EXISTS BasicProfiles(FullName TEXT, Specialty TEXT, Location TEXT, Affiliation TEXT, Qualification TEXT, Gender TEXT);
CREATE TABLE IF NOT EXISTS Publications(Id INTEGER PRIMARY KEY, ExpertName TEXT, Title TEXT, Year INTEGER, Journal TEXT, CoAuthors TEXT);
CREATE TABLE IF NOT EXISTS CongressSpeakingActivity(Id INTEGER PRIMARY KEY, ExpertName TEXT, CongressName TEXT, TalkTitle TEXT, Year INTEGER, Country TEXT);
CREATE TABLE IF NOT EXISTS ClinicalActivity(ExpertName TEXT, ProcedureType TEXT, ProcedureCount INTEGER, Year INTEGER);
CREATE TABLE IF NOT EXISTS TeachingActivities(ExpertName TEXT, CourseName TEXT, Year INTEGER, Hours INTEGER);";

    [KernelFunction("AskAsync")]
    public async Task<string> AskAsync(string userQuestion, CancellationToken ct)
    {
        // A new service per call uses the default model and the URL from the environment. The
        // cancellation token is not passed to these model calls.
        var ollama = new OllamaService();
        var sql = await ollama.GenerateSqlQuery(userQuestion);
        // Keeps only the body of a fenced block, so "```sql\nSELECT 1\n```" becomes "SELECT 1".
        // Without a fence, the model's text is run as returned.
        var fenced = Regex.Match(sql, @"```(?:sql)?\s*([\s\S]*?)```", RegexOptions.IgnoreCase);
        if (fenced.Success)
            sql = fenced.Groups[1].Value.Trim();

        var rows = await ExecuteSqlAsync(sql, ct);
        return await ollama.GenerateNaturalResponse(
            $"Answer the question from the result of the SQL query.\n\nQuestion: {userQuestion}\n\nSQL: {sql}\n\nResult:\n{rows}");
    }

    /// <summary>
    /// Runs the SQL as given: a header line and a line per row, or the rows affected.
    /// </summary>
    [KernelFunction("ExecuteSqlAsync")]
    public async Task<string> ExecuteSqlAsync(string sqlQuery, CancellationToken ct)
    {
        await using var connection = new SqliteConnection($"Data Source={Path.Combine(FileSystem.AppDataDirectory, "experts.db")}");
        await connection.OpenAsync(ct);

        var schema = connection.CreateCommand();
        schema.CommandText = Schema;
        await schema.ExecuteNonQueryAsync(ct);

        var command = connection.CreateCommand();
        command.CommandText = sqlQuery;
        await using var reader = await command.ExecuteReaderAsync(ct);
        // Zero result columns means the statement returned no row set, so the count of changed
        // rows is reported instead.
        if (reader.FieldCount == 0)
            return $"{reader.RecordsAffected} row(s) affected.";

        var result = new StringBuilder();
        // The header and the rows share the " | " separator, and a NULL becomes an empty cell: a
        // row of "x", NULL prints as "x | ".
        result.AppendLine(string.Join(" | ", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)));
        while (await reader.ReadAsync(ct))
            result.AppendLine(string.Join(" | ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : reader.GetValue(i).ToString())));
        return result.ToString();
    }
}

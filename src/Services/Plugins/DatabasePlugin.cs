namespace GalraTia.Services.Plugins;

using Microsoft.SemanticKernel;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Exposed to the kernel as plugin "db"; both functions only echo their input after a short delay.
/// </summary>
public class DatabasePlugin
{
    [KernelFunction]
    public async Task<string> AskAsync(string userQuestion, CancellationToken ct)
    {
        // The cancellation token is honoured, so a cancelled call throws instead of returning.
        await Task.Delay(10, ct); // simulate some delay

        return $"[DB Search Results for]: {userQuestion}";
    }

    [KernelFunction]
    public async Task<string> ExecuteSqlAsync(string sqlQuery, CancellationToken ct)
    {
        await Task.Delay(10, ct);
        return $"[Executed SQL]: {sqlQuery}";
    }
}

using GalraTia.Host;
using GalraTia.Server;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalraTia.Tests;

/// <summary>Starts the stand-in server once, points the app's settings at it, and starts the app.</summary>
public static class TestApp
{
    public const string ServerUrl = "http://127.0.0.1:11434";

    private static readonly Lazy<WebApplication> _server = new(() =>
    {
        Environment.SetEnvironmentVariable("GALRATIA_DATA", Directory.CreateTempSubdirectory("galratia-tests").FullName);
        foreach (var setting in new[] { "GALRATIA_OLLAMA_URL", "GALRATIA_API_URL", "GALRATIA_WIKIPEDIA_URL" })
            Environment.SetEnvironmentVariable(setting, ServerUrl);
        var server = StandInServer.Build(ServerUrl);
        server.StartAsync().GetAwaiter().GetResult();
        return server;
    });

    /// <summary>A new start of the app; with fresh set, the stored history is cleared first.</summary>
    public static HeadlessHost Start(bool fresh = true)
    {
        _ = _server.Value;
        if (fresh)
            File.Delete(HistoryFile);
        return HeadlessHost.Start();
    }

    public static string HistoryFile => Path.Combine(Environment.GetEnvironmentVariable("GALRATIA_DATA")!, "chat_history.json");

    /// <summary>Chooses the model of that name in the Chatbot's picker.</summary>
    public static string PickModel(HeadlessHost host, string name) =>
        host.Run("pick ModelPicker " + host.Invoke(() => host.CurrentPage.FindByName<Picker>("ModelPicker").Items.IndexOf(name)));

    /// <summary>Sends a message from the Chatbot and returns the reply.</summary>
    public static string Send(HeadlessHost host, string message)
    {
        host.Run("type MessageEntry " + message);
        host.Run("click SendButton");
        return Messages(host).Last();
    }

    /// <summary>The texts of the chat's messages, in order.</summary>
    public static List<string> Messages(HeadlessHost host) => host.Invoke(() =>
        host.CurrentPage.FindByName<VerticalStackLayout>("MessagesList").Children.OfType<Label>().Select(l => l.Text).ToList());
}

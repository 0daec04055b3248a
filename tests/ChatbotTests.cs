/*
 * Drives the app through a headless host to check the Chatbot page: the greeting on start, local
 * replies, stored history across starts and its reset, login against credentials from the
 * environment, and the MainPage portals. Each test starts through TestApp, which deletes the
 * history file unless fresh is false, and reads the chat back as the texts of the message labels.
 */
using GalraTia.Helpers;
using GalraTia.Pages;
using GalraTia.Views;
using Xunit;

namespace GalraTia.Tests;

public class ChatbotTests
{
    /// <summary>
    /// Greetings are random, so 500 draws are gathered into a set, and a greeting check passes only
    /// if the shown text is among these draws.
    /// </summary>
    private static readonly HashSet<string> Greetings =
        Enumerable.Range(0, 500).Select(_ => GreetingHelper.GetRandomGreeting()).ToHashSet();

    [Fact]
    public void StartShowsTheChatbotWithAGreeting()
    {
        var host = TestApp.Start();

        Assert.IsType<Chatbot>(host.Invoke(() => Shell.Current.CurrentPage));
        Assert.Contains(Assert.Single(TestApp.Messages(host)), Greetings);
    }

    [Fact]
    public void LocalChatStreamsTheModelsReplyAndIgnoresBlankInput()
    {
        var host = TestApp.Start();

        // Only spaces are typed, so the send must add nothing and the greeting stays the single
        // message.
        host.Run("type MessageEntry   ");
        host.Run("click SendButton");
        Assert.Single(TestApp.Messages(host));

        host.Run("type MessageEntry hello there");
        var screen = host.Run("click SendButton");

        // Skip(1) drops the greeting; the reply is expected to echo the sent text under the
        // default model's name.
        Assert.Equal(new[] { "hello there", "llama3.2:1b says: you wrote \"hello there\"" }, TestApp.Messages(host).Skip(1));
        // The entry must be emptied once the message is sent.
        Assert.Contains("Entry: \n", screen);
    }

    [Fact]
    public void HistoryIsShownAgainAtTheNextStart()
    {
        var host = TestApp.Start();
        TestApp.Send(host, "remember me");
        var before = TestApp.Messages(host);

        var again = TestApp.Start(fresh: false);

        Assert.Equal(before, TestApp.Messages(again));
        // Three messages: the greeting, the sent text and its reply.
        Assert.Equal(3, before.Count);
    }

    [Fact]
    public void MalformedHistoryGivesAFreshChat()
    {
        TestApp.Start();
        // Text that is not valid JSON, so the next start has to fall back to a new chat holding
        // only a greeting.
        File.WriteAllText(TestApp.HistoryFile, "[{ not json");

        var host = TestApp.Start(fresh: false);

        Assert.Contains(Assert.Single(TestApp.Messages(host)), Greetings);
    }

    [Fact]
    public void ChatbotLogoOnMainPageClearsTheHistoryAndGreetsAfresh()
    {
        var host = TestApp.Start();
        TestApp.Send(host, "forget me");

        Assert.StartsWith("== MainPage ==", host.Run("tap enkeylogo.png"));
        Assert.StartsWith("== Chatbot ==", host.Run("tap chatbotlogo.png"));

        Assert.Contains(Assert.Single(TestApp.Messages(host)), Greetings);
        Assert.False(File.Exists(TestApp.HistoryFile));
    }

    [Fact]
    public void LoginPassesOnlyTheAccountTheSettingsName()
    {
        var host = TestApp.Start();
        string LogIn(string email, string password)
        {
            host.Run("type emailEntry " + email);
            host.Run("type passwordEntry " + password);
            // The page's layout holds one Button, so Single finds it and the click is raised
            // directly on the UI thread.
            host.Invoke(() => ((Layout)((ContentPage)host.CurrentPage).Content).Children.OfType<Button>().Single().SendClicked());
            return host.Screen();
        }
        host.Invoke(() => Application.Current!.Windows[0].Page = new LoginPage());

        // With neither login variable set, these credentials are refused.
        Assert.Contains("Label: Invalid login credentials.", LogIn("admin", "123"));

        Environment.SetEnvironmentVariable("GALRATIA_LOGIN_EMAIL", "lead@clinic.example");
        Environment.SetEnvironmentVariable("GALRATIA_LOGIN_PASSWORD", "ward 7 key");
        try
        {
            Assert.StartsWith("== MainPage ==", LogIn("lead@clinic.example", "ward 7 key"));
        }
        finally
        {
            // Cleared in finally so later tests never see this account, even when the assertion
            // fails.
            Environment.SetEnvironmentVariable("GALRATIA_LOGIN_EMAIL", null);
            Environment.SetEnvironmentVariable("GALRATIA_LOGIN_PASSWORD", null);
        }
    }

    [Theory]
    [InlineData("SurgiKOL")]
    [InlineData("KOLECT")]
    public void MainPagePortalsOpenInTheWebView(string portal)
    {
        var host = TestApp.Start();
        host.Run("tap enkeylogo.png");

        var screen = host.Run("tap " + portal);

        Assert.StartsWith("== WebViewPage ==", screen);
        Assert.Contains("WebView: https://portal-testing.example/", screen);
    }
}

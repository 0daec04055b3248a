/*
 * Checks cloud mode: the Local/Cloud toggle and its capsule colours, expert questions answered
 * from the expert API, error text for failed calls, and the fallback when intent extraction gets
 * no JSON. Tests that need cloud mode start the app and tap Cloud first.
 */
using GalraTia.Host;
using GalraTia.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace GalraTia.Tests;

public class CloudTests
{
    private static HeadlessHost StartInCloudMode()
    {
        var host = TestApp.Start();
        host.Run("tap Cloud");
        return host;
    }

    [Fact]
    public void ToggleSwitchesModeAndWhiteCapsule()
    {
        var host = TestApp.Start();
        (bool Local, Color LocalCapsule, Color CloudCapsule) State() => host.Invoke(() =>
        {
            var toggle = host.CurrentPage.FindByName<ToggleSelector>("ModeToggle");
            return (toggle.IsLocalSelected, toggle.FindByName<VisualElement>("LocalCapsule").BackgroundColor, toggle.FindByName<VisualElement>("CloudCapsule").BackgroundColor);
        });

        host.Run("tap Cloud");
        // The selected side's capsule is white and the other one transparent.
        Assert.Equal((false, Colors.Transparent, Colors.White), State());

        host.Run("tap Local");
        Assert.Equal((true, Colors.White, Colors.Transparent), State());
    }

    [Fact]
    public void ExpertQuestionsAreAnsweredFromTheExpertApi()
    {
        var host = StartInCloudMode();

        // Publications come back as bullets of title, journal and date, one per line.
        Assert.Equal("• Outcomes of transcatheter mitral repair (European Heart Journal, 2022-03-14)\n• Valve durability after ten years (The Lancet, 2022-11-02)",
            TestApp.Send(host, "show publications by John Smith in 2022"));
        Assert.Equal("• ASCO Annual Meeting: Lung cancer updates (Thoracic oncology, 2023-06-03)",
            TestApp.Send(host, "give me congress talks by Sarah Lee"));
        Assert.StartsWith("Paolo Bianchi\nOrthopaedic surgery, Policlinico di Milano\nLombardy, Italy\n",
            TestApp.Send(host, "show profile of Paolo Bianchi"));
        Assert.Equal("Sarah Lee is a medical oncologist leading trials in targeted lung cancer therapy.",
            TestApp.Send(host, "Who is Sarah Lee?"));
    }

    [Fact]
    public void UnknownExpertProfileFailsAndTheChatGoesOn()
    {
        var host = StartInCloudMode();

        // An unknown profile gives a reply starting with the cross mark, and the next request is
        // still answered.
        Assert.StartsWith("❌ ", TestApp.Send(host, "show profile of Nobody Known"));
        Assert.Equal("• Robotic knee arthroplasty outcomes (Journal of Arthroplasty, 2023-04-11)",
            TestApp.Send(host, "list publications for Paolo Bianchi"));
    }

    [Fact]
    public async Task AskTurnsAFailedStatusIntoAnErrorText()
    {
        TestApp.Start();

        // A question of one space gets a failed status from the server, and AskAsync returns
        // "Error: " followed by that status's reason phrase as its result.
        Assert.Equal("Error: Bad Request", await new ApiChatService().AskAsync(" "));
    }

    [Fact]
    public async Task ReplyWithoutJsonGivesNoIntentAndTheQuestionGoesToAsk()
    {
        var host = StartInCloudMode();
        // A second server on port 11435 whose generate endpoint answers with plain prose and no
        // JSON.
        var ollama = WebApplication.CreateSlimBuilder().Build();
        ollama.Urls.Add("http://127.0.0.1:11435");
        ollama.MapPost("/api/generate", () => Results.Json(new { response = "I cannot tell." }));
        await ollama.StartAsync();
        // The setting changes after the app has started, so both the new OllamaService and the
        // running Chatbot are expected to read it at call time.
        Environment.SetEnvironmentVariable("GALRATIA_OLLAMA_URL", "http://127.0.0.1:11435");
        try
        {
            Assert.Null((await new OllamaService().ExtractIntentAsync("show publications by John Smith")).intent);
            // With no intent found, the question goes to the expert API's ask call and returns a
            // biography rather than a publication list.
            Assert.Equal("John Smith is an interventional cardiologist who studies transcatheter valve repair.",
                TestApp.Send(host, "show publications by John Smith"));
        }
        finally
        {
            // Set back to ServerUrl, the value TestApp gave it, rather than cleared, so later
            // tests keep reaching the shared server.
            Environment.SetEnvironmentVariable("GALRATIA_OLLAMA_URL", TestApp.ServerUrl);
            await ollama.StopAsync();
        }
    }
}

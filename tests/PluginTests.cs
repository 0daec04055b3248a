/*
 * Checks the chat commands: /wiki summaries with a link, /pdf text extraction, /sql on the local
 * database, and /db questions answered through drafted SQL. Each command is sent as a chat
 * message, and the last message is taken as its reply.
 */
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace GalraTia.Tests;

public class PluginTests
{
    [Fact]
    public void WikiGivesTheSummaryCutAt800WithALinkOrSaysNoneWasFound()
    {
        var host = TestApp.Start();

        var cut = TestApp.Send(host, "/wiki cardiology");
        // The summary is everything before the link marker.
        var summary = cut[..cut.IndexOf("\n\n🔗 Read more: ")];
        Assert.StartsWith("Cardiology is the study of the heart", summary);
        Assert.EndsWith("…", summary);
        // 800 characters plus the ellipsis gives at most 801.
        Assert.True(summary.Length <= 801);
        Assert.EndsWith("\n\n🔗 Read more: http://127.0.0.1:11434/wiki/Cardiology", cut);

        // A short summary is kept whole, with no ellipsis.
        Assert.StartsWith("Arthroplasty is an orthopedic surgical procedure where the articular surface of a joint is replaced, remodeled, or realigned.\n\n🔗",
            TestApp.Send(host, "/wiki arthroplasty"));
        Assert.Equal("No Wikipedia article found for \"quantum chromodynamics\".", TestApp.Send(host, "/wiki quantum chromodynamics"));
    }

    [Fact]
    public void PdfGivesTheTextOfEveryPageOrSaysTheFileIsMissing()
    {
        // Builds a two-page PDF with one line of text per page and writes it under a unique temp
        // name.
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        builder.AddPage(PageSize.A4).AddText("Discharge summary", 12, new PdfPoint(25, 700), font);
        builder.AddPage(PageSize.A4).AddText("Follow-up in May", 12, new PdfPoint(25, 700), font);
        var path = Path.Combine(Path.GetTempPath(), $"galratia-{Guid.NewGuid()}.pdf");
        File.WriteAllBytes(path, builder.Build());
        var host = TestApp.Start();

        // ReplaceLineEndings makes the check independent of the platform newline; each page's text
        // ends with a newline.
        Assert.Equal("Discharge summary\nFollow-up in May\n", TestApp.Send(host, "/pdf " + path).ReplaceLineEndings("\n"));
        Assert.Equal("PDF file not found.", TestApp.Send(host, "/pdf " + path + ".missing"));
    }

    [Fact]
    public void SqlRunsOnTheLocalDatabaseAndQuestionsAreAnsweredThroughDraftedSql()
    {
        var host = TestApp.Start();

        Assert.Equal("1 row(s) affected.", TestApp.Send(host,
            "/sql INSERT INTO TeachingActivities (ExpertName, CourseName, Year, Hours) VALUES ('Mara Vidal', 'Suturing basics', 2021, 12)"));
        // Results come as a header row followed by data rows, with columns joined by " | ".
        Assert.Equal("CourseName | Hours\nSuturing basics | 12\n",
            TestApp.Send(host, "/sql SELECT CourseName, Hours FROM TeachingActivities WHERE ExpertName = 'Mara Vidal'").ReplaceLineEndings("\n"));

        var answer = TestApp.Send(host, "/db Which teaching did Mara Vidal give in 2021?");
        // The drafted SQL is shown in the answer together with the rows it returned.
        Assert.Contains("SELECT * FROM TeachingActivities WHERE ExpertName = 'Mara Vidal' AND Year = 2021;", answer);
        Assert.Contains("Mara Vidal | Suturing basics | 2021 | 12", answer);
    }

    [Fact]
    public void SqlErrorIsReportedAndTheChatGoesOn()
    {
        var host = TestApp.Start();

        // Malformed SQL gives a reply starting with the cross mark, and a normal message is still
        // answered afterwards.
        Assert.StartsWith("❌ ", TestApp.Send(host, "/sql SELEC nonsense"));
        Assert.Equal("llama3.2:1b says: you wrote \"still there?\"", TestApp.Send(host, "still there?"));
    }
}

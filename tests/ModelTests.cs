/*
 * Checks the Chatbot's model picker: an installed model answers at once, while an uninstalled one
 * opens ModelDetailsPopup, whose download either succeeds and installs the model or alerts and
 * enables its buttons again.
 */
using GalraTia.Views;
using Xunit;

namespace GalraTia.Tests;

public class ModelTests
{
    [Fact]
    public void ChoosingAnotherInstalledModelMakesItAnswer()
    {
        var host = TestApp.Start();

        TestApp.PickModel(host, "phi3:mini");

        Assert.Equal("phi3:mini says: you wrote \"hi\"", TestApp.Send(host, "hi"));
    }

    [Fact]
    public void DownloadShowsDetailsPullsAndListsTheModelAsInstalled()
    {
        var host = TestApp.Start();

        var popup = TestApp.PickModel(host, "gemma2:2b");
        Assert.StartsWith("== ModelDetailsPopup ==", popup);
        Assert.Contains("Label: Size: 1.6\u202FGB\nLabel: Parameters: 2.61B\nLabel: Updated: 2024\n", popup);

        var screen = host.Run("click DownloadButton");

        // Exactly one alert is shown, and the app returns to the Chatbot.
        Assert.Equal("Done: gemma2:2b is downloaded and ready to use!", Assert.Single(host.Alerts));
        Assert.StartsWith("== Chatbot ==", screen);
        // Picking it again no longer opens the popup, so the model now counts as installed.
        Assert.StartsWith("== Chatbot ==", TestApp.PickModel(host, "gemma2:2b"));
        Assert.Equal("gemma2:2b says: you wrote \"hi\"", TestApp.Send(host, "hi"));
    }

    [Fact]
    public void PullWithoutSuccessAlertsAnErrorAndEnablesTheButtonsAgain()
    {
        var host = TestApp.Start();
        TestApp.PickModel(host, "m/biomistral:latest");

        var screen = host.Run("click DownloadButton");

        Assert.Equal("Error: Model download did not complete successfully.", Assert.Single(host.Alerts));
        Assert.StartsWith("== ModelDetailsPopup ==", screen);
        // Both buttons must be usable again after the failed pull.
        Assert.True(host.Invoke(() => host.CurrentPage.FindByName<Button>("DownloadButton").IsEnabled
            && host.CurrentPage.FindByName<Button>("CloseButton").IsEnabled));
        Assert.StartsWith("== Chatbot ==", host.Run("click CloseButton"));
    }

    [Theory]
    [InlineData("gemma2:9b", "Size: 5.4\u202FGB", "Parameters: 9.24B", "Updated: 2024")]
    [InlineData("tinyllama:1b", "Size: Unknown", "Parameters: Unknown", "Updated: Unknown")]
    public void PopupFallsBackToTheUntaggedEntryElseUnknown(string model, string size, string parameters, string updated)
    {
        var host = TestApp.Start();

        var labels = host.Invoke(() =>
        {
            // Built directly on the UI thread with both further arguments null; gemma2:9b is
            // expected to get figures, tinyllama:1b Unknown in every label.
            var popup = new ModelDetailsPopup(model, null, null);
            return new[] { "ModelSizeLabel", "ModelParamsLabel", "ModelUpdatedLabel" }.Select(n => popup.FindByName<Label>(n).Text).ToArray();
        });

        Assert.Equal(new[] { size, parameters, updated }, labels);
    }
}

/*
 * Modal page that shows stored size, parameter and update details for a named model and, on
 * request, pulls the model from a local HTTP service while streaming progress into a bar and
 * label. The constructor stores the name and completion callback, then fills the labels from a
 * static table. The download handler parses each response line as JSON, updates progress from it,
 * and stops at a success status, then runs the callback and closes the page.
 */
using GalraTia.Models;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace GalraTia.Views;

public partial class ModelDetailsPopup : ContentPage
{
    private readonly string _modelName;
    private readonly Action _onDownloadComplete;
    private readonly HttpClient _httpClient = new HttpClient();
    public ModelDetailsPopup(string modelName, ModelInfo modelInfo, Action onDownloadComplete)
    {
        InitializeComponent();
        _modelName = modelName;
        _onDownloadComplete = onDownloadComplete;

        // Set basic info
        ModelNameLabel.Text = $"Model: {modelName}";

        // Runs after InitializeComponent because it writes to the labels; it awaits nothing, so
        // the labels are set before the constructor returns.
        LoadModelInfo();
    }

    /// <summary>
    /// Lookups lowercase the model name first and the default comparer is case-sensitive, so keys
    /// must stay lowercase to match.
    /// </summary>
    internal static readonly Dictionary<string, (string Size, string Params, string Updated)> _modelMetadata = new()
{
    { "mistral:7b", ("4.4GB", "7B", "2024") },
    { "phi3:mini", ("2.2\u202FGB", "3.8B", "July 2024") },
    { "llama3.2:1b", ("1.3\u202FGB", "1.24B", "2024") },
    { "phi3.5:latest", ("2.2\u202FGB", "3.82B", "2024") },
    { "deepseek-r1:8b", ("5.2\u202FGB", "8.19B", "2024") },
    { "m/biomistral:latest", ("4.4GB", "7.24B", "2024") },
    { "llama3:latest", ("4.7\u202FGB", "8.03B", "2024") },
    { "gemma2:2b", ("1.6\u202FGB", "2.61B", "2024") },
    { "gemma2", ("5.4\u202FGB", "9.24B", "2024") },
};

    private async void LoadModelInfo()
    {
        try
        {
            var normalized = _modelName.ToLower();
            // Example: "Gemma2:Latest" becomes "gemma2:latest", which has no entry, so the part
            // before the colon, "gemma2", is tried and matches.
            var fallback = normalized.Contains(':') ? normalized.Split(':')[0] : normalized;

            if (_modelMetadata.TryGetValue(normalized, out var info) ||
                _modelMetadata.TryGetValue(fallback, out info))
            {
                ModelSizeLabel.Text = $"Size: {info.Size}";
                ModelParamsLabel.Text = $"Parameters: {info.Params}";
                ModelUpdatedLabel.Text = $"Updated: {info.Updated}";
            }
            else
            {
                ShowUnknownInfo();
            }
        }
        catch
        {
            ShowUnknownInfo();
        }
    }



    private void ShowUnknownInfo()
    {
        ModelSizeLabel.Text = "Size: Unknown";
        ModelParamsLabel.Text = "Parameters: Unknown";
        ModelUpdatedLabel.Text = "Updated: Unknown";
    }

    private async void OnDownloadClicked(object sender, EventArgs e)
    {
        try
        {
            DownloadButton.IsEnabled = false;
            CloseButton.IsEnabled = false;
            DownloadProgress.IsVisible = true;
            ProgressText.IsVisible = true;

            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost:11434/api/pull");

            var requestBody = new
            {
                name = _modelName,
            };

            request.Content = new StringContent(
                JsonSerializer.Serialize(requestBody),
                Encoding.UTF8,
                "application/json"
            );

            // ResponseHeadersRead returns once headers arrive, so the body can be read as a stream
            // while the pull is still running.
            var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            using var stream = await response.Content.ReadAsStreamAsync();
            using var reader = new StreamReader(stream);

            bool isSuccess = false;
            string line;

            // Each line is one JSON object; lines that fail to parse are skipped by the inner
            // catch.
            while ((line = await reader.ReadLineAsync()) != null)
            {
                try
                {
                    var element = JsonDocument.Parse(line).RootElement;

                    if (element.TryGetProperty("completed", out var completedProp) &&
                        completedProp.TryGetDouble(out double completed))
                    {
                        // Clamped because the bar takes 0 to 1; e.g. 0.456 shows "45% downloaded"
                        // since the cast truncates.
                        completed = Math.Clamp(completed, 0, 1);
                        DownloadProgress.Progress = completed;

                        if (completed < 1)
                        {
                            ProgressText.Text = $"{(int)(completed * 100)}% downloaded";
                        }
                        else
                        {
                            ProgressText.Text = "Finalizing download...";
                        }
                    }

                    if (element.TryGetProperty("status", out var statusProp))
                    {
                        var status = statusProp.GetString();
                        // Only a "success" status, in any case, sets isSuccess and ends the loop;
                        // a stream that ends without it shows the error alert.
                        if (status?.Equals("success", StringComparison.OrdinalIgnoreCase) == true)
                        {
                            isSuccess = true;
                            DownloadProgress.Progress = 1;
                            ProgressText.Text = "Download complete!";
                            break;
                        }
                    }
                }
                catch { /* Ignore malformed lines */ }
            }

            if (isSuccess)
            {
                // Update UI state
                DownloadButton.IsEnabled = true;
                CloseButton.IsEnabled = true;

                _onDownloadComplete?.Invoke();

                await DisplayAlert("Done", $"{_modelName} is downloaded and ready to use!", "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert("Error", "Model download did not complete successfully.", "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Failed to download model: {ex.Message}", "OK");
        }
        finally
        {
            // Runs on every path, including success after the page is popped, so the controls
            // always end up reset.
            DownloadProgress.IsVisible = false;
            ProgressText.IsVisible = false;
            DownloadButton.IsEnabled = true;
            CloseButton.IsEnabled = true;
        }
    }

    private async void OnCloseClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
}

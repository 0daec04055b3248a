/*
 * Runs the chat page. It shows the stored transcript, or a random greeting when none is stored,
 * and fills the model picker from the local Ollama server. Each sent message gets a placeholder
 * assistant item that is then filled by one of three routes: a slash command run by the kernel's
 * plugins, a streamed kernel reply in local mode, or an intent-routed cloud answer. Replies are
 * written into _messages by index, and after every non-empty send the whole list is saved, error
 * replies included. A ResetChat message clears storage and the list, then greets again.
 */
using System.Collections.ObjectModel;
using System.Text;
using GalraTia.Helpers;
using GalraTia.Models;
using GalraTia.Services;

namespace GalraTia.Views;

public partial class Chatbot : ContentPage
{
    /// <summary>
    /// The same address is used to list the installed models and to reconfigure the kernel, so both
    /// always see the same server.
    /// </summary>
    private const string LocalOllamaUrl = "http://localhost:11434";
    /// <summary>
    /// This is bound to MessagesList in the constructor. Items are replaced rather than edited, as
    /// ShowReply does, because replacing an item is what updates the view.
    /// </summary>
    private readonly ObservableCollection<ChatHistoryItem> _messages = new();
    private readonly SKKernelService _kernelService = new();
    private readonly OllamaService _ollamaService = new();
    private readonly ExpertApiService _expertApiService = new();
    private readonly ApiChatService _apiChatService = new();
    /// <summary>
    /// OnModelSelected matches against this list by exact name. It stays empty when listing fails,
    /// and then every picker entry opens the download popup.
    /// </summary>
    private List<ModelInfo> _installedModels = new();

    public Chatbot()
    {
        InitializeComponent();
        BindableLayout.SetItemsSource(MessagesList, _messages);

        // MainPage's chatbot logo sends this before it navigates back here.
        MessagingCenter.Subscribe<object>(this, "ResetChat", _ =>
        {
            ChatHistoryStorage.ClearHistory();
            _messages.Clear();
            Greet();
        });

        LoadHistory();
        LoadModels();
    }

    private async void LoadHistory()
    {
        foreach (var item in await ChatHistoryStorage.LoadHistoryAsync())
            _messages.Add(item);

        // The greeting is added only when storage held nothing. It is not saved until the next
        // send calls SaveHistoryAsync.
        if (_messages.Count == 0)
            Greet();
    }

    private void Greet() =>
        _messages.Add(new ChatHistoryItem { Role = "assistant", Content = GreetingHelper.GetRandomGreeting() });

    /// <summary>
    /// Registers the installed models in the kernel and lists them first in the picker, then the
    /// models ModelDetailsPopup knows that can be downloaded.
    /// </summary>
    private async void LoadModels()
    {
        var installed = new List<ModelInfo>();
        try
        {
            // On failure, installed stays empty, so Reconfigure receives no names and the picker
            // is left with no selection (index -1).
            installed = await new OllamaApiService(LocalOllamaUrl).GetInstalledModelsAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error loading models: " + ex.Message);
        }

        _installedModels = installed;
        var names = installed.Select(m => m.name).ToList();
        _kernelService.Reconfigure(names, LocalOllamaUrl);

        // Installed names come first, followed by catalog names not already installed, compared
        // case-insensitively. For example, installed ["llama3"] and keys {"Llama3", "mistral"}
        // give ["llama3", "mistral"].
        ModelPicker.ItemsSource = names
            .Concat(ModelDetailsPopup._modelMetadata.Keys.Where(k => !names.Contains(k, StringComparer.OrdinalIgnoreCase)))
            .ToList();
        // Reconfigure makes the first installed model the active one.
        ModelPicker.SelectedIndex = names.Count > 0 ? 0 : -1;
    }

    private async void OnModelSelected(object sender, EventArgs e)
    {
        if (ModelPicker.SelectedItem is not string name)
            return;

        // This match is exact and case-sensitive, unlike the filter above. A hit activates the
        // lowercased name.
        if (_installedModels.Any(m => m.name == name))
        {
            _kernelService.SetActiveModel(name.ToLower());
            return;
        }

        // A name that is not installed opens the details popup, which is passed LoadModels as its
        // callback.
        await Navigation.PushModalAsync(new ModelDetailsPopup(name, null, LoadModels));
    }

    private async void OnSendClicked(object sender, EventArgs e)
    {
        var text = MessageEntry.Text?.Trim();
        if (string.IsNullOrWhiteSpace(text))
            return;

        // The transcript is captured before the new user message is added, so the kernel receives
        // the earlier turns (the greeting included) separately from text.
        var transcript = _messages.Select(m => (m.Role, m.Content)).ToList();
        _messages.Add(new ChatHistoryItem { Role = "user", Content = text });
        MessageEntry.Text = string.Empty;

        // This placeholder's index is kept because every later ShowReply call overwrites that same
        // slot.
        _messages.Add(new ChatHistoryItem { Role = "assistant", Content = string.Empty });
        var replyIndex = _messages.Count - 1;
        try
        {
            // Commands are tried first in either mode. A null result falls through to the chat
            // routes.
            if (await RunCommandAsync(text) is string commandReply)
            {
                ShowReply(replyIndex, commandReply);
            }
            else if (ModeToggle.IsLocalSelected)
            {
                // Each token is appended, and the whole text so far replaces the item, so the
                // reply grows on screen as it streams.
                var reply = new StringBuilder();
                await foreach (var token in _kernelService.StreamChatAsync(transcript, text))
                    ShowReply(replyIndex, reply.Append(token).ToString());
            }
            else
            {
                ShowReply(replyIndex, await AskCloudAsync(text));
            }
        }
        catch (Exception ex)
        {
            // The error takes the reply's place and is saved with the rest.
            ShowReply(replyIndex, "❌ " + ex.Message);
        }

        await ChatHistoryStorage.SaveHistoryAsync(_messages.ToList());
    }

    /// <summary>
    /// The plugin commands, in either mode; null when the text is not one.
    /// </summary>
    private async Task<string> RunCommandAsync(string text)
    {
        // The text is split at the first space only. For example, "/wiki Ada Lovelace" gives
        // command "/wiki" and argument "Ada Lovelace", while "/wiki" alone gives an empty
        // argument. Command matching is case-sensitive.
        var parts = text.Split(' ', 2);
        var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        return parts[0] switch
        {
            "/wiki" => await _kernelService.CallWikipediaAsync(argument),
            "/pdf" => await _kernelService.ReadPdfAsync(argument),
            "/db" => await _kernelService.DB_NaturalLanguageAsync(argument),
            "/sql" => await _kernelService.DB_ExecuteSqlAsync(argument),
            _ => null
        };
    }

    /// <summary>
    /// Expert questions go to the expert API by their extracted intent; any other question to its
    /// Ask endpoint.
    /// </summary>
    private async Task<string> AskCloudAsync(string text)
    {
        // A null intent, or any intent other than the three handled cases, goes to the default
        // branch and the generic Ask endpoint.
        var intent = await _ollamaService.ExtractIntentAsync(text);
        switch (intent?.intent)
        {
            case "getPublications":
                return ListOrNone(await _expertApiService.GetPublicationsByExpertAsync(intent.expertName, intent.year),
                    $"No publications found for {intent.expertName}.", p => $"{p.Title} ({p.Journal}, {p.PubDate})");
            case "getConference":
                return ListOrNone(await _expertApiService.GetConferenceByExpertAsync(intent.expertName, intent.year),
                    $"No conferences found for {intent.expertName}.", c => $"{c.CongressName}: {c.SessionTitle} ({c.Topic}, {c.Date})");
            case "getExpertProfile":
                var profile = await _expertApiService.GetExpertProfileAsync(intent.expertName);
                // A missing profile gives a "not found" sentence. A found profile is rendered as
                // five lines: name; speciality and affiliations; state and country; email; bio.
                return profile == null
                    ? $"No profile found for {intent.expertName}."
                    : $"{profile.FullName}\n{profile.Speciality}, {profile.Affiliations}\n{profile.State}, {profile.Country}\n{profile.Email}\n{profile.Bio}";
            default:
                return await _apiChatService.AskAsync(text);
        }
    }

    // A bullet line per item, or the none text for an empty or missing list.
    private static string ListOrNone<T>(List<T> items, string none, Func<T, string> line) =>
        items == null || items.Count == 0 ? none : string.Join("\n", items.Select(item => "• " + line(item)));

    // Replacing the item makes the bound list show the reply as it grows.
    private void ShowReply(int index, string content) =>
        _messages[index] = new ChatHistoryItem { Role = "assistant", Content = content };

    private async void OnEnkeyLogoClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("//MainPage");
    }
}

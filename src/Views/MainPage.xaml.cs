namespace GalraTia.Views;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }

    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
    }

    private async void OnSurgiKOLClicked(object sender, EventArgs e)
    {
        // Handle the click event for SurgiKOL label
        string url = "https://portal-testing.example/"; 
        // Escaping keeps the portal URL's own '?', '&' and '/' from being read as part of the
        // Shell route, so the WebView route receives the whole address in one "url" parameter.
        await Shell.Current.GoToAsync($"WebView?url={Uri.EscapeDataString(url)}");

    }

    private async void OnKOLECTClicked(object sender, EventArgs e)
    {
        // Handle the click event for KOLECT label
        string url = "https://portal-testing.example/"; 
        await Shell.Current.GoToAsync($"WebView?url={Uri.EscapeDataString(url)}");

    }

	/// <summary>
	/// The reset is sent before navigating, so the chatbot page must already be subscribed to
	/// "ResetChat" to clear its history; otherwise the previous conversation is shown again.
	/// </summary>
	private async void OnChatbotLogoClicked(object sender, EventArgs e)
	{
		// Send message to reset chat history
		MessagingCenter.Send<object>(this, "ResetChat");

		// Navigate to the chatbot page
		await Shell.Current.GoToAsync("//Chatbot");
	}

}

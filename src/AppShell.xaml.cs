namespace GalraTia
{
    public partial class AppShell : global::Microsoft.Maui.Controls.Shell
    {
        public AppShell()
        {
            this.InitializeComponent();
            // Registering MainPage and Chatbot again duplicates routes already declared in the
            // shell, which MAUI can reject at startup.
            global::Microsoft.Maui.Controls.Routing.RegisterRoute("MainPage", typeof (global::GalraTia.Views.MainPage));
            global::Microsoft.Maui.Controls.Routing.RegisterRoute("WebView", typeof (global::GalraTia.Views.WebViewPage));
            global::Microsoft.Maui.Controls.Routing.RegisterRoute("Chatbot", typeof (global::GalraTia.Views.Chatbot));
        }
    }
}

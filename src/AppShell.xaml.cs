/*
 * Sets up the navigation shell and registers three page types under string route names.
 */
namespace GalraTia
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Navigating by one of these names creates the page type registered here.
            Routing.RegisterRoute("MainPage", typeof(Views.MainPage));
            Routing.RegisterRoute("WebView", typeof(Views.WebViewPage));
            Routing.RegisterRoute("Chatbot", typeof(Views.Chatbot));
        }
    }
}

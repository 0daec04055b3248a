/*
 * Builds the app, logs its start time, and makes the shell the main page.
 */
namespace GalraTia
{
    public partial class App : Application
    {
        public App()
        {
            // Any failure writing the log is swallowed so startup continues.
            try { System.IO.File.WriteAllText(@"C:\Temp\galratia-log.txt", "App started at: " + DateTime.Now); } catch { }
            InitializeComponent();
            MainPage = new AppShell();
        }
    }
}

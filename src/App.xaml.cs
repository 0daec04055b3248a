namespace GalraTia
{
    public partial class App : global::Microsoft.Maui.Controls.Application
    {
        public App()
        {
            // The log write is wrapped so a missing folder or denied access never stops startup.
            try { System.IO.File.WriteAllText(@"C:\Temp\galratia-log.txt", "App started at: " + DateTime.Now.ToString()); } catch { }
            this.InitializeComponent();
            this.MainPage = new AppShell();
        }
    }
}

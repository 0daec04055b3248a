/*
 * Builds the MAUI host with App as the application class and registers two font files.
 */
namespace GalraTia
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    // Each font file gets an alias, and XAML refers to that alias as the
                    // FontFamily value.
                    fonts.AddFont("Inter-VariableFont.ttf", "InterRegular");
                    fonts.AddFont("Inter-Italic-VariableFont.ttf", "InterItalic");
                });

            // Returns the configured host for the platform startup code to run.
            return builder.Build();
        }
    }
}

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;
using System.Runtime.InteropServices;

namespace GalraTia.WinUI;

/// <summary>
/// The entry point class of the application.
/// </summary>
/// <remarks>
/// If you are using Mutability, this class can be customized to redirect the second instance to the 
/// main instance. See the following documentation for more details:
/// https://github.com/microsoft/ProjectReunion/blob/main/docs/mutability.md#using-custom-mainredirecting-to-main-instance
/// </remarks>
public static class Program
{
    /// <summary>
    /// Native check that the process can host WinUI XAML; it runs before anything else in Main.
    /// </summary>
    [DllImport("Microsoft.ui.xaml.dll")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.SafeDirectories)]
    private static extern void XamlCheckProcessRequirements();

	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.STAThreadAttribute]
    static void Main(string[] args)
    {
		// HACK https://github.com/dotnet/maui/issues/14312.
		// MAUI calls Microsoft.UI.Xaml.Application.Start, which in some cases does not return.
		// Ideally we should call XamlCheckProcessRequirements under TFM net8.0-windows9.0.17763.0,
		// but this causes WACK failures (https://github.com/dotnet/maui/issues/16667).

		XamlCheckProcessRequirements();


		// COM wrappers must be set up before Application.Start creates any WinRT objects.
		global::WinRT.ComWrappersSupport.InitializeComWrappers();
        global::Microsoft.UI.Xaml.Application.Start((p) => {
            // Installing a dispatcher-backed context makes awaits inside the app resume on the UI
            // thread.
            var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
            global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            // The App is created inside the start callback so it is built on the UI thread with
            // that context in place.
            new global::GalraTia.WinUI.App();
        });
    }
}

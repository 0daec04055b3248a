using Microsoft.UI.Xaml.Markup;
using System.CodeDom.Compiler;

namespace GalraTia.WinUI;
/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public class App : global::Microsoft.Maui.MauiWinUIApplication, global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    private bool _contentLoaded;

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    private global::GalraTia.GalraTia_XamlTypeInfo.XamlMetaDataProvider __appProvider;

    public App()
    {
        this.InitializeComponent();
        
    }

	protected override global::Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();



	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
	[global::System.Diagnostics.DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (_contentLoaded)
			return;

		_contentLoaded = true;

        // App.xaml

        global::Microsoft.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Platforms/Windows/App.xaml"));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    private global::GalraTia.GalraTia_XamlTypeInfo.XamlMetaDataProvider _AppProvider
    {
        get
        {
            if (__appProvider == null)
            {
                __appProvider = new global::GalraTia.GalraTia_XamlTypeInfo.XamlMetaDataProvider();
            }
            return __appProvider;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
    {
        return _AppProvider.GetXamlType(type);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
    {
        return _AppProvider.GetXamlType(fullName);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2408")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Microsoft.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
    {
        return _AppProvider.GetXmlnsDefinitions();
    }
}

// Stand-in for the Windows platform (WinUI): gives MAUI a dispatcher, an app-data folder, a
// window with a handler and alerts, starts the app as MauiProgram builds it, runs typed
// commands and prints the current page.
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Storage;

namespace GalraTia.Host;

public sealed class HeadlessHost
{
    private static readonly object _setup = new();
    private static bool _platformReady;

    private readonly UiLoop _loop = new();
    private readonly TextWriter _output;
    private Window _window;

    /// <summary>Every alert shown, as "Title: Message".</summary>
    public List<string> Alerts { get; } = new();

    private HeadlessHost(TextWriter output) => _output = output;

    /// <summary>Starts the app and waits until its first screen stands still.</summary>
    public static HeadlessHost Start(TextWriter output = null)
    {
        lock (_setup)
        {
            if (!_platformReady)
            {
                DispatcherProvider.SetCurrent(new LoopDispatcherProvider());
                var folder = Environment.GetEnvironmentVariable("GALRATIA_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "galratia-data");
                Directory.CreateDirectory(folder);
                typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!
                    .Invoke(null, new object[] { new HostFileSystem(folder) });
                _platformReady = true;
            }
        }

        var host = new HeadlessHost(output ?? TextWriter.Null);
        host.Invoke(host.Open);
        host.WaitUntilStill();
        return host;
    }

    private void Open()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        var subscriptionType = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription", true)!;
        var subscription = DispatchProxy.Create(subscriptionType, typeof(AlertProxy));
        ((AlertProxy)subscription).Host = this;
        var context = new MauiContext(new HostServices(mauiApp.Services, subscriptionType, subscription));

        var application = mauiApp.Services.GetService(typeof(IApplication)) as IApplication;
        _window = (Window)application!.CreateWindow(new ActivationState(context));
        var handler = new StandInWindowHandler();
        handler.SetMauiContext(context);
        _window.Handler = handler;
        var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(_window);
        alertManager!.GetType().GetMethod("Subscribe", Type.EmptyTypes)!.Invoke(alertManager, null);
    }

    /// <summary>Runs one typed command and returns the screen once it stands still.</summary>
    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        Invoke(() =>
        {
            var element = parts.Length > 1 ? Find(CurrentPage, parts[1]) : null;
            if (element == null)
            {
                _output.WriteLine($"[host] nothing named {(parts.Length > 1 ? parts[1] : "")} on {CurrentPage.GetType().Name}");
                return;
            }
            switch (parts[0])
            {
                case "type":
                    ((InputView)element).Text = parts.Length > 2 ? parts[2] : string.Empty;
                    break;
                case "click":
                    ((Button)element).SendClicked();
                    break;
                case "tap":
                    Tap(element);
                    break;
                case "pick":
                    ((Picker)element).SelectedIndex = int.Parse(parts[2]);
                    break;
                default:
                    _output.WriteLine($"[host] unknown command {parts[0]}");
                    break;
            }
        });
        return WaitUntilStill();
    }

    /// <summary>The page on top: the last modal page, else the Shell's current page.</summary>
    public Page CurrentPage =>
        _window.Page.Navigation.ModalStack.LastOrDefault() ?? (_window.Page as Shell)?.CurrentPage ?? _window.Page;

    /// <summary>The current page as text: its type, then images, web address and texts in tree order.</summary>
    public string Screen() => Invoke(() => Render(CurrentPage));

    /// <summary>Runs an action on the app's UI thread and returns its result.</summary>
    public T Invoke<T>(Func<T> func) => _loop.Invoke(func);

    public void Invoke(Action action) => _loop.Invoke(() => { action(); return 0; });

    private string WaitUntilStill()
    {
        string last = null;
        var still = Stopwatch.StartNew();
        var deadline = Stopwatch.StartNew();
        while (deadline.Elapsed < TimeSpan.FromSeconds(60))
        {
            Thread.Sleep(40);
            var (busy, screen) = Invoke(() =>
            {
                Present();
                return (_loop.Busy, Render(CurrentPage));
            });
            if (busy || screen != last)
            {
                last = screen;
                still.Restart();
            }
            else if (still.ElapsedMilliseconds >= 300)
                break;
        }
        return last;
    }

    // What the platform's Shell and page handlers do on screen: create the current shell
    // content's page, and give the page on top a handler.
    private void Present()
    {
        if (_window.Page is Shell { CurrentPage: null } shell)
            ((IShellContentController)shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent();
        if (CurrentPage.Handler == null)
        {
            var handler = new StandInHandler();
            handler.SetMauiContext(_window.Handler.MauiContext);
            CurrentPage.Handler = handler;
        }
    }

    internal void ShowAlert(AlertArguments alert)
    {
        var text = $"{alert.Title}: {alert.Message}";
        Alerts.Add(text);
        _output.Write(Render(CurrentPage));
        _output.WriteLine($"[alert] {text}");
        // Each alert is recorded and answered at once with false, the cancel choice, with no
        // pause. MAUI on Windows instead shows a dialog and waits for the user's choice.
        alert.SetResult(false);
    }

    private static IEnumerable<Element> Tree(Page page)
    {
        var titleView = Shell.GetTitleView(page);
        return (titleView != null ? Descendants(titleView) : Enumerable.Empty<Element>()).Concat(Descendants(page, titleView));
    }

    private static IEnumerable<Element> Descendants(Element element, Element skipped = null)
    {
        if (element is VisualElement { IsVisible: false } || element == skipped)
            yield break;
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var descendant in Descendants(child, skipped))
                yield return descendant;
    }

    private static string ImageFile(Element element) => ((element as Image)?.Source as FileImageSource)?.File;

    private static Element Find(Page page, string name) =>
        page.FindByName(name) as Element
        ?? Tree(page).FirstOrDefault(e => (e as Label)?.Text == name || (e as Button)?.Text == name || ImageFile(e) == name);

    private static void Tap(Element element)
    {
        var view = Descendants(element).OfType<View>().First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var args = new object[sendTapped.GetParameters().Length];
        args[0] = view;
        sendTapped.Invoke(tap, args);
    }

    private static string Render(Page page)
    {
        var text = new StringBuilder($"== {page.GetType().Name} ==\n");
        foreach (var element in Tree(page))
        {
            switch (element)
            {
                case Image:
                    text.AppendLine($"Image: {ImageFile(element)}");
                    break;
                case WebView web:
                    text.AppendLine($"WebView: {(web.Source as UrlWebViewSource)?.Url}");
                    break;
                case Label label:
                    text.AppendLine($"Label: {label.Text}");
                    break;
                case Entry entry:
                    text.AppendLine($"Entry: {entry.Text}");
                    break;
                case Button button:
                    text.AppendLine($"Button: {button.Text}");
                    break;
                case Picker picker:
                    text.AppendLine("Picker: " + string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"[{item}]" : item)));
                    break;
            }
        }
        return text.ToString();
    }
}

/// <summary>Answers MAUI's alert requests: prints them and answers with the cancel button.</summary>
public class AlertProxy : DispatchProxy
{
    internal HeadlessHost Host;

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        if (args?.Length > 1 && args[1] is AlertArguments alert)
            Host.ShowAlert(alert);
        return null;
    }
}

/// <summary>A page's handler, with no platform view: lets the page show alerts.</summary>
internal sealed class StandInHandler : ViewHandler<IView, object>
{
    public StandInHandler() : base(new PropertyMapper<IView, StandInHandler>()) { }

    /// <summary>
    /// The platform view is a bare object, so nothing is drawn, measured or laid out, unlike the
    /// handlers MAUI registers for pages on Windows.
    /// </summary>
    protected override object CreatePlatformView() => new object();
}

/// <summary>The window's handler, with no platform window: holds the MauiContext.</summary>
internal sealed class StandInWindowHandler : ElementHandler<IWindow, object>
{
    public StandInWindowHandler() : base(new PropertyMapper<IWindow, StandInWindowHandler>()) { }

    /// <summary>
    /// The window has no native window behind it, so window size, activation and closing never
    /// happen here as they would on Windows.
    /// </summary>
    protected override object CreatePlatformElement() => new object();
}

/// <summary>The app's services, with the alert subscription MAUI looks up for the window.</summary>
internal sealed class HostServices(IServiceProvider inner, Type subscriptionType, object subscription) : IServiceProvider
{
    public object GetService(Type serviceType) => serviceType == subscriptionType ? subscription : inner.GetService(serviceType);
}

/// <summary>The app-data folder the Windows platform would give.</summary>
internal sealed class HostFileSystem(string appDataDirectory) : IFileSystem
{
    public string AppDataDirectory => appDataDirectory;
    /// <summary>
    /// The cache folder is the system temp folder itself and is shared with other programs. On
    /// Windows, MAUI gives an app-specific cache folder.
    /// </summary>
    public string CacheDirectory => Path.GetTempPath();
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// The UI thread: one thread running posted work in order. It counts running async void
/// methods, so the host can tell when the app has settled.
/// </summary>
internal sealed class UiLoop : SynchronizationContext, IDispatcher
{
    private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private int _operations;

    public UiLoop()
    {
        _thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception ex) { Console.Error.WriteLine("[host] " + ex); }
            }
        }) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    public bool Busy => _queue.Count > 0 || Volatile.Read(ref _operations) > 0;

    public T Invoke<T>(Func<T> func)
    {
        if (Thread.CurrentThread == _thread)
            return func();
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _queue.Add(() =>
        {
            try { result.SetResult(func()); }
            catch (Exception ex) { result.SetException(ex); }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
    public override void OperationStarted() => Interlocked.Increment(ref _operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
    public override SynchronizationContext CreateCopy() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;
    public bool Dispatch(Action action) { _queue.Add(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }
    /// <summary>
    /// Any request for a timer fails with NotSupportedException, whereas MAUI's dispatchers return
    /// a working timer.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
}

/// <summary>Hands each UI thread its own loop as the dispatcher.</summary>
internal sealed class LoopDispatcherProvider : IDispatcherProvider
{
    public IDispatcher GetForCurrentThread() => SynchronizationContext.Current as UiLoop;
}

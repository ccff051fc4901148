// The phone's stand-in: starts the app as MAUI's platform does (the built app, its application
// and window, their handlers and lifecycle), holds the dialogs that DisplayAlert hands to the
// platform, and carries out a person's commands: tap, type, back, sleep, link, finger.
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using PelveTra.Business;
using Plugin.Fingerprint;

namespace PelveTra.Host;

/// <summary>
/// The host. Start one per process: MAUI's dispatcher, Essentials and the platform application
/// are process-wide.
/// </summary>
public sealed class PhoneHost : IPlatformApplication
{
    #region VARIABLES

    private readonly List<(string Title, string Message, string[] Buttons, TaskCompletionSource<string> Answer)> dialogs = [];
    private readonly List<string> events = [];
    private readonly object commandLock = new();
    private volatile bool commandRunning;
    private string lastDrawn;

    #endregion

    #region PROPERTIES

    /// <summary>Gets the phone's main thread.</summary>
    public static MainLoop Loop { get; } = new();

    /// <summary>Gets the screen size in device-independent units (a common Android phone).</summary>
    public int ScreenWidth { get; init; } = 412;
    public int ScreenHeight { get; init; } = 915;

    /// <summary>Gets the folder of the phone's storage: $PELVETRA_HOME, else ~/.pelvetra.</summary>
    public string Home { get; init; } = Environment.GetEnvironmentVariable("PELVETRA_HOME") is { Length: > 0 } home
        ? home
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".pelvetra");

    /// <summary>Gets the drawing of the screen each time it changes on its own (not after a command).</summary>
    public Action<string> ScreenChanged { get; set; }

    public IServiceProvider Services { get; private set; }
    public IApplication Application { get; private set; }
    public Window Window { get; private set; }

    /// <summary>Gets the page on top: the last modal page, else the navigation stack's top.</summary>
    public Page TopPage => Window?.Navigation.ModalStack.LastOrDefault() ?? (Window?.Page as NavigationPage)?.CurrentPage ?? Window?.Page;

    #endregion

    #region START

    /// <summary>
    /// Builds the app and opens its window on the host's main thread, as MAUI's Android platform
    /// does: application, window from Application.CreateWindow, handlers, then Created and Activated.
    /// </summary>
    public PhoneHost Start()
    {
        DiagnosticListener.AllListeners.Subscribe(new NetworkActivity());
        Loop.Crashed = e => Report("crash: " + e);
        Loop.Settled = OnSettled;
        Loop.Start();
        Loop.Invoke(() =>
        {
            // The phone's locale: a machine without one (LANG=C) gets a US phone's.
            if (string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name))
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture =
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            }
            Directory.CreateDirectory(Home);
            DispatcherProvider.SetCurrent(Loop);
            new DeviceServices(Home, typeof(App).Assembly, Report).Install(Loop);
            App.ScreenWidth = ScreenWidth;
            App.ScreenHeight = ScreenHeight;

            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            Services = new HostServices(mauiApp.Services, this);
            IPlatformApplication.Current = this;
            var context = new MauiContext(Services);
            Application = Services.GetRequiredService<IApplication>();
            Attach((Element)Application, context);
            Window = (Window)Application.CreateWindow(new ActivationState(context));
            Attach(Window, context);
            Attach(Window.Page, context);
            IWindow window = Window;
            window.FrameChanged(new Rect(0, 0, ScreenWidth, ScreenHeight));
            window.Created();
            window.Activated();
            // The phone's push service hands the app its device token once the app has started.
            Services.GetRequiredService<PelveTra.Utilities.IPlatformUtilities>().RegisterForPushNotifications();
            return true;
        });
        return this;
    }

    /// <summary>
    /// Gives an element a handler with the host's MAUI context, as the platform does when it shows it.
    /// </summary>
    internal static void Attach(Element element, IMauiContext context)
    {
        if (element == null || ((IElement)element).Handler != null) return;
        IElementHandler handler = element is VisualElement ? new HostPageHandler() : new HostElementHandler();
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    #endregion

    #region COMMANDS

    /// <summary>Carries out one command, waits until the app has settled, and returns the screen.</summary>
    public string Execute(string command)
    {
        lock (commandLock)
        {
            commandRunning = true;
            try
            {
                string answer = Loop.Invoke(() =>
                {
                    try { return Run(command.Trim()); }
                    catch (Exception e) { return "crash: " + e; }
                });
                if (answer == "quit") return answer;
                if (answer != null) Report(answer);
                // Settled, no request on the network and no loading indicator left on the screen (or 20 s passed).
                var end = DateTime.UtcNow.AddSeconds(20);
                Loop.WaitIdle(end - DateTime.UtcNow);
                while (DateTime.UtcNow < end && (NetworkActivity.InFlight > 0 || Loop.Invoke(() => TopPage != null && Screen.Read(TopPage).Any(i => i.Line == Screen.LOADING))))
                {
                    Thread.Sleep(50);
                    Loop.WaitIdle(end - DateTime.UtcNow);
                }
                return Loop.Invoke(() => lastDrawn = Render());
            }
            finally
            {
                commandRunning = false;
            }
        }
    }

    /// <summary>
    /// Waits until the page on top is one of the given pages (by type name); returns the top page's name.
    /// </summary>
    public string WaitForPage(TimeSpan max, params string[] pageNames)
    {
        var end = DateTime.UtcNow + max;
        string name;
        while (!pageNames.Contains(name = Loop.Invoke(() => TopPage?.GetType().Name)) && DateTime.UtcNow < end)
        {
            Thread.Sleep(50);
        }
        return name;
    }

    private string Run(string command)
    {
        string[] parts = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        IWindow window = Window;
        switch (parts.FirstOrDefault()?.ToLowerInvariant() ?? "")
        {
            case "":
                return null;
            case "tap":
                return Tap(rest);
            case "type":
                return TypeInto(rest);
            case "back":
                return window.BackButtonClicked() ? null : "back: nothing to go back to; the app would close";
            case "sleep":
                // Android's order: pause, stop; then restart and resume. The time asleep is
                // moved back as if that many minutes had passed.
                if (!double.TryParse(rest, out double minutes)) return "sleep MINUTES";
                window.Deactivated();
                window.Stopped();
                BusinessFacade.Instance.SleepTime = BusinessFacade.Instance.SleepTime.AddMinutes(-minutes);
                window.Resumed();
                window.Activated();
                return null;
            case "link":
                App.RespondToDeepLink(rest).ContinueWith(t => Report("crash: " + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                return null;
            case "finger":
                CrossFingerprint.SetNextReading(rest.Equals("yes", StringComparison.OrdinalIgnoreCase));
                return null;
            case "quit":
                return "quit";
            default:
                return "commands: tap TEXT [N] | type FIELD TEXT | back | sleep MINUTES | link URL | finger yes|no | quit";
        }
    }

    /// <summary>
    /// Taps an alert's button, else the last item on the screen with that text (overlays come
    /// last; one that can be touched before a plain label), or the Nth of them for "TEXT N",
    /// else the last whose text holds it.
    /// </summary>
    private string Tap(string text)
    {
        if (dialogs.Count > 0)
        {
            var dialog = dialogs[^1];
            string button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null) return $"the alert is open: tap one of {string.Join(", ", dialog.Buttons)}";
            dialogs.RemoveAt(dialogs.Count - 1);
            dialog.Answer.SetResult(button);
            return null;
        }
        var items = Screen.Read(TopPage).Where(i => !string.IsNullOrEmpty(i.Text) && i.Element is not InputView).ToList();
        List<ScreenItem> Exact(string name) => items.Where(i => string.Equals(i.Text.Trim(), name, StringComparison.OrdinalIgnoreCase)).ToList();
        var exact = Exact(text);
        // "TEXT N": the Nth of the items with that text, top down, when no item is named "TEXT N".
        var numbered = Regex.Match(text, @"^(.+) (\d+)$");
        if (exact.Count == 0 && numbered.Success && Exact(numbered.Groups[1].Value) is { Count: > 0 } same)
        {
            var touchable = same.Where(Screen.Touchable).ToList();
            var nth = (touchable.Count > 0 ? touchable : same).ElementAtOrDefault(int.Parse(numbered.Groups[2].Value) - 1);
            return nth == null ? "nothing to tap: " + text : Screen.Tap(nth);
        }
        var item = exact.LastOrDefault(Screen.Touchable) ?? exact.LastOrDefault()
            ?? items.LastOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
        return item == null ? "nothing to tap: " + text : Screen.Tap(item);
    }

    /// <summary>
    /// Types into the field whose name starts the text (the longest such name, as names have
    /// spaces; a required field's " *" may be left out). A field with no name of its own goes by
    /// the text just before it on the screen, as a person reads it.
    /// </summary>
    private string TypeInto(string rest)
    {
        string before = null;
        var match = Screen.Read(TopPage).Select(i => (Item: i, Before: i.Element is InputView or Picker or DatePicker ? before : before = string.IsNullOrWhiteSpace(i.Text) ? before : i.Text.Trim()))
            .Where(i => i.Item.Element is InputView or Picker or DatePicker)
            .SelectMany(f => (Screen.FieldNames(f.Item.Element) is { Count: > 0 } names ? names : f.Before == null ? [] : [f.Before])
                .SelectMany(name => new[] { name, name.TrimEnd('*', ':', ' ') }).Select(name => (Field: f.Item, Name: name)))
            .Where(f => rest.StartsWith(f.Name + " ", StringComparison.OrdinalIgnoreCase) || rest.Equals(f.Name, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(f => f.Name.Length).FirstOrDefault();
        return match.Field == null
            ? "no such field: " + rest
            : Screen.Type(match.Field, rest.Length > match.Name.Length ? rest[(match.Name.Length + 1)..] : "");
    }

    #endregion

    #region SCREEN

    /// <summary>
    /// Shows a dialog that the app asked the platform for (DisplayAlert, DisplayActionSheet) and
    /// returns the button a person taps.
    /// </summary>
    internal Task<string> ShowDialog(string title, string message, string[] buttons)
    {
        var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        Loop.Dispatch(() => dialogs.Add((title, message, buttons.Where(b => b != null).ToArray(), answer)));
        return answer.Task;
    }

    /// <summary>
    /// Notes what the phone did outside the app (opened a link, the dialler...); shown with the next screen.
    /// </summary>
    internal void Report(string text)
    {
        lock (events) events.Add(text);
    }

    /// <summary>
    /// Draws the top page, a waiting fingerprint scan, the open alert and what the phone did.
    /// Call it on the main thread.
    /// </summary>
    public string Render()
    {
        var text = new StringBuilder(TopPage == null ? "== (no page) ==\n" : Screen.Draw(TopPage));
        if (CrossFingerprint.PendingRequest is { } scan)
        {
            text.Append($"(( fingerprint: {scan.Title}: {scan.Reason} -- finger yes|no ))\n");
        }
        if (dialogs.Count > 0)
        {
            var (title, message, buttons, _) = dialogs[^1];
            text.Append($"+-- ALERT: {title}\n| {message}\n| {string.Join("  ", buttons.Select(b => $"( {b} )"))}\n+--\n");
        }
        lock (events)
        {
            events.ForEach(e => text.Append(">> ").Append(e).Append('\n'));
            events.Clear();
        }
        return text.ToString();
    }

    /// <summary>
    /// Redraws the screen when it changed on its own (a page pushed after loading, an alert).
    /// </summary>
    private void OnSettled()
    {
        if (commandRunning || ScreenChanged == null || Window == null) return;
        string drawn = Render();
        if (drawn != lastDrawn)
        {
            lastDrawn = drawn;
            ScreenChanged(drawn);
        }
    }

    #endregion
}

/// <summary>
/// The phone's network activity: the app's HTTP requests in flight, from HttpClient's diagnostic events.
/// </summary>
internal sealed class NetworkActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    private static int inFlight;

    public static int InFlight => Volatile.Read(ref inFlight);

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object> value)
    {
        if (value.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
        else if (value.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
    }

    public void OnCompleted() { }

    public void OnError(Exception error) { }
}

// Test helpers for the EvriLia.Maui tests: the platform's part (inline UI dispatcher, MainThread, Connectivity, dialogs) and a recording fake.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Xunit;

namespace GarriTix.Tests.Maui;

/// <summary>
/// Tests in this collection share the static state Ui sets up, so they must not run in parallel.
/// </summary>
[CollectionDefinition("Maui", DisableParallelization = true)]
public class MauiCollection { }

/// <summary>
/// One object stands in for the dispatcher, its provider and connectivity, so the tests control
/// both UI dispatching and network state from one place.
/// </summary>
public sealed class Ui : IDispatcher, IDispatcherProvider, IConnectivity
{
    public static readonly Ui Current = new();
    /// <summary>
    /// Every dialog shown since the last Install, each recorded as its title and buttons joined
    /// with "|".
    /// </summary>
    public static readonly List<string> Shown = new();
    /// <summary>
    /// The button the fake user presses on every dialog, set by ShowPage; null means the dialog is
    /// dismissed.
    /// </summary>
    static string pressed;
    public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;

    // Each test class starts here: the App tests' host sets the same process-wide state.
    public static void Install()
    {
        DispatcherProvider.SetCurrent(Current);
        // Through non-public setters, MainThread reports the caller as the main thread and runs
        // invoked actions inline.
        Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true), (Action<Action>)(a => a()));
        Set(typeof(Connectivity), "SetCurrent", Current);
        // Clearing Application.Current leaves no window, the starting point for tests that never
        // call ShowPage.
        Application.Current = null;
        Current.NetworkAccess = NetworkAccess.Internet;
        Shown.Clear();
    }

    public static void Until(Func<bool> done)
    {
        // Polls every 20 ms up to 300 times, about six seconds, then asserts, so a timeout fails
        // the test instead of hanging it.
        for (var i = 0; i < 300 && !done(); i++) Thread.Sleep(20);
        Assert.True(done());
    }

    /// <summary>
    /// Calls a private static method by name; if the name is not found, GetMethod returns null and
    /// the call throws.
    /// </summary>
    static void Set(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    /// <summary>
    /// No dispatch ever needs a thread switch: actions run at once on the caller's thread.
    /// </summary>
    public bool IsDispatchRequired => false;
    public IDispatcher GetForCurrentThread() => this;
    public bool Dispatch(Action action) { action(); return true; }
    /// <summary>
    /// Delayed dispatch and timers are not provided; code that needs them throws
    /// NotSupportedException.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [];
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    // An application whose window shows a page; on its alerts, sheets and prompts the user presses `button` (null: dismisses).
    public static void ShowPage(string button)
    {
        pressed = button;
        var services = new ServiceCollection()
            .AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => (p, a) => Task.FromResult(Ask(a.Title, a.Accept, a.Cancel) is { } b && b == a.Accept))
            .AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet", (_, _) => (p, a) => Task.FromResult(Ask([a.Title, .. a.Buttons, a.Destruction, a.Cancel])))
            .AddKeyedSingleton<Func<Page, PromptArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayPrompt", (_, _) => (p, a) => Task.FromResult(Ask(a.Title, a.Accept, a.Cancel) is { } b && b != a.Cancel ? b : null))
            .BuildServiceProvider();
        var page = new ContentPage();
        // Handlers sharing one MauiContext are attached to the application, to a window it creates
        // and to the page, so the keyed dialog delegates above are resolved from these services.
        var app = new Application { MainPage = page };
        var context = new MauiContext(services);
        Attach(app, new Handler(), context);
        Attach((Element)((IApplication)app).CreateWindow(new ActivationState(context)), new Handler(), context);
        Attach(page, new PageHandler(), context);
    }

    /// <summary>
    /// Records the dialog, turning null parts into empty strings through Join, and answers with the
    /// preset button.
    /// </summary>
    static string Ask(params string[] dialog) { Shown.Add(string.Join("|", dialog)); return pressed; }

    static void Attach(Element element, IElementHandler handler, IMauiContext context)
    {
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    /// <summary>
    /// Minimal handlers whose platform element is a plain object; they only mark the elements as
    /// attached.
    /// </summary>
    sealed class Handler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, IElementHandler>())
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, IViewHandler>())
    {
        protected override object CreatePlatformView() => new();
    }
}

// Records the calls to a service the code under test was handed (void and Task methods).
public class Fake<T> : DispatchProxy where T : class
{
    /// <summary>
    /// Handed out to the caller by Make and locked on every add, since the code under test may call
    /// from other threads.
    /// </summary>
    readonly List<string> calls = new();
    /// <summary>
    /// Create returns the proxy typed as T; casting through object reaches the Fake instance so its
    /// call list can be handed out.
    /// </summary>
    public static (T It, List<string> Calls) Make() { var f = Create<T, Fake<T>>(); return (f, ((Fake<T>)(object)f).calls); }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        // Each call is recorded as its name with its arguments joined by commas, for example
        // ShowAlertAsync(msg,Error,OK).
        lock (calls) calls.Add(method.Name + "(" + string.Join(",", args) + ")");
        // Task methods get a completed task, Task<T> methods a task made from a null result, and
        // every other method returns null.
        return method.ReturnType == typeof(Task) ? Task.CompletedTask
            : method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>)
                ? typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(method.ReturnType.GenericTypeArguments).Invoke(null, [null]) : null;
    }
}

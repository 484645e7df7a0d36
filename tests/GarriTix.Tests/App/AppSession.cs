/*
 * Runs the whole app in-process for tests. Start can boot the ClubApi backend on loopback, then
 * has HostRuntime build the Maui app against that backend's URL, with a fresh temporary data
 * folder. StartLoggedIn seeds a member, and optionally an expected child, straight into the
 * backend's Store, then drives the welcome and login pages through host text commands. Tab, Ui and
 * Do each run work on the host and then call WaitIdle before returning. Dispose stops the host,
 * clears the shared messenger, stops the backend and deletes the data folder, in that order.
 */
using AndroidHost;
using ClubApi;
using EvriLia.Shared;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Xunit;

namespace GarriTix.Tests.App;

/// <summary>
/// Tests in the App collection run one at a time, because sessions share static state such as
/// BramezoGlobals.AppSettings and the default WeakReferenceMessenger.
/// </summary>
[CollectionDefinition("App", DisableParallelization = true)]
public class AppCollection
{
}

/// <summary>
/// The app started as the host starts it, against the backend stand-in on a free loopback port.
/// </summary>
public sealed class AppSession : IDisposable
{
    /// <summary>
    /// Each session gets a new temporary folder, which is handed to the host as the app's data
    /// folder and deleted in Dispose.
    /// </summary>
    private readonly string dataDir = Directory.CreateTempSubdirectory("garritix-test").FullName;

    public WebApplication Backend { get; private set; }
    public Store Store => Backend.Services.GetRequiredService<Store>();
    public HostRuntime Host { get; } = new HostRuntime();

    public static AppSession Start(bool backendRunning = true)
    {
        var session = new AppSession();
        // When backendRunning is false, no backend is started and the app is pointed at this fixed
        // loopback address.
        var url = "http://127.0.0.1:9/";
        if (backendRunning)
        {
            session.Backend = ClubApiHost.StartAsync("http://127.0.0.1:0", "https://127.0.0.1:0").GetAwaiter().GetResult();
            url = session.Backend.Urls.First().TrimEnd('/') + "/";
        }
        session.Host.Start(() =>
        {
            var app = MauiProgram.CreateMauiApp();
            // This is written after CreateMauiApp returns, so it replaces any base URL that
            // building the app put there.
            BramezoGlobals.AppSettings.BackendStatus.BaseUrl = url;
            return app;
        }, session.dataDir);
        session.Host.WaitIdle();
        return session;
    }

    public Member Member { get; private set; }

    /// <summary>
    /// An onboarded member (with a pregnancy when asked) that the backend holds, logged in through
    /// the welcome and login pages; ends on the app's first tab.
    /// </summary>
    public static AppSession StartLoggedIn(bool pregnant = true)
    {
        var session = Start();
        var store = session.Store;
        // The Email and Password set here are the ones the login steps below type in.
        var member = new Member { Id = store.NewId(), ProfileId = store.NewId(), Email = "anna.svensson@example.se", Password = "Secret123", First = "Anna", Last = "Svensson", Status = 2 };
        store.Members[member.Id] = member;
        var family = store.NewFamily(member);
        if (pregnant)
            family.Kids.Add(new Kid { ChildId = 1000, ProfileId = store.NewId(), BirthDate = DateTime.Today.AddDays(100) });
        session.Member = member;
        // Each step is a host command run to idle: choose Sweden, open login, fill in both fields,
        // then sign in.
        session.Do("do SwedenCommand");
        session.Do("do LoginCommand");
        session.Do("set Email.Value " + member.Email);
        session.Do("set Password.Value " + member.Password);
        session.Do("do SignInCommand");
        return session;
    }

    /// <summary>
    /// This is null when the host has no current page.
    /// </summary>
    public string Page => Host.CurrentPage?.GetType().Name;

    /// <summary>
    /// This throws InvalidCastException when the page's BindingContext is not a T, and
    /// NullReferenceException when there is no current page.
    /// </summary>
    public T Vm<T>() => (T)Host.CurrentPage.BindingContext;

    // A tab opened as a tap on it would.
    public void Tab(string route)
    {
        // The "//" prefix makes the Shell route absolute. The GoToAsync task is not awaited, so
        // the WaitIdle that follows is the only wait.
        Host.Run(() => { _ = Shell.Current.GoToAsync("//" + route); });
        Host.WaitIdle();
    }

    public void Ui(Action work)
    {
        Host.Run(work);
        Host.WaitIdle();
    }

    public string Do(string command)
    {
        var output = Host.Execute(command);
        Host.WaitIdle();
        // The command's output is joined directly, with no separator, to the last five host lines,
        // which are joined by newlines. For example, output "ok" and lines A to F give
        // "okB\nC\nD\nE\nF".
        return output + string.Join("\n", Host.Lines.TakeLast(5));
    }

    public void Dispose()
    {
        // The host is stopped first. Then the messenger is reset so the next session starts with
        // no registrations, and then the backend is stopped and disposed.
        Host.Dispose();
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        Backend?.StopAsync().GetAwaiter().GetResult();
        (Backend as IAsyncDisposable)?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        // An IOException while deleting the folder, such as a file still held open, is ignored;
        // other exceptions still propagate.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}

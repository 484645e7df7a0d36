#if ANDROID
using Android.Provider;
#endif
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Maui.Messages;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Helpers;
using System;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using EvriLia.Shared.Models;
#if ANDROID
using Android.Views;
#endif

namespace EvriLia.Maui.Services;

/// <summary>
/// Navigation, storage, e-mail and screen helpers for Android. Navigation runs on the main thread
/// and looks only at the page of the first window.
/// </summary>
public class PlatformFunctions : IPlatformFunctions
{
    /// <summary>
    /// Holds each view name with the time its teardown was logged, so views still alive more than a
    /// minute later can be reported.
    /// </summary>
    public List<Tuple<string, DateTime>> DestructViewsList { get; set; } = new();

    private System.Timers.Timer runGcCollectTimer = new System.Timers.Timer();

    public PlatformFunctions()
    {
    }

    /// <summary>
    /// Pops one page unless the current view model forbids going back. Returns true even when
    /// nothing was popped.
    /// </summary>
    public async Task<bool> GoBack()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Microsoft.Maui.Controls.Application.Current != null)
            {
                var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
                Microsoft.Maui.Controls.Shell? shellPage = currentPage as Microsoft.Maui.Controls.Shell;
                if (shellPage != null && shellPage.Navigation != null)
                {
                    if (!RunNavBackIsAllowed(shellPage.CurrentPage))
                    {
                        return;
                    }
                    // Cleanup runs before the pop, while the view model is still bound to the
                    // current page.
                    RunCleanUp(shellPage.CurrentPage);
                    await Microsoft.Maui.Controls.Shell.Current.Navigation.PopAsync();
                    return;
                }
            }

            // Reached only when the window page is not a Shell with navigation, because the Shell
            // branch returns.
            if (Microsoft.Maui.Controls.Application.Current != null)
            {
                var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
                var navigationPage = currentPage as Microsoft.Maui.Controls.NavigationPage;
                if (navigationPage == null)
                {
                    ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("navigationPage is null");
                }
                else
                {
                    if (!RunNavBackIsAllowed(navigationPage.CurrentPage))
                    {
                        return;
                    }
                    RunCleanUp(navigationPage.CurrentPage);
                    await navigationPage.Navigation.PopAsync();
                }
            }

        });

        return true;
    }

    /// <summary>
    /// Goes back one level with ".." and hands dic to the page below as navigation parameters.
    /// Outside Shell it only logs.
    /// </summary>
    public async Task<bool> GoBackAsync(Dictionary<string, object> dic)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Microsoft.Maui.Controls.Application.Current != null)
            {
                var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
                Microsoft.Maui.Controls.Shell? shellPage = currentPage as Microsoft.Maui.Controls.Shell;
                if (shellPage != null && shellPage.Navigation != null)
                {
                    if (!RunNavBackIsAllowed(shellPage.CurrentPage))
                    {
                        return;
                    }
                    RunCleanUp(shellPage.CurrentPage);
                    await Microsoft.Maui.Controls.Shell.Current.GoToAsync("..", dic);
                    return;
                }

            }

            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("GoBackAsync with parameters is only supported from Shell");
        });

        return true;
    }

    /// <summary>
    /// Drops the page under the current one, cleaning it up first.
    /// </summary>
    public void RemovePreviousPage()
    {
        if (Microsoft.Maui.Controls.Application.Current != null)
        {
            var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
            Microsoft.Maui.Controls.Shell? shellPage = currentPage as Microsoft.Maui.Controls.Shell;
            if (shellPage != null)
            {
                var previousPageIndex = shellPage.Navigation.NavigationStack.Count - 2;
                // Index 0 is the root page and is never removed. With two pages on the stack the
                // index is 0 and nothing happens.
                if (previousPageIndex > 0)
                {
                    RunCleanUp(shellPage.Navigation.NavigationStack[previousPageIndex]);
                    shellPage.Navigation.RemovePage(shellPage.Navigation.NavigationStack[previousPageIndex]);
                }

            }
        }
    }

    /// <summary>
    /// In Shell the modal is popped without asking NavBackIsAllowed. Only the NavigationPage path
    /// checks it.
    /// </summary>
    public virtual async Task RemoveModalPageAsync()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Microsoft.Maui.Controls.Application.Current != null)
            {
                var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
                Microsoft.Maui.Controls.Shell? shellPage = currentPage as Microsoft.Maui.Controls.Shell;
                if (shellPage != null && shellPage.Navigation != null)
                {
                    RunCleanUp(shellPage.CurrentPage);
                    await Microsoft.Maui.Controls.Shell.Current.Navigation.PopModalAsync();
                    return;
                }
            }

            if (Microsoft.Maui.Controls.Application.Current != null)
            {
                var currentPage = Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
                var navigationPage = currentPage as Microsoft.Maui.Controls.NavigationPage;
                if (navigationPage == null)
                {
                    ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("navigationPage is null");
                }
                else
                {
                    if (!RunNavBackIsAllowed(navigationPage.CurrentPage))
                    {
                        return;
                    }
                    RunCleanUp(navigationPage.CurrentPage);
                    await navigationPage.Navigation.PopModalAsync();
                }
            }

        });
    }

    /// <summary>
    /// Runs only on physical devices, not emulators.
    /// </summary>
    private void StartDestructViewLog(string viewName)
    {
        if (Microsoft.Maui.Devices.DeviceInfo.DeviceType == Microsoft.Maui.Devices.DeviceType.Physical)
        {
            runGcCollectTimer.Enabled = true;
            runGcCollectTimer.AutoReset = true;

            Console.WriteLine("Start to destruct view " + viewName);
            DestructViewsList.Add(new Tuple<string, DateTime>(viewName, DateTime.Now));
        }
    }
    /// <summary>
    /// Forces a full collection and finalizer pass, then reports the first logged view that is more
    /// than a minute old.
    /// </summary>
    private void OnTimerRunGcCollect(object sender, ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            long memoryBefore = GC.GetGCMemoryInfo().TotalCommittedBytes;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            long memoryAfter = GC.GetGCMemoryInfo().TotalCommittedBytes;
            // Bytes divided by 1024² give MB. For example, 52,428,800 bytes prints as 50.00 MB.
            Console.WriteLine($"Before: {memoryBefore / Math.Pow(1024, 2):N2} MB / After: {memoryAfter / Math.Pow(1024, 2):N2} MB");

            var destructView = DestructViewsList.FirstOrDefault(x => x.Item2 < DateTime.Now.AddMinutes(-1));
            if (destructView != null)
            {
                ServiceHelper.GetService<IDialogService>().ShowAlertAsync(destructView.Item1 + " View still in memory after destruct time " + destructView.Item2.ToShortTimeString(), "Memmory Warning", "Ok");
            }

            // After this the timer fires at most once more.
            runGcCollectTimer.AutoReset = false;
        });
    }

    public virtual void OnNavigatedTo(object? args)
    {
    }

    /// <summary>
    /// page must be a Page, or the cast throws InvalidCastException.
    /// </summary>
    public virtual async Task PushModal(object page)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.Navigation.PushModalAsync((Microsoft.Maui.Controls.Page)page);
        });
    }
    public virtual async Task PushModal(object page, bool animated)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.Navigation.PushModalAsync((Microsoft.Maui.Controls.Page)page, animated);
        });
    }

    public virtual async Task GoToAsync(string page)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync(page);
        });
    }

    public virtual async Task GoToAsync(string page, bool animated)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync(page, animated);
        });
    }

    public virtual async Task GoToAsync(string page, Dictionary<string, object> dic)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync(page, dic);
        });
    }

    public virtual async Task GoToAsync(string page, bool animated, Dictionary<string, object> dic)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync(page, animated, dic);
        });
    }

    /// <summary>
    /// Only sends TmChangeAppShellMessage. The receiver swaps the shell, so true returns before
    /// that happens.
    /// </summary>
    public bool GoToRootViewAsync(string page)
    {
        var message = new TmChangeAppShellMessage(page);
        WeakReferenceMessenger.Default.Send(message);

        return true;
    }

    public async Task ReplaceRootViewAsync(object page, int index = 0)
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // page must be a ShellContent and index must lie within Items, or this throws.
            Microsoft.Maui.Controls.Shell.Current.Items[index] = (Microsoft.Maui.Controls.ShellContent)page;
        });
    }

    public string AppVersionInfo()
    {
        return $"{TmResources.Application_Version} {AppInfo.VersionString} ({AppInfo.BuildString})";
    }

    public string GetDeviceId()
    {
#if ANDROID
        // Falls back to a fixed literal when Android returns no android_id.
        return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, "android_id") ?? "AndroidDeviceId";
#else
        return "AndroidDeviceId";
#endif

    }

    /// <summary>
    /// Skipped when CleanupPerformed is already true, so a cleaned view model is not cleaned again.
    /// </summary>
    private void RunCleanUp(Microsoft.Maui.Controls.Page view)
    {
        var baseViewModel = view.BindingContext as Shared.ViewModels.BaseViewModel;
        if (baseViewModel != null && !baseViewModel.CleanupPerformed)
        {
            baseViewModel.CleanUp();
        }
    }

    /// <summary>
    /// Pages without a BaseViewModel binding context may always go back.
    /// </summary>
    private bool RunNavBackIsAllowed(Microsoft.Maui.Controls.Page view)
    {
        var baseViewModel = view.BindingContext as Shared.ViewModels.BaseViewModel;
        return baseViewModel == null || baseViewModel.NavBackIsAllowed();
    }

    public string GetPreferences(string key, string defaultValue)
    {
        return Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);
    }

    /// <summary>
    /// A missing key or any read failure returns defaultValue.
    /// </summary>
    public async Task<string> GetSecureStorageAsync(string key, string defaultValue)
    {
        try
        {
            await Task.FromResult(true);
            var get = Task.Run(async () => await Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(key)).Result;
            return get ?? defaultValue;
        }
        catch
        {
            return defaultValue;
        }
    }

    public void SetPreferences(string key, bool value)
    {
        Microsoft.Maui.Storage.Preferences.Set(key, value);
    }

    public Task<string> GetPreferencesAsync(string key, string defaultValue)
    {
        return Task.FromResult(GetPreferences(key, defaultValue));
    }

    public Task<DateTime> GetPreferencesAsync(string key, DateTime defaultValue)
    {
        return Task.FromResult(GetPreferences(key, defaultValue));
    }

    /// <summary>
    /// Runs later on the main thread, so the caller returns before the change. The global flag is
    /// set to match the display setting.
    /// </summary>
    public virtual void KeepScreenOn(bool keepScreenOn)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await Task.Delay(500);// Can not trust the UI when change keep screen on without small delay
            DeviceDisplay.KeepScreenOn = keepScreenOn;
            BramezoGlobals.KeepScreenOn = keepScreenOn;
        });
    }

    /// <summary>
    /// Any failure, such as no mail app, is swallowed, so the caller cannot tell whether a composer
    /// opened.
    /// </summary>
    public async Task ComposeEmail(string subject, string body, List<string> to, List<string> cc, List<string> bcc)
    {
        try
        {
            EmailMessage message = new EmailMessage
            {
                Subject = subject,
                Body = body,
                To = to,
                Cc = cc,
                Bcc = bcc
            };
            await Email.ComposeAsync(message);
        }
        catch (Exception)
        {
        }

        await Task.FromResult(true);
    }

    public async Task OpenEmailClient()
    {
        await ServiceHelper.GetService<IMailClientService>().OpenMail();
    }

    public bool GetPreferences(string key, bool defaultValue)
    {
        return Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);
    }

    public async Task SetSecureStorageAsync(string key, string value)
    {
        await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(key, value);
    }

    public void SetPreferences(string key, string value)
    {
        Microsoft.Maui.Storage.Preferences.Set(key, value);
    }

    public int GetPreferences(string key, int defaultValue)
    {
        return Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);
    }

    public void SetPreferences(string key, int value)
    {
        Microsoft.Maui.Storage.Preferences.Set(key, value);
    }

    public DateTime GetPreferences(string key, DateTime defaultValue)
    {
        return Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);
    }

    public void SetPreferences(string key, DateTime value)
    {
        Microsoft.Maui.Storage.Preferences.Set(key, value);
    }
}

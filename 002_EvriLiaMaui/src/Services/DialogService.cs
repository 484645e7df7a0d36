/*
 * Shows alerts, confirmations, action sheets and prompts on the page of the application's first
 * window, each run on the main thread, and shows toasts and progress dialogs through
 * Acr.UserDialogs. When there is no current application or that window has no page, no dialog
 * appears and the method returns a default instead: nothing, false or an empty string. Each
 * awaitable method completes only after the user closes its dialog.
 */
using EvriLia.Shared.Services.Interfaces;
using Acr.UserDialogs;

namespace EvriLia.Maui.Services;

public class DialogService : IDialogService
{
    public async Task ShowAlertAsync(string message, string title, string buttonLabel)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Application.Current != null && Application.Current.Windows[0].Page != null)
            {
                var p = Application.Current.Windows[0].Page;
                if (p != null)
                {
                    await p.DisplayAlert(title, message, buttonLabel);
                }
            }
        });
    }

    /// <summary>
    /// Returns true only when the accept button is pressed; false covers both cancel and the case
    /// where no page exists to show the alert on.
    /// </summary>
    public async Task<bool> ShowAlertAsync(string message, string title, string buttonAccept, string buttonCancel)
    {
         return await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Application.Current != null && Application.Current.Windows[0].Page != null)
            {
                var p = Application.Current.Windows[0].Page;
                if (p != null)
                {
                    return await p.DisplayAlert(title, message, buttonAccept, buttonCancel);
                }
            }
            return false;
        });
    }

    public async Task<string> ShowActionSheetAsync(string title, string cancel, string destructive,
        params string[] buttons)
    {
        // A null title is turned into an empty string before it reaches DisplayActionSheet.
        if (string.IsNullOrEmpty(title))
        {
            title = "";
        }

        // Empty-string entries are dropped so they do not appear as blank buttons; null entries
        // are kept.
        buttons = buttons.Where(c => c != string.Empty).ToArray();

        var result = string.Empty;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Application.Current != null && Application.Current.Windows[0].Page != null)
            {
                var p = Application.Current.Windows[0].Page;
                if (p != null)
                {
                    result = await p.DisplayActionSheet(title, cancel, destructive, buttons);
                }
            }
        });

        // A null result from the sheet becomes an empty string, so callers never receive null.
        return result ?? string.Empty;
    }

    public async Task<string> ShowPromptAsync(string message, string title, string ok, string cancel, string initValue = "")
    {
        var result = string.Empty;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Application.Current != null && Application.Current.Windows[0].Page != null)
            {
                var p = Application.Current.Windows[0].Page;
                if (p != null)
                {
                    result = await p.DisplayPromptAsync(title, message, ok, cancel, initialValue: initValue);
                }
            }
        });

        // A null prompt result becomes an empty string, so callers cannot tell it apart from an
        // empty entry.
        return result ?? string.Empty;
    }

    public async Task<bool> ConfirmAsync(string message, string title, string ok, string cancel)
    {
        bool? result = false;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (Application.Current != null && Application.Current.Windows[0].Page != null)
            {
                var p = Application.Current.Windows[0].Page;
                result = p != null && await p.DisplayAlert(title, message, ok, cancel);
            }
        });

        // False unless a page existed and the user chose ok.
        return result is true;
    }

    /// <summary>
    /// The caller owns the returned handle and disposes it to close the progress dialog.
    /// </summary>
    public IDisposable GetProgress(string title = "")
    {
        var config = new ProgressDialogConfig();
        config.SetTitle(title);
        config.SetMaskType(MaskType.Black);
        return UserDialogs.Instance.Progress(config);
    }

    public void ShowToast(string message, int durationSecs = 3)
    {
        // On iOS the message is padded with a line break before and after it.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            message = "\n" + message + "\n";
        }

        // Queued on the main thread without waiting, so ShowToast returns before the toast
        // appears.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UserDialogs.Instance.Toast(
                new ToastConfig(message)
                    .SetBackgroundColor(System.Drawing.Color.Gray)
                    .SetMessageTextColor(System.Drawing.Color.White)
                    .SetDuration(TimeSpan.FromSeconds(durationSecs))
                    .SetPosition(ToastPosition.Top));
        });
    }
}

// Stand-in for Acr.UserDialogs (not served here): progress and toast print one line each.
namespace Acr.UserDialogs;

public enum MaskType { Black, Clear, Gradient, None }

public enum ToastPosition { Bottom, Top }

public class ProgressDialogConfig
{
    public string Title { get; set; }
    public MaskType MaskType { get; set; } = MaskType.Black;

    public ProgressDialogConfig SetTitle(string title) { Title = title; return this; }
    public ProgressDialogConfig SetMaskType(MaskType maskType) { MaskType = maskType; return this; }
}

public class ToastConfig(string message)
{
    public string Message { get; } = message;
    public System.Drawing.Color? BackgroundColor { get; set; }
    public System.Drawing.Color? MessageTextColor { get; set; }
    public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
    public ToastPosition Position { get; set; } = ToastPosition.Bottom;

    public ToastConfig SetBackgroundColor(System.Drawing.Color color) { BackgroundColor = color; return this; }
    public ToastConfig SetMessageTextColor(System.Drawing.Color color) { MessageTextColor = color; return this; }
    public ToastConfig SetDuration(TimeSpan duration) { Duration = duration; return this; }
    public ToastConfig SetPosition(ToastPosition position) { Position = position; return this; }
}

public interface IProgressDialog : IDisposable
{
    string Title { get; set; }
    void Show();
    void Hide();
}

/// <summary>
/// This dialog prints to the console instead of drawing one, and MaskType is never read.
/// </summary>
public class ProgressDialog(ProgressDialogConfig config) : IProgressDialog
{
    string title = config.Title;

    public bool IsShowing { get; private set; }

    public string Title
    {
        get => title;
        set
        {
            title = value;
            if (IsShowing)
                Console.WriteLine($"PROGRESS {title}");
        }
    }

    public void Show()
    {
        if (IsShowing)
            return;
        IsShowing = true;
        Console.WriteLine($"PROGRESS {title}");
    }

    public void Hide()
    {
        if (!IsShowing)
            return;
        IsShowing = false;
        Console.WriteLine("PROGRESS done");
    }

    public void Dispose() => Hide();
}

public interface IUserDialogs
{
    IProgressDialog Progress(ProgressDialogConfig config);
    void Toast(ToastConfig config);
}

public class UserDialogs : IUserDialogs
{
    public static IUserDialogs Instance { get; set; } = new UserDialogs();

    public IProgressDialog Progress(ProgressDialogConfig config)
    {
        var dialog = new ProgressDialog(config);
        dialog.Show();
        return dialog;
    }

    /// <summary>
    /// Only the message is printed here; colours, duration and position are ignored, whereas Acr
    /// shows the toast on screen.
    /// </summary>
    public void Toast(ToastConfig config) => Console.WriteLine($"TOAST {config.Message}");
}

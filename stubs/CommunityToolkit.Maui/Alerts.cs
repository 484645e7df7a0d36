// Stand-in for CommunityToolkit.Maui.Alerts (not served here): Toast prints one line.
namespace CommunityToolkit.Maui.Alerts;

public interface IToast
{
    Task Show(CancellationToken token = default);
}

public class Toast : IToast
{
    public string Text { get; init; }

    public static IToast Make(string message) => new Toast { Text = message };

    public Task Show(CancellationToken token = default)
    {
        Console.WriteLine($"TOAST {Text}");
        return Task.CompletedTask;
    }
}

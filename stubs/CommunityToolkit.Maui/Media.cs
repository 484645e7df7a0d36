// Stand-in for CommunityToolkit.Maui.Media (not served here): SpeechToText; no microphone here, so permission is refused.
using System.Globalization;

namespace CommunityToolkit.Maui.Media;

public interface ISpeechToText
{
    event EventHandler<SpeechToTextRecognitionResultUpdatedEventArgs> RecognitionResultUpdated;
    event EventHandler<SpeechToTextRecognitionResultCompletedEventArgs> RecognitionResultCompleted;
    Task StartListenAsync(SpeechToTextOptions options, CancellationToken cancellationToken = default);
    Task StopListenAsync(CancellationToken cancellationToken = default);
    Task<bool> RequestPermissions(CancellationToken cancellationToken = default);
}

public static class SpeechToText
{
    public static ISpeechToText Default { get; } = new SpeechToTextImplementation();

    public static Task<bool> RequestPermissions(CancellationToken cancellationToken = default) => Default.RequestPermissions(cancellationToken);
}

public sealed class SpeechToTextImplementation : ISpeechToText
{
    public event EventHandler<SpeechToTextRecognitionResultUpdatedEventArgs> RecognitionResultUpdated;
    public event EventHandler<SpeechToTextRecognitionResultCompletedEventArgs> RecognitionResultCompleted;
    /// <summary>
    /// Listening does nothing here and neither event is ever raised, so no text arrives; the
    /// toolkit raises them with the recognised speech.
    /// </summary>
    public Task StartListenAsync(SpeechToTextOptions options, CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task StopListenAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
    public Task<bool> RequestPermissions(CancellationToken cancellationToken = default) => Task.FromResult(false);
}

public class SpeechToTextOptions
{
    public CultureInfo Culture { get; init; }
}

public record SpeechToTextResult(string Text, Exception Exception);

public class SpeechToTextRecognitionResultUpdatedEventArgs(string recognitionResult) : EventArgs
{
    public string RecognitionResult { get; } = recognitionResult;
}

public class SpeechToTextRecognitionResultCompletedEventArgs(SpeechToTextResult recognitionResult) : EventArgs
{
    public SpeechToTextResult RecognitionResult { get; } = recognitionResult;
}

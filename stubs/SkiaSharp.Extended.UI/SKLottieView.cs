// Stand-in for SkiaSharp.Extended.UI (not served here): SKLottieView draws nothing and reports its run as completed shortly after it is placed.
namespace SkiaSharp.Extended.UI.Controls;

public class SKLottieView : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(SKLottieView));
    public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);

    bool started;

    public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }

    public event EventHandler AnimationCompleted;

    // A negative RepeatCount repeats for ever and never completes.
    protected override void OnParentSet()
    {
        base.OnParentSet();
        if (Parent == null || started || RepeatCount < 0)
            return;
        started = true;
        Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(500), () => AnimationCompleted?.Invoke(this, EventArgs.Empty));
    }
}

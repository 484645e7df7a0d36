// Stand-in for CommunityToolkit.Maui.MediaElement (not served here): a silent player that reports its state changes.
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Views;

public class MediaElement : View
{
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(MediaElement));

    public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public MediaElementState CurrentState { get; private set; }
    public event EventHandler<MediaStateChangedEventArgs> MediaStateChanged;

    /// <summary>
    /// Nothing plays: Play and Stop only set CurrentState, and they raise MediaStateChanged when
    /// the state differs.
    /// </summary>
    public void Play() => SetState(MediaElementState.Playing);
    public void Stop() => SetState(MediaElementState.Stopped);

    void SetState(MediaElementState state)
    {
        var previous = CurrentState;
        CurrentState = state;
        if (previous != state)
            MediaStateChanged?.Invoke(this, new MediaStateChangedEventArgs(previous, state));
    }
}

// Stand-in for Plugin.Maui.Audio (not served here): silent players that keep their state.
namespace Plugin.Maui.Audio;

public interface IAudioPlayer : IDisposable
{
    double Volume { get; set; }
    bool Loop { get; set; }
    bool IsPlaying { get; }
    void Play();
    void Stop();
}

public interface IAudioManager
{
    IAudioPlayer CreatePlayer(Stream audioStream);
}

public class AudioManager : IAudioManager
{
    public static IAudioManager Current { get; } = new AudioManager();

    /// <summary>
    /// The stream is never read, and the player makes no sound.
    /// </summary>
    public IAudioPlayer CreatePlayer(Stream audioStream) => new AudioPlayer();
}

public class AudioPlayer : IAudioPlayer
{
    public double Volume { get; set; } = 1;
    public bool Loop { get; set; }
    public bool IsPlaying { get; private set; }

    public void Play() => IsPlaying = true;
    public void Stop() => IsPlaying = false;
    public void Dispose() => IsPlaying = false;
}

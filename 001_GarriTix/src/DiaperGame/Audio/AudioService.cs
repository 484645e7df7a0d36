using Microsoft.Maui.Storage;
using Plugin.Maui.Audio;

namespace GarriTix.DiaperGame.Audio;

/// <summary>
/// Plays the game's sound effects (AudioItem names, app package files); a file that cannot be
/// opened plays nothing.
/// </summary>
public class AudioService(IAudioManager audioManager, IFileSystem fileSystem)
{
    private readonly Dictionary<string, IAudioPlayer> players = new();

    public async Task Play(string audioItem)
    {
        if (!players.TryGetValue(audioItem, out var player))
        {
            try
            {
                player = audioManager.CreatePlayer(await fileSystem.OpenAppPackageFileAsync(audioItem));
            }
            catch (Exception)
            {
                player = null;
            }

            players[audioItem] = player;
        }

        player?.Play();
    }
}

/*
 * Contract for starting a download from a URL string, with a settable completion callback and a
 * document path lookup.
 */
namespace EvriLia.Maui.Services;

public interface IBackgroundDownloaderService {
    public Action? BackgroundSessionCompletionHandler { get; set; }
    void Start(string downloadUrlString);
    string? DocumentPath();
}

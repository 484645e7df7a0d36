/*
 * Contract that returns an image's ratio as a double for a given file path.
 */
namespace EvriLia.Maui.Services;

public interface IImageService {
    public double ImageRatio(string path);
}

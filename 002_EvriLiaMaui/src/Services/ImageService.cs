using Android.Graphics;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Services;

public class ImageService : IImageService
{
    /// <summary>
    /// Reads only the header via InJustDecodeBounds, so no pixels are loaded; an unreadable file
    /// leaves sizes at -1 or 0, which gives a meaningless ratio.
    /// </summary>
    public double ImageRatio(string path)
    {
        var options = new BitmapFactory.Options() { InJustDecodeBounds = true };
        BitmapFactory.DecodeFile(path, options);
        return (double)options.OutWidth / options.OutHeight;
    }
}

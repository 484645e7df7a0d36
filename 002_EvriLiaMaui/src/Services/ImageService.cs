#if ANDROID
using Android.Graphics;
#endif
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
#if ANDROID
        var options = new BitmapFactory.Options() { InJustDecodeBounds = true };
        BitmapFactory.DecodeFile(path, options);
        return (double)options.OutWidth / options.OutHeight;
#else
        using var codec = SkiaSharp.SKCodec.Create(path);
        return (double)codec.Info.Width / codec.Info.Height;
#endif
    }
}

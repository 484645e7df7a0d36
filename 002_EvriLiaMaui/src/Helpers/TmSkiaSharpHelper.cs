/*
 * SkiaSharp helpers that rotate images to match their encoded orientation and shrink them so the
 * longer side fits a maximum, optionally re-encoding the result. The orientation comes from an
 * SKCodec built from the encoded data. Only the BottomRight, RightTop and LeftBottom origins
 * change pixels; every other origin, mirrored ones included, returns the image unchanged. All
 * three resize methods use the same scaling rule and create sRGB bitmaps.
 */
using SkiaSharp;

namespace EvriLia.Maui.Helpers;

public static class TmSkiaSharpHelper
{
    /// <summary>
    /// The 180 degree case draws onto the input bitmap and returns that same instance, while the 90
    /// and 270 degree cases return a new bitmap with width and height swapped.
    /// </summary>
    public static SKBitmap AutoOrient(SKBitmap bitmap, SKEncodedOrigin origin)
    {
        switch (origin)
        {
            case SKEncodedOrigin.BottomRight:
                using (var surface = new SKCanvas(bitmap))
                {
                    surface.RotateDegrees(180, bitmap.Width / 2, bitmap.Height / 2);
                    // The canvas writes into the bitmap it would otherwise read from, so a copy is
                    // drawn, rotated about the centre.
                    surface.DrawBitmap(bitmap.Copy(), 0, 0);
                }
                return bitmap;
            case SKEncodedOrigin.RightTop:
                {
                    var rotated = new SKBitmap(bitmap.Height, bitmap.Width);
                    using (var surface = new SKCanvas(rotated))
                    {
                        // Translating by the new width before a 90 degree clockwise turn keeps the
                        // image inside the target: a source pixel at (x, y) lands at (newWidth -
                        // y, x).
                        surface.Translate(rotated.Width, 0);
                        surface.RotateDegrees(90);
                        surface.DrawBitmap(bitmap, 0, 0);
                    }
                    return rotated;
                }
            case SKEncodedOrigin.LeftBottom:
                {
                    var rotated = new SKBitmap(bitmap.Height, bitmap.Width);
                    using (var surface = new SKCanvas(rotated))
                    {
                        // Translating down by the new height before a 270 degree turn maps a
                        // source pixel (x, y) to (y, newHeight - x).
                        surface.Translate(0, rotated.Height);
                        surface.RotateDegrees(270);
                        surface.DrawBitmap(bitmap, 0, 0);
                    }
                    return rotated;
                }
            default:
                return bitmap;
        }
    }

    /// <summary>
    /// Opens the file twice. The first stream only feeds the codec that reports the origin, and
    /// because that stream has been consumed, a fresh one is opened for decoding.
    /// </summary>
    public static async Task<SKBitmap> AutoOrient(FileResult media)
    {
        Stream stream = await media.OpenReadAsync();
        var codec = CodecFromStream(stream);
        // TopLeft means no rotation and is kept when no codec could be created from the data.
        var orientation = SKEncodedOrigin.TopLeft;
        if (codec != null)
            orientation = codec.EncodedOrigin;
        stream.Close();
        stream.Dispose();

        stream = await media.OpenReadAsync();
        SKBitmap bitmap;
        if (codec != null)
        {
            // Decoding with the codec's info makes the bitmap's size and color type match what the
            // codec reported.
            bitmap = SKBitmap.Decode(stream, codec.Info);
            codec.Dispose();
        }
        else bitmap = SKBitmap.Decode(stream);
        stream.Close();
        stream.Dispose();

        switch (orientation)
        {
            case SKEncodedOrigin.BottomRight:
                using (var surface = new SKCanvas(bitmap))
                {
                    surface.RotateDegrees(180, bitmap.Width / 2, bitmap.Height / 2);
                    surface.DrawBitmap(bitmap.Copy(), 0, 0);
                }
                return bitmap;
            case SKEncodedOrigin.RightTop:
                {
                    var rotated = new SKBitmap(bitmap.Height, bitmap.Width);
                    using (var surface = new SKCanvas(rotated))
                    {
                        surface.Translate(rotated.Width, 0);
                        surface.RotateDegrees(90);
                        surface.DrawBitmap(bitmap, 0, 0);
                    }
                    return rotated;
                }
            case SKEncodedOrigin.LeftBottom:
                {
                    var rotated = new SKBitmap(bitmap.Height, bitmap.Width);
                    using (var surface = new SKCanvas(rotated))
                    {
                        surface.Translate(0, rotated.Height);
                        surface.RotateDegrees(270);
                        surface.DrawBitmap(bitmap, 0, 0);
                    }
                    return rotated;
                }
            default:
                return bitmap;
        }
    }

    /// <summary>
    /// When either side exceeds maxHeightOrWidth, the image is scaled by its longer side: 4000x3000
    /// with a maximum of 1000 gives a scale of 0.25 and a result of 1000x750. Images already within
    /// the limit come back as the same instance.
    /// </summary>
    public static SKBitmap Resize(SKBitmap imageToScale, SKSamplingOptions sKFilterQuality, float maxHeightOrWidth, bool convertToJpeg = false)
    {
        float width = imageToScale.Width;
        float height = imageToScale.Height;

        if (height > maxHeightOrWidth || width > maxHeightOrWidth)
        {
            float scale;

            // A ratio of exactly 1, or a portrait image, uses the height: 3000x4000 with a maximum
            // of 1000 gives 750x1000. Casting to int truncates, so a side can end up one pixel
            // short.
            if ((width / height) > 1)
            {
                scale = maxHeightOrWidth / width;
            }
            else
            {
                scale = maxHeightOrWidth / height;
            }

            var newW = (int)(width * scale);
            var newH = (int)(height * scale);

            // The new bitmap keeps the source's color and alpha types but is tagged sRGB.
            SKBitmap resizedBitmap = new(newW, newH, imageToScale.Info.ColorType, imageToScale.AlphaType, SKColorSpace.CreateSrgb());

            imageToScale.ScalePixels(resizedBitmap, sKFilterQuality);
            return resizedBitmap;
        }
        else
        {
            return imageToScale;
        }
    }

    /// <summary>
    /// Decodes the stream, orients it using the origin of the given codec, resizes with the same
    /// rule as the bitmap overload, and encodes the result. Returns null if the stream cannot be
    /// decoded. The codec must describe the same image data.
    /// </summary>
    public static Stream Resize(Stream stream, SKSamplingOptions sKFilterQuality, float maxHeightOrWidth, SKCodec codec, bool convertToJpeg = false, int jpegQuality = 80)
    {
        SKBitmap bitmap = SKBitmap.Decode(stream);
        if (bitmap == null)
            return null;

        SKBitmap oriented;
        if (codec != null)
            oriented = AutoOrient(bitmap, codec.EncodedOrigin);
        else
            oriented = bitmap;

        float width = oriented.Width;
        float height = oriented.Height;

        if (height > maxHeightOrWidth || width > maxHeightOrWidth)
        {
            float scale;

            if ((width / height) > 1)
            {
                scale = maxHeightOrWidth / width;
            }
            else
            {
                scale = maxHeightOrWidth / height;
            }

            var newW = (int)(width * scale);
            var newH = (int)(height * scale);

            SKBitmap resizedBitmap = new(newW, newH, oriented.Info.ColorType, oriented.AlphaType, SKColorSpace.CreateSrgb());

            oriented.ScalePixels(resizedBitmap, sKFilterQuality);
            var result = SKImage.FromBitmap(resizedBitmap);
            SKData encoded;
            if (convertToJpeg)
                encoded = result.Encode(SKEncodedImageFormat.Jpeg, jpegQuality);
            else
                encoded = result.Encode();

            return encoded.AsStream();
        }

        // Images already within the limit are still re-encoded, so the caller always gets a new
        // stream.
        var img = SKImage.FromBitmap(oriented);
        SKData encoded2;
        if (convertToJpeg)
            encoded2 = img.Encode(SKEncodedImageFormat.Jpeg, jpegQuality);
        else
            encoded2 = img.Encode();

        return encoded2.AsStream();
    }

    /// <summary>
    /// SKCodec.Create returns null when the data is not in a format Skia recognises.
    /// </summary>
    public static SKCodec CodecFromStream(Stream stream)
    {
        using var skStream = new SKManagedStream(stream);
        return SKCodec.Create(skStream);
    }

    /// <summary>
    /// Same resize rule, but with no orientation step, and the output can use any format;
    /// jpegQuality is passed as the quality for whichever format is chosen.
    /// </summary>
    public static Stream Resize(Stream stream, SKSamplingOptions sKFilterQuality, float maxHeightOrWidth, bool convertImageFormat, SKEncodedImageFormat imageFormat, int jpegQuality = 80)
    {
        SKBitmap bitmap = SKBitmap.FromImage(SKImage.FromEncodedData(stream));
        // A null bitmap makes the method return null instead of a stream.
        if (bitmap == null)
            return null;

        float width = bitmap.Width;
        float height = bitmap.Height;

        if (height > maxHeightOrWidth || width > maxHeightOrWidth)
        {
            float scale;
            if ((width / height) > 1)
            {
                scale = maxHeightOrWidth / width;
            }
            else
            {
                scale = maxHeightOrWidth / height;
            }

            var newW = (int)(width * scale);
            var newH = (int)(height * scale);

            SKBitmap resizedBitmap = new(newW, newH, bitmap.Info.ColorType, bitmap.AlphaType, SKColorSpace.CreateSrgb());

            bitmap.ScalePixels(resizedBitmap, sKFilterQuality);
            var result = SKImage.FromBitmap(resizedBitmap);
            SKData encoded;
            if (convertImageFormat)
                encoded = result.Encode(imageFormat, jpegQuality);
            else
                encoded = result.Encode();

            return encoded.AsStream();
        }

        var img = SKImage.FromBitmap(bitmap);
        SKData encoded2;
        if (convertImageFormat)
            encoded2 = img.Encode(imageFormat, jpegQuality);
        else
            encoded2 = img.Encode();

        return encoded2.AsStream();
    }
}

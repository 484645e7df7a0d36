// Stand-in for NativeMedia (not served here): the gallery returns the files the host queued with MediaGallery.QueueFiles.
namespace NativeMedia;

public enum MediaFileType { Image, Video }

public interface IMediaFile : IDisposable
{
    string NameWithoutExtension { get; }
    string Extension { get; }
    Task<Stream> OpenReadAsync();
}

public class MediaFile(string path) : IMediaFile
{
    public string NameWithoutExtension => Path.GetFileNameWithoutExtension(path);
    public string Extension => Path.GetExtension(path).TrimStart('.');
    public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));
    public void Dispose()
    {
    }
}

public class MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types)
{
    public int SelectionLimit { get; } = selectionLimit;
    public MediaFileType[] Types { get; } = types;
    public string Title { get; set; }
    public Microsoft.Maui.Graphics.Rect PresentationSourceBounds { get; set; }
}

public class MediaPickResult(IEnumerable<IMediaFile> files)
{
    public IEnumerable<IMediaFile> Files { get; } = files;
}

public static class MediaGallery
{
    static readonly Queue<string> queued = new();

    // The host picks these files (in place of any that no pick took); the next PickAsync returns them (up to its limit).
    public static void QueueFiles(params string[] paths)
    {
        lock (queued)
        {
            queued.Clear();
            foreach (var path in paths)
                queued.Enqueue(path);
        }
    }

    public static Task<MediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
    {
        var files = new List<IMediaFile>();
        lock (queued)
            while (queued.Count > 0 && files.Count < Math.Max(request.SelectionLimit, 1))
                files.Add(new MediaFile(queued.Dequeue()));
        return Task.FromResult(new MediaPickResult(files));
    }
}

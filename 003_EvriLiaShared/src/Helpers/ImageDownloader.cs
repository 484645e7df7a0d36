/*
 * Downloads bytes from HTTPS URLs through one shared HttpClient and writes them to files, where
 * SaveMedia downloads only when the target file is absent.
 */
namespace EvriLia.Shared.Helpers;

public class ImageDownloader : IDisposable
{
	readonly HttpClient Client = new HttpClient();

	bool timeSet = false;

	public async Task<byte[]> DownloadImage(string imageUrl)
	{
		// Timeout is set once, before the first request, because HttpClient rejects property
		// changes after it has sent one.
		if (!timeSet)
		{
			Client.Timeout = new TimeSpan(0, 2, 0);
			timeSet = true;
		}

		// Leading whitespace is trimmed and case ignored; other schemes throw before any request.
		if (!imageUrl.Trim().StartsWith("https", StringComparison.OrdinalIgnoreCase))
		{
			throw new Exception("iOS and Android Require Https");
		}
		byte[] byteImage = await Client.GetByteArrayAsync(imageUrl);
		return byteImage;
	}

	public async Task<bool> SaveMedia(string filePath, string urlPath)
	{
		// Returns false with no download when the file already exists.
		if (!File.Exists(filePath))
		{
			byte[] imageAsBase64String = await DownloadImage(urlPath);
			await File.WriteAllBytesAsync(filePath, imageAsBase64String);
			return true;
		}
		return false;
	}

	public void SaveToDisk(string imageFileName, byte[] imageAsBase64String)
	{
		File.WriteAllBytes(imageFileName, imageAsBase64String);
	}

	public void Dispose()
	{
		Client.Dispose();
	}

}

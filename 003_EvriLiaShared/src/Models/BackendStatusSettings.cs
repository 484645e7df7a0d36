namespace EvriLia.Shared.Models;

/// <summary>
/// Where the backend status is read: BaseUrl + ApiPath, with ApimKey as subscription key.
/// </summary>
public class BackendStatusSettings
{
	public string BaseUrl { get; set; } = "";

	public string ApiPath { get; set; } = "";

	public string ApimKey { get; set; } = "";
}

/*
 * Holds backend status fields; the version flags and price conversion are recomputed from them on
 * every read.
 */
namespace EvriLia.Shared.Models;

public class BackendStatus
{
	public bool SeviceModeOn { get; set; }

	public byte SeviceModeType { get; set; }

	public int OneTimeMessageId { get; set; }

	public int ModulesAndFunctions { get; set; }

	public int PhotobookPrice { get; set; }


	/// <summary>
	/// Multiplies by 0.05 and the int cast truncates toward zero: 1999 gives 99.95, then 99.
	/// </summary>
	public int PhotobookPriceKr => (int)(PhotobookPrice * 0.05);

	public bool AppVersionToLow { get; set; }

	public string HeaderTitle { get; set; } = "";

	public string SeviceMessage { get; set; } = "";

	/// <summary>
	/// Defaults to 2 when the payload doesn't set it.
	/// </summary>
	public int BackendVersion { get; set; } = 2;

	public string ApiUrl { get; set; } = string.Empty;

	public string SiteUrl { get; set; } = string.Empty;

	public string Apim { get; set; } = "";

	public string MarketKey { get; set; } = "";

	public string MinAppVersion { get; set; } = "";

	public string LatestAppVersion { get; set; } = "";

	public bool LatestAppVersionIsLaterThen4_0_12
	{
		get
		{
			// Needs at least three numeric dot-separated parts, or Convert throws; the empty
			// default fails too, and parts past three are ignored. "4.0.13" gives true, "4.0.12"
			// false.
			string[] num = LatestAppVersion.Split('.');
			Version version = new Version(Convert.ToInt32(num[0]), Convert.ToInt32(num[1]), Convert.ToInt32(num[2]));
			if (version.CompareTo(new Version(4, 0, 12)) > 0)
			{
				return true;
			}
			return false;
		}
	}

	public bool LatestAppVersionIs4_0_11
	{
		get
		{
			string[] num = LatestAppVersion.Split('.');
			Version version = new Version(Convert.ToInt32(num[0]), Convert.ToInt32(num[1]), Convert.ToInt32(num[2]));
			if (version.Major == 4 && version.Minor == 0 && version.Build == 11)
			{
				return true;
			}
			return false;
		}
	}
}

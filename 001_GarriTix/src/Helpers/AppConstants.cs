/*
 * Shared constants: request header and field names, scanner message keys, an image compression
 * value, a preferences key and a flags enum of app modules.
 */
namespace GarriTix.Helpers;

public static class AppConstants
{
    /// <summary>
    /// These are header names; ClientIp maps to the standard X-Forwarded-For HTTP header.
    /// </summary>
    public const string OcpApimSubscriptionKey = "Ocp-Apim-Subscription-Key";
    public const string XMarketKey = "X-MarketKey";
    public const string Authorization = "Authorization";
    public const string Country = "country";
    public const string ClientIp = "X-Forwarded-For";
    public const string AppVersion = "appversion";
    public const string OsType = "ostype";

    public const int ImageCompression = 80;
    public const string ScannerInfo = "ScannerInfo";

    public const string ScannerError = "ScannerError";
    public const string ScannerCodeFound = "ScannerCodeFound";
    public const string ScannerClosed = "ScannerClosed";
}

public static class PreferencesConst
{
	public const string LocalUserStatus = "local_user_status";
}

/// <summary>
/// Each member is its own bit, so values combine with |; for example ScanningView | ChecklistView =
/// 1 + 4 = 5, and None (0) means no bits are set.
/// </summary>
[Flags]
public enum ModulesAndFunctions
{
    None = 0,
    ScanningView = 1 << 0,
    DiaperRecommendationFunction = 1 << 1,
    ChecklistView = 1 << 2,
    CodeRegistrationFunction = 1 << 3,
    BuyProductsWithMoneyFunction = 1 << 4,
    PhotobookView = 1 << 5,
    DiaperGame = 1 << 6
}

/*
 * Scanner menu options and carousel item kinds; carousel values start at 1, not 0.
 */
namespace GarriTix.Models.Local
{
    public enum ScannerMenuOptionType
    {
        Overview,
        MyPoints,
        PointShop
    }

    public enum ScannerCarouselItemType
    {
        Points = 1,
        CampaignCodes = 2,
        StampCard = 3
    }
}

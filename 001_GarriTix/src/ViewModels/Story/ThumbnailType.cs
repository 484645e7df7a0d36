/*
 * Distinguishes a standard thumbnail (0, the default) from an add tile (1).
 */
namespace GarriTix.ViewModels.Story
{
    public enum ThumbnailType
    {
        Standard = 0,
        Add = 1,
    }
}

/*
 * Stage share targets and sources, both numbered explicitly from 1.
 */
namespace GarriTix.Models.Local
{
    public enum StageSocialMediaType
    {
        General = 1,
        GarriTix = 2
    }

    public enum StageShareType
    {
        Photo = 1,
        Library = 2
    }
}

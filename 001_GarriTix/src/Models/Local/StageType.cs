/*
 * Two stage kinds with explicit values; no member is defined as zero.
 */
namespace GarriTix.Models.Local
{
    public enum StageType
    {
        Pregnancy = 1,
        Child = 2
    }
}

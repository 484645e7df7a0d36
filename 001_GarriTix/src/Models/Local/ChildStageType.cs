/*
 * Child life stages, with None as the zero default value.
 */
namespace GarriTix.Models.Local
{
    public enum ChildStageType
    {
        None,
        Pregnancy,
        Baby,
        Toddler
    }
}

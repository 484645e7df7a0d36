/*
 * Countries stored as a byte; Undefined is the zero default.
 */
namespace GarriTix.Models.Local
{
    public enum CountryEnum: byte
    {
        Undefined,
        Sweden,
        Norway,
        Denmark,
        Finland,
        EnglishGlobal
    }
}

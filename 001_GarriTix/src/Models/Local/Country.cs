/*
 * Pairs an ISO code with a display name; both default to empty.
 */
namespace GarriTix.Models.Local;

public class Country
{
    public string IsoCode { get; set; } = "";

    public string Name { get; set; } = "";
}

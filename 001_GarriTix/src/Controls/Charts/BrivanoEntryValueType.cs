/*
 * Marks chart entries as heights or weights, which picks the axis title and unit.
 */
namespace GarriTix.Controls.Charts
{
    public enum BrivanoEntryValueType
    {
        Weight,
        Height,
    }
}

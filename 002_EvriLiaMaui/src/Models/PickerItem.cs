/*
 * A picker entry that pairs display text with an integer value and a default flag.
 */
namespace EvriLia.Maui.Models;

public class PickerItem
{
    public string ItemTitle { get; set; } = "";
    public int ItemValue { get; set; }
    public bool IsDefaultValue { get; set; }
}

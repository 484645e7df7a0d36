/*
 * Contract for pages that expose their base Maui ScrollView as a settable property.
 */
using Microsoft.Maui.Controls;

namespace EvriLia.Maui.Views;

public interface ITemplateBaseContentPage {
    public ScrollView BaseScrollControl { get; set; }
}

/*
 * Adds a private boolean flag, starting false, to the photo book template page.
 */
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Controls;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView : EvriLia.Maui.Views.TemplateBaseContentPage
{
    /// <summary>
    /// Holds false until some other member of the page sets it.
    /// </summary>
    private bool isImageTappedMinModeEnabled = false;
}

/*
 * Builds the thumbs-down app-rating page from its XAML and binds it to the view model passed in.
 */
using GarriTix.ViewModels.AppRating;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.AppRating;

public partial class AppRatingThumbsDownPopup : BaseContentPage
{
    public AppRatingThumbsDownPopup(AppRatingThumbsDownPopupViewModel vm) {
        InitializeComponent();
        // Bindings in the page's XAML resolve against this view model.
        BindingContext = vm;
    }
}

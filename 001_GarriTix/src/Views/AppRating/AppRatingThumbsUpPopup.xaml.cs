/*
 * Builds this page from its XAML markup, then binds it to the view model passed into the
 * constructor.
 */
using GarriTix.ViewModels.AppRating;
using EvriLia.Maui.Views;

namespace GarriTix.Views.AppRating;

public partial class AppRatingThumbsUpPopup : BaseContentPage
{
    public AppRatingThumbsUpPopup(AppRatingThumbsUpPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}

/*
 * Builds the rating popup page from its markup and binds it to the supplied view model.
 */
namespace GarriTix.Views.AppRating
{
    public partial class AppRatingPopup : EvriLia.Maui.Views.BaseContentPage
    {
        public AppRatingPopup(GarriTix.ViewModels.AppRating.AppRatingPopupViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}

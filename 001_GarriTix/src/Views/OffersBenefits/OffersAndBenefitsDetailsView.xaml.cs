namespace GarriTix.Views.OffersBenefits;

using GarriTix.ViewModels.OffersBenefits;

using EvriLia.Maui.Views;

/// <summary>
/// Represents a view for offer and benefit details.
/// </summary>
public partial class OffersAndBenefitsDetailsView : BaseContentPage
{
    public OffersAndBenefitsDetailsView(OffersAndBenefitsDetailsViewModel vm)
    {
        this.InitializeComponent();
        // Set after InitializeComponent so the compiled bindings, typed to this view model in
        // XAML, resolve against it.
        base.BindingContext = vm;
        // Matches the status bar to the page background.
        base.StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
    }
}

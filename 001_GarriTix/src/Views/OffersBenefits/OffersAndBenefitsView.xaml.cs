/*
 * Page that binds the view model it is given, sets the status bar color, and keeps a static count
 * of live instances.
 */
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Views;
using EvriLia.Maui.Resources.Theming;
using GarriTix.ViewModels.OffersBenefits;

namespace GarriTix.Views.OffersBenefits;

public partial class OffersAndBenefitsView : BaseContentPage
{
    /// <summary>
    /// Shared by all instances: it goes up on construction and down on finalization.
    /// </summary>
    static int pageInstances;

    public OffersAndBenefitsView(OffersAndBenefitsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        _ = BindingContext;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
        pageInstances++;
    }

    ~OffersAndBenefitsView()
    {
        // The count drops only when the garbage collector finalizes a page.
        pageInstances--;
    }
}

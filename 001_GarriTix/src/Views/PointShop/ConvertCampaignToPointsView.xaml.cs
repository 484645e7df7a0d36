/*
 * Page code-behind that takes its view model as a constructor argument, binds to it, and
 * subscribes to the scroll-to-top message.
 */
using GarriTix.ViewModels.PointShop;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class ConvertCampaignToPointsView : BaseContentPage
{
    public ConvertCampaignToPointsView(ConvertCampaignToPointsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        SubscribeToScrollToTopMessage();
    }
}

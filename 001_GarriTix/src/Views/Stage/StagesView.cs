// Code-behind of StagesView: the view model gets the page's menus, scroll view and video player.
using GarriTix.ViewModels.Stage;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class StagesView : BaseContentPage
{
    public StagesView(StagesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        vm.ChildMenu = ChildMenu;
        vm.RangeMenu = RangeMenu;
        vm.ScrollView = ScrollView;
        vm.VideoPlayerCurrent = VideoPlayerCurrent;
        OverrideBackButtonBehaviour = false;
    }
}

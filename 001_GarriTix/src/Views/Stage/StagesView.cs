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

    // From StagesView.xaml.cs: the arrows and swipes step to the previous or next week (or month) of the
    // range menu; selecting it there loads its page as a tap in the menu does.
    private void OnPreviousStageTapped(object sender, EventArgs e) => StepStage(-1);

    private void OnNextStageTapped(object sender, EventArgs e) => StepStage(1);

    private void StepStage(int step)
    {
        if (BindingContext is StagesViewModel viewModel &&
            viewModel.StagesRange?.StageRanges is { Count: > 0 } ranges)
        {
            var index = ranges.IndexOf(viewModel.SelectedStageItem) + step;
            if (index >= 0 && index < ranges.Count)
                RangeMenu.SelectedItem = ranges[index];
        }
    }
}

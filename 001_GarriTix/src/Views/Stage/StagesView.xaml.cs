/*
 * Code-behind for the stage page, driving a top panel that switches between a horizontal stage
 * swipe view and a week view. Gesture and tap handlers move the label with the stage number,
 * animate the top menu and mark which stage range item is Current, then have the view model
 * refresh its image and video URLs. The handlers share the _topMenuIsExpanded field and the view
 * model's TopMenuIsVisible, SelectedStageItem and StageRanges. A skin tone selection overlay can
 * be shown after the panel collapses.
 */
using CommunityToolkit.Maui.Views;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Stage;
using GarriTix.ViewModels.Skins;

namespace GarriTix.Views.Stage;

public partial class StagesView : EvriLia.Maui.Views.BaseContentPage
{
    /// <summary>
    /// When the swipe panel is open it is collapsed first: the week view returns, the label
    /// animates back to its top slot and the method waits one second before the overlay is
    /// prepared.
    /// </summary>
    private async Task ShowSkinSelectionAsync()
    {
        System.Diagnostics.Debug.WriteLine("=== ShowSkinSelectionAsync called ===");
        
        if (HorizontalSwipeLayout.IsVisible)
        {
            HorizontalSwipeLayout.IsVisible = false;
			stageSwipeView.IsVisible = false;
			WeekView.IsVisible = true;
            _topMenuIsExpanded = false;
			PreviousStageLabel.IsVisible = false;
			NextStageLabel.IsVisible = false;

			// Top slot at x 44, y 16.64, size 30 by 30; OnStartDragging moves the same label down
			// to y 360.
			await StageNumberLabel.LayoutTo(new Rect(44, 16.64, 30, 30), easing: Easing.CubicOut);
			if (BindingContext is StagesViewModel vm)
              vm.TopMenuIsVisible = false;

            await Task.Delay(TimeSpan.FromSeconds(1));
		}

        // Refresh skin assets before showing selection
        SkinToneSelectionView.RefreshSkinAssets();
        
        // Update progress if needed
        if (BindingContext is StagesViewModel currentVm &&
            currentVm.SelectedStageItem is StageRangeItem currentItem &&
            currentItem.StageType == Enums.StageType.Current &&
            currentVm.CurrentStagePercent > 0 &&
            currentVm.StagePage?.StageHeader != null)
        {
            // Progress is pushed only for a selected Current item with a percent above zero and a
            // non-null StageHeader; otherwise the overlay keeps whatever progress it already had.
            SkinToneSelectionView.UpdateProgress(currentVm.CurrentStagePercent);
        }
        
        System.Diagnostics.Debug.WriteLine($"=== Before setting ShowSkinSelection - Grid.IsVisible: {SkinToneSelectionView.IsVisible}, Grid.Opacity: {SkinToneSelectionView.Opacity} ===");
        
        // Set last, so the overlay appears only after its assets are refreshed and its progress is
        // updated.
        if (BindingContext is StagesViewModel skinVm)
            skinVm.ShowSkinSelection = true; // This will set Grid visibility via data binding and show drawing
        
        System.Diagnostics.Debug.WriteLine($"=== After setting ShowSkinSelection - Grid.IsVisible: {SkinToneSelectionView.IsVisible}, Grid.Opacity: {SkinToneSelectionView.Opacity} ===");
    }

	/// <summary>
	/// Handles two cases: with the panel hidden it reopens the panel at the Current stage and
	/// returns, and with the panel visible it expands the top menu and fills the selected stage's
	/// progress bars.
	/// </summary>
	private async void OnStartDragging(object sender, EventArgs e)
	{
		// If panel is hidden, show back to current stage
		if (HorizontalSwipeLayout.IsVisible is false)
		{
			System.Diagnostics.Debug.WriteLine("OnStartDragging: Panel hidden, showing back to current stage");
			
			// Show the panel again
			HorizontalSwipeLayout.IsVisible = true;
			stageSwipeView.IsVisible = true;
			WeekView.IsVisible = false;
			_topMenuIsExpanded = true;
			PreviousStageLabel.IsVisible = false;
			NextStageLabel.IsVisible = false;

			// Set grey background for top menu
			TopMenuArea.BackgroundColor = Color.FromArgb("#EEEEEE");

			// Reset to current stage
			if (BindingContext is StagesViewModel vm && vm.StagesRange?.StageRanges != null)
			{
				// Takes the first Current item; if there is none, the selection is left unchanged
				// but the menu is shown and the URLs are still refreshed.
				var currentStageItem = vm.StagesRange.StageRanges.FirstOrDefault(x => 
					x.StageType == Enums.StageType.Current);
				
				if (currentStageItem != null)
				{
					currentStageItem.IsSelected = true;
					vm.SelectedStageItem = currentStageItem;
				}
				
				vm.TopMenuIsVisible = true;
				vm.SetImageUrl();
				vm.SetStageVideoUrl();
			}

			// The scale-up to 2 is awaited but the return to 1 is not, so the handler finishes
			// while the menu shrinks back.
			await TopMenuArea.ScaleTo(2);
			_ = TopMenuArea.ScaleTo(1);
			return; // Don't start dragging when panel is hidden
		}

		// Normal behavior when panel is visible
		_topMenuIsExpanded = true;
		ExpandButton.IsVisible = false;
		CollapseButton.IsVisible = true;

		await StageNumberLabel.LayoutTo(new Rect(44, 360, 30, 30), easing: Easing.CubicOut);

		if (BindingContext is StagesViewModel vmAgain)
			vmAgain.TopMenuIsVisible = true;

		await TopMenuArea.ScaleTo(2);
		_ = TopMenuArea.ScaleTo(1);

		// Sets outline and skin tone progress to 1.0 for the matching stage type only; a
		// PregnantIsNotCurrent selection also hides the week view.
		if (BindingContext is StagesViewModel viewModel
			&& viewModel.SelectedStageItem is StageRangeItem item
			&& item.StageType == Enums.StageType.PregnantIsNotCurrent)
		{
			PreviousStageOutlineProgress.Progress = 1.0f;
			PreviousStageSkinToneProgress.Progress = 1.0f;
			WeekView.IsVisible = false;
		}
		else if (BindingContext is StagesViewModel viewModel2
			&& viewModel2.SelectedStageItem is StageRangeItem item2
			&& item2.StageType == Enums.StageType.FutureStage)
		{
			NextStageOutlineProgress.Progress = 1.0f;
			NextStageSkinToneProgress.Progress = 1.0f;
		}
		else if (BindingContext is StagesViewModel viewModel3
			&& viewModel3.SelectedStageItem is StageRangeItem item3
			&& item3.StageType == Enums.StageType.Current)
		{
			OutlineProgressCurrent.Progress = 1.0f;
			SkinToneProgressCurrent.Progress = 1.0f;
		}
	}

	private void OnPreviousStageTapped(object sender, TappedEventArgs e)
	{
		if (BindingContext is StagesViewModel viewModel &&
			viewModel.StagesRange is not null &&
			viewModel.StagesRange.StageRanges is not null &&
			viewModel.StagesRange.StageRanges.Count > 0)
		{
			// SingleOrDefault throws if more than one item has the same type, so each type is
			// expected at most once in the list.
			var pregnantIsCurrentItem = viewModel.StagesRange.StageRanges.SingleOrDefault(x => x.StageType == Enums.StageType.Current);
			var pregnantIsNotCurrentItem = viewModel.StagesRange.StageRanges.SingleOrDefault(x => x.StageType == Enums.StageType.PregnantIsNotCurrent);
            // Example: with A PregnantIsNotCurrent and B Current, A becomes Current and selected
            // and B becomes FutureStage. With no PregnantIsNotCurrent item, B becomes FutureStage
            // and stays selected, leaving no Current item.
            if (pregnantIsNotCurrentItem is not null)
            {
                if (pregnantIsCurrentItem is not null)
                    pregnantIsCurrentItem.StageType = Enums.StageType.FutureStage;
                pregnantIsNotCurrentItem.StageType = Enums.StageType.Current;
                viewModel.SelectedStageItem = pregnantIsNotCurrentItem;
                // Assigns a new List with the same items, so StageRanges gets a different
                // reference after the types change.
                viewModel.StagesRange.StageRanges = new List<StageRangeItem>(viewModel.StagesRange.StageRanges);
            }
            else if (pregnantIsCurrentItem is not null)
            {
                pregnantIsCurrentItem.StageType = Enums.StageType.FutureStage;
                viewModel.SelectedStageItem = pregnantIsCurrentItem;
                viewModel.StagesRange.StageRanges = new List<StageRangeItem>(viewModel.StagesRange.StageRanges);
            }

            // Runs whether or not a matching item was found, so the menu always hides and the URLs
            // are recomputed from the current selection.
            viewModel.TopMenuIsVisible = false;
			viewModel.SetImageUrl();
			viewModel.SetStageVideoUrl();
		}
	}

	private void OnNextStageTapped(object sender, EventArgs e)
	{
		if (BindingContext is StagesViewModel viewModel &&
			viewModel.StagesRange is not null &&
			viewModel.StagesRange.StageRanges is not null &&
			viewModel.StagesRange.StageRanges.Count > 0)
		{
			var pregnantIsCurrentItem = viewModel.StagesRange.StageRanges.SingleOrDefault(x => x.StageType == Enums.StageType.Current);
			// Example: with B Current and C FutureStage, C becomes Current and selected and B
			// becomes PregnantIsNotCurrent.
			var futureStageItem = viewModel.StagesRange.StageRanges.SingleOrDefault(x => x.StageType == Enums.StageType.FutureStage);
			if (futureStageItem is not null)
			{
				// Mirror of the previous-stage logic: a FutureStage item becomes Current and the
				// Current item is relabelled PregnantIsNotCurrent; when none exists only the relabel happens.
				if (pregnantIsCurrentItem is not null)
					pregnantIsCurrentItem.StageType = Enums.StageType.PregnantIsNotCurrent;
				futureStageItem.StageType = Enums.StageType.Current;
				viewModel.SelectedStageItem = futureStageItem;
				viewModel.StagesRange.StageRanges = new List<StageRangeItem>(viewModel.StagesRange.StageRanges);
			}
			else if (pregnantIsCurrentItem is not null)
			{
				pregnantIsCurrentItem.StageType = Enums.StageType.PregnantIsNotCurrent;
				viewModel.SelectedStageItem = pregnantIsCurrentItem;
				viewModel.StagesRange.StageRanges = new List<StageRangeItem>(viewModel.StagesRange.StageRanges);
			}

			viewModel.TopMenuIsVisible = false;
			viewModel.SetImageUrl();
			viewModel.SetStageVideoUrl();
		}
	}

	private void OnVideoStateChanged(object sender, VideoStateChangedEventArgs args)
	{
		// Only Buffering is handled; every other video state is ignored.
		switch (args.NewState)
		{
			case VideoState.Buffering:
			System.Diagnostics.Debug.WriteLine("*** [OnVideoStateChanged] ***");

				if (BindingContext is StagesViewModel vm)
                {
                    // The command is run with a null parameter.
                    vm.VideoStateChangedCommand.Execute(null);
                }

				break;
			
		}
	}
}
